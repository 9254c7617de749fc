/*
 * Tests the shop scene end to end by tapping, swiping and pressing keys on UI objects found by
 * hierarchy path, then checks the visible text, PlayerProfile values and what was saved. OpenShop
 * builds and saves a fresh profile before the scene loads, so each test starts from a known
 * balance and wardrobe. Own grants gear without changing that balance. StatBar and TabAlerts turn
 * groups of UI objects into short strings, and NewAchievements returns only reports made since its
 * last call. The final tests call PlayerProfile directly without loading the scene.
 */
using System;
using System.Linq;
using App;
using GALBEVIA;
using GALBEVIA.FrontEnd;
using UnityEngine;
using Xunit;
using static GALBEVIA.GearDB.Category;

public class ShopTests : GameTest
{
    const string Shop = "Pro Shop/panels/Item Shop/";
    const string Bar = "Pro Shop/CurrencyBar/";
    const string Box = Bar + "alert box/";
    /// <summary>
    /// How many entries of Social.reportedProgress NewAchievements has already returned; each test
    /// gets a fresh instance, so it starts at 0.
    /// </summary>
    int _seenReports;

    // A saved profile with the shop tutorial done, then the Pro Shop open with its pan finished.
    static void OpenShop(int money = 0, Action setup = null)
    {
        PlayerProfile.CreateNew();
        PlayerProfile.AwardPrize(money);
        PlayerProfile.SetProShopTutorialComplete();
        // setup runs before Save, so its changes are part of the profile the scene loads.
        setup?.Invoke();
        PlayerProfile.Save();
        EngineHost.LoadFirstScene("Pro Shop");
        Frames(30);
    }

    // Owns the gear without spending, and wears it if asked.
    static void Own(GearDB.Category category, string id, bool equip = false)
    {
        PlayerProfile.PurchaseGear(category, id);
        // Pays the cost back after the purchase, so in CanAffordAnyGearSkipsOwnedGear the 160
        // awarded is still 160 after three items are owned.
        PlayerProfile.AwardPrize(GearDB.GetGearInfoById(category, id).cost);
        if (equip) PlayerProfile.EquipGear(category, id);
    }

    /// <summary>
    /// GameObject.Find returns only active objects, so Shown is false for objects that exist but
    /// are hidden.
    /// </summary>
    static bool Shown(string path) => GameObject.Find(path) != null;

    static FrontEndRider Rider() => Find("Pro Shop/idle rider").GetComponent<FrontEndRider>();

    static void OpenRiderView()
    {
        Tap("Pro Shop/rider");
        Frames(30);
    }

    // A gear stat bar: '=' rider segment, '+' the item's bright segment, '.' empty.
    static string StatBar(string stat)
    {
        // Checks segments 1 to 11 in order and prefers fill over brightFill, so "==++......."
        // means fill1 and fill2, then brightFill3 and brightFill4.
        return string.Concat(Enumerable.Range(1, 11).Select(n =>
            Shown(Shop + "stats/" + stat + "/fill" + n) ? '=' : Shown(Shop + "stats/" + stat + "/brightFill" + n) ? '+' : '.'));
    }

    // The tab alert balloons, hats to chaps: '!' shown.
    static string TabAlerts()
    {
        return string.Concat(new[] { "hats", "boots", "gloves", "outfits", "chaps" }.Select(c => Shown(Shop + "tabs/" + c + "/alert") ? '!' : '.'));
    }

    // Achievement numbers reported since the last call, e.g. "11 12".
    string NewAchievements()
    {
        // Keeps the text after each key's last underscore; a key with no underscore is kept whole,
        // because LastIndexOf returns -1.
        var ids = Social.reportedProgress.Skip(_seenReports).Select(p => p.Key.Substring(p.Key.LastIndexOf('_') + 1));
        _seenReports = Social.reportedProgress.Count;
        return string.Join(" ", ids);
    }

    /// <summary>
    /// Drags horizontally at a fixed height of 300, so only the x positions vary.
    /// </summary>
    static void Swipe(float fromX, float toX) => Swipe(new Vector2(fromX, 300), new Vector2(toX, 300));

    [Fact]
    public void GearTabsSwapBrowseAndShowStatsOverRider()
    {
        OpenShop(0, () => { Own(HATS, "black", true); Own(BOOTS, "americana", true); });
        Assert.False(Shown(Shop + "tabs/hats/tab_hats"));
        Assert.True(Shown(Shop + "tabs/hats/tab_hats_selected"));
        Assert.Equal("Black Hat", Text(Shop + "gear name"));
        Assert.Equal(1800.ToString("n0"), Text(Shop + "gear cost"));
        Assert.StartsWith("black", Find(Shop + "gear holder").transform.GetChild(0).name);
        // Rider without the worn black hat (style 1 + boots 1), then the hat's own segments.
        Assert.Equal("==++.......", StatBar("style"));
        Assert.Equal("=+.........", StatBar("reflexes"));

        // Champion Hat is the last hat, so a further next tap or a leftward swipe stays on it. A
        // rightward swipe from x 800 goes back to Black Hat, while one from x 500 leaves the item
        // as it is and does not open the rider view.
        Tap(Shop + "next item");
        Assert.Equal("Champion Hat", Text(Shop + "gear name"));
        Assert.Equal("===++......", StatBar("spur"));
        Tap(Shop + "next item");
        Assert.Equal("Champion Hat", Text(Shop + "gear name"));
        Swipe(1000, 800);
        Assert.Equal("Champion Hat", Text(Shop + "gear name"));
        Swipe(800, 1000);
        Assert.Equal("Black Hat", Text(Shop + "gear name"));
        Swipe(500, 700);
        Assert.Equal("Black Hat", Text(Shop + "gear name"));
        Assert.False(Shown("Pro Shop/selected rider"));
        Swipe(1000, 800);
        Assert.Equal("Champion Hat", Text(Shop + "gear name"));

        // Switching tabs swaps the plain and selected tab images and replaces the model, leaving
        // one child under the gear holder.
        Tap(Shop + "tabs/boots/tab_boots");
        Assert.True(Shown(Shop + "tabs/hats/tab_hats"));
        Assert.False(Shown(Shop + "tabs/hats/tab_hats_selected"));
        Assert.False(Shown(Shop + "tabs/boots/tab_boots"));
        Assert.True(Shown(Shop + "tabs/boots/tab_boots_selected"));
        Assert.Equal("Americana Boots", Text(Shop + "gear name"));
        Assert.Equal(1, Find(Shop + "gear holder").transform.childCount);
    }

    [Fact]
    public void BuyWithoutMoneyOpensCashStoreElseBuysEquipsAndSaves()
    {
        OpenShop(100);
        Assert.Equal("....!", TabAlerts());
        Assert.Equal("Straw Hat", Text(Shop + "gear name"));
        // 100 is not enough for Straw Hat, so buy opens the cash store and changes neither money
        // nor gear.
        Tap(Shop + "buy");
        Assert.True(Shown(Bar + "cash store"));
        Assert.Equal(100, PlayerProfile.money);
        Assert.False(PlayerProfile.InventoryContainsGear(HATS, "straw"));
        Assert.Null(PlayerProfile.GetEquippedGear(HATS));

        Tap(Bar + "cash store/close");
        Seconds(0.5f);
        // 100 more makes 200, and buying leaves 50, equips the hat on both profile and rider, and
        // leaves no tab alert showing.
        PlayerProfile.AwardPrize(100);
        Tap(Shop + "buy");
        Assert.Equal(50, PlayerProfile.money);
        Assert.Equal("straw", PlayerProfile.GetEquippedGear(HATS));
        Assert.Equal("straw", Rider().GetItem(HATS));
        Assert.True(Shown(Shop + "equipped"));
        Assert.False(Shown(Shop + "buy"));
        Assert.Equal(".....", TabAlerts());
        Assert.Equal("11", NewAchievements());

        // Load rereads the saved profile, which shows that the purchase was written out and not
        // only held in memory.
        PlayerProfile.Load();
        Assert.Equal(50, PlayerProfile.money);
        Assert.True(PlayerProfile.InventoryContainsGear(HATS, "straw"));
        Assert.Equal("straw", PlayerProfile.GetEquippedGear(HATS));
    }

    [Fact]
    public void EquipAndUnequipReportAchievements()
    {
        OpenShop(0, () =>
        {
            PlayerProfile.riderSkin = "Kira";
            Own(HATS, "champion", true);
            Own(BOOTS, "americana", true);
            Own(GLOVES, "champion", true);
            Own(OUTFITS, "champion", true);
            Own(CHAPS, "boxers");
            Own(CHAPS, "americana");
            Own(CHAPS, "champion");
        });
        // Discards the reports made while the shop opened, so the next check sees only the equip.
        NewAchievements();
        Tap(Shop + "tabs/chaps/tab_chaps");
        Assert.Equal("Boxers", Text(Shop + "gear name"));
        Tap(Shop + "equip");
        Assert.Equal("boxers", PlayerProfile.GetEquippedGear(CHAPS));
        Assert.Equal("boxers", Rider().GetItem(CHAPS));
        Assert.True(Shown(Shop + "equipped"));
        // Any gear, all five worn, every stat 5+, Kira in boxers.
        Assert.Equal("11 12 13 39", NewAchievements());

        // Boxers is the first chaps item and americana the fourth; each equip reports achievements
        // again, and the last number changes with the chaps worn.
        for (int i = 0; i < 3; i++) Tap(Shop + "next item");
        Tap(Shop + "equip");
        Assert.Equal("americana", PlayerProfile.GetEquippedGear(CHAPS));
        Assert.Equal("11 12 13 40", NewAchievements());
        Tap(Shop + "next item");
        Tap(Shop + "equip");
        // Spur reaches 11 (ach_17); the others stay below.
        Assert.Equal("11 12 13 17", NewAchievements());

        // Tapping the equipped marker unequips; Load below shows the unequip was saved too.
        Tap(Shop + "equipped");
        Assert.Null(PlayerProfile.GetEquippedGear(CHAPS));
        Assert.Null(Rider().GetItem(CHAPS));
        Assert.True(Shown(Shop + "equip"));
        Assert.Equal("11 13", NewAchievements());
        PlayerProfile.Load();
        Assert.Null(PlayerProfile.GetEquippedGear(CHAPS));
    }

    [Fact]
    public void InfoOverlayOpensCentredAndClosesByButtonOrBackKey()
    {
        OpenShop();
        Tap(Shop + "more info");
        Vector2 centre = ScreenPoint(Find(Shop + "info overlay"));
        // The third argument is the decimal precision, so the centre must match to two places.
        Assert.Equal(640, centre.x, 2);
        Assert.Equal(360, centre.y, 2);
        Tap(Shop + "info overlay/close");
        Assert.False(Shown(Shop + "info overlay"));
        Tap(Shop + "more info");
        // Escape closes only the overlay and does not also go back to the main menu.
        PressKey(KeyCode.Escape);
        Assert.False(Shown(Shop + "info overlay"));
        Assert.False(Shown("Main Menu"));
    }

    [Fact]
    public void RidersBrowseUnlockWithChipsAndSelect()
    {
        const string spur = "Pro Shop/panels/Rider Stats/panel/spur/fill/rider_stat_fill/fill";
        OpenShop(0, () => Own(BOOTS, "americana", true));
        OpenRiderView();
        // Segments are named fill1, fill2 and so on; with these boots the spur stat shows three.
        Assert.True(Shown(spur + 3));
        Assert.False(Shown(spur + 4));
        Assert.True(Shown("Pro Shop/selected rider"));
        // A leftward swipe from x 400 turns to the next rider without selecting it, while one from
        // x 900 leaves the rider as it is.
        Swipe(400, 200);
        Assert.Equal("Kira", Rider().skin);
        Assert.False(Shown("Pro Shop/selected rider"));
        Tap("Pro Shop/select rider");
        Assert.Equal("Kira", PlayerProfile.riderSkin);
        Assert.True(Shown("Pro Shop/selected rider"));
        Swipe(900, 700);
        Assert.Equal("Kira", Rider().skin);

        Tap("Pro Shop/next rider");
        Assert.Equal("Fynballa", Rider().skin);
        // The unlock costs 30 chips against a starting 20, so it opens the coin store and spends
        // nothing. After 15 more it spends 30 of 35, leaving 5, and it selects and saves the new
        // rider.
        Assert.Equal("30", Text("Pro Shop/unlock rider/cost"));
        Tap("Pro Shop/unlock rider");
        Assert.True(Shown(Bar + "coin store"));
        Assert.Equal(20, PlayerProfile.bullChips);
        Assert.False(PlayerProfile.IsSkinUnlocked("Fynballa"));
        Assert.Equal("Kira", PlayerProfile.riderSkin);

        Tap(Bar + "coin store/close");
        Seconds(0.5f);
        PlayerProfile.AwardBullChips(15);
        Tap("Pro Shop/unlock rider");
        Assert.Equal(5, PlayerProfile.bullChips);
        Assert.True(Shown("Pro Shop/selected rider"));
        PlayerProfile.Load();
        Assert.Equal("Fynballa", PlayerProfile.riderSkin);
        Assert.True(PlayerProfile.IsSkinUnlocked("Fynballa"));
    }

    [Fact]
    public void NameEntryKeepsOldNameWhenEmptyAndStopsAt20()
    {
        const string name = "Pro Shop/panels/Rider Stats/name";
        OpenShop(0, () => PlayerProfile.name = "Old");
        OpenRiderView();
        Assert.Equal("Old", Text(name));
        // The keyboard opens holding the current name. Empty input keeps the old name, and the 26
        // letters are cut to the first 20.
        foreach (string typed in new[] { "", "ABCDEFGHIJKLMNOPQRSTUVWXYZ" })
        {
            Tap("Pro Shop/panels/Rider Stats/edit name");
            Assert.Equal(PlayerProfile.name, TouchScreenKeyboard.current.text);
            TouchScreenKeyboard.current.text = typed;
            TouchScreenKeyboard.current.Finish();
            Frames(1);
            Assert.Equal(typed == "" ? "Old" : "ABCDEFGHIJKLMNOPQRST", Text(name));
        }
        Assert.Equal("10", NewAchievements());
        PlayerProfile.Load();
        Assert.Equal("ABCDEFGHIJKLMNOPQRST", PlayerProfile.name);
    }

    [Fact]
    public void CurrencyBarShowsEnergyCountdownCashAndChipsEachFrame()
    {
        // Using two energy leaves 3 of 5 and starts the refill countdown.
        OpenShop(1500, () => PlayerProfile.UseEnergy(2));
        Assert.Equal("3/5", Text(Bar + "energy/text"));
        Assert.StartsWith("9:5", Text(Bar + "energy/time"));
        Assert.Equal(1500.ToString("n0"), Text(Bar + "cash/text"));
        Assert.Equal("20", Text(Bar + "chips/text"));

        // The bar reads the profile every frame, so one frame shows the new totals on both text
        // and shadow labels: 1500 plus 500 is 2000, and 20 chips minus 5 is 15.
        PlayerProfile.AwardPrize(500);
        PlayerProfile.SpendBullChips(5);
        PlayerProfile.BoostEnergy();
        Frames(1);
        Assert.Equal("5/5", Text(Bar + "energy/text"));
        Assert.Equal("5/5", Text(Bar + "energy/text_shadow"));
        Assert.Equal("0:00", Text(Bar + "energy/time"));
        Assert.Equal(2000.ToString("n0"), Text(Bar + "cash/text_shadow"));
        Assert.Equal("15", Text(Bar + "chips/text"));
    }

    [Fact]
    public void EnergyButtonShowsFullOrRefillAndRefillSpendsChips()
    {
        OpenShop();
        Tap(Bar + "energy");
        Assert.True(Shown(Box + "energy full header"));
        Assert.False(Shown(Box + "refill"));
        Tap(Box + "continue");
        Assert.False(Shown(Bar + "alert box"));
        Seconds(0.5f);

        // One energy short, a refill costs 10 chips: 20 becomes 10, energy returns to 5, and the
        // chips are written to PlayerPrefs at once.
        PlayerProfile.UseEnergy(1);
        Tap(Bar + "energy");
        Assert.True(Shown(Box + "refill header"));
        Assert.Equal("10", Text(Box + "price"));
        Tap(Box + "refill");
        Assert.False(Shown(Bar + "alert box"));
        Assert.Equal(10, PlayerProfile.bullChips);
        Assert.Equal(5, PlayerProfile.energy);
        Assert.Equal("5/5", Text(Bar + "energy/text"));
        Assert.Equal(10, PlayerPrefs.GetInt("bullChips"));
        Seconds(0.5f);

        // With 5 chips the refill cannot be paid, so the coin store replaces the alert and energy
        // stays at 4.
        PlayerProfile.UseEnergy(1);
        PlayerProfile.SpendBullChips(5);
        Tap(Bar + "energy");
        Tap(Box + "refill");
        Assert.True(Shown(Bar + "coin store"));
        Assert.False(Shown(Bar + "alert box"));
        Assert.Equal(5, PlayerProfile.bullChips);
        Assert.Equal(4, PlayerProfile.energy);
    }

    [Fact]
    public void StoresAnswerUnavailableElseAddThePack()
    {
        OpenShop();
        Tap(Bar + "chips");
        Tap(Bar + "coin store/small");
        Assert.Equal(AlertManager.IAP_UNAVAILABLE, Text(Box + "message"));
        Assert.False(Shown(Bar + "coin store"));
        Tap(Box + "continue");
        Seconds(0.5f);
        Tap(Bar + "cash");
        Tap(Bar + "cash store/large");
        Assert.Equal(AlertManager.IAP_UNAVAILABLE, Text(Box + "message"));
        Tap(Box + "continue");
        Seconds(0.5f);
        Assert.Equal(20, PlayerProfile.bullChips);
        Assert.Equal(0, PlayerProfile.money);

        // billingAvailable is static, so the finally block restores it even if a tap throws, which
        // keeps it from carrying into other tests.
        IAPManager.billingAvailable = true;
        try
        {
            Tap(Bar + "chips");
            Tap(Bar + "coin store/medium");
            Tap(Bar + "coin store/close");
            Seconds(0.5f);
            Tap(Bar + "cash");
            Tap(Bar + "cash store/small");
        }
        finally
        {
            IAPManager.billingAvailable = false;
        }
        Assert.False(Shown(Bar + "alert box"));
        PlayerProfile.Load();
        // The medium chip pack took 20 to 170 and the small cash pack took 0 to 2500; both
        // purchases are counted and saved.
        Assert.Equal(170, PlayerProfile.bullChips);
        Assert.Equal(2500, PlayerProfile.money);
        Assert.Equal(2, PlayerProfile.totalIAP);
    }

    [Fact]
    public void AlertClosesStoresDimsAndHidesByButtonsOrBackKey()
    {
        OpenShop();
        // The alert closes the open coin store and adds a screen dim.
        Tap(Bar + "chips");
        AlertManager.DisplayAlert("Hello rider");
        Seconds(1);
        Assert.Equal("Hello rider", Text(Box + "message"));
        Assert.False(Shown(Box + "close"));
        Assert.False(Shown(Bar + "coin store"));
        Assert.True(Shown(Bar + "screen dim"));
        // The dim takes a tap meant for a button behind the alert.
        Tap("Pro Shop/back");
        Frames(2);
        Assert.False(Shown("Main Menu"));
        Tap(Box + "continue");
        Seconds(1);
        Assert.False(Shown(Bar + "alert box"));
        Assert.False(Shown(Bar + "screen dim"));

        // Given a key such as refill or energyFull, the alert shows no message line but has a
        // close button, and Escape dismisses it without leaving the shop.
        AlertManager.DisplayAlert("refill");
        Assert.False(Shown(Box + "message"));
        Tap(Box + "close");
        Assert.False(Shown(Bar + "alert box"));
        AlertManager.DisplayAlert("energyFull");
        PressKey(KeyCode.Escape);
        Assert.False(Shown(Bar + "alert box"));
        Assert.False(Shown("Main Menu"));
    }

    [Fact]
    public void StatsAreOnePlusEquippedGearUpTo11()
    {
        // Every stat starts at 1 and equipped gear adds to it; Stats returns them as stamina,
        // recovery, balance, spur, reflexes, style.
        PlayerProfile.CreateNew();
        Assert.Equal(1, PlayerProfile.spur);
        PlayerProfile.EquipGear(BOOTS, "americana");
        PlayerProfile.EquipGear(CHAPS, "fringe");
        Assert.Equal(new[] { 1, 1, 2, 4, 3, 3 }, Stats());
        foreach (GearDB.Category category in Enum.GetValues(typeof(GearDB.Category)))
        {
            PlayerProfile.EquipGear(category, "champion");
        }
        Assert.Equal(new[] { 11, 11, 11, 11, 11, 11 }, Stats());
    }

    static int[] Stats() => new[] { PlayerProfile.stamina, PlayerProfile.recovery, PlayerProfile.balance,
        PlayerProfile.spur, PlayerProfile.reflexes, PlayerProfile.style };

    [Fact]
    public void CanAffordAnyGearSkipsOwnedGear()
    {
        PlayerProfile.CreateNew();
        // A new profile has no money, so nothing is affordable; 160 buys something only until the
        // three items below are owned.
        Assert.False(PlayerProfile.CanAffordAnyGear());
        PlayerProfile.AwardPrize(160);
        Assert.True(PlayerProfile.CanAffordAnyGear());
        Own(HATS, "straw");
        Own(GLOVES, "work");
        Own(CHAPS, "boxers");
        Assert.False(PlayerProfile.CanAffordAnyGear());
        // 200 bucks pays for the 200-buck ropers, as the shop sells them.
        PlayerProfile.AwardPrize(40);
        Assert.True(PlayerProfile.CanAffordAnyGear());
    }

    [Fact]
    public void TabOpensOnFirstAffordableUnownedElseEquippedElseFirst()
    {
        // 650 opens hats on Felt Hat, the first affordable unowned hat. Boots show the worn
        // stockman, and gloves, with neither an affordable unowned item nor one worn, show the
        // first, Work Gloves.
        OpenShop(650, () =>
        {
            Own(HATS, "straw");
            Own(BOOTS, "roper");
            Own(BOOTS, "stockman", true);
            Own(GLOVES, "work");
            Own(GLOVES, "leather");
        });
        Assert.Equal("Felt Hat", Text(Shop + "gear name"));
        Tap(Shop + "tabs/boots/tab_boots");
        Assert.Equal("Stockman Boots", Text(Shop + "gear name"));
        Tap(Shop + "tabs/gloves/tab_gloves");
        Assert.Equal("Work Gloves", Text(Shop + "gear name"));
    }
}
