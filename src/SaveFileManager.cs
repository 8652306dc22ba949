/*
 * Keeps the game's working data files (GameData, EnviroData and the others, stored through ES2 in
 * the persistent data folder) and copies them to and from one folder per save under SaveData. A
 * save starts with SetSaveData choosing the names. SaveGameWithTakaingScreen then captures a
 * screenshot over a frame and calls SaveGame, which writes flags into GameData, has the world
 * systems write their own files and copies everything into the save folder. A load resolves the
 * folder, empties the working files, copies the folder's files back, then reads the save version
 * to decide on tag adjustment and thread culture. The duringSave flag, the cached folder list and
 * the shared path builders are state that these methods share.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Threading;
using System.IO;

using UnityEngine;
using Evlemex.OccupyMars.UI.Notification;
using EasyPooling.Scripts;
using Evlemex.OccupyMars.Core.DATA;
using Evlemex.OccupyMars.Core.DATA.TagFormat;
using System.Linq;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UltimateSurvivalMod;
using UltimateSurvival;
using Statistics;
using Evlemex.OccupyMars.Utils.Keys;

[Serializable]
public class SaveFileManager
{
    /// <summary>
    /// Assigned only in Init. Coroutines, mode queries and the last-save tag all go through it, so
    /// Init must run before any save or load.
    /// </summary>
    private DataManager dataManager;

    /// <summary>
    /// Cached result of ES2.GetFolders("SaveData/"). Init, CopyCurrentFilesToSaveFolder, DeleteSave
    /// and HasAnySave refresh it. It starts empty, so CheckSaveName finds nothing before Init.
    /// </summary>
    private string[] saveFiles = new string[0];

    /// <summary>
    /// Written to the IsSaveMadeManually tag of GameData. AutoSave sets it to false through
    /// SetSaveData.
    /// </summary>
    private bool isSaveMadeManually = true;

	/// <summary>
	/// Re-entry guard. SaveGame sets it at its start. It is cleared at the end of
	/// CopyCurrentFilesToSaveFolder, by WaitForScreen just before it calls SaveGame, or by
	/// ResetDuringSave.
	/// </summary>
	private bool duringSave;

    /// <summary>
    /// Display name, saved to the RealSaveName tag.
    /// </summary>
    private string actualSaveNameReal;

    /// <summary>
    /// Name of the folder under SaveData. SetSaveData replaces its whitespace with underscores, and
    /// FixFileEndSymbol may change it again just before copying.
    /// </summary>
    private string actualSaveNameInFolder;

    /// <summary>
    /// The folder name exactly as passed, without the whitespace replacement. LoadGame falls back
    /// to it when the underscored folder has no GameData.
    /// </summary>
    private string legacyActualSaveNameInFolder;

    /// <summary>
    /// After a load, ValidateVersion on SaveVersion decides whether the tag adjuster runs and which
    /// culture SetCultureInfoDependingOnSaveVersion picks.
    /// </summary>
    private readonly SaveVersionValidator saveCultureVersionValidator;

    /// <summary>
    /// Works on the EnviroData file with the listed tag names. LoadGame runs it only when version
    /// validation fails.
    /// </summary>
    private readonly TagFormatAdjuster tagFormatAdjuster;

    #region Properties

    /// <summary>
    /// True only while AutoSave runs. SaveGame itself never sets it.
    /// </summary>
    public bool currentlySaving { get; private set; }

    public string ActualSaveNameInFolder { get => actualSaveNameInFolder; }

    /// <summary>
    /// Null when the loaded GameData has no SaveVersion tag. Only FindSaveVersion sets it, during
    /// LoadGame.
    /// </summary>
    public int? SaveVersion { get; private set; }
    public SaveVersionValidator SaveCultureVersionValidator { get => saveCultureVersionValidator; }

    #endregion



    #region StringBuilders

    /// <summary>
    /// Reused by each path build, so each built path must be read before the next build. This one
    /// holds the path inside the save folder; DeleteSave reuses it for the folder path.
    /// </summary>
    StringBuilder fileInSaveFolderSB = new StringBuilder();
    /// <summary>
    /// Holds the path of the working file in the persistent data root.
    /// </summary>
    StringBuilder currentFileSB = new StringBuilder();

    #endregion StringBuilders

    /// <summary>
    /// Filled by RecordFrame. SaveGame falls back to DataManager's baseScreenTexture while it is
    /// still null.
    /// </summary>
    private Texture2D currentScreenshotTexture;

    #region Constructors and Init

    public SaveFileManager()
	{
        saveCultureVersionValidator = new SaveVersionValidator(24);

        tagFormatAdjuster = new TagFormatAdjuster(
            "EnviroData", new string[] { "mapMagicOutpost", "MMOutpostItem", "MMOutpostListID", "ROCK", "_Detached",
                "SpecyficItem", "ItemParentSaver", "ResourcesSource", "RockFinalPart", "RockFinalPartSpecialDestroyed",
                "BaseRockWasScanned", "mineableObject", "BaseRockWasScanned", "RockFinal", "BaseRockResources" });
    }

    /// <summary>
    /// Exceptions from the persistent data initializer are logged and swallowed, so Init still goes
    /// on to make sure SaveData exists and to cache its folders.
    /// </summary>
    public void Init(DataManager dataManager)
	{
        this.dataManager = dataManager;

        try 
        {
            new PersistentDataInitializer(Application.persistentDataPath, Application.persistentDataPath + "/BackupData/", "version.txt").InitializePersistentData();
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }

        // Both branches end with the same folder scan; the else branch first creates the missing
        // SaveData folder.
        if (Directory.Exists(Application.persistentDataPath + "/SaveData"))
        {
            saveFiles = ES2.GetFolders("SaveData/");
        }
        else
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/SaveData");
            saveFiles = ES2.GetFolders("SaveData/");
        }
    }

	public void ResetDuringSave()
	{
		duringSave = false;
	}
    #endregion Constructors and Init

    #region Saving

    /// <summary>
    /// Shown by SaveGameWithTakaingScreen and hidden at the end of SaveGame, so a direct SaveGame
    /// call also hides it.
    /// </summary>
    protected void ToggleSavingPopup(bool state)
    {
        GameControllerSecond.helmetGUI.AutoSavePanel.SetActive(state);
    }

    /// <summary>
    /// This function save game with autosave settings
    /// </summary>
    /// <param name="waitTime"></param>
    /// <returns></returns>
    public IEnumerator AutoSave(float waitTime = 0, Action onSaveCompleted = null)
    {
        // StartCoroutine runs WaitForScreen only up to its first yield, so onSaveCompleted fires
        // and this flag clears before SaveGame writes any file.
        currentlySaving = true;
        yield return new WaitForSeconds(waitTime);
        // DestroyedBaseQuest is checked first, then AfterIntro, which saves under Campaign
        // whatever the mode. For example, in mode FreePlay without either flag, the folder becomes
        // 000_AutoSave_FreePlay. That folder is deleted and rewritten on every autosave in that
        // mode.
        if(dataManager.GetModeAdditional().Contains(GameModeAdditional.DestroyedBaseQuest))
        {
            SetSaveData("Run! (Autosave)", "000 AutoSave Run", false);
        }
        else if (dataManager.GetModeAdditional().Contains(GameModeAdditional.AfterIntro))
        {
            SetSaveData("AutoSave "+GameMode.Campaign.ToString(), "000 AutoSave " + GameMode.Campaign.ToString(), false);
        }
        else
        {
            SetSaveData("AutoSave " + dataManager.GetMode().ToString(), "000 AutoSave " + dataManager.GetMode().ToString(), false);
        }
        SaveGameWithTakaingScreen();
        onSaveCompleted?.Invoke();
        currentlySaving = false;
    }


    /// <summary>
    /// The pattern \s matches spaces, tabs and line breaks. For example, "000 AutoSave Run" becomes
    /// the folder name "000_AutoSave_Run" and stays unchanged in legacyActualSaveNameInFolder.
    /// </summary>
    public void SetSaveData(string realSaveName, string inFolderSaveName, bool isManual = true)
    {
        this.actualSaveNameReal = realSaveName;
        this.legacyActualSaveNameInFolder = inFolderSaveName;
        this.actualSaveNameInFolder =  Regex.Replace(inFolderSaveName, @"\s", "_");
        this.isSaveMadeManually = isManual;
    }

    public void SaveGameWithTakaingScreen()
    {
		// A call during a save returns without showing the popup or queuing another save.
		if (duringSave)
		{
			return;
		}

        ToggleSavingPopup(true);
        dataManager.StartCoroutine(WaitForScreen());
    }


    /// <summary>
    /// RecordFrame and this coroutine both wait for the end of frame. The extra frame from yield
    /// null means the capture has finished before SaveGame reads currentScreenshotTexture.
    /// </summary>
    private IEnumerator WaitForScreen()
    {
        TakeScreenshot();
        yield return new WaitForEndOfFrame();
        yield return null;
        // Cleared here so that SaveGame's own guard lets this scheduled save through.
        duringSave = false;
        SaveGame();
    }

    /// <summary>
    /// Save game in all data files
    /// </summary>
    public void SaveGame()
    {
        if (duringSave)
        {
            return;
        }


        // Logs the UTC date and time of the save.
        Debug.LogError("Save | " + DateTime.Now.ToUniversalTime().ToLongDateString() + " " + DateTime.Now.ToUniversalTime().ToLongTimeString());

		//zablokowanie mozliwosci zapisu
		duringSave = true;

        //Reset Input
        GameControllerSecond.RewiredInput.disableMaps();

        // All formatting during the save runs under the invariant culture, which stays set on this
        // thread after the save.
        SetCulture(CultureInfo.InvariantCulture );

        //Save SaveFlags
        ES2.Save(dataManager.GetMode(), "GameData?tag=GameMode");
        // Additional modes are stored as an array.
        ES2.Save(dataManager.GetModeAdditional().ToArray(),"GameData?tag=GameModeAdditional");
        // LoadGame reads this number back into SaveVersion.
        ES2.Save(45, "GameData?tag=SaveVersion");
        ES2.Save(Application.version, "GameData?tag=GameVersion");
        ES2.Save(actualSaveNameReal, "GameData?tag=RealSaveName");
        ES2.Save(new RealDateES2(DateTime.Now), "GameData?tag=RealSaveDate");
        int difficultyLevel = Freeplay.Data.FreeplayStartConditions.DIFFICULTY_LEVEL;
        int availableAchievements = Freeplay.Data.FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS;
        ES2.Save(difficultyLevel, "GameData?tag=DifficultyLevel");
        ES2.Save(availableAchievements, "GameData?tag=AvailableAchievements");
        ES2.Save(isSaveMadeManually, "GameData?tag=IsSaveMadeManually");
        // InputMap may be written up to three times, and the last write wins. For example, a
        // player in a vehicle with RoverController selected is saved with InRover.
        ES2.Save((int)GameControllerSecond.RewiredInput.LastInputMap, "GameData?tag=InputMap");
        if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle)
        {
            ES2.Save((int)GameControllerSecond.InputMaps.InVehicle, "GameData?tag=InputMap");
        }
        if (InventoryController.Instance.hotbar.GetSelectedSlot())
        {
            // A missing item holder or item throws here. The error is logged and the save carries
            // on without the rover override.
            try
            {
                if (InventoryController.Instance.hotbar.GetSelectedSlot().ItemHolder.CurrentItem.Name == "RoverController")
                {
                    ES2.Save((int)GameControllerSecond.InputMaps.InRover, "GameData?tag=InputMap");
                }
            }
            catch(Exception ex)
            {
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }
        ES2.Save(MainTimeControler.powerManager.canProduceEnergy, "GameData?tag=CanProduceEnergy");
        ES2.Save(MainTimeControler.powerManager.canProduceEnergyLastUpdate, "GameData?tag=CanProduceEnergyLast");
        // Any SaveScreen tag left in GameData is removed; the screenshot goes to the separate
        // GameScreenshot file.
        if(currentScreenshotTexture == null)
        {
            currentScreenshotTexture = DataManager.Instance.baseScreenTexture;
        }
        if (ES2.Exists("GameData?tag=SaveScreen"))
        {
            ES2.Delete("GameData?tag=SaveScreen");
        }
        ES2.Save(currentScreenshotTexture, "GameScreenshot?tag=SaveScreen");
        // The airlock trigger takes precedence; the animating airlock's iris is checked only when
        // no trigger is set.
        if (GameControllerSecond.Instance.airlockTrigger)
        {
            GameControllerSecond.Instance.airlockTrigger.CheckIsPlayerInsideToSave();
        }
        else if(GameControllerSecond.Instance.airlockInAnimation)
        {
            GameControllerSecond.Instance.airlockInAnimation.Iris.CheckIsPlayerInsideToSave();
        }


        // With DestroyedBaseQuest active, only the GameData flags and the screenshot are written.
        // The other working files are copied in whatever state they already hold.
        if(!dataManager.GetModeAdditional().Contains(GameModeAdditional.DestroyedBaseQuest))
        {
            dataManager.InvokeOnSaveData();

            StandardCords.SaveCords();

            SemiTrailerData.SaveGameStatic();

            BuildingData.save();

            GameControllerSecond.Instance.WaterSpotController.Save();
            GameControllerSecond.Instance.QuestEventSystemObjectController.Save();
            GameControllerSecond.Instance.LandMarkSpawnedObjectController.Save();
            GameControllerSecond.Instance.MeteoriteEventSystemObjectController.Save();
            GameControllerSecond.Instance.SandstormObjectController.Save();
            GameControllerSecond.Instance.SupplyDropObjectController.Save();
            GameControllerSecond.Instance.MinerSpotController.Save();
            GameControllerSecond.Instance.ProbeObjectController.Save();
            GameControllerSecond.Instance.MinigameObjectController.Save();

            GameControllerSecond.Instance.EventSpawnerManager.Save();

            GlobalStatistics.Instance.SaveStatisticsData();
        }
        // Copies the working files into the folder, refreshes the last-save tag and releases
        // duringSave. The notification is skipped on the mainMenu scene.
        CopyCurrentFilesToSaveFolder();
        if (SceneManager.GetActiveScene().name != "mainMenu")
        {
            NotificationController.Instance.ShowMessage(Language.Get(KeyTranslation.SaveDone), Values.NotificationValue.MEDOUM_PRIORITY, true, Color.blue, InfoPanelManager.MType.InfoSaveLoad, false);
        }
        ToggleSavingPopup(false);
    }

    /// <summary>
    /// Copy current save files to save files folder in order to load them if needed.
    /// </summary>
    public void CopyCurrentFilesToSaveFolder()
    {
        // Must run before any path is built, because it rewrites actualSaveNameInFolder itself.
        FixFileEndSymbol();
        // Deleting and recreating the folder means a file not written in this save cannot survive
        // from an earlier save of the same name.
        if (Directory.Exists(Application.persistentDataPath + "/SaveData/" + actualSaveNameInFolder))
        {
            Directory.Delete(Application.persistentDataPath + "/SaveData/" + actualSaveNameInFolder, true);
        }
        Directory.CreateDirectory(Application.persistentDataPath + "/SaveData/" + actualSaveNameInFolder);
        saveFiles = ES2.GetFolders("SaveData/");
        // This set of fifteen names must stay the same as in LoadFilesFromFolderToCurrent and
        // ClearDataFiles, or a file would be saved but never restored or cleared.
        CopyCurrentFileToSaveFolder("GameData");
        CopyCurrentFileToSaveFolder("GameScreenshot");
        CopyCurrentFileToSaveFolder("EnviroData");
        CopyCurrentFileToSaveFolder("BuildingData");
        CopyCurrentFileToSaveFolder("BuildingSpecificData");
        CopyCurrentFileToSaveFolder("BuildingInsideData");
        CopyCurrentFileToSaveFolder("ItemsData");
        CopyCurrentFileToSaveFolder("RocksData");
        CopyCurrentFileToSaveFolder("StatisticsData");
        CopyCurrentFileToSaveFolder("SpottyData");
        CopyCurrentFileToSaveFolder("TechTreeData");
        CopyCurrentFileToSaveFolder("TechData");
        CopyCurrentFileToSaveFolder("TerrainObjectData");
        CopyCurrentFileToSaveFolder("PlayerData");
        CopyCurrentFileToSaveFolder("NotificationData");

        // The last-save tag is kept both in player prefs and in the playerProfile ES2 file.
        dataManager.PlayerPrefsManager.SetLastSaveTag(actualSaveNameInFolder);
        ES2.Save(actualSaveNameInFolder, "playerProfile?tag=lastSaveTag");
        ResetDuringSave();
    }


    /// <summary>
    /// Opening for write throws if the file is locked or missing; both cases raise an IOException
    /// and return false. Other exceptions, such as UnauthorizedAccessException, are not caught.
    /// </summary>
    bool IsFileWritable(string filePath)
    {
        try
        {
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Write))
            {
                return true;
            }
        }
        catch (IOException)
        {
            return false;
        }
    }

    /// <summary>
    /// Put specific file with specific name to save folder
    /// </summary>
    /// <param name="fileName"></param>
    private void CopyCurrentFileToSaveFolder(string fileName)
    {
        // Despite the variable names, destPath is the working file and sourcePath is the target
        // inside the save folder. The folder was just recreated, so the target normally does not
        // exist and the writability check is skipped.
        if (ES2.Exists(fileName))
        {
            CreateSaveFilesStringBuilders(fileName);
            string destPath = currentFileSB.ToString();
            string sourcePath = fileInSaveFolderSB.ToString();
            if (File.Exists(destPath))
            {
                // The file doesn't exist at the destination, or if it's not writable, proceed with the copy
                if (!File.Exists(sourcePath) || IsFileWritable(sourcePath))
                {
                    File.Copy(destPath, sourcePath, true);
                }
            }
        }
    }

    private void FixFileEndSymbol()
    {
        // Replace(char, char) swaps every dot, not only the last one. For example, "v1.2." becomes
        // "v1_2_", the same rule CheckSaveName applies.
        if (actualSaveNameInFolder.EndsWith("."))
        {
            actualSaveNameInFolder = actualSaveNameInFolder.Replace(actualSaveNameInFolder[actualSaveNameInFolder.Length - 1], '_');
        }
    }

    /// <summary>
    /// Copies in the opposite direction from CopyCurrentFileToSaveFolder. A file missing from the
    /// save folder is skipped, and a working file that fails the write check is left as it is.
    /// </summary>
    private void CopySaveFolderFileToCurrent(string fileName) //podobna do poprzedniej
    {
        CreateSaveFilesStringBuilders(fileName);
        string sourcePath = fileInSaveFolderSB.ToString();
        string destPath = currentFileSB.ToString();
        if (File.Exists(sourcePath))
        {
            // The file doesn't exist at the destination, or if it's not writable, proceed with the copy
            if (!File.Exists(destPath) || IsFileWritable(destPath))
            {
                File.Copy(sourcePath, destPath, true);
            }
        }
    }

    /// <summary>
    /// For example, with persistent path P, folder X and file GameData, the working path is
    /// P/GameData and the save path is P/SaveData/X/GameData. The root with its slash must be
    /// copied into currentFileSB before SaveData/ is appended.
    /// </summary>
    void CreateSaveFilesStringBuilders(string fileName)
    {
        fileInSaveFolderSB.Clear();
        currentFileSB.Clear();
        fileInSaveFolderSB.Append(Application.persistentDataPath);
        fileInSaveFolderSB.Append("/");
        currentFileSB.Append(fileInSaveFolderSB.ToString());
        currentFileSB.Append(fileName);
        fileInSaveFolderSB.Append("SaveData/");
        fileInSaveFolderSB.Append(actualSaveNameInFolder);
        fileInSaveFolderSB.Append("/");
        fileInSaveFolderSB.Append(fileName);
    }

    protected void DeleteFile(string fileName)
    {
        if (ES2.Exists(fileName))
        {
            ES2.Delete(fileName);
        }
    }

    /// <summary>
    /// Reads from the folder named by actualSaveNameInFolder. LoadGame calls this only after
    /// ClearDataFiles has emptied the working files.
    /// </summary>
    public void LoadFilesFromFolderToCurrent()
    {
        CopySaveFolderFileToCurrent("GameData");
        CopySaveFolderFileToCurrent("GameScreenshot");
        CopySaveFolderFileToCurrent("EnviroData");
        CopySaveFolderFileToCurrent("BuildingData");
        CopySaveFolderFileToCurrent("BuildingSpecificData");
        CopySaveFolderFileToCurrent("BuildingInsideData");
        CopySaveFolderFileToCurrent("ItemsData");
        CopySaveFolderFileToCurrent("RocksData");
        CopySaveFolderFileToCurrent("StatisticsData");
        CopySaveFolderFileToCurrent("SpottyData");
        CopySaveFolderFileToCurrent("TechTreeData");
        CopySaveFolderFileToCurrent("TechData");
        CopySaveFolderFileToCurrent("TerrainObjectData");
        CopySaveFolderFileToCurrent("PlayerData");
        CopySaveFolderFileToCurrent("NotificationData");
    }

    /// <summary>
    /// The folder is deleted only when it holds GameData; otherwise nothing is touched and false is
    /// returned.
    /// </summary>
    public bool DeleteSave()
    {
        fileInSaveFolderSB.Clear();
        fileInSaveFolderSB.Append(Application.persistentDataPath);
        fileInSaveFolderSB.Append("/SaveData/");
        fileInSaveFolderSB.Append(actualSaveNameInFolder);
        if (ES2.Exists("SaveData/" + actualSaveNameInFolder + "/GameData"))
        {
            Directory.Delete(fileInSaveFolderSB.ToString(), true);
            saveFiles = ES2.GetFolders("SaveData/");
            if (saveFiles.Length > 0)
            {
                // If the deleted save was the last-save tag, the tag moves to the final entry of
                // the refreshed list, stored as ES2.GetFolders returns it. With no saves left, the
                // tag is removed.
                if (actualSaveNameInFolder == dataManager.PlayerPrefsManager.GetLastSaveTag())
                {
                    dataManager.PlayerPrefsManager.SetLastSaveTag(saveFiles[saveFiles.Length - 1]);
                    ES2.Save(saveFiles[saveFiles.Length - 1], "playerProfile?tag=lastSaveTag");
                }
            }
            else
            {
                dataManager.PlayerPrefsManager.DeleteLastSaveTag();
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// This compares against the cached saveFiles, which Init, saving, DeleteSave and HasAnySave
    /// refresh. It does not re-read the disk. Folder names have whitespace replaced, and the dots of a
    /// name ending in one replaced as FixFileEndSymbol does.
    /// </summary>
    public bool CheckSaveName(string name)
    {
        // For example, "My save." becomes "My_save_", which matches the folder that SetSaveData
        // and FixFileEndSymbol produce from the same name.
        name = Regex.Replace(name, @"\s", "_");
        if (name.EndsWith(".")) { name = name.Replace('.', '_'); }
        for(int i = 0; i < saveFiles.Length; ++i)
        {
            // Only the last path segment of each cached entry is compared.
            if( Path.GetFileName(saveFiles[saveFiles.Length - 1 - i]) == name)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasSaveWithName(string name)
    {
        // The name is used as given, without whitespace replacement, so callers must pass the
        // folder form.
        return ES2.Exists("SaveData/" + name + "/GameData");
    }

    /// <summary>
    /// Check whether any save folder exists
    /// </summary>
    public bool HasAnySave()
    {
        // Without a SaveData folder, this returns false and leaves the cache unchanged.
        if( !Directory.Exists(Application.persistentDataPath + "/SaveData") ) { return false; }
        saveFiles = ES2.GetFolders("SaveData/");
        return saveFiles.Length > 0;
    }

    public bool LoadGame()
    {
        // For example, "My Save" is tried first as "My_Save", then as "My Save". The fallback
        // overwrites actualSaveNameInFolder, so later saves and deletes use that name too.
        if ( ES2.Exists("SaveData/" + actualSaveNameInFolder + "/GameData") == false)
        {
            actualSaveNameInFolder = legacyActualSaveNameInFolder;
            if (!ES2.Exists("SaveData/" + actualSaveNameInFolder + "/GameData"))
            {
                return false;
            }
        }

        GameControllerSecond.RewiredInput.setDefaultInput();
        dataManager.OnLoadGame();
        // The working files are emptied before copying, so a file missing from the save folder
        // does not carry over from the current session.
        ClearDataFiles();
        LoadFilesFromFolderToCurrent();
        // Written after the copy, so the tag ends up in the loaded GameData, for example as
        // "Culture en-US".
        ES2.Save("Culture " + Thread.CurrentThread.CurrentCulture.Name, "GameData?tag=OldCulture");
        dataManager.OnLoadGameAfterCopyFiles();

        // SaveVersion is read from the GameData just copied in. It must be read before the
        // validation below.
        FindSaveVersion();

        if (!saveCultureVersionValidator.ValidateVersion(SaveVersion))
        {
            tagFormatAdjuster.AdjustTags();
        }

        // The culture chosen here is replaced straight away by the invariant culture below, so
        // LoadGame always returns with the invariant culture.
        SetCultureInfoDependingOnSaveVersion();

        //Set culture to invariant, it is possible that during loading relbl it was changed.
        SetCulture(CultureInfo.InvariantCulture);
        return true;
    }

    private void FindSaveVersion()
    {
        if (ES2.Exists("GameData?tag=SaveVersion"))
        {
            SaveVersion = ES2.Load<int>("GameData?tag=SaveVersion");
        }
        else
        {
            SaveVersion = null;
        }
    }

    /// <summary>
    /// Reads SaveVersion through DataManager.Instance rather than this object, which gives the same
    /// value only when this object is that instance's manager. A valid version gives the invariant
    /// culture; otherwise the current UI culture is used.
    /// </summary>
    public void SetCultureInfoDependingOnSaveVersion()
    {
        int? saveVersion = DataManager.Instance.SaveFileManager.SaveVersion;
        SetCulture(saveCultureVersionValidator.ValidateVersion(saveVersion) ? CultureInfo.InvariantCulture : CultureInfo.CurrentUICulture);
    }

    /// <summary>
    /// Make all current files empty -> do Clear on datamanagers before this
    /// </summary>
    public void ClearDataFiles()
    {
        // Building save data is cleared first. Each file is then deleted only if ES2 reports it,
        // and the additional game modes are reset last.
        BuildingData.ClearSaveData();
        if (ES2.Exists("RocksData"))
        {
            ES2.Delete("RocksData");
        }
        if (ES2.Exists("GameData"))
        {
            ES2.Delete("GameData");
        }
        if (ES2.Exists("GameScreenshot"))
        {
            ES2.Delete("GameScreenshot");
        }
        if (ES2.Exists("EnviroData"))
        {
            ES2.Delete("EnviroData");
        }
        if (ES2.Exists("BuildingData"))
        {
            ES2.Delete("BuildingData");
        }
        if (ES2.Exists("PlayerData"))
        {
            ES2.Delete("PlayerData");
        }
        if (ES2.Exists("BuildingSpecificData"))
        {
            ES2.Delete("BuildingSpecificData");
        }
        if (ES2.Exists("BuildingInsideData"))
        {
            ES2.Delete("BuildingInsideData");
        }
        if (ES2.Exists("ItemsData"))
        {
            ES2.Delete("ItemsData");
        }
        if (ES2.Exists("StatisticsData"))
        {
            ES2.Delete("StatisticsData");
        }
        if (ES2.Exists("SpottyData"))
        {
            ES2.Delete("SpottyData");
        }
        if (ES2.Exists("TechTreeData"))
        {
            ES2.Delete("TechTreeData");
        }
        if (ES2.Exists("TechData"))
        {
            ES2.Delete("TechData");
        }
        if (ES2.Exists("TerrainObjectData"))
        {
            ES2.Delete("TerrainObjectData");
        }
        if (ES2.Exists("NotificationData"))
        {
            ES2.Delete("NotificationData");
        }
        dataManager.ClearModeAdditional();
    }

    public void SetCulture(CultureInfo cultureToSet)
    {
        // Sets only the formatting culture of the calling thread; the UI culture is left
        // unchanged.
        Thread.CurrentThread.CurrentCulture = cultureToSet;
    }

    public void TakeScreenshot()
    {
        // Returns at once. The texture is ready only after the end of the current frame.
        dataManager.StartCoroutine(RecordFrame());
    }
    /// <summary>
    /// Note that this coroutine must be bound to an active instance of datamanager in order to work.
    /// </summary>
    /// <returns></returns>
    private IEnumerator RecordFrame()
    {
        // ReadPixels copies from the current render target, so the capture waits until the frame
        // has been fully rendered.
        yield return new WaitForEndOfFrame();
        Texture2D newScreenshotTexture2D = new Texture2D(Screen.width, Screen.height);
        newScreenshotTexture2D.ReadPixels(
            new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        // For example, a 1920x1080 screen with a factor of 0.25 gives 480x270, rounded down by
        // FloorToInt. The texture object passed in is the one stored for the next save.
        TextureScaler.scale(newScreenshotTexture2D, Mathf.FloorToInt(Screen.width * DataManager.Instance.saveScreenTextureSizeFactor), Mathf.FloorToInt(Screen.height * DataManager.Instance.saveScreenTextureSizeFactor), newScreenshotTexture2D.filterMode);
        currentScreenshotTexture = newScreenshotTexture2D;
    }

    #endregion Saving

}
