/*
 * Runs SceneManager through xUnit tests and checks the exact order of lifecycle callbacks it
 * makes, then checks UnitySM state changes. The constructor reroutes EngineHost.SceneLoader so
 * that one-letter scene names create a GameObject carrying Probe. Probe's callbacks append to the
 * shared static Log. Expect compares that log with the calls a step should have made and clears
 * it. Frames advances the engine so queued scene commands run.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using App;
using UnityEngine;
using Xunit;

public class SceneManagerTests : GameTest
{
    /// <summary>
    /// Static so that Probe's overrides can reach it without a test instance; the constructor
    /// clears it because every test shares it.
    /// </summary>
    static readonly List<string> Log = new List<string>();

    // Root script of the test's one-letter scenes; "K" is kept (cached) when closed.
    class Probe : SceneScript
    {
        public override void Awake()
        {
            base.Awake();
            cache = name == "K";
        }

        /// <summary>
        /// Non-string or missing data becomes null and adds nothing, so a scene given no string
        /// logs "A data " with a trailing space.
        /// </summary>
        public override void OnData(object data) { Log.Add(name + " data " + (data as string)); }
        public override void OnShow() { Log.Add(name + " show"); }
        public override void OnHide() { Log.Add(name + " hide"); }
        public override void OnFocusGained() { Log.Add(name + " focus"); }
        public override void OnFocusLost() { Log.Add(name + " blur"); }
        public override void OnDataAdded(object data) { Log.Add(name + " added"); }
    }

    public SceneManagerTests()
    {
        Log.Clear();
        Action<string> host = EngineHost.SceneLoader;
        EngineHost.SceneLoader = name =>
        {
            if (name.Length == 1)
            {
                new GameObject(name).AddComponent<Probe>();
            }
            else
            {
                host(name);
            }
        };
    }

    /// <summary>
    /// Compares the whole sequence, order included, so one extra or missing callback fails the
    /// test.
    /// </summary>
    static void Expect(params string[] calls)
    {
        Assert.Equal(calls, Log);
        Log.Clear();
    }

    // SceneManager's own overlay options (a private type that only the data argument carries).
    static object Options(bool additive, bool exclusive)
    {
        // Finds the nested type by name with non-public binding; the first constructor argument is
        // passed as null and the two flags follow in order.
        Type type = typeof(SceneManager).GetNestedType("OverlayData", BindingFlags.NonPublic);
        return Activator.CreateInstance(type, null, additive, exclusive);
    }

    [Fact]
    public void ScreenOverlaySubScreenAndClose()
    {
        EngineHost.LoadFirstScene("A");
        SceneManager.Overlay("B", "hi");
        Frames(1);
        SceneManager.SubScreen("S");
        Frames(1);
        // A repeated SubScreen of a scene already showing adds nothing to the log, and a
        // sub-screen is active without being on the stack.
        SceneManager.SubScreen("S");
        Expect("A data ", "A show", "A blur", "B data hi", "B show", "S data ", "S show");
        Assert.True(SceneManager.IsSceneActive("S"));
        Assert.False(SceneManager.IsSceneInStack("S"));

        SceneManager.Close();
        SceneManager.Overlay("K");
        Frames(1);
        GameObject kept = Find("K");
        // Closing the cached K only deactivates its object, so the next Overlay of K reuses it at
        // once, before any frame, and still sends data and show.
        SceneManager.Close();
        Assert.False(kept.activeSelf);
        SceneManager.Overlay("K");
        Assert.True(kept.activeSelf);
        Expect("B hide", "A focus", "A blur", "K data ", "K show", "K hide", "A focus", "A blur", "K data ", "K show");

        // Replacing the screen hides everything open, top first (K, A, then S), and destroys A and
        // S before C loads.
        SceneManager.Screen("C", "go");
        Frames(1);
        Expect("K hide", "A hide", "S hide", "C data go", "C show");
        Assert.Null(GameObject.Find("A"));
        Assert.Null(GameObject.Find("S"));

        // With one screen left, Close asks the application to quit and keeps C on the stack.
        SceneManager.Close();
        Assert.True(Application.isQuitting);
        Assert.True(SceneManager.IsSceneInStack("C"));
    }

    [Fact]
    public void RequestsWaitInTheQueueWhileLoading()
    {
        EngineHost.LoadFirstScene("A");
        int finished = 0;
        SceneManager.onFinishedLoading += () => finished++;
        SceneManager.Screen("B");
        // All three requests are made before a frame runs, so they queue and run in order; the
        // finished event fires once for the whole queue.
        SceneManager.Overlay("C");
        SceneManager.Close();
        Assert.True(SceneManager.IsSceneInCommandQueue("C"));
        Assert.False(SceneManager.isFinishedLoading);
        Frames(3);
        Expect("A data ", "A show", "A hide", "B data ", "B show", "B blur", "C data ", "C show", "C hide", "B focus");
        Assert.True(SceneManager.isFinishedLoading);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void OverlayOptionsAndReset()
    {
        EngineHost.LoadFirstScene("A");
        SceneManager.Overlay("B");
        Frames(1);
        // Additive options on the overlay already showing deliver to the existing B through
        // OnDataAdded; the plain and exclusive requests that follow stay queued until each Close.
        SceneManager.Overlay("B", Options(true, false));
        SceneManager.Overlay("B", "again");
        SceneManager.Overlay("C", Options(false, true));
        Frames(2);
        Expect("A data ", "A show", "A blur", "B data ", "B show", "B added");

        SceneManager.Close();
        Frames(2);
        Expect("B hide", "A focus", "A blur", "B data again", "B show");
        SceneManager.Close();
        Frames(2);
        Expect("B hide", "A focus", "A blur", "C data ", "C show");

        GameObject first = Find("A");
        // Reset destroys A and loads a new A with the data; Unity's bool conversion makes first
        // false once its object is destroyed.
        SceneManager.Reset("fresh");
        Frames(1);
        Expect("C hide", "A hide", "A data fresh", "A show");
        Assert.False(first);
        Assert.True(SceneManager.IsSceneActive("A"));
        Assert.False(SceneManager.IsSceneInStack("C"));
    }
}

public class UnitySMTests : GameTest
{
    [Fact]
    public void LinksInOrderSetStateAtLateUpdateForceAtOnce()
    {
        List<string> log = new List<string>();
        UnitySM sm = new GameObject("sm").AddComponent<UnitySM>();
        foreach (string n in new[] { "idle", "ride", "fall" })
        {
            USMState s = sm.CreateState(n);
            s.OnEnter = () => log.Add("enter " + n);
            s.OnUpdate = () => log.Add("update " + n);
            s.OnExit = () => log.Add("exit " + n);
        }
        // Links are checked in the order added, so with both guards true idle moves to fall on its
        // first update.
        sm.GetState("idle").LinkTo("fall", () => true);
        sm.GetState("idle").LinkTo("ride", () => true);
        sm.GetState("ride").LinkTo("idle", () => false);
        sm.Begin("idle");
        Frames(1);
        Assert.Equal("fall", sm.GetStateName());
        Assert.Equal("idle", sm.GetLastStateName());

        // SetState only records a request for LateUpdate and a later call replaces it, so idle is
        // never re-entered and ride is entered at the end of the next frame.
        sm.SetState("idle");
        sm.SetState("ride");
        Assert.Equal("fall", sm.GetStateName());
        Frames(2);
        sm.ForceSetState("fall");
        Assert.Equal(new[] { "enter idle", "update idle", "exit idle", "enter fall", "update fall", "exit fall",
            "enter ride", "update ride", "exit ride", "enter fall" }, log);
    }

    [Fact]
    public void UnknownStatesLeaveTheMachineWhereItWas()
    {
        UnitySM sm = new GameObject("sm").AddComponent<UnitySM>();
        int entered = 0;
        sm.CreateState("a").OnEnter = () => entered++;
        // A repeated CreateState does not replace the stored state, so only the first OnEnter runs
        // and entered ends at 1.
        sm.CreateState("a").OnEnter = () => entered += 10;
        sm.Begin("missing");
        Assert.Equal(string.Empty, sm.GetStateName());
        sm.Begin("a");
        sm.SetState("missing");
        Frames(2);
        sm.ForceSetState("missing");
        Assert.Equal("a", sm.GetStateName());
        Assert.Equal(1, entered);
        Assert.Throws<KeyNotFoundException>(() => sm.GetState("missing"));
    }
}
