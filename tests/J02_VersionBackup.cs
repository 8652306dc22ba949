using System.IO;
using Evlemex.OccupyMars.Core.DATA;
using UnityEngine;
using Xunit;

/// <summary>J02: a start with another version than the stored one backs the data folder up into BackupData/&lt;old version&gt;.</summary>
public class J02_VersionBackup : EngineTest
{
    // As SaveFileManager.Init makes it.
    private static PersistentDataInitializer Initializer() =>
        new PersistentDataInitializer(Application.persistentDataPath, Application.persistentDataPath + "/BackupData/", "version.txt");

    [Fact]
    public void VersionChangeBacksUpDataUnderOldVersion()
    {
        Application.version = "0.200.1";
        Directory.CreateDirectory(Path.Combine(DataPath, "SaveData", "slot A"));
        File.WriteAllText(Path.Combine(DataPath, "SaveData", "slot A", "GameData"), "world");
        File.WriteAllText(Path.Combine(DataPath, "version.txt"), "0.199.0");
        // An older backup already there is not copied into the new one.
        Directory.CreateDirectory(Path.Combine(DataPath, "BackupData", "0.150.0"));
        File.WriteAllText(Path.Combine(DataPath, "BackupData", "0.150.0", "old"), "x");

        Initializer().InitializePersistentData();

        string backup = Path.Combine(DataPath, "BackupData", "0.199.0");
        Assert.Equal("world", File.ReadAllText(Path.Combine(backup, "SaveData", "slot A", "GameData")));
        Assert.Equal("0.199.0", File.ReadAllText(Path.Combine(backup, "version.txt")));
        Assert.False(Directory.Exists(Path.Combine(backup, "BackupData")));
        Assert.Equal("0.200.1", File.ReadAllText(Path.Combine(DataPath, "version.txt")));

        // The next start with the same version backs nothing up again.
        File.WriteAllText(Path.Combine(DataPath, "SaveData", "slot A", "GameData"), "changed");
        Initializer().InitializePersistentData();
        Assert.Equal("world", File.ReadAllText(Path.Combine(backup, "SaveData", "slot A", "GameData")));
        Assert.Equal(2, Directory.GetDirectories(Path.Combine(DataPath, "BackupData")).Length);
    }

    [Fact]
    public void NoVersionFileBacksUpUnderFirstTrackedVersion()
    {
        Application.version = "0.200.1";
        File.WriteAllText(Path.Combine(DataPath, "setting.ini"), "{}");

        Initializer().InitializePersistentData();

        Assert.True(File.Exists(Path.Combine(DataPath, "BackupData", "0.122.2", "setting.ini")));
        Assert.Equal("0.200.1", File.ReadAllText(Path.Combine(DataPath, "version.txt")));
    }
}
