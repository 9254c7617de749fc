/*
 * Plays the bull ride end to end with simulated input and time, from Event Select and Bull Select
 * through the ride to the Jumbotron, Pro Shop and Bull Select. It checks the match and rider state
 * machines, HUD, tutorials, audio, scores, prizes, leaderboards and achievements. Each test boots
 * the first scene, may mark the lessons done, then either taps through the menus or opens the ride
 * with a MatchData built the way Bull Select builds one. Until steps frames through Play, which
 * acts as a player: it closes pop-ups and holds grip through each buck, and it fails after 3000
 * frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using App;
using GALBEVIA;
using GALBEVIA.BullRide;
using GALBEVIA.FrontEnd;
using SimpleJSON;
using Spine;
using UnityEngine;
using Xunit;

public class RideTests : GameTest, IDisposable
{
    /// <summary>
    /// Path of the HUD text that Timer parses as seconds.
    /// </summary>
    const string TIMER = "HUD/Timer Box/Timer Text";
    /// <summary>
    /// Console output is captured for the whole test, and _console is restored in Dispose.
    /// </summary>
    readonly StringWriter _log = new StringWriter();
    readonly TextWriter _console = Console.Out;
    /// <summary>
    /// These hold the bull's move and whether a pop-up was up on the previous Play frame, so a buck
    /// is gripped only once it has already been seen a frame earlier with no pop-up.
    /// </summary>
    TrackEntry _move;
    bool _popupShown;

    public RideTests()
    {
        Console.SetOut(_log);
        // Clicks that close pop-ups land in the upper half, where they are neither grip nor spur.
        Input.mousePosition = new Vector3(640, 600, 0);
    }

    // The engine logs script exceptions and goes on: no ride may log one.
    public void Dispose()
    {
        Console.SetOut(_console);
        Assert.DoesNotContain("Exception:", _log.ToString());
    }

    static MatchHandler Match { get { return Find("MatchHandler").GetComponent<MatchHandler>(); } }
    /// <summary>
    /// State is empty when no MatchHandler exists, as after leaving the ride, so conditions can
    /// test it without a failed lookup.
    /// </summary>
    static string State { get { return GameObject.Find("MatchHandler") ? Match.GetComponent<UnitySM>().GetStateName() : ""; } }
    static string RiderState { get { return Find("Rider").GetComponent<UnitySM>().GetStateName(); } }
    /// <summary>
    /// The bull's move is the entry on Spine track 0; MoveName is empty while that track plays
    /// nothing.
    /// </summary>
    static TrackEntry Move { get { return Match.bull.GetComponent<SkeletonAnimation>().state.GetCurrent(0); } }
    static string MoveName { get { return Move == null ? "" : Move.Animation.Name; } }
    static bool Popup { get { return GameObject.Find("Tutorial Popup") != null; } }
    /// <summary>
    /// The stamina bar's fill is its x scale, 1 when full.
    /// </summary>
    static float Fill { get { return Find("HUD/Stamina Bar/Fill").transform.localScale.x; } }
    static float Timer { get { return float.Parse(Text(TIMER)); } }
    static bool Shown(string path) { return GameObject.Find(path) != null; }

    static void Boot(bool tutorialsDone)
    {
        // Loading Event Select starts with a profile; with tutorialsDone the grip, spur and Pro
        // Shop lessons are marked done, so no lesson pop-up interrupts the ride.
        EngineHost.LoadFirstScene("Event Select");
        if (tutorialsDone)
        {
            PlayerProfile.SetGripTutorialComplete();
            PlayerProfile.SetSpurTutorialComplete();
            PlayerProfile.SetProShopTutorialComplete();
        }
    }

    // A match as Bull Select fills it in.
    static MatchData NewMatch(string eventID, string bullID, int round = 1)
    {
        // The event's position in the events array is found by comparing ids, because
        // SelectedEventData is built from an index.
        JSONNode data = JSON.Parse(Resources.Load<TextAsset>("eventData").text);
        int index = 0;
        while (data["events"][index]["id"].Value != eventID) index++;
        SelectedEventData ev = new SelectedEventData(index, data);
        // priorScore is -1 when this bull has no score at this event.
        return new MatchData { eventData = ev, eventID = eventID, bullID = bullID, round = round,
            difficulty = ev.GetDifficultyByBull(bullID), prize = ev.GetPrizeByBull(bullID),
            priorScore = PlayerProfile.GetMatchScore(eventID, bullID) };
    }

    static RoundData Pass(int points)
    {
        // A passed round with only rider points, used to start a match at round 3 with earlier
        // rounds already done.
        return new RoundData { result = RoundData.RoundResult.PASS, riderPoints = points };
    }

    // Opens the ride as the Jumbotron does for the next round.
    void Open(MatchData match, string state = "Ride")
    {
        // Until then plays frames until the match state machine reaches the given state: Ride by
        // default, or Intro for tests that look at the start.
        SceneManager.Screen("Bull Ride", match);
        Until(() => State == state);
    }

    // One frame as a player: a click closes a pop-up that waits for a tap, the press a pop-up
    // waits for answers it, and a fresh grip is held through each buck.
    void Play(bool grip, bool answer)
    {
        bool popup = Popup;
        TrackEntry move = GameObject.Find("MatchHandler") && Match.bull ? Move : null;
        // Requiring the same move as last frame, with no pop-up then, makes the grip a fresh press
        // after the buck starts rather than a hold carried over from a pop-up.
        bool buck = grip && move != null && move == _move && !_popupShown && move.Animation.Name.StartsWith("buck");
        bool wait = TutorialPopup.waitingForGripButton || TutorialPopup.waitingForSpurButton;
        // The button is released whenever it is already down, so each click is a press frame
        // followed by a release frame; pop-ups waiting for grip or spur get no click.
        Input.SetMouseButton(0, popup && !wait && !Input.GetMouseButton(0));
        // While a pop-up waits for grip, G is pressed on alternate frames if answer is set;
        // otherwise G follows buck, so grip is let go between bucks.
        Input.SetKey(KeyCode.G, TutorialPopup.waitingForGripButton ? answer && !Input.GetKey(KeyCode.G) : buck);
        // Space is pressed only to answer a pop-up waiting for spur, again on alternate frames.
        Input.SetKey(KeyCode.Space, TutorialPopup.waitingForSpurButton && answer && !Input.GetKey(KeyCode.Space));
        _move = move;
        _popupShown = popup;
        Frames(1);
    }

    void Until(Func<bool> done, bool grip = true, bool answer = true)
    {
        // grip false lets every buck go ungripped, and answer false leaves grip and spur pop-ups
        // waiting; the timeout message names the match state reached.
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < 3000, "timed out in " + State);
            Play(grip, answer);
        }
    }

    static void TapHud(string path)
    {
        // HUD buttons are drawn by the HUD camera, so their screen point comes from that camera,
        // and a zero-length swipe is made there.
        Vector2 at = Find("HUD/HUD Camera").GetComponent<Camera>().WorldToScreenPoint(Find(path).transform.position);
        Swipe(at, at);
    }

    static void Hold(KeyCode key, bool down)
    {
        // One frame is played so the key change is seen before the next check.
        Input.SetKey(key, down);
        Frames(1);
    }

    [Fact]
    public void TheRideButtonStartsARoundThatTheTimerEnds()
    {
        Boot(true);
        // With angus already scored, Bull Select's ride button starts bullzeye, as asserted below.
        PlayerProfile.SetMatchScore("rock_bar", "angus", 20000);
        Tap("Event Select/select");
        Frames(10);
        Tap("Bull Select/ride");
        Frames(2);
        // Starting the ride from Bull Select spends one energy unit.
        Assert.Equal(GameConfig.EnergyMax - 1, PlayerProfile.energy);
        Assert.Equal("bullzeye", Match.bullID);
        Assert.Equal("PreIntro", State);
        Assert.True(Framework.GetLoadingScreen().IsLoadingScreenActive());

        Seconds(3.1f);
        Assert.False(Framework.GetLoadingScreen().IsLoadingScreenActive());
        Assert.Equal("Intro", State);
        Assert.Equal("ROUND 1", Text("Round Popup/text"));
        // In Intro the button anchor sits more than 360 below HUD_Y; by Ride it has risen to HUD_Y
        // - 240.
        Assert.True(Find("HUD/Button Anchor").transform.position.y < Host.RideScenes.HUD_Y - 360);
        Assert.Equal("rock_bar", MusicManager.PlaylistID);

        Seconds(2);
        Assert.Equal("Ride", State);
        Assert.False(Shown("Round Popup"));
        Assert.Equal(Host.RideScenes.HUD_Y - 240, Find("HUD/Button Anchor").transform.position.y, 1);
        // The timer counts up: one second later it reads one more, compared to one decimal place.
        float timer = Timer;
        Seconds(1);
        Assert.Equal(timer + 1, Timer, 1);

        // With Until holding grip through every buck, the round ends on time in Success.
        Until(() => State != "Ride");
        Assert.Equal("Success", State);
        Assert.Equal("Win", RiderState);
        Assert.Equal("ROUND 1", Text("Jumbotron/round"));
    }

    [Theory]
    [InlineData("key")]
    [InlineData("mouse")]
    [InlineData("touch")]
    public void GripAndSpurReachTheRider(string input)
    {
        Boot(true);
        Open(NewMatch("rock_bar", "bullzeye"));
        // A grip held for 1 s anchors the rider and drains stamina to between 0.6 and 0.66.
        Press(input, true, true);
        Seconds(1);
        Assert.True(Shown("HUD/Button Anchor Pressed"));
        Assert.Equal("Anchored", RiderState);
        float drained = Fill;
        Assert.InRange(drained, 0.6f, 0.66f);

        // Half a second after release the rider is Normal again and stamina has recovered by 0.1
        // to 0.2.
        Press(input, true, false);
        Seconds(0.5f);
        Assert.Equal("Normal", RiderState);
        Assert.InRange(Fill, drained + 0.1f, drained + 0.2f);

        Assert.False(Shown("Pip(Clone)"));
        // No pip exists before the spur, so the one found later comes from it.
        Press(input, false, true);
        Frames(1);
        Assert.True(Shown("HUD/Button Spur Pressed"));
        Assert.Equal("Spurring", RiderState);
        // The spur clip's event: its points with a pip (time's score grants have none), and
        // stamina that recovery alone would not fill by now; then the clip ends in Normal.
        int points = Match.points;
        Seconds(0.6f);
        Assert.True(Match.points >= points + Match.bull.GetComponent<BullAI>().pointsPerSpur);
        Assert.True(Shown("Pip(Clone)"));
        Assert.Equal(1f, Fill);
        Assert.Equal("Normal", RiderState);
    }

    // Grip: the G key, or the right third of the lower half; spur: Space or the left third.
    static void Press(string input, bool grip, bool down)
    {
        Vector2 at = new Vector2(grip ? 1000 : 300, 300);
        if (input == "key")
        {
            Input.SetKey(grip ? KeyCode.G : KeyCode.Space, down);
        }
        else if (input == "mouse")
        {
            Input.mousePosition = at;
            Input.SetMouseButton(0, down);
        }
        else
        {
            // A touch press is sent as Began for one frame; releasing sends no touches at all.
            Input.SetTouches(down ? new[] { new Touch { position = at, phase = TouchPhase.Began } } : new Touch[0]);
        }
        Frames(1);
        // After the Began frame, the same touch is kept as Stationary so the press lasts.
        if (input == "touch" && down)
        {
            Input.SetTouches(new Touch { position = at, phase = TouchPhase.Stationary });
        }
    }

    [Fact]
    public void ABuckScoresWhileGrippingAndThrowsTheRiderOtherwise()
    {
        Boot(true);
        Open(NewMatch("rock_bar", "bullzeye"));
        // Bucks pass ungripped until one starts; then Until's grip holds through it, so its points
        // are counted from its start.
        Until(() => MoveName.StartsWith("buck"), false);
        int points = Match.points;
        Until(() => !MoveName.StartsWith("buck"));
        Assert.True(Match.points >= points + 250);
        Assert.True(Shown("Pip(Clone)"));
        Assert.Equal("Anchored", RiderState);

        Hold(KeyCode.G, false);
        // With grip off, the next buck detaches the rider, and the detached state must last 0.7 to
        // 0.8 s before Falling.
        Until(() => RiderState == "Detached", false);
        int frames = 0;
        for (; RiderState == "Detached"; frames++) Frames(1);
        Assert.InRange(frames * Frame, 0.7f, 0.8f);
        Assert.Equal("Falling", RiderState);
        Until(() => RiderState == "Fallen", false);
        // One frame after Fallen, the match is in Fail, the Jumbotron reports it and the timer box
        // is hidden.
        Frames(1);
        Assert.Equal("Fail", State);
        Assert.Equal("BUCKED OFF", Text("Jumbotron/result"));
        Assert.False(Shown("HUD/Timer Box"));
    }

    [Fact]
    public void ThePauseMenuFreezesTheRideUntilContinueOrQuit()
    {
        Boot(true);
        Open(NewMatch("rock_bar", "bullzeye"));
        AudioSource crowd = Find("CrowdManager").GetComponent<AudioSource>();
        // Pausing stops time, the crowd and rider physics; a held grip and a second of frames then
        // change neither the timer nor the bull's move time, and the rider stays Normal.
        TapHud("HUD/Pause Button");
        Assert.True(Shown("HUD/Pause Menu"));
        Assert.Equal(0f, Time.timeScale);
        Assert.False(crowd.isPlaying);
        Assert.True(Find("Rider_Body").GetComponent<Rigidbody>().isKinematic);
        float timer = Timer, moveTime = Move.Time;
        Hold(KeyCode.G, true);
        Seconds(1);
        Assert.Equal(timer, Timer);
        Assert.Equal(moveTime, Move.Time);
        Assert.Equal("Normal", RiderState);

        Hold(KeyCode.G, false);
        // Continue restores time scale, the crowd and physics, and the timer moves again.
        TapHud("HUD/Pause Menu/Continue");
        Assert.False(Shown("HUD/Pause Menu"));
        Assert.Equal(1f, Time.timeScale);
        Assert.True(crowd.isPlaying);
        Assert.False(Find("Rider_Body").GetComponent<Rigidbody>().isKinematic);
        Seconds(0.5f);
        Assert.True(Timer > timer);

        // An engine pause opens the same menu, and Quit returns to Bull Select with time running.
        EngineHost.Pause(true);
        Assert.True(Shown("HUD/Pause Menu"));
        TapHud("HUD/Pause Menu/Quit");
        Frames(2);
        Assert.True(Shown("Bull Select"));
        Assert.False(Shown("Bull Ride"));
        Assert.Equal(1f, Time.timeScale);

        // The next ride's loading can't be paused, and the ride starts.
        Tap("Bull Select/ride");
        Seconds(1);
        PressKey(KeyCode.Escape);
        Assert.Equal("PreIntro", State);
        Assert.False(PauseMenu.GamePaused);
        Until(() => State == "Ride");
    }

    [Fact]
    public void AngusTeachesGripThenSpurAndTheLessonsAreSaved()
    {
        // With the lessons not done, the first ride opens with a pop-up, time stopped and the
        // pause button disabled.
        Boot(false);
        Tap("Event Select/select");
        Frames(10);
        Tap("Bull Select/ride");
        Until(() => Popup);
        Assert.Contains("ready to ride", Text("Tutorial Popup/text"));
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Find("HUD/Pause Button").GetComponent<Button>().BtnEnabled);

        // A trot, then the first buck: its warning closes on a tap, the grip call waits.
        Until(() => Popup && Text("Tutorial Popup/text").Contains("HANG ON"), false, false);
        Assert.Equal("buck_1", MoveName);
        // A second passes with the grip call still up and time stopped, since only the grip press
        // answers it.
        Seconds(1);
        Assert.True(Popup);
        Assert.Equal(0f, Time.timeScale);
        Hold(KeyCode.G, true);
        Assert.False(Popup);
        Assert.Equal("Anchored", RiderState);
        Assert.Equal(0f, Timer);
        // The next pop-up is the stamina one after the buck; it closes on a click and the bull
        // moves on with time even while the grip is still held.
        Until(() => Popup);
        Assert.Contains("STAMINA", Text("Tutorial Popup/text"));
        // Grip is held through the click, so the stamina pop-up is shown to close on the click
        // alone.
        Hold(KeyCode.G, true);
        Input.SetMouseButton(0, true);
        Frames(1);
        Input.SetMouseButton(0, false);
        Assert.False(Popup);
        // The move's time advancing over 5 frames shows that time runs again while grip is held.
        float moveTime = Move.Time;
        Frames(5);
        Assert.True(Move.Time > moveTime);
        Hold(KeyCode.G, false);
        // Winning round 1 saves the grip lesson but not yet the spur one.
        Until(() => State == "Success");
        Assert.True(PlayerProfile.gripTutorialComplete);
        Assert.False(PlayerProfile.spurTutorialComplete);

        // Round 2 opens the spur lesson on spur_1; again nothing answers it until the test presses
        // Space.
        Until(() => Popup && Text("Tutorial Popup/text").Contains("SPUR"), false, false);
        Assert.Equal(2, Match.round);
        Assert.Equal("spur_1", MoveName);
        Seconds(1);
        Assert.True(Popup);
        Hold(KeyCode.Space, true);
        Assert.False(Popup);
        Assert.Equal("Spurring", RiderState);
        // The spur lands and ends the lesson's wait, so the rider grips again from Normal; each
        // buck after it is gripped and the ride is won.
        Until(() => RiderState == "Normal");
        Hold(KeyCode.G, true);
        Assert.Equal("Anchored", RiderState);
        Hold(KeyCode.G, false);
        Until(() => State == "Success" || State == "Fail");
        Assert.Equal("Success", State);
        Until(() => Shown("Round Popup"));
        Assert.Equal("ROUND 3", Text("Round Popup/text"));
        // Load succeeding with all three flags set shows the lessons were saved, including the
        // eight-seconds one.
        Assert.True(PlayerProfile.Load());
        Assert.True(PlayerProfile.gripTutorialComplete && PlayerProfile.spurTutorialComplete && PlayerProfile.eightSecondsTutorialComplete);
    }

    [Fact]
    public void TheFirstPrizeOpensTheProShopLessonWhichWaitsForAPurchase()
    {
        Boot(false);
        PlayerProfile.SetGripTutorialComplete();
        PlayerProfile.SetSpurTutorialComplete();
        // With no bucks to spend the match ends at Bull Select.
        MatchData match = NewMatch("rock_bar", "angus", 3);
        match.round1Data = Pass(9000);
        match.round2Data = Pass(9000);
        match.prize = 0;
        Open(match);
        Until(() => Shown("Bull Select"));

        // The same match, now with its event prize, leads to the Pro Shop instead.
        match = NewMatch("rock_bar", "angus", 3);
        match.round1Data = Pass(9000);
        match.round2Data = Pass(9000);
        Open(match);
        Until(() => Shown("Pro Shop"));
        Frames(3);
        Assert.Contains("STATS", Text("tutorial popup/text"));
        // A click moves the lesson from the stats pop-up to the bucks one, which keeps time
        // stopped until a purchase.
        Input.SetMouseButton(0, true);
        Frames(1);
        Input.SetMouseButton(0, false);
        Seconds(1);
        Assert.Contains("BUCKS", Text("tutorial popup/text"));
        Assert.Equal(0f, Time.timeScale);
        // Buying the item closes the lesson, restarts time, saves its flag and leaves the straw
        // hat equipped.
        Tap("Pro Shop/panels/Item Shop/buy");
        Assert.False(Shown("tutorial popup"));
        Assert.Equal(1f, Time.timeScale);
        Assert.True(PlayerProfile.proShopTutorialComplete);
        Assert.Equal("straw", PlayerProfile.GetEquippedGear(GearDB.Category.HATS));

        // Back at Bull Select, its Pro Shop button and Event Select's now open the shop.
        Tap("Pro Shop/back");
        // Each screen change gets 30 frames before the next tap.
        Frames(30);
        Tap("Bull Select/pro shop");
        Frames(30);
        Tap("Pro Shop/back");
        Frames(30);
        Tap("Bull Select/back");
        Frames(30);
        Tap("Event Select/pro shop");
        Frames(30);
        Assert.True(Shown("Pro Shop"));
    }

    static AudioSource Music(string field)
    {
        // Reads a private AudioSource field of the MusicManager instance by reflection; a name
        // with no such field makes GetField return null and the call throw.
        return (AudioSource)typeof(MusicManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MusicManager.instance);
    }

    [Fact]
    public void MusicAnnouncerAndCrowdFollowTheRide()
    {
        Boot(true);
        // Opened at Intro: kiss's playlist plays, and the crowd's first source loops its ambient
        // clip at 0.35 volume.
        Open(NewMatch("big_sky", "kiss"), "Intro");
        Assert.Equal("kiss", MusicManager.PlaylistID);
        AudioSource[] crowd = Find("CrowdManager").GetComponentsInChildren<AudioSource>();
        Assert.Equal("mediumLarge_ambient", crowd[0].clip.name);
        Assert.True(crowd[0].isPlaying && crowd[0].loop);
        Assert.Equal(0.35f, crowd[0].volume);
        Assert.True(crowd[1].isPlaying);

        // Thrown by a short buck: the announcer's bad emote and the crowd's.
        Until(() => MoveName == "buck_1");
        Until(() => RiderState == "Detached", false);
        Assert.True(Music("_flintSource").isPlaying);
        Assert.True(crowd[1].isPlaying);
        // On Fail the playlist is cleared, the fail stinger plays and the announcer source is
        // still playing.
        Until(() => State == "Fail", false);
        Assert.Equal("stinger_fail", Music("_musicPlayer").clip.name);
        Assert.Null(MusicManager.PlaylistID);
        Assert.True(Music("_flintSource").isPlaying);
    }

    [Theory]
    [InlineData("rock_bar", "angus", "rock_bar", 0)]
    [InlineData("big_sky", "kiss", "state_fair", 0)]
    [InlineData("world_finals", "bushwacker", "world_finals", 5)]
    public void TheVenueBackdropFallsBackToTheStateFair(string eventID, string bullID, string backdrop, int sparklerCount)
    {
        Boot(true);
        // rock_bar and world_finals have their own backdrops, big_sky falls back to state_fair,
        // and only world_finals has sparklers, 5 of them.
        Open(NewMatch(eventID, bullID), "Intro");
        Assert.True(Shown("Environment/" + backdrop + "(Clone)"));
        Assert.Equal(1, Find("Environment").transform.childCount);
        // World Finals' sparklers go out and light up again during the ride.
        ParticleSystem[] sparklers = Find("Environment").GetComponentsInChildren<ParticleSystem>();
        Assert.Equal(sparklerCount, sparklers.Length);
        Until(() => State == "Ride");
        // With no sparklers both conditions hold at once; Length == 0 ends the second wait.
        Until(() => sparklers.All(p => !p.enableEmission));
        Until(() => sparklers.Length == 0 || sparklers.Any(p => p.enableEmission));
        Assert.Equal("Ride", State);
    }

    // Points are hundredths: 3250 shows as "32.50", 3500 as "35".
    static string Score(int points)
    {
        // Whole points use n0, so decimals are dropped; anything else keeps two, so 3205 shows as
        // 32.05.
        return (points / 100f).ToString(points % 100 == 0 ? "n0" : "n2");
    }

    [Fact]
    public void APassedRoundLeadsOnAndAFailedOneIsRiddenAgain()
    {
        Boot(true);
        MatchData match = NewMatch("rock_bar", "bullzeye");
        Open(match);
        // Round 1 is gripped through and won, and its rider points show on the Jumbotron as Score
        // formats them.
        Until(() => State == "Success");
        Assert.Equal(RoundData.RoundResult.PASS, match.round1Data.result);
        Assert.Equal(Score(match.round1Data.riderPoints), Text("Jumbotron/result"));
        Assert.NotEmpty(Text("Jumbotron/hint"));

        Until(() => Shown("Round Popup"));
        Assert.Equal("ROUND 2", Text("Round Popup/text"));
        // Round 2 is ridden without grip, so it fails.
        Until(() => State == "Fail", false);
        Assert.Equal(RoundData.RoundResult.FAIL, match.round2Data.result);
        Assert.Equal("ROUND 2", Text("Jumbotron/round"));
        Assert.Equal("BUCKED OFF", Text("Jumbotron/result"));

        // The failed round is offered again: the pop-up repeats ROUND 2, retryCount becomes 1, and
        // no energy is taken.
        Until(() => Shown("Round Popup"));
        Assert.Equal("ROUND 2", Text("Round Popup/text"));
        Assert.Equal(1, match.retryCount);
        Assert.Equal(GameConfig.EnergyMax, PlayerProfile.energy);
        // Each ride counts in the record against the bull at this difficulty.
        string key = "bullzeye_" + match.difficulty;
        Assert.Equal(new[] { 1, 1 }, new[] { PlayerProfile.GetWinsVsBull(key), PlayerProfile.GetLossesVsBull(key) });
    }

    [Fact]
    public void TheThirdRoundScoresPaysReportsAndPromptsForTheNextEvent()
    {
        Boot(true);
        // Scores on the other two rock_bar bulls make mississippi the last match of the event.
        PlayerProfile.SetMatchScore("rock_bar", "angus", 20000);
        PlayerProfile.SetMatchScore("rock_bar", "bullzeye", 20000);
        MatchData match = NewMatch("rock_bar", "mississippi", 3);
        match.round1Data = Pass(9000);
        match.round2Data = Pass(9500);
        Open(match);
        Until(() => State == "Success");
        // Rounds 1 and 2 give 9000 + 9500 = 18500; for example, 9000 in round 3 would show
        // "90\nTOTAL: 275 / 300".
        int total = 18500 + match.round3Data.riderPoints;
        Assert.Equal(Score(match.round3Data.riderPoints) + "\nTOTAL: " + Score(total) + " / 300", Text("Jumbotron/result"));

        Until(() => Shown("Bull Select"));
        Frames(1);
        Assert.Equal(total, PlayerProfile.GetMatchScore("rock_bar", "mississippi"));
        // 600 is the money after this match's prize.
        Assert.Equal(600, PlayerProfile.money);
        Assert.Contains(new KeyValuePair<string, long>(GamerManager.GetEventLeaderboardID("rock_bar", "mississippi"), total), Social.reportedScores);
        // The points-total leaderboard gets the two earlier 20000 scores plus this match.
        Assert.Contains(new KeyValuePair<string, long>("com.garretix.galbevia.pointsTotal", 40000 + total), Social.reportedScores);
        Assert.Contains("com.garretix.galbevia.ach_1", Social.reportedProgress.Select(p => p.Key));
        // Finishing the event shows the unlock prompt for the next arena.
        Assert.True(Shown("Bull Select/Event Unlock Prompt/arenas/red_cliffs_ranch"));
        Assert.True(Shown("Bull Select/Event Unlock Prompt/accept"));
    }

    [Fact]
    public void TheBullTurnsAtTheEdgeThenPlaysItsStartAndShuffledBags()
    {
        Boot(true);
        Open(NewMatch("rock_bar", "bullzeye"), "Intro");
        // Put near the edge at x -11.5, the bull turns first and ends with its skeleton flipped.
        Match.bull.transform.position = new Vector3(-11.5f, 0, 0);
        List<string> moves = new List<string>();
        Until(() =>
        {
            // A move is recorded each frame the current entry differs from last frame's; Play
            // updates _move only after this check.
            if (Move != null && Move != _move) moves.Add(MoveName);
            return moves.Count == 11;
        });
        Assert.Equal("turn_1", moves[0]);
        Assert.True(Match.bull.GetComponent<SkeletonAnimation>().skeleton.FlipX);
        // Three trots follow the turn; then the bucks come from a shuffled bag, so each pair of
        // bucks holds buck_1 and buck_2 in either order.
        Assert.All(moves.GetRange(1, 3), m => Assert.StartsWith("trot", m));
        string[] bucks = moves.Skip(4).Where(m => m.StartsWith("buck")).ToArray();
        Assert.Equal(new[] { "buck_1", "buck_2" }, bucks.Take(2).OrderBy(m => m));
        Assert.Equal(new[] { "buck_1", "buck_2" }, bucks.Skip(2).OrderBy(m => m));
        // moves[5] is a trot, so trots mix with the bucks, and a spur move comes up among the 11.
        Assert.StartsWith("trot", moves[5]);
        Assert.Contains("spur_1", moves);
    }

    [Fact]
    public void PointsComeOnlyWhileTheClockRunsUpTo100AndTheBestMatchScoreStays()
    {
        Boot(true);
        // A prior best of 29500 is higher than this match's total.
        PlayerProfile.SetMatchScore("rock_bar", "bullzeye", 29500);
        MatchData match = NewMatch("rock_bar", "bullzeye", 3);
        match.round1Data = Pass(9000);
        match.round2Data = Pass(9000);
        Open(match, "Intro");
        // Points granted in Intro are dropped.
        Match.GivePoints(500);
        Assert.Equal(0, Match.points);
        Until(() => State == "Ride");
        // A 9900 grant is capped at the round's 100, so the total is 90 + 90 + 100 = 280, shown
        // without decimals.
        Match.GivePoints(9900);
        Until(() => State == "Success");
        Assert.Equal("100\nTOTAL: 280 / 300", Text("Jumbotron/result"));
        Until(() => Shown("Bull Select"));
        // 280 is below 295, so the saved best stays 29500, and the prize is still paid.
        Assert.Equal(29500, PlayerProfile.GetMatchScore("rock_bar", "bullzeye"));
        Assert.Equal(400, PlayerProfile.money);
    }

    static string[] Achievements()
    {
        // Strips the id prefix and sorts, then clears the reported list so the next call sees only
        // new reports.
        string[] ids = Social.reportedProgress.Select(p => p.Key.Replace("com.garretix.galbevia.", "")).OrderBy(id => id).ToArray();
        Social.reportedProgress.Clear();
        return ids;
    }

    [Fact]
    public void AchievementsAreReportedAtTheirThresholds()
    {
        Boot(true);
        // The 400 awarded here plus this match's 600 make the 1000 earned, and the 15 wins are set
        // on angus_1.
        PlayerProfile.AwardPrize(400);
        PlayerProfile.UpdateBullVsRecord("angus_1", 15, 0);
        MatchData match = NewMatch("rock_bar", "mississippi", 3);
        match.round1Data = Pass(10000);
        match.round2Data = Pass(10000);
        Open(match);
        // A full 100 in round 3 after two 100s makes the perfect match.
        Match.GivePoints(10000);
        Until(() => State == "Success");
        // Last bull of the event, a first perfect match, its clean sweep, 15 wins, 1000 earned.
        Assert.Equal(new[] { "ach_1", "ach_20", "ach_27", "ach_30", "ach_8" }, Achievements());

        // The 100th fall, the 10th of the match, thrown by Angus once beaten.
        for (int i = 0; i < 99; i++) PlayerProfile.AnotherOneBitesTheDust();
        // A score on angus marks it beaten.
        PlayerProfile.SetMatchScore("rock_bar", "angus", 100);
        match = NewMatch("rock_bar", "angus");
        // Nine earlier falls make this ride's fall the 10th of the match.
        match.buckedOffCount = 9;
        Open(match);
        // The reports come as the rider starts Falling, before the match reaches Fail.
        Until(() => RiderState == "Falling", false);
        Assert.Equal(new[] { "ach_36", "ach_37", "ach_38" }, Achievements());
    }

    [Fact]
    public void ExhaustionRecoveryAndTheReflexesWindow()
    {
        Boot(true);
        Open(NewMatch("rock_bar", "angus"));
        // A held grip drains stamina from full to empty in between 2.8 and 3 s, and then the rider
        // is Exhausted.
        Hold(KeyCode.G, true);
        Seconds(2.8f);
        Assert.Equal("Anchored", RiderState);
        Seconds(0.2f);
        Assert.Equal("Exhausted", RiderState);
        // Off balance for 2 s of letting go; holding on does not count.
        Seconds(0.5f);
        // The half second still held doesn't count: after release the rider is still Exhausted at
        // 1.9 s and Normal at 2.1 s, with stamina at 0.25 to 0.3.
        Hold(KeyCode.G, false);
        Seconds(1.9f);
        Assert.Equal("Exhausted", RiderState);
        Seconds(0.2f);
        Assert.Equal("Normal", RiderState);
        Assert.InRange(Fill, 0.25f, 0.3f);

        // An unheld buck detaches; a grip within the reflexes window saves the ride.
        Until(() => RiderState == "Detached", false);
        // Half a second after detaching, a grip anchors the rider again, and time still runs at
        // normal speed.
        Seconds(0.5f);
        Hold(KeyCode.G, true);
        Assert.Equal("Anchored", RiderState);
        Assert.Equal(1f, Time.timeScale);
    }
}
