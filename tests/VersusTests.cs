/*
 * Plays the split-screen and networked versus modes through the menu. It checks scores, the timer,
 * the wall lights, pushing, and a client joining and leaving. StartSplitScreen loads a fresh scene
 * and waits for the match, and the split-screen tests then step frames. The network test starts
 * the game again as a server process, feeds it menu commands on standard input, and joins it from
 * this process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

public class VersusTests
{
    /// <summary>
    /// Limited time is clicked before Splitscreen, the click that brings up both cameras.
    /// </summary>
    static GameScript StartSplitScreen(bool limitedTime)
    {
        GameScript game = World.Load();
        World.Click("Multiplayer");
        if (limitedTime)
            World.Click("Limited time");
        World.Click("Splitscreen");
        Assert.True(game.cam1.activeSelf && game.cam2.activeSelf && game.splitScreenLight.enabled);
        // Five seconds means 300 frames in World.RunUntil's count of 60 a frame-second.
        Assert.True(World.RunUntil(() => game.gameStarted, 5));
        return game;
    }

    [Fact]
    public void SplitScreenGoalsCountForEachPlayerAndATimedMatchEndsAtZero()
    {
        GameScript game = StartSplitScreen(true);
        // Both paddles step aside, to their right.
        Input.SetKey(KeyCode.RightArrow, true);
        Input.SetKey(KeyCode.D, true);
        World.Run(1);
        Assert.True(World.Find<Player>("Player1").transform.position.x > 2.5f);
        // One rightward step gives positive x for Player1 and negative x for Player2, so their x
        // axes run opposite ways.
        Assert.True(World.Find<Player>("Player2").transform.position.x < -2.5f);
        Assert.True(World.RunUntil(() => game.pScores1 > 0 && game.pScores2 > 0, 50));
        Assert.Equal(game.pScores1.ToString(), game.scorePillar1.text);
        Assert.Equal(game.pScores2.ToString(), game.scorePillar2.text);
        // The pattern accepts 0:00 to 0:59, so the clock is in its last minute.
        Assert.Contains(World.Drawn(), t => Regex.IsMatch(t, @"^0:[0-5]\d$"));

        Assert.True(World.RunUntil(() => !game.gameStarted, 60));
        Assert.Contains("0:00", World.Drawn());
        World.Click("Menu");
        Assert.Contains("Singleplayer", World.Drawn());
    }

    [Fact]
    public void BothWallLightSetsFollowOneIntensityThatRisesOnceAFrame()
    {
        GameScript game = StartSplitScreen(false);
        // A third of a second is 20 frames.
        World.Run(1 / 3f);
        Assert.InRange(game.colorIntensity, 0.45f, 0.55f);
        Assert.Equal(game.wallLights[3].material.color, game.wallLights2[3].material.color);
    }

    [Fact]
    public void PlayerTwosPushBlocksAShotInSplitScreen()
    {
        StartSplitScreen(false);
        Player player2 = World.Find<Player>("Player2");
        GameObject shot = World.Find<ObjectSpawner>("ObjectSpawner").obj3[0].GetComponent<EnemyScript>().projectile;
        // S is held for one frame, which is enough to tag the push trigger.
        World.Tap(KeyCode.S);
        Assert.Equal("Push2", player2.pushTrigger.tag);
        UnityEngine.Object.Instantiate(shot, new Vector3(0, 0.5f, 5.2f), Quaternion.Euler(90, 0, 0));
        World.Run(0.5f);
        // The shot that arrives during the push costs no health.
        Assert.Equal(100, player2.health);
        UnityEngine.Object.Instantiate(shot, new Vector3(0, 0.5f, 5.2f), Quaternion.Euler(90, 0, 0));
        World.Run(0.5f);
        // The second shot, after the push, costs 4.935, compared to three decimal places.
        Assert.Equal(100 - 4.935f, player2.health, 3);
    }

    // Frames at the server's pace, which runs in real time.
    static bool RunUntil(Func<bool> done, float seconds)
    {
        return World.RunUntil(() =>
        {
            // Sleeping 16 ms a frame keeps the 60-frames-a-second count close to wall-clock
            // seconds.
            Thread.Sleep(16);
            return done();
        }, seconds);
    }

    [Fact]
    public void AClientSeesTheServersGameAndGoesBackToTheMenuWhenItLeaves()
    {
        int port = World.FreePort();
        ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        // The server gets its own prefs file.
        info.Environment["PLAYERPREFS"] = Path.GetTempFileName();
        Process server = Process.Start(info);
        server.OutputDataReceived += (s, e) => { };
        // Output is read and discarded so the redirected pipe keeps draining.
        server.BeginOutputReadLine();
        try
        {
            // The server's paddle steps aside, so that the first ball reaches its goal.
            foreach (string command in new[] { "click Multiplayer", "click Limited time", "type 0 " + port, "click Host", "press RightArrow" })
                server.StandardInput.WriteLine(command);
            GameScript game = World.Load();
            World.Click("Multiplayer");
            GUI.Type(2, port.ToString());
            Engine.Step();
            // Join is clicked again each frame until the connection holds, because the server may
            // not be listening yet.
            Assert.True(RunUntil(() =>
            {
                if (!Network.isClient)
                    GUI.Click("Join");
                return Network.isClient;
            }, 20));

            Assert.True(RunUntil(() => game.calculationText2.gameObject.activeSelf, 3));
            Assert.True(RunUntil(() => GameObject.Find("MultiplayerBall(Clone)") != null, 6));
            // The server's RightArrow shows here as Player1 at positive x.
            Assert.True(World.Find<Player>("Player1").transform.position.x > 2.5f);
            Assert.True(RunUntil(() => game.scorePillar2.text == "1", 10));
            Assert.True(RunUntil(() => game.pMinutes == 0, 3));
            Assert.Contains(World.Drawn(), t => Regex.IsMatch(t, @"^0:[0-5]\d$"));

            server.Kill();
            // Killing the server should return the client to the menu.
            Assert.True(RunUntil(() => Array.IndexOf(World.Drawn(), "Singleplayer") >= 0, 5));
            Assert.False(Network.isClient);
        }
        finally
        {
            // This runs even when an assertion fails, so no connection or server process outlives
            // the test.
            Network.Disconnect();
            if (!server.HasExited)
                server.Kill();
        }
    }
}
