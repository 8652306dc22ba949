/*
 * Moves the player from the running game into an additively loaded tutorial scene and back.
 * PrepareTutorial snapshots positions, player state, inventories, recipes, helmet state, camera
 * far clip, the attached semi-trailer and achievement availability, then clears or overrides them.
 * It starts the scene loads with activation held back. LoadingCompleted waits for the main load to
 * reach its hold point, then LoadTutorial activates the scenes and starts a camera blend with this
 * object as the ICameraBlend receiver. UnloadTutorial restores the snapshot and unloads the
 * scenes, or returns to the menu if PrepareTutorial was never called. Completion flags are saved
 * through LoadTutorialsES2.
 */
using Freeplay.Data;
using Evlemex.OccupyMars.IntroBaseNewSystem;
using Evlemex.OccupyMars.Minimap;
using Evlemex.OccupyMars.Module.AudioModule;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OccupyMars.UI.GarageScene;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.UI.Notification.PopupNotification;
using Evlemex.OccupyMars.UI.Notification.SignalSystem;
using Evlemex.OccupyMars.UI.Tips;
using Evlemex.OccupyMars.VisiualController;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UltimateSurvivalMod;
using UltimateSurvival;
using PELLANOR.VehiclePhysics2.Powertrain;
using Utils;
using Evlemex.OccupyMars.Utils.Keys;

public class LoadTutorials : MonoSingleton<LoadTutorials>, ICameraBlend
{
    AsyncOperation loadingTutorialScene, loadingAdditionalTutorialScene;

    [SerializeField]
    private float timeToDisableWarningPanel = 2f;

    Vector3 playerPosition;
    Vector3 roverPosition;
    Vector3 trailerPosition;

    /// <summary>
    /// Keyed by tutorial; UnloadTutorial sets an entry to true on the in-game path, even when the
    /// run was canceled.
    /// </summary>
    Dictionary<TutorialSelectPanelButtonAction, bool> tutorialsData = new Dictionary<TutorialSelectPanelButtonAction, bool>();
    string currentScene;
    string currentTerrainScene;
    TutorialSelectPanelButtonAction currentTutorial;
    /// <summary>
    /// Starts true and only PrepareTutorial clears it, so an unload without a prepare goes back to
    /// the menu.
    /// </summary>
    bool tutorialFromMainMenu = true;

    public Dictionary<TutorialSelectPanelButtonAction, bool> TutorialsData { get => tutorialsData;  }

    Dictionary<InventoryController.PlayerInventoryType, List<SavableItem>> inventoryCopy = new Dictionary<InventoryController.PlayerInventoryType, List<SavableItem>>();
    List<Target> transformsCopy = new List<Target>();
    List<string> recipeInventoryCopy = new List<string>();

    float cameraFarClipPlaneCopy;

    SemiTrailerData semiTrailerCopy;
    int availableAchievements;

    GameControllerSecond.PlayerState playerStateCopy;

    bool helmetDestroyed;

    public bool loadedByIntro = false;

    public event Action OnTutorialUnload;
    public event Action OnTutorialLoad;

    /// <summary>
    /// Funkcja asynchronicznie ładuje w pamięci RAM scenę.
    /// </summary>
    public void PrepareTutorial(string scenename, TutorialSelectPanelButtonAction tutorialSelectPanelButtonAction, string additionalSceneName = null)
    {
        tutorialFromMainMenu = false;


        // When the intro tutorial is active, the return position is the intro start point rather
        // than the player's current spot.
        if (MonoSingleton<IntroBaseNewSystemInitializer>.Instance.TutorialActive)
            playerPosition = MonoSingleton<IntroBaseNewSystemInitializer>.Instance.StartPlayerPosition.position;
        else
            playerPosition = GameController.LocalPlayer.transform.position;

        WarningPanel.Instance.IgnoreWarnings = true;
        // Saves the player state and forces Outside for the tutorial; UnloadTutorial restores the
        // saved value.
        playerStateCopy = MonoSingleton<GameControllerSecond>.Instance.PlayerState1;
        MonoSingleton<GameControllerSecond>.Instance.PlayerState1 = GameControllerSecond.PlayerState.Outside;
        MonoSingleton<GameControllerSecond>.Instance.playerInputHandler.BlockHotbar = false;
        roverPosition = MonoSingleton<CrainManipulation>.Instance._roverEnabler.transform.parent.transform.position;
        trailerPosition = MonoSingleton<CrainManipulation>.Instance._roverEnabler.tyl.transform.position;

        TutorialRocksMission.ResetBucket();

        Trailer trailer = MonoSingleton<CrainManipulation>.Instance._roverEnabler.tyl.GetComponent<Trailer>();

        // A connected semi-trailer is detached and remembered so UnloadTutorial can reattach it.
        if (trailer.WhatIsConnected != Trailer.SemiTruckType.None)
        {
            semiTrailerCopy = trailer.ConnectedObject.GetComponent<SemiTrailerData>();
            semiTrailerCopy.ForceDeatach(trailer);
        }
        else
        {
            semiTrailerCopy = null;
        }

        // The dictionary is reused between runs, so it is cleared before copying; then every
        // inventory is emptied.
        inventoryCopy.Clear();
        MonoSingleton<InventoryController>.Instance.CopyPlayerInventoryies(inventoryCopy);
        MonoSingleton<InventoryController>.Instance.RemoveItemsFromAllInvnetories();

        MonoSingleton<InventoryController>.Instance.CopyRecipeInventory(recipeInventoryCopy);

        GameControllerSecond.helmetGUI.SaveDateCopy();

        // Saves the far clip plane and caps it at 250 for the tutorial; UnloadTutorial restores
        // it.
        cameraFarClipPlaneCopy = GameController.WorldCamera.farClipPlane;
        GameController.WorldCamera.farClipPlane = 250f;

        if ((bool)MonoSingleton<IntroBaseNewSystemInitializer>.Instance)
        {
            MonoSingleton<IntroBaseNewSystemInitializer>.Instance.HideMapIcons();
            MonoSingleton<IntroBaseNewSystemInitializer>.Instance.AllowPlayerToGetUp(false);
        }
        else
        {
            MonoSingleton<GameControllerSecond>.Instance.HideAllBuildingIcons();
        }

        ToggleTabletButtons(false);

        // Remembers whether the helmet was cracked so UnloadTutorial can crash or repair it to
        // match.
        helmetDestroyed = GameControllerSecond.damageGUI.helmetCracksActive;

        MonoSingleton<NotificationController>.Instance.DisableWarningMessage(timeToDisableWarningPanel);

        currentTutorial = tutorialSelectPanelButtonAction;
     

        loadingTutorialScene = SceneManager.LoadSceneAsync(scenename, LoadSceneMode.Additive);
        // With activation held back, Unity stops the load near 0.9 progress until
        // allowSceneActivation is set, which LoadTutorial does.
        loadingTutorialScene.allowSceneActivation = false;
        currentScene = scenename;


        // Achievements are disabled by zeroing the counter; the saved count is written back on
        // unload.
        availableAchievements = FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS;

        FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS = 0;


        currentTerrainScene = null;

        // The terrain scene is loaded only for a non-null, non-empty name; otherwise
        // currentTerrainScene stays null.
        if (additionalSceneName != null && !additionalSceneName.Equals(string.Empty))
        {
            currentTerrainScene = additionalSceneName;

            loadingAdditionalTutorialScene = SceneManager.LoadSceneAsync(additionalSceneName, LoadSceneMode.Additive);
            loadingAdditionalTutorialScene.allowSceneActivation = false;
        }

        StartCoroutine(LoadingCompleted());
    }

    /// <summary>
    /// Passes the negation of value to all eight tablet buttons; PrepareTutorial calls this with
    /// false and UnloadTutorial with true.
    /// </summary>
    public void ToggleTabletButtons(bool value)
    {
        bool lockValue = !value;

        MonoSingleton<DisableTabletButtons>.Instance.ToggleButton(TabletButtonType.MAP, lockValue);
        MonoSingleton<DisableTabletButtons>.Instance.ToggleButton(TabletButtonType.TECHTREE, lockValue);
        MonoSingleton<DisableTabletButtons>.Instance.ToggleButton(TabletButtonType.ROBOT, lockValue);
        MonoSingleton<DisableTabletButtons>.Instance.ToggleButton(TabletButtonType.INVENTORY, lockValue);
        MonoSingleton<DisableTabletButtons>.Instance.ToggleButton(TabletButtonType.BUILD, lockValue);
        MonoSingleton<DisableTabletButtons>.Instance.ToggleButton(TabletButtonType.KNOWLEDGE, lockValue);
        MonoSingleton<DisableTabletButtons>.Instance.ToggleButton(TabletButtonType.QUESTLOG, lockValue);
        MonoSingleton<DisableTabletButtons>.Instance.ToggleButton(TabletButtonType.VEHICLE, lockValue);
    }

    IEnumerator LoadingCompleted()
    {
        // Polls each frame until the main scene reaches the hold point; 0.89 sits just under the
        // 0.9 stall value. The additional scene's progress is not checked.
        while(loadingTutorialScene.progress < 0.89f)
        {
            yield return null;
        }
        yield return null;
        OnTutorialLoad?.Invoke();
        Utils.PlayerActivator.instance.ActivatePlayer();
        MouseLook.Instance.limitX = false;
        MouseLook.Instance.isSitting = false;
        PlayerAnimatorController.Instance.SetSit(false);
        yield return null;
        LoadTutorial();
    }

    public void LoadTutorial()
    {

        // Unblocks keys that may have been blocked earlier.
        MonoSingleton<GameControllerSecond>.Instance.playerInputHandler.KeyBlocker.RemoveBlockedKey("Jump");
        MonoSingleton<GameControllerSecond>.Instance.playerInputHandler.KeyBlocker.RemoveBlockedKey("Crouch");
        MonoSingleton<GameControllerSecond>.Instance.playerInputHandler.KeyBlocker.RemoveBlockedKey("Change Camera");

        GameControllerSecond.isTutorial = true;


        GameControllerSecond.helmetGUI.SaveDateCopy();

        QuestDisplayer.Instance.missionHeader.text = "";

        loadingTutorialScene.allowSceneActivation = true;

        // Copies the current targets before clearing them; CreateTargetsFromIntro re-adds them on
        // unload.
        transformsCopy = new List<Target>(TargetManager.Instance.TransformToShow);
        TargetManager.Instance.Clear();

        if(loadingAdditionalTutorialScene != null && !loadingAdditionalTutorialScene.Equals(string.Empty))
        {
            loadingAdditionalTutorialScene.allowSceneActivation = true;
        }


        // Passing this makes OnBlendFinished the receiver for the blend.
        CameraBlend.instance.Init(false, this, Values.UtilsValues.CAMERA_BLEND_DURATION);
    }

    public void UnloadTutorial(string scenename, string additionalSceneName = null, bool playerCanceledTutorial = false)
    {
        if (tutorialFromMainMenu)
        {
            MonoSingleton<EndGameView>.Instance.BackToMenu();
        }
        else
        {
            // Blocks movement on return; the remaining steps undo PrepareTutorial's changes.
            MonoSingleton<GameControllerSecond>.Instance.playerInputHandler.KeyBlocker.AddBlockedKey(new Utils.KeyBlocker.BlockedKey("Movement"));
            QuestDisplayer.Instance.UpdateObjectives();
            GameControllerSecond.helmetGUI.LoadDateCopy();

            CreateTargetsFromIntro();

            MonoSingleton<TipsController>.Instance.HidePanel();

            GameControllerSecond.isTutorial = false;


            // Inventories are emptied of tutorial items before the saved copies are restored.
            MonoSingleton<InventoryController>.Instance.RemoveItemsFromAllInvnetories();
            MonoSingleton<InventoryController>.Instance.RevertPlayerInventories(inventoryCopy);

            MonoSingleton<InventoryController>.Instance.RevertRecipeInventory(recipeInventoryCopy);

            // Drops any dragged or selected object so nothing from the tutorial stays held.
            GameController.LocalPlayer.DragObject.ForceStop();
            GameController.LocalPlayer.SelectedDragableObject.Set(null);
            GameController.LocalPlayer.SelectedPickable.Set(null);
            PlayerAnimatorController.Instance.SetDragType(-1);

            GameController.WorldCamera.farClipPlane = cameraFarClipPlaneCopy;
            MonoSingleton<GameControllerSecond>.Instance.PlayerState1 = playerStateCopy;

            if ((bool)MonoSingleton<IntroBaseNewSystemInitializer>.Instance)
            {
                MonoSingleton<IntroBaseNewSystemInitializer>.Instance.ShowMapIcons();
            }
            else
            {
                MonoSingleton<GameControllerSecond>.Instance.ShowAllBuildingIcons();
            }

            ToggleTabletButtons(true);

            MonoSingleton<GameControllerSecond>.Instance.PipboyGUI.BasePanel.BaseMap.SetCameraPositionYOffset(-500);
            tutorialsData[currentTutorial] = true;

            // The unload is started and not awaited; positions are restored right after.
            SceneManager.UnloadSceneAsync(scenename);

            if (additionalSceneName != null && !additionalSceneName.Equals(string.Empty))
            {
                SceneManager.UnloadSceneAsync(additionalSceneName);
            }

            MonoSingleton<CrainManipulation>.Instance._roverEnabler.transform.parent.transform.position = roverPosition;
            MonoSingleton<CrainManipulation>.Instance._roverEnabler.tyl.transform.position = trailerPosition;
            GameController.LocalPlayer.transform.position = playerPosition;

            RoverEnabler roverEnabler = MonoSingleton<CrainManipulation>.Instance._roverEnabler;

            Trailer trailer = roverEnabler.tyl.GetComponent<Trailer>();

            // Resets the bucket's drop values when rover usage is disabled.
            if (MonoSingleton<CrainManipulation>.Instance._roverEnabler.UsableRover.DisableUsagePossibility)
            {
                trailer.GetComponentInChildren<RoverBucket>().ResetDropValues();
            }


            if (roverEnabler.RoverPanelController.inLightEnabler.IsPlayerInTrigger())
            {
                roverEnabler.RoverPanelController.inLightEnabler.ChangeCounterTo0();
            }

            roverEnabler.forceCloseRoverDoors(GameController.LocalPlayer);

            
            trailer.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;

            // Any semi-trailer attached during the tutorial is detached and destroyed before the
            // saved one is reattached.
            if (trailer.WhatIsConnected != Trailer.SemiTruckType.None)
            {
                SemiTrailerData s = trailer.ConnectedObject.GetComponent<SemiTrailerData>();
                s.ForceDeatach(trailer);
                GameObject.Destroy(s.gameObject);
            }

            if (semiTrailerCopy)
            {
                semiTrailerCopy.AttachSemiTrailerFromLoad(trailer, semiTrailerCopy.semiTrailerType);

            }


            // Cleared so a later run without a semi-trailer doesn't reattach a stale one.
            semiTrailerCopy = null;
            FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS = availableAchievements;


            if (helmetDestroyed)
            {
                GameControllerSecond.damageGUI.crashHelmet(true);
            }
            else
            {
                GameControllerSecond.damageGUI.repairHelmet();
            }
        }

        // Runs on both the menu and in-game paths.
        OnTutorialUnload?.Invoke();
        WarningPanel.Instance.IgnoreWarnings = false;
        MonoSingleton<IntroBaseNewSystemInitializer>.Instance.SetPlayerSitting(false);
        // A canceled or restarted run skips the quest progress below.
        if (playerCanceledTutorial)
            return;
        // Only these two scene names advance quests; any other name returns here.
        switch (scenename)
        {
            case "BasicMovementTutorial":
                // Checks the controller, the hub, and that the hub is a QuestReferenceGetterHub
                // before the cast.
                if(MonoSingleton<QuestController>.Instance && MonoSingleton<QuestController>.Instance.questReferenceGetterHub && MonoSingleton<QuestController>.Instance.questReferenceGetterHub as QuestReferenceGetterHub)
                (MonoSingleton<QuestController>.Instance.questReferenceGetterHub as QuestReferenceGetterHub).questReferenceGetterRocket.FinishFirstTutorial();
                break;
            case "BasicBuildingTutorial":
                if (MonoSingleton<QuestController>.Instance && MonoSingleton<QuestController>.Instance.questReferenceGetterHub
                    && MonoSingleton<QuestController>.Instance.questReferenceGetterHub as QuestReferenceGetterHub)
                    (MonoSingleton<QuestController>.Instance.questReferenceGetterHub as QuestReferenceGetterHub).questReferenceGetterRocket.FinishSecondTutorial();
                DataManager.Instance.PlayerPrefsManager.SetBaseTutorialsCompleted();
                // Persists completion of the base tutorials in the player profile as well as in
                // PlayerPrefs.
                ES2.Save(true, "playerProfile?tag=tutorialFinished");
                PlayerPrefs.Save();
                // The flag guard means the autosave is triggered only the first time the second
                // tutorial completes.
                if (MonoSingleton<IntroBaseNewSystemInitializer>.Instance && !MonoSingleton<IntroBaseNewSystemInitializer>.Instance.CompletedSecondTutorial) 
                {
                    MonoSingleton<IntroBaseNewSystemInitializer>.Instance.CompletedSecondTutorial = true;
                    DataManager.Instance.StartCoroutine(DataManager.Instance.SaveFileManager.AutoSave(0.3f));
                }
                break;
            default: return;
        }
    }

    /// <summary>
    /// Skips targets whose point no longer exists, so destroyed objects are not re-added.
    /// </summary>
    void CreateTargetsFromIntro()
    {
        foreach(var target in transformsCopy)
        {
            if (target.GetTargetPoint())
            TargetManager.Instance.AddNewTransformTarget(target.GetTargetPoint(), target.GetTargetType());
        }
    }

    /// <summary>
    /// Unloads using the scene names stored by PrepareTutorial.
    /// </summary>
    public void UnloadTutorial()
    {
        UnloadTutorial(currentScene, currentTerrainScene);
    }

    [ContextMenu("RESTART TUTORIAL")]
    public void RestartTutorial()
    {
        // Refuses while the player is in a vehicle or when GameControllerSecond is missing.
        if (!CanReturnFromTutorialAtThisMoment())
        {
            Debug.Log("Can't restart at this moment");
            return;
        }

        // Starts a 10-second blend and unequips the item before unloading as canceled, which skips
        // quest progress.
        CameraBlend.instance.Init(true, this, 10f);
        UltimateSurvival.GameController.LocalPlayer.ChangeEquippedItem.Try(null, true);
        UnloadTutorial(currentScene, currentTerrainScene, true);
        
    }

    public bool CanReturnFromTutorialAtThisMoment()
    {
        if (!MonoSingleton<GameControllerSecond>.Instance) return false;

        if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle)
            return false;

        return true;
    }

    public void OnBlendFinished()
    {
        // Targets are shown only after blending back out of a tutorial.
        if(!GameControllerSecond.isTutorial)
            TargetManager.Instance.ShowAllTargets();
    }

    public void Load()
    {
    }

    public void Save()
    {
        // Writes the completion flags under the tutorials tag.
        ES2.Save(new LoadTutorialsES2(this), "BuildingData?tag=Tutorials");
    }
}

/// <summary>
/// Stores tutorialsData as two parallel lists in which index i holds a tutorial's enum value as an
/// int and its completion flag.
/// </summary>
public class LoadTutorialsES2
{
    public List<int> tutorial = new List<int>();
    public List<bool> value = new List<bool>();
    /// <summary>
    /// Parameterless constructor, usable when loading.
    /// </summary>
    public LoadTutorialsES2() { }

    public LoadTutorialsES2(LoadTutorials loadTutorials)
    {
        foreach(var kvPair in loadTutorials.TutorialsData)
        {
            tutorial.Add((int)kvPair.Key);
            value.Add(kvPair.Value);
        }
    }
}
