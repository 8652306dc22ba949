using System.Reflection;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using Xunit;

/// <summary>J10: Language.Init (as DataManager.Awake calls it) starts in English without Steam (the singleton's Awake
/// already runs the no-argument Init, so the language passed is not used); a locale chosen later (the settings set
/// LocalizationSettings.SelectedLocale) clears the cache; Get answers from its tables, fills "{_Jump_}" from the
/// ControlsKeys table (names in locale 0, key names in locale 1), and falls back to English for a key Polish lacks.</summary>
public class J10_Language : EngineTest
{
    public override void Dispose()
    {
        typeof(Language).GetProperty("State").SetValue(null, Language.InitializationState.NotInitialized);
        LocalizationSettings.Instance = null;
        base.Dispose();
    }

    [Fact]
    public void PolishTextWithBoundControlAndEnglishFallback()
    {
        // A start in another test may have left the language system up; this one begins fresh.
        typeof(Language).GetProperty("State").SetValue(null, Language.InitializationState.NotInitialized);
        LocalizationSettings.Instance = null;
        var en = LocalizationSettings.AvailableLocales.Locales[0];
        var pl = Locale.CreateLocale("pl");
        LocalizationSettings.AvailableLocales.AddLocale(pl);
        var db = LocalizationSettings.StringDatabase;
        db.GetTable("Game", en).AddEntry("Hello", "Press {_Jump_} to jump");
        db.GetTable("Game", pl).AddEntry("Hello", "Wciśnij {_Jump_}, by skoczyć");
        db.GetTable("Game", en).AddEntry("OnlyEnglish", "English only");
        db.GetTable("ControlsKeys", en).AddEntry("0", "Jump");
        db.GetTable("ControlsKeys", pl).AddEntry("0", "Spacja");

        Language.Init("polish");
        Frames(3);

        Assert.Equal(Language.InitializationState.Initialized, Language.State);
        Assert.Same(en, LocalizationSettings.SelectedLocale);
        Assert.Equal("Press Spacja to jump", Language.Get("Hello"));

        LocalizationSettings.SelectedLocale = pl;
        Assert.Equal(1, Language.Instance.LocalIndex);
        Assert.Equal("Wciśnij Spacja, by skoczyć", Language.Get("Hello"));
        Assert.Equal("English only", Language.Get("OnlyEnglish"));
        // Later Init calls are ignored.
        Language.Init(0);
        Frames(2);
        Assert.Same(pl, LocalizationSettings.SelectedLocale);
    }
}
