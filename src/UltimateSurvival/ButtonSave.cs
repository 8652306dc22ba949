/*
 * Backs one save-slot button in a load/save list. A caller fills it through one of the SetButton
 * overloads. The full overload also sets date, time, difficulty, version and achievement labels,
 * and hands the screenshot to a delayed coroutine. SelectButton registers this slot's label and
 * file with the shared SaveFileManager, then copies this slot's version text into whichever save
 * panel is assigned. Load then asks the SaveFileManager to load the selected save.
 */
namespace UltimateSurvival
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Object = UnityEngine.Object;
    public class ButtonSave : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI btnText;

        string fileName;

        [SerializeField]
        Button button;
        [SerializeField]
        Image screenImage;

        [SerializeField]
        TextMeshProUGUI dateText;
        [SerializeField]
        TextMeshProUGUI timeText;
        [SerializeField]
        TextMeshProUGUI difficultyLevel;
        [SerializeField]
        TextMeshProUGUI gameVersion;
        [SerializeField]
        GameObject achievementIcon;

        public Button Button => button;

        DateTime dateTime;

        [SerializeField]
        SaveLoadMainMenuPanel savePanelMainMenu;
        [SerializeField]
        LoadGamePausePanel savePanelPauseMenu;

        public DateTime DateTime => dateTime;

        /// <summary>
        /// Light overload: it sets only the label, the GameObject name and the file key, and leaves
        /// date, time, difficulty, version, achievement and image as they were.
        /// </summary>
        public void SetButton(string buttonName, string fileName)
        {
            btnText.text = buttonName;
            // This is the GameObject's own name, so the button shows up under the slot label in
            // the hierarchy.
            name = buttonName;
            this.fileName = fileName;
        }
        public void SetButton(string buttonName, string fileName, Texture2D screenshotTexture, string saveDate, string saveTime, int loadImageDelay, DateTime dateTime, bool achievementAvailable, int difficulty, string gameVersion)
        {
            btnText.text = buttonName;
            name = buttonName;
            this.fileName = fileName;
            dateText.text = saveDate;
            timeText.text = saveTime;
            SetDifficultyLevelText(difficulty);
            this.dateTime = dateTime;
            this.gameVersion.text = gameVersion;
            achievementIcon.SetActive(achievementAvailable);


            // The coroutine runs on DataManager.Instance rather than on this button, so the
            // delayed image load depends on the DataManager object's lifetime. With no screenshot
            // the image keeps its current sprite.
            if (screenshotTexture != null)
            {
                DataManager.Instance.StartCoroutine(LoadImage(screenshotTexture, loadImageDelay));
            }

        }

        /// <summary>
        /// Maps 0, 1 and 2 to the localized Easy, Medium and Hard strings; any other value leaves
        /// the label empty.
        /// </summary>
        public void SetDifficultyLevelText(int difficulty)
        {
            string diffText = "";
            switch (difficulty)
            {
                case 0:
                    diffText = Language.Get(KeyTranslation.Easy);
                    break;
                case 1:
                    diffText = Language.Get(KeyTranslation.Medium);
                    break;
                case 2:
                    diffText = Language.Get(KeyTranslation.Hard);
                    break;
            }
            difficultyLevel.text = diffText;
        }
        /// <summary>
        /// Yields one frame per count before setting the sprite. With count 3 the sprite is set
        /// after the third yielded frame; with 0 or less it is set at once inside StartCoroutine.
        /// </summary>
        IEnumerator LoadImage(Texture2D screenshotTexture, int count)
        {
            for (int i = 0; i < count; i++)
            {
                yield return null;
            }
            ApplyTexture(screenshotTexture);
        }

        public void ApplyTexture(Texture2D screenshotTexture)
        {
            screenImage.sprite = screenshotTexture.ConvertTextureToSprite();
        }
        /// <summary>
        /// The SaveFileManager must hold this slot before Load is used. The version text is pushed
        /// right after, so the panel knows the version of the slot just picked.
        /// </summary>
        public void SelectButton()
        {
            DataManager.Instance.SaveFileManager.SetSaveData(btnText.text, fileName, true);
            GetSaveGameVersion();
        }

        public void Load()
        {
            DataManager.Instance.SaveFileManager.LoadGame();
        }

        public void GetSaveGameVersion()
        {
            // Unity's object-to-bool test is false for an unassigned or destroyed panel. The
            // main-menu panel is preferred when both are set.
            if (savePanelMainMenu)
            {
                savePanelMainMenu.ActualSaveGameVersion = gameVersion.text;
            }
            else if (savePanelPauseMenu)
            {
                savePanelPauseMenu.ActualSaveGameVersion = gameVersion.text;
            }
        }
    }
}
