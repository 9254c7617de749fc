/*
 * Drives the Event Select and Bull Select screens end to end: each test writes a player profile,
 * loads a scene through EngineHost, lets it settle and then taps, swipes or presses keys. Results
 * are read back from the scene tree by path, from which child stands at the screen centre, which
 * sign, lock or prompt objects are active and what their text says, and from the SceneManager
 * stack, the saved profile and PlayerPrefs. Every lookup is prefixed with ES or BS, and SignStates
 * and BullStates fold each screen's per-item state into one string so one assertion covers all
 * items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using App;
using GALBEVIA;
using GALBEVIA.BullRide;
using GALBEVIA.FrontEnd;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class FrontEndTests : GameTest
{
    const string ES = "Event Select/";
    const string BS = "Bull Select/";
    /// <summary>
    /// Raw points 25000 + 20000 + 10050 = 55050 on all three rock_bar bulls, which leaves
    /// red_cliffs_ranch unlockable; signs show a hundredth of the raw total, 550.5.
    /// </summary>
    const string Unlockable = "rock_bar/angus=25000 rock_bar/bullzeye=20000 rock_bar/mississippi=10050";

    // Stands for the "Bull Ride" scene root: keeps the data SceneManager hands it.
    class RideProbe : SceneScript
    {
        public object data;
        public override void OnData(object d) { data = d; }
    }

    // A new saved profile with "event/bull=score" entries; last event rock_bar.
    static void NewProfile(string scores = "", string lastBull = "")
    {
        PlayerProfile.CreateNew();
        // Each entry splits on '/' and '=' into event, bull and score, so rock_bar/angus=8750 sets
        // 8750 for angus at rock_bar; empty input adds nothing and a malformed entry throws.
        foreach (string s in scores.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] p = s.Split('/', '=');
            PlayerProfile.SetMatchScore(p[0], p[1], int.Parse(p[2]));
        }
        PlayerProfile.lastEventSelected = "rock_bar";
        PlayerProfile.lastBullSelected = lastBull;
        // Saved last, so the scores and the last event and bull are all persisted before a scene
        // opens.
        PlayerProfile.Save();
    }

    static void Open(string scene)
    {
        EngineHost.LoadFirstScene(scene);
        Settle();
    }

    /// <summary>
    /// Thirty frames are what these tests allow for a pan, fade or scene change to finish.
    /// </summary>
    static void Settle() => Frames(30);

    /// <summary>
    /// GameObject.Find sees only active objects, so an inactive one counts as not shown.
    /// </summary>
    static bool Shown(string path) => GameObject.Find(path) != null;

    /// <summary>
    /// Throws rather than giving false when the object has no Button.
    /// </summary>
    static bool Enabled(string path) => Find(path).GetComponent<GALBEVIA.FrontEnd.Button>().BtnEnabled;

    // The name of the layer child standing at the screen's centre.
    static string Centred(string layer)
    {
        // A child counts as centred when its ScreenPoint x is within one pixel of 640, half the
        // screen width; null when none is.
        foreach (Transform t in Find(layer).transform)
        {
            if (Mathf.Abs(ScreenPoint(t.gameObject).x - 640) < 1)
            {
                return t.name;
            }
        }
        return null;
    }

    /// <summary>
    /// The centred slot's first child is named after its event, e.g. rock_bar.
    /// </summary>
    static string CentredEvent() => Find(ES + "signs/" + Centred(ES + "signs")).transform.GetChild(0).name;

    /// <summary>
    /// Slots run 1 to 7 in event order, so slot 1 is rock_bar and slot 2 red_cliffs_ranch.
    /// </summary>
    static Transform Sign(int slot) => Find(ES + "signs/slot" + slot).transform.GetChild(0).Find("Sign");

    static string SignText(int slot, string path) => Sign(slot).Find(path).GetComponent<TextMesh>().text;

    // N normal, U unlockable, L locked (followed by the points still needed, when shown).
    static string SignStates()
    {
        return string.Join(" ", Enumerable.Range(1, 7).Select(i =>
        {
            Transform sign = Sign(i);
            // The unlocked variant is tested first, so a sign with both showing reads U.
            if (sign.Find("sign_unlocked").gameObject.activeSelf) return "U";
            if (!sign.Find("sign_locked").gameObject.activeSelf) return "N";
            // The number is the digits between '>' and '<' in the colour-tagged text, e.g. 288
            // from <color=#d34752>288</color>; with no such text it reads plain L.
            return "L" + Regex.Match(SignText(i, "sign_locked/rank_requirement"), @">(\d+)<").Groups[1].Value;
        }));
    }

    // O open, L locked, per bull: the locked sign, the hidden name and the stopped black idle bull agree.
    static string BullStates()
    {
        List<string> states = new List<string>();
        foreach (Transform d in Find(BS + "Descriptions Layer").transform)
        {
            bool locked = d.Find("locked").gameObject.activeSelf;
            Spine.SkeletonAnimation bull = Find(BS + "Bulls Layer/" + d.name + "/Bull Holder/" + d.name).GetComponent<Spine.SkeletonAnimation>();
            // Black means r + g + b of 0; these asserts run inside the helper, so any disagreement
            // between sign, colour, animation and name fails the calling test.
            Assert.Equal(locked, bull.skeleton.r + bull.skeleton.g + bull.skeleton.b == 0);
            Assert.Equal(locked, bull.state.GetCurrent(0) == null);
            Assert.Equal(locked, !Shown(BS + "Names Layer/" + d.name));
            states.Add(locked ? "L" : "O");
        }
        return string.Join(" ", states);
    }

    /// <summary>
    /// Both swipes cross 600 pixels along y = 400; a left swipe moves to the next item, a right one
    /// to the previous.
    /// </summary>
    static void SwipeLeft() => Swipe(new Vector2(900, 400), new Vector2(300, 400));

    static void SwipeRight() => Swipe(new Vector2(300, 400), new Vector2(900, 400));

    [Fact]
    public void Boot_FirstSceneCreatesFrameworkRegistersRootScreenAndPlaysIntro()
    {
        Open("Event Select");

        Assert.NotNull(Find("Framework").GetComponent<Framework>());
        // The loading screen is already down once the 30 settle frames have run.
        Assert.False(Framework.GetLoadingScreen().IsLoadingScreenActive());
        Assert.True(SceneManager.IsSceneInStack("Event Select"));
        Assert.True(SceneManager.IsSceneActive("Event Select"));
        Assert.Equal("intro", MusicManager.PlaylistID);
        Assert.NotNull(Find("MusicManager").GetComponent<AudioListener>());
        // The framework's frame starts the next song when the first (2 s) ends.
        Seconds(3);
        Assert.Contains(Find("MusicManager").GetComponentsInChildren<AudioSource>(),
            s => s.isPlaying && s.clip != null && s.clip.name == "intro_theme");
    }

    [Fact]
    public void EventSelect_BrowsesWithButtonsAndSwipes()
    {
        NewProfile();
        Open("Event Select");
        // The fresh profile's saved rock_bar is the first event, so no prev button shows.
        Assert.Equal("rock_bar", CentredEvent());
        Assert.False(Shown(ES + "prev"));
        Assert.True(Shown(ES + "select"));

        Tap(ES + "next");
        Tap(ES + "next"); // mid-pan: ignored
        Settle();
        Assert.Equal("red_cliffs_ranch", CentredEvent());
        Assert.True(Shown(ES + "prev"));
        // The fresh profile cannot play red_cliffs_ranch, so neither select nor unlock shows.
        Assert.False(Shown(ES + "select") || Shown(ES + "unlock"));

        // The centre moves from red_cliffs_ranch to big_sky, back, then to rock_bar; a right swipe
        // at the first event changes nothing.
        SwipeLeft();
        Settle();
        Assert.Equal("big_sky", CentredEvent());
        SwipeRight();
        Settle();
        Tap(ES + "prev");
        Settle();
        Assert.Equal("rock_bar", CentredEvent());
        SwipeRight();
        Settle();
        Assert.Equal("rock_bar", CentredEvent());
        Assert.False(Shown(ES + "prev"));
        Assert.True(Shown(ES + "select"));
    }

    [Fact]
    public void EventSelect_ShowsSignsAndUnlocksTheFirstUnlockableEvent()
    {
        NewProfile(Unlockable);
        Open("Event Select");

        Assert.Equal("A Friday night ride at the local bar.\nEvery champion starts somewhere.", SignText(1, "sign_normal/description"));
        Assert.Equal("550.5 / 900", SignText(1, "sign_normal/progress"));
        Assert.Equal("0 / 900", SignText(2, "sign_normal/progress"));
        // The screen opens on the unlockable event rather than the saved rock_bar.
        Assert.Equal("red_cliffs_ranch", CentredEvent());
        Assert.Equal("N U L L L L L", SignStates());
        Assert.False(Shown(ES + "select"));

        Tap(ES + "unlock");
        Settle();
        Assert.Equal("N N L L L L L", SignStates());
        Assert.True(Shown(ES + "select"));
        Assert.False(Shown(ES + "unlock"));
        // Reloading shows the unlock and the new last event were saved, not just shown.
        PlayerProfile.Load();
        Assert.True(PlayerProfile.IsEventUnlocked("red_cliffs_ranch"));
        Assert.Equal("red_cliffs_ranch", PlayerProfile.lastEventSelected);
    }

    [Theory]
    // Enough points, but the previous event has an unscored match.
    [InlineData("rock_bar/angus=30000 rock_bar/bullzeye=30000", "N L L L L L L", 2, "")]
    // Previous event complete, 712.5 points of 1000: 287.5 rounded up.
    [InlineData("rock_bar/angus=15000 rock_bar/bullzeye=15000 rock_bar/mississippi=11250 " +
        "red_cliffs_ranch/rango=10000 red_cliffs_ranch/bullzeye=10000 red_cliffs_ranch/smackdown=10000",
        "N N L288 L L L L", 3, "EARN <color=#d34752>288</color> MORE POINTS\nTO UNLOCK")]
    public void EventSelect_EventIsLockedUnlockableOrNormal(string scores, string states, int slot, string requirement)
    {
        // In the second case 41250 raw points at rock_bar and 30000 at red_cliffs_ranch give 412.5
        // + 300 = 712.5, and 1000 - 712.5 = 287.5 shows as 288; in the first, slot 2's requirement
        // text stays empty.
        NewProfile(scores);
        Open("Event Select");
        Assert.Equal(states, SignStates());
        Assert.Equal(requirement, SignText(slot, "sign_locked/rank_requirement"));
    }

    [Fact]
    public void EventSelect_SelectOpensBullSelectWithTheChosenEvent()
    {
        NewProfile(lastBull: "bullzeye");
        PlayerProfile.UnlockEvent("red_cliffs_ranch");
        Open("Event Select");
        Tap(ES + "next");
        Settle();

        Tap(ES + "select");
        Settle();
        Assert.False(Shown("Event Select"));
        Assert.Equal("Rango", Text(BS + "Names Layer/rango/name"));
        Assert.Equal("rango", Centred(BS + "Bulls Layer"));
        // Selecting an event saves it and clears the saved bull, so Bull Select opens on rango,
        // the only open bull with no scores.
        Assert.Equal("red_cliffs_ranch", PlayerProfile.lastEventSelected);
        Assert.Equal("", PlayerProfile.lastBullSelected);
    }

    [Fact]
    public void EventSelect_RankingsSignsInThenShowsLeaderboard_BackGoesToMainMenu()
    {
        Open("Event Select");
        // The first tap only signs the local user in; the second opens the leaderboard, which
        // Social counts in leaderboardUIShown.
        Tap(ES + "rankings");
        Assert.True(Social.localUser.authenticated);
        Assert.Equal(0, Social.leaderboardUIShown);
        Tap(ES + "rankings");
        Assert.Equal(1, Social.leaderboardUIShown);

        // Back replaces Event Select with Main Menu in the scene stack rather than stacking on
        // top.
        Tap(ES + "back");
        Settle();
        Assert.True(Shown("Main Menu"));
        Assert.False(Shown("Event Select"));
        Assert.False(SceneManager.IsSceneInStack("Event Select"));
        Assert.True(SceneManager.IsSceneInStack("Main Menu"));
    }

    [Fact]
    public void BullSelect_LaysOutBullsLocksThoseAfterTheFirstUnbeatenAndBrowses()
    {
        // angus's 8750 shows as 87.50 / 300; bullzeye, the first bull without a score, is the last
        // open one, so mississippi is locked.
        NewProfile("rock_bar/angus=8750");
        Open("Bull Select");

        Assert.Equal("Angus", Text(BS + "Names Layer/angus/name"));
        Assert.Equal("Slow and steady. A good bull to learn on.", Text(BS + "Descriptions Layer/angus/description"));
        Assert.Equal("Quick on his feet and hard to read.", Text(BS + "Descriptions Layer/bullzeye/description"));
        Assert.Equal("250", Text(BS + "Descriptions Layer/angus/grand_prize/Prize Text"));
        Assert.Equal("BEST: <color=#fdebc4>87.50 / 300</color>", Text(BS + "Descriptions Layer/angus/score"));
        Assert.False(Shown(BS + "Descriptions Layer/bullzeye/score"));
        Assert.Equal("O O L", BullStates());
        Assert.False(Shown(BS + "Bulls Layer/mississippi/Lighting"));
        Assert.False(Enabled(BS + "pro shop"));
        Assert.False(Shown(BS + "Event Unlock Prompt"));

        // Starts on the last open bull.
        Assert.Equal("bullzeye", Centred(BS + "Bulls Layer"));
        Assert.True(Enabled(BS + "ride"));
        Tap(BS + "next");
        Settle();
        Assert.Equal("mississippi", Centred(BS + "Bulls Layer"));
        // The ride button follows the centred bull and is disabled on a locked one.
        Assert.False(Enabled(BS + "ride"));
        Assert.False(Shown(BS + "next"));
        // The swipe and tap go from mississippi to bullzeye to angus, then a left swipe returns to
        // bullzeye.
        SwipeRight();
        Settle();
        Tap(BS + "prev");
        Settle();
        Assert.Equal("angus", Centred(BS + "Bulls Layer"));
        Assert.False(Shown(BS + "prev"));
        SwipeLeft();
        Settle();
        Assert.Equal("bullzeye", Centred(BS + "Bulls Layer"));
        Assert.True(Enabled(BS + "ride"));
    }

    [Theory]
    // A beaten bull after an unbeaten one is locked too; the screen starts on the first bull.
    [InlineData("rock_bar/bullzeye=9000", "O L L", "angus", null)]
    // All beaten: none locked, the screen starts on the last bull; whole scores show no decimals.
    [InlineData("rock_bar/angus=9000 rock_bar/bullzeye=100 rock_bar/mississippi=12345", "O O O", "mississippi",
        "BEST: <color=#fdebc4>90 / 300</color>")]
    public void BullSelect_BullsAfterTheFirstUnbeatenAreLocked(string scores, string states, string start, string angusBest)
    {
        // kiss is not a rock_bar bull, so the saved last bull cannot choose where the screen
        // starts.
        NewProfile(scores, lastBull: "kiss");
        Open("Bull Select");
        Assert.Equal(states, BullStates());
        Assert.Equal(start, Centred(BS + "Bulls Layer"));
        Assert.True(Enabled(BS + "ride"));
        string best = BS + "Descriptions Layer/angus/score";
        // Null when angus's score line is hidden, as in the first case where angus has no score.
        Assert.Equal(angusBest, Shown(best) ? Text(best) : null);
    }

    [Fact]
    public void BullSelect_UnlockPromptForANewEventLeadsToEventSelect()
    {
        // showEventUnlockPrompt is read once: the scene clears it on opening, as checked below.
        NewProfile("rock_bar/angus=30000 rock_bar/bullzeye=25050");
        BullSelect.showEventUnlockPrompt = "red_cliffs_ranch";
        Open("Bull Select");

        string prompt = BS + "Event Unlock Prompt/";
        Assert.True(Shown(prompt + "arenas/red_cliffs_ranch"));
        Assert.False(Shown(prompt + "arenas/rock_bar"));
        Assert.True(Shown(prompt + "header") && Shown(prompt + "cancel"));
        Assert.False(Shown(prompt + "locked_header") || Shown(prompt + "continue"));
        Assert.Null(BullSelect.showEventUnlockPrompt);

        // Accepting switches to Event Select, replacing Bull Select.
        Tap(prompt + "accept");
        Settle();
        Assert.True(Shown("Event Select"));
        Assert.False(Shown("Bull Select"));
    }

    [Fact]
    public void BullSelect_UnlockPromptForALockedEventShowsPointsNeeded()
    {
        NewProfile("rock_bar/angus=10000");
        BullSelect.showEventUnlockPrompt = "world_finals";
        Open("Bull Select");

        string prompt = BS + "Event Unlock Prompt/";
        // For an event still out of reach the prompt has only a locked header and continue, and
        // prints the points needed with a thousands separator.
        Assert.True(Shown(prompt + "locked_header"));
        Assert.False(Shown(prompt + "header") || Shown(prompt + "accept") || Shown(prompt + "cancel"));
        Assert.Equal("GALBEVIA WORLD FINALS", Text(prompt + "header_text"));
        Assert.Equal("Earn <color=#ca343a>2,900</color> points in previous\nevents to unlock a new event!", Text(prompt + "message"));

        // continue closes the prompt at once, without settling, and stays on Bull Select.
        Tap(prompt + "continue");
        Assert.False(Shown(BS + "Event Unlock Prompt"));
        Assert.True(Shown("Bull Select"));
    }

    [Fact]
    public void BullSelect_RideSpendsEnergySavesBullAndOpensBullRideWithMatchData()
    {
        NewProfile("rock_bar/angus=8750", lastBull: "angus");
        // Leaves exactly one energy for the ride to spend, so both the live value and the saved
        // PlayerPrefs value end at 0.
        PlayerProfile.UseEnergy(GameConfig.EnergyMax - 1);
        // Keeps the loader being replaced so every scene but Bull Ride still loads as before; Bull
        // Ride becomes a bare object carrying a RideProbe.
        Action<string> load = EngineHost.SceneLoader;
        EngineHost.SceneLoader = n =>
        {
            if (n == "Bull Ride") new GameObject(n).AddComponent<RideProbe>();
            else load(n);
        };
        Open("Bull Select");
        Assert.Equal("angus", Centred(BS + "Bulls Layer"));

        Tap(BS + "ride");
        Settle();
        MatchData match = (MatchData)Find("Bull Ride").GetComponent<RideProbe>().data;
        Assert.Equal(("rock_bar", "angus", 1, 250, 1, 8750, true),
            (match.eventID, match.bullID, match.difficulty, match.prize, match.round, match.priorScore, match.TutorialMatch));
        Assert.Equal("rock_bar", match.eventData.eventID);
        Assert.False(Shown("Bull Select"));
        Assert.True(Framework.GetLoadingScreen().IsLoadingScreenActive());
        Assert.Equal("Angus", Framework.GetLoadingScreen().bullNameText.text);
        Assert.Equal(0, PlayerProfile.energy);
        Assert.Equal(0, PlayerPrefs.GetInt("energy"));
        Assert.Equal("angus", PlayerPrefs.GetString("lastBullSelected"));
    }

    [Fact]
    public void BullSelect_RideWithoutEnergyShowsRefillAlertAndStays()
    {
        NewProfile();
        // With no energy left the ride tap only opens the refill alert: no scene change and no
        // saved bull.
        PlayerProfile.UseEnergy(GameConfig.EnergyMax);
        Open("Bull Select");

        Tap(BS + "ride");
        Settle();
        string alert = BS + "CurrencyBar/alert box/";
        Assert.True(Shown(alert + "refill header") && Shown(alert + "refill"));
        Assert.Equal("10", Text(alert + "price"));
        Assert.Equal(0, PlayerProfile.energy);
        Assert.Equal("", PlayerProfile.lastBullSelected);
        Assert.True(Shown("Bull Select"));
        Assert.False(Shown("Bull Ride"));
    }

    [Fact]
    public void BullSelect_BackReturnsToEventSelect_ProShopOpensTheShop()
    {
        NewProfile("rock_bar/angus=8750");
        // With the shop tutorial done and a large prize award, the pro shop button shows its
        // alert.
        PlayerProfile.SetProShopTutorialComplete();
        PlayerProfile.AwardPrize(100000);
        Open("Bull Select");
        Assert.True(Shown(BS + "pro shop/alert"));

        // Going back and selecting again re-enters Bull Select on bullzeye, which the pro shop tap
        // then saves as the last bull.
        Tap(BS + "back");
        Settle();
        Assert.False(Shown("Bull Select"));
        Tap(ES + "select");
        Settle();
        Tap(BS + "pro shop");
        Settle();
        Assert.True(Shown("Pro Shop"));
        Assert.False(Shown("Bull Select"));
        Assert.Equal("bullzeye", PlayerProfile.lastBullSelected);
    }

    [Fact]
    public void BackKey_RunsTheLatestHandlerWhoseOwnerIsAliveAndActive()
    {
        NewProfile();
        Open("Bull Select");
        Tap(BS + "CurrencyBar/energy");
        Assert.True(Shown(BS + "CurrencyBar/alert box/energy full header"));

        // Escape runs the latest handler, the alert box's, and leaves the scene open.
        PressKey(KeyCode.Escape);
        Assert.False(Shown(BS + "CurrencyBar/alert box"));
        Assert.True(Shown("Bull Select"));

        bool ran = false;
        GameObject gone = new GameObject("gone");
        // A handler whose owner has been destroyed is skipped, so Escape falls through to Bull
        // Select's own back to Event Select, and then Event Select's to Main Menu.
        DeviceBackButtonEventManager.Subscribe(gone, () => ran = true);
        UnityEngine.Object.Destroy(gone);
        Frames(1);

        PressKey(KeyCode.Escape);
        Settle();
        Assert.False(ran);
        Assert.True(Shown("Event Select"));
        Assert.False(Shown("Bull Select"));

        PressKey(KeyCode.Escape);
        Settle();
        Assert.True(Shown("Main Menu"));
        Assert.False(Shown("Event Select"));
    }

    [Fact]
    public void SelectedEventData_LookupsForABullNotInTheEvent()
    {
        // Event 0 from the eventData resource does not list kiss: index and prize come back -1 and
        // difficulty 1, while name and description still resolve.
        SelectedEventData rockBar = new SelectedEventData(0, JSON.Parse(Resources.Load<TextAsset>("eventData").text));
        Assert.Equal(-1, rockBar.GetBullIndexByID("kiss"));
        Assert.Equal(-1, rockBar.GetPrizeByBull("kiss"));
        Assert.Equal(1, rockBar.GetDifficultyByBull("kiss"));
        Assert.Equal("Kiss", rockBar.GetBullName("kiss"));
        Assert.Equal("Looks sweet. Bucks like a storm.", rockBar.GetBullDescription("kiss"));
    }
}
