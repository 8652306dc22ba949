/*
 * Save-name input field for the save panel that keeps a localized default name in play. The text
 * field and the placeholder together decide the name. An empty text falls back to the placeholder
 * or, in ReturnSaveNameDefault, to a numbered name. OnEdit, OnCancelEdit and OnEndEdit adjust
 * text, placeholder and returnedSaveName during editing. Cancel and Deselect put the localized
 * default name back.
 */
using TMPro;
using UltimateSurvivalMod;
using UnityEngine;


public class UIInputFieldSavePanelCancelElement : UIInputFieldCancelElement {
    [SerializeField] protected KeyTranslation saveName = KeyTranslation.SaveGame;
    /// <summary>
    /// Side result of the name getters and OnEndEdit; cancel and Deselect reset it to empty.
    /// </summary>
    protected string returnedSaveName;


    public KeyTranslation PlaceholderSaveName {
        get => saveName;
        set => saveName = value;
    }    
    /// <summary>
    /// Returns this object rather than the fallback selectable used by the base class.
    /// </summary>
    public override GameObject GetFirstSelected() {
        return gameObject;
    }
    public override bool OnCancel(out bool removeElement) {
        removeElement = true;
        inputField.text = Language.Get(saveName);
        returnedSaveName = string.Empty;
        return true;
    }
    public void Deselect() {
        inputField.text = Language.Get(saveName);
        returnedSaveName = string.Empty;
        inputField.DeactivateInputField();
        // Clears the queue at this element's level, not only this element.
        GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(level);

    }

    public void RestoreSaveDefaultText() {
        inputField.text = Language.Get(saveName);
    }

    public override void Open() {
        // The placeholder is blanked so an empty field shows nothing while the field is activated
        // for typing.
        inputField.placeholder.GetComponent<TextMeshProUGUI>().text = string.Empty;
        GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, level);
        inputField.ActivateInputField();
    }


    public void OnEdit() {
        inputField.text = string.Empty;
        inputField.placeholder.enabled = true;
    }

    public void OnCancelEdit() {
        if (inputField.placeholder.enabled == false) {
            inputField.placeholder.enabled = true;
        }
        // The placeholder keeps the typed text if there is any, otherwise the localized default
        // name, so an empty field still shows a name.
        if (inputField.text == string.Empty) {
            inputField.placeholder.GetComponent<TextMeshProUGUI>().text = Language.Get(saveName);
        }
        else {
            inputField.placeholder.GetComponent<TextMeshProUGUI>().text = inputField.text;
        }

    }

    public void OnEndEdit() {
        if (inputField.text == string.Empty) {
            returnedSaveName = inputField.placeholder.GetComponent<TextMeshProUGUI>().text;
        }
        else {
            returnedSaveName = inputField.text;
        }
    }
    public string ReturnSaveName() {
        if (inputField.text == string.Empty) {
            returnedSaveName = inputField.placeholder.GetComponent<TextMeshProUGUI>().text;
        }
        else {
            returnedSaveName = inputField.text;
        }
        return returnedSaveName;
    }
    private int defaultSaveIndex;
    /// <summary>
    /// Each call with an empty field uses up one number. For example, a stored index of 3 returns
    /// "SAVE GAME 3" and stores 4 both in PlayerPrefsManager and through ES2, so the next default
    /// name is "SAVE GAME 4".
    /// </summary>
    public string ReturnSaveNameDefault() {
        if (inputField.text == string.Empty) {
            defaultSaveIndex = DataManager.Instance.PlayerPrefsManager.GetDefaultSaveIndex();
            returnedSaveName = "SAVE GAME " + defaultSaveIndex;
            defaultSaveIndex++;
            DataManager.Instance.PlayerPrefsManager.SetDefaultSaveIndex(defaultSaveIndex);
            ES2.Save(defaultSaveIndex, "playerProfile?tag=defaultSaveIndex");

        }
        else {
            returnedSaveName = inputField.text;
        }
        return returnedSaveName;
    }
}
