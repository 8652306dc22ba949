using System.IO;
using UnityEngine;
using Xunit;

/// <summary>J08: deleting a save (SaveLoadMainMenuPanel.DeleteSave hands the slot to SaveFileManager.DeleteSave) removes
/// its folder and moves the last-save tag to a remaining save; the last one gone, the tag goes too.
/// Starts at SaveFileManager (the menu's panel UI is not built here).</summary>
public class J08_DeleteSave : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    [Fact]
    public void DeletedSaveFolderGoesAndLastSaveTagMoves()
    {
        var go = new GameObject("DataManager");
        go.SetActive(false);
        var dm = go.AddComponent<DataManager>();
        DataManager.Instance = dm;
        var files = dm.SaveFileManager;
        files.Init(dm);

        ES2.Save("Slot A", "SaveData/Slot_A/GameData?tag=RealSaveName");
        ES2.Save("Slot B", "SaveData/Slot_B/GameData?tag=RealSaveName");
        dm.PlayerPrefsManager.SetLastSaveTag("Slot_B");

        files.SetSaveData("Slot B", "Slot B");
        Assert.True(files.DeleteSave());
        Assert.False(Directory.Exists(Path.Combine(DataPath, "SaveData", "Slot_B")));
        Assert.True(Directory.Exists(Path.Combine(DataPath, "SaveData", "Slot_A")));
        Assert.Equal("Slot_A", dm.PlayerPrefsManager.GetLastSaveTag());
        Assert.Equal("Slot_A", ES2.Load<string>("playerProfile?tag=lastSaveTag"));

        // A slot with no GameData is not deleted.
        files.SetSaveData("Nothing", "Nothing");
        Assert.False(files.DeleteSave());

        files.SetSaveData("Slot A", "Slot A");
        Assert.True(files.DeleteSave());
        Assert.False(dm.PlayerPrefsManager.HasLastSaveTag());
        Assert.False(files.HasAnySave());
    }
}
