/*
 * Runs a bull's ride on top of the Spine animation wrapper. After the match leaves Intro, it plays
 * one action after another, taken from a bag of action codes that starts with scripted entries (or
 * three trots) and is rebuilt at random once used up. Each action starts a Spine animation, paces
 * the collider Animator to it, sets the rider's follow mode and plays a vocal clip loaded at
 * Start. Finishing an action starts the next, so play runs as a chain of OnAnimComplete,
 * StartNextAction and StartAction. Spine events are relayed by name to the "Rider" object, and
 * MatchHandler's static events supply state changes and time scale.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace GALBEVIA.BullRide {
public class BullAI : BullAnimationController {

    /// <summary>
    /// Pools the bag codes pick from: a code of 0 or more indexes buckActions, -1 picks a random
    /// trotActions entry and -2 a random spurActions entry; turnActions and forwardTrot are picked
    /// in StartNextAction when a move would carry the bull past x = ±12.
    /// </summary>
    public BullAction[] trotActions;
    public BullAction[] buckActions;
    public BullAction[] spurActions;
    public BullAction[] turnActions;
    public BullAction forwardTrot;

    /// <summary>
    /// Random spacing, counted in bag positions, between the trot (-1) and spur (-2) codes that
    /// ShuffleActionBag inserts; a max of 0 or less turns that kind off.
    /// </summary>
    public float trotRateMin = 2f;
    public float trotRateMax = 4f;
    public float spurRateMin = 3f;
    public float spurRateMax = 6f;

    /// <summary>
    /// Codes for the first pass through the bag; if empty, the first pass is three trots.
    /// </summary>
    public int[] scriptedActions;

    public int pointsPerBuck = 250;
    public int pointsPerSpur = 250;
    public float timeBetweenScoreGrants = 0.5f;
    public int scoreGrant = 250;

    /// <summary>
    /// Copied into TimerScript.defaultTimeScale in Awake, before any Start runs.
    /// </summary>
    public float timeScalar = 1f;
    /// <summary>
    /// Base animation speed read from the skeleton in Start and replaceable through
    /// SetDefaultTimeScale; it stays -1 until Start runs.
    /// </summary>
    private float defaultTimeScale = -1f;

    /// <summary>
    /// Vocal clips keyed by animation name, filled by InitBullAudio; an animation with no clip has
    /// no key, and its action plays silently.
    /// </summary>
    private Dictionary<string, AudioClip> _bullAudio = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Upcoming action codes, with bagIndex pointing at the next; the index only advances when the
    /// bag's own action plays, not when a turn or forward trot stands in for it.
    /// </summary>
    private List<int> actionBag;
    private int bagIndex;
    public Animator colliderAnim;

    private BullAction currentAction;

    private bool playFlipped = false;

    private MatchHandler match;
    /// <summary>
    /// Set once the Ride state exits, after which vocal clips play at volume 0.1.
    /// </summary>
    private bool _rideOver = false;
    private string _bullName;
    private static float BULL_VOLUME = 0.75f;
    private static float SOUND_TIME_SCALE = 0.9f;

    /// <summary>
    /// True while an action from PlayActionOneShot runs, so its completion does not start the next
    /// bag action.
    /// </summary>
    private bool _playingOneShot = false;

    // VFX
    public string vfx1;
    public string vfx2;

    //
    // Bull Animation Controller

    protected override void Start() {
        // Must run first: the base class sets up the Spine skeleton that animTimeScale reads two
        // lines down.
        base.Start();

        MatchHandler.OnStateEnter += this.OnStateEnter;
        MatchHandler.OnStateExit += this.OnStateExit;
        MatchHandler.OnTimeScaleEvent += this.OnTimeScale;

        defaultTimeScale = animTimeScale;

        // The collider controller is found by object name, e.g. an object "x" loads
        // "BullControllers/x_controller".
        string bullResourceName = "BullControllers/" + this.name + "_controller";
        colliderAnim.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(bullResourceName);
        if (colliderAnim.runtimeAnimatorController == null) {
            Debug.Log("ERROR: Bull resource not found - " + bullResourceName);
        }

        ShuffleStartingActions();
        InitBullAudio();

        match = GameObject.Find("MatchHandler").GetComponent<MatchHandler>();
    }

    private void Awake() {
        TimerScript.defaultTimeScale = timeScalar;
    }

    /// <summary>
    /// Gathers the animation name of every action in all four pools and loads
    /// "Audio/Bulls/&lt;object name&gt;_&lt;clip name&gt;" for each. For "rango", any name
    /// containing "teleport_" maps to the single "teleport" clip. A name that appears twice just
    /// loads into the same key again.
    /// </summary>
    private void InitBullAudio() {
        List<string> bullAnimNames = new List<string>();

        for (int i = 0; i < trotActions.Length; i++) {
            bullAnimNames.Add(trotActions[i].bullAnim);
        }
        for (int i = 0; i < buckActions.Length; i++) {
            bullAnimNames.Add(buckActions[i].bullAnim);
        }
        for (int i = 0; i < spurActions.Length; i++) {
            bullAnimNames.Add(spurActions[i].bullAnim);
        }
        for (int i = 0; i < turnActions.Length; i++) {
            bullAnimNames.Add(turnActions[i].bullAnim);
        }

        _bullName = this.gameObject.name;
        for (int i = 0; i < bullAnimNames.Count; i++) {
            string bullAnimName = bullAnimNames[i];

            string clipName = bullAnimName;
            switch (_bullName) {
                case "rango":
                    if (bullAnimName.Contains("teleport_"))
                        clipName = "teleport";
                    break;
            }

            AudioClip bullAnimClip = Resources.Load<AudioClip>("Audio/Bulls/" + _bullName + "_" + clipName);
            if (bullAnimClip) {
                _bullAudio[bullAnimName] = bullAnimClip;
            }
        }
    }

    private void OnDestroy() {
        MatchHandler.OnStateEnter -= this.OnStateEnter;
        MatchHandler.OnStateExit -= this.OnStateExit;
        MatchHandler.OnTimeScaleEvent -= this.OnTimeScale;
    }

    private void Update() {
        if (currentAction != null) {
            SyncAnim(animTimeNormalized);
            // Publishes this bull's facing to the rider's sorting each frame while an action runs.
            RiderZSorting.flipped = flipped;
        }
    }

    //
    // Private

    private void OnStateEnter(string state) {
        // Entering Intro hands this bull's object to the rider.
        switch (state) {
            case "Intro":
                GameObject.Find("Rider").SendMessage("RegisterBull", this.gameObject);
                break;
        }
    }

    /// <summary>
    /// Leaving Intro starts the first action; leaving Ride makes later vocals quiet.
    /// </summary>
    private void OnStateExit(string state) {
        switch (state) {
            case "Intro":
                StartNextAction();
                break;
            case "Ride":
                _rideOver = true;
                break;
        }
    }

    private void OnTimeScale(float timeScale) {
        // Effective speed is the global scale times the base times the action's own speed, e.g. 1
        // × 1.5 × 2 = 3; with no current action the last factor is 1.
        animTimeScale = timeScale * defaultTimeScale * (currentAction ? currentAction.animSpeed : 1f);
    }

    /// <summary>
    /// Reached by name through SendMessage in OnAnimComplete; the new base applies from the next
    /// OnTimeScale call, which StartAction makes.
    /// </summary>
    private void SetDefaultTimeScale(float dts) {
        defaultTimeScale = dts;
    }

    private void SyncAnim(float time) {
        string flippedPrefix = "";
        if (playFlipped)
            flippedPrefix += "M";
    }

    /// <summary>
    /// Builds the first bag from scriptedActions; bagIndex starts at 0, so these codes play before
    /// any random bag.
    /// </summary>
    private void ShuffleStartingActions() {
        actionBag = new List<int>();

        if (scriptedActions.Length > 0) {
            // Scripted actions
            foreach (int action in scriptedActions) {
                actionBag.Add(action);
            }
        }
        else {
            // Default starting scripted actions
            actionBag.Add(-1);
            actionBag.Add(-1);
            actionBag.Add(-1);
        }
    }

    /// <summary>
    /// Puts the buck indices in random order, then inserts trot and spur codes at random spacing.
    /// With 3 bucks and a trot step of 2.5, a -1 goes at index 2 (count 4) and progress moves to
    /// 3.5; the next step of 3 reaches 6.5 and stops. Spurs are then spaced through the grown bag
    /// the same way.
    /// </summary>
    private void ShuffleActionBag() {
        actionBag = new List<int>();

        for (int i = 0; i < buckActions.Length; i++) {
            actionBag.Insert(UnityEngine.Random.Range(0, actionBag.Count), i);
        }

        if (trotActions.Length > 0 && trotRateMax > 0f) {
            float trotProgress = 0f;
            while (trotProgress < actionBag.Count) {
                trotProgress += UnityEngine.Random.Range(trotRateMin, trotRateMax);
                if (trotProgress < actionBag.Count) {
                    actionBag.Insert((int)trotProgress, -1);
                    trotProgress++;   // Account for the actionBag skew.
                }
            }
        }

        if (spurActions.Length > 0 && spurRateMax > 0f) {
            float spurProgress = 0f;
            while (spurProgress < actionBag.Count) {
                spurProgress += UnityEngine.Random.Range(spurRateMin, spurRateMax);
                if (spurProgress < actionBag.Count) {
                    actionBag.Insert((int)spurProgress, -2);
                    spurProgress++;   // Account for the actionBag skew.
                }
            }
        }
    }

    /// <summary>
    /// Runs grip and spur tutorial steps for "angus", then clears the action and starts the next
    /// one unless a one-shot just ended.
    /// </summary>
    protected override void OnAnimComplete(string animName) {
        if (! PlayerProfile.gripTutorialComplete && TutorialPopup.showGripPopups) {
            if (this.gameObject.name == "angus" && animName == "buck_1" && match.round == 1) {
                TutorialPopup.Show("You can only hang on 'til your\n"
                                    + "<color=#ae2b32ff>STAMINA</color>'s gone!  Let it recover\n"
                                    + "until the next buck."
                                    , TutorialPopup.AlignMode.CENTER , -0.5f , false, OnTutorialPopupGripStaminaComplete);
			}
        }

        if (! PlayerProfile.spurTutorialComplete) {
            if (this.gameObject.name == "angus" && TutorialPopup.spurTutorialPhase == 1 && match.round == 2) {
                // From the next action on, plays the tutorial bull at 1.5 times speed.
                SendMessage("SetDefaultTimeScale", 1.5f);
                HUD.gameTimer.StartTimer();
                TutorialPopup.spurTutorialPhase = 2;
			}
        }

        currentAction = null;
        if (!_playingOneShot) {
            StartNextAction();
        }

        _playingOneShot = false;
    }

    private void OnTutorialPopupGripStaminaComplete() {
        TutorialPopup.showGripPopups = false;
        HUD.gameTimer.StartTimer();
    }

    private void On8SecondsTutorialClose() {
        HUD.gameTimer.StartTimer();
    }

    /// <summary>
    /// Starts the current action's animation first, since the time scale, pitch and collider speed
    /// below read the new Spine track.
    /// </summary>
    private void StartAction() {
        if (currentAction != null) {
            StartAnim(currentAction.bullAnim);
            RiderScript.tightFollow = currentAction.tightFollow;
            OnTimeScale(Time.timeScale * (_playingOneShot ? _oneShotTimeScale : 1f));

            if (_bullAudio.ContainsKey(currentAction.bullAnim)) {
                AudioClip bullAnimClip = _bullAudio[currentAction.bullAnim];
                if (bullAnimClip) {
                    // Pitch follows animation speed relative to 0.9, e.g. a scale of 1.8 gives
                    // pitch 2.0.
                    float vol = _rideOver ? 0.1f : BULL_VOLUME;
                    // Compensate for soft-clipping in vocal sample
                    float pitch = animTimeScale / SOUND_TIME_SCALE;
                    if (_bullName == "angus") // Don't slow Angus's normal vocalizations since he's already slow
                        pitch = 1.0f;
                    App.MusicManager.PlayOneShot(
                        bullAnimClip, vol, pitch, null
                    );
                }
            }

            // Collider speed is the animation's speed over the track's end time, e.g. end time 2 s
            // at scale 1.5 gives 0.75.
            colliderAnim.speed = 1.0f / animTimeEnd * animTimeScale;
            playFlipped = flipped;
            SyncAnim(0f);

            if (! PlayerProfile.gripTutorialComplete && TutorialPopup.showGripPopups) {
                if (this.gameObject.name == "angus" && currentAction.bullAnim == "buck_1" && match.round == 1)
                    TutorialPopup.Show("Uh oh, Angus is about to <color=#ae2b32ff>BUCK</color>...",
                        TutorialPopup.AlignMode.RIGHT , -0.5f , false, null);
            }
        }
    }

    /// <summary>
    /// Chooses the action from the current bag code, then checks whether its forward or backward
    /// move would pass x = ±12.
    /// </summary>
    private void StartNextAction() {
        if (actionBag[bagIndex] >= 0) {
            currentAction = buckActions[actionBag[bagIndex]];
        }
        else if (actionBag[bagIndex] == -1) {
            currentAction = trotActions[UnityEngine.Random.Range(0, trotActions.Length)];
        }
        else if (actionBag[bagIndex] == -2) {
            currentAction = spurActions[UnityEngine.Random.Range(0, spurActions.Length)];
        }

        // Forward motion is negative here; signs of forwardMove and
        // backwardMove are reversed to compensate.
        float forwardMove = -currentAction.forwardMove;
        float backwardMove = -currentAction.backwardMove;

        if (flipped) {
            forwardMove = -forwardMove;
            backwardMove = -backwardMove;
        }

        float endX = transform.position.x + forwardMove;
        float backX = transform.position.x + backwardMove;
        // E.g. at x = 10 with a signed forward move of 3, endX is 13, so the bag action is
        // replaced.
        if (Mathf.Abs(endX) > 12f || Mathf.Abs(backX) > 12f) {
            // Fix tween up if bull is going to go off stage.
            if (transform.position.x < 0f && !flipped || transform.position.x > 0f && flipped) {
                currentAction = turnActions[UnityEngine.Random.Range(0, turnActions.Length)];
                StartAction();
            }
            else {
                currentAction = forwardTrot;
                StartAction();
            }
        }
        else {
            StartAction();

            bagIndex++;
            // When the bag runs out it is rebuilt at random, so later passes no longer use
            // scriptedActions.
            if (bagIndex == actionBag.Count) {
                ShuffleActionBag();
                bagIndex = 0;
            }
        }
    }

    /// <summary>
    /// Plays a given action outside the bag at an extra speed factor; when it completes, no bag
    /// action is started.
    /// </summary>
    public void PlayActionOneShot(BullAction action, float timeScale = 1f) {
        Debug.Log("PlayActionOneShot: " + action + " - " + timeScale);

        _playingOneShot = true;
        _oneShotTimeScale = timeScale;
        currentAction = action;
        StartAction();
    }
    private float _oneShotTimeScale = 1f;

    public float GetAnimTimeScale() {
        return animTimeScale;
    }

    /// <summary>
    /// Relays Spine event names to the "Rider" object as messages; "disappear" sends Buck before
    /// Disappear.
    /// </summary>
    protected override void OnAnimEvent(string animName, string eventName) {
        GameObject go = GameObject.Find("Rider");
        if (go == null)
            return;

        if (eventName == "buck") {
            go.SendMessage("Buck");
        }
        else if (eventName == "buckStart") {
            go.SendMessage("BuckStart");
        }
        else if (eventName == "buckEnd") {
            go.SendMessage("BuckEnd");
        }
        else if (eventName == "disappear") {
            go.SendMessage("Buck");
            go.SendMessage("Disappear");
        }
        else if (eventName == "reappear") {
            go.SendMessage("Reappear");
        }
        else if (eventName == "spur") {
            go.SendMessage("OpenSpurringWindow");
        }
        else if (eventName == "vfx1") {
            // The effect prefab is loaded from "VFX/" plus the vfx1 name and placed at the
            // "Colliderer" object.
            Transform collider = GameObject.Find("Colliderer").transform;

            if (vfx1 != null) {
                // We'll just load a Prefab in one at a time and not cache em since this is going to be a
                // pretty short-lifespan dude
                const string PATH = "VFX/";
                string vfxName = PATH+vfx1;
                GameObject prefab = Resources.Load<GameObject>(vfxName);

                if (prefab == null) {
                    Debug.Log("ERROR: VFX resource not found - " + vfxName);
                }
                else {
                    // Spawned 0.001 above the collider, with no rotation.
                    Instantiate(prefab, collider.position + new Vector3(0, 0.001f, 0), Quaternion.identity);
                }

            }
        }
        else if (eventName == "vfx2") {
            Transform collider = GameObject.Find("Colliderer").transform;

            if (vfx2 != null) {
                // We'll just load a Prefab in one at a time and not cache em since this is going to be a
                // pretty short-lifespan dude
                const string PATH = "VFX/";
                string vfxName = PATH+vfx2;
                GameObject prefab = Resources.Load<GameObject>(vfxName);

                if (prefab == null) {
                    Debug.Log("ERROR: VFX resource not found - " + vfxName);
                }
                else {
                    Instantiate(prefab, collider.position + new Vector3(0, 0.001f, 0), Quaternion.identity);
                }
            }
        }
    }
}


}


/// <summary>
/// Movement and playback settings for one bull action: the animation name to play, how far forward
/// and back it moves, whether the rider follows tightly, and a speed factor that OnTimeScale
/// multiplies in.
/// </summary>
public class BullAction : MonoBehaviour {
    public string bullAnim;
    public string colliderTrigger;
    public float forwardMove;
    public float backwardMove;
    public bool tightFollow;
    public float animSpeed = 1f;
}
