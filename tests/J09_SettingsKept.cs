using Evlemex.OccupyMars.GameSettings;
using UnityEngine.UI;
using Xunit;

/// <summary>J09: the FOV and music volume set on the settings screens (Game.SetFov, Sounds.ChangeMusicVolume) are read back on the next start.</summary>
public class J09_SettingsKept : EngineTest
{
    [Fact]
    public void ChangedSettingsAreReadBackOnTheNextStart()
    {
        var scene = GameScene.Build();
        var game = scene.PauseMenu.GetComponentInChildren<Game>(true);
        var sounds = scene.PauseMenu.GetComponentInChildren<Sounds>(true);
        Get<Slider>(game, "fovSlider").value = 80;
        game.SetFov();
        Get<Slider>(sounds, "musicSlider").value = 0.5f;
        sounds.ChangeMusicVolume();

        NewRun();
        scene = GameScene.Build();
        Assert.Equal(80, Get<Slider>(scene.PauseMenu.GetComponentInChildren<Game>(true), "fovSlider").value);
        Assert.Equal(0.5f, scene.SoundManager.MusicVolume, 3);
        scene.SoundManager.musicMixer.GetFloat("Volume", out float volume);
        Assert.Equal(-20f, volume, 3);
    }
}
