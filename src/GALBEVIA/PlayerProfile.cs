/*
 * Holds one player profile in a static singleton and exposes it through static properties and
 * methods for money, bull chips, energy, gear, skins, tutorial flags, career scores and records
 * against each bull. Every static accessor reads `_instance`, so `Load` or `CreateNew` must run
 * before anything else; `isLoaded`, `InstanceExists` and `GetEquippedGear` are the only members
 * that tolerate a missing profile. Data is kept in Unity `PlayerPrefs` under one key per field.
 * The inventory and equipped gear go through their own keys, and career progress and bull records
 * are stored as JSON strings. Changes stay in memory until `Save` writes every key and flushes.
 * Energy refills over time from a stored tick timestamp, which `UseEnergy`, `UpdateEnergy` and
 * `BoostEnergy` keep in step.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using UnityEngine;
using System.Collections.Generic;


namespace GALBEVIA
{
	/// <summary>
	/// This manages the player's profile data.  The Rodeo 2014 code base just freely passed what 
	/// was essentially globals around.  Being a POD class stuffed full of static functions, we retain
	/// that mechanism of public modification of data.  Ideally we would have access to more logic to
	/// protect ourselves from the errors that implies.
	/// </summary>
	[Serializable]
	public sealed class PlayerProfile
	{
		[NonSerialized] private const string FILENAME = "playerProfile";
		/// <summary>
		/// Written under the "version" key on every save. `LoadIntern` treats a stored 0 as "no
		/// profile saved", so this value must stay nonzero.
		/// </summary>
		[NonSerialized] private const int FILE_VERSION = 1;
		[NonSerialized] private const string DEFAULT_MALE_SKIN = "YoungBuck";
		[NonSerialized] private const string DEFAULT_FEMALE_SKIN = "Kira";
		/// <summary>
		/// The single shared profile. `Load` and `CreateNew` replace it, and a failed load also
		/// replaces it through `CreateNew`.
		/// </summary>
		[NonSerialized] private static PlayerProfile _instance = null;
		
		private string _name;
		private string _riderSkin;
		private int _money;
		private int _bullChips;

		private int _energy;
		/// <summary>
		/// Tick count from `DateTime.Now.Ticks` marking when the current refill period began. A
		/// value of 0 means no refill is pending; after `BoostEnergy` it makes the next update fill
		/// to the maximum.
		/// </summary>
		private long _energyFillStartTime;
		private int _totalEarnedMoney;
		private int _totalBuckedOff;
		
		/// <summary>
		/// Career scores per event and per bull. An event counts as unlocked once it has an entry
		/// here.
		/// </summary>
		private CareerProgress _careerProgress;
		private BullVsRecord _bullVsRecord;

		/// <summary>
		/// A struct held in a field, so its lists are created in the constructor and its methods
		/// are called directly on the field. Calling them on a local copy would not change the
		/// profile.
		/// </summary>
		private Inventory _inventory;
		/// <summary>
		/// Struct of gear ids, one for each equipped slot. Null or empty means the slot is empty.
		/// </summary>
		private Equipped _equipped;

		// tutorial flags
		private bool _gripTutorialComplete;
		private bool _spurTutorialComplete;
		private bool _8secondsTutorialComplete;
		private bool _proShopTutorialComplete;
		private string _lastEventSelected;
		private string _lastBullSelected;
				
		// IAP data
		private int _totalIAP;
		
		// ad data
		private float _secondsSinceLastAd;
		
		/// <summary>
		/// These three fields may be absent from older serialized data. `SetOptionalFieldDefaults`
		/// gives the two enum states their defaults before deserialization fills in whatever fields
		/// are present.
		/// </summary>
		[OptionalField(VersionAdded = 1)] 
		private RateAppState _rateAppState;
		
		[OptionalField(VersionAdded = 1)] 
		private string _rateAppVersion;
	
		[OptionalField(VersionAdded = 1)] 
		private LikeAppState _likeAppState;

		/// <summary>
		/// Builds a fresh profile with starting currency from `GameConfig`, full energy, both
		/// default skins owned and nothing equipped. `Load` also starts from this object, so these
		/// values act as fallbacks for anything the saved data does not overwrite.
		/// </summary>
		private PlayerProfile()
		{
			_name = string.Empty;
			_riderSkin = DEFAULT_MALE_SKIN;
			_money = GameConfig.PlayerStartBucks;
			_bullChips = GameConfig.PlayerStartChips;
			_energy = GameConfig.EnergyMax;
			_energyFillStartTime = 0;
			_totalEarnedMoney = 0;
			_totalBuckedOff = 0;

			_careerProgress = new CareerProgress();
			_bullVsRecord = new BullVsRecord();

			// The struct's list fields start as null, so each one is created here before
			// `UnlockSkin`, `PurchaseGear` or `Inventory.Load` can add to it.
			_inventory.skins = new List<string>();
			_inventory.skins.Add(DEFAULT_MALE_SKIN);
			_inventory.skins.Add(DEFAULT_FEMALE_SKIN);
			_inventory.hats = new List<string>();
			_inventory.boots = new List<string>();
			_inventory.gloves = new List<string>();
			_inventory.outfits = new List<string>();
			_inventory.chaps = new List<string>();

			// All slots are null, so `GetStatValue` adds no gear bonus until something is
			// equipped.
			_equipped = default(Equipped);

			_rateAppState = RateAppState.UNRATED;
			_likeAppState = LikeAppState.UNLIKED;

			// tutorials
			_gripTutorialComplete = false;
			_spurTutorialComplete = false;
			_8secondsTutorialComplete = false;
			_proShopTutorialComplete = false;
			_lastEventSelected = string.Empty;
			_lastBullSelected = string.Empty;

			// IAP data
			_totalIAP = 0;

			// ad data
			_secondsSinceLastAd = 0.0f;
		}

		/// <summary>
		/// Runs before the deserializer assigns fields, so old data without these fields keeps
		/// UNRATED and UNLIKED instead of zeroed garbage.
		/// </summary>
		[OnDeserializing]
		private void SetOptionalFieldDefaults(StreamingContext sc)
		{
			_rateAppState = RateAppState.UNRATED;
			_likeAppState = LikeAppState.UNLIKED;
		}
		
		public static bool isLoaded { get { return (_instance != null); } }
		
		public static string name
		{
			get { return _instance._name; }
			set { _instance._name = value; }
		}
		
		public static string riderSkin
		{
			get { return _instance._riderSkin; }
			set { _instance._riderSkin = value; }
		}
		
		/// <summary>
		/// Read-only from outside. Money changes only through `AwardPrize`, `SpendMoney` and
		/// `PurchaseGear`.
		/// </summary>
		public static int money
		{
			get { return _instance._money; }
		}
		
		public static int bullChips
		{
			get { return _instance._bullChips; }
		}
		
		public static int energy
		{
			get { return _instance._energy; }
		}
		
		public static int totalEarnedMoney
		{
			get { return _instance._totalEarnedMoney; }
		}
		
		public static int totalBuckedOff
		{
			get { return _instance._totalBuckedOff; }
		}

		public static RateAppState rateAppState
		{
			get { return _instance._rateAppState; }
		}
		
		public static LikeAppState likeAppState
		{
			get { return _instance._likeAppState; }
		}

		#region Rider Stat Properties
		/// <summary>
		/// Selects which field of a `GearDB.GearInfo` is summed when a rider stat is computed.
		/// </summary>
		private enum Stat
		{
			STAMINA, RECOVERY, BALANCE, SPUR, REFLEXES, STYLE
		}
		
		/// <summary>
		/// Each stat is computed again on every read from the currently equipped gear; nothing is
		/// cached.
		/// </summary>
		public static int stamina { get { return _instance.GetStatValue(Stat.STAMINA); } }
		public static int recovery { get { return _instance.GetStatValue(Stat.RECOVERY); } }
		public static int balance { get { return _instance.GetStatValue(Stat.BALANCE); } }
		public static int spur { get { return _instance.GetStatValue(Stat.SPUR); } }
		public static int reflexes { get { return _instance.GetStatValue(Stat.REFLEXES); } }
		public static int style { get { return _instance.GetStatValue(Stat.STYLE); } }
		#endregion Rider Stat Properties
		
		/// <summary>
		/// Sums every stored match score across all events on each read.
		/// </summary>
		public static int score { get { return _instance._careerProgress.GetTotalScore(); } }
		
		public static bool gripTutorialComplete { get { return _instance._gripTutorialComplete; } }
		public static bool spurTutorialComplete { get { return _instance._spurTutorialComplete; } }
		public static bool eightSecondsTutorialComplete { get { return _instance._8secondsTutorialComplete; } }
		public static bool proShopTutorialComplete { get { return _instance._proShopTutorialComplete; } }
		
		public static string lastEventSelected {
			get { return _instance._lastEventSelected; }
			set { _instance._lastEventSelected = value; }
		}
		
		public static string lastBullSelected {
			get { return _instance._lastBullSelected; }
			set { _instance._lastBullSelected = value; }
		}

		public static int totalIAP
		{
			get { return _instance._totalIAP; }
			set { _instance._totalIAP = value; }
		}
		
		public static float secondsSinceLastAd
		{
			get { return _instance._secondsSinceLastAd; }
			set { _instance._secondsSinceLastAd = value; }
		}
		
		#region Rider Stat Functions
		/// <summary>
		/// Starts from a base of 1 and adds the chosen stat from each filled gear slot, then caps
		/// the result at 11. For example, a hat giving 3 plus boots giving 4 plus gloves giving 5
		/// makes 1+3+4+5 = 13, which is returned as 11. Only the upper bound is capped, so gear
		/// with negative values could take the result below 1.
		/// </summary>
		private int GetStatValue(Stat stat)
		{
			int value = 1;
				
			// Null and empty both count as an empty slot, which covers both the default struct and
			// ids loaded from empty strings.
			if(_instance._equipped.hat != null && _instance._equipped.hat != string.Empty)
			{
				value += GetStatValue(GearDB.GetGearInfoById(GearDB.Category.HATS, _instance._equipped.hat), 
						stat);
			}
			if(_instance._equipped.boots != null && _instance._equipped.boots != string.Empty)
			{
				value += GetStatValue(GearDB.GetGearInfoById(GearDB.Category.BOOTS, _instance._equipped.boots), 
						stat);
			}
			if(_instance._equipped.gloves != null && _instance._equipped.gloves != string.Empty)
			{
				value += GetStatValue(GearDB.GetGearInfoById(GearDB.Category.GLOVES, _instance._equipped.gloves), 
						stat);
			}
			if(_instance._equipped.outfit != null && _instance._equipped.outfit != string.Empty)
			{
				value += GetStatValue(GearDB.GetGearInfoById(GearDB.Category.OUTFITS, _instance._equipped.outfit), 
						stat);
			}
			if(_instance._equipped.chaps != null && _instance._equipped.chaps != string.Empty)
			{
				value += GetStatValue(GearDB.GetGearInfoById(GearDB.Category.CHAPS, _instance._equipped.chaps), 
						stat);
			}
			
			// cap stat value at 11
			if(value >= 11)
			{
				value = 11;
			}
			
			return value;
		}
		
		/// <summary>
		/// Maps a stat to the matching field of the gear record. The final return of 0 is reached
		/// only for a value outside the enum.
		/// </summary>
		private int GetStatValue(GearDB.GearInfo gearInfo, Stat stat)
		{
			switch(stat)
			{
			case Stat.STAMINA:
				return gearInfo.stamina;
			case Stat.RECOVERY:
				return gearInfo.recovery;
			case Stat.BALANCE:
				return gearInfo.balance;
			case Stat.SPUR:
				return gearInfo.spur;
			case Stat.REFLEXES:
				return gearInfo.reflexes;
			case Stat.STYLE:
				return gearInfo.style;
			}
				
			return 0;
		}
		#endregion Rider Stat Functions
		
		/// <summary>
		/// Resets the last energy sync time, so the next update refills the energy.
		/// </summary>
		public static void BoostEnergy()
		{
			// Date 0 makes `GetTimeUntilNextEnergy` see an enormous elapsed span. The next
			// `UpdateEnergy` then keeps adding units until it reaches the maximum.
			_instance._energyFillStartTime = 0;
		}
		
		/// <summary>
		/// Removes energy points from the player's energy store
		/// Sets the last timestamp sync if the removal would start fill process.
		/// </summary>
		public static void UseEnergy(int cost)
		{
			// if we would go under the max for the first time, set a sync timestamp
			if(_instance._energy >= GameConfig.EnergyMax && _instance._energy - cost < GameConfig.EnergyMax)
			{
				// Set only when energy crosses from at or above the maximum to below it. If energy
				// is already below the maximum, the running refill period keeps its start. For
				// example, with a maximum of 5, spending 2 from 5 starts the clock, and a further
				// spend from 3 leaves it unchanged.
				_instance._energyFillStartTime = DateTime.Now.Ticks;
			}
			
			// No lower bound is checked, so energy can go negative. `LoadIntern` then catches it
			// up over time.
			_instance._energy -= cost;
		}
		
		/// <summary>
		/// Finds out how long until the next energy unit will accumulate for the current player.
		/// The answer is returned as a TimeSpan object.  The client access pattern will be something
		/// like: TimeSpan.Minutes or TimeSpan.Seconds.
		/// </summary>
		public static TimeSpan GetTimeUntilNextEnergy()
		{
			// if player has max energy points, there is nothing to wait for
			if(_instance._energy >= GameConfig.EnergyMax)
			{
				// Zero also tells `UpdateEnergy` that there is nothing to refill.
				return TimeSpan.Zero;
			}
			
			// get the current time that can be subtracted from the last sync time
			DateTime lastSyncTime = new DateTime(_instance._energyFillStartTime);
			// Time elapsed since the refill period began. The result below goes negative once more
			// than one period has passed, and `UpdateEnergy` relies on that to count several
			// units.
			TimeSpan span = DateTime.Now - lastSyncTime;
			
			// ask the game config how long an energy fill takes
			TimeSpan refillPeriod = TimeSpan.FromMinutes(GameConfig.EnergyRefillMinutes);
			
			// return the difference
			return refillPeriod - span;
		}
		
		/// <summary>
		/// This method finds how much time elapsed from the last fill point and the present
		/// time.  This span is used to update one or more energy fill points.
		/// </summary>
		public static bool UpdateEnergy()
		{
			// can't fill above maximum
			if(_instance._energy >= GameConfig.EnergyMax)
			{
				// Adds one unit for each whole refill period that has elapsed. For example, with a
				// 10-minute period and a period that began 25 minutes ago, the time left is −15
				// minutes, so one unit is added and it becomes −5. Another unit is added and it
				// becomes +5, which ends the loop unless the maximum was reached first. Returns
				// true if any unit was added.
				return false;
			}
			
			// initialize the return boolean
			bool energyUpdated = false;
			
			// constant refill period
			TimeSpan refillPeriod = TimeSpan.FromMinutes(GameConfig.EnergyRefillMinutes);
			
			// start by getting the current time from on or off
			TimeSpan timeUntilNextEnergy = GetTimeUntilNextEnergy();
			
			// all the calculations are based on the timeUntilNextEnergy
			while(timeUntilNextEnergy <= TimeSpan.Zero)
			{
				// add energy
				_instance._energy++;
				// Energy starts below the maximum and rises by one each pass, so the equality
				// check below is always met before the maximum is passed.
				energyUpdated = true;
				
				// if we reach the maximum, reset the sync time
				if(_instance._energy == GameConfig.EnergyMax)
				{
					// reset the timestamp
					_instance._energyFillStartTime = 0;
					
					// we are done here.
					return true;
				}
				
				// we didn't reach maximum energy, so let's calculate the next fill as the current
				// timeUntilNextEnergy plus a whole energy refill period.
				timeUntilNextEnergy += refillPeriod;
			}
			
			// if we did update the energy
			if(energyUpdated)
			{
				// recalculate the energyFillStartTime
				DateTime date = DateTime.Now + timeUntilNextEnergy - refillPeriod;
				// Moves the period start so the partial period carries over. In the example above,
				// 5 minutes were still left, so the start becomes now + 5 − 10 = 5 minutes ago.
				_instance._energyFillStartTime = date.Ticks;
			}
			
			// return whether we did something or not
			return energyUpdated;
		}
		
		/// <summary>
		/// You bang on bulls a lot.  This isn't specific to any bull, but let's you know where you stand
		/// statistically.
		/// </summary>
		public static void AnotherOneBitesTheDust()
		{
			_instance._totalBuckedOff++;
		}
		
		#region Career Score Functions
		/// <summary>
		/// Forwards to `CareerProgress`, which keeps only the best score per bull. It also creates
		/// the event's entry if none exists, and that makes `IsEventUnlocked` return true for the
		/// event.
		/// </summary>
		public static void SetMatchScore(string eventID, string bullID, int score)
		{
			_instance._careerProgress.SetMatchScore(eventID, bullID, score);
		}
		
		public static int GetMatchScore(string eventID, string bullID)
		{
			return _instance._careerProgress.GetMatchScore(eventID, bullID);
		}
		
		public static int GetEventScore(string eventID)
		{
			return _instance._careerProgress.GetEventScore(eventID);
		}
		
		public static int GetPerfectMatchCount()
		{
			return _instance._careerProgress.GetPerfectMatchCount();
		}
		#endregion Career Score Functions

		/// <summary>
		/// Win money. 
		/// </summary>
		public static void AwardPrize(int money)
		{
			// Prizes count toward both the spendable balance and the lifetime total. Spending only
			// lowers the balance.
			_instance._money += money;
			_instance._totalEarnedMoney += money;
		}
		
		/// <summary>
		/// Win bull chips, from getting single buck matches in events you've already unlocked.
		/// </summary>
		public static void AwardBullChips(int bullChips)
		{
			// Bull chips have no lifetime total; only the current balance is kept.
			_instance._bullChips += bullChips;
		}

		public static void SpendMoney(int money)
		{
			// No balance check is made, so callers must confirm the player can pay.
			_instance._money -= money;
		}
		
		/// <summary>
		/// Bull chips are for unlocked bulls.  No management required.
		/// </summary>
		public static void SpendBullChips(int bullChips)
		{
			_instance._bullChips -= bullChips;
		}
		
		/// <summary>
		/// `CareerProgress.UnlockEvent` always stores a new, empty entry. Unlocking an event that
		/// already has scores therefore discards them.
		/// </summary>
		public static void UnlockEvent(string eventID)
		{ 
			// unlock in save
			_instance._careerProgress.UnlockEvent(eventID);

			// record in analytics
			var dict = new Hashtable();
			dict["EventID"] = eventID;
			// The score reported is the career total read after the unlock.
			dict["PlayerScore"] = score;
			App.FuseBoxxManager.RegisterEvent("EventUnlocked", dict);
		}
		
		public static bool IsEventUnlocked(string eventID)
		{
			return _instance._careerProgress.IsEventUnlocked(eventID);
		}
		
		/// <summary>
		/// Returns false and changes nothing when the skin is already owned, so the list holds each
		/// skin id once.
		/// </summary>
		public static bool UnlockSkin(string skinID)
		{
			if(_instance._inventory.skins.Contains(skinID))
			{
				return false;
			}
			
			_instance._inventory.skins.Add(skinID);
			return true;
		}
		
		public static bool IsSkinUnlocked(string skinID)
		{
			return _instance._inventory.skins.Contains(skinID);
		}
		
		/// <summary>
		/// Adds the id and deducts the catalog cost without checking ownership or balance, so
		/// callers must check both first. An unknown category gives a null list and the `Add`
		/// throws.
		/// </summary>
		public static void PurchaseGear(GearDB.Category category, string gearID)
		{
			List<string> inventory = _instance.GetInventoryByCategory(category);
			GearDB.GearInfo info = GearDB.GetGearInfoById(category, gearID);
			// Captured before the deduction, so the analytics event reports the balance as it was
			// before the purchase.
			var preBalance = money;
			
			inventory.Add(gearID);
			_instance._money -= info.cost;

			// record in analytics
			var dict = new Hashtable();
			dict["GearID"] = gearID;
			dict["WalletBalance"] = preBalance;
			App.FuseBoxxManager.RegisterEvent("GearPurchased", dict);			
		}
		
		/// <summary>
		/// Allows other areas of the game to examine the client state inventory without mutating it.
		/// </summary>
		public static bool InventoryContainsGear(GearDB.Category category, string gearID)
		{
			// Shares the category lookup with `PurchaseGear`; an unknown category throws here as
			// well.
			List<string> inventory = _instance.GetInventoryByCategory(category);
			return inventory.Contains(gearID);
		}

		/// <summary>
		/// Sets the slot without checking the inventory. A category outside the five slots is
		/// ignored.
		/// </summary>
		public static void EquipGear(GearDB.Category category, string gearID)
		{
			switch(category)
			{
			case GearDB.Category.HATS:
				_instance._equipped.hat = gearID;
				break;
			case GearDB.Category.BOOTS:
				_instance._equipped.boots = gearID;
				break;
			case GearDB.Category.GLOVES:
				_instance._equipped.gloves = gearID;
				break;
			case GearDB.Category.OUTFITS:
				_instance._equipped.outfit = gearID;
				break;
			case GearDB.Category.CHAPS:
				_instance._equipped.chaps = gearID;
				break;
			}
		}
		
		/// <summary>
		/// Returns an empty string when no profile is loaded and null for an unknown category. A
		/// slot that was never filled, or was loaded from an empty string, also returns null.
		/// </summary>
		public static string GetEquippedGear(GearDB.Category category)
		{
			if(_instance == null)
			{
				return String.Empty;
			}
			switch (category)
			{
			case GearDB.Category.HATS:
				return _instance._equipped.hat;
			case GearDB.Category.BOOTS:
				return _instance._equipped.boots;
			case GearDB.Category.GLOVES:
				return _instance._equipped.gloves;
			case GearDB.Category.OUTFITS:
				return _instance._equipped.outfit;
			case GearDB.Category.CHAPS:
				return _instance._equipped.chaps;
			default:
				return null;
			}
		}

		/// <summary>
		/// Maps a gear category to its inventory list and returns null for any other category.
		/// </summary>
		private List<string> GetInventoryByCategory(GearDB.Category category)
		{
			switch(category)
			{
			case GearDB.Category.HATS: return _inventory.hats;
			case GearDB.Category.BOOTS: return _inventory.boots;
			case GearDB.Category.GLOVES: return _inventory.gloves;
			case GearDB.Category.OUTFITS: return _inventory.outfits;
			case GearDB.Category.CHAPS: return _inventory.chaps;
			default:	return null;
			}
		}
		
		/// <summary>
		/// True as soon as any category has an item priced for the current balance that the player
		/// does not own yet. Categories are checked in order and the check stops at the first hit.
		/// </summary>
		public static bool CanAffordAnyGear()
		{
			if(_instance.CanAffordAnyGear(GearDB.Category.HATS))
			{
				return true;
			}
			if(_instance.CanAffordAnyGear(GearDB.Category.BOOTS))
			{
				return true;
			}
			if(_instance.CanAffordAnyGear(GearDB.Category.GLOVES))
			{
				return true;
			}
			if(_instance.CanAffordAnyGear(GearDB.Category.OUTFITS))
			{
				return true;
			}
			if(_instance.CanAffordAnyGear(GearDB.Category.CHAPS))
			{
				return true;
			}
			
			return false;
		}

		private bool CanAffordAnyGear(GearDB.Category category)
		{
			// Works from the catalog items that `GearDB.GetGearThatCostsLessThan` returns for the
			// current balance.
			var affordableGear = GearDB.GetGearThatCostsLessThan(_money, category);
			foreach(var info in affordableGear)
			{
				// Calls the static `InventoryContainsGear`, which reads `_instance`. This overload
				// is only invoked on `_instance`, so both refer to the same profile.
				if(!InventoryContainsGear(category, info.id))
				{
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Each tutorial setter sets its flag in memory and reports an analytics event. The flag
		/// persists only after the next `Save`.
		/// </summary>
		public static void SetGripTutorialComplete()
		{
			_instance._gripTutorialComplete = true;
			App.FuseBoxxManager.RegisterEvent("GripTutorialComplete", null);
		}

		public static void SetSpurTutorialComplete()
		{
			_instance._spurTutorialComplete = true;
			App.FuseBoxxManager.RegisterEvent("SpurTutorialComplete", null);
		}

		public static void Set8SecondsTutorialComplete()
		{
			_instance._8secondsTutorialComplete = true;
			App.FuseBoxxManager.RegisterEvent("8SecondsTutorialComplete", null);
		}
		
		public static void SetProShopTutorialComplete()
		{
			_instance._proShopTutorialComplete = true;
			App.FuseBoxxManager.RegisterEvent("ProShopTutorialComplete", null);
		}
	
		#region Bull VS Record
		/// <summary>
		/// bull VS player stats for Rate Us popping
		/// </summary>
		public static int GetWinsVsBull(string bullID)
		{
			// Counts are zero for a bull with no recorded rides.
			return _instance._bullVsRecord.GetWinCountVsBull(bullID);
		}

		public static int GetLossesVsBull(string bullID)
		{
			return _instance._bullVsRecord.GetLossCountVsBull(bullID);
		}

		public static int GetTotalRidesOnBull(string bullID)
		{
			return _instance._bullVsRecord.GetTotalRidesForBull(bullID);
		}

		public static int GetWins()
		{
			return _instance._bullVsRecord.GetWinCount();
		}

		public static int GetLosses() 
		{
			return _instance._bullVsRecord.GetLossCount();
		}
		
		public static int GetTotalRides()
		{
			return _instance._bullVsRecord.GetTotalRides();
		}

		/// <summary>
		/// Adds the given wins and losses both to this bull's counts and to the running totals.
		/// </summary>
		public static void UpdateBullVsRecord (string bullID, int win, int loss)
		{
			_instance._bullVsRecord.UpdateRecordVsBull(bullID, win, loss);
		}
		#endregion Bull VS Record

		#region Load/Save
		/// <summary>
		/// Saves straight away, so the new profile's keys, including a nonzero version, exist in
		/// `PlayerPrefs` at once.
		/// </summary>
		public static void CreateNew()
		{
			Debug.Log("[PlayerProfile] Creating new Player Profile.");
			_instance = new PlayerProfile();
			PlayerProfile.Save();
		}

		public static bool Load()
		{
			// Starts from a default profile so the nested objects and lists already exist for the
			// loaders to fill. When nothing is saved, this default instance stays in place and
			// false is returned.
			_instance = new PlayerProfile();
			return _instance.LoadIntern();
		}
		
		private bool LoadIntern()
		{
			// don't worry about version yet, as no data schema has been implemented.

			bool success = true;
			try
			{
				// A missing version key reads as 0, meaning no profile has ever been saved.
				int version = PlayerPrefs.GetInt("version", 0);
				if(version == 0)
				{
					return false;
				}
				
				_name = PlayerPrefs.GetString("name");
				// A missing skin key falls back to "Cecil", not to the constructor's default skin.
				_riderSkin = PlayerPrefs.GetString("riderSkin", "Cecil");

				_money = PlayerPrefs.GetInt("money");
				_bullChips = PlayerPrefs.GetInt("bullChips", 0);

				_energy = PlayerPrefs.GetInt("energy", GameConfig.EnergyMax);
				// The timestamp is a 64-bit tick count and is stored as a string, since
				// `PlayerPrefs` integers are 32-bit. A missing value starts the refill period now.
				string timeHackCheckValue = PlayerPrefs.GetString("energyFillStartTime", null);
				if(timeHackCheckValue == null || timeHackCheckValue == string.Empty)
				{
					_energyFillStartTime = System.DateTime.Now.Ticks;
				}
				else
				{
					// Non-numeric text throws here, which sends the whole load to the catch block
					// below.
					_energyFillStartTime = Convert.ToInt64(timeHackCheckValue);
				}

				_totalEarnedMoney = PlayerPrefs.GetInt("totalEarnedMoney");
				_totalBuckedOff = PlayerPrefs.GetInt("totalBuckedOff");
				
				string careerProg = PlayerPrefs.GetString("careerProgress");
				// The `Load` methods of career progress and the bull record return false when
				// parsing fails. That result is ignored, so the objects keep whatever they held
				// before the call.
				_careerProgress.Load(careerProg);

				// Both calls mutate the struct fields in place. The order does not matter, since
				// neither reads the other.
				_inventory.Load();
				_equipped.Load();

				string bullRecord = PlayerPrefs.GetString("bullVsRecord");
				_bullVsRecord.Load(bullRecord);
				
				// Missing keys read as 0, which is UNRATED and UNLIKED.
				_rateAppState = (RateAppState)PlayerPrefs.GetInt("rateAppState");
				_rateAppVersion = PlayerPrefs.GetString("rateAppVersion");
				_likeAppState = (LikeAppState)PlayerPrefs.GetInt("likeAppState");

				// tutorials
				_gripTutorialComplete = PlayerPrefs.GetInt("gripTutorialComplete", 0) != 0;
				_spurTutorialComplete = PlayerPrefs.GetInt("spurTutorialComplete", 0) != 0;
				_8secondsTutorialComplete = PlayerPrefs.GetInt("8secondsTutorialComplete", 0) != 0;
				_proShopTutorialComplete = PlayerPrefs.GetInt("proShopTutorialComplete", 0) != 0;
				_lastEventSelected = PlayerPrefs.GetString("lastEventSelected", string.Empty);
				_lastBullSelected = PlayerPrefs.GetString("lastBullSelected", string.Empty);
				
				// IAP data
				_totalIAP = PlayerPrefs.GetInt("totalIAP", 0);
				
				// ad data
				_secondsSinceLastAd = PlayerPrefs.GetFloat("secondsSinceLastAd", 0.0f);

				// when a previous session ends with some negative energy points like -50, it can take a
				// long while before refresh, so move the time sync forward
				UpdateEnergy();
			}
			catch(Exception ex)
			{
				// Any exception during loading erases every `PlayerPrefs` key in the app, not only
				// this profile's. `CreateNew` then replaces `_instance` and saves it, so the
				// partly filled object this method was working on is discarded.
				Debug.LogWarning(ex.Message);
				success = false;
				PlayerPrefs.DeleteAll();
				CreateNew();
			}
			
			return success;
		}
		
		public static void Save()
		{
			// Throws if no profile is loaded.
			_instance.SaveInternal();
		}
		
		private void SaveInternal()
		{
			try
			{
				// Written first so that later loads see a saved profile.
				PlayerPrefs.SetInt("version", FILE_VERSION);
				
				PlayerPrefs.SetString("name", _name);
				PlayerPrefs.SetString("riderSkin", _riderSkin);

				PlayerPrefs.SetInt("money", _money);
				PlayerPrefs.SetInt("bullChips", _bullChips);

				PlayerPrefs.SetInt("energy", _energy);
				// Stored as text to keep the full 64-bit tick value.
				PlayerPrefs.SetString("energyFillStartTime", _energyFillStartTime.ToString());
				PlayerPrefs.SetInt("totalEarnedMoney", _totalEarnedMoney);
				PlayerPrefs.SetInt("totalBuckedOff", _totalBuckedOff);
				
				string careerProg = _careerProgress.Save();
				PlayerPrefs.SetString("careerProgress", careerProg);

				// Each struct writes its own `inventory:` and `equipped:` keys.
				_inventory.Save();
				_equipped.Save();
				
				string bullRecord = _bullVsRecord.Save();
				PlayerPrefs.SetString("bullVsRecord", bullRecord);
				
				PlayerPrefs.SetInt("rateAppState", (int)_rateAppState);
				PlayerPrefs.SetString("rateAppVersion", _rateAppVersion);
				PlayerPrefs.SetInt("likeAppState", (int)_likeAppState);

				// tutorials
				PlayerPrefs.SetInt("gripTutorialComplete", _gripTutorialComplete ? 1 : 0);
				PlayerPrefs.SetInt("spurTutorialComplete", _spurTutorialComplete ? 1 : 0);
				PlayerPrefs.SetInt("8secondsTutorialComplete", _8secondsTutorialComplete ? 1 : 0);
				PlayerPrefs.SetInt("proShopTutorialComplete", _proShopTutorialComplete ? 1 : 0);
				PlayerPrefs.SetString("lastEventSelected", _lastEventSelected);
				PlayerPrefs.SetString("lastBullSelected", _lastBullSelected);

				// IAP Info
				PlayerPrefs.SetInt("totalIAP", _totalIAP);

				// Ad Info
				PlayerPrefs.SetFloat("secondsSinceLastAd", _secondsSinceLastAd);
				
				// game state changed enough, it's time to save for real
				PlayerPrefs.Save();
			}
			catch(PlayerPrefsException e)
			{
				Debug.LogException(e);
				// The exception is logged and then rethrown. `PlayerPrefs.Save` is not reached, so
				// keys set before the failure stay unflushed.
				throw;
			}
		}
		#endregion Load/Save
		
		/// <summary>
		/// Same check as `isLoaded`.
		/// </summary>
		public static bool InstanceExists()
		{
			return _instance != null;
		}

		#region Nested Classes
		[Serializable]
		public enum RateAppState
		{
			UNRATED, RATED, DONT_ASK
		}
		
		[Serializable]
		public enum LikeAppState
		{
			UNLIKED, LIKED, DONT_ASK
		}
		
		[Serializable]
		private sealed class CareerProgress
		{
			/// <summary>
			/// Keyed by event id. Having a key is what marks an event as unlocked.
			/// </summary>
			public Dictionary<string, CareerEventProgress> events;

			public CareerProgress()
			{
				events = new Dictionary<string, CareerEventProgress>();
			}
			
			public void UnlockEvent(string eventID)
			{
				// Overwrites any entry already stored for the event.
				events[eventID] = new CareerEventProgress();
			}
			
			public bool IsEventUnlocked(string eventID)
			{
				return events.ContainsKey(eventID);
			}
			
			public void SetMatchScore(string eventID, string bullID, int score)
			{
				// Creates the event entry on first score, which also unlocks the event.
				if(!events.ContainsKey(eventID))
				{
					events[eventID] = new CareerEventProgress();
				}
				
				events[eventID].SetMatchScore(bullID, score);
			}
			
			public int GetMatchScore(string eventID, string bullID)
			{
				if(!events.ContainsKey(eventID))
				{
					// −1 means the event has no entry at all. `GetEventScore` returns 0 in the
					// same case.
					return -1;
				}
				
				return events[eventID].GetMatchScore(bullID);					
			}
			
			public int GetEventScore(string eventID)
			{
				if(!events.ContainsKey(eventID))
				{
					return 0;
				}
				
				return events[eventID].GetCombinedScore();
			}
			
			public int GetTotalScore()
			{
				int total = 0;
				// Adds the combined score of every event, whether or not any scores are recorded.
				foreach(CareerEventProgress progress in events.Values)
				{
					total += progress.GetCombinedScore();
				}
				
				return total;
			}
	
			/// <summary>
			/// Totals the per-event counts of scores at or above the threshold used in
			/// `CareerEventProgress`.
			/// </summary>
			public int GetPerfectMatchCount()
			{
				int total = 0;
				foreach(CareerEventProgress progress in events.Values)
				{
					total += progress.GetPerfectMatchCount();
				}
				
				return total;
			}

			#region Load/Save
			/// <summary>
			/// Expects a JSON object that maps each event id to an object of bull id to score. Null
			/// or unparsable input returns false and leaves the existing events untouched. Each
			/// event found replaces any entry with the same key.
			/// </summary>
			public bool Load(string jsonData)
			{
				SimpleJSON.JSONNode root = SimpleJSON.JSON.Parse(jsonData);
				if(root == null)
				{
					return false;
				}
				
				var catalog = root.AsObject;
				var it = catalog.GetEnumerator();
				while(it.MoveNext())
				{
					var evt = (KeyValuePair<string, SimpleJSON.JSONNode>)it.Current;
					string key = evt.Key;
					events[key] = new CareerEventProgress();
					events[key].Load(evt.Value);
				}
				
				return true;
			}
			
			public string Save()
			{
				var ret = new SimpleJSON.JSONClass();
				foreach(var kvp in events)
				{
					ret.Add(kvp.Key, kvp.Value.Save());
				}
				
				return ret.ToString();
			}
			#endregion Load/Save
		}

		[Serializable]
		private sealed class CareerEventProgress
		{
			public Dictionary<string, int> matchScores;
			
			public CareerEventProgress()
			{
				matchScores = new Dictionary<string, int>();
			}
			
			public void SetMatchScore(string bullID, int score)
			{
				// Only a strictly higher stored score is kept. An equal score is written again
				// with the same value.
				if(matchScores.ContainsKey(bullID) && matchScores[bullID] > score)
				{
					// keep the best score
					return;
				}
				
				matchScores[bullID] = score;
			}
			
			public int GetMatchScore(string bullID)
			{
				if(!matchScores.ContainsKey(bullID))
				{
					// −1 marks a bull with no recorded match, so a real score of 0 can be told
					// apart from no score.
					return -1;
				}
				
				return matchScores[bullID];
			}
			
			public int GetCombinedScore()
			{
				int combined = 0;
				foreach(int score in matchScores.Values)
				{
					combined += score;
				}
				
				return combined;
			}
			
			public int GetPerfectMatchCount()
			{
				int total = 0;
				foreach(int matchScore in matchScores.Values)
				{
					// Scores of at least 30000 count; the threshold is fixed here.
					if(matchScore >= 30000)
					{
						total++;
					}
				}
				
				return total;
			}
			
			#region Load/Save
			/// <summary>
			/// Fills scores from a JSON object of bull id to integer, overwriting matching keys.
			/// Returns false only for a null node.
			/// </summary>
			public bool Load(SimpleJSON.JSONNode matchData)
			{
				if(matchData == null)
				{
					return false;
				}
				
				var matches = matchData.AsObject;
				var it = matches.GetEnumerator();
				while(it.MoveNext())
				{
					var match = (KeyValuePair<string, SimpleJSON.JSONNode>)it.Current;
					matchScores[match.Key] = match.Value.AsInt;
				}
				
				return true;
			}
			
			/// <summary>
			/// Builds the per-event object that `CareerProgress.Save` nests under the event id.
			/// </summary>
			public SimpleJSON.JSONNode Save()
			{
				var matches = new SimpleJSON.JSONClass();
				foreach(var kvp in matchScores)
				{
					matches.Add(kvp.Key, new SimpleJSON.JSONData(kvp.Value));
				}
				
				return matches;
			}
			#endregion Load/Save
		}

		/// <summary>
		/// Owned gear ids per category plus owned skins. Each list is saved as one comma-joined
		/// string under an `inventory:` key.
		/// </summary>
		[Serializable]
		private struct Inventory
		{
			public List<string> skins;
			public List<string> hats;
			public List<string> boots;
			public List<string> gloves;
			public List<string> outfits;
			public List<string> chaps;

			/// <summary>
			/// An empty or missing key leaves a list as it was. For gear that is the empty list
			/// from the constructor; for skins it keeps the two defaults.
			/// </summary>
			public void Load()
			{
				string skinData = PlayerPrefs.GetString("inventory:skins");
				if(skinData != null && skinData != string.Empty)
				{
					// Gear and skin ids must not contain commas, since the list is stored joined
					// by commas. The saved list holds the two default skins the constructor
					// added, so it replaces them.
					skins.Clear();
					skins.AddRange(skinData.Split(','));
				}
					
				string hatData = PlayerPrefs.GetString("inventory:hats");
				if(hatData != null && hatData != string.Empty)
				{
					// Gear lists are appended to the empty lists the constructor created, so
					// loading twice into the same instance would duplicate entries.
					hats.AddRange(hatData.Split(','));
				}
					
				string bootData = PlayerPrefs.GetString("inventory:boots");
				if(bootData != null && bootData != string.Empty)
				{
					boots.AddRange(bootData.Split(','));
				}
				
				string gloveData = PlayerPrefs.GetString("inventory:gloves");
				if(gloveData != null && gloveData != string.Empty)
				{
					gloves.AddRange(gloveData.Split(','));
				}
					
				string outfitData = PlayerPrefs.GetString("inventory:outfits");
				if(outfitData != null && outfitData != string.Empty)
				{
					outfits.AddRange(outfitData.Split(','));
				}
					
				string chapData = PlayerPrefs.GetString("inventory:chaps");
				if(chapData != null && chapData != string.Empty)
				{
					chaps.AddRange(chapData.Split(','));
				}
			}
			
			/// <summary>
			/// An empty list is saved as an empty string, and `Load` skips it.
			/// </summary>
			public void Save()
			{
				PlayerPrefs.SetString("inventory:skins", string.Join(",", skins.ToArray()));
				PlayerPrefs.SetString("inventory:hats", string.Join(",", hats.ToArray()));
				PlayerPrefs.SetString("inventory:boots", string.Join(",", boots.ToArray()));
				PlayerPrefs.SetString("inventory:gloves", string.Join(",", gloves.ToArray()));
				PlayerPrefs.SetString("inventory:outfits", string.Join(",", outfits.ToArray()));
				PlayerPrefs.SetString("inventory:chaps", string.Join(",", chaps.ToArray()));
			}
		}
		
		/// <summary>
		/// Ids of gear worn in each slot, read by `GetStatValue` and `GetEquippedGear`.
		/// </summary>
		[Serializable]
		private struct Equipped
		{
			public string hat;
			public string boots;
			public string gloves;
			public string outfit;
			public string chaps;
			
			public bool Load()
			{
				hat = PlayerPrefs.GetString("equipped:hat");
				// Empty strings, which is what an empty or missing key reads as, are turned into
				// null so an empty slot has one form in memory.
				if(hat == string.Empty)
				{
					hat = null;
				}
				boots = PlayerPrefs.GetString("equipped:boots");
				if(boots == string.Empty)
				{
					boots = null;
				}
				gloves = PlayerPrefs.GetString("equipped:gloves");
				if(gloves == string.Empty)
				{
					gloves = null;
				}
				outfit = PlayerPrefs.GetString("equipped:outfit");
				if(outfit == string.Empty)
				{
					outfit = null;
				}
				chaps = PlayerPrefs.GetString("equipped:chaps");
				if(chaps == string.Empty)
				{
					chaps = null;
				}
				
				return true;
			}
			
			/// <summary>
			/// Writes each slot under its `equipped:` key.
			/// </summary>
			public void Save()
			{
				PlayerPrefs.SetString("equipped:hat", hat);
				PlayerPrefs.SetString("equipped:boots", boots);
				PlayerPrefs.SetString("equipped:gloves", gloves);
				PlayerPrefs.SetString("equipped:outfit", outfit);
				PlayerPrefs.SetString("equipped:chaps", chaps);
			}
		}
		
		// player performance data
		[Serializable]
		private sealed class BullVsRecord
		{
			/// <summary>
			/// `UpdateRecordVsBull` writes both dictionaries for every bull it touches, so they
			/// share the same keys. `Save` depends on this when it reads losses for each key it
			/// finds in the win counts.
			/// </summary>
			public Dictionary<string, int> bullWinCount;
			public Dictionary<string, int> bullLossCount;
				
			public int totalWinCount;
			public int totalLossCount;
				
			public BullVsRecord()
			{
				bullWinCount = new Dictionary<string, int>();
				bullLossCount = new Dictionary<string, int>();
			}
			
			/// <summary>
			/// Missing entries count as 0 before the given wins and losses are added. For example,
			/// a first call with 1 win and 0 losses stores 1 and 0 and raises the totals by 1 and
			/// 0.
			/// </summary>
			public void UpdateRecordVsBull(string bullID, int wins, int losses)
			{
				int winCount = 0;
				if(bullWinCount.ContainsKey(bullID))
				{
					winCount = bullWinCount[bullID];
				}
				winCount += wins;
				bullWinCount[bullID] = winCount;
					
				int lossCount = 0;
				if(bullLossCount.ContainsKey(bullID))
				{
					lossCount = bullLossCount[bullID];
				}
				lossCount += losses;
				bullLossCount[bullID] = lossCount;
					
				totalWinCount += wins;
				totalLossCount += losses;
			}
				
			public int GetWinCountVsBull(string bullID)
			{
				if(bullWinCount.ContainsKey(bullID))
				{
					return bullWinCount[bullID];
				}
					
				return 0;
			}
				
			public int GetLossCountVsBull(string bullID)
			{
				if(bullLossCount.ContainsKey(bullID))
				{
					return bullLossCount[bullID];
				}
					
				return 0;
			}
				
			/// <summary>
			/// Sums the two counts for the bull, treating a missing count as 0.
			/// </summary>
			public int GetTotalRidesForBull(string bullID)
			{
				int win = 0;
				int loss = 0;
				if(bullWinCount.ContainsKey(bullID))
				{
					win = bullWinCount[bullID];
				}
				if(bullLossCount.ContainsKey(bullID))
				{
					loss = bullLossCount[bullID];
				}
					
				return win + loss;
			}
				
			public int GetWinCount()
			{
				return totalWinCount;
			}
				
			public int GetLossCount() 
			{
				return totalLossCount;
			}
			
			public int GetTotalRides()
			{
				return totalWinCount + totalLossCount;
			}

			#region Load/Save
			/// <summary>
			/// Expects a JSON object that maps bull id to a "wins|losses" string. Null, unparsable
			/// or non-object input returns false and leaves the record as it was. An entry without
			/// two integer parts throws, and `LoadIntern` catches it.
			/// </summary>
			public bool Load(string bullData)
			{
				if(bullData == null)
				{
					return false;
				}
				
				SimpleJSON.JSONNode root = SimpleJSON.JSON.Parse(bullData);
				if(root == null)
				{
					return false;
				}
				
				var catalog = root.AsObject;
				if(catalog == null)
				{
					return false;
				}

				// The totals are rebuilt from the loaded entries rather than stored. Bull entries
				// already in the dictionaries are overwritten by key but not cleared.
				totalWinCount = 0;
				totalLossCount = 0;
				var it = catalog.GetEnumerator();
				while(it.MoveNext())
				{
					var pair = (KeyValuePair<string, SimpleJSON.JSONNode>)it.Current;
					string bullID = pair.Key;
					string recordPair = pair.Value;
					// "3|2" gives wins 3 and losses 2. Empty parts are dropped, so "3||2" parses
					// the same way.
					string[] values = recordPair.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
					int win = int.Parse(values[0]);
					int loss = int.Parse(values[1]);
					
					bullWinCount[bullID] = win;
					bullLossCount[bullID] = loss;
					
					totalWinCount += win;
					totalLossCount += loss;
				}
				
				return true;
			}
			
			/// <summary>
			/// Writes each bull as "wins|losses" text under its id, the format that `Load` splits.
			/// </summary>
			public string Save()
			{
				// go old school
				SimpleJSON.JSONClass json = new SimpleJSON.JSONClass();
				foreach(var kvp in bullWinCount)
				{
					int win = bullWinCount[kvp.Key];
					// Uses the same key as the win count, relying on both dictionaries holding
					// every bull.
					int loss = bullLossCount[kvp.Key];
					string records = win.ToString() + "|" + loss.ToString();
					json.Add(kvp.Key, new SimpleJSON.JSONData(records));
				}
				
				return json.ToString();
			}
			#endregion Load/Save
		}
		#endregion Nested Classes
	}
}
