/*
 * Runs one bull-ride round as a state machine on the sibling UnitySM component: Start registers
 * PreIntro, Restart, Intro, Ride, Success and Fail handlers and begins in PreIntro or Restart, and
 * both of those lead to Intro once the scene has loaded. Static events from RoundPopup,
 * TimerScript and PauseMenu drive the moves into Ride and Success and the pausing, while
 * RiderFallen moves to Fail. During Ride, points accrue on a repeating timer and are capped per
 * round. Success and Fail write a RoundData into the shared MatchData slot for the current round,
 * and a third-round success totals the match, awards the prize and reports leaderboards and
 * achievements.
 */
using UnityEngine;
using System.Collections;

namespace GALBEVIA.BullRide {
  public class MatchHandler : MonoBehaviour {
    public delegate void OnStateDelegate(string state);
    /// <summary>
    /// Raised with the current state's name by each state's enter and exit handler; being static,
    /// listeners subscribe without a reference to this component. Intro and Success raise their
    /// enter event only after their own setup has run.
    /// </summary>
    public static event OnStateDelegate OnStateEnter;
    public static event OnStateDelegate OnStateExit;

    public delegate void OnTimeScaleDelegate(float timeScale);
    /// <summary>
    /// Carries every scale passed to TimeScale, including the 0 used for pausing, even when
    /// Time.timeScale itself is left unchanged.
    /// </summary>
    public static event OnTimeScaleDelegate OnTimeScaleEvent;

    private MatchData _matchData;
    /// <summary>
    /// These accessors return null or -1 until SetMatchData has stored match data, so code that
    /// reads them early sees those sentinel values rather than throwing.
    /// </summary>
    public string eventID { get { return _matchData != null ? _matchData.eventID : null; } }
    public string bullID { get { return _matchData != null ? _matchData.bullID : null; } }
    public int difficulty { get { return _matchData != null ? _matchData.difficulty : -1; } }
    public int prize { get { return _matchData != null ? _matchData.prize : -1; } }
    public int round { get { return _matchData != null ? _matchData.round : -1; } }

    /// <summary>
    /// Round score built up by GivePoints, capped at 10000, and copied into the RoundData when the
    /// round succeeds.
    /// </summary>
    public int points;

    private UnitySM stateMachine;
    public GameObject bull;
    public GameObject darkenerPrefab;
    public FadeToBlack fadeToBlack;
    public RiderScript rider;
    public GameObject pipPrefab;

    private HUD hud;

    public float LoadScreenDisplayTime = 3f;
    private float lastScoreGrantAt;

    private AudioClip _matchIntroAudio;
    private bool gamePaused = false;
    private float _prePauseTimeScale = 1f;

    /// <summary>
    /// When false, TimeScale only updates TimeScaleValue and notifies listeners; when true it also
    /// writes Unity's global Time.timeScale.
    /// </summary>
    public static bool TimeScaleAffectsPhysics = false;
    public static float TimeScaleValue { get; private set; }

    void Awake() {
      fadeToBlack.gameObject.SetActive(true);
      TimerScript.timerActive = false;
    }

    void Start () {
      TimeScaleValue = 1f;

      stateMachine = GetComponent<UnitySM>();

      USMState pre = stateMachine.CreateState("PreIntro");
      pre.OnEnter = this.PreIntroEnter;
      pre.OnUpdate = this.PreIntroUpdate;
      pre.OnExit = this.PreIntroExit;

      USMState res = stateMachine.CreateState("Restart");
      res.OnEnter = this.RestartEnter;
      res.OnUpdate = this.RestartUpdate;
      res.OnExit = this.RestartExit;
      res.LinkTo("Intro", this.RestartToIntro);

      USMState intro = stateMachine.CreateState("Intro");
      intro.OnEnter = this.IntroEnter;
      intro.OnUpdate = this.IntroUpdate;
      intro.OnExit = this.IntroExit;

      USMState ride = stateMachine.CreateState("Ride");
      ride.OnEnter = this.RideEnter;
      ride.OnUpdate = this.RideUpdate;
      ride.OnExit = this.RideExit;

      USMState success = stateMachine.CreateState("Success");
      success.OnEnter = this.SuccessEnter;
      success.OnUpdate = this.SuccessUpdate;
      success.OnExit = this.SuccessExit;

      USMState fail = stateMachine.CreateState("Fail");
      fail.OnEnter = this.FailEnter;
      fail.OnUpdate = this.FailUpdate;
      fail.OnExit = this.FailExit;

      // round is tested first, so when no match data is set round reads -1 and retryCount is never
      // reached. Only the first try of round 1 behind an active loading screen uses PreIntro;
      // every other start goes through Restart.
      string state = round == 1 && _matchData.retryCount == 0 && App.Framework.GetLoadingScreen().IsLoadingScreenActive() ? "PreIntro" : "Restart";
      stateMachine.Begin(state);

      RoundPopup.OnRoundStartEvent += StartRide;

      TimerScript.OnTimeUpEvent += this.TimeUp;

      PauseMenu.PauseMenuOpenEvent += OnPauseMenuOpen;
      PauseMenu.PauseMenuContinueEvent += OnPauseContinue;
      PauseMenu.PauseMenuQuitEvent += OnPauseQuit;

      // Preload Flint bull ride Intro VO (event's 1st match)
      if (round == 1 && bullID != "angus") {
        string voClipName = App.MusicManager.GetRandomPlaylistTrack("flint_eventIntros");
        _matchIntroAudio = App.MusicManager.PreloadClip("matchIntro", "Audio/Flint/" + voClipName);
      }

      // A bull already assigned in the scene is kept, and only a missing one is loaded from
      // Resources.
      if (bull == null ) {
        LoadBull();
      }

      App.MusicManager.PreloadFlintEmotes();
    }

    private bool LoadBull() {
      // Resource path is the bull ID and difficulty joined by an underscore, for example bullID
      // "kiss" with difficulty 2 gives "Bulls/kiss_2".
      string path = "Bulls/" + bullID + "_" + difficulty;

      // use alternate Angus bull (handicap) when tutorial is incomplete
      if (bullID == "angus" && round == 2 && PlayerProfile.gripTutorialComplete && !PlayerProfile.spurTutorialComplete) {
        path += "_SPUR";
      } else if (bullID == "angus" && !PlayerProfile.spurTutorialComplete) {
        path += "_GRIP";
      }

      GameObject prefab = Resources.Load<GameObject>(path);
      if (prefab == null) {
        Debug.Log("ERROR: Bull resource not found - " + path);
        return false;
      }

      bull = Instantiate(prefab) as GameObject;
      bull.name = bullID;
      // The bull becomes a sibling of this object under the same parent, rather than a child of
      // it.
      bull.transform.parent = transform.parent;

      return true;
    }

    /// <summary>
    /// Removes the same handlers Start added, so the static events do not keep calling into a
    /// destroyed component.
    /// </summary>
    void OnDestroy() {
      App.MusicManager.UnloadFlintEmotes();

      RoundPopup.OnRoundStartEvent -= StartRide;

      TimerScript.OnTimeUpEvent -= this.TimeUp;

      PauseMenu.PauseMenuOpenEvent -= OnPauseMenuOpen;
      PauseMenu.PauseMenuContinueEvent -= OnPauseContinue;
      PauseMenu.PauseMenuQuitEvent -= OnPauseQuit;
    }

    internal void SetMatchData(MatchData matchData) {
      _matchData = matchData;
      // Defers the HUD lookup until the scene has finished loading; Intro needs hud, and both ways
      // into Intro wait for isFinishedLoading.
      App.SceneManager.onFinishedLoading += OnFinishedLoading;
    }

    private void OnFinishedLoading() {
      // Unsubscribes itself first, so the HUD lookup runs only once per SetMatchData.
      App.SceneManager.onFinishedLoading -= OnFinishedLoading;
      hud = GameObject.Find("HUD").GetComponent<HUD>();
    }

    void Update () {}

    /// <summary>
    /// Runs on RoundPopup's round-start event. The first try of the angus grip tutorial waits for
    /// the player to dismiss a popup before entering Ride; a retry skips the popups and enters Ride
    /// at once, as do all other rides.
    /// </summary>
    void StartRide(){
      PauseMenu.Reset();

      if (!PlayerProfile.spurTutorialComplete && _matchData.bullID == "angus" && round == 2) {
        // start at phase 0
        TutorialPopup.spurTutorialPhase = 0;
      }

      if (!PlayerProfile.gripTutorialComplete && _matchData.bullID == "angus" && round == 1) {
        TutorialPopup.showGripPopups = true;
        if (_matchData.retryCount == 0) {
          // wait for player to dismiss first tutorial popup before starting ride
          TutorialPopup.Show("Are you ready to ride?\nMeet Angus, our training bull!", TutorialPopup.AlignMode.LEFT, -0.5f, false,
            () => { this.AdvanceToRideState(); });
          App.FuseBoxxManager.RegisterEvent("GripTutorialStarted");
        } else {
          // skip tutorial popups
          stateMachine.SetState("Ride");
        }
      } else {
        stateMachine.SetState("Ride");
      }
    }

    void PauseGame() {
      // With physics scaling off, the call below sets TimeScaleValue to 0 and notifies listeners,
      // while Time.timeScale keeps its value; the value read here is what ResumeGame later
      // restores.
      TimeScaleAffectsPhysics = false;

      _prePauseTimeScale = Time.timeScale;
      TimeScale(0f);

      // RideUpdate stops counting down to the next score grant while this flag is set.
      gamePaused = true;
    }

    void ResumeGame() {
      // Turning physics scaling on here makes the restore write the pre-pause value back into
      // Time.timeScale as well as into TimeScaleValue.
      TimeScaleAffectsPhysics = true;

      TimeScale(_prePauseTimeScale);

      gamePaused = false;
    }

    void TimeScale(float timeScale) {
      TimeScaleValue = timeScale;
      if (OnTimeScaleEvent != null) OnTimeScaleEvent(timeScale);

      if (TimeScaleAffectsPhysics) {
        Time.timeScale = timeScale;
      }
    }

    void RiderDetach() {
    }
    void RiderFalling() {
      GameObject overlay = Instantiate(darkenerPrefab) as GameObject;
      overlay.transform.parent = Camera.main.transform;
      // Parents a darkening overlay to the main camera at 10 units along its local z axis.
      overlay.transform.localPosition = new Vector3(0, 0, 10);

      HUD.PauseEnabled = false;

      // buckedOffCount is incremented before the achievement check because that check reads it
      // against the per-ride threshold of 10.
      _matchData.buckedOffCount++;
      PlayerProfile.AnotherOneBitesTheDust();
      UpdateAchievementProgressBuckedOff();
    }
    void RiderFallen() {
      // Leaving Ride through Fail calls RideExit, which keeps pausing disabled.
      stateMachine.SetState("Fail");
    }

    void TimeUp() {
      // Runs on TimerScript's time-up event, so surviving until the clock expires counts as a
      // successful ride.
      stateMachine.SetState("Success");
    }


    void OnPauseMenuOpen() {
      Debug.Log("OnPauseMenuOpen()");
      PauseGame();
    }

    void OnPauseContinue() {
      Debug.Log("OnPauseContinue()");
      ResumeGame();
    }

    void OnPauseQuit() {
      Debug.Log("OnPauseQuit()");
      App.MusicManager.StopAllMusic();
      App.Framework.GetLoadingScreen().DisplayLoadingScreen();
      // Returns to the bull selection screen with the event data after stopping music and showing
      // the loading screen.
      App.SceneManager.Screen("Bull Select", _matchData.eventData);
    }

    void PreIntroEnter() {
      if (OnStateEnter != null) OnStateEnter(stateMachine.GetStateName());

    }
    void PreIntroUpdate() {
      // wait for loading screen to get displayed for minimum amount of time
      if (App.Framework.GetLoadingScreen().IsLoadingScreenActive()) {
        // The field itself counts down from its inspector value (3 seconds by default), and only
        // while the loading screen is showing.
        LoadScreenDisplayTime -= Time.deltaTime;
        // wait until scene is finished loading before continuing
        if (LoadScreenDisplayTime <= 0f && App.SceneManager.isFinishedLoading) {
          App.Framework.GetLoadingScreen().HideLoadingScreen();
          stateMachine.SetState("Intro");
        }
      }
    }
    void PreIntroExit() {
      if (OnStateExit != null) OnStateExit(stateMachine.GetStateName());
    }

    void RestartEnter() {
      if (OnStateEnter != null) OnStateEnter(stateMachine.GetStateName());
    }
    void RestartUpdate() {
    }
    void RestartExit() {
      if (OnStateExit != null) OnStateExit(stateMachine.GetStateName());
    }
    /// <summary>
    /// Guard for the Restart-to-Intro link made in Start: Restart holds until match data has been
    /// set and the scene has loaded, which also ensures OnFinishedLoading has found the HUD.
    /// </summary>
    private bool RestartToIntro() {
      return _matchData != null && App.SceneManager.isFinishedLoading;
    }

    void IntroEnter() {
      fadeToBlack.SendMessage("FadeIn");
      RoundPopup.Show();
      // Spur and grip reminders are hidden only for angus while the matching tutorial is
      // unfinished; for any other bull both are shown.
      bool showSpurReminder = PlayerProfile.spurTutorialComplete || bullID != "angus";
      bool showGripReminder = PlayerProfile.gripTutorialComplete || bullID != "angus";
      hud.ShowInputs(showSpurReminder, showGripReminder, true);

      // The "kiss" bull has its own playlist; every other bull uses the playlist named by its
      // event ID.
      string playlist = bullID == "kiss" ? "kiss" : eventID;
      App.MusicManager.StartPlaylist(playlist, true);

      CrowdManager.StartCrowd();
      CrowdManager.PlayEmote("good");

      if (_matchIntroAudio != null) {
        // play intro VO at reduced volume
        App.MusicManager.PlayOneShot(_matchIntroAudio, 0.4f);
      }

      if (OnStateEnter != null) OnStateEnter(stateMachine.GetStateName());
    }
    void IntroUpdate() {
    }
    void IntroExit() {
      if (OnStateExit != null) OnStateExit(stateMachine.GetStateName());

      App.MusicManager.UnloadClip("matchIntro");
    }

    void AdvanceToRideState() {
      stateMachine.SetState("Ride");
    }

    void RideEnter() {
      HUD.PauseEnabled = true;
      if (OnStateEnter != null) OnStateEnter(stateMachine.GetStateName());

      BullAI bullAI = bull.GetComponent<BullAI>();
      // Interval between score grants: timeBetweenScoreGrants divided by the bull's timeScalar,
      // times the rider's style. For example, 1.0 / 2 * 1.5 gives a grant every 0.75 seconds.
      scoreGrantTimer = bullAI.timeBetweenScoreGrants / (bullAI.timeScalar) * rider.GetStyle();
      Debug.Log("Score Grant Timer: " + scoreGrantTimer);
      // The angus tutorial rides start the clock from their pop-ups instead.
      if (!(bullID == "angus" && ((round == 1 && !PlayerProfile.gripTutorialComplete) || (round == 2 && !PlayerProfile.spurTutorialComplete)))) HUD.gameTimer.StartTimer();
    }
    void RideUpdate() {
      if(TimerScript.timerActive){
        // Grants accrue only while the game timer runs, the rider can earn grants and the game is
        // not paused.
        if (rider.earnsScoreGrants && !gamePaused) {
          scoreGrantTimer -= Time.deltaTime;
          if (scoreGrantTimer <= 0) {
            BullAI bullAI = bull.GetComponent<BullAI>();
            // The interval is added to the timer rather than assigned, so overshoot carries over:
            // a timer at -0.05 with a 0.75 interval becomes 0.70, and the grant rate does not
            // drift with frame length.
            scoreGrantTimer += bullAI.timeBetweenScoreGrants / (bullAI.timeScalar) * rider.GetStyle();
            GivePoints(bullAI.scoreGrant);
          }
        }
      }
    }
    void RideExit() {
      // Pausing is allowed only during Ride; RideEnter turns it on and this turns it off.
      HUD.PauseEnabled = false;

      if (OnStateExit != null) OnStateExit(stateMachine.GetStateName());
    }

    void SuccessEnter() {
      RoundData data = new RoundData();
      data.result = RoundData.RoundResult.PASS;
      data.riderPoints = points;
      data.staminaLeft = 999f;
      data.buckOffTime = HUD.gameTimer.timer;
      // Records one win and no loss against the key of bull ID and difficulty.
      PlayerProfile.UpdateBullVsRecord(bullID + "_" + difficulty, 1, 0);

      App.MusicManager.PlaySong("stinger_success");
      App.MusicManager.PlayRandomFlintVO("flint_rideSuccess");

      // cheer!  alternatively, romp!
      CrowdManager.PlayEmote("good");

      // The result is stored in the MatchData slot for the current round; a round outside 1 to 3
      // stores nothing. Tutorial matches mark grip complete after round 1 and spur and 8-second
      // complete after round 2, saving the profile each time.
      switch (round) {
        case 1:
          _matchData.round1Data = data;
          if (_matchData.TutorialMatch) {
            PlayerProfile.SetGripTutorialComplete();
            PlayerProfile.Save();
            App.FuseBoxxManager.RegisterEvent("Tutorial_Round_1_Completed");
          }
          break;
        case 2:
          _matchData.round2Data = data;
          if (_matchData.TutorialMatch) {
            PlayerProfile.SetSpurTutorialComplete();
            PlayerProfile.Set8SecondsTutorialComplete();
            PlayerProfile.Save();
            App.FuseBoxxManager.RegisterEvent("Tutorial_Round_2_Completed");
          }
          break;
        case 3:
          _matchData.round3Data = data;
          if (_matchData.TutorialMatch) {
            App.FuseBoxxManager.RegisterEvent("Tutorial_Round_3_Completed");
          }
          break;
      }

      // A round-3 success sums all three stored rounds, so round1Data and round2Data must already
      // have been filled in by earlier rounds.
      if (round == 3) { // bull beaten

        // save match score
        int matchScore = _matchData.round1Data.riderPoints + _matchData.round2Data.riderPoints + _matchData.round3Data.riderPoints;
        PlayerProfile.SetMatchScore(_matchData.eventID, _matchData.bullID, matchScore);
        // save prize money
        PlayerProfile.AwardPrize(_matchData.prize);
        PlayerProfile.Save();

        //FuseBoxx registration - bull beaten
        Hashtable fbParam = new Hashtable();
        fbParam["EventID"] = eventID;
        fbParam["MatchScore"] = matchScore;
        fbParam["BullID"] = _matchData.bullID;
        fbParam["Difficulty"] = _matchData.difficulty;
        App.FuseBoxxManager.RegisterEvent("BullBeaten", fbParam);

        // submit match score to leaderboard
        string leaderboardID = App.GamerManager.GetEventLeaderboardID(eventID, _matchData.bullID);
        App.GamerManager.ReportScore(leaderboardID, matchScore);

        // submit total score to leaderboard
        App.GamerManager.ReportScore("com.garretix.galbevia.pointsTotal", PlayerProfile.score);

        // Achievements beyond the bucked-off ones are checked only here, after the profile has
        // been saved with the new score and prize.
        UpdateAchievementProgress();
      }

      hud.HideAllGameplayElements();

      Jumbotron.Show(_matchData);

      // Same camera overlay as RiderFalling; the Fail path gets its overlay from RiderFalling
      // instead of adding one here.
      GameObject overlay = Instantiate(darkenerPrefab) as GameObject;
      overlay.transform.parent = Camera.main.transform;
      overlay.transform.localPosition = new Vector3(0, 0, 10);

      if (OnStateEnter != null) OnStateEnter(stateMachine.GetStateName());
    }

    /// <summary>
    /// Recomputes the three-round match score and reports each achievement group independently, so
    /// a single win can report several achievements.
    /// </summary>
    private void UpdateAchievementProgress() {
      int matchScore = _matchData.round1Data.riderPoints + _matchData.round2Data.riderPoints + _matchData.round3Data.riderPoints;

      // milestone achievements
      if (_matchData.priorScore <= 0 && _matchData.eventData.GetBullIndexByID(_matchData.bullID) == _matchData.eventData.GetMatchBulls().Count - 1) {
        switch (_matchData.eventID) {
          case "rock_bar":
            App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_1", 100d);
            break;

          case "red_cliffs_ranch":
            App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_2", 100d);
            break;

          case "big_sky":
            App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_3", 100d);
            break;

          case "iron_cowboy":
            App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_4", 100d);
            break;

          case "flint_world":
            App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_5", 100d);
            break;

          case "brazil":
            App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_6", 100d);
            break;

          case "world_finals":
            App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_7", 100d);
            break;
        }

      }

      // perfect match achievements
      if (matchScore >= 30000 && _matchData.priorScore < 30000) {
        int perfectMatchCount = PlayerProfile.GetPerfectMatchCount();
        if (perfectMatchCount >= 1) {
          App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_8", 100d);
          if (perfectMatchCount >= 7) {
            App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_41", 100d);
            if (perfectMatchCount >= 14) {
              App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_42", 100d);
              if (perfectMatchCount >= 28) {
                App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_43", 100d);
              }
            }
          }
        }
      }

      // "clean sweep event" achievements
      if (_matchData.eventID == "rock_bar" && _matchData.bullID == "mississippi" && matchScore >= 30000) {
        App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_20", 100);
      }
      if (_matchData.eventID == "iron_cowboy" && _matchData.bullID == "astroid" && matchScore >= 30000) {
        App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_23", 100);
      }
      if (_matchData.eventID == "world_finals" && _matchData.bullID == "bushwacker" && matchScore >= 30000) {
        App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_26", 100);
      }

      // naked rides achievements
      if ((_matchData.eventID == "red_cliffs_ranch" && _matchData.bullID == "smackdown") ||
          (_matchData.eventID == "flint_world" && _matchData.bullID == "reddragon")) {
        // The naked ride holds only when all five gear slots (hats, boots, gloves, outfits and
        // chaps) are empty.
        bool naked = true;
        if (PlayerProfile.GetEquippedGear(GearDB.Category.HATS) != null)    naked = false;
        if (PlayerProfile.GetEquippedGear(GearDB.Category.BOOTS) != null)   naked = false;
        if (PlayerProfile.GetEquippedGear(GearDB.Category.GLOVES) != null)  naked = false;
        if (PlayerProfile.GetEquippedGear(GearDB.Category.OUTFITS) != null) naked = false;
        if (PlayerProfile.GetEquippedGear(GearDB.Category.CHAPS) != null)   naked = false;
        if (naked) {
          string achID = _matchData.eventID == "red_cliffs_ranch" ? "com.garretix.galbevia.ach_21" : "com.garretix.galbevia.ach_24";
          App.GamerManager.ReportAchievementProgress(achID, 100);
        }
      }

      // zero spurs achievements
      if ((_matchData.eventID == "big_sky" && _matchData.bullID == "junior") ||
          (_matchData.eventID == "brazil" && _matchData.bullID == "airtime")) {
        if (hud.SpurCount <= 0) {
          string achID = _matchData.eventID == "big_sky" ? "com.garretix.galbevia.ach_22" : "com.garretix.galbevia.ach_25";
          App.GamerManager.ReportAchievementProgress(achID, 100);
        }
      }

      // cowboy collection achievements
      int totalWins = PlayerProfile.GetWins();
      // This else-if chain reports only the highest tier reached, for example 120 wins reports the
      // 100-win tier alone.
      if (totalWins >= 500) {
        App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_29", 100d);
      } else if (totalWins >= 100) {
        App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_28", 100d);
      } else if (totalWins >= 15) {
        App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_27", 100d);
      }

      // earned money achievements (based on career / total group earnings)
      int totalEarned = PlayerProfile.totalEarnedMoney;
      // Same highest-tier rule as the wins chain: 30000 earned reports only the 25000 tier.
      if (totalEarned >= 1000000) {
        App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_35", 100d);
      } else if (totalEarned >= 500000) {
        App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_34", 100d);
      } else if (totalEarned >= 100000) {
        App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_33", 100d);
      } else if (totalEarned >= 25000) {
        App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_32", 100d);
      } else if (totalEarned >= 10000) {
        App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_31", 100d);
      } else if (totalEarned >= 1000) {
        App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_30", 100d);
      }
    }

    private void UpdateAchievementProgressBuckedOff() {
      // update bucked off total (group)
      if (PlayerProfile.totalBuckedOff >= 100) {
        App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_36", 100d);
      }

      // update bucked off total (per ride)
      if (_matchData.buckedOffCount >= 10) {
        App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_37", 100d);
      }

      // he's angus!
      if (_matchData.bullID == "angus" && _matchData.priorScore > 0) {
        App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_38", 100d);
      }
    }

    void SuccessUpdate() {
    }

    void SuccessExit() {
      if (OnStateExit != null) OnStateExit(stateMachine.GetStateName());
    }

    void FailEnter() {
      RoundData data = new RoundData();
      data.result = RoundData.RoundResult.FAIL;
      data.riderPoints = 0;
      data.staminaLeft = 0f;
      // A failed round scores 0 points and records the timer value as the buck-off time.
      data.buckOffTime = HUD.gameTimer.timer;
      // Records one loss and no win against the key of bull ID and difficulty.
      PlayerProfile.UpdateBullVsRecord(bullID + "_" + difficulty, 0, 1);

      App.MusicManager.PlaySong("stinger_fail");
      App.MusicManager.PlayRandomFlintVO("flint_rideFail");

      switch (round) {
        case 1:
          _matchData.round1Data = data;
          break;
        case 2:
          _matchData.round2Data = data;
          break;
        case 3:
          _matchData.round3Data = data;
          break;
      }

      hud.HideAllGameplayElements();

      Jumbotron.Show(_matchData);

      if (OnStateEnter != null) OnStateEnter(stateMachine.GetStateName());
    }
    void FailUpdate() {}
    void FailExit()   {
      if (OnStateExit != null) OnStateExit(stateMachine.GetStateName());
    }

    /// <summary>
    /// Seconds until the next score grant during Ride; RideEnter sets it and RideUpdate counts it
    /// down.
    /// </summary>
    float scoreGrantTimer;
    public void GivePoints(int num) {
      // Points are ignored while the game timer is stopped, and the total is clamped so it never
      // passes 10000: 9900 plus 250 gives 10000.
      if (TimerScript.timerActive) {
        points += num;
        if (points > 10000) {
          points = 10000;
        }
      }
    }

    public void GivePoints(int num, Vector3 pipLocation) {
      GivePoints(num);

      if (pipPrefab != null) {
        GameObject pipObj = Instantiate(pipPrefab, pipLocation, Quaternion.identity) as GameObject;
        // The pip is sent the requested amount, not the amount actually added after clamping.
        pipObj.BroadcastMessage("SetScore", num, SendMessageOptions.DontRequireReceiver);
      }
    }
  }
}
