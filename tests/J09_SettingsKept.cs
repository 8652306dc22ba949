using Evlemex.OccupyMars.GameSettings;
using UnityEngine.UI;
using Xunit;

/// <summary>J09: the FOV and music volume set on the settings screens (Game.SetFov, Sounds.ChangeMusicVolume) are read back on the next start;
/// a resolution and a crane sensitivity picked (Graphics.ChangedResolution, Game.SetCraneSensitivity) and then discarded
/// (MainMenuOptions.SetPrevious) are not: the crane slider is back where it was set before. Shadows changed (a custom mix),
/// discarded and then changed again are kept as the second change.</summary>
public class J09_SettingsKept : EngineTest
{
    [Fact]
    public void ChangedSettingsAreReadBackOnTheNextStart()
    {
        var scene = GameScene.Build();
        var game = scene.PauseMenu.GetComponentInChildren<Game>(true);
        var sounds = scene.PauseMenu.GetComponentInChildren<Sounds>(true);
        var options = scene.PauseMenu.GetComponentInChildren<MainMenuOptions>(true);
        var graphics = scene.PauseMenu.GetComponentInChildren<Graphics>(true);
        var crane = Get<Slider>(game, "craneSensitivitySlider");
        crane.value = 0.3f; // kept on an earlier visit
        game.SetCraneSensitivity();
        options.gameObject.SetActive(true); // the options page opened: 1920 x 1080, the display's last mode
        Get<TMPro.TMP_Dropdown>(graphics, "resolutionDropdown").value = 0; // 1280 x 720 picked
        graphics.ChangedResolution();
        crane.value = 0.8f;
        game.SetCraneSensitivity();
        var shadows = Get<TMPro.TMP_Dropdown>(graphics, "shadows");
        shadows.value = 1; // hard shadows: the preset becomes a custom mix
        graphics.ChangedShadows();
        options.SetPrevious(); // discarded
        shadows.value = 2; // hard and soft shadows, kept
        graphics.ChangedShadows();
        Get<Slider>(game, "fovSlider").value = 80;
        game.SetFov();
        Get<Slider>(sounds, "musicSlider").value = 0.5f;
        sounds.ChangeMusicVolume();

        NewRun();
        scene = GameScene.Build();
        Assert.Equal(80, Get<Slider>(scene.PauseMenu.GetComponentInChildren<Game>(true), "fovSlider").value);
        Assert.Equal(0.3f, Get<Slider>(scene.PauseMenu.GetComponentInChildren<Game>(true), "craneSensitivitySlider").value, 3);
        Assert.Equal(2, Values.Graphics.RESOLUTION);
        Assert.Equal(2, Values.Graphics.SHADOWS);
        Assert.Equal(1920, UnityEngine.Screen.width);
        Assert.Equal(0.5f, scene.SoundManager.MusicVolume, 3);
        scene.SoundManager.musicMixer.GetFloat("Volume", out float volume);
        Assert.Equal(-20f, volume, 3);
    }

    [Fact]
    public void DefaultThenDiscardKeepsTheCraneSensitivity()
    {
        var scene = GameScene.Build();
        var game = scene.PauseMenu.GetComponentInChildren<Game>(true);
        var options = scene.PauseMenu.GetComponentInChildren<MainMenuOptions>(true);
        Set(game, "defaultCraneSensitivity", 0.3f);
        options.gameObject.SetActive(true); // the options page opened
        var crane = Get<Slider>(game, "craneSensitivitySlider");
        crane.value = 0.66f;
        game.SetCraneSensitivity();
        options.SetDefault(); // Default pressed
        options.SetPrevious(); // discarded

        NewRun();
        scene = GameScene.Build();
        Assert.Equal(0.66f, Get<Slider>(scene.PauseMenu.GetComponentInChildren<Game>(true), "craneSensitivitySlider").value, 3);
    }
}
