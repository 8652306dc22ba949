/*
 * Finds save folders under a relative ES2 root, reads each folder's GameData file into a GameData
 * summary, and loads save screenshots lazily. CollectGamesData calls CollectSaveFolders, which
 * keeps only folders whose GameData file has a RealSaveName tag, then builds one summary per
 * folder in the same order. Screenshot requests go into a queue that a single coroutine drains,
 * one load per frame, on a MonoBehaviour supplied by the caller; the coroutine field also serves
 * as the running flag.
 */
namespace Evlemex.OccupyMars.SaveSystem {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using DynamicSaveHelpers;
    using UnityEngine;

    public class GameSaveFoldersHelper {
        /// <summary>
        /// Names of the data and screenshot files inside each save folder; paths are built as
        /// root/folder/name.
        /// </summary>
        public const string GAME_DATA_FILE_NAME = "GameData";
        public const string GAME_SCREENSHOT_FILE_NAME = "GameScreenshot";

        public delegate void ApplyLoadedScreenshotDelegate(Texture2D texture);

        /// <summary>
        /// Read-only summary of one save; the date and time strings are formatted once in the
        /// constructor from saveDateTime.
        /// </summary>
        public struct GameData {
            public bool HasScreen => saveScreen != null;

            internal readonly GameMode gameMode;
            internal readonly string saveFolderName;
            internal readonly string saveName;
            internal readonly Texture2D saveScreen;
            internal readonly string saveDate;
            internal readonly string saveTime;
            internal readonly DateTime saveDateTime;
            internal readonly bool achievementAvailable;
            internal readonly int difficultyLevel;
            internal readonly bool isSaveMadeManually;
            internal readonly string saveGameVersion;

            /// <summary>
            /// Folder and save names must be non-null or an ArgumentNullException is thrown; the
            /// screenshot may be null, which HasScreen reports, and a null game version falls back
            /// to the same fixed default string CollectGamesData uses.
            /// </summary>
            public GameData(
                GameMode gameMode, string saveFolderName, string saveName,
                Texture2D saveScreen, DateTime saveDateTime,
                bool achievementAvailable,
                int difficultyLevel, bool isSaveMadeManually, string saveGameVersion) {
                this.gameMode = gameMode;
                this.saveFolderName = saveFolderName ?? throw new ArgumentNullException(nameof(saveFolderName));
                this.saveName = saveName ?? throw new ArgumentNullException(nameof(saveName));
                this.saveScreen = saveScreen;
                // No culture is passed, so the month name follows the current culture.
                this.saveDate = saveDateTime.ToString("MMM-dd-yyyy");
                this.saveTime = saveDateTime.ToString("HH:mm:ss");
                this.saveDateTime = saveDateTime;
                this.achievementAvailable = achievementAvailable;
                this.difficultyLevel = difficultyLevel;
                this.isSaveMadeManually = isSaveMadeManually;
                this.saveGameVersion = saveGameVersion ?? "0.122.2";
            }
        }

        private string relativeSaveRoot;

        private Coroutine screenshotsLoadingCoroutine;

        private MonoBehaviour screenshotsLoadingInvoker;

        private Queue<(string saveFolder, ApplyLoadedScreenshotDelegate applyMethod)>
            screenshotsToLoad = new Queue<(string, ApplyLoadedScreenshotDelegate)>();

        /// <summary>
        /// Reused list holding the additional modes of the last save read by GetMode; it is cleared
        /// before each fill.
        /// </summary>
        private List<GameModeAdditional> saveModeAdditionalFromES2Cache = new List<GameModeAdditional>();

        public GameSaveFoldersHelper(string relativeSaveRoot) {
            this.relativeSaveRoot = relativeSaveRoot ?? throw new ArgumentNullException(nameof(relativeSaveRoot));
        }

        /// <summary>
        /// A save whose additional modes include AfterIntro counts as Campaign whatever its stored
        /// GameMode; otherwise, or when no additional modes were saved, the stored GameMode key is
        /// returned.
        /// </summary>
        protected GameMode GetMode(ISaveHelper saveHelper) {
            if (saveHelper.Exists("GameModeAdditional")) {
                saveModeAdditionalFromES2Cache.Clear();
                saveModeAdditionalFromES2Cache.AddRange(saveHelper.LoadArray<GameModeAdditional>
                    ("GameModeAdditional"));

                if (saveModeAdditionalFromES2Cache.Contains(GameModeAdditional.AfterIntro)) {
                    return GameMode.Campaign;
                } else {
                    return saveHelper.Load<GameMode>("GameMode");
                }
            } else {
                return saveHelper.Load<GameMode>("GameMode");
            }
        }

        public GameData[] CollectGamesData() {
            var saveFolders = CollectSaveFolders();

            var gameDataArray = new GameData[saveFolders.Length];

            // Optional keys fall back to defaults: no screenshot, achievements 0 read as false,
            // difficulty 0, manual save true and the default version string. RealSaveName and
            // RealSaveDate are loaded without defaults; CollectSaveFolders has already checked
            // that RealSaveName is present.
            for (int folderIndex = 0; folderIndex < saveFolders.Length; folderIndex++) {
                ISaveHelper saveHelper = new SingleFileSaveHelper
                    (relativeSaveRoot + '/' + saveFolders[folderIndex] + '/' + GAME_DATA_FILE_NAME);

                gameDataArray[folderIndex] = new GameData(GetMode(saveHelper), saveFolders[folderIndex],
                        saveHelper.Load<string>("RealSaveName"),
                        saveHelper.LoadIfExistsOrDefault<Texture2D>("SaveScreen",
                            defaultValue: null),
                        saveHelper.Load<RealDateES2>("RealSaveDate").CreateDateTime(),
                        Convert.ToBoolean(saveHelper.LoadIfExistsOrDefault<int>
                            ("AvailableAchievements", 0)),
                        saveHelper.LoadIfExistsOrDefault<int>(
                            "DifficultyLevel",
                            0),
                        saveHelper.LoadIfExistsOrDefault<bool>("IsSaveMadeManually", true),
                        saveHelper.LoadIfExistsOrDefault<string>("GameVersion", "0.122.2"));
            }

            return gameDataArray;
        }

        /// <summary>
        /// Returns an empty array when the root does not exist; the queue collects only valid
        /// folders, in the order ES2 listed them.
        /// </summary>
        public string[] CollectSaveFolders() {
            var lastSaveFolders = Array.Empty<string>();

            if (ES2.Exists(relativeSaveRoot + '/')) {
                lastSaveFolders = ES2.GetFolders(relativeSaveRoot + '/');
            }

            Queue<string> actualSaveFolders = new Queue<string>();

            foreach (string folder in lastSaveFolders) {
                if (IsValidSaveFolder(folder) == true) {
                    actualSaveFolders.Enqueue(folder);
                }
            }

            return actualSaveFolders.ToArray();
        }

        /// <summary>
        /// The ?tag= suffix makes ES2.Exists check for the RealSaveName tag inside the GameData
        /// file rather than just the file, so a folder whose file lacks that tag is left out.
        /// </summary>
        public bool IsValidSaveFolder(string folder) {
            const string saveRealNameTag = GAME_DATA_FILE_NAME + "?tag=RealSaveName";

            string path = relativeSaveRoot + '/' + folder + '/' + saveRealNameTag;

            if (ES2.Exists(path) == false) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Always queues the request. A new coroutine starts on the invoker only when none is
        /// running or the current invoker is destroyed or inactive in the hierarchy, and then the
        /// call returns true; otherwise it returns false and the running coroutine serves the
        /// queued request.
        /// </summary>
        public bool TryStartScreenshotsLoadingCoroutineOn
            (MonoBehaviour invoker, string saveFolder, ApplyLoadedScreenshotDelegate applyMethod) {
            screenshotsToLoad.Enqueue((saveFolder, applyMethod));

            // The invoker null check uses Unity's overloaded equality, so a destroyed invoker
            // counts as null.
            if (screenshotsLoadingCoroutine == null || screenshotsLoadingInvoker == null ||
                !screenshotsLoadingInvoker.gameObject.activeInHierarchy) {
                screenshotsLoadingInvoker = invoker;
                screenshotsLoadingCoroutine = invoker.StartCoroutine(ScreenshotsLoadingCoroutine());

                return true;
            }

            return false;
        }

        /// <summary>
        /// Waits one frame before each load, spreading screenshot loads across frames; the queue
        /// count is rechecked on every pass, so requests added while running are handled by this
        /// same coroutine.
        /// </summary>
        private IEnumerator ScreenshotsLoadingCoroutine() {
            try {
            while (screenshotsToLoad.Count > 0) {
                yield return null;

                var (saveFolder, applyMethod) = screenshotsToLoad.Dequeue();
                // The texture comes from the SaveScreen tag of the separate screenshot file and is
                // handed to the request's callback.
                var texture =
                    ES2.Load<Texture2D>(relativeSaveRoot + '/' + saveFolder + '/' + GAME_SCREENSHOT_FILE_NAME +
                                        "?tag=SaveScreen");
                applyMethod(texture);
            }
            } finally {
                // Cleared when the loop ends, so the next request starts a new coroutine.
                screenshotsLoadingCoroutine = null;
            }
        }
    }
}
