/*
 * Builds and runs the bull selection screen for one event. OnData resolves the event, either from
 * its input data or from the profile's last event, and lays out a ground tile, idle bull, name
 * card and description card for each match bull. Start snaps the view to the saved or last
 * unlocked bull and wires up the buttons, swipes and back key. Next, previous and swipes call
 * PanTo, which sets start and target x values for four parallax layers; Update eases those layers
 * while _panFuse counts down. Bulls after the first unscored one are locked. Riding spends one
 * energy and sends a MatchData to the Bull Ride scene.
 */
using App;
using GALBEVIA;
using GALBEVIA.BullRide;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GALBEVIA.FrontEnd
{
    public class BullSelect : SceneScript
    {
        /// <summary>
        /// When true, every bull after the first unscored bull is shown and treated as locked. When
        /// false, the lock flag below never turns on and all bulls can be ridden.
        /// </summary>
        public static bool LOCK_BULLS = true;
        const float PAN_TIME = 0.65f;
        /// <summary>
        /// Parallax multipliers. OnData spaces the cards by the same factor that PanTo moves them
        /// by, so the selected bull's name and description cards arrive where the previous bull's
        /// cards were.
        /// </summary>
        const float NAMES_LAYER_SPEED = 1.5f;
        const float DESCRIPTIONS_LAYER_SPEED = 2.0f; // this ratio is the same as the foreground tile to the names layer.
        /// <summary>
        /// The background moves 0.6 of the tile distance per pan, slower than the bulls. It is one
        /// stretched tile with no per-bull spacing.
        /// </summary>
        const float BACKGROUND_TILE_SPEED = 0.6f;
        /// <summary>
        /// Event id of an unlock prompt to show once, on the next Start. It is set outside this
        /// class and cleared here after use.
        /// </summary>
        public static string showEventUnlockPrompt;
		
        public Button  nextButton;
        public Button  prevButton;
        public Button  rideButton;
        public Button  backButton;
        public Button  proShopButton;
        public GameObject eventUnlockPrompt;
		
        SelectedEventData   _eventData;
        List<GameObject>    _grounds;
        int     _currentBullIndex = 0;
        /// <summary>
        /// Seconds left in the current pan. A value above zero means a pan is running, and next,
        /// previous and ride input are ignored while it is.
        /// </summary>
        float   _panFuse = 0;
        Transform _bullsLayer;
        Transform _namesLayer;
        Transform _descriptionsLayer;
        Transform _backgroundTile;
        /// <summary>
        /// Start and target world x values recorded by PanTo and interpolated by Update.
        /// </summary>
        float _bullsLayerStartX,            _bullsLayerTargetX;
        float _namesLayerStartX,            _namesLayerTargetX;
        float _descriptionsLayerStartX,     _descriptionsLayerTargetX;
        float _backgroundTileStartX,        _backgroundTileTargetX;
		
        TKSwipeRecognizer _swipeRecognizer; // iOS/Android only
		
        /// <summary>
        /// Receives the scene's input data, expected to be a SelectedEventData. Null means the
        /// screen opened without one, so the event is recovered from the profile. Start reads
        /// _eventData set here, so this has to run first.
        /// </summary>
        public override void OnData(object data)
        {
            if(data == null)
            {
                if(!PlayerProfile.isLoaded && !PlayerProfile.Load()) // Load profile if it's not already had.   If there is no saved profile, create a new one.
                {
                    PlayerProfile.CreateNew();
                }
				
                #region Get Last Event
				
                TextAsset eventDataTextAsset = (TextAsset)Resources.Load("eventData");
                JSONNode eventData = JSON.Parse(eventDataTextAsset.text);
				
                // Finds the index of the event whose id matches the last selected event.
                // SelectedEventData takes the index, not the id.
                if(PlayerProfile.lastEventSelected != null && PlayerProfile.lastEventSelected != "")
                {
                    JSONArray arr = eventData["events"].AsArray;
                    for(int i=0; i<arr.Count; i++)
                    {
                        if(arr[i]["id"].Value == PlayerProfile.lastEventSelected)
                        {
                            data = new SelectedEventData(i, eventData);
                            break;
                        }
                    }
                }

                // There was no saved event, or the saved id is not in the event data, so the first
                // event is used.
                if(data == null)
                {
                    data = new SelectedEventData(0, eventData);
                }

                #endregion
            }
			
            _eventData = (SelectedEventData)data;
            _namesLayer = transform.Find("Names Layer");
            _descriptionsLayer = transform.Find("Descriptions Layer");
			
            // The first child of each text layer is a template card. It is cloned once per bull
            // and destroyed after the loop, so each layer ends up holding only the clones.
            GameObject namesLayerTemplate = _namesLayer.transform.GetChild(0).gameObject;
            GameObject descriptionsLayerTemplate = _descriptionsLayer.transform.GetChild(0).gameObject;

			
            // Load required prefabs
            GameObject groundTilePrefab = (GameObject)Resources.Load("Bull Select Env/Arena Ground", typeof(GameObject));
            GameObject backgroundTileInstance = (GameObject)Instantiate(Resources.Load("Bull Select Env/Arena BG Tile", typeof(GameObject)));
            // Tile width w drives all spacing: ground tiles sit at 0, w, 2w…, name cards at
            // multiples of 1.5w and description cards at multiples of 2w.
            float groundTileWidth = groundTilePrefab.transform.Find("Ground Tile").gameObject.GetComponent<SpriteRenderer>().bounds.size.x;
            _backgroundTile = backgroundTileInstance.transform;
            _backgroundTile.parent = transform.Find("Background Tile");

            // Get important data
            List<string> availableBulls = _eventData.GetMatchBulls();
			
            // Create All Bulls and Bull Ground Layers
            _bullsLayer = transform.Find("Bulls Layer");

            Vector3 instancePos = new Vector3();
            Vector3 namesLayerPos = new Vector3();
            Vector3 descriptionsLayerPos = new Vector3();
            // Lock flag for the loop. It becomes LOCK_BULLS after the first bull with no recorded
            // score, so that bull stays open and only the bulls after it are locked. For example,
            // scores [12000, none, none] leave bulls 0 and 1 open and lock bull 2.
            bool bullEncountered = false;

            foreach(string bullID in availableBulls)
            {
                // Create ground object
                GameObject groundTileInstance = (GameObject)Instantiate(groundTilePrefab, instancePos, Quaternion.identity);
                // Ground tiles are named by bull id. PanTo, Update and OnRideButtonClick find them
                // with _bullsLayer.Find(bullID).
                groundTileInstance.name = bullID;
                groundTileInstance.transform.parent = _bullsLayer;
                instancePos += new Vector3(groundTileWidth, 0, 0);
				
                // Instance bull
                GameObject bullInstance = Resources.Load<GameObject>("Idle Bulls/" + bullID);
                // A bull without its own idle prefab uses the bullzeye prefab instead.
                if(bullInstance == null)
                {
                    bullInstance = Resources.Load<GameObject>("Idle Bulls/bullzeye");
                }
                if(bullInstance != null)
                {
                    bullInstance = (GameObject)Instantiate(bullInstance);
                    bullInstance.name = bullID;
                    // The prefab's own local position is kept as an offset. The bull is zeroed
                    // inside Bull Holder and the holder is moved by that offset instead, so the
                    // bull stays reachable at the path Bull Holder/bullID.
                    Vector3 holderPosition = bullInstance.transform.localPosition;
                    bullInstance.transform.parent = groundTileInstance.transform.Find("Bull Holder");
                    bullInstance.transform.localPosition = Vector3.zero;
                    bullInstance.transform.parent.localPosition += holderPosition;
                }

                // Instance names layer
                GameObject nameInstance = (GameObject)Instantiate(namesLayerTemplate, namesLayerPos, Quaternion.identity);
                nameInstance.name = bullID;
                string bullName = _eventData.GetBullName(bullID);
                nameInstance.transform.Find("name").gameObject.GetComponent<TextMesh>().text = bullName;
                nameInstance.transform.Find("name_shadow").gameObject.GetComponent<TextMesh>().text = bullName;
                
                nameInstance.transform.parent = _namesLayer;
                namesLayerPos += new Vector3(groundTileWidth * NAMES_LAYER_SPEED, 0, 0);

                // Instance descriptions layer
                GameObject descriptionInstance = (GameObject)Instantiate(descriptionsLayerTemplate, descriptionsLayerPos, Quaternion.identity);
                descriptionInstance.name = bullID;
                Transform prizeLabel = descriptionInstance.transform.Find("grand_prize");

                // Locked bull: its spotlight, name, description, prize and score are turned off.
                // The locked child is the only text element left as the template had it.
                if(bullEncountered)
                {
                    // Turn off spotlight under ground tile
                    groundTileInstance.transform.Find("Lighting").gameObject.SetActive(false);
                    // Turn off name and shadow
                    nameInstance.SetActive(false);
                    // Hide description, prize and bull score
                    descriptionInstance.transform.Find("description").gameObject.SetActive(false);
                    prizeLabel.gameObject.SetActive(false);
                    descriptionInstance.transform.Find("score").gameObject.SetActive(false);
                }
                else
                {
                    // Open bull: the locked label is hidden, and the description, prize and best
                    // score are filled in.
                    descriptionInstance.transform.Find("locked").gameObject.SetActive(false);
                    
                    descriptionInstance.transform.Find("description").gameObject.GetComponent<TextMesh>().text = _eventData.GetBullDescription(bullID);
                    
                    // The prize is formatted with group separators. A prize of zero formats to
                    // "0", and that hides the prize label.
                    string bullPrize = _eventData.GetPrizeByBull(bullID).ToString("n0");
                    if(bullPrize == "0")
                    {
                        prizeLabel.gameObject.SetActive(false);
                    }
                    else
                    {
                        prizeLabel.Find("Prize Text").gameObject.GetComponent<TextMesh>().text = bullPrize;
                        prizeLabel.Find("Prize Text Shadow").gameObject.GetComponent<TextMesh>().text = bullPrize;
                    }
                    
                    // Scores are stored as integers in hundredths, and are negative when the bull
                    // has never been scored. For example, 25050 shows as 250.50 with two decimals,
                    // while 25000 shows as 250 because whole values use no decimals.
                    int bullScore = PlayerProfile.GetMatchScore(_eventData.eventID, bullID);
                    if(bullScore >= 0)
                    {
                        float bullScoreFloat = (float)bullScore / 100.0f;
                        string bullScoreStr = bullScore % 100 == 0 ? bullScoreFloat.ToString("n0") : bullScoreFloat.ToString("n2");
                        descriptionInstance.transform.Find("score").gameObject.GetComponent<TextMesh>().text = "BEST: <color=#fdebc4>" + bullScoreStr + " / 300</color>";
                    }
                    else
                    {
                        descriptionInstance.transform.Find("score").gameObject.SetActive(false);
                        // The first unscored bull is still shown open, but it turns locking on for
                        // every bull after it.
                        bullEncountered = LOCK_BULLS;
                    }
                }
                descriptionInstance.transform.parent = _descriptionsLayer;
                descriptionsLayerPos += new Vector3(groundTileWidth * DESCRIPTIONS_LAYER_SPEED, 0, 0);
            }
            Destroy(namesLayerTemplate);
            Destroy(descriptionsLayerTemplate);

            // Stretches the background tile across all the ground tiles. Its width becomes count ×
            // w and it shifts right by (count − 1) × w / 2, the midpoint of the first and last
            // tile centres. For example, 4 bulls with w = 5 give width 20 and a shift of 7.5. The
            // texture scale is multiplied by the same ratio as the width.
            float originalWidth = _backgroundTile.localScale.x;
            _backgroundTile.localScale = new Vector3(instancePos.x, _backgroundTile.localScale.y, _backgroundTile.localScale.z);
            _backgroundTile.localPosition = new Vector3(_backgroundTile.localPosition.x + (instancePos.x - groundTileWidth) * 0.5f, _backgroundTile.localPosition.y, _backgroundTile.localPosition.z);
            MeshRenderer meshRend = backgroundTileInstance.GetComponent<MeshRenderer>();
            meshRend.material.mainTextureScale = new Vector2(_backgroundTile.localScale.x / originalWidth, meshRend.material.mainTextureScale.y);
        }

        /// <summary>
        /// Picks the starting bull and snaps the layers to it without animating. It then hooks up
        /// input and the pro shop alert, and either shows the pending unlock prompt or hides it.
        /// </summary>
        void Start()
        {
            if(Framework.GetLoadingScreen())
            {
                Framework.GetLoadingScreen().HideLoadingScreen();
            }
			
            // Setup Scene From Current Save Data
            _currentBullIndex = 0;
            _panFuse = 0;
            // Starts from the last bull picked in the profile. If that bull is not in this event's
            // list, it walks back from the last bull to the first unlocked one. IsBullLocked(0) is
            // false, so the walk stops at index 0 at the latest.
            int initBullIndex = _eventData.GetBullIndexByID(PlayerProfile.lastBullSelected);
            if(initBullIndex == -1)
            {
                initBullIndex = _eventData.GetMatchBulls().Count - 1;
                for(; IsBullLocked(initBullIndex); initBullIndex--);
            }
            // PanTo measures from bull 0, where the layers sit after OnData. Setting the fuse to a
            // tiny value and calling Update directly evaluates the ease at or almost at its end,
            // so the view jumps to the bull instead of panning.
            if(PanTo(initBullIndex))
            {
                _currentBullIndex = initBullIndex;
                _panFuse = 0.0001f;
                Update();
            }
            nextButton.OnClickEvent += OnNextButtonClick;
            prevButton.OnClickEvent += OnPrevButtonClick;
            rideButton.OnClickEvent += OnRideButtonClick;
            backButton.OnClickEvent += OnBackButtonClick;
            proShopButton.OnClickEvent += OnProShopButtonClick;
            // The pro shop is disabled until its tutorial is done. After that, the alert badge
            // appears when some gear is affordable.
            if(!PlayerProfile.proShopTutorialComplete)
            {
                proShopButton.BtnEnabled = false;
            }
            else if(PlayerProfile.CanAffordAnyGear())
            {
                proShopButton.transform.Find("alert").gameObject.SetActive(true);
            }
            RefreshButtons();
			
            InitInput();
			
            // final setup
            DeviceBackButtonEventManager.Subscribe(this.gameObject, () => { OnBackButtonClick(); });
			
            // The pending prompt is consumed once, so returning to this screen later does not show
            // it again. Otherwise the prompt object is hidden.
            if(showEventUnlockPrompt != null)
            {
                ShowEventUnlockPrompt ();
                showEventUnlockPrompt = null;
            }
            else
            {
                eventUnlockPrompt.SetActive(false);
            }
			
            MusicManager.StartListening();
            MusicManager.StartPlaylist("intro", true);
        }

        /// <summary>
        /// Detaches the swipe recognizer from TouchKit and removes the button handlers, so TouchKit
        /// and the buttons stop calling into this screen once it is destroyed.
        /// </summary>
        void OnDestroy()
        {
            if(_swipeRecognizer != null)
            {
                TouchKit.removeGestureRecognizer(_swipeRecognizer);
                _swipeRecognizer.gestureRecognizedEvent -= OnSwipeRecognized;
            }
			
            nextButton.OnClickEvent -= OnNextButtonClick;
            prevButton.OnClickEvent -= OnPrevButtonClick;
            rideButton.OnClickEvent -= OnRideButtonClick;
            backButton.OnClickEvent -= OnBackButtonClick;
            proShopButton.OnClickEvent -= OnProShopButtonClick;
        }

        /// <summary>
        /// Reads the event whose id is showEventUnlockPrompt from the bundled event data and tells
        /// the prompt how many points are still needed. The profile score is divided by 100 and
        /// rounded up before subtracting: unlockScore 500 and score 45050 give 500 − 451 = 49. If
        /// no event matches, unlockScore stays 0 and the name stays empty.
        /// </summary>
        void ShowEventUnlockPrompt()
        {
            string eventId = showEventUnlockPrompt;
            int unlockScore = 0;
            string eventName = string.Empty;

            TextAsset eventDataTextAsset = (TextAsset)Resources.Load("eventData");
            JSONNode eventData = JSON.Parse(eventDataTextAsset.text);
            JSONArray arr = eventData["events"].AsArray;
            foreach(JSONNode node in arr)
            {
                if(node["id"].Value == eventId)
                {
                    unlockScore = node["unlockScore"].AsInt;

                    if(eventId == "world_finals") { eventName = "GALBEVIA World Finals"; }   // world finals has time and place data incorporated into the name, so we're going to override it here.
                    else { eventName = node["name"].Value; }

                    break;
                }
            }

            int remainingPoints = unlockScore - Mathf.CeilToInt((float)PlayerProfile.score / 100.0f);
            BullSelectEventUnlockPrompt comp = eventUnlockPrompt.GetComponent<BullSelectEventUnlockPrompt>();
            comp.SetContent(eventId, eventName, remainingPoints);
            eventUnlockPrompt.SetActive(true);
        }

        #region Input
		
        /// <summary>
        /// Creates the horizontal swipe recognizer once and registers it with TouchKit. Each call
        /// adds the handler again, and only Start calls this.
        /// </summary>
        void InitInput()
        {
            if(_swipeRecognizer == null)
            {
                _swipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Horizontal);
            }
			
            _swipeRecognizer.gestureRecognizedEvent += OnSwipeRecognized;
            TouchKit.addGestureRecognizer(_swipeRecognizer);
        }

        /// <summary>
        /// Swipes are ignored while the screen is inactive. A left swipe moves to the next bull and
        /// a right swipe to the previous one.
        /// </summary>
        void OnSwipeRecognized(TKSwipeRecognizer r)
        {
            if(gameObject.activeInHierarchy == false) return;
            if(r.completedSwipeDirection == TKSwipeDirection.Left) OnNextButtonClick();
            if(r.completedSwipeDirection == TKSwipeDirection.Right) OnPrevButtonClick();
        }
		
        #endregion
		
        /// <summary>
        /// While a pan runs, counts _panFuse down and places each layer on an ease-in-out-quint
        /// curve from its start toward its target. The elapsed time is PAN_TIME − _panFuse out of
        /// PAN_TIME, and clamping the fuse at zero lands the last frame exactly on the target.
        /// Every frame it also re-applies the locked look, stopping and blackening the idle bull of
        /// each locked bull.
        /// </summary>
        void Update()
        {
            if(_panFuse > 0)
            {
                _panFuse -= Time.deltaTime;
                if(_panFuse <= 0)
                {
                    _panFuse = 0;
                }
				
                Lib.UnityUtils.Interpolate.Function ease = Lib.UnityUtils.Interpolate.Ease(Lib.UnityUtils.Interpolate.EaseType.EaseInOutQuint);
                float _bullsLayerCurX           = ease(_bullsLayerStartX,           _bullsLayerTargetX - _bullsLayerStartX,             PAN_TIME - _panFuse, PAN_TIME);
                float _namesLayerCurX           = ease(_namesLayerStartX,           _namesLayerTargetX - _namesLayerStartX,             PAN_TIME - _panFuse, PAN_TIME);
                float _descriptionsLayerCurX    = ease(_descriptionsLayerStartX,    _descriptionsLayerTargetX - _descriptionsLayerStartX, PAN_TIME - _panFuse, PAN_TIME);
                float _backgroundTileCurX       = ease(_backgroundTileStartX,       _backgroundTileTargetX - _backgroundTileStartX,     PAN_TIME - _panFuse, PAN_TIME);

                _bullsLayer.position = new Vector3(_bullsLayerCurX, _bullsLayer.position.y, _bullsLayer.position.z);
                _namesLayer.position = new Vector3(_namesLayerCurX, _namesLayer.position.y, _namesLayer.position.z);
                _descriptionsLayer.position = new Vector3(_descriptionsLayerCurX, _descriptionsLayer.position.y, _descriptionsLayer.position.z);
                _backgroundTile.position = new Vector3(_backgroundTileCurX, _backgroundTile.position.y, _backgroundTile.position.z);
            }
			
            List<string> availableBulls = _eventData.GetMatchBulls();
            bool bullEncountered = false;
            foreach(string bullID in availableBulls)
            {
                if(bullEncountered)
                {
                    // Locked bulls are found at the path tileName/Bull Holder/bullID. The
                    // BullIdleAI sits either on that object or on its child of the same name.
                    Transform child = _bullsLayer.Find(bullID + "/Bull Holder/" + bullID);
                    BullIdleAI idle = child.gameObject.GetComponent<BullIdleAI>();
                    if(idle == null) idle = child.FindChild(bullID).GetComponent<BullIdleAI>();
                    idle.StopIdle();
                    idle.SetColor(new Color(0, 0, 0));
                }
                else if(PlayerProfile.GetMatchScore(_eventData.eventID, bullID) < 0)
                {
                    bullEncountered = LOCK_BULLS;
                }
            }
        }
		
        #region Logic
		
        /// <summary>
        /// Uses the same rule as OnData. It walks the list and returns the lock flag as it stood
        /// before the target bull is checked, so the first unscored bull itself reads as unlocked.
        /// With scores [12000, none, none], index 1 returns false and index 2 returns true. An
        /// out-of-range index returns false.
        /// </summary>
        bool IsBullLocked(int bullIndex)
        {
            List<string> availableBulls = _eventData.GetMatchBulls();
            bool bullEncountered = false;
            int index = 0;
            foreach(string bullID in availableBulls)
            {
                if(index == bullIndex) return bullEncountered;
                if(!bullEncountered && PlayerProfile.GetMatchScore(_eventData.eventID, bullID) < 0)
                {
                    bullEncountered = LOCK_BULLS;
                }
                ++index;
            }
            return false;
        }
		
        /// <summary>
        /// Ignored mid-pan or at the last bull. The index only advances when PanTo finds the target
        /// tile, and the buttons are refreshed either way.
        /// </summary>
        void OnNextButtonClick()
        {
            if(_panFuse > 0) return;
            if(_currentBullIndex >= _eventData.GetMatchBulls().Count - 1) return;
            if(PanTo(_currentBullIndex + 1))
            {
                _currentBullIndex ++;
            }
            RefreshButtons();
        }

        /// <summary>
        /// Mirror of the next button, stopping at index 0.
        /// </summary>
        void OnPrevButtonClick()
        {
            if(_panFuse > 0) return;
            if(_currentBullIndex <= 0) return;
            if(PanTo(_currentBullIndex - 1))
            {
                _currentBullIndex --;
            }
            RefreshButtons();
        }

        /// <summary>
        /// Hides previous at the first bull and next at the last, and greys out ride on a locked
        /// bull.
        /// </summary>
        void RefreshButtons()
        {
            prevButton.gameObject.SetActive(_currentBullIndex > 0);
            nextButton.gameObject.SetActive(_currentBullIndex < _eventData.GetMatchBulls().Count - 1);
            rideButton.BtnEnabled = !IsBullLocked(_currentBullIndex);
        }
		
        /// <summary>
        /// If the target's ground tile is not under the bulls layer, returns false and changes
        /// nothing. Otherwise every layer moves left by the world distance between the target and
        /// current tiles, times its speed. With tiles 5 apart and one step right, bulls move −5,
        /// names −7.5, descriptions −10 and the background −3. Starting the fuse hands the motion
        /// to Update.
        /// </summary>
        bool PanTo(int targetIndex)
        {
            List<string> availableBulls = _eventData.GetMatchBulls();
            string targetBullName = availableBulls[targetIndex];
            Transform targetBull = _bullsLayer.Find(targetBullName);
            if(targetBull == null) return false;

            string currentBullName = availableBulls[_currentBullIndex];
            Transform currentBull = _bullsLayer.Find(currentBullName);
			
            _bullsLayerStartX = _bullsLayer.position.x;
            _bullsLayerTargetX = _bullsLayerStartX - (targetBull.position.x - currentBull.position.x);

            _namesLayerStartX = _namesLayer.position.x;
            _namesLayerTargetX = _namesLayerStartX - (targetBull.position.x - currentBull.position.x) * NAMES_LAYER_SPEED;

            _descriptionsLayerStartX = _descriptionsLayer.position.x;
            _descriptionsLayerTargetX = _descriptionsLayerStartX - (targetBull.position.x - currentBull.position.x) * DESCRIPTIONS_LAYER_SPEED;

            _backgroundTileStartX = _backgroundTile.position.x;
            _backgroundTileTargetX = _backgroundTileStartX - (targetBull.position.x - currentBull.position.x) * BACKGROUND_TILE_SPEED;

            _panFuse = PAN_TIME;
			
            if(SFX_SceneWipe != null)
            {
                MusicManager.PlayOneShot(SFX_SceneWipe);
            }
			
            return true;
        }
        /// <summary>
        /// Played on every pan, if one is assigned.
        /// </summary>
        public AudioClip SFX_SceneWipe;
		
        /// <summary>
        /// Ignored mid-pan. With less than one energy it shows the refill alert and stops.
        /// Otherwise it spends one energy, saves the bull as last selected, and fills a first-round
        /// MatchData with the bull's difficulty, prize and prior best, which is negative if the
        /// bull was never scored.
        /// </summary>
        void OnRideButtonClick()
        {
            if(_panFuse > 0) return;
            List<string> availableBulls = _eventData.GetMatchBulls();
            string bullID = availableBulls[_currentBullIndex];

            if(PlayerProfile.energy < 1)
            {
                AlertManager.DisplayAlert("refill"); // out of energy
                return;
            }

            PlayerProfile.UseEnergy(1);

            PlayerProfile.lastBullSelected = bullID;
            PlayerProfile.Save();
            
            MatchData matchData = new MatchData();
            matchData.eventData = _eventData;
            matchData.eventID = _eventData.eventID;
            matchData.bullID = bullID;
            matchData.difficulty = _eventData.GetDifficultyByBull(bullID);
            matchData.prize = _eventData.GetPrizeByBull(bullID);
            matchData.round = 1;
            matchData.priorScore = PlayerProfile.GetMatchScore(_eventData.eventID, bullID);
            // A tutorial match is flagged only for the bull with id angus, while the grip or spur
            // tutorial is still incomplete.
            if((!PlayerProfile.gripTutorialComplete && bullID == "angus") || (!PlayerProfile.spurTutorialComplete && bullID == "angus"))
                matchData.TutorialMatch = true;
				
            GameObject groundTile = _bullsLayer.Find(bullID).gameObject;

            GameObject bull = groundTile.transform.Find("Bull Holder/" + bullID).gameObject;
            // The loading screen is given the selected idle bull object and its name.
            Framework.GetLoadingScreen().DisplayLoadingScreen(bull, _eventData.GetBullName(bullID));

            // Win, loss and ride counts are keyed by bullID_difficulty. The total ride count is
            // sent with the BullSelected analytics event.
            string bullAndDifKey = matchData.bullID + "_" + matchData.difficulty;
            int winsAgainst = PlayerProfile.GetWinsVsBull(bullAndDifKey);
            int lossesAgainst = PlayerProfile.GetLossesVsBull(bullAndDifKey);
            Debug.Log("Record vs " + bullAndDifKey + ": " + winsAgainst + "/" + lossesAgainst);
			
            int totalRidesOnBull = PlayerProfile.GetTotalRidesOnBull(bullAndDifKey);
            Hashtable customData = new Hashtable();
            customData["bullID"] = bullAndDifKey;
            customData["totalRides"] = totalRidesOnBull;
			
            FuseBoxxManager.RegisterEvent("BullSelected", customData);

            SceneManager.Screen("Bull Ride", matchData);
        }

        void OnBackButtonClick()
        {
            SceneManager.Screen("Event Select");
        }

        /// <summary>
        /// Remembers the current bull so Start can reopen on it, then loads the pro shop with this
        /// scene's name as its data.
        /// </summary>
        void OnProShopButtonClick()
        {
            List<string> availableBulls = _eventData.GetMatchBulls();
            string bullID = availableBulls[_currentBullIndex];
            PlayerProfile.lastBullSelected = bullID;

            Framework.GetLoadingScreen().DisplayLoadingScreen(null, null);
            SceneManager.Screen("Pro Shop", "Bull Select");
        }
		
        #endregion
    }
}
