/*
 * Shows a board that displays either text or a chosen image, and switches it into an edit mode
 * with the matching editor. currentPanel selects which side is shown (0 for text, 1 for image).
 * Awake and LoadBoard show that side's canvas and hide the other; EnterScreen hides it and opens
 * its editor; ExitScreen closes the editor and shows the canvas again. The panel index, text and
 * image id are saved with ES2 under savingPath plus the piece ID on each save event, and restored
 * when loading finishes. The tablet methods move the canvas children between the Default and UI
 * layers.
 */
using UltimateSurvival.Building;
using UnityEngine;
using UnityEngine.UI;
using Evlemex.OccupyMars.UI.ChangePanel;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.Building
{
    /// <summary>
    /// A class for managing interactions with a board, including updating the board's image and text with user input.
    /// </summary>
    public class BoardInteraction : MonoBehaviour
    {
        #region Serialized Fields

        [SerializeField] BuildingPiece buildingPiece;
        [SerializeField] private ChangePanelGroup mainChangePanelGroup;
        [SerializeField] CanvasGroup textPanelCanvas;
        [SerializeField] CanvasGroup imagePanelCanvas;
        [SerializeField] Evlemex.OccupyMars.Building.BoardTextEditor textEditor;
        [SerializeField] Evlemex.OccupyMars.Building.BoardImageEditor imageEditor;
        [SerializeField] Image backgroundImage;
        /// <summary>
        /// Set in the inspector as a tag name. Awake turns it into an ES2 path with that tag, and
        /// each board appends its piece ID so boards are stored under separate keys.
        /// </summary>
        [SerializeField] string savingPath;

        /// <summary>
        /// List of the children of the canvases.
        /// </summary>
        [SerializeField] Transform[] canvasesChildrens = new Transform[0];

        #endregion

        #region Member Variables

        /// <summary>
        /// The original background colour, captured once so ExitScreen can restore the alpha that
        /// EnterScreen sets to zero.
        /// </summary>
        private Color backgroundColor;

        /// <summary>
        /// 0 - text, 1 - sprite
        /// </summary>
        // IMPORTANT: DO NOT FORGET TO MODIFY THE ES2 ACCORDINGLY
        int currentPanel = 0; // default first panel

        [SerializeField] private Monitor2 monitor2;

        #endregion

        #region Unity Methods

        private void Awake()
        {
            // setting colors
            backgroundColor = backgroundImage.color;

            savingPath = "GameData?tag=" + savingPath;

            // setting up canvases
            if (currentPanel == 0)
            {
                // text active
                EnableCanvasGroup(textPanelCanvas);
                DisableCanvasGroup(imagePanelCanvas);
            }
            else
            {
                // sprite active
                EnableCanvasGroup(imagePanelCanvas);
                DisableCanvasGroup(textPanelCanvas);
            }

            // setting up editorScreens
            textEditor.DisableEditScreen(mainChangePanelGroup);
            // Both editors start closed. Each DisableEditScreen call also closes the last group of
            // mainChangePanelGroup and copies the input text into the displayed text.
            imageEditor.DisableEditScreen(mainChangePanelGroup);

            // Save and load are driven by DataManager events; OnDestroy removes both handlers.
            DataManager.OnSaveData += SaveBoard;
            DataManager.OnLoadFinish += LoadBoard;
        }

        private void OnDestroy()
        {
            DataManager.OnSaveData -= SaveBoard;
            DataManager.OnLoadFinish -= LoadBoard;

        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Makes board editable
        /// </summary>
        public void EnterScreen()
        {
            // Only alpha changes, so the background vanishes while editing and keeps its tint for
            // ExitScreen.
            backgroundImage.color = new Color(backgroundColor.r, backgroundColor.g, backgroundColor.b, 0f); // fully transparent

            mainChangePanelGroup.DisableLastGroup();

            // Only the shown canvas is hidden here. The other one is already hidden by Awake or
            // LoadBoard, so both are hidden while editing.
            if (currentPanel == 0)
            {
                textEditor.EnableEditScreen(mainChangePanelGroup);
                DisableCanvasGroup(textPanelCanvas);
            }
            else
            {
                imageEditor.EnableEditScreen(mainChangePanelGroup);
                DisableCanvasGroup(imagePanelCanvas);
            }

        }

        /// <summary>
        /// Makes board visible & readable
        /// </summary>
        public void ExitScreen()
        {
            backgroundImage.color = new Color(backgroundColor.r, backgroundColor.g, backgroundColor.b, backgroundColor.a); // back to original colour

            // Reads currentPanel at exit time, so if SwitchPanelDisplay changed sides during
            // editing, the newly chosen side is the one made visible.
            if (currentPanel == 0)
            {
                textEditor.DisableEditScreen(mainChangePanelGroup);
                EnableCanvasGroup(textPanelCanvas);
            }
            else
            {
                imageEditor.DisableEditScreen(mainChangePanelGroup);
                EnableCanvasGroup(imagePanelCanvas);
            }
        }

        /// <summary>
        /// Switches panel to the opposite
        /// </summary>
        [ContextMenu("SwitchPanel")]
        public void SwitchPanelDisplay()
        {
            // Toggles by incrementing: 0 becomes 1 and opens the image editor; 1 becomes 2, falls
            // into the else branch and is reset to 0 for the text editor. Canvases are left as
            // they are until ExitScreen.
            currentPanel++;

            // image
            if (currentPanel == 1)
            {
                textEditor.DisableEditScreen(mainChangePanelGroup);
                imageEditor.EnableEditScreen(mainChangePanelGroup);
            }
            // text
            else
            {
                imageEditor.DisableEditScreen(mainChangePanelGroup);
                textEditor.EnableEditScreen(mainChangePanelGroup);
                currentPanel = 0;
            }

        }

        /// <summary>
        /// Switches panel to the given one
        /// </summary>
        /// <param name="newPanelIndex">0 - text, 1 - image</param>
        public void SwitchPanelDisplay(int newPanelIndex)
        {
            // Any index other than 1 is treated as text, and asking for the side already selected
            // does nothing.
            if (newPanelIndex == 1) // image
            {
                if (currentPanel == 1) return; // if matches then return

                currentPanel = 1;

                // calling functions
                textEditor.DisableEditScreen(mainChangePanelGroup);
                imageEditor.EnableEditScreen(mainChangePanelGroup);
            }
            else // text
            {
                if (currentPanel == 0) return; // if matches then return

                currentPanel = 0;

                // calling functions
                imageEditor.DisableEditScreen(mainChangePanelGroup);
                textEditor.EnableEditScreen(mainChangePanelGroup);
            }
        }

        #endregion

        #region Private Methods

        private void EnableCanvasGroup(CanvasGroup canvasGroup)
        {
            canvasGroup.alpha = 1f;
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        }

        /// <summary>
        /// Hides the group and stops it from taking input or blocking raycasts; this is the inverse
        /// of EnableCanvasGroup.
        /// </summary>
        private void DisableCanvasGroup(CanvasGroup canvasGroup)
        {
            canvasGroup.alpha = 0f;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }

        /// <summary>
        /// Writes one BoardES2 per board. Failures are caught and logged, so an exception does not
        /// stop the other OnSaveData handlers.
        /// </summary>
        private void SaveBoard()
        {
            try
            {
                ES2.Save(
                    new BoardES2(
                        currentPanel: currentPanel,
                        savedText: textEditor.GetText(),
                        savedImageID: imageEditor.LastButtonId
                    )
                    , savingPath + buildingPiece.ID.ToString()
                );
            }
            catch (System.Exception ex)
            {
                // Log the error message
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
            
        }

        private void LoadBoard()
        {
            // A board with no saved entry keeps the defaults set in Awake.
            if (!ES2.Exists(savingPath + buildingPiece.ID.ToString())) return;

            try
            {
                BoardES2 boardData = ES2.Load<BoardES2>(savingPath + buildingPiece.ID.ToString());

                currentPanel = boardData.lastPanel;
                textEditor.SetText(boardData.savedText);
                // An image id of -1 leaves the image editor untouched; any other id is applied.
                if (boardData.savedImageID != -1) { imageEditor.SetSpriteAfterLoad(boardData.savedImageID); }

                // setting up canvases
                if (currentPanel == 0)
                {
                    // text active
                    EnableCanvasGroup(textPanelCanvas);
                    DisableCanvasGroup(imagePanelCanvas);
                }
                else
                {
                    // sprite active
                    EnableCanvasGroup(imagePanelCanvas);
                    DisableCanvasGroup(textPanelCanvas);
                }
            }
            catch (System.Exception ex)
            {
                // Log the error message
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Used to get all children in canvases
        /// </summary>
        [ContextMenu("SetupCanvasesChildrens")]
        public void SetupCanvasesChildrens()
        {
            // Editor helper that collects every Transform under canvasesParent, including inactive
            // ones and the parent itself, for the layer switches below.
            canvasesChildrens = canvasesParent.GetComponentsInChildren<Transform>(true);
        }

        public void ManageOnTabletShow(Monitor2 monitor2)
        {
            // Layers are left unchanged when the given monitor is this board's own monitor2; for
            // any other monitor, every collected child moves to the Default layer.
            if (this.monitor2 == monitor2) return;

            foreach (Transform t in canvasesChildrens) t.gameObject.layer = Values.LayerValue.DEFAULT;
        }

        public void ManageOnTabletHide()
        {
            // Puts every collected child back on the UI layer, without the monitor check used when
            // showing.
            foreach (Transform t in canvasesChildrens) t.gameObject.layer = Values.LayerValue.UI;
        }

        [SerializeField] Transform canvasesParent;


        #endregion
    }
}
