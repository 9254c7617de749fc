using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in and the game keep static state, so tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine (EngineHost.Reset), the game's static state as at start-up,
/// an empty PlayerPrefs folder, and the host's scene loader installed. Input helpers press keys and
/// tap or swipe through touches, the way a player reaches the scripts.
/// </summary>
public abstract class GameTest
{
    public const float Frame = 1 / 30f;

    static List<KeyValuePair<FieldInfo, object>> _startStatics;

    protected GameTest()
    {
        EngineHost.Reset();
        RestoreStatics();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "galbevia-tests", Guid.NewGuid().ToString("N"));
        Host.Scenes.Install();
    }

    /// <summary>
    /// Puts every writable static field of the game assembly (singleton instances, flags, events)
    /// back to the value it had before the first test ran.
    /// </summary>
    static void RestoreStatics()
    {
        if (_startStatics == null)
        {
            Assembly game = typeof(App.SceneScript).Assembly;
            IEnumerable<Type> types = game.GetTypes().Where(t => !t.ContainsGenericParameters);
            IEnumerable<Type> singletons = game.GetTypes().Select(t => t.BaseType)
                .Where(b => b != null && b.IsGenericType && b.GetGenericTypeDefinition() == typeof(Lib.Singleton<>));
            _startStatics = types.Concat(singletons.Distinct())
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(f => !f.IsLiteral && !f.IsInitOnly)
                .Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null))).ToList();
        }
        foreach (KeyValuePair<FieldInfo, object> pair in _startStatics)
        {
            pair.Key.SetValue(null, pair.Value);
        }
    }

    protected static void Frames(int count)
    {
        EngineHost.Run(count, Frame);
    }

    protected static void Seconds(float seconds)
    {
        EngineHost.Run(Mathf.CeilToInt(seconds / Frame), Frame);
    }

    protected static GameObject Find(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, "no object " + path);
        return go;
    }

    protected static Vector2 ScreenPoint(GameObject go)
    {
        return Camera.main.WorldToScreenPoint(go.transform.position);
    }

    /// <summary>One touch that begins and ends over the object, a frame each.</summary>
    protected static void Tap(string path)
    {
        Touch(ScreenPoint(Find(path)), ScreenPoint(Find(path)));
    }

    protected static void Swipe(Vector2 from, Vector2 to)
    {
        Touch(from, to);
    }

    static void Touch(Vector2 from, Vector2 to)
    {
        Input.SetTouches(new Touch { position = from, phase = TouchPhase.Began });
        EngineHost.Step(Frame);
        Input.SetTouches(new Touch { position = to, phase = TouchPhase.Ended });
        EngineHost.Step(Frame);
        Input.SetTouches();
        EngineHost.Step(Frame);
    }

    protected static void PressKey(KeyCode key)
    {
        Input.SetKey(key, true);
        EngineHost.Step(Frame);
        Input.SetKey(key, false);
        EngineHost.Step(Frame);
    }

    protected static string Text(string path)
    {
        return Find(path).GetComponent<TextMesh>().text;
    }
}
