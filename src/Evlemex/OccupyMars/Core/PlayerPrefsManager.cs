/*
 * Wraps Unity PlayerPrefs behind a fixed set of keys, giving typed set, get, has and delete calls
 * for save bookkeeping, startup and tutorial flags, plus free-form statistics keys chosen by the
 * caller. Absent keys read back as -1 for ints and floats and as null for strings, and boolean
 * flags are stored as the int 1. DeleteRewiredPrefs takes a snapshot of the keys that must
 * survive, wipes every preference, then writes the kept ones back, so its reads must come before
 * DeleteAll.
 */
namespace Evlemex.OccupyMars.Core {
    using UnityEngine;

    public class PlayerPrefsManager {
        /// <summary>
        /// Key names as stored on disk; renaming one makes any value saved under the old name
        /// unreachable.
        /// </summary>
        private const string newGameStartedTag = "newGameStarted";
        private const string lastSaveTag = "LastSave";
        private const string defaultSaveIndexTag = "defaultSaveIndex";
        private const string initApplicationTag = "InitApplication";
        private const string rewiredDataVersionTag = "ReviredDataVersion";

        private bool HasTag(string tag) {
            return PlayerPrefs.HasKey(tag);
        }

        private void DeleteTag(string tag) {
            PlayerPrefs.DeleteKey(tag);
        }

        /// <summary>
        /// Returns -1 when the key is absent, so a missing value can be told apart from a stored
        /// one only as long as -1 itself is never stored.
        /// </summary>
        private int GetIntTagState(string tag) {
            if (HasTag(tag)) {
                return PlayerPrefs.GetInt(tag);
            }

            return -1;
        }

        private void SetIntTagState(string tag, int value) {
            PlayerPrefs.SetInt(tag, value);
        }

        /// <summary>
        /// Same absent-key convention as the int reader, here as -1f.
        /// </summary>
        float GetFloatTagState(string tag) {
            if (HasTag(tag)) {
                return PlayerPrefs.GetFloat(tag);
            }

            return -1f;
        }

        void SetFloatTagState(string tag, float value) {
            PlayerPrefs.SetFloat(tag, value);
        }

        /// <summary>
        /// Null marks an absent key.
        /// </summary>
        private string GetStringTagState(string tag) {
            if (HasTag(tag)) {
                return PlayerPrefs.GetString(tag);
            }
            return null;
        }

        private void SetStringTagState(string tag, string value) {
            PlayerPrefs.SetString(tag, value);
        }
        public void SetLastSaveTag(string value) {
            SetStringTagState(lastSaveTag, value);
        }

        public string GetLastSaveTag() {
            return GetStringTagState(lastSaveTag);
        }

        public bool HasLastSaveTag() {
            return HasTag(lastSaveTag);
        }

        public void DeleteLastSaveTag() {
            DeleteTag(lastSaveTag);
        }


        public void SetDefaultSaveIndex(int value) {
            SetIntTagState(defaultSaveIndexTag, value);
        }

        /// <summary>
        /// Reads PlayerPrefs directly rather than through GetIntTagState, so an absent key yields
        /// Unity's default of 0 instead of -1; HasDefaultSaveIndex tells the two cases apart.
        /// </summary>
        public int GetDefaultSaveIndex() {
            return PlayerPrefs.GetInt(defaultSaveIndexTag);
        }

        /// <summary>
        /// Private; DeleteRewiredPrefs uses it to decide whether the index is rewritten after the
        /// wipe.
        /// </summary>
        private bool HasDefaultSaveIndex() {
            return HasTag(defaultSaveIndexTag);
        }

        public void SetNewGameStartedTag(int value) {
            SetIntTagState(newGameStartedTag, value);
        }

        public int GetNewGameStartedTag() {
            return GetIntTagState(newGameStartedTag);
        }

        public bool HasNewGameStartedTag() {
            return HasTag(newGameStartedTag);
        }

        public void DeleteNewGameStartedTag() {
            DeleteTag(newGameStartedTag);
        }


        public void SetInitApplicationTag(int value) {
            SetIntTagState(initApplicationTag, value);
        }

        public int GetInitApplicationTag() {
            return GetIntTagState(initApplicationTag);
        }

        public bool HasInitApplicationTag() {
            return HasTag(initApplicationTag);
        }

        public void DeleteInitApplicationTag() {
            DeleteTag(initApplicationTag);
        }

        public void SetRewiredDataVersionTag(int value) {
            SetIntTagState(rewiredDataVersionTag, value);
        }

        public int GetRewiredDataVersionTag() {
            return GetIntTagState(rewiredDataVersionTag);
        }

        public bool HasRewiredDataVersionTag() {
            return HasTag(rewiredDataVersionTag);
        }

        public void DeleteRewiredDataVersionTag() {
            DeleteTag(rewiredDataVersionTag);
        }

        /// <summary>
        /// The key comes from the caller rather than the constants above, so these entries are not
        /// kept by DeleteRewiredPrefs.
        /// </summary>
        public void SetSstatisticsTag(string tag, string value) {
            SetStringTagState(tag, value);
        }

        /// <summary>
        /// Writes an empty string rather than deleting, so the key still exists afterwards.
        /// </summary>
        public void ClearSstatisticsTag(string tag) {
            SetStringTagState(tag, string.Empty);
        }

        /// <summary>
        /// Flag that is only ever set to 1; nothing here clears it except a full wipe, and
        /// IsCampaignFinished reads an absent key or any other value as false.
        /// </summary>
        const string campaignFinishedTag = "IsCampaignFinished";
        public void SetCampaignFinished() {
            SetIntTagState(campaignFinishedTag, 1);
        }

        public bool IsCampaignFinished() {
            return GetIntTagState(campaignFinishedTag) == 1;
        }

        public bool HasCampaignFinishedTag() {
            return HasTag(campaignFinishedTag);
        }

        const string tutorialPopupTag = "IsTutorialPopupShown";
        public void SetTutorialPopupShown() {
            SetIntTagState(tutorialPopupTag, 1);
        }

        public bool IsTutorialPopupShown() {
            return GetIntTagState(tutorialPopupTag) == 1;
        }

        public bool HasTutorialPopupShownTag() {
            return HasTag(tutorialPopupTag);
        }
        
        const string baseTutorialsTag = "IsBaseTutorialFinished";
        public void SetBaseTutorialsCompleted() {
            SetIntTagState(baseTutorialsTag, 1);
        }

        public bool IsBaseTutorialsCompleted() {
            return GetIntTagState(baseTutorialsTag) == 1;
        }

        public bool HasBaseTutorialsCompletedTag() {
            return HasTag(baseTutorialsTag);
        }

        /// <summary>
        /// Keeps the last save name, default save index, application-init value and the three flags
        /// across a full PlayerPrefs wipe; every other key, including the Rewired data version and
        /// statistics keys, is removed. Example: if the campaign key holds 1 and the tutorial popup
        /// key holds 0, only the campaign key comes back, because flags that read false are not
        /// rewritten.
        /// </summary>
        public void DeleteRewiredPrefs() {
            (bool HasTag, string tag) lastSave = (HasLastSaveTag(), GetLastSaveTag());
            (bool HasTag, int index) saveIndex = (HasDefaultSaveIndex(), GetDefaultSaveIndex());
            (bool HasTag, int isInitApplication) initApplication = (HasInitApplicationTag(), GetInitApplicationTag());
            (bool HasTag, bool isCampaignFinished) campaignFinished = (HasCampaignFinishedTag(), IsCampaignFinished());
            (bool HasTag, bool isCampaignFinished) baseTutorials = (HasBaseTutorialsCompletedTag(), IsBaseTutorialsCompleted());
            (bool HasTag, bool isPopupShown) tutorialPopup = (HasTutorialPopupShownTag(), IsTutorialPopupShown());

            // Every kept value was captured into the tuples above first, because this call removes
            // them.
            DeleteAll();

            // Each value is rewritten only if its key existed before the wipe, so absent keys stay
            // absent instead of being created with defaults such as the 0 that GetDefaultSaveIndex
            // returns.
            if (lastSave.HasTag) {
                SetLastSaveTag(lastSave.tag);
            }

            if (saveIndex.HasTag) {
                SetDefaultSaveIndex(saveIndex.index);
            }

            if (initApplication.HasTag) {
                SetInitApplicationTag(initApplication.isInitApplication);
            }

            if (campaignFinished.HasTag && campaignFinished.isCampaignFinished)
            {
                SetCampaignFinished();
            }

            if (baseTutorials.HasTag && baseTutorials.isCampaignFinished)
            {
                SetBaseTutorialsCompleted();
            }

            if (tutorialPopup.HasTag && tutorialPopup.isPopupShown) {
                SetTutorialPopupShown();
            }
        }

        /// <summary>
        /// Static and unconditional: clears every PlayerPrefs key, not only the ones this class
        /// names.
        /// </summary>
        public static void DeleteAll() {
            PlayerPrefs.DeleteAll();
        }
    }
}
