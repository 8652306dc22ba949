using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>J06: SaveFileManager.AutoSave on the gameplay scene (after the intro: filed under Campaign) takes the
/// screenshot, saves, and replaces the previous "000_AutoSave_Campaign" folder with the current game: the old
/// folder's files are gone, the slot is named "AutoSave Campaign", marked as not made by hand, and is the last save.</summary>
public class J06_AutoSave : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    [Fact]
    public void AutoSaveFolderIsReplaced()
    {
        GameScene.Build();
        var dm = DataManager.Instance;
        dm.AddModeAdditional(GameModeAdditional.AfterIntro);

        // An earlier autosave, from another game.
        string folder = Path.Combine(DataPath, "SaveData", "000_AutoSave_Campaign");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "RocksData"), "old rocks");
        ES2.Save("old", "SaveData/000_AutoSave_Campaign/GameData?tag=RealSaveName");

        dm.StartCoroutine(dm.SaveFileManager.AutoSave());
        Frames(4);

        Assert.False(File.Exists(Path.Combine(folder, "RocksData")));
        Assert.Equal("AutoSave Campaign", ES2.Load<string>("SaveData/000_AutoSave_Campaign/GameData?tag=RealSaveName"));
        Assert.False(ES2.Load<bool>("SaveData/000_AutoSave_Campaign/GameData?tag=IsSaveMadeManually"));
        Assert.True(ES2.Exists("SaveData/000_AutoSave_Campaign/GameScreenshot?tag=SaveScreen"));
        Assert.True(ES2.Exists("SaveData/000_AutoSave_Campaign/GameData?tag=PlayerAndSuitParams"));
        Assert.Equal("000_AutoSave_Campaign", dm.PlayerPrefsManager.GetLastSaveTag());
        Assert.Single(Directory.GetDirectories(Path.Combine(DataPath, "SaveData")));
    }

    [Fact]
    public void AutoSaveWhileOnTheDefaultMapGivesTheMapsBack()
    {
        GameScene.Build();
        J11_RemapControls.Rewired(); // the input manager's "Default" map
        var maps = Rewired.ReInput.players.GetPlayer(0).controllers.maps;
        UltimateSurvivalMod.GameControllerSecond.RewiredInput.setDefaultInput(); // as sitting down does
        var dm = DataManager.Instance;
        dm.StartCoroutine(dm.SaveFileManager.AutoSave());
        Frames(4);
        Assert.True(maps.GetAllMaps().Single().enabled);
    }
}
