/*
 * Slides a set of menu panels horizontally on and off screen with DOTween and turns input back on
 * when a transition settles. PrepareUIPanels parks every panel off screen and hides it;
 * PrepareUICoroutine then enables the Main group and slides the first panel in. A panel switch
 * activates the target, slides the previous panel out, waits, slides the target in, and on
 * completion hides the old panel. isCorutineRunning stays true for each transition and blocks
 * EnableGroupMainPanel, and MasterChangePanel input comes back only after a transition settles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Evlemex.OccupyMars.UI.ChangePanel;

public class UIMenuManager : MonoBehaviour
{
    [SerializeField]
    protected List<GameObject> mainPanels;

    [SerializeField]
    protected List<GameObject> firstSelectedObjects;

    [SerializeField]
    protected int selectedIndex;
    [SerializeField]
    protected int previousSelectedIndex;

    [Header("Transitions Parameters")]
    [SerializeField]
    protected float onScreenPosX;

    [SerializeField]
    protected float offScreenPosX;

    [SerializeField]
    protected Ease easingTypeForTransitions;

    [SerializeField]
    protected float timeForTransition;

    [SerializeField]
    protected float intervalBetweenTransitions;

    [SerializeField]
    protected bool isCorutineRunning;

    [SerializeField]
    protected ChangePanelGroup changePanelGroup;

    public ChangePanel changePanel;

    public List<GameObject> MainPanels
    {
        get { return mainPanels; }
    }

    public bool IsTransitionCorutineRunning
    {
        get { return isCorutineRunning; }
        set { isCorutineRunning = value; }
    }

    public ChangePanelGroup ChangePanelGroup
    {
        get { return changePanelGroup; }
    }

    /// <summary>
    /// WaitForSecondsRealtime and SetUpdate(true) on the tweens keep this sequence running while
    /// Time.timeScale is zero.
    /// </summary>
    public virtual IEnumerator PrepareUICoroutine()
    {
        PrepareUIPanels();
        yield return new WaitForSecondsRealtime(1f);
        EnableMainPanel();
    }

    public virtual void EnableMainPanel()
    {
        changePanelGroup.EnableGroup("Main");
        StartCoroutine(firstInGameTransition(mainPanels[0]));
    }

    public virtual IEnumerator EnableMainMenuPanelCoroutine()
    {
        yield return new WaitForSecondsRealtime(1f);
        EnableMainPanel();
    }

    public void OnEnableInputenabled() {
        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.InputEnabled = false;
    }

    public void EnableGroupMainPanel(string groupName)
    {
        if (!IsTransitionCorutineRunning)
        {
            changePanelGroup.EnableGroup(groupName);
        }
    }

    /// <summary>
    /// A zero-length tween places each panel at offScreenPosX at once. Both indices reset to 0, so
    /// the first transition treats panel 0 as the previous one.
    /// </summary>
    protected void PrepareUIPanels()
    {
        foreach (GameObject panel in mainPanels)
        {
            panel.transform.DOLocalMoveX(offScreenPosX, 0f).SetEase(easingTypeForTransitions).SetUpdate(true);
            panel.SetActive(false);
        }
        selectedIndex = 0;
        previousSelectedIndex = 0;
    }

    public void transitionToPanel(GameObject toPanel)
    {
        StartCoroutine(transitonToPanelCoroutine(toPanel));
    }

    /// <summary>
    /// toPanel must be in mainPanels, since IndexOf returns -1 otherwise and the indexer throws.
    /// When the previous panel and the target are the same, that panel slides out and back in.
    /// </summary>
    public IEnumerator transitonToPanelCoroutine(GameObject toPanel)
    {
        isCorutineRunning = true;

        selectedIndex = mainPanels.IndexOf(toPanel);
        mainPanels[selectedIndex].SetActive(true);
        mainPanels[previousSelectedIndex].transform.DOLocalMoveX(offScreenPosX, timeForTransition).SetEase(easingTypeForTransitions).SetUpdate(true);
        yield return new WaitForSecondsRealtime(intervalBetweenTransitions);
        mainPanels[selectedIndex].transform.DOLocalMoveX(onScreenPosX, timeForTransition).SetEase(easingTypeForTransitions).SetUpdate(true).OnComplete(onCompleteTransitionPanel);
    }

    /// <summary>
    /// There is no outgoing panel and no OnComplete callback here; the flag is cleared after a
    /// fixed wait of the interval plus 0.4 seconds.
    /// </summary>
    protected IEnumerator firstInGameTransition(GameObject toPanel)
    {
        isCorutineRunning = true;

        selectedIndex = mainPanels.IndexOf(toPanel);
        mainPanels[selectedIndex].transform.DOLocalMoveX(onScreenPosX, timeForTransition).SetEase(easingTypeForTransitions).SetUpdate(true);
        yield return new WaitForSecondsRealtime(intervalBetweenTransitions + 0.4f);
        isCorutineRunning = false;
        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.InputEnabled = true;
        if (UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.isSelectableQuequeEmpty())
        {
            UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.SelectLastSelected();
        }
    }

    public void onCompleteTransitionPanel()
    {
        StartCoroutine(OnCompleteTransitionPanelCoroutine());
    }

    /// <summary>
    /// Hides the outgoing panel only when it differs from the new one, then records the new index
    /// so the next transition slides that panel out.
    /// </summary>
    protected IEnumerator OnCompleteTransitionPanelCoroutine()
    {
        if (previousSelectedIndex != selectedIndex)
        {
            mainPanels[previousSelectedIndex].SetActive(false);
        }
        previousSelectedIndex = selectedIndex;

        yield return new WaitForSecondsRealtime(intervalBetweenTransitions + 0.1f);
        isCorutineRunning = false;

        previousSelectedIndex = selectedIndex;

        // Input is turned back on only after the settle delay, and the last selection is restored
        // only when the selectable queue is empty.
        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.InputEnabled = true;
        if (UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.isSelectableQuequeEmpty())
        {
            UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.SelectLastSelected(); 
        }
    }
}
