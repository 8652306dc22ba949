/*
 * Shows and hides a modal pop-up by fading a CanvasGroup and toggling a blocker object, and
 * registers the pop-up in the global selectable queue so cancel input can close it. Opening and
 * closing run as coroutines that hold the shared UIMenuManager transition flag for the fade
 * duration. While that flag is set, OpenPopUp and ClosePopUp ignore requests. Other entry points
 * open the pop-up only if the tutorial pop-up has not been recorded as shown, or only when no save
 * folders exist, and otherwise run a configured event.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvivalMod;
using Rewired.UI.ControlMapper;
using UnityEngine.Events;
using UnityEngine.EventSystems;
public class PopUpController : MonoBehaviour, IUICancelElement
{

    [SerializeField] UIMenuManager uiMenuManager;
    [SerializeField] CanvasGroup canvasGroup;
    [SerializeField] GameObject blocker;
    [SerializeField] float duration;

    /// <summary>
    /// quequeLevel is the level passed to the selectable queue when the pop-up opens, and the same
    /// level is used to remove it when it closes.
    /// </summary>
    [SerializeField] int quequeLevel;

    [SerializeField] UnityEvent actionIfConditionsMet;

    [SerializeField] GameObject firstSelected;

    public float Duration { get => duration; }

    void Start()
    {
        // The pop-up starts invisible, non-interactive and with its blocker off, whatever the
        // scene's saved state.
        canvasGroup.alpha = 0f;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        blocker.SetActive(false);
    }

    public void OpenPopUp()
    {

        if (!uiMenuManager.IsTransitionCorutineRunning)
        {
            StartCoroutine(OpenPopUpCoroutine());
        }


    }
    public void OpenPopupIfNotShownBefore()
    {
        // The pop-up opens when the shown tag is missing or reports false, and the flag is then
        // set, so later calls skip the open.
        if (!DataManager.Instance.PlayerPrefsManager.HasTutorialPopupShownTag() || !DataManager.Instance.PlayerPrefsManager.IsTutorialPopupShown())
        {
            OpenPopUp();
            DataManager.Instance.PlayerPrefsManager.SetTutorialPopupShown();
        }
    }

    public void OpenPopUpIfSaveExist()
    {
        // When no saves exist this opens the pop-up. When saves exist it runs
        // actionIfConditionsMet instead.
        if (!checkIfSavesExists())
        {
            if (!uiMenuManager.IsTransitionCorutineRunning)
            {
                StartCoroutine(OpenPopUpCoroutine());
            }
        }
        else
        {
            this.actionIfConditionsMet.Invoke();
        }
    }
    public void ClosePopUp()
    {

        if (!uiMenuManager.IsTransitionCorutineRunning)
        {
            StartCoroutine(ClosePopUpCoroutine());
        }


    }

    public void ClosePopUpInstant()
    {
        // Skips the transition flag and does not restore the previous selection. It removes the
        // pop-up by reference rather than by queue level, but the fade still animates over
        // duration.
        GameControllerSecond.MasterChangePanel.RemoveSelectableQueueElement(this);
        canvasGroup.DOFade(0, duration).SetUpdate(true);
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        blocker.SetActive(false);
    }

    IEnumerator OpenPopUpCoroutine()
    {
        // The flag is set first so other open or close requests arriving during the fade are
        // dropped. It is cleared after duration in real time.
        uiMenuManager.IsTransitionCorutineRunning = true;

        GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, this.quequeLevel);
        GameControllerSecond.MasterChangePanel.setSelected(GetFirstSelected());

        // SetUpdate(true) runs the fade on unscaled time, matching WaitForSecondsRealtime, so it
        // still completes when timeScale is 0.
        canvasGroup.DOFade(1, duration).SetUpdate(true);
        blocker.SetActive(true);
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        yield return new WaitForSecondsRealtime(duration);
        uiMenuManager.IsTransitionCorutineRunning = false;

    }

    IEnumerator ClosePopUpCoroutine()
    {
        uiMenuManager.IsTransitionCorutineRunning = true;

        // The pop-up's queue level is removed before SelectLastSelected so that focus goes back to
        // the element that was selected under the pop-up.
        GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(this.quequeLevel);
        GameControllerSecond.MasterChangePanel.SelectLastSelected();

        canvasGroup.DOFade(0, duration).SetUpdate(true);
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        blocker.SetActive(false);
        yield return new WaitForSecondsRealtime(duration);
        uiMenuManager.IsTransitionCorutineRunning = false;
    }

    [ContextMenu("Test")]
    public bool checkIfSavesExists()
    {
        // Returns true only when the SaveData folder exists and contains at least one subfolder.
        if (ES2.Exists("SaveData/"))
        {
            if (ES2.GetFolders("SaveData/").Length != 0)
            {
                Debug.Log("Są sejwy");
                return true;
            }
            else
            {
                Debug.Log("Nie ma sejwy");
                return false;
            }

        }
        else
        {
            Debug.Log("Nie ma sejwy");
            return false;
        }
    }

    public void MainButtonClick()
    {
        OpenPopUp();
    }

    /// <summary>
    /// Returns true and leaves removeElement false, because the close coroutine removes the pop-up
    /// from the selectable queue by its level itself.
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
