/*
 * A profile panel that registers itself at level 1 of the master change-panel selectable queue
 * when its main button is clicked. It then selects its configured first object for controller
 * navigation. On cancel it removes level 1 and restores the last selection. Scroll input is left
 * unhandled.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayerProfileCancelElement : MonoBehaviour, IUICancelElement
{
    [SerializeField] private GameObject firstSelected;
    [SerializeField] private CanvasGroup background;


    public CanvasGroup Background { get => background; set => background = value; }

    public void MainButtonClick()
    {
        // Only adds a queue entry when none is there, so repeated clicks do not stack entries.
        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, 1);
        // A null first object clears the current selection.
        EventSystem.current.SetSelectedGameObject(GetFirstSelected());
    }


    public GameObject GetFirstSelected()
    {
        // If you want to have one element selected default when in this panel in controller, add it here
        if (firstSelected != null)
        {
            return firstSelected;
        } else
        {
            return null;
        }
    }

    public bool OnCancel(out bool removeElement)
    {
        removeElement = false;
        // The queue entry is removed here, which is why removeElement is left false.
        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(1);
        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.SelectLastSelected();
        return true;
    }

    public void OnCancelForce()
    {
    }

    public bool OnScrollHorizontal(float value)
    {
        // Returning false leaves horizontal and vertical scroll to other handlers.
        return false;
    }

    public bool OnScrollVertical(float value)
    {
        return false;
    }

    public void ToggleSelectedHandler(Toggle toggle)
    {
        toggle.isOn = !toggle.isOn;
        // Broadcasts the new state to the toggle's listeners after the flip.
        toggle.onValueChanged.Invoke(toggle.isOn);
    }
}
