/*
 * Runs a tutorial as a queue of step assets. Init clones each configured step, subscribes to
 * input-device and binding changes, and starts the first step with the first tutorial object.
 * Update passes each frame to the current step. When a step reports completion through
 * OnStepFinished(step), it is removed, the front object is dropped, and the next step starts,
 * until none remain and the tutorial ends.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using UnityEngine.Events;

public class NewTutorialController : MonoBehaviour
{
    [SerializeField] TutorialEndScreen_ActivateObject tutorialEndScreen;

    #region Inspector Fields

    /// <summary>
    /// These are step templates; Init clones them, so run state lives on the copies and not on the
    /// assets.
    /// </summary>
    [SerializeField] private List<TutorialBaseStep> tutorialSteps;

	public List<TutorialBaseStep> TutorialSteps { get { return tutorialSteps; } }

    [Space(10)]
    [SerializeField]
    private List<GameObject> tutorialObjects;    
	
	public List<GameObject> TutorialsObjects { get { return tutorialObjects; } }

    [Space]
    public bool lastRoom;

	[SerializeField] KeyTranslation missionMessage2;
	public KeyTranslation MissionMessage2 { get { return missionMessage2; } }
    #endregion
    [Space(20)]
    public TutorialBaseStep currentStep;
    public Vector3 textobjoffset;
    /// <summary>
    /// The working queue of cloned steps; its front element is always the current step.
    /// </summary>
    public List<TutorialBaseStep> stepsToMake = new List<TutorialBaseStep>();

    public void DisableDestroying()
    {
        GameController.LocalPlayer.GetComponent<PlayerBuilder>()
            .m_BuildingHelpers.SetNewObjectNotDestroyable = true;
    }

    public void EnableDestroying()
    {
        GameController.LocalPlayer.GetComponent<PlayerBuilder>()
            .m_BuildingHelpers.SetNewObjectNotDestroyable = false;
    }

    public void Init()
    {
        var x = PadDetector.Instance;

        x.OnControllerLastUseChange += OnControllerLastUseChange;
        Rewired.UI.ControlMapper.ControlMapper.OnBindChange += OnBindChange;

        Evlemex.OccupyMars.UI.Tips.TipsController.Instance.ShowPanel();

        UpdateQuestDisplayerText();

        stepsToMake.Clear();
        foreach (var item in tutorialSteps)
        {
            stepsToMake.Add(Instantiate(item));
        }
        // Starting needs at least one step and one tutorial object, or these index reads throw.
        currentStep = stepsToMake[0];
        currentStep.Init(tutorialObjects[0], this);
    }

    protected void UpdateQuestDisplayerText()
    {
        QuestDisplayer.Instance.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-901.1f, -78f, 3.5f);
       
        QuestDisplayer.Instance.objectivesHolder.gameObject.SetActive(false);
           
    }

    protected void OnControllerLastUseChange(Rewired.Controller controller)
    {
        // Falls back to the controller's own layout only when the step asks for refreshes on
        // device change and its own update returns false.
        if (currentStep != null && currentStep.RefreshOnInputDeviceChange && !currentStep.UpdateQuestDisplayerText())
        {
           UpdateQuestDisplayerText();
        }
    }

    protected void OnBindChange()
    {
        if (currentStep != null && currentStep.RefreshOnBindChange && !currentStep.UpdateQuestDisplayerText())
        {
            UpdateQuestDisplayerText();
        }
    }

    private void OnDestroy()
    {
        if (PadDetector.Instance)
        {
            var x = PadDetector.Instance;

            x.OnControllerLastUseChange -= OnControllerLastUseChange;
        }
        Rewired.UI.ControlMapper.ControlMapper.OnBindChange -= OnBindChange;
        if (currentStep)
        {
            currentStep.DeInit();
        }
        // Clears the not-destroyable flag set by DisableDestroying, whether or not the tutorial
        // finished.
        GameController.LocalPlayer.GetComponent<PlayerBuilder>()
            .m_BuildingHelpers.SetNewObjectNotDestroyable = false;
    }

    private void Update()
    {
        if (currentStep != null)
        {
            currentStep.UpdateStep();
        }
    }

    [ContextMenu("End Tutorial")]
    public void DeinitTutorial()
    {
        // Disabling the component stops Update, so no step is updated after the end.
        enabled = false;
        onTutorialEnd.Invoke();
        if (lastRoom)
        {
            if (tutorialEndScreen)
            {
                tutorialEndScreen.ActivateTutorialEndScreen();
            }
            else
            {
                FindObjectOfType<TutorialEndScreen_ActivateObject>().ActivateTutorialEndScreen();
            }
        }
        GameController.LocalPlayer.GetComponent<PlayerBuilder>()
            .m_BuildingHelpers.SetNewObjectNotDestroyable = false;
    }

    IEnumerator BackToMenu()
    {
        yield return new WaitForSeconds(7);

        DataManager.Instance.LoadScenSet(SceneSet.Menu);
    }

    [ContextMenu("On Step Completed")]
    public void OnStepFinished()
    {
        currentStep.OnStepFinished();
    }

    [System.Serializable]
    public class EndTutorialEvent : UnityEvent
    {
    }
    
    public EndTutorialEvent onTutorialEnd;

    public void OnStepFinished(TutorialBaseStep step)
    {
        // After removal, the object list is shifted as well so index 0 matches the new front step.
        // For example, with three steps, once the first finishes, tutorialObjects[0] is the former
        // element 1.
        stepsToMake.Remove(step);

        if (stepsToMake.Count > 0)
        {
            currentStep = stepsToMake[0];
            tutorialObjects.RemoveAt(0);
            if (tutorialObjects[0] != null)
                currentStep.Init(tutorialObjects[0], this);
            else
                currentStep.Init(this);   
        }
        else
        {
            DeinitTutorial();
        }
    }
}
