/*
 * Checks that settings chosen in the menu are kept in PlayerPrefs and applied after a reload. It
 * also checks that the credits link is passed to OpenURL, which prints to the console.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// Holds the key for 0.3 seconds and then waits 0.5 more, so any motion after release also
    /// counts in the returned x shift.
    /// </summary>
    static float MoveFor(KeyCode key)
    {
        Transform paddle = World.Find<Player>("Player").transform;
        float x = paddle.position.x;
        Input.SetKey(key, true);
        World.Run(0.3f);
        Input.SetKey(key, false);
        World.Run(0.5f);
        return paddle.position.x - x;
    }

    [Fact]
    public void ARebindingIsSavedAndDrivesThePaddleAfterARestart()
    {
        World.Load();
        World.Click("Settings");
        World.Click("Move left: LeftArrow");
        World.Tap(KeyCode.J);
        Assert.Contains("Move left: J", World.Drawn());
        Assert.Equal("J", PlayerPrefs.GetString("moveLeft"));
        World.Click("Player 2");
        Assert.Contains("Move left: A", World.Drawn());
        World.Click("Fast");
        Assert.Equal(1, PlayerPrefs.GetInt("QLevel"));

        // Quality is forced to 3 before the reload, so reading 1 afterwards shows the saved level
        // was applied.
        QualitySettings.SetQualityLevel(3);
        World.Reload();
        Engine.Step();
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        World.Click("Singleplayer");
        Assert.True(World.RunUntil(() => World.Game.gameStarted, 5));
        Assert.Equal(0, MoveFor(KeyCode.LeftArrow));
        Assert.True(MoveFor(KeyCode.J) < -0.5f);
    }

    [Fact]
    public void TheCreditsLinkOpensTheMusicPage()
    {
        World.Load();
        World.Click("Credits");
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        // The console is swapped to capture the OpenURL line and restored in finally, even if the
        // click throws.
        Console.SetOut(output);
        try
        {
            World.Click("http://www.game-music.example/");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("OpenURL http://www.game-music.example/", output.ToString());
        World.Click("Back");
        Assert.Contains("Singleplayer", World.Drawn());
    }
}
