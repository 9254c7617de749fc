using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Spine;
using GALBEVIA;
using GALBEVIA.BullRide;
using GALBEVIA.FrontEnd;

namespace Host
{
    /// <summary>
    /// Placeholder prefabs for the Resources paths the ride scripts load: a bull per bull and
    /// difficulty of the event data (and the tutorial Angus variants), the rider skins with their
    /// animator controllers, gear pieces, venue backdrops (World Finals' with its sparklers), and
    /// the darkener, pip and snap prefabs the ride scene points at. The ride is in world units
    /// (the stage is 24 wide).
    /// </summary>
    static class RidePrefabs
    {
        static readonly string[] GEAR_DIRS = new string[] { "Hats", "Boots", "Gloves", "Outfits", "Chaps" };

        public static GameObject Darkener;
        public static GameObject Pip;
        public static GameObject SnapBucked;
        public static GameObject SnapSuccess;

        public static void Register()
        {
            JSONNode eventData = JSON.Parse(Resources.Load<TextAsset>("eventData").text);
            HashSet<string> bulls = new HashSet<string>();
            foreach (JSONNode ev in eventData["events"].AsArray)
            {
                foreach (JSONNode match in ev["matches"].AsArray)
                {
                    bulls.Add(match["bull"].Value + "_" + match["difficulty"].Value);
                }
            }
            foreach (string path in bulls)
            {
                string bullID = path.Substring(0, path.IndexOf('_'));
                RegisterBull(path, bullID, new int[0]);
                if (bullID == "angus")
                {
                    // Tutorial rides: a trot then the first buck; the spur ride opens with a spur.
                    RegisterBull(path + "_GRIP", bullID, new int[] { -1, 0 });
                    RegisterBull(path + "_SPUR", bullID, new int[] { -2 });
                }
            }

            foreach (string skin in ProShop.RIDER_SKINS)
            {
                RegisterRider(skin, skin == "Kira" || skin == "Fynballa" ? "Female" : "Male");
            }
            for (int c = 0; c < GEAR_DIRS.Length; c++)
            {
                for (int i = 0; i < GearDB.GetGearCount((GearDB.Category)c); i++)
                {
                    EngineHost.CreatePrefab("Equipment/" + GEAR_DIRS[c] + "/" + GearDB.GetGearInfoByIndex((GearDB.Category)c, i).id);
                }
            }

            // The state fair is the backdrop of every event without its own.
            Scenes.MakeSprite("backdrop", EngineHost.CreatePrefab("Environments/state_fair").transform, 0, 2, 20);
            Scenes.MakeSprite("backdrop", EngineHost.CreatePrefab("Environments/" + EventID.ROCK_BAR).transform, 0, 2, 20);
            // The World Finals stage has a row of sparklers that WorldFinalsSparklers lights.
            GameObject finals = EngineHost.CreatePrefab("Environments/" + EventID.WORLD_FINALS);
            Scenes.MakeSprite("backdrop", finals.transform, 0, 2, 20);
            ParticleSystem[] sparklers = new ParticleSystem[5];
            for (int i = 0; i < sparklers.Length; i++)
            {
                sparklers[i] = Scenes.Make("sparkler", finals.transform, -8 + 4 * i, 8, 19).AddComponent<ParticleSystem>();
            }
            finals.AddComponent<WorldFinalsSparklers>().sparklers = sparklers;

            Darkener = EngineHost.CreatePrefab("Darkener");
            Darkener.AddComponent<SpriteRenderer>();
            Darkener.AddComponent<DarkenerScript>();
            Pip = EngineHost.CreatePrefab("Pip");
            Pip.AddComponent<TextMesh>();
            Pip.AddComponent<DestroyAfterTime>();
            SnapBucked = EngineHost.CreatePrefab("Snap Bucked");
            SnapBucked.AddComponent<SpriteRenderer>();
            SnapSuccess = EngineHost.CreatePrefab("Snap Success");
            SnapSuccess.AddComponent<SpriteRenderer>();
        }

        /// <summary>
        /// "Bulls/&lt;path&gt;": a Spine bull whose data asset is named "&lt;id&gt; Data", its
        /// actions, the saddle the rider follows and the "Colliderer" the fall switches on.
        /// </summary>
        static void RegisterBull(string path, string bullID, int[] scriptedActions)
        {
            GameObject bull = EngineHost.CreatePrefab("Bulls/" + path);
            bull.AddComponent<SkeletonAnimation>().skeletonDataAsset = BullData(bullID);

            Transform controller = Scenes.Make("Controller", bull.transform, 0, 0).transform;
            Scenes.Make("Saddle", Scenes.Make("BoneFollower", controller, 0, 1.5f).transform, 0, 0).AddComponent<Rigidbody>();
            Scenes.Make("Fallofferer", Scenes.Make("Saddle", controller, 0, 1.5f).transform, 0, -1);
            GameObject colliderer = Scenes.Make("Colliderer", controller, 0, 0);
            colliderer.AddComponent<Collider>().enabled = false;
            colliderer.AddComponent<BullAnimEvents>();

            BullAI ai = bull.AddComponent<BullAI>();
            ai.colliderAnim = colliderer.AddComponent<Animator>();
            ai.scriptedActions = scriptedActions;
            // A trot after every buck or two, now and then a spur.
            ai.trotRateMin = 1;
            ai.trotRateMax = 2;
            ai.spurRateMin = 2;
            ai.spurRateMax = 4;
            Transform actions = Scenes.Make("Actions", bull.transform, 0, 0).transform;
            ai.trotActions = new BullAction[] { MakeAction(actions, "trot_1", 2, 0), MakeAction(actions, "trot_2", 1, 1) };
            ai.buckActions = new BullAction[] { MakeAction(actions, "buck_1", 0, 0),
                MakeAction(actions, bullID == "rango" ? "teleport_1" : "buck_2", 1, 0) };
            ai.spurActions = new BullAction[] { MakeAction(actions, "spur_1", 1, 0) };
            ai.turnActions = new BullAction[] { MakeAction(actions, "turn_1", 0, 0) };
            ai.forwardTrot = MakeAction(actions, "trot_forward", 3, 0);
            if (bullID == "angus")
            {
                // The training bull trots at half speed between his bucks.
                foreach (BullAction trot in ai.trotActions)
                {
                    trot.animSpeed = 0.5f;
                }
            }
        }

        static BullAction MakeAction(Transform actions, string anim, float forwardMove, float backwardMove)
        {
            BullAction action = Scenes.Make(anim, actions, 0, 0).AddComponent<BullAction>();
            action.bullAnim = anim;
            action.forwardMove = forwardMove;
            action.backwardMove = backwardMove;
            return action;
        }

        /// <summary>
        /// The bull's animations with the events the ride reacts to: "buck" (and a long buck
        /// between "buckStart" and "buckEnd"; Rango vanishes instead), "spur" opening the spur
        /// window and "flip" turning the bull round.
        /// </summary>
        static SkeletonDataAsset BullData(string bullID)
        {
            SkeletonData data = new SkeletonData();
            data.Animations.Add(MakeAnim("trot_1", 1f));
            data.Animations.Add(MakeAnim("trot_2", 1.2f));
            data.Animations.Add(MakeAnim("trot_forward", 1f));
            data.Animations.Add(MakeAnim("buck_1", 0.8f, "buck", 0.4f));
            data.Animations.Add(MakeAnim("buck_2", 1.2f, "buckStart", 0.1f, "buck", 0.6f, "buckEnd", 1f));
            data.Animations.Add(MakeAnim("teleport_1", 1.2f, "disappear", 0.4f, "reappear", 0.9f));
            data.Animations.Add(MakeAnim("spur_1", 1.2f, "spur", 0.3f));
            data.Animations.Add(MakeAnim("turn_1", 1f, "flip", 0.5f));
            SkeletonDataAsset asset = new SkeletonDataAsset();
            asset.name = bullID + " Data";
            asset.skeletonData = data;
            return asset;
        }

        // Events as name, time pairs.
        static Spine.Animation MakeAnim(string name, float duration, params object[] events)
        {
            EventTimeline timeline = new EventTimeline();
            for (int i = 0; i < events.Length; i += 2)
            {
                timeline.AddFrame((float)events[i + 1], new Spine.Event(new EventData((string)events[i])));
            }
            return new Spine.Animation(name, new List<Timeline> { timeline }, duration);
        }

        /// <summary>
        /// "Riders/&lt;skin&gt;": the skin root with its links and animator (controller
        /// "RiderControllers/Rider_Controller_&lt;suffix&gt;" with the spur clip), Rider_Root/Rider_Body hinged to the
        /// saddle, a head on a loose neck and a hat on its own hinge.
        /// </summary>
        static void RegisterRider(string skin, string suffix)
        {
            // A spur lands partway through its half-second clip, before the bull's next move,
            // and the rider is back in Normal after it.
            RuntimeAnimatorController controller = new RuntimeAnimatorController();
            controller.AddClip("Spur", 0.5f, "Normal", "SpurEvent", 0.25f);
            EngineHost.RegisterAsset("RiderControllers/Rider_Controller_" + suffix, controller);

            GameObject go = EngineHost.CreatePrefab("Riders/" + skin);
            go.AddComponent<Animator>();
            RiderLinks links = go.AddComponent<RiderLinks>();
            links.modelSuffix = suffix;
            links.riderRoot = Scenes.Make("Rider_Root", go.transform, 0, 0).transform;
            links.riderBody = Scenes.MakeSprite("Rider_Body", links.riderRoot, 0, 2.2f, -0.5f).transform;
            links.riderBody.gameObject.AddComponent<Rigidbody>();
            HingeJoint seat = links.riderBody.gameObject.AddComponent<HingeJoint>();
            GameObject head = Scenes.MakeSprite("Rider_Head", links.riderBody, 0, 0.8f);
            head.AddComponent<Rigidbody>();
            links.headSprite = head.GetComponent<SpriteRenderer>();
            links.hat = Scenes.MakeSprite("Rider_Hat", head.transform, 0, 0.4f).transform;
            links.hat.gameObject.AddComponent<HingeJoint>();
            links.headNormal = new Sprite();
            links.headAnchored = new Sprite();
            links.headPanic = new Sprite();
            links.connectionHinges = new HingeJoint[] { seat };
            links.jointsToBreakOnFall = new Joint[] { seat };
            links.jointsToLoosenOnFall = new HingeJoint[] { head.AddComponent<HingeJoint>() };
        }
    }
}
