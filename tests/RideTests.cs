using System;
using System.IO;
using System.Linq;
using App;
using GALBEVIA;
using GALBEVIA.BullRide;
using GALBEVIA.FrontEnd;
using SimpleJSON;
using Spine;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class RideTests : GameTest, IDisposable
{
    readonly StringWriter _log = new StringWriter();
    readonly TextWriter _console = Console.Out;
    readonly ITestOutputHelper _out;

    public RideTests(ITestOutputHelper o) { _out = o; Console.SetOut(_log); }

    public void Dispose()
    {
        Console.SetOut(_console);
        _out.WriteLine(_log.ToString());
        Assert.DoesNotContain("Exception:", _log.ToString());
    }

    static string State(string obj) =>
        (string)typeof(UnitySM).GetMethod("GetStateName").Invoke(Find(obj).GetComponent<UnitySM>(), null);

    static string BullAnim()
    {
        GameObject bull = Find("MatchHandler").GetComponent<MatchHandler>().bull;
        TrackEntry e = bull.GetComponent<SkeletonAnimation>().state.GetCurrent(0);
        return e == null ? "" : e.Animation.Name;
    }

    static string Snap()
    {
        GameObject mh = GameObject.Find("MatchHandler");
        return (mh ? State("MatchHandler") : "-") + " rider=" + (GameObject.Find("Rider") ? State("Rider") : "-")
            + " bull=" + (mh && mh.GetComponent<MatchHandler>().bull ? BullAnim() : "-") + " ts=" + Time.timeScale
            + " tut=" + (GameObject.Find("Tutorial Popup") ? Text("Tutorial Popup/text") : "-")
            + " jumbo=" + (GameObject.Find("Jumbotron") ? Text("Jumbotron/round") + "|" + Text("Jumbotron/result") + "|" + Text("Jumbotron/hint") : "-")
            + " scenes=" + string.Join(",", new[] { "Bull Select", "Bull Ride", "HUD", "Environment", "Event Select" }.Where(n => GameObject.Find(n) != null));
    }

    [Fact]
    public void Explore()
    {
        EngineHost.LoadFirstScene("Event Select");
        Frames(30);
        Tap("Event Select/select");
        Frames(30);
        Tap("Bull Select/ride");
        string last = "";
        object lastEntry = null; bool tutLast = false;
        for (int i = 0; i < 3000; i++)
        {
            bool tut = GameObject.Find("Tutorial Popup") != null;
            bool hasBull = GameObject.Find("MatchHandler") && Find("MatchHandler").GetComponent<MatchHandler>().bull;
            object entry = hasBull ? Find("MatchHandler").GetComponent<MatchHandler>().bull.GetComponent<SkeletonAnimation>().state.GetCurrent(0) : null;
            bool buck = hasBull && BullAnim().StartsWith("buck") && entry == lastEntry && !tutLast;
            lastEntry = entry; tutLast = tut;
            if (tut && TutorialPopup.waitingForSpurButton) Input.SetKey(KeyCode.Space, i % 2 == 0);
            else Input.SetKey(KeyCode.Space, false);
            Input.SetKey(KeyCode.G, tut && TutorialPopup.waitingForGripButton ? i % 2 == 0 : buck);
            Input.SetMouseButton(0, tut && !TutorialPopup.waitingForGripButton && !TutorialPopup.waitingForSpurButton && i % 2 == 0);
            Frames(1);
            string s = Snap();
            if (s != last) Console.WriteLine("F" + i + " t=" + Time.time.ToString("0.00") + " " + s + " timer=" + (GameObject.Find("Timer Text") ? Text("Timer Text") : "-"));
            last = s;
        }
        Console.WriteLine("grip=" + PlayerProfile.gripTutorialComplete + " spur=" + PlayerProfile.spurTutorialComplete + " score=" + PlayerProfile.GetMatchScore("rock_bar","angus") + " money=" + PlayerProfile.money);
    }
}
