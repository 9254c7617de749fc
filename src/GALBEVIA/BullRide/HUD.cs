/*
 * Reads keyboard, mouse and touch input each frame and turns it into anchor and spur presses. For
 * each press or release it swaps the button's normal and pressed objects and raises the static
 * OnAnchorEvent or OnSpurEvent with true on press and false on release. The pressed object's
 * active state is the only record of whether a button is held, so each Start and Stop call toggles
 * within that pair. ShowInputs decides which buttons are visible and can start a slide-in, during
 * which presses and releases are ignored. The pause button, the device back button and app
 * suspension open the pause overlay only while PauseEnabled is set.
 */
using UnityEngine;
using Lib.UnityUtils;

namespace GALBEVIA.BullRide
{
	public class HUD : App.SceneScript
	{
		private enum InputZone
		{
			ZONE_NONE,
			ZONE_ANCHOR,
			ZONE_SPUR
		}

		/// <summary>
		/// Length of the button slide-in in seconds, and the y pixel offset the buttons start from
		/// when animating in.
		/// </summary>
		private const float BUTTON_ANIM_TIME = 1.5f;
		private const float BUTTON_Y_START = -20000f;
		
		public delegate void OnAnchorDelegate(bool pressed);
		public static event OnAnchorDelegate OnAnchorEvent;
		public delegate void OnSpurDelegate(bool pressed);
		public static event OnSpurDelegate OnSpurEvent;
		
		/// <summary>
		/// Static; assigned in Start from the "Timer Box/Timer Text" child and read by GetTimer.
		/// </summary>
		public static TimerScript gameTimer = null;

		/// <summary>
		/// HideAllGameplayElements clears _hudActive, which stops input processing; _inFocus
		/// follows OnFocusGained and OnFocusLost.
		/// </summary>
		private bool _hudActive = true;
		private GameObject _buttonAnchor;
		private GameObject _buttonAnchorPressed;
		private GameObject _buttonSpur;
		private GameObject _buttonSpurPressed;
		private StaminaBarScript _staminaBar;
		private GameObject _scoreBox;
		private GameObject _timerBox;
		private bool _inFocus;

		/// <summary>
		/// Seconds left in the button slide-in; while it is above zero, Update moves the buttons
		/// and every Start and Stop call returns early.
		/// </summary>
		private float _buttonAnimFuse = 0f;
		private AlignToScreen _buttonAnchorAlignToScreen;
		private AlignToScreen _buttonSpurAlignToScreen;
		/// <summary>
		/// Resting y offsets captured from the layout in Start. They are where the slide-in ends,
		/// and where the buttons snap to when ShowInputs does not animate.
		/// </summary>
		private float _buttonAnchorYTarget;
		private float _buttonSpurYTarget;
		public PauseMenu _pauseMenu;
		public GALBEVIA.FrontEnd.Button _pauseButton;
		
		/// <summary>
		/// Incremented only in StartSpur, and only for presses that pass its guard.
		/// </summary>
		private int _spurCount = 0;
		public int SpurCount { get { return _spurCount; } }
		
		public static bool PauseEnabled;

		//---

		public override void Awake()
		{
			// A true result makes this object destroy itself and load the Bull Ride screen
			// instead, with the comment below as the stated reason; base.Awake runs only in the
			// other case.
			if (App.Framework.CreateFrameworkObject())
			{
				// Loaded from the wrong scene, go to the correct one
				GameObject.Destroy(gameObject);
				App.SceneManager.Screen("Bull Ride");
			}
			else
			{
				base.Awake();
			}
		}

		private void Start()
		{
			// Each lookup throws if the named child is missing, because .gameObject is read from
			// the result; these names form the required hierarchy.
			_buttonAnchor = transform.FindChild("Button Anchor").gameObject;
			_buttonAnchorPressed = transform.FindChild("Button Anchor Pressed").gameObject;
			_buttonSpur = transform.FindChild("Button Spur").gameObject;
			_buttonSpurPressed = transform.FindChild("Button Spur Pressed").gameObject;
			_staminaBar = transform.FindChild("Stamina Bar").gameObject.GetComponent<StaminaBarScript>();
			_scoreBox = transform.FindChild("Score Box").gameObject;
			_timerBox = transform.FindChild("Timer Box").gameObject;
			gameTimer = transform.FindChild("Timer Box/Timer Text").gameObject.GetComponent<TimerScript>();

			_buttonAnimFuse = 0f;
			_buttonAnchorAlignToScreen = _buttonAnchor.GetComponent<AlignToScreen>();
			_buttonSpurAlignToScreen = _buttonSpur.GetComponent<AlignToScreen>();
			// The layout's current offsets become the slide-in targets.
			_buttonAnchorYTarget = _buttonAnchorAlignToScreen.pixelOffset.y;
			_buttonSpurYTarget = _buttonSpurAlignToScreen.pixelOffset.y;

			_pauseButton.OnClickEvent += OnPauseBtn;
			// The device back button acts like the pause button, but only while that button is
			// enabled and active. It therefore does nothing after HideAllGameplayElements
			// deactivates it or after ShowInputs disables it.
			App.DeviceBackButtonEventManager.Subscribe(gameObject, ()=>{
				if(_pauseButton.BtnEnabled && _pauseButton.gameObject.activeInHierarchy){
					OnPauseBtn();
				}
			});
            
            _inFocus = true;
		}

		private void Update()
		{
			// Input is polled only while the scene has focus and the HUD has not been hidden.
			if (_inFocus && _hudActive)
			{
				OnInput();
			}
			
			if (_buttonAnimFuse > 0f)
			{
				// Clamping to zero makes the last frame sample the ease at the full duration, so
				// the buttons land on their targets.
				_buttonAnimFuse -= Time.deltaTime;
				if (_buttonAnimFuse <= 0f)
				{
					_buttonAnimFuse = 0f;
				}

				// Elapsed time is BUTTON_ANIM_TIME minus the fuse. With 0.5 s left, the ease is
				// sampled at 1.0 of 1.5 s, between BUTTON_Y_START and the stored target.
				var ease = Interpolate.Ease(Interpolate.EaseType.EaseOutQuint);
				var newAnchorY = ease(BUTTON_Y_START, _buttonAnchorYTarget - BUTTON_Y_START, BUTTON_ANIM_TIME - _buttonAnimFuse, BUTTON_ANIM_TIME);
				var newSpurY = ease(BUTTON_Y_START, _buttonSpurYTarget - BUTTON_Y_START, BUTTON_ANIM_TIME - _buttonAnimFuse, BUTTON_ANIM_TIME);

				_buttonAnchorAlignToScreen.pixelOffset.y = newAnchorY;
				_buttonSpurAlignToScreen.pixelOffset.y = newSpurY;
			}
		}
        public override void OnFocusGained()
        {
            _inFocus = true;
        }
        public override void OnFocusLost()
        {
            _inFocus = false;
        }

		private void OnInput()
		{
			if (PauseMenu.GamePaused)
			{
				return;
			}

			// Each source can only set these flags, so input from any of keyboard, mouse or touch
			// counts. anchorInputFirstFrame is overwritten by whichever later source also reports
			// anchor input.
			var anchorInput = false;
			var anchorInputFirstFrame = false;
			var spurInput = false;

			// Anchor (G) and spur (Space) keys
			if (UnityEngine.Input.GetKey(KeyCode.G))
			{
				anchorInput = true;
				anchorInputFirstFrame = UnityEngine.Input.GetKeyDown(KeyCode.G);
			}
			if (UnityEngine.Input.GetKey(KeyCode.Space))
			{
				spurInput = true;
			}

			// Mouse Input
			if (UnityEngine.Input.GetMouseButton(0))
			{
				var inputZone = GetInputZone(UnityEngine.Input.mousePosition);
				if (inputZone == InputZone.ZONE_ANCHOR)
				{
					anchorInput = true;
					anchorInputFirstFrame = UnityEngine.Input.GetMouseButtonDown(0);
				}
				else if (inputZone == InputZone.ZONE_SPUR)
				{
					spurInput = true;
				}
			}
			
			// Touch Input
			for (int i = 0; i < UnityEngine.Input.touchCount; ++i)
			{
				var touch = UnityEngine.Input.GetTouch(i);
				// Ended and Canceled touches are skipped, so a lifted finger stops counting on
				// that frame.
				if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved)
				{
					var inputZone = GetInputZone(touch.position);
					if (inputZone == InputZone.ZONE_ANCHOR)
					{
						anchorInput = true;
						anchorInputFirstFrame = touch.phase == TouchPhase.Began;
					}
					else if (inputZone == InputZone.ZONE_SPUR)
					{
						spurInput = true;
					}
				}
			}
			
			// While time is stopped, input can only dismiss a waiting tutorial popup: a fresh
			// anchor press for the grip tutorial, or any spur hold for the spur tutorial. After a
			// dismissal the same input falls through and can start the button; any other input
			// returns here.
			if(Time.timeScale == 0f)
			{
				if(!PlayerProfile.gripTutorialComplete && TutorialPopup.waitingForGripButton && anchorInputFirstFrame)
				{
					TutorialPopup.Hide();
				}
				else
				if(!PlayerProfile.spurTutorialComplete && TutorialPopup.waitingForSpurButton && spurInput)
				{
					TutorialPopup.Hide();
				}
				else
					return;
			}

			// The anchor starts only on a press that began this frame, so a key or finger already
			// held does not start it. The spur starts on any held input. Each button releases on
			// the first frame its input is gone.
			if (anchorInput && !_buttonAnchorPressed.activeSelf)
			{
				if(anchorInputFirstFrame)
					StartAnchor();
			}
			else if (!anchorInput && _buttonAnchorPressed.activeSelf)
			{
				StopAnchor();
			}

			if (spurInput && !_buttonSpurPressed.activeSelf)
			{
				StartSpur();
			}
			else if (!spurInput && _buttonSpurPressed.activeSelf)
			{
				StopSpur();
			}
		}

		private InputZone GetInputZone(Vector2 position)
		{
			// Only the lower half of the screen is live: the right third maps to anchor, the left
			// third to spur, the middle to nothing. On a 1920x1080 screen, (1500, 300) has y below
			// 540 and x above about 1280, so it is an anchor press.
			if (position.y > Screen.height * 0.5)
			{
				return InputZone.ZONE_NONE;
			}
			
			if (position.x > Screen.width * 0.6666f)
			{
				return InputZone.ZONE_ANCHOR;
			}
			else if (position.x < Screen.width * 0.3333f)
			{
				return InputZone.ZONE_SPUR;
			}
			else
			{
				return InputZone.ZONE_NONE;
			}
		}

		private void StartAnchor()
		{
			// Buttons whose renderer ShowInputs has disabled, and buttons still sliding in, ignore
			// input. The other three Start and Stop methods use the same guard.
			if (!_buttonAnchor.GetComponent<SpriteRenderer>().enabled ||
			    _buttonAnimFuse > 0f)
			{
				return;
			}
			
			_buttonAnchor.SetActive(false);
			_buttonAnchorPressed.SetActive(true);
			if (OnAnchorEvent != null)
			{
				OnAnchorEvent(true);
			}
		}

		private void StopAnchor()
		{
			if (!_buttonAnchor.GetComponent<SpriteRenderer>().enabled ||
			    _buttonAnimFuse > 0f)
			{
				return;
			}
			
			_buttonAnchorPressed.SetActive(false);
			_buttonAnchor.SetActive(true);
			if (OnAnchorEvent != null)
			{
				OnAnchorEvent(false);
			}
		}

		private void StartSpur()
		{
			if (!_buttonSpur.GetComponent<SpriteRenderer>().enabled ||
			    _buttonAnimFuse > 0f)
			{
				return;
			}
			
			_buttonSpur.SetActive(false);
			_buttonSpurPressed.SetActive(true);
			_spurCount++;
			if (OnSpurEvent != null)
			{
				OnSpurEvent(true);
			}
		}

		private void StopSpur()
		{
			if (!_buttonSpur.GetComponent<SpriteRenderer>().enabled ||
			    _buttonAnimFuse > 0f)
			{
				return;
			}
			
			_buttonSpurPressed.SetActive(false);
			_buttonSpur.SetActive(true);
			if (OnSpurEvent != null)
			{
				OnSpurEvent(false);
			}
		}
		
		private void OnPauseBtn()
		{
			// While PauseEnabled is false, both the pause button and the device back button do
			// nothing.
			if(PauseEnabled)
				_pauseMenu.DisplayOverlay();
		}

		private void OnApplicationPause(bool pause)
		{
			// Only the transition into pause acts; resuming the app leaves the overlay up.
			if(pause && PauseEnabled)
			{
				_pauseMenu.DisplayOverlay();				
			} 
		}

		public void OnStaminaChanged(float stamina)
		{
			_staminaBar.SetStamina(stamina);
		}

		public void OnSpurChanged(float spur)
		{
		}

		public void ShowInputs(bool showSpur, bool showAnchor, bool animateIn = false)
		{
			// The pause button is usable only when both inputs are shown.
			_pauseButton.BtnEnabled = showSpur && showAnchor;
            
			// Hard reset button position offset
			if (animateIn)
			{
				_buttonAnchorAlignToScreen.pixelOffset.y = BUTTON_Y_START;
				_buttonSpurAlignToScreen.pixelOffset.y = BUTTON_Y_START;
				_buttonAnchorAlignToScreen.RefreshLayout();
				_buttonSpurAlignToScreen.RefreshLayout();
				_buttonAnimFuse = BUTTON_ANIM_TIME;
			}
			else
			{
				_buttonAnchorAlignToScreen.pixelOffset.y = _buttonAnchorYTarget;
				_buttonSpurAlignToScreen.pixelOffset.y = _buttonSpurYTarget;
				_buttonAnchorAlignToScreen.RefreshLayout();
				_buttonSpurAlignToScreen.RefreshLayout();
				_buttonAnimFuse = 0f;
			}

			// Visibility goes through the renderers, not SetActive, because each pair's active
			// state tracks whether the button is held. The Start and Stop guards read the normal
			// button's renderer.
			_buttonSpur.GetComponent<SpriteRenderer>().enabled = showSpur;
			_buttonSpurPressed.GetComponent<SpriteRenderer>().enabled = showSpur;
			_buttonAnchor.GetComponent<SpriteRenderer>().enabled = showAnchor;
			_buttonAnchorPressed.GetComponent<SpriteRenderer>().enabled = showAnchor;
		}

		public void HideAllGameplayElements()
		{
			// Clearing _hudActive stops Update from polling input; nothing here sets it back to
			// true.
			_hudActive = false;
			
			_buttonAnchor.SetActive(false);
			_buttonAnchorPressed.SetActive(false);
			_buttonSpur.SetActive(false);
			_buttonSpurPressed.SetActive(false);
			_staminaBar.gameObject.SetActive(false);
			_scoreBox.SetActive(false);
			_timerBox.SetActive(false);
			_pauseButton.gameObject.SetActive(false);
		}

		public float GetTimer()
		{
			// Reads the static gameTimer, so Start must have run first.
			return gameTimer.timer;
		}
	}
}
