using System.IO;
using UnityEngine;
using Xunit;

/// <summary>J06: an autosave names its slot "000 AutoSave &lt;Mode&gt;" (folder "000_AutoSave_&lt;Mode&gt;") and replaces the
/// previous autosave folder with the current working files. Starts at the step AutoSave runs after the screenshot
/// (SetSaveData + CopyCurrentFilesToSaveFolder); the world's savers and the helmet UI are not built here.</summary>
public class J06_AutoSave : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    [Fact]
    public void AutoSaveFolderIsReplaced()
    {
        var go = new GameObject("DataManager");
        go.SetActive(false);
        var dm = go.AddComponent<DataManager>();
        DataManager.Instance = dm;
        var files = dm.SaveFileManager;
        files.Init(dm);

        string folder = Path.Combine(DataPath, "SaveData", "000_AutoSave_Campaign");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "RocksData"), "old rocks");
        ES2.Save("old", "SaveData/000_AutoSave_Campaign/GameData?tag=RealSaveName");

        ES2.Save("AutoSave Campaign", "GameData?tag=RealSaveName");
        ES2.Save(7, "ItemsData?tag=count");
        files.SetSaveData("AutoSave " + GameMode.Campaign, "000 AutoSave " + GameMode.Campaign, false);
        files.CopyCurrentFilesToSaveFolder();

        Assert.Equal("000_AutoSave_Campaign", files.ActualSaveNameInFolder);
        Assert.False(File.Exists(Path.Combine(folder, "RocksData")));
        Assert.Equal("AutoSave Campaign", ES2.Load<string>("SaveData/000_AutoSave_Campaign/GameData?tag=RealSaveName"));
        Assert.Equal(7, ES2.Load<int>("SaveData/000_AutoSave_Campaign/ItemsData?tag=count"));
        Assert.Equal("000_AutoSave_Campaign", dm.PlayerPrefsManager.GetLastSaveTag());
        Assert.Single(Directory.GetDirectories(Path.Combine(DataPath, "SaveData")));
    }
}
