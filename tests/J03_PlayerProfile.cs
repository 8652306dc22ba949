using PlayerProfile;
using UnityEngine;
using Xunit;

/// <summary>J03: a profile saved by PlayerProfileDataLoader (what ProfileEditor.OnSaveDataButton calls) lands under
/// "playerProfile?tag=playerProfile" as V9 and is read back; an old V7 profile (no version key) is migrated to V9.
/// Starts at the loader (the editor's UI is not built here); DataManager is present for its SaveFileManager.</summary>
public class J03_PlayerProfile : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    static void DataManagerPresent()
    {
        var go = new GameObject("DataManager");
        go.SetActive(false);
        DataManager.Instance = go.AddComponent<DataManager>();
    }

    [Fact]
    public void SavedProfileIsLoadedBackAndV7Migrates()
    {
        DataManagerPresent();
        Assert.False(PlayerProfileDataLoader.CheckIfSaveExists());

        var profile = ScriptableObject.CreateInstance<PlayerProfileData>();
        profile.profileName = "Ada";
        profile.playerHeadIndex = 3;
        profile.playerHairIndex = 2;
        profile.playerPhysiqueIndex = 4;
        profile.playerSuit = 1;
        PlayerProfileDataLoader.SavePlayerData(profile);

        Assert.True(PlayerProfileDataLoader.CheckIfSaveExists());
        Assert.Equal(9, ES2.Load<int>("playerProfile?tag=playerProfileVersion"));
        var loaded = PlayerProfileDataLoader.GetPlayerProfileData();
        Assert.Equal("Ada", loaded.profileName);
        Assert.Equal(3, loaded.playerHeadIndex);
        Assert.Equal(2, loaded.playerHairIndex);
        Assert.Equal(4, loaded.playerPhysiqueIndex);
        Assert.Equal(1, loaded.playerSuit);

        // An old V7 profile: no version key; loading migrates it to V9 once.
        ES2.Delete("playerProfile?tag=playerProfileVersion");
        ES2.Delete("playerProfile?tag=playerProfileCultureInvariant");
        var v7 = new PlayerProfileDataES2_V7 { profileName = "Old", headIndex = 5, hairIndex = 6 };
        ES2.Save(v7, "playerProfile?tag=playerProfile");

        loaded = PlayerProfileDataLoader.GetPlayerProfileData();
        Assert.Equal("Old", loaded.profileName);
        Assert.Equal(5, loaded.playerHeadIndex);
        Assert.Equal(6, loaded.playerHairIndex);
        Assert.Equal(9, ES2.Load<int>("playerProfile?tag=playerProfileVersion"));
        Assert.True(ES2.Load<bool>("playerProfile?tag=playerProfileCultureInvariant"));
        Assert.Equal("Old", PlayerProfileDataLoader.GetPlayerProfileData().profileName);
    }
}
