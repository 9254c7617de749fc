/*
 * Controls a rider in a bull-riding match. It loads the rider model and gear from Resources, ties
 * the rider's hinge joints to a follower body that chases the bull's saddle, and runs a UnitySM
 * state machine through Intro, Normal, Anchored, Spurring, Exhausted, Detached, Falling, Fallen
 * and Win. Each transition predicate reads flags that input handlers, callbacks such as Buck,
 * BuckStart and BuckEnd, and timers set. Stats from PlayerProfile are 1-based indices into lookup
 * arrays that set stamina capacity, recovery rate, spur refill, exhausted time and the
 * detach-to-fall delay. TryEquip runs from both LoadRider and the load-finished handler, and acts
 * only once links exist and loading has finished.
 */
using UnityEngine;
using Lib.UnityUtils;

namespace GALBEVIA.BullRide
{
	public class RiderScript : MonoBehaviour
	{
		/// <summary>
		/// Each stat is a 1-based index into its matching lookup array, so stamina 3 reads
		/// staminaLookup[2]; a value of 0 or one beyond the array length throws when indexed.
		/// </summary>
		public int stamina = 1;
		public int recovery = 1;
		public int balance = 1;
		public int spur = 1;
		public int style = 1;
		public int reflexes = 1;
		
		/// <summary>
		/// Tables indexed by stat minus one: maximum stamina, stamina regained per second, seconds
		/// spent Exhausted, stamina added per spur, the value GetStyle returns, and seconds in
		/// Detached before Falling.
		/// </summary>
		public float[] staminaLookup;
		public float[] recoveryLookup;
		public float[] balanceLookup;
		public float[] spurLookup;
		public float[] styleLookup;
		public float[] reflexesLookup;
		
		/// <summary>
		/// currentStamina is clamped to 0..staminaLookup[stamina-1] by every method except
		/// AnchoredEnter. currentSpur starts at 0 and is sent to the HUD each frame.
		/// </summary>
		private float currentStamina;
		private float currentSpur;
		
		/// <summary>
		/// Subtracted each time Anchored is entered, so every fresh press of anchor costs this much
		/// stamina.
		/// </summary>
		public float anchorStaminaPenalty = 0.1f;
		/// <summary>
		/// saddle is the bull's saddle body found by RegisterBull; saddleFollower is the body the
		/// rider's hinges connect to, moved toward saddle in FixedUpdate while followSaddle is
		/// true.
		/// </summary>
		public Rigidbody saddle;
		public Rigidbody saddleFollower;
		public Transform bullFalloffThreshold;
		/// <summary>
		/// TIME_TO_FALL is how many seconds Falling lasts before Fallen; PITCH_SHIFT_TIME is how
		/// many seconds the music pitch takes to ramp from 1 to 0 during Falling.
		/// </summary>
		private static float TIME_TO_FALL = 3.0f;
		private static float PITCH_SHIFT_TIME = 1.25f;
		
		public RiderLinks links;
		public GameObject bullitTimeOverlay;
		public BullAI bullScript;
		
		public SpriteRenderer shadow;
		
		private MatchHandler match;
		private Animator anim;
		private UnitySM stateMachine;
		private GameObject hud;
		/// <summary>
		/// spurPressed and anchorPressed mirror the button state from OnSpurInput and OnAnchorInput
		/// and are read by the transition predicates.
		/// </summary>
		private bool spurPressed;
		/// <summary>
		/// OpenSpurringWindow can set spurringWindowOpen only while the state entered last has set
		/// spurringWindowCanOpen to true.
		/// </summary>
		private bool spurringWindowCanOpen;
		private bool spurringWindowOpen;
		private float spurChargeAmt;
		public float minSpurAmt = 0.25f;
		public GameObject spurFXPrefab_Left;
		public GameObject spurFXPrefab_Right;
		private bool anchorPressed;
		
		/// <summary>
		/// While true, FixedUpdate drives saddleFollower kinematically; while false, the follower
		/// is left to physics.
		/// </summary>
		private bool followSaddle = true;
		private float reactionTimer;
		private float exhaustedTimer;
		private float fallenTimer;
		/// <summary>
		/// When false, a Buck callback marks the rider as fallen. Anchored, Detached, Falling,
		/// Fallen and Win set it true.
		/// </summary>
		private bool lockedToSaddle;
		/// <summary>
		/// Either flag makes the Normal, Spurring and Exhausted predicates move to Detached.
		/// </summary>
		private bool hasFallen;
		private bool isInLongBuck;
		
		public GameObject snapPrefab_Bucked;
		public GameObject snapPrefab_Success;
		
		/// <summary>
		/// Static, reset in Start; when true, FixedUpdate uses stiffer follow constants.
		/// </summary>
		public static bool tightFollow;
		private float trickTimer;
		private bool endTrickingStateFlag;
		
		/// <summary>
		/// Only NormalEnter and SpurringEnter set this true; every other state enter clears it.
		/// </summary>
		public bool earnsScoreGrants = false;
		
		/// <summary>
		/// Keeps LateUpdate from marking an animation finished on the frame it was started, while
		/// the animator can still report the Normal state being left.
		/// </summary>
		private bool animChangedThisFrame;
		private bool animFinished;
		
		private bool isVisible = true;
		
		private AudioClip _spurAudio;
		
		private GameObject _riderSFX;
		
		private bool hasFinishedLoading;
		
		/// <summary>
		/// Animator speed saved by GamePaused and restored by GameResume.
		/// </summary>
		private float oldSpeed;
		
		/// <summary>
		/// Counts down during Falling to drive the music pitch ramp.
		/// </summary>
		private float pitchShiftTimer = PITCH_SHIFT_TIME;
		
		/// <summary>
		/// Keyboard mapping for the same handlers the HUD events call: A drives anchor and S drives
		/// spur, with key down as pressed and key up as released.
		/// </summary>
		private void TEMPInputs()
		{
			if (Input.GetKeyDown(KeyCode.A))
			{
				OnAnchorInput(true);
			}
			if (Input.GetKeyUp(KeyCode.A))
			{
				OnAnchorInput(false);
			}
			
			if (Input.GetKeyDown(KeyCode.S))
			{
				OnSpurInput(true);
			}
			if (Input.GetKeyUp(KeyCode.S))
			{
				OnSpurInput(false);
			}
		}
		
		void Awake()
		{
			// Subscribed in Awake, before Start runs; HandleOnFinishedLoading removes itself after
			// its first call.
			App.SceneManager.onFinishedLoading += HandleOnFinishedLoading;
			
			PauseMenu.PauseMenuOpenEvent += GamePaused;
			PauseMenu.PauseMenuContinueEvent += GameResume;
		}
		
		// Use this for initialization
		void Start()
		{
			// Resets static state that a previous rider may have left set.
			RiderZSorting.flipped = false;
			tightFollow = false;
			
			// The shadow starts fully transparent; Update fades it in once Falling sets
			// inFallenState.
			shadow.color = new Color(1f,1f,1f,0f);
			
			// LoadRider assigns links and anim, which the following lines depend on.
			LoadRider(PlayerProfile.riderSkin);
			
			FollowCam followCam = Camera.main.GetComponent<FollowCam>();
			followCam.MakeTarget(links.riderBody.gameObject);
			
			anim.enabled = false;
			
			// Profile stats override the inspector values only when a profile instance exists.
			if (PlayerProfile.InstanceExists())
			{
				stamina = PlayerProfile.stamina;
				recovery = PlayerProfile.recovery;
				balance = PlayerProfile.balance;
				spur = PlayerProfile.spur;
				reflexes = PlayerProfile.reflexes;
				style = PlayerProfile.style;
			}
			
			_spurAudio = App.MusicManager.PreloadClip("rider_spur", "Audio/Rider/rider_spur");
			
			// Starts at full stamina for the rider's stamina level.
			currentStamina = staminaLookup[stamina-1];
			currentSpur = 0.0f;
			
			// Static event subscriptions; OnDestroy removes each one.
			MatchHandler.OnStateExit += HandleMatchStateExit;
			BullitTimeHandler.OnFinished += HandleTrickingFinished;
			TimerScript.OnTimeUpEvent += HandleOnTimeUpEvent;
			MatchHandler.OnTimeScaleEvent += HandleOnTimeScaleEvent;
			
			// Each LinkTo pairs a target state with a bool predicate that the state machine
			// evaluates while this state is current.
			stateMachine = GetComponent<UnitySM>();
			USMState s;
			s = stateMachine.CreateState("Intro");
			s.OnEnter = IntroEnter;
			
			s = stateMachine.CreateState("Normal");
			s.OnEnter = NormalEnter;
			s.OnUpdate = NormalUpdate;
			s.LinkTo("Anchored", NormalToAnchored);
			s.LinkTo("Spurring", NormalToSpurring);
			s.LinkTo("Detached", NormalToDetached);
			
			s = stateMachine.CreateState("Anchored");
			s.OnEnter = AnchoredEnter;
			s.OnUpdate = AnchoredUpdate;
			s.OnExit = AnchoredExit;
			s.LinkTo("Normal", AnchoredToNormal);
			s.LinkTo("Exhausted", AnchoredToExhausted);
			s.LinkTo("Spurring", AnchoredToSpurring);
			
			
			s = stateMachine.CreateState("Spurring");
			s.OnEnter = SpurringEnter;
			s.OnUpdate = SpurringUpdate;
			s.OnLateUpdate = SpurringLateUpdate;
			s.OnExit = SpurringExit;
			s.LinkTo("Tricking", SpurringToTricking);
			s.LinkTo("Normal", SpurringToNormal);
			s.LinkTo("Anchored", SpurringToAnchored);
			s.LinkTo("Detached", SpurringToDetached);
			
			
			s = stateMachine.CreateState("Exhausted");
			s.OnEnter = ExhaustedEnter;
			s.OnUpdate = ExhaustedUpdate;
			s.OnExit = ExhaustedExit;
			s.LinkTo("Normal", ExhaustedToNormal);
			s.LinkTo("Detached", ExhaustedToDetached);
			
			s = stateMachine.CreateState("Detached");
			s.OnEnter = DetachedEnter;
			s.OnUpdate = DetachedUpdate;
			s.OnExit = DetachedExit;
			s.LinkTo("Anchored", DetachedToAnchored);
			s.LinkTo("Falling", DetachedToFalling);
			
			s = stateMachine.CreateState("Falling");
			s.OnEnter = FallingEnter;
			s.OnUpdate = FallingUpdate;
			s.LinkTo("Fallen", FallingToFallen); 
			
			s = stateMachine.CreateState("Fallen");
			s.OnEnter = FallenEnter;
			
			s = stateMachine.CreateState("Win");
			s.OnEnter = WinEnter;
			
			// Starts in Intro; Normal is reached only when HandleMatchStateExit sees the match
			// leave its own Intro state.
			stateMachine.Begin("Intro");
		}
		
		/// <summary>
		/// A time scale of 0 makes every rigidbody under riderRoot kinematic, freezing the ragdoll.
		/// Any other value sets all of them non-kinematic, including ones that were kinematic
		/// before.
		/// </summary>
		void HandleOnTimeScaleEvent(float timeScale)
		{
			if (timeScale == 0.0f)
			{
				RecursiveSetKinematic(links.riderRoot, true);
			}
			else
			{
				RecursiveSetKinematic(links.riderRoot, false);
			}
		}
		
		/// <summary>
		/// Depth-first walk setting isKinematic on every rigidbody in the subtree.
		/// </summary>
		void RecursiveSetKinematic(Transform obj, bool set)
		{
			if (obj.rigidbody)
			{
				obj.rigidbody.isKinematic = set;
			}
			
			for (int i = 0; i < obj.childCount; i++)
			{
				RecursiveSetKinematic(obj.GetChild(i), set);
			}
		}
		
		/// <summary>
		/// Looks up scene objects named "MatchHandler" and "HUD", then applies gear if LoadRider
		/// has already run.
		/// </summary>
		void HandleOnFinishedLoading ()
		{
			hasFinishedLoading = true;
			App.SceneManager.onFinishedLoading -= HandleOnFinishedLoading;
				
			match = GameObject.Find("MatchHandler").GetComponent<MatchHandler>();
			
			hud = GameObject.Find("HUD");
			
			TryEquip();
		}
		
		/// <summary>
		/// Time-up forces Win whatever the current predicates say. Locking to the saddle first
		/// means a later Buck callback can no longer mark a fall.
		/// </summary>
		void HandleOnTimeUpEvent()
		{
			lockedToSaddle = true;
			
			stateMachine.ForceSetState("Win");
		}
		
		/// <summary>
		/// HUD input is subscribed only once the match leaves Intro, so presses before then have no
		/// effect. FallingEnter, WinEnter and OnDestroy unsubscribe it.
		/// </summary>
		void HandleMatchStateExit (string state)
		{
			if (state == "Intro")
			{
				stateMachine.SetState("Normal");
				HUD.OnAnchorEvent += OnAnchorInput;
				HUD.OnSpurEvent += OnSpurInput;
			}
		}
		
		void HandleTrickingFinished ()
		{
			endTrickingStateFlag = true;
		}
		
		void On8SecondsTutorialClose()
		{
			HUD.gameTimer.StartTimer();
			
			endTrickingStateFlag = true;
		}
		
		void OnDestroy()
		{
			Resources.UnloadAsset(_spurAudio);
			
			MatchHandler.OnStateExit -= HandleMatchStateExit;
			BullitTimeHandler.OnFinished -= HandleTrickingFinished;
			TimerScript.OnTimeUpEvent -= HandleOnTimeUpEvent;
			MatchHandler.OnTimeScaleEvent -= HandleOnTimeScaleEvent;
			
			HUD.OnAnchorEvent -= OnAnchorInput;
			HUD.OnSpurEvent -= OnSpurInput;
			
			PauseMenu.PauseMenuOpenEvent -= GamePaused;
			PauseMenu.PauseMenuContinueEvent -= GameResume;
		}
		
		/// <summary>
		/// Needs both the rider model (links) and finished scene loading; otherwise it does
		/// nothing. Each equipped gear name is loaded from its category folder.
		/// </summary>
		void TryEquip()
		{
			if (links == null || !hasFinishedLoading) return;
			
			EquipItem("Hats/" + PlayerProfile.GetEquippedGear(GearDB.Category.HATS), links.hatScale, links.hatOffset);
			EquipItem("Chaps/" + PlayerProfile.GetEquippedGear(GearDB.Category.CHAPS), links.chapsScale, links.chapsOffset);
			EquipItem("Boots/" + PlayerProfile.GetEquippedGear(GearDB.Category.BOOTS), links.bootsScale, links.bootsOffset);
			EquipItem("Gloves/" + PlayerProfile.GetEquippedGear(GearDB.Category.GLOVES), links.glovesScale, links.glovesOffset);
			EquipItem("Outfits/" + PlayerProfile.GetEquippedGear(GearDB.Category.OUTFITS), links.outfitScale, links.outfitOffset);
		}
		
		/// <summary>
		/// Sends PhysicsInterpolate to every transform under this object; DontRequireReceiver lets
		/// objects without a handler be skipped.
		/// </summary>
		void SetInterpolate(bool interpolate)
		{
			SetInterpolateRecursive(transform, interpolate);
		}
		
		void SetInterpolateRecursive(Transform obj, bool interpolate)
		{
			obj.SendMessage("PhysicsInterpolate", interpolate, SendMessageOptions.DontRequireReceiver);
			for (int i = 0; i < obj.childCount; i++)
			{
				SetInterpolateRecursive(obj.GetChild(i), interpolate);
			}
		}
		
		/// <summary>
		/// Touches only the riderBody subtree, unlike RecursiveSetKinematic, which starts at
		/// riderRoot.
		/// </summary>
		void SetKinematic(bool kinematic)
		{
			SetKinematicRecursive(links.riderBody.transform, kinematic);
		}
		
		void SetKinematicRecursive(Transform obj, bool kinematic)
		{
			if (obj.rigidbody != null)
			{
				obj.rigidbody.isKinematic = kinematic;
			}
			for (int i = 0; i < obj.childCount; i++)
			{
				SetKinematicRecursive(obj.GetChild(i), kinematic);
			}
		}
		
		/// <summary>
		/// Takes the spawned bull and resolves the saddle, follower and falloff transforms by path
		/// and name.
		/// </summary>
		void RegisterBull(GameObject bull)
		{
			// Grab the BullAI script off the incoming bull
			bullScript = bull.GetComponent<BullAI>();
			
			// Find the "Saddle" object within the spawned...
			// bull game object. If this doesn't exist, the
			// bull hasn't been instantiated properly.
			saddle = bull.transform.FindChild("Controller/BoneFollower/Saddle").rigidbody;
			saddleFollower = GameObject.Find("SaddleFollower").rigidbody;
			
			
			// saddleFollower is found anywhere in the scene by name, not under the bull.
			bullFalloffThreshold = bull.transform.FindChild("Controller/Saddle/Fallofferer");
			
			// When the saddle is missing, this returns before the hinges are connected, though
			// bullScript, saddleFollower and bullFalloffThreshold are already assigned.
			if (saddle == null)
			{
				Debug.Log("RiderScript: Public variable \"bull\" must be set to the collider of the current bull");
				return;
			}
			
			// Every connection hinge attaches to the follower rather than to the saddle itself, so
			// the smoothing in FixedUpdate sits between bull and rider.
			for (int i = 0; i < links.connectionHinges.Length; i++)
			{
				links.connectionHinges[i].connectedBody = saddleFollower;
			}
			
			RiderZSorting.saddle = saddle.transform;
		}
		
		/// <summary>
		/// Freezes the animator and stores its speed so GameResume can restore it.
		/// </summary>
		private void GamePaused()
		{
			oldSpeed = anim.speed;
			anim.speed = 0.0f;
		}
		
		private void GameResume()
		{
			anim.speed = oldSpeed;
		}
		
		/// <summary>
		/// Pushes HUD values each frame as fractions; for example, 3 stamina out of a maximum of 6
		/// sends 0.5.
		/// </summary>
		private void Update()
		{
			if (hud != null)
			{
				hud.SendMessage("OnStaminaChanged", currentStamina / staminaLookup[stamina-1]);
				hud.SendMessage("OnSpurChanged", currentSpur / 1.0f);
			}
			
			// During the fall the shadow tracks the body's x and shrinks as the body rises. At
			// height 2 the scale is (10-2)/10*0.55 = 0.44. Alpha rises by 2 per second, and y
			// eases toward -4.
			if (inFallenState)
			{
				float height = links.riderBody.position.y;
				float scale = (10-height)/10;
				scale *= 0.55f;
				Vector3 pos = shadow.transform.position;
				
				pos.x = links.riderBody.position.x;
				
				shadow.transform.localScale = new Vector3(scale, scale, scale);
				
				shadow.color = new Color(1f,1f,1f, shadow.color.a + (Time.deltaTime * 2f));
				
				pos.y = Mathf.Lerp(pos.y, -4.0f, Time.deltaTime * 3f);
				shadow.transform.position = pos;
			}
		}
		
		/// <summary>
		/// Moves the follower a fraction of the way toward the saddle each physics step, never
		/// letting y drop below the saddle's y.
		/// </summary>
		void FixedUpdate()
		{
			if (followSaddle)
			{
				if (saddle != null && saddleFollower != null)
				{
					Vector3 diff = saddle.position - saddleFollower.position;
					Vector3 pos = Vector3.zero;
					
					Quaternion quat = Quaternion.identity;
					
					
					if (!tightFollow)
					{
						// Loose follow moves x by 20% and y by 50% of the gap. With the follower
						// at (0,0) and the saddle at (1,2), pos is (0.2,1), lifted to (0.2,2).
						// That step (about 2.01) exceeds 0.5, so pos becomes (0.5,1).
						pos.x = saddleFollower.position.x + (diff.x * 0.2f);
						pos.y = saddleFollower.position.y + (diff.y * 0.5f);
						
						if (pos.y < saddle.position.y)
						{
							pos.y = saddle.position.y;
						}
						
						if ((pos-saddleFollower.position).magnitude > 0.5f)
						{
							pos = saddleFollower.position + (diff * 0.5f);
						}
						
						
						quat = Quaternion.Slerp(saddleFollower.rotation, saddle.rotation, 0.3f);
						
					}
					else
					{
						// Tight follow moves 50% on both axes, and any step over 0.3 snaps
						// straight onto the saddle.
						pos.x = saddleFollower.position.x + (diff.x * 0.5f);
						pos.y = saddleFollower.position.y + (diff.y * 0.5f);
					
						if (pos.y < saddle.position.y)
						{
							pos.y = saddle.position.y;
						}
						
						if ((pos-saddleFollower.position).magnitude > 0.3f)
						{
							pos = saddleFollower.position + (diff * 1f);
						}
						
						quat = Quaternion.Slerp(saddleFollower.rotation, saddle.rotation, 0.3f);
					}
					
					saddleFollower.MovePosition(pos);
					saddleFollower.MoveRotation(quat);
					// Kinematic while being driven; set non-kinematic once followSaddle is off
					// (Detached, Falling, Fallen).
					saddleFollower.isKinematic = true;
				}
			}
			else
			{
				saddleFollower.isKinematic = false;
			}
		}
		
		/// <summary>
		/// Marks an animation finished when the animator is back in its Normal state, skipping the
		/// frame a new animation was started.
		/// </summary>
		void LateUpdate()
		{
			if (animChangedThisFrame == true)
			{
				animChangedThisFrame = false;
			}
			else if (anim.enabled == true)
			{
				if (anim.GetCurrentAnimatorStateInfo(0).IsName("Normal"))
				{
					animFinished = true;
				}
			}
		}
		
#pragma warning disable 169
		/*
		** Animation Events
		*/
		void Buck()
		{
			// First-round grip tutorial on the bull named "angus": the popup is shown and the
			// method returns, so this buck cannot knock the rider off.
			if (!PlayerProfile.gripTutorialComplete && TutorialPopup.showGripPopups && bullScript.gameObject.name == "angus"
				&& match.round == 1 )
			{
				TutorialPopup.Show("<color=#ae2b32ff>HANG ON</color> or he'll buck you off!", TutorialPopup.AlignMode.LEFT, -0.5f, true);
				
				if (hud != null)
				{
					hud.GetComponent<HUD>().ShowInputs(false, true, false);
				}
				
				return;
			}
			
			// An unlocked rider is flagged as fallen, which the predicates turn into Detached on a
			// later update.
			if (!lockedToSaddle)
			{
				hasFallen = true;
				
				PlayFlintEmoteMaybe(false, true);
				CrowdManager.PlayEmote("bad");
			}
			else if (stateMachine.GetStateName() == "Anchored")
			{
				
				// A buck survived while Anchored scores the bull's pointsPerBuck.
				// Random.Range(0,15) returns 0..14, so the crowd cheers 4 times in 15.
				match.GivePoints(bullScript.pointsPerBuck, links.riderBody.position);
				PlayFlintEmoteMaybe(true);
				int randomChance = Random.Range(0,15);
				if (randomChance < 4)
					CrowdManager.PlayEmote("good");
					
				GameObject snap = Instantiate(snapPrefab_Success, links.riderRoot.position, Quaternion.identity) as GameObject;
				Destroy(snap, 1.0f);
			}
		}
		
		/// <summary>
		/// A long buck disables the animator and sets isInLongBuck, which sends Normal, Spurring or
		/// Exhausted to Detached. The crowd gasps 6 times in 10.
		/// </summary>
		void BuckStart()
		{
			isInLongBuck = true;
			
			anim.enabled = false;
			
			int randomChance = Random.Range(0,10);
			if (randomChance < 6)
				CrowdManager.PlayEmote("gasp");
		}
		
		/// <summary>
		/// If the rider is still Anchored when the long buck ends, it scores like Buck and
		/// re-enables the animator disabled in BuckStart.
		/// </summary>
		void BuckEnd()
		{
			isInLongBuck = false;
						
			if (stateMachine.GetStateName() == "Anchored")
			{
				
				match.GivePoints(bullScript.pointsPerBuck, links.riderBody.position);
				PlayFlintEmoteMaybe(true);
				int randomChance = Random.Range(0,15);
				if (randomChance < 4)
					CrowdManager.PlayEmote("good");
					
				GameObject snap = Instantiate(snapPrefab_Success, links.riderRoot.position, Quaternion.identity) as GameObject;
				Destroy(snap, 1.0f);
				
				anim.enabled = true;
			}
		}
		
		/// <summary>
		/// Destroying the hat's hinge and reparenting the hat to the rider root lets it fall free
		/// of the head.
		/// </summary>
		void LoseHat()
		{
			Debug.Log("Hat Lost");
			
			// Detatch the hat
			HingeJoint hingeJoint = links.hat.GetComponent<HingeJoint>();
			if (null != hingeJoint)
			{
				Destroy(hingeJoint);
				
				links.hat.parent = transform;
				
			}
			
			PlayFlintEmoteMaybe(false);
			CrowdManager.PlayEmote("gasp");
		}
		
		/// <summary>
		/// Skips half the time (Range(0,10) &lt; 5) unless forced.
		/// </summary>
		void PlayFlintEmoteMaybe(bool goodEmote, bool forceEmote = false)
		{
			if (Random.Range(0, 10) < 5 && !forceEmote)
			{
				return;
			}
			
			string audioToPlay = goodEmote ? "flint_rideEmotes_good" :
				"flint_rideEmotes_bad";
				
			App.MusicManager.PlayFlintMatchEmote(audioToPlay);
		}
		
		/// <summary>
		/// Destroys every HingeJoint on this object and its children, letting all the parts
		/// separate.
		/// </summary>
		void Shatter()
		{
			HingeJoint[] objects = GetComponentsInChildren<HingeJoint>();
			
			foreach (HingeJoint obj in objects)
			{
				Destroy(obj);
			}
		}
#pragma warning restore 169
		
		public float GetStyle()
		{
			return styleLookup[style-1];
		}
		
		/// <summary>
		/// Sets the sorting layer on every SpriteRenderer in the subtree.
		/// </summary>
		void RecurseZForceToLayer(Transform t, string layer)
		{
			SpriteRenderer renderer = t.GetComponent<SpriteRenderer>();
			if (renderer != null)
			{
				renderer.sortingLayerName = layer;
			}
			
			for (int i = 0; i < t.childCount; i++)
			{
				RecurseZForceToLayer(t.GetChild(i), layer);
			}
		}
		
		/// <summary>
		/// Instantiates the rider prefab under this object as "Character_InGame". Later lookups
		/// depend on that name: the SFX and spur paths, and the SetCharName message in EquipItem.
		/// Returns false if either resource is missing.
		/// </summary>
		bool LoadRider(string rider)
		{
			string resourceLocation = "Riders/"+rider;
			
			GameObject newModel = Resources.Load(resourceLocation) as GameObject;			
			if (newModel == null)
			{
				Debug.Log("ERROR: Rider resource not found - " + resourceLocation);
				return false;
			}
			
			GameObject newModelInstance = Instantiate(newModel) as GameObject;
			newModelInstance.name = "Character_InGame";
			newModelInstance.transform.parent = transform;
			links = newModelInstance.GetComponent<RiderLinks>();
						
			// Applies gear only if scene loading has already finished; otherwise
			// HandleOnFinishedLoading does it.
			TryEquip();
			
			anim = newModelInstance.GetComponent<Animator>();
			
			// The animator controller is chosen by the model's suffix.
			resourceLocation = "RiderControllers/Rider_Controller_" + links.modelSuffix;
			RuntimeAnimatorController anController = Resources.Load(resourceLocation) as RuntimeAnimatorController;
			if (anController == null)
			{
				Debug.Log("ERROR: Rider animation controller not found - " + resourceLocation);
				return false;
			}
			anim.runtimeAnimatorController = anController;
			
			
			// A sound object is attached to the body with sound off; FallingEnter turns it on.
			GameObject riderBody = GameObject.Find("Character_InGame/Rider_Root/Rider_Body");
			if (riderBody != null) {				
				_riderSFX = new GameObject("riderSFX");
				_riderSFX.transform.parent = riderBody.transform;
				_riderSFX.transform.localPosition = Vector3.zero;
				_riderSFX.transform.localScale = Vector3.one;
				
				RiderSFX rSFX = _riderSFX.AddComponent<RiderSFX>();
				rSFX.sfxEnabled = false;
			}
			
			
			return true;
		}
		
		/// <summary>
		/// A missing resource returns false with no log. Each child of the instance is scaled and
		/// offset; a child named "Right" gets x mirrored, so offset (0.1,0.2,0) becomes
		/// (-0.1,0.2,0). Children ending in "NO_OFFSET" are only scaled.
		/// </summary>
		bool EquipItem(string item, float scale, Vector3 offset)
		{
			string resourceLocation = "Equipment/"+item;
			
			GameObject equipment = Resources.Load(resourceLocation) as GameObject;			
			if (equipment == null)
			{
				return false;
			}
			
			GameObject inst = Instantiate(equipment) as GameObject;
			for (int i = 0; i < inst.transform.childCount; i++)
			{
				Transform child = inst.transform.GetChild(i);

				child.SendMessage("SetCharName", "Character_InGame/");
				
				child.localScale *= scale;
				
				if (child.name == "Right")
				{
					child.localPosition += new Vector3(-offset.x, offset.y, offset.z);
				}
				else if (!child.name.EndsWith("NO_OFFSET"))
				{
					child.localPosition += offset;
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Fires the trigger and sets trickTimer to 2 seconds.
		/// </summary>
		void StartTrick(string trigger)
		{
			StartAnimationByTrigger(trigger);
			
			trickTimer = 2.0f;
		}
		
		/// <summary>
		/// Forwards the end of a trick to the scene's BullitTimeHandler, if one exists.
		/// </summary>
		void TrickEnded()
		{
			// If bullit-time set, call TrickEnded in that
			if (GameObject.Find("BullitTimeHandler") != null)
			{
				GameObject.Find("BullitTimeHandler").SendMessage("TrickEnded");
			}
		}
		
		void KillTrick()
		{
			anim.SetTrigger("Fail");
		}
		
		/// <summary>
		/// Opens the window only if the current state allows it. On round 2 with "angus" and the
		/// spur tutorial at phase 0, it forces Normal and sets waitingForSpurTutorial, which blocks
		/// anchoring until SpurEvent clears it.
		/// </summary>
		void OpenSpurringWindow()
		{
			if (spurringWindowCanOpen)
				spurringWindowOpen = true;
			
			if (!hasFallen && !PlayerProfile.spurTutorialComplete && bullScript.gameObject.name == "angus" &&
				TutorialPopup.spurTutorialPhase == 0 && match.round == 2)
			{
				
				waitingForSpurTutorial = true;
				stateMachine.ForceSetState("Normal");
				
				TutorialPopup.Show("You can <color=#ae2b32ff>SPUR</color> to recover\nsome stamina. Try it now!",
					 TutorialPopup.AlignMode.RIGHT, -0.5f, true);
					 
				App.FuseBoxxManager.RegisterEvent("SpurTutorialStarted", null);
				
				if (hud != null)
				{
					hud.GetComponent<HUD>().ShowInputs(true, true, false);
				}
				
			}
		}
		
		/// <summary>
		/// The window stays open while Spurring; SpurringExit closes it instead.
		/// </summary>
		void CloseSpurringWindow()
		{
			if (stateMachine.GetStateName() != "Spurring")
				spurringWindowOpen = false;
		}
		
		void ChangeExpression(Sprite expression)
		{
			links.headSprite.sprite = expression;
		}
		
		void OnAnchorInput(bool down)
		{
			anchorPressed = down;
		}
		
		void OnSpurInput(bool down)
		{
			spurPressed = down;
		}
		
		/// <summary>
		/// Builds a JointLimits value from the given minimum and maximum.
		/// </summary>
		JointLimits CreateLimits(float min, float max)
		{
			JointLimits limits = new JointLimits();
			limits.min = min;
			limits.max = max;
			
			return limits;
		}
		
		/// <summary>
		/// Trigger-based start, so the animator's transition rules decide when the clip plays; the
		/// finish flags reset so LateUpdate can detect the return to Normal.
		/// </summary>
		void StartAnimationByTrigger(string trigger)
		{
			anim.enabled = true;
			anim.SetTrigger(trigger);
			animChangedThisFrame = true;
			animFinished = false;
		}
		
		/// <summary>
		/// Play restarts the named state at normalized time 0, even if it is already playing.
		/// </summary>
		void StartAnimationByName(string name)
		{
			anim.enabled = true;
			anim.Play(name, 0, 0.0f);
			animChangedThisFrame = true;
			animFinished = false;
		}
		
		/// <summary>
		/// Drains one stamina unit per second, clamped at 0, and does nothing while paused. With a
		/// maximum of 5, holding anchor from full lasts about 5 seconds less the anchor penalty.
		/// </summary>
		void DrainStamina()
		{
			if (PauseMenu.GamePaused)
			{
				return;
			}
			currentStamina = Mathf.Clamp(currentStamina - Time.deltaTime, 0.0f, staminaLookup[stamina-1]);
		}
		
		/// <summary>
		/// Regains recoveryLookup stamina per second up to the maximum; a rate of 0.5 refills 0 to
		/// 5 in 10 seconds.
		/// </summary>
		void RecoverStamina()
		{
			if (PauseMenu.GamePaused)
			{
				return;
			}
			currentStamina = Mathf.Clamp(currentStamina + (Time.deltaTime * recoveryLookup[recovery-1]), 0.0f, staminaLookup[stamina-1]);
		}
		
		/// <summary>
		/// Set by the spur tutorial in OpenSpurringWindow; while true, NormalToAnchored returns
		/// false.
		/// </summary>
		bool waitingForSpurTutorial;
		
		/// <summary>
		/// Adds spurLookup stamina (clamped) and scores pointsPerSpur just beside the follower.
		/// Also ends the spur tutorial wait.
		/// </summary>
		void SpurEvent()
		{
			waitingForSpurTutorial = false;
			
			currentStamina = currentStamina + spurLookup[spur-1];
			currentStamina = Mathf.Clamp(currentStamina, 0.0f, staminaLookup[stamina-1]);
			
			match.GivePoints(bullScript.pointsPerSpur, saddleFollower.position + new Vector3(0.5f,0.3f,0.0f));
			
			// Effects, sound and the 3-in-15 crowd cheer run only when both prefabs are assigned;
			// the SpurFX objects must exist at these rig paths.
			if (spurFXPrefab_Left && spurFXPrefab_Right)
			{
				GameObject spurFX = GameObject.Find("Character_InGame/Rider_Root/Rider_Body/Rider_LeftThigh/Rider_LeftFoot/SpurFX");
				GameObject spurParticles = Instantiate(spurFXPrefab_Left, spurFX.transform.position + new Vector3(0.0f,0.0f,-1.0f), Quaternion.identity) as GameObject;
				spurParticles.transform.parent = spurFX.transform;
				Destroy(spurParticles, 1.0f);
				
				spurFX = GameObject.Find("Character_InGame/Rider_Root/Rider_Body/Rider_RightThigh/Rider_RightFoot/SpurFX");
				spurParticles = Instantiate(spurFXPrefab_Right, spurFX.transform.position + new Vector3(0.0f,0.0f,-1.0f), Quaternion.identity) as GameObject;
				spurParticles.transform.parent = spurFX.transform;
				Destroy(spurParticles, 1.0f);
				
				App.MusicManager.PlayOneShot(_spurAudio, 0.5f);
				
				int randomChance = Random.Range(0,15);
				if (randomChance < 3)
					CrowdManager.PlayEmote("good");
			}
		}
		
		void Disappear()
		{
			SetVisibility(links.riderBody.GetComponent<SpriteRenderer>(), false);
		}
		
		void Reappear()
		{
			SetVisibility(links.riderBody.GetComponent<SpriteRenderer>(), true);
		}
		
		/// <summary>
		/// Recurses only through children that have a SpriteRenderer, so sprites below a non-sprite
		/// child keep their state. isVisible keeps the last value set.
		/// </summary>
		void SetVisibility(SpriteRenderer sprite, bool visible)
		{
			sprite.enabled = isVisible = visible;
			for (int i = 0; i < sprite.transform.childCount; i++)
			{
				SpriteRenderer childSprite = sprite.transform.GetChild(i).GetComponent<SpriteRenderer>();
				if (childSprite != null)
				{
					SetVisibility(childSprite, isVisible);
				}
			}
		}
		
		/// <summary>
		/// Clamps velocity to ±8 horizontally and ±12 vertically for every rigidbody in the
		/// subtree; (10,-15) becomes (8,-12), and z is unchanged.
		/// </summary>
		void LimitSpeed(Transform obj)
		{
			float maxHorSpeed = 8.0f;
			float maxVertSpeed = 12.0f;
			
			if (obj.rigidbody)
			{
				Vector3 vel = obj.rigidbody.velocity;
				vel.x = Mathf.Clamp(vel.x, -maxHorSpeed, maxHorSpeed);
				vel.y = Mathf.Clamp(vel.y, -maxVertSpeed, maxVertSpeed);
				obj.rigidbody.velocity = vel;
			}
			
			for (int i = 0; i < obj.childCount; i++)
			{
				LimitSpeed(obj.GetChild(i));
			}
		}
		
		
		/// <summary>
		/// Intro keeps the rider unanimated with physics interpolation on and the spur window
		/// closed.
		/// </summary>
		void IntroEnter()
		{
			anim.enabled = false;
			
			lockedToSaddle = false;
			spurringWindowCanOpen = false;
			ChangeExpression(links.headNormal);
			
			SetInterpolate(true);
			
			earnsScoreGrants = false;
		}
		
		/// <summary>
		/// Restores time scale 1 after the slowdown Detached applies, and lets the spur window
		/// open.
		/// </summary>
		void NormalEnter()
		{
			anim.enabled = false;
			
			match.SendMessage("TimeScale", 1.0f);
			
			lockedToSaddle = false;
			spurringWindowCanOpen = true;
			
			spurChargeAmt = 0;
			
			ChangeExpression(links.headNormal);
			
			SetInterpolate(false);
			
			earnsScoreGrants = true;
		}
		
		void NormalUpdate()
		{
			RecoverStamina();	
		}
		
		/// <summary>
		/// Blocked while the spur tutorial waits for a spur.
		/// </summary>
		bool NormalToAnchored()
		{
			if (waitingForSpurTutorial)
				return false;
			
			return anchorPressed;
		}
		
		bool NormalToSpurring()
		{
			return spurPressed;
		}
		
		bool NormalToDetached()
		{
			return hasFallen || isInLongBuck;
		}
		
		/// <summary>
		/// The penalty is subtracted without a clamp: stamina 0.05 with a penalty of 0.1 becomes
		/// -0.05, so AnchoredToExhausted is true straight away.
		/// </summary>
		void AnchoredEnter()
		{
			currentStamina -= anchorStaminaPenalty;
			
			spurringWindowCanOpen = true;
			
			lockedToSaddle = true;
			
			reactionTimer = 0.0f;
			followSaddle = true;
			
			match.SendMessage("TimeScale", 1.0f);
			
			StartAnimationByName("Grip");
			
			ChangeExpression(links.headAnchored);
			
			SetInterpolate(false);
			
			earnsScoreGrants = false;
		}
		
		/// <summary>
		/// The grip animation runs only while the saddle's up vector points upward; an inverted
		/// saddle disables the animator and leaves the pose to physics.
		/// </summary>
		void AnchoredUpdate()
		{
			DrainStamina();
			
			if (saddle.transform.up.y > 0)
			{
				anim.enabled = true;
			}
			else
			{
				anim.enabled = false;
			}
		}
		
		/// <summary>
		/// Clears a fall flagged before re-anchoring (for example from Detached), so leaving
		/// Anchored does not detach again at once.
		/// </summary>
		void AnchoredExit()
		{
			hasFallen = false;
		}
		
		/// <summary>
		/// Like the other predicates with a pause check, this returns false while paused, so no
		/// transition happens mid-pause.
		/// </summary>
		bool AnchoredToNormal()
		{
			if (PauseMenu.GamePaused)
			{
				return false;
			}
			return !anchorPressed;
		}

		bool AnchoredToSpurring()
		{
			if (PauseMenu.GamePaused)
			{
				return false;
			}
			return spurPressed;
		}
		
		bool AnchoredToExhausted()
		{
			if (PauseMenu.GamePaused)
			{
				return false;
			}
			return (currentStamina <= 0.0f);
		}
		
		/// <summary>
		/// Unlocking means a Buck callback during the spur marks a fall. Clearing spurPressed stops
		/// a held button from re-entering Spurring after the return to Normal.
		/// </summary>
		void SpurringEnter()
		{
			lockedToSaddle = false;
			StartAnimationByName("Spur");
			
			spurringWindowCanOpen = false;
			ChangeExpression(links.headNormal);
			
			SetInterpolate(false);
			
			earnsScoreGrants = true;
			
			spurPressed = false;
		}
		
		void SpurringUpdate()
		{
			RecoverStamina();
		}
		
		void SpurringLateUpdate()
		{
		}
		
		void SpurringExit()
		{
			spurringWindowOpen = false;
		}
		
		bool SpurringToTricking()
		{
			return false;
		}
		
		/// <summary>
		/// animFinished is set by LateUpdate once the Spur animation has returned the animator to
		/// Normal.
		/// </summary>
		bool SpurringToNormal()
		{
			if (PauseMenu.GamePaused)
			{
				return false;
			}
			return animFinished;
		}
		
		bool SpurringToAnchored()
		{
			if (PauseMenu.GamePaused)
			{
				return false;
			}
			return anchorPressed;
		}
		
		bool SpurringToDetached()
		{
			if (PauseMenu.GamePaused)
			{
				return false;
			}
			return hasFallen || isInLongBuck;
		}

		/// <summary>
		/// Exhausted lasts balanceLookup seconds of not holding anchor, with the off-balance
		/// animation playing.
		/// </summary>
		void ExhaustedEnter()
		{
			exhaustedTimer = balanceLookup[balance-1];
			spurringWindowCanOpen = false;
			
			lockedToSaddle = false;
			
			match.SendMessage("TimeScale", 1.0f);
			
			anim.enabled = false;
			StartAnimationByName("Rider_OffBalance");
			
			ChangeExpression(links.headPanic);
			
			followSaddle = true;
			
			earnsScoreGrants = false;
		}
		
		/// <summary>
		/// The timer pauses while anchor is held. Stamina is pinned at 0, so DetachedToAnchored
		/// cannot fire from a detach that starts here.
		/// </summary>
		void ExhaustedUpdate()
		{
			if (!PauseMenu.GamePaused && !anchorPressed)
			{
				exhaustedTimer -= Time.deltaTime;
			}
			currentStamina = 0.0f;
		}
		
		void ExhaustedExit()
		{
			StartAnimationByName("Normal");
		}
		
		/// <summary>
		/// Leaving on time also refills 25% of maximum stamina; with a maximum of 8 the rider
		/// returns with 2.
		/// </summary>
		bool ExhaustedToNormal()
		{
			if (PauseMenu.GamePaused)
			{
				return false;
			}
			bool overTime = exhaustedTimer <= 0.0f;
			if (overTime)
			{
				currentStamina = staminaLookup[stamina-1] * 0.25f;
			}
			return overTime;
		}
		
		bool ExhaustedToDetached()
		{
			if (PauseMenu.GamePaused)
			{
				return false;
			}
			return hasFallen || isInLongBuck;
		}

		/// <summary>
		/// Detaching slows the match to 0.4 with physics affected, starts a reflexes-based window
		/// for re-anchoring, releases the follower to physics and disables pausing until exit.
		/// </summary>
		void DetachedEnter()
		{
			animFinished = true;
			anim.enabled = false;
			
			detachedToFallTimer = reflexesLookup[reflexes-1];
			
			spurringWindowCanOpen = false;
			
			// Locked here so a Buck callback cannot flag another fall during the window.
			MatchHandler.TimeScaleAffectsPhysics = true;
			match.SendMessage("TimeScale", 0.4f);
			match.SendMessage("RiderDetach");
			
			lockedToSaddle = true;
			
			LimitSpeed(links.riderBody);
			
			ChangeExpression(links.headPanic);
			
			followSaddle = false;
			
			SetInterpolate(true);
			
			earnsScoreGrants = false;
			
			HUD.PauseEnabled = false;
		}
		
		void DetachedUpdate()
		{
			detachedToFallTimer -= Time.deltaTime;
		}
		
		void DetachedExit()
		{
			HUD.PauseEnabled = true;
		}
		
		bool DetachedToFalling()
		{
			if (PauseMenu.GamePaused)
			{
				return false;
			}
			if (detachedToFallTimer <= 0.0f)
			{
				return true;
			}
			return false;
		}
		
		bool DetachedToAnchored()
		{
			if (PauseMenu.GamePaused)
			{
				return false;
			}
			// Re-anchoring needs stamina above 0 as well as the button.
			return (currentStamina > 0.0f) && anchorPressed;
		}
		
		float detachedToFallTimer;
		float returnToFullSpeedTimer;
		float collidererEnableTimer;
		bool  inFallenState;
		/// <summary>
		/// Breaks and loosens the configured joints so the rider ragdolls, removes HUD input and
		/// stops the game timer.
		/// </summary>
		void FallingEnter()
		{
		 inFallenState = true;
		 
			foreach (Joint j in links.jointsToBreakOnFall)
			{
				Destroy(j);
			}
			foreach (HingeJoint j in links.jointsToLoosenOnFall)
			{
				j.useSpring = false;
			}
			
			
			HUD.OnAnchorEvent -= OnAnchorInput;
			HUD.OnSpurEvent -= OnSpurInput;
			
			returnToFullSpeedTimer = 1.0f;
			
			HUD.gameTimer.StopTimer();
			
			
			fallenTimer = TIME_TO_FALL;
			
			// Hide the HUD during falling
			if (hud != null)
			{
				hud.GetComponent<HUD>().ShowInputs(false,false, false);
			}
			
			RecurseZForceToLayer(links.riderBody, "RiderNear");
			
			spurringWindowCanOpen = false;
			
			lockedToSaddle = true;
			
			followSaddle = false;
			
			// The object named "Colliderer" gets its collider enabled 0.5 seconds into the fall,
			// in FallingUpdate.
			collidererEnableTimer = 0.5f;
			
			ChangeExpression(links.headPanic);
			
			match.SendMessage("RiderFalling");
			
			GameObject snap = Instantiate(snapPrefab_Bucked, links.riderRoot.position, Quaternion.identity) as GameObject;
			Destroy(snap, 1.0f);
			
			// Range(0,4) == 0 loses the hat 1 time in 4; otherwise the hat hinge gets a break
			// torque of 0.2, so physics may still knock it off.
			if (Random.Range(0,4) == 0)
			{
				LoseHat();
			}
			else
			{
				links.hat.GetComponent<HingeJoint>().breakTorque = 0.2f;
			}
			
			if (!isVisible)
			{
				Reappear();
			}
			
			SetInterpolate(true);
			
			earnsScoreGrants = false;
			
			CrowdManager.PlayEmote("bad");
			
			RiderSFX rSFX = _riderSFX.GetComponent<RiderSFX>();
			rSFX.sfxEnabled = true;
		}
		
		/// <summary>
		/// Runs the fall timers. After 1 second the time scale returns to 1, and the collider turns
		/// on after 0.5 seconds.
		/// </summary>
		void FallingUpdate()
		{
			DrainStamina();
		
			fallenTimer -= Time.deltaTime;
			
			if (collidererEnableTimer > 0.0f)
			{
				collidererEnableTimer -= Time.deltaTime;
				
				if (collidererEnableTimer <= 0.0f)
				{
					GameObject.Find("Colliderer").collider.enabled = true;
				}
			}
			
			if (returnToFullSpeedTimer > 0.0f)
			{
				returnToFullSpeedTimer -= Time.deltaTime;
				
				if (returnToFullSpeedTimer <= 0.0f)
				{
					MatchHandler.TimeScaleAffectsPhysics = true;
					match.SendMessage("TimeScale", 1.0f);
				}
			}
			
			if (pitchShiftTimer > 0.0f)
			{
				pitchShiftTimer -= Time.deltaTime;
				// Pitch ramps linearly from 1 to 0; with 0.625 of 1.25 seconds left, t is 0.5 and
				// pitch is 0.5.
				float amt = Mathf.Lerp(1.0f, 0.0f, 1.0f - (pitchShiftTimer / PITCH_SHIFT_TIME));
				
				App.MusicManager.SetPitch(amt);
			}
		}
		
		/// <summary>
		/// Moves to Fallen after TIME_TO_FALL seconds of unpaused Falling.
		/// </summary>
		bool FallingToFallen()
		{
			if (PauseMenu.GamePaused)
			{
				return false;
			}
			return (fallenTimer <= 0.0f);
		}
		
		/// <summary>
		/// Tells the match the rider has landed; the rider stays unfollowed and locked.
		/// </summary>
		void FallenEnter()
		{
			DrainStamina();
			
			match.SendMessage("RiderFallen");
			spurringWindowCanOpen = false;
			lockedToSaddle = true;
			followSaddle = false;
			
			SetInterpolate(true);
			
			earnsScoreGrants = false;
		}
		
		/// <summary>
		/// Removes HUD input and locks the rider so buck callbacks can't mark a fall. The closing
		/// tutorial message shows only at spur tutorial phase 2.
		/// </summary>
		void WinEnter()
		{
			HUD.OnAnchorEvent -= OnAnchorInput;
			HUD.OnSpurEvent -= OnSpurInput;
			
			ChangeExpression(links.headNormal);
			reactionTimer = 0.0f;
			followSaddle = true;
			lockedToSaddle = true;
			
			
			if (!PlayerProfile.eightSecondsTutorialComplete && TutorialPopup.spurTutorialPhase == 2)
			{
				TutorialPopup.Show("That's it!  <color=#ae2b32ff>HANG ON</color> when he kicks,"
					+"\nand <color=#ae2b32ff>SPUR</color> to keep your stamina high!", TutorialPopup.AlignMode.CENTER, -1.0f, false);
			}
			
			SetInterpolate(false);
			
			earnsScoreGrants = false;
		}
	}
}
