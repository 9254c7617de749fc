using UnityEngine;
using GALBEVIA.BullRide;
using GALBEVIA.FrontEnd;
using Lib.UnityUtils;

namespace Host
{
    /// <summary>
    /// The ride scenes: "Bull Ride" (the arena in world units: its camera shows 25.6 x 14.4
    /// units and follows the rider), "Environment" (the venue backdrop, loaded by its script) and
    /// "HUD" (in pixels with its own camera, kept above the arena at y 1000: buttons test a tap
    /// against every camera, and the arena camera must never see a HUD button).
    /// </summary>
    public static class RideScenes
    {
        public const float HUD_Y = 1000;

        public static void Build(string name)
        {
            switch (name)
            {
                case "Bull Ride":
                    BuildBullRide();
                    break;
                case "HUD":
                    BuildHud();
                    break;
                default: // "Environment"
                    Scenes.Make(name, null, 0, 0).AddComponent<Environment>();
                    break;
            }
        }

        public static void RegisterPrefabs()
        {
            RidePrefabs.Register();
        }

        static void BuildBullRide()
        {
            GameObject root = Scenes.Make("Bull Ride", null, 0, 0);
            Transform r = root.transform;
            root.AddComponent<BullRide>();

            Camera camera = Scenes.MakeCamera(r, 0, 0);
            camera.orthographicSize = 7.2f;
            camera.gameObject.AddComponent<FollowCam>().trackX = true;
            Transform cam = camera.transform;

            GameObject matchObject = Scenes.Make("MatchHandler", r, 0, 0);
            MatchHandler match = matchObject.AddComponent<MatchHandler>();
            matchObject.AddComponent<UnitySM>();
            match.darkenerPrefab = RidePrefabs.Darkener;
            match.pipPrefab = RidePrefabs.Pip;
            match.fadeToBlack = Scenes.MakeSprite("Fade To Black", cam, 0, 0, 1).AddComponent<FadeToBlack>();
            match.fadeToBlack.sprite = match.fadeToBlack.GetComponent<SpriteRenderer>();
            match.rider = BuildRider(r);
            Scenes.Make("SaddleFollower", r, 0, 1.5f).AddComponent<Rigidbody>();

            // Banners in front of the darkener (which sits at z 10 under the camera).
            RoundPopup popup = Scenes.MakeSprite("Round Popup", cam, 0, 3, 5).AddComponent<RoundPopup>();
            popup.roundText = Scenes.MakeText("text", popup.transform, 0, 0, -0.1f);

            Jumbotron jumbotron = Scenes.MakeSprite("Jumbotron", cam, 0, 1, 5).AddComponent<Jumbotron>();
            Transform j = jumbotron.transform;
            jumbotron.roundText = Scenes.MakeText("round", j, 0, 2.5f, -0.1f);
            jumbotron.resultText = Scenes.MakeText("result", j, 0, 1, -0.1f);
            TextMesh hint = Scenes.MakeText("hint", j, 0, -1.5f, -0.1f);
            hint.gameObject.AddComponent<TextWrap>();
            jumbotron.hint = hint.gameObject.AddComponent<Hints>();
        }

        // The rider: its skin is loaded under it; stat lookups are indexed by stat level 1 to 11.
        static RiderScript BuildRider(Transform parent)
        {
            GameObject go = Scenes.Make("Rider", parent, 0, 0);
            RiderScript rider = go.AddComponent<RiderScript>();
            go.AddComponent<UnitySM>();
            rider.shadow = Scenes.MakeSprite("Shadow", go.transform, 0, -4).GetComponent<SpriteRenderer>();
            rider.snapPrefab_Bucked = RidePrefabs.SnapBucked;
            rider.snapPrefab_Success = RidePrefabs.SnapSuccess;
            rider.staminaLookup = Levels(3f, 0.2f);     // seconds of grip
            rider.recoveryLookup = Levels(1f, 0.1f);    // stamina back per second
            rider.balanceLookup = Levels(2f, -0.1f);    // seconds off balance when exhausted
            rider.spurLookup = Levels(0.5f, 0.05f);     // stamina back per spur
            rider.styleLookup = Levels(1f, -0.05f);     // spacing of score grants
            rider.reflexesLookup = Levels(0.3f, 0.03f); // seconds to catch the saddle again
            return rider;
        }

        static float[] Levels(float first, float step)
        {
            float[] values = new float[11];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = first + step * i;
            }
            return values;
        }

        static void BuildHud()
        {
            GameObject root = Scenes.Make("HUD", null, 0, HUD_Y);
            Transform r = root.transform;
            HUD hud = root.AddComponent<HUD>();
            Camera camera = Scenes.Make("HUD Camera", r, 0, 0, -10).AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 360;

            // Grip bottom right, spur bottom left; the pressed sprites replace them while held.
            MakeInput("Button Anchor", r, camera, AlignToScreen.AlignMode.BOTTOM_RIGHT, -150);
            MakeInput("Button Spur", r, camera, AlignToScreen.AlignMode.BOTTOM_LEFT, 150);

            GameObject bar = Scenes.MakeSprite("Stamina Bar", r, -300, 310);
            bar.AddComponent<StaminaBarScript>().fill = Scenes.MakeSprite("Fill", bar.transform, 0, 0, -0.1f).transform;
            Scenes.MakeSprite("Score Box", r, 500, 310);
            Transform timerBox = Scenes.MakeSprite("Timer Box", r, 0, 310).transform;
            Scenes.MakeText("Timer Text", timerBox, 0, 0, -0.1f).gameObject.AddComponent<TimerScript>();

            hud._pauseButton = Scenes.MakeButton("Pause Button", r, -580, 310, 100, 80, -1);
            PauseMenu menu = Scenes.MakeSprite("Pause Menu", r, 0, 0, -5).AddComponent<PauseMenu>();
            menu.continueButton = Scenes.MakeButton("Continue", menu.transform, 0, 40, 260, 80, -0.1f);
            menu.quitButton = Scenes.MakeButton("Quit", menu.transform, 0, -80, 260, 80, -0.1f);
            hud._pauseMenu = menu;

            // The pop-up's offsets are small world units (side 3, y -0.5): its holder's scale turns
            // them into pixels.
            GameObject holder = Scenes.Make("Tutorial", r, 0, 0, -4);
            holder.transform.localScale = new Vector3(100, 100, 1);
            TutorialPopup tutorial = Scenes.MakeSprite("Tutorial Popup", holder.transform, 0, 0).AddComponent<TutorialPopup>();
            tutorial.text = Scenes.MakeText("text", tutorial.transform, 0, 0, -0.1f);
        }

        static void MakeInput(string name, Transform parent, Camera camera, AlignToScreen.AlignMode mode, float x)
        {
            float localX = mode == AlignToScreen.AlignMode.BOTTOM_RIGHT ? 640 + x : x - 640;
            AlignToScreen align = Scenes.MakeSprite(name, parent, localX, -240).AddComponent<AlignToScreen>();
            align.alignMode = mode;
            align.pixelOffset = new Vector3(x, 120, 0);
            align.cameraToUse = camera;
            Scenes.MakeSprite(name + " Pressed", parent, localX, -240).SetActive(false);
        }
    }
}
