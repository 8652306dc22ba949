/*
 * A change panel built around a TextMeshPro input field for entering a save name. A configurable
 * placeholder shows the default name. Enable blocks PlayerTouchscreen changes and shows the
 * placeholder. Disable lifts the block and clears both the typed text and the stored result. The
 * returned name is the typed text when there is any, otherwise whatever the placeholder currently
 * shows.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UltimateSurvival;

public class InputFieldChangePanel : ChangePanel {
    [SerializeField]
    protected TMP_InputField inputField;

    protected string returnedSaveName;

    [SerializeField]
    protected string placeholderSaveName;

    public string PlaceholderSaveName {
        get => placeholderSaveName;
        set => placeholderSaveName = value;
    }

    public override void Enable(bool asMaster) {
        base.Enable(asMaster);
        MonoSingleton<PlayerTouchscreen>.Instance.canChange = false;
        // The placeholder is rewritten each time the panel opens, so a PlaceholderSaveName set
        // while the panel was closed shows on the next Enable.
        inputField.placeholder.GetComponent<TextMeshProUGUI>().text = placeholderSaveName;
    }

    public override void Disable(bool asMaster) {
        base.Disable(asMaster);
        MonoSingleton<PlayerTouchscreen>.Instance.canChange = true;
        inputField.text = string.Empty;
        returnedSaveName = string.Empty;
    }

    public void OnEdit() {
        inputField.text = string.Empty;
        inputField.placeholder.enabled = true;
    }

    /// <summary>
    /// After an edit is cancelled, typed text is copied into the placeholder. If the field is later
    /// emptied, the last typed name still shows and is what ReturnSaveName falls back to.
    /// </summary>
    public void OnCancelEdit() {
        if (!inputField.placeholder.enabled) {
            inputField.placeholder.enabled = true;
        }

        if (inputField.text == string.Empty) {
            inputField.placeholder.GetComponent<TextMeshProUGUI>().text = placeholderSaveName;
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

    /// <summary>
    /// The name is worked out again here rather than taken from OnEndEdit, so the result matches
    /// the field even if no end-edit event fired.
    /// </summary>
    public string ReturnSaveName() {
        if (inputField.text == string.Empty) {
            returnedSaveName = inputField.placeholder.GetComponent<TextMeshProUGUI>().text;
        }
        else {
            returnedSaveName = inputField.text;
        }

        return returnedSaveName;
    }

    /// <summary>
    /// While the field has focus, cancel only moves selection back to firstSelected. A second
    /// cancel, with the field no longer focused, fires OnCancelEvents.
    /// </summary>
    public override void OnCancel() {
        if (inputField.isFocused) {
            EventSystem.current.SetSelectedGameObject(firstSelected);
        }
        else {
            OnCancelEvents?.Invoke();
        }
    }
}
