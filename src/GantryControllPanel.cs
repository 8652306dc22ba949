/*
 * Drives a gantry UI that moves semi-trailers between two hangar slots and a rover. Start sets up
 * a drag container for each side and listens for changes. RefreshSlots loads the current trailers
 * from hangarGantry and saves them as the baseline. CheckInfoPanel shows the apply/reset buttons
 * whenever either side differs from that baseline. ApplyMove works out which element moved and
 * calls RunChange. ShowInProgress locks selection while a move runs. An energy section shows an
 * error panel and disables input while the power device lacks enough energy.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using TechTree.Features;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;

public class GantryControllPanel : MonoBehaviour
{
    public Evlemex.OccupyMars.HangarGantry hangarGantry;
    private bool canPlaceOne;
    private bool canPlaceTwo;
    private bool canRover;
    public GameObject InProgressPanel;
    [SerializeField] private SemiTrailerDragContainer semiTrailerContainerRover;
    [SerializeField] private SemiTrailerDragContainer semiTrailerContainerHangar;
    [SerializeField] private GameObject buttonsPanel;
    [SerializeField] private GameObject infoPanel;
    [SerializeField] private ChangePanel gantryChangePanel;
    [SerializeField] private Button resetRoverButton;
    [SerializeField] private Button applyButton;
    [SerializeField] private Button resetButton;
    [SerializeField] private PieceParameters parentPiece;

    protected bool updateEventSubscribed = false;
    [SerializeField] private GameObject errorPanel;
    [SerializeField] private TMPro.TextMeshProUGUI energyErrorPanelText;
    [SerializeField] private HangarVehiclesResetter hangarVehiclesResetter;
    TeleportingVehiclesFeature teleportingVehiclesFeature;
    private void Start()
    {
        // The rover reset button stays hidden until the teleporting vehicles feature is learned.
        // If it is already learned, the button is shown at once; otherwise it waits for the unlock
        // event.
        resetRoverButton.gameObject.SetActive(false);
        teleportingVehiclesFeature = GameControllerSecond.Instance.PossibleFeatures.FindNecessaryFeature<TeleportingVehiclesFeature>();
        if (teleportingVehiclesFeature.WasLearned)
        {
            OnTeleportingVehiclesFeatureUnlocked();
        }
        else
        {
            teleportingVehiclesFeature.OnFeatureUnlocked += OnTeleportingVehiclesFeatureUnlocked;
        }
        
        // Setup must run before the listeners are added and before RefreshSlots reads
        // DragElements.
        semiTrailerContainerRover.Setup();
        semiTrailerContainerHangar.Setup();
        
        semiTrailerContainerRover.messageRefreshed.AddListener(CheckInfoPanel);
        semiTrailerContainerHangar.messageRefreshed.AddListener(CheckInfoPanel);
    }

    /// <summary>
    /// Unsubscribing is also done when the feature was already learned; removing a handler that was
    /// never added leaves the delegate unchanged.
    /// </summary>
    private void OnDestroy()
    {
        teleportingVehiclesFeature.OnFeatureUnlocked -= OnTeleportingVehiclesFeatureUnlocked;
    }

    private void OnTeleportingVehiclesFeatureUnlocked()
    {
        resetRoverButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// The argument is ignored; the whole state of both containers is checked. While the buttons
    /// are shown, the second hangar element's down navigation and the rover reset button's right
    /// navigation lead to them. Both links are cleared when the buttons hide, so focus cannot land
    /// on hidden buttons.
    /// </summary>
    public void CheckInfoPanel(SemiTrailerDragElement semiTrailerElement)
    {
        if (semiTrailerContainerHangar.CheckIsDifferentFromSaved() || semiTrailerContainerRover.CheckIsDifferentFromSaved())
        {
            buttonsPanel.SetActive(true);
            infoPanel.SetActive(false);
            semiTrailerContainerHangar.DragElements[1].SetNavigationDown(applyButton);
            resetRoverButton.SetNavigationRight(resetButton);
        }
        else
        {
            buttonsPanel.SetActive(false);
            infoPanel.SetActive(true);
            semiTrailerContainerHangar.DragElements[1].SetNavigationDown(null);
            resetRoverButton.SetNavigationRight(null);
        }
    }

    /// <summary>
    /// The rover slot shows the trailer's connected type only when istylinside is true, and None
    /// otherwise. SaveValues afterwards makes this state the baseline that
    /// CheckIsDifferentFromSaved compares against.
    /// </summary>
    public void RefreshSlots()
    {
        semiTrailerContainerHangar.DragElements[0].SetItem(hangarGantry.conplace1.currentType);
        semiTrailerContainerHangar.DragElements[1].SetItem(hangarGantry.conplace2.currentType);

        if (hangarGantry.istylinside)
        {
            semiTrailerContainerRover.DragElements[0].SetItem(hangarGantry.trailer.WhatIsConnected);
        }
        else
        {
            semiTrailerContainerRover.DragElements[0].SetItem(Trailer.SemiTruckType.None);
        }

        semiTrailerContainerHangar.SaveValues();
        semiTrailerContainerRover.SaveValues();
        semiTrailerContainerHangar.DragElements[0].Refresh();
    }

    /// <summary>
    /// Index 0 is the rover and 1 or 2 are the hangar slots, in (from, to) order. Example: the
    /// rover's saved value is Tank and the player drags it to the second hangar element, so that
    /// element's SemiTrailer equals the rover's saved value and RunChange(0, 2) runs. Only the
    /// first matching branch runs, and a null saved value never counts as a match.
    /// </summary>
    public void ApplyMove()
    {
        if (semiTrailerContainerHangar.DragElements[0].SemiTrailer == semiTrailerContainerRover.DragElements[0].SavedValue
            && semiTrailerContainerRover.DragElements[0].SavedValue != null)
        {
            hangarGantry.RunChange(0, 1);
        }
        else if (semiTrailerContainerHangar.DragElements[1].SemiTrailer == semiTrailerContainerRover.DragElements[0].SavedValue
            && semiTrailerContainerRover.DragElements[0].SavedValue != null)
        {
            hangarGantry.RunChange(0, 2);
        }
        else if (semiTrailerContainerRover.DragElements[0].SemiTrailer == semiTrailerContainerHangar.DragElements[0].SavedValue
            && semiTrailerContainerHangar.DragElements[0].SavedValue != null)
        {
            hangarGantry.RunChange(1, 0);
        }
        else if (semiTrailerContainerRover.DragElements[0].SemiTrailer == semiTrailerContainerHangar.DragElements[1].SavedValue
            && semiTrailerContainerHangar.DragElements[1].SavedValue != null)
        {
            hangarGantry.RunChange(2, 0);
        }
    }

    /// <summary>
    /// Restoring the selection is disabled while a move is shown as in progress and enabled again
    /// when it ends.
    /// </summary>
    public void ShowInProgress(bool show)
    {
        InProgressPanel.SetActive(show);

        if (!show)
        {
            gantryChangePanel.RestoreSelectedEnabled = true;
        }
        else
        {
            gantryChangePanel.RestoreSelectedEnabled = false;
        }
        // Selection is only touched when this panel is the active master panel. When the move
        // ends, slots are reloaded and the last selection is restored. When it starts, the
        // selection is cleared so no input goes to the slots mid-move.
        if (GameControllerSecond.MasterChangePanel == gantryChangePanel)
        {
            if (!show)
            {
                RefreshSlots();
                gantryChangePanel.SelectLastSelectedInstant();
            }
            else
            {
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
            }
        }
    }

    #region EnegryCheck

    /// <summary>
    /// The flag makes sure the listener is added only once. energyChange runs right away so the
    /// panel shows the current power state before any change event fires.
    /// </summary>
    public virtual void subscribeEvent()
    {
        if (!updateEventSubscribed)
        {
            updateEventSubscribed = true;
            energyChange();
            parentPiece.powerDevice.valueGainedPer10Min.AddChangeListener(energyChange);
        }
    }

    /// <summary>
    /// Clears the flag and removes the listener unconditionally, so a later subscribeEvent can add
    /// it again.
    /// </summary>
    public virtual void unSubscribeEvent()
    {
        updateEventSubscribed = false;
        parentPiece.powerDevice.valueGainedPer10Min.RemoveChangeListener(energyChange);
    }

    public void energyChange()
    {
        if (!parentPiece.powerDevice.isEnoughValue())
        {
            errorPanel.SetActive(true);
            // The text shows the obtainable value against the needed value per hour, each with one
            // decimal, followed by the translated unit; for example, 3.456 and 10 give "3.5/10.0"
            // plus the unit.
            energyErrorPanelText.text = parentPiece.powerDevice.getSection().GeHowManyCanGetPerHourNow(out _, out _).ToString("F1") + "/" + parentPiece.powerDevice.getSection().GetValuePerHourNow().ToString("F1") + " " + Language.Get(KeyTranslation.kWSlashH);
            gantryChangePanel.InputEnabled = false;

            // The Instance check guards against use while the game controller is absent. Selection
            // is cleared only when this panel has focus.
            if (GameControllerSecond.Instance && GameControllerSecond.MasterChangePanel == gantryChangePanel)
            {
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
            }
        }
        else
        {
            errorPanel.SetActive(false);
            gantryChangePanel.InputEnabled = true;
        }
    }
    #endregion
}
