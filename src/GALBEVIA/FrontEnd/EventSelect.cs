using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using Lib.UnityUtils;
using App;

namespace GALBEVIA.FrontEnd {
public class EventSelect : SceneScript {
	//if set to false, events will not be locked
	public static bool LOCK_EVENTS = true;

	private const float PAN_TIME = 0.65f;
	private const float BACKGROUND_HILLS_SPEED = 0.2f;
	private const float CLOUDS_SPEED = 0.4f;
	private const float VENUE_DISTANCE = 1130;
	private const float SIGN_DISTANCE = 2422;

	private static readonly Color LOCKED_COLOR = new Color(0.25f, 0.25f, 0.25f);

	private const float BUTTON_ANIM_TIME = 0.25f;
	private const float BUTTON_PIXEL_OFFSET_Y_START = -80;

	public AudioClip SFX_SceneWipe;

	public Button _nextButton;
	public Button _prevButton;

	public Button _selectButton;
	public Button _unlockButton;

	public Button _proShopButton;
	public Button _rankingsButton;
	public Button _backButton;

	public GameObject _venuesLayer;
	public GameObject _signsLayer;
	public GameObject _backgroundHillsLayer;
	public GameObject _cloudsLayer;

	private JSONNode _eventData;
	private int _currentEventIndex;
	private int _unlockEventIndex;
	private float _panFuse;

	private float _venuesStartX;
	private float _venuesTargetX;

	private float _signsStartX;
	private float _signsTargetX;

	private float _backgroundHillsStartX;
	private float _backgroundHillsTargetX;

	private float _cloudsStartX;
	private float _cloudsTargetX;

	private float _buttonAnimFuse;
	private AlignToScreen _selectButtonAlignToScreen;
	private AlignToScreen _unlockButtonAlignToScreen;
	private float _selectButtonYTarget;
	private float _unlockButtonYTarget;

	private TKSwipeRecognizer _swipeRecognizer;

	public override void Awake() {
		base.Awake();

        // The profile is loaded before Start reads scores and unlocks, and a new one is created if
        // loading fails.
        if (!PlayerProfile.isLoaded) {
            if (!PlayerProfile.Load()) {
                PlayerProfile.CreateNew();
            }
        }
	}

	void Start() {
		TextAsset eventTextData = (TextAsset)Resources.Load("eventData", typeof(TextAsset));
		_eventData = JSON.Parse(eventTextData.text);

		_nextButton.OnClickEvent += OnNextButtonClick;
		_prevButton.OnClickEvent += OnPrevButtonClick;

		_selectButton.OnClickEvent += OnSelectButtonClick;
		_unlockButton.OnClickEvent += OnUnlockButtonClick;

		_proShopButton.OnClickEvent += OnProShopButtonClick;
		_rankingsButton.OnClickEvent += OnRankingsButtonClick;
		_backButton.OnClickEvent += OnBackButtonClick;

		//disable pro shop until its tutorial is complete
		if (!PlayerProfile.proShopTutorialComplete) {
			_proShopButton.BtnEnabled = false;
        }
        //turn alert state of pro shop button on if we can afford anything
        else if (PlayerProfile.CanAffordAnyGear()) {
            // The alert marker is only shown once the pro shop is enabled.
            Transform t = _proShopButton.transform.Find("alert");
            t.gameObject.SetActive(true);
        }

		_buttonAnimFuse = 0;

		_selectButtonAlignToScreen = _selectButton.GetComponent<AlignToScreen>();
		_unlockButtonAlignToScreen = _unlockButton.GetComponent<AlignToScreen>();

		// The offsets are cached from the scene layout before any animation overwrites them, and
		// they serve as the resting positions.
		_selectButtonYTarget = _selectButtonAlignToScreen.pixelOffset.y;
		_unlockButtonYTarget = _unlockButtonAlignToScreen.pixelOffset.y;

		//start on first event
		_currentEventIndex = 0;
		//no event to unlock
		_unlockEventIndex = -1;
		//fuse to 0
		_panFuse = 0;

		SetEventSlots();
		//after events are set
		SetSignDescriptions();

		//music
		MusicManager.StartListening();
		MusicManager.StartPlaylist("intro", true);

		//try to get the currently selected event
		int eventIndex = -1;
		//always start on event that can be unlocked
		if (_unlockEventIndex >= 0) {
			eventIndex = _unlockEventIndex;
		}
		else {
			eventIndex = GetEventIndexByID(PlayerProfile.lastEventSelected);
        }

		// PanTo measures from _currentEventIndex, which is still 0 here, so the target offsets are
		// relative to slot 1.
		if (eventIndex != -1 && PanTo(eventIndex)) {
			_currentEventIndex = eventIndex;
			//setting panFuse to almost 0 will cause screen to display correctly in one frame
			_panFuse = 0.0001f;
			//so update will be called
			Update();
		}

		_buttonAnimFuse = 0;
		//refresh button y and layout
		_selectButtonAlignToScreen.pixelOffset.y = _selectButtonYTarget;
		_unlockButtonAlignToScreen.pixelOffset.y = _unlockButtonYTarget;
		_selectButtonAlignToScreen.RefreshLayout();
		_unlockButtonAlignToScreen.RefreshLayout();
		//update next and prev buttons
		RefreshButtons();

		InitInput();

		//add an event listener for the device back button
		DeviceBackButtonEventManager.Subscribe(this.gameObject, delegate() {
			OnBackButtonClick();
		});
	}

    void OnDestroy() {
		if (_swipeRecognizer != null) {
			// The recognizer is removed so TouchKit does not call back into a destroyed screen.
			TouchKit.removeGestureRecognizer (_swipeRecognizer);
			_swipeRecognizer.gestureRecognizedEvent -= OnSwipeRecognized;
		}

		_nextButton.OnClickEvent -= OnNextButtonClick;
		_prevButton.OnClickEvent -= OnPrevButtonClick;

		_selectButton.OnClickEvent -= OnSelectButtonClick;
		_unlockButton.OnClickEvent -= OnUnlockButtonClick;

		_proShopButton.OnClickEvent -= OnProShopButtonClick;
		_rankingsButton.OnClickEvent -= OnRankingsButtonClick;
		_backButton.OnClickEvent -= OnBackButtonClick;
	}

	private void InitInput() {
		//tk
		if (_swipeRecognizer == null) {
			_swipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Horizontal);
		}
		_swipeRecognizer.gestureRecognizedEvent += OnSwipeRecognized;
		TouchKit.addGestureRecognizer(_swipeRecognizer);
	}
	private void OnSwipeRecognized(TKSwipeRecognizer r) {
		// The swipe recognizer is registered with TouchKit, which is not tied to this object, so
		// swipes are ignored while the screen is inactive.
		if (this.gameObject.activeInHierarchy) {
			if (r.completedSwipeDirection == TKSwipeDirection.Left) {
				OnNextButtonClick ();
			}
			if (r.completedSwipeDirection == TKSwipeDirection.Right) {
				OnPrevButtonClick ();
			}
		}
	}

	private void SetEventSlots() {
		GameObject sampleVenue = null;
		GameObject sampleSign = null;

		//collect existing venues and parent all of the prefab instances to this transform
		Dictionary<string, GameObject> existingVenues = new Dictionary<string, GameObject>();
		foreach (Transform t in _venuesLayer.transform) {
			//empty, not an existing venue
			if (t.childCount == 0) {
				continue;
			}
			GameObject venue = t.GetChild(0).gameObject;
			// Only the first found venue is kept as the template for events that have no venue of
			// their own.
			if (sampleVenue == null) {
				sampleVenue = venue;
			}

			// Instances are moved out of the slots first, so the loop below can place each one
			// into the slot of its event index, whatever slot it came from.
			venue.transform.parent = this.gameObject.transform;
			venue.SetActive(false);

			// Instances are matched to events by GameObject name, which must equal the event id.
			existingVenues[venue.name] = venue;
		}

		//collect existing signs and parent all of the prefab instances to this transform
		Dictionary<string, GameObject> existingSigns = new Dictionary<string, GameObject>();
		foreach (Transform t in _signsLayer.transform) {
			//empty, not an existing sign
			if (t.childCount == 0) {
				continue;
			}
			GameObject sign = t.GetChild(0).gameObject;
			if (sampleSign == null) {
				sampleSign = sign;
			}

			sign.transform.parent = this.gameObject.transform;
			sign.SetActive(false);

			existingSigns[sign.name] = sign;
		}

		//line out the venues and signs
		int eventCount = GetEventCount();
		Transform previousVenueSlot = null;
		Transform previousSignSlot = null;

		for (int i = 0; i < eventCount; i++) {
			string eventID = GetEventIDByIndex(i);
			GameObject venue;
			if (!existingVenues.TryGetValue(eventID, out venue)) {
				// Cloning needs at least one existing venue in the layer.
				Debug.Log ("[EventSelect] Venue for EventID '" + eventID + "' not found, creating new from '" + sampleVenue.name + "'");
				venue = (GameObject)Instantiate(sampleVenue);
				venue.name = eventID;
			}

			GameObject sign;
			if (!existingSigns.TryGetValue(eventID, out sign)) {
				sign = (GameObject)Instantiate(sampleSign);
				sign.name = eventID;
			}

			Transform venueSlot = _venuesLayer.transform.Find("slot" + (i + 1));
			if (!venueSlot) {
				GameObject go = new GameObject("slot" + (i + 1));
				venueSlot = go.transform;
				venueSlot.parent = _venuesLayer.transform;
				// New slots continue from the previous slot, so at least slot1 must already exist;
				// each new venue slot is pushed 0.1 back in z.
				venueSlot.localPosition = new Vector3(previousVenueSlot.localPosition.x + VENUE_DISTANCE,
					previousVenueSlot.localPosition.y, previousVenueSlot.localPosition.z + 0.1f);
			}
			venue.transform.parent = venueSlot;
			venue.transform.localPosition = Vector3.zero;
			venue.SetActive(true);
			previousVenueSlot = venueSlot;

			Transform signSlot = _signsLayer.transform.Find("slot" + (i + 1));
			if (!signSlot) {
				GameObject go = new GameObject("slot" + (i + 1));
				signSlot = go.transform;
				signSlot.parent = _signsLayer.transform;
				// Sign slots are spaced by SIGN_DISTANCE, with no z step.
				signSlot.localPosition = new Vector3(previousSignSlot.localPosition.x + SIGN_DISTANCE,
					previousSignSlot.localPosition.y, previousSignSlot.localPosition.z);
			}
			sign.transform.parent = signSlot;
			sign.transform.localPosition = Vector3.zero;
			sign.SetActive(true);
			previousSignSlot = signSlot;
		}
	}

	private void SetSignDescriptions() {
		int eventCount = GetEventCount();
		for (int i = 0; i < eventCount; i++) {
			string eventID = GetEventIDByIndex(i);
			// Slot children are looked up by position, so the slot order under each layer must
			// match the event order.
			Transform signSlot = _signsLayer.transform.GetChild(i).Find(eventID);
			if (signSlot == null) {
				continue;
			}
			Transform sign = signSlot.Find("Sign");
			Transform signNormal = sign.Find("sign_normal");
			Transform signLocked = sign.Find("sign_locked");
			Transform signUnlocked = sign.Find("sign_unlocked");

			//event textmesh
			TextMesh eventTextMesh = signNormal.Find("description").gameObject.GetComponent<TextMesh>();
			eventTextMesh.text = GetEventDescriptionByIndex(i);

			//progress textmesh
			TextMesh progressTextMesh = signNormal.Find("progress").gameObject.GetComponent<TextMesh>();
			// Profile scores are stored scaled by 100, so a stored 12345 shows as "123.45".
			float score = PlayerProfile.GetEventScore(eventID) / 100f;
			progressTextMesh.text = score.ToString("0.##") + " / " + GetEventTotalPointsByIndex(i);

			//determine states
			bool locked = true;
			float playerScore = PlayerProfile.score / 100f;

			//normal state: unlocked, all others
			if (PlayerProfile.IsEventUnlocked(eventID) || i == 0 || !LOCK_EVENTS) {
				locked = false;
				signNormal.gameObject.SetActive(true);
				signLocked.gameObject.SetActive(false);
				signUnlocked.gameObject.SetActive(false);
			}
			//special unlocked state: this is the first event that can unlocked
			else if (IsEventUnlockable(i)) {
				signNormal.gameObject.SetActive(false);
				signLocked.gameObject.SetActive(false);
				signUnlocked.gameObject.SetActive(true);

				//cache the index of this event to show button as unlockable
				if (_unlockEventIndex < 0) {
					_unlockEventIndex = i;
				}
			}
			//locked state: locked, probably because not enough scores
			else {
				signNormal.gameObject.SetActive(false);
				signLocked.gameObject.SetActive(true);
				signUnlocked.gameObject.SetActive(false);

				//locked text
				TextMesh lockedTextMesh = signLocked.Find("rank_requirement").gameObject.GetComponent<TextMesh>();

				//if all matches are complete for the previous event, show how many scores are needed to unlock it
				if (AllMatchesCompleteForEvent(i - 1)) {
					// The shortfall is rounded up. With an unlock score of 500 and a player score
					// of 412.5, this shows 88.
					int scoreNeeded = Mathf.CeilToInt(GetEventUnlockScoreByIndex(i) - playerScore);
					lockedTextMesh.text = "EARN <color=#d34752>" + scoreNeeded.ToString("n0") + "</color> MORE POINTS\nTO UNLOCK";
				}
				//otherwise, show no requirement text
				else {
					lockedTextMesh.text = string.Empty;
				}
			}

			Transform venueSlot = _venuesLayer.transform.GetChild(i).Find(eventID);
			// The tint is applied to the whole venue subtree; the decoration scripts read this
			// colour to pause.
			SetSpriteColorRecursive(venueSlot, locked ? LOCKED_COLOR : Color.white);
		}
	}
	private static void SetSpriteColorRecursive(Transform parent, Color color) {
		SpriteRenderer sr = parent.gameObject.GetComponent<SpriteRenderer>();
		if (sr != null) {
			sr.color = color;
		}

		foreach (Transform t in parent) {
			SetSpriteColorRecursive(t, color);
		}
	}

	void Update() {
		//button anim
		if (_buttonAnimFuse > 0) {
			_buttonAnimFuse -= Time.deltaTime;
			if (_buttonAnimFuse <= 0) {
				_buttonAnimFuse = 0;
			}
			Interpolate.Function ease = Interpolate.Ease(Interpolate.EaseType.EaseOutQuint);
			// The ease runs from -80 to the target offset saved in Start; the change argument is
			// the distance, target minus start.
			float selectButtonYValue = ease(BUTTON_PIXEL_OFFSET_Y_START, _selectButtonYTarget - BUTTON_PIXEL_OFFSET_Y_START,
				BUTTON_ANIM_TIME - _buttonAnimFuse, BUTTON_ANIM_TIME);
			float unlockButtonYValue = ease(BUTTON_PIXEL_OFFSET_Y_START, _unlockButtonYTarget - BUTTON_PIXEL_OFFSET_Y_START,
				BUTTON_ANIM_TIME - _buttonAnimFuse, BUTTON_ANIM_TIME);
			_selectButtonAlignToScreen.pixelOffset.y = selectButtonYValue;
			_unlockButtonAlignToScreen.pixelOffset.y = unlockButtonYValue;
		}

		if (_panFuse > 0) {
			_panFuse -= Time.deltaTime;
			if (_panFuse <= 0) {
				_panFuse = 0;

				//get the event and determine which child of "Sign" is set to active
				//animate the select or unlock button
				string eventID = GetEventIDByIndex(_currentEventIndex);
				Transform sign = _signsLayer.transform.GetChild(_currentEventIndex).Find(eventID).Find("Sign");

				Transform signNormal = sign.Find("sign_normal");
				Transform signLocked = sign.Find("sign_locked");
				Transform signUnlocked = sign.Find("sign_unlocked");

				// Which sign child is active decides the button, so sign states set by
				// SetSignDescriptions or by unlocking drive this choice.
				if (signNormal.gameObject.activeSelf) {
					//enable select button, animate it in
					_selectButton.BtnEnabled = true;
					_selectButton.gameObject.SetActive(true);
					_unlockButton.gameObject.SetActive(false);

					//start with button below screen, then animate it
					_selectButtonAlignToScreen.pixelOffset.y = BUTTON_PIXEL_OFFSET_Y_START;
					_selectButtonAlignToScreen.RefreshLayout();
					_buttonAnimFuse = BUTTON_ANIM_TIME;
				}
                else if (signLocked.gameObject.activeSelf) {
					//all sign states are locked, make sure all buttons are disabled
					_selectButton.gameObject.SetActive(false);
					_unlockButton.gameObject.SetActive(false);
				}
				else if (signUnlocked.gameObject.activeSelf) {
					//enable unlock button, animate it in
					_selectButton.gameObject.SetActive(false);
					_unlockButton.BtnEnabled = true;
					_unlockButton.gameObject.SetActive(true);

					//start with button below screen, then animate it
					_unlockButtonAlignToScreen.pixelOffset.y = BUTTON_PIXEL_OFFSET_Y_START;
					_unlockButtonAlignToScreen.RefreshLayout();
					_buttonAnimFuse = BUTTON_ANIM_TIME;
				}

				// The unlockable index only steers the starting event, so it is cleared after the
				// first pan finishes.
				if (_unlockEventIndex >= 0) {
					_unlockEventIndex = -1;
				}
			}
			Interpolate.Function ease = Interpolate.Ease(Interpolate.EaseType.EaseInOutQuint);
			// Elapsed time is PAN_TIME minus the fuse, running from 0 to 0.65 s; at fuse 0 every
			// layer sits exactly on its target.
			float venuesXValue = ease(_venuesStartX, _venuesTargetX - _venuesStartX, PAN_TIME - _panFuse, PAN_TIME);
			float signsXValue = ease(_signsStartX, _signsTargetX - _signsStartX, PAN_TIME - _panFuse, PAN_TIME);
			float backgroundHillsXValue = ease(_backgroundHillsStartX, _backgroundHillsTargetX - _backgroundHillsStartX, PAN_TIME - _panFuse, PAN_TIME);
			float cloudsXValue = ease(_cloudsStartX, _cloudsTargetX - _cloudsStartX, PAN_TIME - _panFuse, PAN_TIME);
			_venuesLayer.transform.position = new Vector3(venuesXValue, _venuesLayer.transform.position.y, _venuesLayer.transform.position.z);
			_signsLayer.transform.position = new Vector3(signsXValue, _signsLayer.transform.position.y, _signsLayer.transform.position.z);
			_backgroundHillsLayer.transform.position = new Vector3(backgroundHillsXValue, _backgroundHillsLayer.transform.position.y, _backgroundHillsLayer.transform.position.z);
			_cloudsLayer.transform.position = new Vector3(cloudsXValue, _cloudsLayer.transform.position.y, _cloudsLayer.transform.position.z);
		}
	}

	private void OnNextButtonClick() {
		//cannot go next or prev if panning
		if (_panFuse > 0) {
			return;
		}

		//don't go next beyond the last event
		if (_currentEventIndex >= GetEventCount() - 1) {
			return;
		}
		if (PanTo(_currentEventIndex + 1)) {
			_currentEventIndex += 1;

			//turn off select / unlock button when panning
			_selectButton.gameObject.SetActive(false);
			_unlockButton.gameObject.SetActive(false);
		}
		//update next and prev buttons
		RefreshButtons();
	}
	private void OnPrevButtonClick() {
		//cannot go next or prev if panning
		if (_panFuse > 0) {
			return;
		}

		//don't go prev beyond the first event
		if (_currentEventIndex <= 0) {
			return;
		}
		if (PanTo(_currentEventIndex - 1)) {
			_currentEventIndex -= 1;

			//turn off select / unlock button when panning
			_selectButton.gameObject.SetActive(false);
			_unlockButton.gameObject.SetActive(false);
		}
		//update next and prev buttons
		RefreshButtons();
	}

	private void RefreshButtons() {
		//hide prev if on first event
		if (_currentEventIndex <= 0) {
			_prevButton.gameObject.SetActive(false);
		}
		else {
			_prevButton.gameObject.SetActive(true);
		}
		//hide next if on last event
		if (_currentEventIndex >= GetEventCount() - 1) {
			_nextButton.gameObject.SetActive(false);
		}
		else {
			_nextButton.gameObject.SetActive(true);
		}
	}

	private bool PanTo(int targetEventIndex) {
		Transform targetVenueSlot = _venuesLayer.transform.GetChild(targetEventIndex);
		Transform targetSignSlot = _signsLayer.transform.GetChild(targetEventIndex);
		if (targetVenueSlot == null || targetSignSlot == null) {
			return false;
		}

		Transform currentVenueSlot = _venuesLayer.transform.GetChild(_currentEventIndex);
		Transform currentSignSlot = _signsLayer.transform.GetChild(_currentEventIndex);

		//settings vars for smooth lerp
		_venuesStartX = _venuesLayer.transform.position.x;
		// The layer moves opposite to the slot gap. For example, slots at x 0 and 1130 with the
		// layer at 0 give a target of -1130, which brings the target slot to where the current one
		// was.
		_venuesTargetX = _venuesStartX - (targetVenueSlot.position.x - currentVenueSlot.position.x);

		_signsStartX = _signsLayer.transform.position.x;
		// Signs use their own slot spacing (SIGN_DISTANCE), so they pan farther than the venues in
		// the same time.
		_signsTargetX = _signsStartX - (targetSignSlot.position.x - currentSignSlot.position.x);

		_backgroundHillsStartX = _backgroundHillsLayer.transform.position.x;
		// Parallax: the hills travel 0.2 and the clouds 0.4 of the venue distance, so a 1130 pan
		// moves the hills 226 and the clouds 452.
		_backgroundHillsTargetX = _backgroundHillsStartX - (targetVenueSlot.position.x - currentVenueSlot.position.x) * BACKGROUND_HILLS_SPEED;

		_cloudsStartX = _cloudsLayer.transform.position.x;
		_cloudsTargetX = _cloudsStartX - (targetVenueSlot.position.x - currentVenueSlot.position.x) * CLOUDS_SPEED;

		// A nonzero fuse also blocks the next, prev, select and unlock handlers until the pan
		// ends.
		_panFuse = PAN_TIME;

		//play sound effect for events screen
		if (SFX_SceneWipe != null) {
			MusicManager.PlayOneShot (SFX_SceneWipe);
		}

		return true;
	}

	private void OnSelectButtonClick() {
		//cannot use buttons if panning
		if (_panFuse > 0) {
			return;
		}

		//save last match states
		string eventID = GetEventIDByIndex(_currentEventIndex);
		if (PlayerProfile.lastEventSelected != eventID) {
			PlayerProfile.lastEventSelected = eventID;
			// The remembered bull belongs to the previous event, so it is cleared when the event
			// changes.
			PlayerProfile.lastBullSelected = string.Empty;
		}

		//create and pass params to bull select screen
		SelectedEventData selectedEvent = new SelectedEventData(_currentEventIndex, _eventData);
		SceneManager.Screen("Bull Select", selectedEvent);
	}
	private void OnUnlockButtonClick() {
		//cannot use buttons if panning
		if (_panFuse > 0) {
			return;
		}

		//unlock the event
		string eventID = GetEventIDByIndex(_currentEventIndex);
		// The unlock is saved right away so it is kept even if the scene is left before the event
		// is played.
		PlayerProfile.UnlockEvent(eventID);

		//save last match states
		PlayerProfile.lastEventSelected = eventID;
		PlayerProfile.lastBullSelected = string.Empty;

		//save scores
		PlayerProfile.Save();

		//change sign state from "unlocked" to "normal"
		Transform sign = _signsLayer.transform.GetChild(_currentEventIndex).Find(eventID).Find("Sign");
		Transform signNormal = sign.Find("sign_normal");
		Transform signUnlocked = sign.Find("sign_unlocked");
		// The sign and tint are updated in place rather than rebuilt, so other signs keep their
		// state.
		signNormal.gameObject.SetActive(true);
		signUnlocked.gameObject.SetActive(false);

		//show the select button
		_selectButton.gameObject.SetActive(true);
		_unlockButton.gameObject.SetActive(false);

		//unlock the venue
		Transform venue = _venuesLayer.transform.GetChild(_currentEventIndex).Find(eventID);
		SetSpriteColorRecursive(venue, Color.white);
	}

	private void OnProShopButtonClick() {
		SceneManager.Screen("Pro Shop", "Event Select");
	}
	private void OnRankingsButtonClick() {
		if (Social.localUser.authenticated) {
			Social.ShowLeaderboardUI();
		}
		else {
			// When the player is not signed in, sign-in is attempted instead of showing the
			// leaderboard.
			GamerManager.AuthenticatePlayer(true);
		}
	}
	private void OnBackButtonClick() {
		SceneManager.Screen("Main Menu");
	}

	//uses _eventData
	private int GetEventCount() {
		return _eventData["events"].Count;
	}
	private string GetEventIDByIndex(int index) {
		// Indices must be in range of the "events" array; callers guard the ends.
		return (string)_eventData["events"].AsArray[index]["id"];
	}
	private int GetEventIndexByID(string eventID) {
		JSONArray events = _eventData["events"].AsArray;
		for (int i = 0; i < events.Count; i++) {
			if (events[i]["id"].Value == eventID) {
				return i;
			}
		}
		return -1;
	}
	private string GetEventDescriptionByIndex(int index) {
		return (string)_eventData["events"].AsArray[index]["description"];
	}
	private int GetEventTotalPointsByIndex(int index) {
		JSONNode eventNode = _eventData["events"].AsArray[index];
		// Each match is worth at most 300 points, so an event with 4 matches shows a total of
		// 1200.
		return eventNode["matches"].Count * 300;
	}
	private int GetEventUnlockScoreByIndex(int index) {
		return _eventData["events"].AsArray[index]["unlockScore"].AsInt;
	}

	//check if all matches have been beaten on this event
	private bool AllMatchesCompleteForEvent(int index) {
		string eventID = GetEventIDByIndex(index);
		JSONNode matches = _eventData["events"].AsArray[index]["matches"];
		//check each match in this event, if any has not been scored, return false
		foreach (JSONNode matchData in matches.AsArray) {
			if (PlayerProfile.GetMatchScore(eventID, matchData["bull"].Value) <= 0) {
				return false;
			}
		}
		return true;
	}

	private bool IsEventUnlockable(int index) {
		string eventID = GetEventIDByIndex(index);
		//if already unlocked, no
		if (PlayerProfile.IsEventUnlocked(eventID)) {
			return false;
		}

		//if we haven't beaten all the matches, no
		if (!AllMatchesCompleteForEvent(index - 1)) {
			return false;
		}

		//if we don't have enough points to unlock, no
		return (PlayerProfile.score / 100f) >= GetEventUnlockScoreByIndex(index);
	}
}//end EventSelect class

public sealed class SelectedEventData {
	private int _eventIndex;

	private JSONNode _eventDataNode; //current event node
	private JSONNode _bullDataNode; //all bulls

	public SelectedEventData(int eventIndex, JSONNode data) {
		_eventIndex = eventIndex;
		// The event node and the bulls table are kept, and lookups read from them on each call.
		_eventDataNode = data["events"].AsArray[eventIndex];
		_bullDataNode = data["bulls"];
	}

	public int eventIndex {
		get {
			return _eventIndex;
		}
	}

	public string eventID {
		get {
			return (string)_eventDataNode["id"];
		}
	}
	
	//get a list of bullID strings for this event
	public List<string> GetMatchBulls() {
		List<string> matchBulls = new List<string>();

		JSONNode matches = _eventDataNode["matches"];
		foreach (JSONNode matchData in matches.AsArray) {
			matchBulls.Add((string)matchData["bull"]);
		}

		return matchBulls;
	}

	//get a bull's name
	public string GetBullName(string bullId) {
		return (string)_bullDataNode[bullId]["name"];
	}

	//get a bull's description
	public string GetBullDescription(string bullId) {
		//event specific bull description?
		JSONNode matches = _eventDataNode["matches"];
		foreach (JSONNode matchData in matches.AsArray) {
			if (matchData["bull"].Value == bullId) {
				JSONNode bullDesc = matchData["description"];
				// Only a match with its own description overrides the bull's general one; the
				// first match for the bull decides.
				if (bullDesc != null) {
					return bullDesc.Value;
				}
				else break; //normal bull description
			}
		}

		//normal bull description
		return (string)_bullDataNode[bullId]["description"];
	}

	//get a bull's difficulty
	public int GetDifficultyByBull(string bullId) {
		JSONNode matches = _eventDataNode["matches"];
		foreach (JSONNode matchData in matches.AsArray) {
			if (matchData["bull"].Value == bullId) {
				int difficulty = 1;
				// int.TryParse sets the value to 0 when parsing fails, so a missing or bad
				// difficulty gives 0; 1 is returned only when the bull is not in this event.
				int.TryParse((string)matchData["difficulty"], out difficulty);
				return difficulty;
			}
		}
		return 1;
	}

	//get a bull's prize value
	public int GetPrizeByBull(string bullId) {
		JSONNode matches = _eventDataNode["matches"];
		foreach (JSONNode matchData in matches.AsArray) {
			if (matchData["bull"].Value == bullId) {
				int prize = -1;
				// A missing or unparsable prize gives 0; -1 means the bull is not in this event.
				int.TryParse((string)matchData["prize"], out prize);
				return prize;
			}
		}
		return -1;
	}

	//get a bull's index within the event
	public int GetBullIndexByID(string bullId) {
		JSONArray matches = _eventDataNode["matches"].AsArray;
		for (int i = 0; i < matches.Count; i++) {
			if (matches[i]["bull"].Value == bullId) {
				return i;
			}
		}
		return -1;
	}
}//end SelectedEventData class

public class EventSelectBrazilFlag : SpriteFlipbook {
	private SpriteRenderer _spriteRenderer;

    protected override void Start () {
        base.Start();

		//hide all but the first frame
		for (int i = 0; i < frames.Length; i++) {
			// Only frame 0 stays visible until Update finds the flag untinted.
			frames[i].enabled = (i == 0);
		}
    }

    protected override void Update () {
    	if (frames.Length > 0) {
			// Same rule as the other venue decorations: a locked venue is tinted away from white,
			// and the flipbook then holds its first frame.
			if ((frames[0].color.r == 1) && (frames[0].color.g == 1) && (frames[0].color.b == 1)) {
				//base behavior
	       		base.Update();
			}
        }
    }
}//end EventSelectBrazilFlag class

public class EventSelectFlintWorldSpotlight : MonoBehaviour {
	private const float ANGULAR_VELOCITY = 25f; //degrees per second
	private const float MAX_ANGLE = 19f;
	private const float MIN_ANGLE = 8f;

	private float _angle; //degrees, cache this so we get a more accurate sin value

	private SpriteRenderer _spriteRenderer;

    void Start () {
    	if (transform.childCount > 0) {
			_spriteRenderer = transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>();
    	}

    	//_angle starts where the resulting rotation is zero
    	_angle = Mathf.Asin(-MIN_ANGLE / (MAX_ANGLE - MIN_ANGLE));
    	_angle *= Mathf.Rad2Deg; //convert from radian to degree
    }

    void Update () {
    	if (_spriteRenderer != null) {
			// Venues of locked events are tinted LOCKED_COLOR by EventSelect, so the swing only
			// runs while the sprite is pure white, meaning the venue is unlocked.
			if ((_spriteRenderer.color.r == 1) && (_spriteRenderer.color.g == 1) && (_spriteRenderer.color.b == 1)) {
				_angle = _angle + ANGULAR_VELOCITY * Time.deltaTime;
				// Wrapping at 360 keeps _angle small, so float precision does not wear down over a
				// long session.
				if (_angle >= 360f) {
					_angle = _angle - 360f;
				}
				float reflectionAngle = MIN_ANGLE + Mathf.Sin(_angle * Mathf.Deg2Rad) * (MAX_ANGLE - MIN_ANGLE);
				// A negative localScale.x mirrors the swing, so flipped spotlights sweep the other
				// way; a scale of 2 would also double the angle.
				reflectionAngle *= transform.localScale.x; //if sprite is flipped x, then the angle is negative
				transform.localRotation = Quaternion.AngleAxis(reflectionAngle, Vector3.forward);
			}
        }
    }
}//end EventSelectFlintWorldSpotlight class

public class EventSelectIronCowboyLights : MonoBehaviour {
	private const float MAX_TIME = 0.4f;
	private const float MIN_TIME = 0.01f;

	private float _fuse;

	private SpriteRenderer _spriteRenderer0;
	private SpriteRenderer _spriteRenderer1;

    void Start () {
    	// Both children are required; with fewer, the renderers stay null and Update does nothing.
    	if (transform.childCount > 1) {
			_spriteRenderer0 = transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>();
			_spriteRenderer1 = transform.GetChild(1).gameObject.GetComponent<SpriteRenderer>();

			//init state
			_spriteRenderer0.enabled = false;
			_spriteRenderer1.enabled = false;
    	}

    	// The first toggle comes almost at once instead of after a full random wait.
    	_fuse = MIN_TIME;
    }

    void Update () {
    	if (_spriteRenderer0 != null) {
			// Flickering is frozen while the venue carries the locked tint.
			if ((_spriteRenderer0.color.r == 1) && (_spriteRenderer0.color.g == 1) && (_spriteRenderer0.color.b == 1)) {
				_fuse -= Time.deltaTime;
				if (_fuse <= 0) {
					// Each toggle waits a random time between 0.01 and 0.4 seconds.
					_fuse = Random.Range(MIN_TIME, MAX_TIME);
					// From any state at most one light is turned on, so both lights are never lit
					// at once. From a lit state the next state is either the other light or
					// darkness, with even odds.
					if (_spriteRenderer0.enabled) {
						_spriteRenderer0.enabled = false;
						_spriteRenderer1.enabled = (Random.value < 0.5f);
					}
					else if (_spriteRenderer1.enabled) {
						_spriteRenderer0.enabled = (Random.value < 0.5f);
						_spriteRenderer1.enabled = false;
					}
					else if (Random.value < 0.5f) {
						_spriteRenderer0.enabled = true;
					}
					else {
						_spriteRenderer1.enabled = true;
					}
				}
			}
        }
    }
}//end EventSelectIronCowboyLights class

}//end namespace
