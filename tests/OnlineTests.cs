/*
 * Runs the game against a local score server and a signed-in user to check that online and
 * leaderboard saving works. Serve starts the server on a background thread, points WWW_BASE_URL at
 * it and waits until it accepts connections. Each test clears the variable or the user in a
 * finally block so later tests run offline. Wait steps frames while sleeping, so replies from the
 * server thread can arrive between them.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using GameJolt.API;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OnlineTests
{
    // The score server replacement on a free port, reached through WWW_BASE_URL.
    static void Serve(string version)
    {
        int port = World.FreePort();
        // A background thread does not keep the test process alive once the tests finish.
        new Thread(() => ScoreServer.Main(new[] { port.ToString(), version })) { IsBackground = true }.Start();
        Environment.SetEnvironmentVariable("WWW_BASE_URL", "http://127.0.0.1:" + port);
        // The exception filter catches only while tries is under 50, so after 51 refused connects,
        // about 5 seconds apart in total, the SocketException escapes and fails the test.
        for (int tries = 0; ; tries++)
        {
            try
            {
                new TcpClient("127.0.0.1", port).Close();
                return;
            }
            catch (SocketException) when (tries < 50)
            {
                Thread.Sleep(100);
            }
        }
    }

    // Frames, with time for the web replies to come in.
    static bool Wait(Func<bool> done)
    {
        return World.RunUntil(() =>
        {
            Thread.Sleep(5);
            return done();
        }, 5);
    }

    /// <summary>
    /// Texts of every GUI control whose kind starts with Entry, in drawn order.
    /// </summary>
    static string[] Entries() { return GUI.controls.Where(c => c.kind.StartsWith("Entry")).Select(c => c.text).ToArray(); }

    [Fact]
    public void ASavedGameReachesTheOnlineListAndDeleteClearsIt()
    {
        Serve("0.01");
        try
        {
            GameScript game = World.StartMatch();
            Assert.True(Wait(() => game.useOnlineScores));
            World.Lose(game);
            GUI.Type(0, "Ann Lee");
            World.Click("Save online");
            World.Click("Save");
            // A new World.Game that again has online scores shows the save led to a restart.
            Assert.True(Wait(() => World.Game != game && World.Game.useOnlineScores));
            World.Click("Online scores");
            Assert.True(Wait(() => Entries().Length == 1 && Entries()[0] != ""));
            // The expected form is rank, name, three spaces, score, then minutes and seconds with
            // two decimals, as in 1. Ann Lee   42 / 0:37.15.
            Assert.Matches(@"^1\. Ann Lee   \d+ / 0:\d\d\.\d\d$", Entries()[0]);

            game = World.Game;
            World.Click("Delete scores");
            Assert.True(Wait(() => World.Game != game && World.Game.useOnlineScores));
            World.Click("Online scores");
            World.Run(0.2f);
            Assert.Empty(Entries());
        }
        finally
        {
            Environment.SetEnvironmentVariable("WWW_BASE_URL", null);
        }
    }

    [Fact]
    public void AnotherVersionLeavesOnlineScoresOff()
    {
        Serve("0.02");
        try
        {
            GameScript game = World.Load();
            Assert.True(Wait(() => game.newestVersion == "0.02"));
            World.Run(0.5f);
            // A served version other than the 0.01 used above must leave online scores off and the
            // button undrawn.
            Assert.False(game.useOnlineScores);
            Assert.DoesNotContain("Online scores", World.Drawn());
        }
        finally
        {
            Environment.SetEnvironmentVariable("WWW_BASE_URL", null);
        }
    }

    static int Saved()
    {
        // Gives 0 when the table key is absent, so the counts compare before any save.
        return Scores.tables.ContainsKey(80682) ? Scores.tables[80682].Count : 0;
    }

    [Fact]
    public void ASignedInUsersScoreGoesToItsTableAndTheLeaderboardShowsIt()
    {
        Manager.Instance.CurrentUser = new User { Name = "Ann" };
        try
        {
            GameScript game = World.StartMatch();
            // The drawn score is the stored value plus 12, so -12 + 4 is shown and saved as 4,
            // matching Ann 4 (4).
            game.scores = -12 + 4;
            World.Lose(game);
            Assert.Contains("Ann", World.Drawn());
            int saved = Saved();
            World.Click("Save");
            Assert.Equal(saved + 1, Saved());
            Assert.Equal("Ann 4 (4)", Scores.tables[80682].Last());

            World.Click("Leaderboards");
            Engine.Step();
            Assert.Equal(World.Game.imgColor1, World.Find<Image>("TableButton(Clone)").color);
            World.Click("Back");
            Assert.False(World.Game.showGJLeaderboards);
        }
        finally
        {
            Manager.Instance.CurrentUser = null;
        }
    }

    [Fact]
    public void WithoutASignedInUserTheNameStaysEmptyAndNothingIsSent()
    {
        GameScript game = World.StartMatch();
        World.Lose(game);
        World.Run(7);
        // Even after 7 seconds the name is not filled in, and Save adds no row to the table.
        Assert.Equal("", game.playerName);
        int saved = Saved();
        World.Click("Save");
        Assert.Equal(saved, Saved());
    }
}
