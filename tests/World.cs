using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The engine has one global scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The example's scene, stepped frame by frame as fast as the tests go.
static class World
{
    // A first start, with no prefs.
    public static GameScript Load(bool antiCheat = false)
    {
        string prefs = Path.Combine(Path.GetTempPath(), "tests-playerprefs-" + Environment.ProcessId + ".txt");
        Environment.SetEnvironmentVariable("PLAYERPREFS", prefs);
        File.Delete(prefs);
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

    public static GameScript Game { get { return GameObject.Find("GameManager").GetComponent<GameScript>(); } }

    // Active objects first, then inactive ones.
    public static T Find<T>(string name) where T : Component
    {
        return Engine.Objects().OrderBy(o => !o.activeInHierarchy).First(o => o.name == name).GetComponent<T>();
    }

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
        Engine.Step();
        Assert.Contains(text, Drawn());
        GUI.Click(text);
        Engine.Step();
        Engine.Step();
    }

    public static GameScript StartMatch(bool firstStart = true)
    {
        GameScript game = firstStart ? Load() : Reload();
        Click("Singleplayer");
        Assert.True(RunUntil(() => game.gameStarted, 5));
        return game;
    }

    // The paddle steps aside and the ball is lost.
    public static void Lose(GameScript game)
    {
        Input.SetKey(KeyCode.LeftArrow, true);
        Assert.True(RunUntil(() => game.gameOver, 5));
        Input.SetKey(KeyCode.LeftArrow, false);
        Engine.Step();
    }

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static void Tap(KeyCode key)
    {
        Input.SetKey(key, true);
        Engine.Step();
        Input.SetKey(key, false);
        Engine.Step();
    }
}
