using System.Collections.Generic;
using Evlemex.OccupyMars.GameSettings;
using Rewired;
using Rewired.UI.ControlMapper;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Xunit;

/// <summary>J11: the options' mapper tab (MainMenuOptions.OnMapperTurnOn, the mapper screen opened) turns gameplay input
/// off and hides the accept/default buttons; a key assigned to Interact raises OnBindChange, so a label showing
/// "#Interact;#" is refreshed; leaving the tab (OnMapperTurnOff) saves, closing the screen turns input back on, and a
/// new run's input manager reads the binding back from the data store.</summary>
public class J11_RemapControls : EngineTest
{
    public override void Dispose()
    {
        LocalizationSettings.Instance = null;
        typeof(Language).GetProperty("State").SetValue(null, Language.InitializationState.NotInitialized);
        base.Dispose();
    }

    internal static InputManager Rewired()
    {
        var go = new GameObject("Rewired Input Manager");
        go.SetActive(false);
        var im = go.AddComponent<InputManager>();
        Set(im, "actions", new List<InputManager.Named> { new InputManager.Named { id = 10, name = "Interact" } });
        Set(im, "mapCategories", new List<InputManager.Named> { new InputManager.Named { id = 0, name = "Default" } });
        Set(im, "keyboardMaps", new List<InputManager.KeyboardMap> { new InputManager.KeyboardMap
            { category = "Default", enabled = true, keys = { new InputManager.Key { action = "Interact", key = KeyCode.E } } } });
        go.SetActive(true);
        return im;
    }

    [Fact]
    public void AssignedKeyIsShownSavedAndReadBack()
    {
        GameScene.Words(("Use", "Press #Interact;# to use"));
        Language.Init(0);
        var inputManager = Rewired();
        new GameObject("PadDetector").AddComponent<PadDetector>();
        var gameplayInput = new GameObject("Input").AddComponent<RewiredInputManager>();
        var label = new GameObject("Label");
        var labelText = label.AddComponent<TextMeshProUGUI>();
        var translate = label.AddComponent<Translate>();
        translate.translation = KeyTranslation.Use;
        translate.RefreshOnBindChange = true;

        var optionsGo = new GameObject("Options");
        optionsGo.SetActive(false);
        var options = optionsGo.AddComponent<MainMenuOptions>();
        var mapper = new GameObject("ControlMapper").AddComponent<ControlMapper>();
        var opened = new UnityEvent();
        opened.AddListener(options.OnControlMapEnabled);
        var closed = new UnityEvent();
        closed.AddListener(options.OnControlMapDisabled);
        Set(mapper, "_onScreenOpened", opened);
        Set(mapper, "_onScreenClosed", closed);
        var accept = new GameObject("Accept").AddComponent<Button>();
        var defaults = new GameObject("Default").AddComponent<Button>();
        Set(options, "controlsMaper", mapper);
        Set(options, "acceptButton", accept);
        Set(options, "defaultButton", defaults);
        Frames(3);
        Assert.Equal("Press E to use", labelText.text);

        options.OnMapperTurnOn();
        mapper.Open();
        Assert.False(gameplayInput.enabled);
        Assert.False(accept.gameObject.activeSelf);
        Assert.False(defaults.gameObject.activeSelf);

        mapper.AssignKey("Interact", KeyCode.F);
        Assert.Equal("Press F to use", labelText.text);

        options.OnMapperTurnOff();
        mapper.Close(false);
        Assert.True(gameplayInput.enabled);
        Assert.True(accept.gameObject.activeSelf);

        // A new run: the authored map binds E, the saved data puts F back.
        Object.DestroyImmediate(inputManager.gameObject);
        Assert.Equal("Press   to use", Language.Get(KeyTranslation.Use));
        Rewired();
        Assert.Equal("Press F to use", Language.Get(KeyTranslation.Use));
    }
}
