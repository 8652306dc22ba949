/*
 * Controls the tutorial panel in the main menu. Its LoadTut methods start a specific tutorial
 * through DataManager, each with its own SceneSet value. Opening and closing the panel go through
 * MainMenuManager's panel transition. Both are ignored while a transition is running;
 * WaitAndOpenTutorialPanel instead waits until the transition ends. While the panel is open, it
 * sits in the shared selectable queue as a cancel element, and a cancel input closes it.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UltimateSurvivalMod;

public class TutorialShowcase : MonoBehaviour, IUICancelElement
{
    [Header("Cancel Element references")]
    [SerializeField] private GameObject firstSelected;

    [SerializeField] private Button returnButton;

    [SerializeField] private MainMenuManager mainMenuManager;
    [SerializeField] private GameObject startPanel;

    public void LoadTutPowerManagment()
    {
        DataManager.Instance.BeginStartTutorial(SceneSet.TuTPowManagment);
    }

    public void LoadTutWorkbench()
    {
        DataManager.Instance.BeginStartTutorial(SceneSet.TutWorkbench);
    }

    public void LoadTutChemlab()
    {
        DataManager.Instance.BeginStartTutorial(SceneSet.TuTChemlab);
    }

    public void LoadTutBuildings()
    {
        DataManager.Instance.BeginStartTutorial(SceneSet.TutBasicBuilding);
    }

    public void LoadTutBasicMovement()
    {
        DataManager.Instance.BeginStartTutorial(SceneSet.TuTBasicMovement);
    }
    
    public void LoadTutPlantsGrowing()
    {
        DataManager.Instance.BeginStartTutorial(SceneSet.TutPlantsGrowing);
    }
    
    public void LoadTutShredder()
    {
        DataManager.Instance.BeginStartTutorial(SceneSet.TutShredderCrushingPrinting);
    }

    public void LoadTutRover()
    {
        DataManager.Instance.BeginStartTutorial(SceneSet.TutHeavyRover);
    }

    /// <summary>
    /// Sets the static MainMenuManager flag to false, so it affects every reader of
    /// IsFirstMainMenuEntry.
    /// </summary>
    public void ChangeIsFirstMainMenuEntry()
    {
        MainMenuManager.IsFirstMainMenuEntry = false;
    }

    public void OpenTutorialPanel()
    {
        // Calls made mid-transition do nothing at all. The panel is not queued and nothing is
        // selected.
        if (!mainMenuManager.IsTransitionCorutineRunning)
        {
            mainMenuManager.transitionToPanel(gameObject);
            // Adding only if the panel is not already present keeps repeated opens from stacking
            // duplicate queue entries.
            GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this);

            // Moves controller and keyboard focus to the configured first element of this panel.
            EventSystem.current.SetSelectedGameObject(GetFirstSelected());
        }
    }

    public void CloseTutorialPanel()
    {
        if (!mainMenuManager.IsTransitionCorutineRunning)
        {
            mainMenuManager.transitionToPanel(startPanel);

            // Pops the queue before restoring selection, so SelectLastSelected works from the
            // state without this panel.
            GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue();
            GameControllerSecond.MasterChangePanel.SelectLastSelected();
        }
    }

    public void MainButtonClick()
    {
        OpenTutorialPanel();
    }

    public void WaitAndOpenTutorialPanel()
    {
        // The condition is re-checked by ExecuteAfter, and OpenTutorialPanel runs once it holds.
        // Its own guard then passes.
        ExecuteAfter.Condition(() => !mainMenuManager.IsTransitionCorutineRunning, OpenTutorialPanel);
    }

    #region ICancelElement Members

    public bool OnCancel(out bool removeElement)
    {
        // Always false. CloseTutorialPanel already removes this panel from the selectable queue.
        removeElement = false;

        CloseTutorialPanel();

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
        return true;
    }

    public GameObject GetFirstSelected()
    {
        return firstSelected;
    }

    #endregion ICancelElement Members
}
