/*
 * Scene hook that forwards unlock requests for one configured action to the panel found at start,
 * and can tell the intro initializer that the tutorial panels are done; each call is skipped when
 * its target is absent.
 */
using UltimateSurvival;
using UnityEngine;
using Evlemex.OccupyMars.IntroBaseNewSystem;

public class TutorialSelectPanelButtonActivator : MonoBehaviour
{
    private TutorialSelectPanel tutorialSelectPanel;

    private bool highlightButton;

    [SerializeField]
    private TutorialSelectPanelButtonAction tutorialSelectPanelButtonAction;

    public void Start()
    {
        tutorialSelectPanel = FindObjectOfType<TutorialSelectPanel>();
    }

    public void UnlockButton()
    {
        if (tutorialSelectPanel)
        {
            tutorialSelectPanel.UnlockPanel(tutorialSelectPanelButtonAction, highlightButton);
        }
    }

    public void UnlockButonWithHighlight()
    {
        // The flag stays set, so later UnlockButton calls also highlight.
        highlightButton = true;
        UnlockButton();
    }

    public void UnlockAllButtons()
    {
        if (tutorialSelectPanel)
        {
            tutorialSelectPanel.EnableAllButtons();
        }
    }

    public void FinishTutorial()
    {
        if (IntroBaseNewSystemInitializer.Instance)
        {
            IntroBaseNewSystemInitializer.Instance.OnTutorialPanelsFinish();
        }
    }
}
