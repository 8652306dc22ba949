using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp;

using System.Globalization;
using Freeplay.Data;
using System.Text;
using DataSlider;
using Cinemachine;
using Sirenix.OdinInspector;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.Utils.Keys;

/// <summary>
/// This class is a class that is responsible for the behaviour of the save panel
/// /so far, was also responsible on saving data, this has been moved to SaveFileManager
/// </summary>
public class SaveGamePausePanel : LoadGamePausePanel
{
    [SerializeField] Button saveButton;
    [SerializeField] Button newSaveButton;
    [SerializeField] CanvasGroup savePopUp;
    [SerializeField] PopUpController newSavePopUpController;
    [SerializeField] PopUpController savePopUpController;
    [SerializeField] UIInputFieldSavePanelCancelElement inputFieldPanel;
    StringBuilder saveNameBuilder = new StringBuilder();
    /// <summary>
    /// This method saves game in new save.
    /// </summary>
    public void SaveGame()
    {
        if (DataManager.Instance.CanSave)
        {
            // This writes to the name last passed to SetSaveData, which overwrites that save.
            DataManager.Instance.SaveFileManager.SaveGame();
            SetSelectedNewSave();

        }
        else
        {
            InfoPanelManager.Instance.ShowMessage(Language.Get(KeyTranslation.CantSaveRightNow), Values.NotificationValue.MEDOUM_PRIORITY, true, Color.red, InfoPanelManager.MType.Info);
        }
    }
    /// <summary>
    /// This method checks actual selected element - whether it is NewSave or not.
    /// </summary>
    public void SaveGameMain()
    {
        if (lastSelected == newSaveButton.GetComponent<ButtonSave>())
        {
            newSavePopUpController.MainButtonClick();// set active new save

        }
        else
        {
            savePopUpController.MainButtonClick(); // set active overwrite existing save
        }
    }
    /// <summary>
    /// Sets up a save list button; saves that were not made manually are hidden.
    /// </summary>
    /// <param name="newButton"></param>
    /// <param name="realSaveName"></param>
    /// <param name="saveNameInFolder"></param>
    /// <param name="saveScreen"></param>
    /// <param name="saveDate"></param>
    /// <param name="saveTime"></param>
    /// <param name="loadImageDelay"></param>
    /// <param name="dateTime"></param>
    public override void SaveButtonSetter(ButtonSave newButton, string realSaveName, string saveNameInFolder, Texture2D saveScreen, string saveDate, string saveTime, int loadImageDelay, System.DateTime dateTime, bool achievementAvailable, int difficultyLevel, bool isSaveMadeManually, string gameVersion)
    {
        if (isSaveMadeManually)
        {
            bool isPolish = CultureInfo.CurrentCulture.Name.Contains("ar-");
            string correctDate = saveDate;
            if (isPolish)
            {
                // Month, day and year are joined with '-' and no zero padding.
                correctDate = dateTime.Month.ToString() + "-" + dateTime.Day.ToString() + "-" + (dateTime.Year).ToString();
            }
            newButton.gameObject.SetActive(true);
            // The button is placed beside the list prefab, and its transform is reset so the
            // parent's layout decides its position.
            newButton.transform.SetParent(saveListElementPrefab.transform.parent);
            newButton.transform.localPosition = Vector2.zero;
            newButton.transform.localRotation = Quaternion.Euler(Vector3.zero);
            newButton.transform.localScale = Vector3.one;
            newButton.SetButton(realSaveName, saveNameInFolder, saveScreen, correctDate, saveTime, loadImageDelay, dateTime, achievementAvailable, difficultyLevel, gameVersion);
            actualSaveButtons.Add(newButton);
        }
        else
        {
            // Hidden buttons are not added to actualSaveButtons, so index 0 there is always a
            // visible manual save.
            newButton.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// In update is checked whether the submit key was pressed and active state of pop ups.
    /// Depending on whether save (not new) is selected can be open - led to needs from narrative or run direct overwite method.
    /// </summary>
    private void Update()
    {
        // Submit is handled only when both the delete and save popups are fully hidden and no
        // panel transition runs.
        if (enabled && deletePopUp.alpha == 0f && savePopUp.alpha == 0f)
        {
            if (!pauseMenuManager.IsTransitionCorutineRunning &&
               GameControllerSecond.RewiredInput.inputVarUI.submit)
            {
                // With an empty selectable queue the save button is pressed. Otherwise the
                // new-save popup opens.
                if (GameControllerSecond.MasterChangePanel.isSelectableQuequeEmpty())
                {
                    saveButton.onClick.Invoke();
                }
                else
                {
                    newSavePopUpController.OpenPopUp();
                }
            }
        }
    }
    // Replaces characters that are not allowed in folder names.
    private string SwapNotAllowedSigns(string saveName)
    {
        // This applies to the raw input, so "a:b/c" becomes "a+b+c".
        return saveName.Replace(":", "+").Replace("/", "+").Replace("\\", "+").Replace("?", "+")
            .Replace("\"", "+").Replace("<", "+").Replace(">", "+").Replace("|", "+");
    }
    /// <summary>
    /// This method is responsible for setting key save name of new save.
    /// </summary>
    public void NewSaveData()
    {
        if (DataManager.Instance.CanSave)
        {
            System.DateTime dateTime = System.DateTime.Now;
            // This is used only in the log line below.
            CultureInfo lastUpdate = CultureInfo.CurrentCulture;

            // Saves made after the intro are filed under Campaign, matching how AutoSave names
            // them.
            if (DataManager.Instance.GetModeAdditional().Contains(GameModeAdditional.AfterIntro))
            {
                currentSaveCategory = GameMode.Campaign;
            }
            else
            {
                currentSaveCategory = DataManager.Instance.GetMode();
            }

            string saveNameDefault = inputFieldPanel.ReturnSaveNameDefault(); //default save name (input field content)

            string saveName = SwapNotAllowedSigns(saveNameDefault);
            int index = 0;
            do
            {
                saveNameBuilder.Clear();
                // The number is month*11160 + hour*360 + minute*60 + second, and the day is not
                // part of it. For example, month 3 at 14:05:09 gives 33480 + 5040 + 300 + 9 =
                // 38829. Different times can give the same number, and the loop below handles
                // duplicates.
                saveNameBuilder.Append(dateTime.Month * 360 * 31 + dateTime.Hour * 360 + dateTime.Minute * 60 + dateTime.Second);
                saveNameBuilder.Append(" ");
                saveNameBuilder.Append(SwapNotAllowedSigns(saveNameDefault));
                if (index != 0)
                {
                    saveNameBuilder.Append(" (");
                    saveNameBuilder.Append(index);
                    saveNameBuilder.Append(")");
                }
                saveName = saveNameBuilder.ToString();
                index++;
            } while (DataManager.Instance.SaveFileManager.CheckSaveName(saveName));

            // set actual save key name (hidden for player name) and actual save name - displayed for ut
            DataManager.Instance.SaveFileManager.SetSaveData(saveNameDefault, saveName, true);
            DataManager.Instance.SaveFileManager.SaveGame();

            Debug.Log(string.Format(
                "{0}, {1}, {2}, {3}, {4}",
                GameMode.Campaign, GameMode.FreePlay, GameMode.None, 
                lastUpdate.Name, saveNameDefault));

            SetSelectedNewSave();
        }
        else
        {
            InfoPanelManager.Instance.ShowMessage(Language.Get(KeyTranslation.CantSaveRightNow), Values.NotificationValue.MEDOUM_PRIORITY, true, Color.red, InfoPanelManager.MType.Info);
        }
    }
    /// <summary>
    /// This method sets setlected button and is called from started panel method.
    /// </summary>
    public void SetSelectedNewSave()
    {
        OnCategoryChange((int)currentSaveCategory);

        if (actualSaveButtons.Count > 0)
        {
            // With no listed saves, the selection stays on what MasterChangePanel held before.
            GameControllerSecond.MasterChangePanel.SetLastSelected(actualSaveButtons[0].gameObject);
        }
        GameControllerSecond.MasterChangePanel.SelectLastSelected();
    }
}
