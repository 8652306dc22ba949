using TMPro;
using UnityEngine;
using Evlemex.OccupyMars.UI.ChangePanel;

namespace Evlemex.OccupyMars.Building
{
    /// <summary>
    /// Keeps an editable input field and a separate display text. The display changes only on
    /// OnFinishEdit or SetText.
    /// </summary>
    public class BoardTextEditor : MonoBehaviour
    {
        #region Member Variables

        [SerializeField] string textPanelGroupName;
        [SerializeField] private TMP_InputField textInput;
        [SerializeField] private TMP_Text finalText;

        public bool EditingText { get { return editingText; } }
        bool editingText = false;

        #endregion

        #region Public Methods

        /// <summary>
        /// Enables the text panel group
        /// Disables text input editing
        /// </summary>
        /// <param name="mainPanelGroup"></param>
        public void EnableEditScreen(ChangePanelGroup mainPanelGroup)
        {
            mainPanelGroup.EnableGroup(textPanelGroupName);

            // Opening the edit screen leaves the input locked until EnableTextEditing is called.
            DisableTextEditing();
        }

        /// <summary>
        /// Exits the current group and applies the edited text
        /// Disables panel editings
        /// </summary>
        /// <param name="mainPanelGroup"></param>
        public void DisableEditScreen(ChangePanelGroup mainPanelGroup)
        {
            // checking if text is being edited
            if (EditingText)
            DisableTextEditing();

            // opening last screen
            mainPanelGroup.DisableLastGroup();

            // release resources
            OnFinishEdit();
        }

        /// <summary>
        /// Enables text input editing
        /// </summary>
        public void EnableTextEditing()
        {
            textInput.interactable = true;
            // Gives the field focus so typing starts straight away.
            textInput.ActivateInputField();
            editingText = true;
        }

        /// <summary>
        /// Disables text input editing
        /// </summary>
        public void DisableTextEditing()
        {
            textInput.interactable = false;
            textInput.DeactivateInputField();
            editingText = false;
        }

        /// <summary>
        /// Converts visible text on board to the one seen in game
        /// </summary>
        public void OnFinishEdit()
        {
            // Called from DisableEditScreen, so edits appear on the board only after the edit
            // screen is left.
            finalText.text = GetText();
        }

        /// <summary>
        /// Returns the currently shown text
        /// </summary>
        public string GetText()
        {
            return textInput.text;
        }

        /// <summary>
        /// Sets one text on board and one reading
        /// </summary>
        /// <param name="textToAdd"></param>
        public void SetText(string textToAdd)
        {
            textInput.text = textToAdd;
            // Sets both texts, so loaded text shows without entering edit mode and the next save
            // writes the same text back.
            finalText.text = textToAdd;
        }
        #endregion
    }
}
