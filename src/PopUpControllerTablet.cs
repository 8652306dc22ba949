/*
 * Shows and hides a tablet pop-up by toggling a CanvasGroup and a blocker object. It registers
 * itself at its level in the shared panel selection queue so cancel input reaches it. OpenPopUp
 * queues the pop-up and selects firstSelected. A cancel then closes it, removes it from the queue
 * and restores the previous selection.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using UnityEngine;
using UnityEngine.EventSystems;

public class PopUpControllerTablet : MonoBehaviour,
    IUICancelElement
{
    [SerializeField] private CanvasGroup canvasGroup = null;
    [SerializeField] private GameObject blocker = null;
    [SerializeField] private GameObject firstSelected = null;
    [SerializeField] private int level = 0;

    /// <summary>
    /// Starts hidden and non-interactive whatever the scene's saved CanvasGroup values are.
    /// </summary>
    private void Start()
    {
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        blocker.SetActive(false);
    }

    public void OpenPopUp()
    {
        // Queued before selection moves, so the panel system knows this level is open.
        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this,level);
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(GetFirstSelected());
        canvasGroup.alpha = 1;
        blocker.SetActive(true);
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    public void ClosePopUp()
    {
        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(level);
        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.SelectLastSelected();
        PopUpSetInactive();
    }
    /// <summary>
    /// Hides only; unlike ClosePopUp it leaves the selection queue and current selection untouched.
    /// </summary>
    public void PopUpSetInactive()
    {
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        blocker.SetActive(false);
    }

    public void MainButtonClick()
    {
        OpenPopUp();
    }

    /// <summary>
    /// Closes the pop-up itself and returns true with removeElement false.
    /// </summary>
    public bool OnCancel(out bool removeElement)
    {
        removeElement = false;
        ClosePopUp();
        return true;
    }

    public void OnCancelForce()
    {
    }

    public bool OnScrollVertical(float value)
    {
        return false;
    }
    public bool OnScrollHorizontal(float value)
    {
        return false;
    }

    public GameObject GetFirstSelected()
    {
        return firstSelected;
    }
}
