/*
 * Runs a front-end screen with two side-by-side views, an item shop and a rider skin picker, and
 * moves between them by easing a panel group and the main camera over a fixed time. Clicks and
 * horizontal swipes set the pan targets, Update counts the pan down and re-enables the navigation
 * buttons when it ends. While browsing riders an index walks two parallel name and cost arrays,
 * and unlocking or selecting a skin writes the player profile and saves it. Start also opens a
 * two-step tutorial that locks the back button and item shop until it finishes.
 */
using UnityEngine;
using System.Collections;
using GALBEVIA.BullRide;
using App;
using Lib.UnityUtils;
using GALBEVIA.FrontEnd;

namespace GALBEVIA.FrontEnd
{
	public class ProShop : SceneScript
	{
		/// <summary>
		/// Seconds a pan takes; _panFuse counts down from this value.
		/// </summary>
		private const float PAN_TIME = 0.65f;
		
		/// <summary>
		/// Parallel to RIDER_COSTS: index i names a skin costing RIDER_COSTS[i] bull chips, so both
		/// arrays must keep the same length and order; the first two cost 0.
		/// </summary>
		public static readonly string[] RIDER_SKINS = new string[] { "YoungBuck", "Kira", "Fynballa", "Lance", "Cecil", "Bearnard" };
		public static readonly int[] RIDER_COSTS = new int[] { 0, 0, 30, 30, 40, 50 };
		
		public GameObject panels;
		public Button _riderButton;
		public Button _proShopButton;
		public Button _backButton;
		public Button _nextRiderSkinButton;
		public Button _prevRiderSkinButton;
		public Button riderUnlockButton;
		public Button riderSelectButton;
		public GameObject riderSelectedButton;
		public FrontEndRider _riderHolder;
		public AlignToScreen _backButtonAlign;
		public AlignToScreen _currencyBarAlign;
		public ProShopContent _itemShop;
		
		private string _returnScreen;
		/// <summary>
		/// -1 while the item shop is showing, otherwise an index into RIDER_SKINS.
		/// </summary>
		private int _riderSkinIndex;
		/// <summary>
		/// Seconds left in the current pan; 0 means no pan is running.
		/// </summary>
		private float _panFuse;
		private float _panelsStartX, _panelsTargetX;
		private float _cameraStartX, _cameraTargetX;
		private TKSwipeRecognizer _swipeRecognizer;
		
		public override void Awake()
		{
			base.Awake();
			// Loads the profile only if it is not already loaded, and creates a new one when Load
			// returns false.
			if(!PlayerProfile.isLoaded && !PlayerProfile.Load())
			{
				PlayerProfile.CreateNew();
			}
		}
		
		public override void OnData(object data)
		{
			// The data is cast to string, so a non-string argument throws; null is allowed and the
			// back button then falls back to the main menu.
			_returnScreen = (string)data;
		}
		
		// Use this for initialization
		void Start () 
		{
			_riderButton.OnClickEvent += OnRiderButtonClick;
			_proShopButton.OnClickEvent += OnProShopButtonClick;
			_backButton.OnClickEvent += OnBackButtonClick;
			_nextRiderSkinButton.OnClickEvent += OnNextRiderSkinClick;
			_prevRiderSkinButton.OnClickEvent += OnPrevRiderSkinClick;
			riderUnlockButton.OnClickEvent += OnRiderUnlockClick;
			riderSelectButton.OnClickEvent += OnRiderSelectClick;
			
			_nextRiderSkinButton.gameObject.SetActive(false);
			_prevRiderSkinButton.gameObject.SetActive(false);
			riderUnlockButton.gameObject.SetActive(false);
			riderSelectButton.gameObject.SetActive(false);
			riderSelectedButton.SetActive(false);
			// -1 tells Update not to refresh the skin buttons when the pan ends.
			_riderSkinIndex = -1;
			InitCrowdTile();
			
			if(Framework.GetLoadingScreen())
			{
				Framework.GetLoadingScreen().HideLoadingScreen();
			}
			
			PanToItemShop();
			// Make sure we update once to apply panning
			_panFuse = 0.0001f;
			// A near-zero fuse makes the countdown finish at once, so the ease is evaluated at or
			// near its end and the scene opens already at the item shop position.
			Update();
			
			InitInput();
			
			Hashtable eventData = new Hashtable();
			eventData["PlayerScore"] = PlayerProfile.score;
			FuseBoxxManager.RegisterEvent("ProShopOpened", eventData);
			
			// Shown only to players who have not finished the tutorial and hold some money.
			if(!PlayerProfile.proShopTutorialComplete && PlayerProfile.money > 0)
			{
				TutorialPopup.Show("Gear from the Pro Shop will boost your <color=#ae2b32ff>STATS</color> and improve your ride!", TutorialPopup.AlignMode.LEFT, -9f, false, OnProShopTutorialIntro2Complete);
				FuseBoxxManager.RegisterEvent("ProShopTutorialStarted", null);
				_backButton.BtnEnabled = false;
				_itemShop.TutorialLockout(true);
			}
			
			// ANDROID BACK BUTTON
			DeviceBackButtonEventManager.Subscribe(gameObject, () => { if(_backButton.BtnEnabled){OnBackButtonClick();} });
			
			MusicManager.StartListening();
			MusicManager.StartPlaylist("intro", true);
		}
		
		void OnDestroy()
		{
			// The recognizer exists only if InitInput ran.
			if(_swipeRecognizer != null)
			{
				TouchKit.removeGestureRecognizer(_swipeRecognizer);
				_swipeRecognizer.gestureRecognizedEvent -= OnSwipeRecognized;
			}
			
			_riderButton.OnClickEvent -= OnRiderButtonClick;
			_proShopButton.OnClickEvent -= OnProShopButtonClick;
			_backButton.OnClickEvent -= OnBackButtonClick;
			_nextRiderSkinButton.OnClickEvent -= OnNextRiderSkinClick;
			_prevRiderSkinButton.OnClickEvent -= OnPrevRiderSkinClick;
			riderUnlockButton.OnClickEvent -= OnRiderUnlockClick;
			riderSelectButton.OnClickEvent -= OnRiderSelectClick;
		}
		
		// Stretch the BG crowd to the ground width and adjust its texture tiling so it doesn't look weird
		void InitCrowdTile()
		{
			// Scales the crowd to the ground's width and multiplies its horizontal texture tiling
			// by the same ratio, so texels keep their size; ground 20 wide and crowd scale 10
			// doubles the tiling.
			Transform groundTile = transform.Find("background/ground_tile");
			SpriteRenderer groundSprite = groundTile.GetComponent<SpriteRenderer>();
			float groundWidth = groundSprite.bounds.size.x;
			
			Transform crowd = transform.Find("background/crowd");
			float origCrowdScaleX = crowd.localScale.x;
			crowd.localScale = new Vector3(groundWidth, crowd.localScale.y, crowd.localScale.z);
			
			MeshRenderer crowdMesh = crowd.GetComponent<MeshRenderer>();
			crowdMesh.material.mainTextureScale = new Vector2((groundWidth/origCrowdScaleX), crowdMesh.material.mainTextureScale.y);
		}
		
		// Talk about gear costing bucks for stats
		void OnProShopTutorialIntro2Complete()
		{
			// The second popup's callback ends the tutorial.
			TutorialPopup.Show("Use the <color=#ae2b32ff>BUCKS</color> you earned from your last ride to upgrade your gear.", TutorialPopup.AlignMode.LEFT, -5.5f, true, OnProShopTutorialGearComplete);
		}
		
		void OnProShopTutorialGearComplete()
		{
			// Unlocks the screen and saves completion so the tutorial never shows again.
			_backButton.BtnEnabled = true;
			_itemShop.TutorialLockout(false);
			PlayerProfile.SetProShopTutorialComplete();
			PlayerProfile.Save();
		}
		
		void Update()
		{
			if(_panFuse > 0f)
			{
				_panFuse -= Time.deltaTime;
				// At pan end the skin buttons refresh only in rider view, and both nav buttons are
				// re-enabled; the rider button is reactivated only after a pan to the item shop,
				// which is the pan that disabled the shop button.
				if(_panFuse <= 0)
				{
					_panFuse = 0f;
					if(_riderSkinIndex != -1)
						UpdateRiderSkinButtons();
					
					_riderButton.BtnEnabled = true;
					if(!_proShopButton.BtnEnabled)
						_riderButton.gameObject.SetActive(true);
					_proShopButton.BtnEnabled = true;
				}
				Interpolate.Function ease = Interpolate.Ease(Interpolate.EaseType.EaseInOutQuint);
				// Ease takes start, change, elapsed time and duration; with _panFuse at 0.325,
				// elapsed is 0.325 of 0.65, the midpoint. Panels and camera share one curve, so
				// they stay in step.
				float panelsNewX = ease(_panelsStartX, _panelsTargetX - _panelsStartX, PAN_TIME - _panFuse, PAN_TIME);
				float cameraNewX = ease(_cameraStartX, _cameraTargetX - _cameraStartX, PAN_TIME - _panFuse, PAN_TIME);
				panels.transform.localPosition = new Vector3(panelsNewX, panels.transform.localPosition.y, panels.transform.localPosition.z);
				Camera.main.transform.localPosition = new Vector3(cameraNewX, Camera.main.transform.localPosition.y, Camera.main.transform.localPosition.z);
				// The camera moved, so screen-aligned elements must recompute their positions.
				_backButtonAlign.RefreshLayout();
				if(_currencyBarAlign) _currencyBarAlign.RefreshLayout();
			}
		}
		
		void InitInput()
		{
			// The recognizer is created lazily on the first call.
			if(_swipeRecognizer == null)
				_swipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Horizontal);
			_swipeRecognizer.gestureRecognizedEvent += OnSwipeRecognized;
			TouchKit.addGestureRecognizer(_swipeRecognizer);
		}
		
		void OnSwipeRecognized(TKSwipeRecognizer r)
		{
			if(gameObject.activeInHierarchy)
			{
				// Only swipes starting on the left half of the screen change the rider, leaving
				// the right half to the panels there; in the item shop (index -1) they do nothing.
				if(r.startPoint.x < Screen.width*0.5f && _riderSkinIndex != -1)
				{
					if(r.completedSwipeDirection == TKSwipeDirection.Left)
						OnNextRiderSkinClick();
					if(r.completedSwipeDirection == TKSwipeDirection.Right)
						OnPrevRiderSkinClick();
				}
			}
		}
		
		/// <summary>
		/// Browsing starts at the profile's current skin; the skin buttons update when the pan
		/// ends.
		/// </summary>
		void OnRiderButtonClick()
		{
			_riderButton.gameObject.SetActive(false);
			_nextRiderSkinButton.gameObject.SetActive(true);
			_prevRiderSkinButton.gameObject.SetActive(true);
			_riderSkinIndex = System.Array.IndexOf(RIDER_SKINS, PlayerProfile.riderSkin);
			ProShopRiderStats statsPanel = panels.transform.Find("Rider Stats").GetComponent<ProShopRiderStats>();
			statsPanel.UpdateRiderStats();
			PanToRiderStats();
		}
		
		/// <summary>
		/// Browsing may have previewed another skin, so the holder is reset to the equipped one.
		/// </summary>
		void OnProShopButtonClick()
		{
			_nextRiderSkinButton.gameObject.SetActive(false);
			_prevRiderSkinButton.gameObject.SetActive(false);
			riderUnlockButton.gameObject.SetActive(false);
			riderSelectButton.gameObject.SetActive(false);
			riderSelectedButton.SetActive(false);
			_riderSkinIndex = -1;
			_riderHolder.SetSkin(PlayerProfile.riderSkin);
			PanToItemShop();
		}
		
		void OnNextRiderSkinClick()
		{
			// At the last skin the index clamps back and the preview is left unchanged, but the
			// buttons still refresh.
			_riderSkinIndex++;
			if(_riderSkinIndex >= RIDER_SKINS.Length)
			{
				_riderSkinIndex = RIDER_SKINS.Length-1;
			}
			else
			{
				_riderHolder.SetSkin(RIDER_SKINS[_riderSkinIndex]);
			}
			UpdateRiderSkinButtons();
		}
		
		void OnPrevRiderSkinClick()
		{
			// Mirrors the next handler, clamping at 0.
			_riderSkinIndex--;
			if(_riderSkinIndex < 0)
			{
				_riderSkinIndex = 0;
			}
			else
			{
				_riderHolder.SetSkin(RIDER_SKINS[_riderSkinIndex]);
			}
			UpdateRiderSkinButtons();
		}
		
		/// <summary>
		/// Next and prev are disabled at the ends of the list; then exactly one of three states
		/// shows: equipped marker, select button for unlocked skins, or unlock button with its
		/// cost.
		/// </summary>
		void UpdateRiderSkinButtons()
		{
			_nextRiderSkinButton.BtnEnabled = (_riderSkinIndex < RIDER_SKINS.Length-1);
			_prevRiderSkinButton.BtnEnabled = (_riderSkinIndex > 0);
			if(PlayerProfile.riderSkin == RIDER_SKINS[_riderSkinIndex])
			{
				riderUnlockButton.gameObject.SetActive(false);
				riderSelectButton.gameObject.SetActive(false);
				riderSelectedButton.SetActive(true);
			}
			else
			{
				if(PlayerProfile.IsSkinUnlocked(RIDER_SKINS[_riderSkinIndex]))
				{	
					riderUnlockButton.gameObject.SetActive(false);
					riderSelectButton.gameObject.SetActive(true);
					riderSelectedButton.SetActive(false);
				}
				else
				{
					riderUnlockButton.gameObject.SetActive(true);
					riderUnlockButton.transform.Find("cost").GetComponent<TextMesh>().text = RIDER_COSTS[_riderSkinIndex].ToString();
					riderSelectButton.gameObject.SetActive(false);
					riderSelectedButton.SetActive(false);
				}
			}
		}
		
		void OnRiderUnlockClick()
		{
			// With too few chips the currency bar's coin flow opens and the profile is untouched;
			// otherwise the skin is paid for, equipped, unlocked and saved in one step.
			int cost = RIDER_COSTS[_riderSkinIndex];
			if(PlayerProfile.bullChips < cost)
			{
				// Not enough chips, pop up BC IAP window.
				GameObject.Find("CurrencyBar").GetComponent<CurrencyBar>().OnCoinBtn();
				return;
			}
			
			PlayerProfile.SpendBullChips(cost);
			PlayerProfile.riderSkin = RIDER_SKINS[_riderSkinIndex];
			PlayerProfile.UnlockSkin(PlayerProfile.riderSkin);
			PlayerProfile.Save();
			UpdateRiderSkinButtons();
		}
		
		void OnRiderSelectClick()
		{
			// Only equips an already unlocked skin; no chips are spent.
			PlayerProfile.riderSkin = RIDER_SKINS[_riderSkinIndex];
			PlayerProfile.Save();
			UpdateRiderSkinButtons();
		}
		
		void OnBackButtonClick()
		{
			// The fallback is stored, so later clicks reuse it.
			if(_returnScreen == null) _returnScreen = "Main Menu";
			SceneManager.Screen(_returnScreen, null, null, null);
		}
		
		void PanToRiderStats()
		{
			_panelsStartX = panels.transform.localPosition.x;
			_cameraStartX = Camera.main.transform.localPosition.x;
			// Panels move right while the camera moves left; the rider button stays disabled until
			// the pan ends.
			_panelsTargetX = 630f;
			_cameraTargetX = -230f;
			_panFuse = PAN_TIME;
			_riderButton.BtnEnabled = false;
		}
		
		void PanToItemShop()
		{
			_panelsStartX = panels.transform.localPosition.x;
			_cameraStartX = Camera.main.transform.localPosition.x;
			// Reverses the rider view pan; the shop button stays disabled until the pan ends.
			_panelsTargetX = -610f;
			_cameraTargetX = 300f;
			_panFuse = PAN_TIME;
			_proShopButton.BtnEnabled = false;
		}
	}
}
