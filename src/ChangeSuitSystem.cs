/*
 * Holds the player's current suit profile, seeds it from the player profile data on Awake, and
 * saves it both to the game save (through ES2 under the PlayerSuit tag) and to the player profile
 * data. A suit pickup calls ChangeSuit(SuitProfile), which locks input and mouse look, records the
 * new profile and starts a camera blend; the blend then calls OnBlendFinished, which applies the
 * suit, plays a sound, notifies helmet listeners and unlocks input. A profile for which the actor
 * profile updater has no helper falls back to A12. On destroy, a Heavy suit is replaced by the
 * profile read on Awake when written to the player profile data.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using PlayerProfile;
using Evlemex.OccupyMars.Wardrobe;
using Evlemex.OccupyMars.UI;
using Sirenix.OdinInspector;
using UltimateSurvivalMod;
using Evlemex.OccupyMars;

public class ChangeSuitSystem : MonoSingleton<ChangeSuitSystem>, ICameraBlend
{
    /// <summary>
    /// wardrobe suit holder objects
    /// </summary>
    public List<WardrobeSuits> wardrobeSuits = new List<WardrobeSuits>();

    /// <summary>
    /// on helmets changed
    /// </summary>
    public ChangeHelmet OnHelmetChanged;

    /// <summary>
    /// Suit value read from the player profile data on Awake, set to 0 whenever CheckWrongSuit
    /// rejects a profile; OnDestroy writes it back in place of Heavy.
    /// </summary>
    private int defaultProfile;

    [SerializeField] private ActorProfileUpdater actorProfileUpdater;

    private SuitProfile profile;

    public ActorProfileUpdater ActorProfileUpdater => actorProfileUpdater;
    public SuitProfile SuitProfile => profile;

    public void Awake()
    {
        PlayerProfileData playerProfileData = PlayerProfileDataLoader.GetPlayerProfileData();

        defaultProfile = playerProfileData.playerSuit;
        profile = (SuitProfile)defaultProfile;

        // Validation runs before the helmet event and the heavy check so both see a profile that
        // has a helper.
        CheckWrongSuit();

        DataManager.OnSaveData += Save;
        DataManager.OnLoadData += Load;

        OnHelmetChanged?.Invoke(profile);

        CheckHeavyProfile();
    }

    private void CheckWrongSuit()
    {
        // A profile with no matching helper, such as an integer from saved data that names no
        // usable suit, resets to A12 and resets defaultProfile to 0.
        if (actorProfileUpdater.GetProperHelper(profile) == null)
        {
            defaultProfile = 0;
            profile = SuitProfile.A12;
        }
    }

    private void Load()
    {

        // A saved game entry wins; without one, the suit stored in the player profile data is
        // used, as in Awake.
        if (ES2.Exists("GameData?tag=PlayerSuit"))
        {
            ChangeSuitSystemES2 load = ES2.Load<ChangeSuitSystemES2>("GameData?tag=PlayerSuit");

            profile = (SuitProfile)load.suitProfile;
            CheckWrongSuit();
        }
        else
        {
            PlayerProfileData playerProfileData = PlayerProfileDataLoader.GetPlayerProfileData();

            profile = (SuitProfile)playerProfileData.playerSuit;

            CheckWrongSuit();
        }

        // Writes the loaded profile back into the player profile data and refreshes the actor, so
        // the profile data follows the loaded save.
        ChangeSuit();
        CheckHeavyProfile();

        OnHelmetChanged?.Invoke(profile);
    }

    private void Save()
    {
        ES2.Save(new ChangeSuitSystemES2((int)profile), "GameData?tag=PlayerSuit");
    }

    /// <summary>
    /// Called by CameraBlend after ChangeSuit(SuitProfile) started the blend; it applies the
    /// recorded profile, then releases the input and mouse-look locks set there.
    /// </summary>
    public void OnBlendFinished()
    {
        ChangeSuit();
        CheckHeavyProfile();

        MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.envSounds, MonoSingleton<SoundManager>.Instance.buildingClips, 32, false);

        OnHelmetChanged?.Invoke(profile);

        CameraBlend.instance.Init(false, null);

        MonoSingleton<GameControllerSecond>.Instance.playerInputHandler.BlockInputs = false;
        MouseLook.Instance.locked = false;
    }

    /// <summary>
    /// Both null checks let this run before the game controller or the backpack helmet GUI exist.
    /// </summary>
    private void CheckHeavyProfile()
    {
        if (GameController.Instance != null)
            GameController.Instance.setHeavySuitWorn(profile == SuitProfile.Heavy);

        if (GameControllerSecond.backpackGUI != null && GameControllerSecond.backpackGUI.helmetGUI != null)
            GameControllerSecond.backpackGUI.resetAllPValues();
    }

    public void ChangeSuit(SuitProfile profile)
    {
        MonoSingleton<GameControllerSecond>.Instance.playerInputHandler.BlockInputs = true;
        MouseLook.Instance.locked = true;
        MonoSingleton<GameControllerSecond>.Instance.playerInputHandler.Player.MovementInput.Set(Vector3.zero);
        // The event receives the old and the new profile, so it must fire before the field is
        // overwritten; movement input is zeroed so the player stops while input is blocked.
        MonoSingleton<GameEvents>.Instance.CallOnSuitChanged(this.profile, profile);

        this.profile = profile;

        CameraBlend.instance.Init(true, this);
    }

    /// <summary>
    /// Applies the current profile at once with no blend; the suit-changed event gets the same
    /// profile as both old and new.
    /// </summary>
    public void ChangeSuit()
    {
        PlayerProfileData playerProfileData = PlayerProfileDataLoader.GetPlayerProfileData();

        playerProfileData.playerSuit = (int)profile;

        PlayerProfileDataLoader.SavePlayerData(playerProfileData);

        actorProfileUpdater.OnSaveFinished(playerProfileData);

        MonoSingleton<GameEvents>.Instance.CallOnSuitChanged(profile, profile);
    }

    public void UpdateWardrobeSuitsMainColor(Color color)
    {
        for (int i = 0; i < wardrobeSuits.Count; i++)
        {
            wardrobeSuits[i].UpdateSuitsMainColors(color);
        }
        // Shared material colours are set once through the first holder only; with an empty list
        // this index access throws.
        wardrobeSuits[0].UpdateSharedMaterialsMainColor(color);
    }

    public void UpdateWardrobeSuitsSideColor(Color color)
    {
        wardrobeSuits[0].UpdateSharedMaterialsSideColors(color);
    }

    public void OnDestroy()
    {
        PlayerProfileData playerProfileData = PlayerProfileDataLoader.GetPlayerProfileData();

        // Only Heavy is swapped out here; any other suit is written as it stands.
        if (profile != SuitProfile.Heavy)
        {
            playerProfileData.playerSuit = (int)profile;
        }
        else if (profile == SuitProfile.Heavy)
        {
            playerProfileData.playerSuit = defaultProfile;
        }
        PlayerProfileDataLoader.SavePlayerData(playerProfileData);

        DataManager.OnSaveData -= Save;
        DataManager.OnLoadData -= Load;
    }

    public delegate void ChangeHelmet(SuitProfile suitProfile);
}
/// <summary>
/// Save record that stores the suit profile as its integer value under the PlayerSuit tag.
/// </summary>
[System.Serializable]
public class ChangeSuitSystemES2
{
    public int suitProfile;

    public ChangeSuitSystemES2()
    {
    }

    public ChangeSuitSystemES2(int suitProfile)
    {
        this.suitProfile = suitProfile;
    }
}
