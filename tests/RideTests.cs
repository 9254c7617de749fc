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

    [Fact]
    public void Explore()
    {
        EngineHost.LoadFirstScene("Event Select");
        Frames(30);
        Tap("Event Select/select");
        Frames(30);
        Tap("Bull Select/ride");
        for (int i = 0; i < 900; i++)
        {
            Frames(1);
            if (i % 10 == 0) Console.WriteLine("F" + i + " " + Application.loadedLevelName + " match=" + (GameObject.Find("MatchHandler") ? State("MatchHandler") : "-")
                + " rider=" + (GameObject.Find("Rider") ? State("Rider") : "-") + " bull=" + (GameObject.Find("MatchHandler") && Find("MatchHandler").GetComponent<MatchHandler>().bull ? BullAnim() : "-")
                + " ts=" + Time.timeScale + " timer=" + (GameObject.Find("HUD/Timer Box/Timer Text") ? Text("HUD/Timer Box/Timer Text") : "-")
                + " tut=" + (GameObject.Find("Tutorial Popup") ? Text("Tutorial Popup/text") : "-"));
        }
    }
}
