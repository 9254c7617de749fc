/*
 * Drives the gear shop screen: five category tabs, a carousel that steps through one category's
 * items by button or horizontal swipe, and a single action button that reads Buy, Equip or
 * Equipped. Start wires up every button and records the gear holder's resting height. It then
 * selects the hats tab, which picks a starting item and calls UpdateGearInfo to show that item's
 * model, name, cost, stat bars and action button. Buying or equipping writes to PlayerProfile and
 * saves it, then dresses the idle rider, plays a sound, reports achievement progress and refreshes
 * the tab alert balloons. _selectedTab and _gearIndex together identify the item on display.
 */
using UnityEngine;

namespace GALBEVIA.FrontEnd
{
	public class ProShopContent : MonoBehaviour
	{
		public FrontEndRider _idleRider;
		public Button _nextItemButton;
		public Button _prevItemButton;
		public Button _buyItemButton;
		public Button _equipItemButton;
		public Button _equippedItemButton;
		public Button _moreInfoButton;
		public GameObject _infoOverlay;
		public Button _infoOverlayCloseButton;
		public Button _hatsTab;
		public Button _bootsTab;
		public Button _glovesTab;
		public Button _outfitsTab;
		public Button _chapsTab;
		public TextMesh _gearName;
		public GameObject _gearHolder;
		public TextMesh _gearCost;
		public GameObject _staminaFill;
		public GameObject _recoveryFill;
		public GameObject _balanceFill;
		public GameObject _spurFill;
		public GameObject _reflexesFill;
		public GameObject _styleFill;
		/// <summary>
		/// Pool of equip sounds. EquipItem picks one at random and, when there are two or more,
		/// never the same clip twice in a row.
		/// </summary>
		public AudioClip [] GearEquipSounds;
		
		/// <summary>
		/// Tab currently shown as selected. Every category and folder lookup keys off it, so
		/// OnTabClick must set it before _gearIndex is used.
		/// </summary>
		private Button _selectedTab;
		/// <summary>
		/// Index of the displayed item within the selected category's GearDB list.
		/// </summary>
		private int _gearIndex;
		/// <summary>
		/// Gear holder's local Y at startup. Tab changes position the holder relative to this value
		/// rather than to its current height.
		/// </summary>
		private float _gearHolderDefaultY;
		private TKSwipeRecognizer _swipeRecognizer;
		private AudioClip _purchaseClip;
		/// <summary>
		/// Added to the default Y while the boots tab is selected.
		/// </summary>
		private float _bootOffset = -60f;
		/// <summary>
		/// Index of the last equip sound played. It stays -1 until a sound is chosen from a pool of
		/// two or more.
		/// </summary>
		private int _lastEquipSound = -1;
		
		private void Start()
		{
			_nextItemButton.OnClickEvent += OnNextItemButtonClick;
			_prevItemButton.OnClickEvent += OnPrevItemButtonClick;
			_buyItemButton.OnClickEvent += OnBuyItemButtonClick;
			_equipItemButton.OnClickEvent += OnEquipItemButtonClick;
			_equippedItemButton.OnClickEvent += OnEquippedItemButtonClick;
			_moreInfoButton.OnClickEvent += OnMoreInfoClick;
			_infoOverlayCloseButton.OnClickEvent += OnInfoOverlayCloseClick;
			_hatsTab.OnClickEvent += OnHatsTabClick;
			_bootsTab.OnClickEvent += OnBootsTabClick;
			_glovesTab.OnClickEvent += OnGlovesTabClick;
			_outfitsTab.OnClickEvent += OnOutfitsTabClick;
			_chapsTab.OnClickEvent += OnChapsTabClick;
			// Must be captured before OnTabClick below, because that call moves the holder
			// relative to this value.
			_gearHolderDefaultY = _gearHolder.transform.localPosition.y;
			// Opening on hats also chooses the first item to show and fills in the display.
			OnTabClick(_hatsTab);
			
			UpdateTabAlerts();
			// Registers a horizontal swipe recognizer with TouchKit, which keeps delivering swipes
			// until OnDestroy removes it.
			InitInput();
			
			_purchaseClip = App.MusicManager.PreloadClip("purchase", "Audio/UI/purchase");
		}
		
		
		
		private void OnDestroy()
		{
			// Removes the recognizer from TouchKit so swipes stop reaching this component once it
			// is gone. The button handlers are detached the same way below.
			if (_swipeRecognizer != null)
			{
				TouchKit.removeGestureRecognizer(_swipeRecognizer);
				_swipeRecognizer.gestureRecognizedEvent -= OnSwipeRecognized;
			}
			
			_nextItemButton.OnClickEvent -= OnNextItemButtonClick;
			_prevItemButton.OnClickEvent -= OnPrevItemButtonClick;
			_buyItemButton.OnClickEvent -= OnBuyItemButtonClick;
			_equipItemButton.OnClickEvent -= OnEquipItemButtonClick;
			_equippedItemButton.OnClickEvent -= OnEquippedItemButtonClick;
			_moreInfoButton.OnClickEvent -= OnMoreInfoClick;
			_infoOverlayCloseButton.OnClickEvent -= OnInfoOverlayCloseClick;
			_hatsTab.OnClickEvent -= OnHatsTabClick;
			_bootsTab.OnClickEvent -= OnBootsTabClick;
			_glovesTab.OnClickEvent -= OnGlovesTabClick;
			_outfitsTab.OnClickEvent -= OnOutfitsTabClick;
			_chapsTab.OnClickEvent -= OnChapsTabClick;
		}
		
		/// <summary>
		/// Hides the prev/next arrows and disables the five tabs while lockout is true, and
		/// restores them when it is false. The buy, equip and info buttons are left as they are.
		/// </summary>
		public void TutorialLockout(bool lockout)
		{
			// gear carousel
			_nextItemButton.gameObject.SetActive(!lockout);
			_prevItemButton.gameObject.SetActive(!lockout);
			// gear types
			_hatsTab.BtnEnabled = !lockout;
			_bootsTab.BtnEnabled = !lockout;
			_glovesTab.BtnEnabled = !lockout;
			_outfitsTab.BtnEnabled = !lockout;
			_chapsTab.BtnEnabled = !lockout;
		}
		
		
		private void Update()
		{
			
		}
		
		/// <summary>
		/// Just a convenience method to show/hide tab alert balloons when we swipe through gear or make a purchase.
		/// </summary>
		private void UpdateTabAlerts()
		{
			// Each tab's alert balloon is a sibling named alert under the tab's parent. It is
			// shown when that category has an unowned item the player can afford.
			Transform alert = _hatsTab.transform.parent.Find("alert");
			alert.gameObject.SetActive(GetFirstAffordableGearIndex(GearDB.Category.HATS) != -1);
			
			alert = _bootsTab.transform.parent.Find("alert");
			alert.gameObject.SetActive(GetFirstAffordableGearIndex(GearDB.Category.BOOTS) != -1);
			
			alert = _glovesTab.transform.parent.Find("alert");
			alert.gameObject.SetActive(GetFirstAffordableGearIndex(GearDB.Category.GLOVES) != -1);
			
			alert = _outfitsTab.transform.parent.Find("alert");
			alert.gameObject.SetActive(GetFirstAffordableGearIndex(GearDB.Category.OUTFITS) != -1);
			
			alert = _chapsTab.transform.parent.Find("alert");
			alert.gameObject.SetActive(GetFirstAffordableGearIndex(GearDB.Category.CHAPS) != -1);
		}
		
		/// <summary>
		/// Walks the category in GearDB order and returns the first item that is not in the
		/// inventory and costs no more than PlayerProfile.money. It returns -1 for an empty
		/// category or when every item is owned or too costly. For example, with 500 money, an
		/// owned item at 0 and unowned items costing 800 then 300, the result is 2.
		/// </summary>
		private int GetFirstAffordableGearIndex(GearDB.Category category)
		{
			int gearCount = GearDB.GetGearCount(category);
			for (int i = 0; i < gearCount; i++)
			{
				GearDB.GearInfo gearInfo = GearDB.GetGearInfoByIndex(category, i);
				// skip it if we own it already
				if (PlayerProfile.InventoryContainsGear(category, gearInfo.id)) continue;
				// return the first index we can afford
				if (gearInfo.cost <= PlayerProfile.money)
				{
					return i;
				}
			}
			
			return -1;
		}
		
		#region Input
		private void InitInput()
		{
			if (_swipeRecognizer == null)
			{
				_swipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Horizontal);
			}
			_swipeRecognizer.gestureRecognizedEvent += OnSwipeRecognized;
			TouchKit.addGestureRecognizer(_swipeRecognizer);
		}
		
		/// <summary>
		/// Swipes that start in the left half of the screen are ignored. From the right half, a
		/// left swipe advances to the next item and a right swipe goes back.
		/// </summary>
		private void OnSwipeRecognized(TKSwipeRecognizer r)
		{
			// The recognizer is global to TouchKit and stays registered while this screen is
			// hidden, so swipes are dropped unless the shop is active.
			if (gameObject.activeInHierarchy)
			{
				if (r.startPoint.x > ((float)Screen.width * 0.5f))
				{
					if (r.completedSwipeDirection == TKSwipeDirection.Left)
					{
						OnNextItemButtonClick();
					}
					if (r.completedSwipeDirection == TKSwipeDirection.Right)
					{
						OnPrevItemButtonClick();
					}
				}
			}
		}
		#endregion
		
		#region _nextItemButton
		/// <summary>
		/// Clamped at the last item. With an empty category, count - 1 is -1, so the guard returns
		/// at once.
		/// </summary>
		private void OnNextItemButtonClick()
		{
			// make sure we haven't reached the end
			int count = GearDB.GetGearCount(GetSelectedGearCategory());
			if (_gearIndex >= count - 1) return;
			// increment gear index and update gear display
			_gearIndex++;
			UpdateGearInfo();
		}
		#endregion
	
		#region _prevItemButton
		private void OnPrevItemButtonClick()
		{
			// make sure the index is at least 0
			if (_gearIndex <= 0) return;
			// decrement the index and update the gear display
			_gearIndex--;
			UpdateGearInfo();
		}
		#endregion
		
		#region _buyItemButton
		/// <summary>
		/// Acts on the item at _gearIndex in the selected category. With too little money it opens
		/// the cash purchase screen through the scene object named CurrencyBar instead of buying.
		/// </summary>
		private void OnBuyItemButtonClick()
		{
			// get selected gear info
			GearDB.Category category = GetSelectedGearCategory();
			GearDB.GearInfo gearInfo = GearDB.GetGearInfoByIndex(category, _gearIndex);
			// ensure we can afford the gear
			if (PlayerProfile.money < gearInfo.cost)
			{
				// not enough money, open the cash purchase screen
				GameObject.Find("CurrencyBar").GetComponent<CurrencyBar>().OnCashBtn();
				return;
			}
			// purchase the gear and equip it
			PlayerProfile.PurchaseGear(category, gearInfo.id);
			PlayerProfile.EquipGear(category, gearInfo.id);
			PlayerProfile.Save();
			// play purchase sound for fun
			App.MusicManager.PlayOneShot(_purchaseClip, 1f, 1f, null);
			// put the gear on the idle rider
			EquipItem(category, gearInfo.id);
			UpdateItemActionButton(category, gearInfo);
			// refresh tab alerts
			UpdateTabAlerts();
			
			// if we were waiting for an item purchase to advance the PBRtv tutorial, hide the popup now
			if (GALBEVIA.BullRide.TutorialPopup.waitingForItemPurchase) GALBEVIA.BullRide.TutorialPopup.Hide();
		}
		#endregion
		
		#region _equipItemButton
		/// <summary>
		/// Reached only when UpdateItemActionButton showed the Equip button, meaning the item is
		/// owned but not equipped.
		/// </summary>
		private void OnEquipItemButtonClick()
		{
			GearDB.Category category = GetSelectedGearCategory();
			GearDB.GearInfo gearInfo = GearDB.GetGearInfoByIndex(category, _gearIndex);
			// assume we already own the gear and just equip it
			PlayerProfile.EquipGear(category, gearInfo.id);
			PlayerProfile.Save();
			
			EquipItem(category, gearInfo.id);
			UpdateItemActionButton(category, gearInfo);
		}
		#endregion
		
		#region _equippedItemButton
		/// <summary>
		/// Clicking the Equipped button unequips the category by storing null.
		/// UpdateItemActionButton's null case then shows the Equip button again.
		/// </summary>
		private void OnEquippedItemButtonClick()
		{
			// unequip the gear
			GearDB.Category category = GetSelectedGearCategory();
			PlayerProfile.EquipGear(category, null);
			PlayerProfile.Save();
			EquipItem(category, null);
			UpdateItemActionButton(category, null);
		}
		#endregion
		
		#region Gear equip and purchase
		/// <summary>
		/// Shared by buy, equip and unequip (itemID is null on unequip). It dresses the idle rider,
		/// plays an equip sound and reports achievement progress, so unequipping also plays a
		/// sound.
		/// </summary>
		private void EquipItem(GearDB.Category category, string itemID)
		{
			_idleRider.EquipItem(category, itemID);
			// play a random equip sound
			int soundIndex = _lastEquipSound;
			while (soundIndex == _lastEquipSound) soundIndex = Random.Range(0, GearEquipSounds.Length);
			if (GearEquipSounds.Length > 1) _lastEquipSound = soundIndex;
			AudioClip clip = GearEquipSounds[soundIndex];
			App.MusicManager.PlayOneShot(clip, 1f, 1f, null);
			
			App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_11", 100d);
			
			UpdateAchievementProgress();
		}
		
		/// <summary>
		/// Rechecks the profile after each equip change and reports each achievement whose
		/// condition now holds. Nothing is reported for conditions that fail.
		/// </summary>
		private void UpdateAchievementProgress()
		{
			// have all 5 gear pieces equipped
			bool gearEquipped = true;
			if (PlayerProfile.GetEquippedGear(GearDB.Category.HATS) == null) gearEquipped = false;
			if (PlayerProfile.GetEquippedGear(GearDB.Category.BOOTS) == null) gearEquipped = false;
			if (PlayerProfile.GetEquippedGear(GearDB.Category.GLOVES) == null) gearEquipped = false;
			if (PlayerProfile.GetEquippedGear(GearDB.Category.OUTFITS) == null) gearEquipped = false;
			if (PlayerProfile.GetEquippedGear(GearDB.Category.CHAPS) == null) gearEquipped = false;
			if (gearEquipped) App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_12", 100d);
			
			// all stats are compete
			bool statsComplete = true;
			// Stat values are compared against 5 here and against 11 below. 11 is also the number
			// of segments in each stat bar.
			if (PlayerProfile.stamina < 5) statsComplete = false;
			if (PlayerProfile.recovery < 5) statsComplete = false;
			if (PlayerProfile.balance < 5) statsComplete = false;
			if (PlayerProfile.spur < 5) statsComplete = false;
			if (PlayerProfile.reflexes < 5) statsComplete = false;
			if (PlayerProfile.style < 5) statsComplete = false;
			if (statsComplete)	App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_13", 100d);
			
			// individually report pro achievement stat progress
			if (PlayerProfile.stamina >= 11) { App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_14", 100d); }
			if (PlayerProfile.recovery >= 11) { App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_15", 100d); }
			if (PlayerProfile.balance >= 11) { App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_16", 100d); }
			if (PlayerProfile.spur >= 11) { App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_17", 100d); }
			if (PlayerProfile.style >= 11) { App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_18", 100d); }
			if (PlayerProfile.reflexes >= 11) { App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_19", 100d); }
			
			// contender or pharoah in the rodeo using boxers
			if (PlayerProfile.riderSkin == "Kira" || PlayerProfile.riderSkin == "Fynballa")
			{
				if (PlayerProfile.GetEquippedGear(GearDB.Category.CHAPS) == "boxers")
				{
					App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_39", 100d);
				}
			}
			
			// Americana boots and chaps
			if (PlayerProfile.GetEquippedGear(GearDB.Category.BOOTS) == "americana" && PlayerProfile.GetEquippedGear(GearDB.Category.CHAPS) == "americana")
			{
				App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_40", 100d);
			}
		}
		#endregion

		
		#region Selecting tabs
		private void OnHatsTabClick()
		{
			OnTabClick(_hatsTab);
		}
		
		private void OnBootsTabClick()
		{
			OnTabClick(_bootsTab);
		}
		
		private void OnGlovesTabClick()
		{
			OnTabClick(_glovesTab);
		}
		
		private void OnOutfitsTabClick()
		{
			OnTabClick(_outfitsTab);
		}
		
		private void OnChapsTabClick()
		{
			OnTabClick(_chapsTab);
		}
		
		/// <summary>
		/// Each tab has a sibling named after it plus _selected. Selecting a tab shows that sibling
		/// and hides the tab button itself, and the previously selected tab gets the reverse.
		/// </summary>
		private void OnTabClick(Button tab)
		{
			if (_selectedTab != null)
			{
				GameObject selectedTabSelected = _selectedTab.transform.parent.Find(_selectedTab.name + "_selected").gameObject;
				selectedTabSelected.SetActive(false);
				_selectedTab.gameObject.SetActive(true);
				_selectedTab = null;
			}
			_selectedTab = tab;
			
			GameObject tempSelected = _selectedTab.transform.parent.Find(_selectedTab.name + "_selected").gameObject;
			tempSelected.SetActive(true);
			_selectedTab.gameObject.SetActive(false);
			
			// There is no effective way to position the boots just right in relationship to the tab. This is the best hack
			// I could come up with to make the display consistent
			if (_selectedTab.name == "tab_boots")
			{
				Vector3 temp = _gearHolder.transform.localPosition;
				temp.y = _gearHolderDefaultY + _bootOffset;
				_gearHolder.transform.localPosition = temp;
			}
			else
			{
				Vector3 temp = _gearHolder.transform.localPosition;
				temp.y = _gearHolderDefaultY;
				_gearHolder.transform.localPosition = temp;
			}
			
			// The carousel opens on the first affordable unowned item. If there is none, it opens
			// on the equipped item, or on item 0 when nothing usable is equipped.
			_gearIndex = GetFirstAffordableGearIndex(GetSelectedGearCategory());
			if (_gearIndex == -1) SetEquippedGearIndex(); // player cannot afford any new items, just set the selected item to the currently equipped item
			
			UpdateGearInfo();
		}
		
		/// <summary>
		/// Sets _gearIndex to the equipped item's position in the selected category. It falls back
		/// to 0 when nothing is equipped or the equipped id is not found in GearDB.
		/// </summary>
		private void SetEquippedGearIndex()
		{
			GearDB.Category category = GetSelectedGearCategory();
			string equippedItemId = PlayerProfile.GetEquippedGear(category);
			if (equippedItemId == null)
			{
				_gearIndex = 0;
				return;
			}
			int gearCount = GearDB.GetGearCount(category);
			for (int i = 0; i < gearCount; ++i)
			{
				if (GearDB.GetGearInfoByIndex(category, i).id == equippedItemId)
				{
					_gearIndex = i;
					return;
				}
			}
			_gearIndex = 0;
		}
		#endregion
		
		#region Gear display
		/// <summary>
		/// Refreshes the name, cost, 3D model, stat bars and action button for the item at
		/// _gearIndex. The index must be valid for the selected category.
		/// </summary>
		private void UpdateGearInfo()
		{
			// basic info
			GearDB.Category category = GetSelectedGearCategory();
			GearDB.GearInfo gearInfo = GearDB.GetGearInfoByIndex(category, _gearIndex);
			_gearName.text = gearInfo.name;
			// The n0 format prints a whole number with group separators, e.g. 12500 becomes 12,500
			// in an English culture.
			_gearCost.text = gearInfo.cost.ToString("n0");
			
			// display gear
			if (_gearHolder.transform.childCount > 0)
			{
				// The holder carries the previous item's model as its child. Unity's Destroy
				// removes it at the end of the frame, after the new model has been added.
				Destroy(_gearHolder.transform.GetChild(0).gameObject);
			}
			// The prefab path is Pro Shop/<tab folder>/<item id>, e.g. Pro Shop/Boots/americana.
			// If nothing loads, no model is shown.
			GameObject gearPrefab = Resources.Load<GameObject>("Pro Shop/" + GetSelectedResourceSubDir() + "/" + gearInfo.id);
			if (gearPrefab)
			{
				gearPrefab = (GameObject)Instantiate(gearPrefab);
				gearPrefab.transform.parent = _gearHolder.transform;
				gearPrefab.transform.localPosition = Vector3.zero;
			}
			
			// gear stats
			UpdateGearStats(category, gearInfo);
			// update pro shop Equip Item button
			UpdateItemActionButton(category, gearInfo);
		}
		
		/// <summary>
		/// Profile stats are treated as already including the item equipped in this category, so
		/// that item's values are subtracted to get the base. The previewed item's values are then
		/// drawn on top as bright segments.
		/// </summary>
		private void UpdateGearStats(GearDB.Category category, GearDB.GearInfo gearInfo)
		{
			// extract rider stats
			int staminaStat = PlayerProfile.stamina;
			int recoveryStat = PlayerProfile.recovery;
			int balanceStat = PlayerProfile.balance;
			int spurStat = PlayerProfile.spur;
			int reflexesStat = PlayerProfile.reflexes;
			int styleStat = PlayerProfile.style;
			
			// remove current gear stats from rider stats first so the bright fills are displayed correctly
			string currentlyEquipped = PlayerProfile.GetEquippedGear(category);
			if (currentlyEquipped != null && currentlyEquipped != string.Empty)
			{
				GearDB.GearInfo equippedInfo = GearDB.GetGearInfoById(category, currentlyEquipped);
				staminaStat -= equippedInfo.stamina;
				recoveryStat -= equippedInfo.recovery;
				balanceStat -= equippedInfo.balance;
				spurStat -= equippedInfo.spur;
				reflexesStat -= equippedInfo.reflexes;
				styleStat -= equippedInfo.style;
			}
			
			UpdateGearStat(staminaStat, gearInfo.stamina, _staminaFill);
			UpdateGearStat(recoveryStat, gearInfo.recovery, _recoveryFill);
			UpdateGearStat(balanceStat, gearInfo.balance, _balanceFill);
			UpdateGearStat(spurStat, gearInfo.spur, _spurFill);
			UpdateGearStat(reflexesStat, gearInfo.reflexes, _reflexesFill);
			UpdateGearStat(styleStat, gearInfo.style, _styleFill);
		}
		
		/// <summary>
		/// Sets 11 segment pairs, fillN and brightFillN for N from 1 to 11. The first baseValue
		/// segments are normal, the next gearValue are bright and the rest are off. With base 3 and
		/// gear 2, segments 1-3 are normal, 4-5 bright and 6-11 off.
		/// </summary>
		private void UpdateGearStat(int baseValue, int gearValue, GameObject fillParent)
		{
			for (int i = 0; i < 11; ++i)
			{
				GameObject fillObject = fillParent.transform.Find("fill" + (i + 1)).gameObject;
				GameObject brightFillObject = fillParent.transform.Find("brightFill" + (i + 1)).gameObject;
				if (i < baseValue)
				{
					fillObject.SetActive(true);
					brightFillObject.SetActive(false);
				}
				else if (i < baseValue + gearValue)
				{
					fillObject.SetActive(false);
					brightFillObject.SetActive(true);
				}
				else
				{
					fillObject.SetActive(false);
					brightFillObject.SetActive(false);
				}
			}
		}
		
		/// <summary>
		/// Makes exactly one of the three action buttons visible. The equipped test runs before the
		/// ownership test, so an owned and equipped item shows Equipped rather than Equip. A null
		/// item (just unequipped) shows Equip.
		/// </summary>
		private void UpdateItemActionButton(GearDB.Category category, GearDB.GearInfo gearInfo)
		{
			if (gearInfo == null)
			{
				_buyItemButton.gameObject.SetActive(false);
				_equipItemButton.gameObject.SetActive(true);
				_equippedItemButton.gameObject.SetActive(false);
			}
			else if (PlayerProfile.GetEquippedGear(category) == gearInfo.id)
			{
				_buyItemButton.gameObject.SetActive(false);
				_equipItemButton.gameObject.SetActive(false);
				_equippedItemButton.gameObject.SetActive(true);
			}
			else if (PlayerProfile.InventoryContainsGear(category, gearInfo.id))
			{
				_buyItemButton.gameObject.SetActive(false);
				_equipItemButton.gameObject.SetActive(true);
				_equippedItemButton.gameObject.SetActive(false);
			}
			else
			{
				_buyItemButton.gameObject.SetActive(true);
				_equipItemButton.gameObject.SetActive(false);
				_equippedItemButton.gameObject.SetActive(false);
			}
		}
		#endregion
		
		
		#region Gear category
		/// <summary>
		/// Maps _selectedTab to its category, defaulting to hats when no tab matches.
		/// </summary>
		private GearDB.Category GetSelectedGearCategory()
		{
			if (_selectedTab == _hatsTab)
			{
				return GearDB.Category.HATS;
			}
			else if (_selectedTab == _bootsTab)
			{
				return GearDB.Category.BOOTS;
			}
			else if (_selectedTab == _glovesTab)
			{
				return GearDB.Category.GLOVES;
			}
			else if (_selectedTab == _outfitsTab)
			{
				return GearDB.Category.OUTFITS;
			}
			else if (_selectedTab == _chapsTab)
			{
				return GearDB.Category.CHAPS;
			}
			
			// the default tab
			return GearDB.Category.HATS;
		}
		
		/// <summary>
		/// Resource folder for the selected tab's prefabs. Unlike the category lookup, it returns
		/// null when no tab matches.
		/// </summary>
		private string GetSelectedResourceSubDir()
		{
			if (_selectedTab == _hatsTab)
			{
				return "Hats";
			}
			else if (_selectedTab == _bootsTab)
			{
				return "Boots";
			}
			else if (_selectedTab == _glovesTab)
			{
				return "Gloves";
			}
			else if (_selectedTab == _outfitsTab)
			{
				return "Outfits";
			}
			else if (_selectedTab == _chapsTab)
			{
				return "Chaps";
			}
			
			return null;
		}
		#endregion
		
		#region Info overlay
		/// <summary>
		/// Moves the overlay to the world point under the screen centre using the main camera, then
		/// restores its original local z so its depth in front of the shop is unchanged. The device
		/// back button is also hooked up to close it.
		/// </summary>
		private void OnMoreInfoClick()
		{
			float z = _infoOverlay.transform.localPosition.z;
			_infoOverlay.transform.position = Camera.main.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, (float)Screen.height * 0.5f, 0f));
			_infoOverlay.transform.localPosition = new Vector3(_infoOverlay.transform.localPosition.x, _infoOverlay.transform.localPosition.y, z);
			_infoOverlay.SetActive(true);
			
			App.DeviceBackButtonEventManager.Subscribe(_infoOverlay, delegate() { OnInfoOverlayCloseClick(); });
		}
		
		private void OnInfoOverlayCloseClick()
		{
			_infoOverlay.SetActive(false);
		}
		#endregion
	}
}
