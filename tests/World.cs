using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine has one global scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The example's scene, stepped frame by frame as fast as the tests go.
static class World
{
    public static GameScript Load(bool antiCheat = false)
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), "tests-playerprefs-" + Environment.ProcessId + ".txt"));
        return Reload(antiCheat);
    }

    // A new start of the game, keeping the prefs.
    public static GameScript Reload(bool antiCheat = false)
    {
        Engine.Reset();
        UnityEngine.Random.InitState(7);
        Engine.RegisterLevel(0, Scene.Build);
        Engine.LoadLevel(0);
        GameScript game = Game;
        game.ac = antiCheat;
        return game;
    }

    public static void ClearPrefs() { File.Delete(Environment.GetEnvironmentVariable("PLAYERPREFS")); }

    public static GameScript Game { get { return GameObject.Find("GameManager").GetComponent<GameScript>(); } }

    public static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

    public static void Run(float seconds)
    {
        for (int i = 0; i < seconds * 60; i++)
            Engine.Step();
    }

    public static bool RunUntil(Func<bool> done, float seconds)
    {
        for (int i = 0; i < seconds * 60; i++)
        {
            if (done())
                return true;
            Engine.Step();
        }
        return done();
    }

    public static string[] Drawn() { return GUI.controls.Select(c => c.text).ToArray(); }

    public static void Click(string text)
    {
        Assert.Contains(text, Drawn());
        GUI.Click(text);
        Engine.Step();
    }

    public static void Tap(KeyCode key)
    {
        Input.SetKey(key, true);
        Engine.Step();
        Input.SetKey(key, false);
        Engine.Step();
    }
}
