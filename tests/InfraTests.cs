// The running game in-process (the player's scenes, the server down) for what its printout does not show:
// the volume the sound preference's change event sets, the countdown colours and the reuse of the pipe pools.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class InfraTests
{
    /// <summary>
    /// Each player gets a new temporary data folder, and both server addresses point at a free
    /// local port with no server behind it. Every test therefore starts from a first launch with
    /// the server down. The leading "wait 6" lets the launch reach the main screen before the
    /// test's own commands run.
    /// </summary>
    static Player Start(params string[] commands)
    {
        var down = "http://127.0.0.1:" + ServerFixture.FreePort() + "/";
        var player = Player.Start(new[] { "--data", Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N")),
            "--apps-server", down, "--game-server", down });
        foreach (var command in new[] { "wait 6" }.Concat(commands))
            player.Run(command);
        return player;
    }

    [Fact]
    public void SoundToggleSetsTheVolumeThroughItsPreferenceEvent()
    {
        // This opens the settings panel over Classic level 1, where the sound toggle sits. The
        // assertions then read the engine-wide listener volume directly, not the toggle's sprite.
        var player = Start("click ButtonPlay_Click", "wait 1", "click Classic", "wait 1", "click 1", "wait 1", "click ToggleSettings", "wait 1");
        Assert.Equal(1f, AudioListener.volume);
        player.Run("click ToggleSound");
        Assert.Equal(0f, AudioListener.volume);
        player.Run("click ToggleSound");
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void CountdownTurnsOrangeUnderTenSecondsAndRedUnderFive()
    {
        var player = Start("click ScreenTimeTrial", "wait 1", "click buttonTime1", "wait 1");
        var text = App.current.gameScreen.textTimeLeft;
        Assert.Equal(Color.white, text.color);
        // The trial starts after "buttonTime1" and its "wait 1", so one second has already gone.
        // Twenty more leave 30 − 21 = 9 seconds, which shows as "0:09" in orange. Five more leave
        // 4 seconds, under five, which turns it red.
        player.Run("wait 20");
        Assert.StartsWith("0:09", text.text);
        Assert.Equal(new Color(1f, 0.5f, 0f), text.color);
        player.Run("wait 5");
        Assert.Equal(Color.red, text.color);
    }

    [Fact]
    public void PipePoolsAreReusedFromLevelToLevel()
    {
        // One path is drawn so that level 1 has pipes built before the first move to level 2 and
        // back.
        var player = Start("click ButtonPlay_Click", "wait 1", "click Classic", "wait 1", "click 1", "wait 1", "drag 0:0:0 0:1:0 0:2:0 1:0:0", "click buttonNext", "wait 1",
            "click buttonPrevious", "wait 1");
        // This counts every object the engine host holds that carries a CubePipeMesh. If the same
        // count survives two more round trips, the pools handed back their pipes instead of
        // building new ones.
        int Pipes() => EngineHost.AllObjects.Count(g => g.GetComponent<CubePipeMesh>() != null);
        var pipes = Pipes();
        foreach (var command in new[] { "click buttonNext", "wait 1", "click buttonPrevious", "wait 1", "click buttonNext", "wait 1", "click buttonPrevious", "wait 1" })
            player.Run(command);
        Assert.Equal(pipes, Pipes());
    }
}
