/*
 * Tests the game's small scene components one at a time on GameObjects built in code, stepping the
 * engine with Frames, Seconds and EngineHost.Step or Run before checking positions, colours,
 * enabled flags and destruction. Cam's camera makes screen anchors assertable as plain world
 * numbers. Two theories choose their branch by input: one loads Event Select locked or unlocked,
 * one seeds Random so each seed yields one sparkler routine.
 */
using System.Collections.Generic;
using System.Linq;
using GALBEVIA.BullRide;
using GALBEVIA.FrontEnd;
using Lib;
using Lib.UnityUtils;
using UnityEngine;
using Xunit;

public class ComponentTests : GameTest
{
    /// <summary>
    /// Parents first and positions after, so x, y and z are world coordinates even under a moved
    /// parent; with no parent the object sits at the root.
    /// </summary>
    static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    static SpriteRenderer Sprite(string name, Transform parent = null)
    {
        return Go(name, parent).AddComponent<SpriteRenderer>();
    }

    // Orthographic, size 360 at (0, 0): one world unit per pixel of the 1280 x 720 screen.
    static Camera Cam()
    {
        Camera cam = Go("cam", null, 0, 0, -10).AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 360;
        return cam;
    }

    static void Near(float expected, float actual, string what = "")
    {
        Assert.True(Mathf.Abs(expected - actual) < 0.01f, what + ": expected " + expected + ", got " + actual);
    }

    [Fact]
    public void AlignToScreenPinsEveryAnchor()
    {
        Cam();
        AlignToScreen align = Go("ui").AddComponent<AlignToScreen>();
        align.pixelOffset = new Vector3(10, 20, 0);
        align.worldOffset = new Vector3(1, 2, 0);
        // Screen anchors per mode; the *_ONLY modes keep the object's own screen x or y (740, 410).
        int[] sx = { 0, 640, 1280, 0, 640, 1280, 0, 640, 1280, 740, 740, 0, 1280 };
        int[] sy = { 720, 720, 720, 360, 360, 360, 0, 0, 0, 720, 0, 410, 410 };
        // Casting m to AlignMode ties both arrays to the enum's order; each pass puts the object
        // back at (100, 50, 5) before the frame in which it realigns.
        for (int m = 0; m < sx.Length; m++)
        {
            align.alignMode = (AlignToScreen.AlignMode)m;
            align.transform.position = new Vector3(100, 50, 5);
            Frames(1);
            Vector3 p = align.transform.position;
            // Expected world x is the screen anchor plus the pixel offset, less half the screen,
            // plus the world offset: mode 0 gives 0 + 10 - 640 + 1 = -629, and z keeps its 5.
            Near(sx[m] + 10 - 640 + 1, p.x, align.alignMode + " x");
            Near(sy[m] + 20 - 360 + 2, p.y, align.alignMode + " y");
            Near(5, p.z, align.alignMode + " z");
        }
    }

    [Fact]
    public void FollowCamClampsTrackedAxesAndVenueCap()
    {
        GameObject target = Go("target");
        FollowCam follow = Cam().gameObject.AddComponent<FollowCam>();
        follow.trackX = follow.trackY = true;
        follow.min = new Vector3(-100, -50, 0);
        follow.max = new Vector3(100, 200, 0);
        follow.MakeTarget(target);
        // Rows are target x, y then expected camera x, y: the first lies inside min and max, the
        // other two are clamped to the corners, and the camera keeps its z of -10.
        float[,] cases = { { 30, 40, 30, 40 }, { -300, -80, -100, -50 }, { 300, 500, 100, 200 } };
        for (int i = 0; i < 3; i++)
        {
            target.transform.position = new Vector3(cases[i, 0], cases[i, 1], 7);
            Frames(1);
            Assert.Equal(new Vector3(cases[i, 2], cases[i, 3], -10), follow.transform.position);
        }

        // The override removes itself after one frame (venue == null uses the engine's
        // destroyed-object comparison), yet its y cap of 120 stays on the camera.
        WorldCamOverrides venue = Go("venue").AddComponent<WorldCamOverrides>();
        venue.maxYOverride = 120;
        Frames(1);
        Assert.True(venue == null);
        Assert.Equal(120, follow.transform.position.y);
        target.transform.position = new Vector3(0, 60, 0);
        Frames(1);
        Assert.Equal(60, follow.transform.position.y);
    }

    [Fact]
    public void ParallaxLayersScrollByTheirSpeed()
    {
        Camera cam = Cam();
        // world, left at its defaults, stays put; far moves with the camera by one minus its speed
        // per axis: a camera move of (100, 40) gives (10 + 100 * 0.5, 20 + 40 * 1) = (60, 60).
        ParallaxLayer world = Go("world", null, 10, 20, 5).AddComponent<ParallaxLayer>();
        ParallaxLayer far = Go("far", null, 10, 20, 5).AddComponent<ParallaxLayer>();
        far.horizontalSpeed = 0.5f;
        far.verticalSpeed = 0;
        Frames(1);
        cam.transform.position = new Vector3(100, 40, -10);
        Frames(1);
        Assert.Equal(new Vector3(10, 20, 5), world.transform.position);
        Assert.Equal(new Vector3(60, 60, 5), far.transform.position);
    }

    [Fact]
    public void OrthoCamSizeClampsHeightThenWidth()
    {
        // Height over the max, under the min, in range, and a width past maxWidth.
        int[,] screens = { { 2048, 1536 }, { 800, 480 }, { 960, 700 }, { 1920, 1080 } };
        // In range the size is half the screen height (700 gives 350); 1536 and 480 hit the 384
        // and 320 height caps, and 1920 x 1080 ends at 319.5, under the 320 floor, so the width
        // clamp comes after the height one and wins.
        float[] sizes = { 384, 320, 350, 319.5f };
        for (int i = 0; i < sizes.Length; i++)
        {
            Screen.width = screens[i, 0];
            Screen.height = screens[i, 1];
            GameObject go = Go("cam" + i);
            Camera cam = go.AddComponent<Camera>();
            go.AddComponent<OrthoCamSize>();
            Frames(1);
            Near(sizes[i], cam.orthographicSize, screens[i, 0] + "x" + screens[i, 1]);
        }
    }

    [Fact]
    public void FramesPerSecondShowsRateInColour()
    {
        FramesPerSecond bare = Go("bare").AddComponent<FramesPerSecond>();
        GameObject go = Go("fps");
        GUIText text = go.AddComponent<GUIText>();
        go.AddComponent<FramesPerSecond>();
        Frames(1);
        Assert.False(bare.enabled);

        float[] rates = { 40, 20, 5 };
        string[] shown = { "40.00 FPS", "20.00 FPS", "5.00 FPS" };
        Color[] colours = { Color.green, Color.yellow, Color.red };
        for (int i = 0; i < rates.Length; i++)
        {
            // Runs about 1.5 s of equal frames per rate, e.g. 60 frames of 1/40 s for 40 FPS and 7
            // of 0.2 s for 5, before the text is read.
            EngineHost.Run((int)(rates[i] * 1.5f), 1 / rates[i]);
            Assert.Equal(shown[i], text.text);
            Assert.Equal(colours[i], text.material.color);
        }
    }

    [Fact]
    public void SpriteFlipbookShowsOneFrameAtATimeAndWraps()
    {
        SpriteFlipbook book = Go("book").AddComponent<SpriteFlipbook>();
        // At 2 frames per second each sprite holds 0.5 s, so 0.25 s steps show each twice: times
        // 0.25 to 1.5 read 0, 1, 1, 2, 2 and then wrap to 0.
        book.framesPerSecond = 2;
        book.frames = new[] { Sprite("a", book.transform), Sprite("b", book.transform), Sprite("c", book.transform) };
        string shown = "";
        for (int i = 0; i < 6; i++)
        {
            EngineHost.Step(0.25f);
            Assert.Equal(1, book.frames.Count(f => f.enabled));
            shown += System.Array.FindIndex(book.frames, f => f.enabled);
        }
        Assert.Equal("011220", shown);
    }

    [Fact]
    public void TintAndLayerReachEveryDescendant()
    {
        SpriteRenderer root = Sprite("root");
        Transform plain = Go("plain", root.transform).transform;
        SpriteRenderer[] sprites = { root, Sprite("deep", plain), Sprite("child", root.transform) };
        SpriteTintChildren tint = root.gameObject.AddComponent<SpriteTintChildren>();
        tint.tintColor = Color.red;
        Frames(1);
        Assert.All(sprites, s => Assert.Equal(Color.red, s.color));
        // Without onUpdate the tint is applied once, on the first frame; a later colour reaches
        // the sprites only after onUpdate is set.
        tint.tintColor = Color.green;
        Frames(1);
        Assert.All(sprites, s => Assert.Equal(Color.red, s.color));
        tint.onUpdate = true;
        Frames(1);
        Assert.All(sprites, s => Assert.Equal(Color.green, s.color));

        root.gameObject.SetLayerRecursively(8);
        Assert.All(new[] { root.gameObject, plain.gameObject, sprites[1].gameObject, sprites[2].gameObject },
            g => Assert.Equal(8, g.layer));
    }

    [Fact]
    public void OneShotComponentsApplyAndRemoveThemselves()
    {
        // Both components remove themselves after the first frame: ParticleSortingLayer once it
        // has set the particle renderer's layer, DestroyAfterTime leaving its object to go at 0.5
        // s, checked at 0.4 and 0.6 s.
        ParticleSortingLayer sorting = Go("sparks").AddComponent<ParticleSortingLayer>();
        sorting.sortingLayerName = "FX";
        sorting.sortingLayerOrder = 5;
        GameObject sparks = sorting.gameObject;
        GameObject doomed = Go("doomed");
        DestroyAfterTime timer = doomed.AddComponent<DestroyAfterTime>();
        timer.time = 0.5f;
        Frames(1);
        Assert.True(sorting == null);
        Assert.Equal("FX", sparks.particleSystem.renderer.sortingLayerName);
        Assert.Equal(5, sparks.particleSystem.renderer.sortingOrder);
        Assert.True(timer == null);
        Seconds(0.4f);
        Assert.True(doomed != null);
        Seconds(0.2f);
        Assert.True(doomed == null);
    }

    [Fact]
    public void FadersMoveSpriteAlphaAtTheirSpeed()
    {
        FadeToBlack fade = Go("fade").AddComponent<FadeToBlack>();
        fade.sprite = fade.gameObject.AddComponent<SpriteRenderer>();
        SpriteRenderer dark = Sprite("dark");
        dark.gameObject.AddComponent<DarkenerScript>();
        Frames(1);
        Assert.Equal(new Color(0, 0, 0, 1), fade.sprite.color);
        Seconds(0.5f);
        Near(0.53f, dark.color.a, "darkener");
        Assert.Equal(1, fade.sprite.color.a);

        // FadeIn and FadeOut are reached by SendMessage name; at the default speed alpha moves 1
        // per second (0.5 after 0.5 s, 0 by 1.5 s), and fadeSpeed 2 doubles that, so 0.2 s of
        // FadeOut from 0 gives 0.4.
        fade.SendMessage("FadeIn");
        Seconds(0.5f);
        Near(0.5f, fade.sprite.color.a, "fade in");
        Seconds(1);
        Assert.Equal(0, fade.sprite.color.a);
        Assert.Equal(new Color(0, 0, 0, 1), dark.color);
        fade.fadeSpeed = 2;
        fade.SendMessage("FadeOut");
        Seconds(0.2f);
        Near(0.4f, fade.sprite.color.a, "fade out");
    }

    [Fact]
    public void ScreenBGFadesToItsCapAndHidesWhenOut()
    {
        // ScreenBG starts clear; FadeIn raises alpha about 2 per second (0.4 after 0.2 s) up to a
        // 0.73 cap, and FadeOut lowers it at that rate (0.73 - 0.4 = 0.33) and deactivates the
        // object once faded out.
        SpriteRenderer sprite = Sprite("dim");
        ScreenBG dim = sprite.gameObject.AddComponent<ScreenBG>();
        Frames(1);
        Assert.Equal(Color.clear, sprite.color);
        dim.FadeIn();
        Seconds(0.2f);
        Near(0.4f, sprite.color.a, "fading in");
        Seconds(1);
        Assert.Equal(0.73f, sprite.color.a);
        dim.FadeOut();
        Seconds(0.2f);
        Near(0.33f, sprite.color.a, "fading out");
        Assert.True(dim.gameObject.activeSelf);
        Seconds(0.5f);
        Assert.False(dim.gameObject.activeSelf);

        // Three frames of FadeIn reach about 0.2; FadeOut(false) skips the fade, hiding the object
        // and clearing the colour at once.
        dim.FadeIn();
        Frames(3);
        Near(0.2f, sprite.color.a, "again");
        dim.FadeOut(false);
        Assert.False(dim.gameObject.activeSelf);
        Assert.Equal(Color.clear, sprite.color);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void VenueDecorationsHoldStillWhileLocked(bool locked)
    {
        // LOCK_EVENTS is set before the scene loads; over 60 frames a locked venue must never
        // animate its flag, spotlight or lights, and an unlocked one must animate all three.
        EventSelect.LOCK_EVENTS = locked;
        EngineHost.LoadFirstScene("Event Select");
        SpriteRenderer[] flag = Find("Event Select/venues/slot6/brazil/flag").GetComponentsInChildren<SpriteRenderer>();
        Transform spot = Find("Event Select/venues/slot5/flint_world/spotlight").transform;
        SpriteRenderer[] lights = Find("Event Select/venues/slot4/iron_cowboy/lights").GetComponentsInChildren<SpriteRenderer>();
        bool waved = false, swung = false, lit = false;
        for (int i = 0; i < 60; i++)
        {
            Frames(1);
            // The flag has waved once its first sprite turns off or another turns on, the
            // spotlight once its up vector tilts off vertical.
            waved |= !flag[0].enabled || flag[1].enabled || flag[2].enabled;
            swung |= Mathf.Abs(spot.up.x) > 0.01f;
            lit |= lights[0].enabled || lights[1].enabled;
        }
        Assert.Equal(!locked, waved);
        Assert.Equal(!locked, swung);
        Assert.Equal(!locked, lit);
    }

    // Seeds that pick each routine; four sparklers, one pattern per change of state.
    [Theory]
    [InlineData(1, "0000 1111 0000")]
    [InlineData(0, "0000 1010 0000 0101 0000 1010 0000 0101 0000 1010 0000 0101 0000 1010 0000")]
    [InlineData(7, "0000 1000 1100 0100 0110 0010 0011 0001 0000")]
    [InlineData(5, "0000 0001 0011 0010 0110 0100 1100 1000 0000")]
    public void WorldFinalsSparklersRunOneRoutineThenRest(int seed, string expected)
    {
        Random.seed = seed;
        WorldFinalsSparklers show = Go("sparklers").AddComponent<WorldFinalsSparklers>();
        show.sparklers = new ParticleSystem[4];
        for (int i = 0; i < 4; i++)
        {
            show.sparklers[i] = Go("s" + i, show.transform).AddComponent<ParticleSystem>();
        }
        List<string> seen = new List<string>();
        int firstOn = -1;
        // 144 frames cover the routine and the rest after it, hence every expected run ends on
        // 0000; a pattern is logged only when it differs from the last one.
        for (int f = 0; f < 144; f++)
        {
            Frames(1);
            string now = string.Concat(show.sparklers.Select(p => p.enableEmission ? "1" : "0"));
            if (seen.Count == 0 || seen[seen.Count - 1] != now)
            {
                seen.Add(now);
            }
            if (firstOn < 0 && now != "0000")
            {
                firstOn = f;
            }
        }
        Assert.Equal(expected, string.Join(" ", seen));
        Assert.InRange(firstOn, 29, 31);
    }

    class SpurProbe : MonoBehaviour
    {
        public string calls = "";
        void OpenSpurringWindow() { calls += "open "; }
        void CloseSpurringWindow() { calls += "close"; }
    }

    [Fact]
    public void BullAnimEventsForwardSpurWindowToRider()
    {
        // The spur messages sent to the bull must reach this probe on the object named Rider, in
        // the order sent.
        SpurProbe rider = Go("Rider").AddComponent<SpurProbe>();
        GameObject bull = Go("bull");
        bull.AddComponent<BullAnimEvents>();
        bull.SendMessage("OpenSpurringWindow");
        bull.SendMessage("CloseSpurringWindow");
        Assert.Equal("open close", rider.calls);
    }
}
