/*
 * Checks the backup DataManager makes when it starts on data written by another version. Each test
 * lays out files under DataPath and sets Application.version, then Start opens the start scene for
 * one frame, and the asserts read the copied files and the rewritten version.txt. The first test
 * also starts a second run, to show that a version change is backed up only once.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>J02: DataManager waking on data of another version backs the data folder up into BackupData/&lt;old version&gt;, once.</summary>
public class J02_VersionBackup : EngineTest
{
    /// <summary>
    /// The files must already be in place, since the asserts read the backup as soon as this
    /// returns.
    /// </summary>
    static void Start()
    {
        NewRun();
        StartScene.Register();
        EngineHost.OpenScene(StartScene.Name);
        EngineHost.Frame();
    }

    [Fact]
    public void VersionChangeBacksUpDataUnderOldVersion()
    {
        Application.version = "0.200.1";
        Directory.CreateDirectory(Path.Combine(DataPath, "SaveData", "slot A"));
        File.WriteAllText(Path.Combine(DataPath, "SaveData", "slot A", "GameData"), "world");
        File.WriteAllText(Path.Combine(DataPath, "version.txt"), "0.199.0");
        // This older backup must not be copied into the new one or replaced. It is one of the two
        // folders counted at the end.
        Directory.CreateDirectory(Path.Combine(DataPath, "BackupData", "0.150.0"));

        Start();

        string backup = Path.Combine(DataPath, "BackupData", "0.199.0");
        Assert.Equal("world", File.ReadAllText(Path.Combine(backup, "SaveData", "slot A", "GameData")));
        Assert.Equal("0.199.0", File.ReadAllText(Path.Combine(backup, "version.txt")));
        Assert.False(Directory.Exists(Path.Combine(backup, "BackupData")));
        Assert.Equal("0.200.1", File.ReadAllText(Path.Combine(DataPath, "version.txt")));

        // The next start with the same version backs nothing up again.
        File.WriteAllText(Path.Combine(DataPath, "SaveData", "slot A", "GameData"), "changed");
        var first = DataManager.Instance;
        Start();
        Assert.NotSame(first, DataManager.Instance); // the new run's DataManager woke
        Assert.Equal("world", File.ReadAllText(Path.Combine(backup, "SaveData", "slot A", "GameData")));
        // The two folders are 0.150.0 and 0.199.0. The second run found version.txt already at
        // 0.200.1, added no folder, and kept "world" rather than "changed".
        Assert.Equal(2, Directory.GetDirectories(Path.Combine(DataPath, "BackupData")).Length);
    }

    [Fact]
    public void NoVersionFileBacksUpUnderFirstTrackedVersion()
    {
        Application.version = "0.200.1";
        File.WriteAllText(Path.Combine(DataPath, "setting.ini"), "{}");

        Start();

        Assert.True(File.Exists(Path.Combine(DataPath, "BackupData", "0.122.2", "setting.ini")));
        Assert.Equal("0.200.1", File.ReadAllText(Path.Combine(DataPath, "version.txt")));
    }
}
