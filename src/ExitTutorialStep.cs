/*
 * Tutorial step that finishes once ChangeToTrue sets wasClicked. Init enables a Monitor2, hooks
 * its interact event, clears wasClicked and shows the exit panel. UpdateStep then finishes the
 * step, and OnStepFinished clears the TargetManager targets first.
 */
using UltimateSurvival;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "ExtiTutorialStep", menuName = "NewTutorials/BasicMovement/ExitTutorialStep", order = 12)]
public class ExitTutorialStep : TutorialBaseStep
{
    [SerializeField] Monitor2 monitor2ToEnable;
    [SerializeField] GameObject exitPanel;

    public bool wasClicked;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        base.Init(tutorialObject, listener);

        // The inspector value wins; the tutorial object's Monitor2 is only a fallback.
        if (monitor2ToEnable == null)
        {
            monitor2ToEnable = tutorialObject.GetComponent<Monitor2>();
        }

        if (monitor2ToEnable != null)
        {
            monitor2ToEnable.enabled = true;
            monitor2ToEnable.DoOnInteract.AddListener(EnableMonitor);
        }

        // wasClicked is a field of the asset and can keep its value between runs, so it is cleared
        // here.
        if (wasClicked)
        {
            wasClicked = false;
        }

        if (exitPanel && !exitPanel.activeSelf)
        {
            exitPanel.SetActive(true);
        }
    }

    void EnableMonitor()
    {
        // The listener removes itself, so only the first interaction enables the panel.
        monitor2ToEnable.DoOnInteract.RemoveListener(EnableMonitor);
        monitor2ToEnable.EnablePanel(true);
    }

    public override void UpdateStep()
    {
        base.UpdateStep();

        if (wasClicked)
        {
            OnStepFinished();
        }
    }

    public override void OnStepFinished()
    {
        MonoSingleton<TargetManager>.Instance.Clear();
        base.OnStepFinished();
    }

    public void ChangeToTrue()
    {
        wasClicked = true;
    }

    public override bool CheckFinishCondition()
    {
        return wasClicked;
    }
}
