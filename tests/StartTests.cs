/*
 * Checks that a fresh start draws exactly these six buttons, in this order, after one frame.
 */
using System.Linq;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheMainMenuIsDrawnInTheFirstFrame()
    {
        World.Load();
        UnityEngine.Engine.Step();
        Assert.Equal(new[] { "Singleplayer", "Multiplayer", "Settings", "Credits", "Leaderboards", "Delete scores" },
            UnityEngine.GUI.controls.Where(c => c.kind == "Button").Select(c => c.text));
    }
}
