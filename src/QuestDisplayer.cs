/*
 * Shows the selected mission's header and a checklist of its objectives. Start registers the
 * static instance, draws the current state and subscribes to device, key-binding and
 * tutorial-unload events, which redraw the text or reset the panel's position; OnDestroy removes
 * those subscriptions. UpdateText decides whether to hide the panel or draw it. UpdateObjectives
 * rebuilds the checklist by reusing the toggle children under objectivesHolder, cloning more when
 * needed, and then raises UpdateObjectivesEvent. Tutorials skip the mission data and write only
 * the header, through TutorialUpdateText.
 */
using System.Collections.Generic;
using Evlemex.UI.View;
using Evlemex.QuestSystem;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using Evlemex.OccupyMars.QuestSystem;
using Rewired.UI.ControlMapper;
using Rewired;
using Pyramid.MissionSystem;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.Rendering;


public class QuestDisplayer : MonoBehaviour
{

    /// <summary>
    /// Assigned in Start, not Awake, so scripts that read it during their own Awake find it not yet
    /// set by this component.
    /// </summary>
    public static QuestDisplayer Instance;

    public TextMeshProUGUI missionHeader;
    public TextMeshProUGUI testMission;

    //Field for the objectives
    public Transform objectivesHolder;

    [SerializeField]
    private UnityEvent UpdateObjectivesEvent;
    
    bool showNightAlert = false;

    private Vector3 questDisplayerStartPosition;
    private RectTransform questDisplayerRectTransform;
    private void Awake()
    {
        questDisplayerRectTransform = this.gameObject.GetComponent<RectTransform>();
        // Captured once so that ResetQuestDisplayerDefaultPosition can undo any move made while a
        // tutorial was loaded.
        questDisplayerStartPosition = questDisplayerRectTransform.anchoredPosition;

        if (testMission) //Hide second text since we dont need it
            testMission.gameObject.SetActive(false);
    }

    public void Start()
    {
        Instance = this;

        if (MonoSingleton<QuestController>.Instance)
            UpdateText();
        else
            HideText();

        if (PadDetector.Instance)
            PadDetector.Instance.OnControllerLastUseChange += OnControllerLastUseChange;

        ControlMapper.OnBindChange += OnBindChange;

        if (MonoSingleton<LoadTutorials>.Instance)
            MonoSingleton<LoadTutorials>.Instance.OnTutorialUnload += ResetQuestDisplayerDefaultPosition;

        if (testMission) //Hide second text since we dont need it
            testMission.gameObject.SetActive(false);

    }

    protected void OnControllerLastUseChange(Controller controller)
    {
        UpdateText();
    }

    protected void OnBindChange()
    {
        UpdateText();

    }
    private void OnDestroy()
    {
        ControlMapper.OnBindChange -= OnBindChange;

        if (PadDetector.Instance)
            PadDetector.Instance.OnControllerLastUseChange -= OnControllerLastUseChange;

        if (MonoSingleton<LoadTutorials>.Instance)
            MonoSingleton<LoadTutorials>.Instance.OnTutorialUnload -= ResetQuestDisplayerDefaultPosition;
    }


    protected void UpdateText()
    {
        Mission mission = QuestController.Instance.currentSelected;
        // Both the noneSelect placeholder and null mean no mission is chosen, and either one hides
        // the panel.
        if (mission != QuestController.Instance.noneSelect && mission != null)
        {
            missionHeader.gameObject.SetActive(true);
            objectivesHolder.gameObject.SetActive(true);

            missionHeader.text = Language.Get(QuestController.Instance.currentSelected.consolText);
            UpdateObjectives();

        }
        else
            HideText();

    }


    //Tutorials show their current step through the quest displayer
    public void TutorialUpdateText(NewTutorialController tutController)
    {
        if (tutController.currentStep != null)
        {
            missionHeader.gameObject.SetActive(true);
            objectivesHolder.gameObject.SetActive(true);

            //for screen
            missionHeader.text = Language.Get(tutController.currentStep.MissionMessage);

        }
        else
            HideText();

    }

    protected void HideText()
    {
        if (testMission) //Hide second text since we dont need it
            testMission.gameObject.SetActive(false);
        missionHeader.gameObject.SetActive(false);
        objectivesHolder.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the header to the given text without translating it, then rebuilds the checklist.
    /// </summary>
    public void AddQuest(string msgConsole)
    {
        missionHeader.text = msgConsole;
        UpdateObjectives();
    }

    void AddQuestFreePlay()
    {
        objectivesHolder.gameObject.SetActive(false);

        // Free play shows only a translated header, with the checklist hidden.
        missionHeader.text = Language.Get(KeyTranslation.QuestForFreePlay);
    }

    public void SetNightAlert(bool value)
    {
        // This value is only stored here, and NightAlertIsActive reads it back.
        showNightAlert = value;
    }

    public bool NightAlertIsActive()
    {
        return showNightAlert;
    }
    public void ResetQuestDisplayerDefaultPosition()
    {
        questDisplayerRectTransform.anchoredPosition = questDisplayerStartPosition;
    }



    /// <summary>
    /// A reused buffer that each UpdateObjectives call clears and refills from the children.
    /// </summary>
    List<Toggle> toggles = new List<Toggle>();


    /// <summary>
    /// Calls update to Quest Displayer which then updates quests that are displayed
    /// </summary>
    public void UpdateObjectives()
    {
        if (testMission) //Hide second text since we dont need it
            testMission.gameObject.SetActive(false);

        missionHeader.gameObject.SetActive(true);

        Mission currentMission = QuestController.Instance.currentSelected;

        if (currentMission == QuestController.Instance.noneSelect)
        {
            missionHeader.text = Language.Get(QuestTranslation.ObjectiveChooseMission);
            objectivesHolder.gameObject.SetActive(false);
        }
        else
        {

            objectivesHolder.gameObject.SetActive(true);
            toggles.Clear();
            // Passing true includes inactive toggles, so toggles hidden for an earlier mission can
            // be reused.
            objectivesHolder.GetComponentsInChildren<Toggle>(true, toggles);

            for (int i = 0; i < toggles.Count; i++)
            {
                toggles[i].isOn = false;
                toggles[i].gameObject.SetActive(false);
            }


            GridLayoutGroup gridLayout = objectivesHolder.GetComponent<GridLayoutGroup>();

            // Row height follows the objective count: 4 gives 80, 5 gives 65, and any other count
            // gives 100.
            switch (currentMission.missionsToComplete.Count)
            {
                case 4:
                    gridLayout.cellSize = new Vector2(gridLayout.cellSize.x, 80);
                    break;
                case 5:
                    gridLayout.cellSize = new Vector2(gridLayout.cellSize.x, 65);
                    break;
                default:

                    gridLayout.cellSize = new Vector2(gridLayout.cellSize.x, 100);

                    break;
            }

            if (currentMission.missionsToComplete.Count > 0)
            {
                // endedIndex is increased before it is used, so the first listed objective goes to
                // toggles[1] and toggles[0] stays as the template for cloning. With two toggles
                // and three eligible objectives, the first lands at index 1. The second brings the
                // index to 2, which equals the count, so a clone is made; the third clones again.
                int endedIndex = 0;
                for (int i = 0; i < currentMission.missionsToComplete.Count; i++)
                {
                    // An objective is listed when the controller says it can be ended, or when the
                    // mission starts all of its objectives at once.
                    if (QuestController.Instance.CheckCanSetEnd(currentMission.missionsToComplete[i])
                        || currentMission.startAllMission == true)
                    {

                        endedIndex++;
                        if (endedIndex == toggles.Count)
                        {
                            Toggle newToggle = Instantiate(toggles[0], objectivesHolder);
                            toggles.Add(newToggle);
                        }

                        UpdateToggleText(toggles[endedIndex], currentMission.missionsToComplete[i]);

                        // The check mark shows whether that objective has already ended.
                        toggles[endedIndex].isOn = currentMission.missionsToComplete[i].MissionIsEnded;
                        toggles[endedIndex].gameObject.SetActive(true);
                    }

                }
            }
            else
            {
                // A mission with no sub-objectives uses the first toggle to show its own objective
                // text.
                UpdateToggleText(toggles[0], currentMission);

                if (!toggles[0].gameObject.activeSelf)
                {
                    toggles[0].gameObject.SetActive(true);
                }

            }

        }

        // The event is raised after either branch, including the choose-a-mission case.
        UpdateObjectivesEvent.Invoke();
    }

    void UpdateToggleText(Toggle toggle, Mission mission)
    {
        Translate translator = toggle.GetComponentInChildren<Translate>();
        // KeySelected is set to 1 before the quest key is assigned, and Refresh then redraws the
        // label with that key.
        translator.KeySelected = 1;
        translator.QuestTranslation = mission.objectiveText;
        translator.Refresh();
    }

    private string GetTranslteText(Mission mission)
    {//Works with many of single missions
        // An objective with no text shows a marker followed by the mission asset's name.
        if (mission.objectiveText == QuestTranslation.Empty)
        {
            return "!BK- " + mission.name;
        }
        string objective = "";
        objective = Language.Get(mission.objectiveText);
        // Example: "Build .. modules" with buildingValue[0] equal to 3 becomes "Build  3
        // modules", because the added spaces sit beside the existing ones.
        if (objective.Contains("..") && mission.completionType == WayOfCompletion.Build)
        {
            objective = objective.Replace("..", " " + mission.buildingValue[0].ToString() + " ");
        }
        if (mission.objectivesFormat != null)
        {
            // Each format key found in the text is replaced by its float value, with a space on
            // each side.
            for (int i = 0; i < mission.objectivesFormat.formats.Count; i++)
            {
                KeyValuePair<string, float> pair = mission.objectivesFormat.GetPairAtIndex(i);
                if (objective.Contains(pair.Key))
                {
                    objective = objective.Replace(pair.Key, " " + pair.Value.ToString() + " ");
                }
            }
        }

        return objective;
    }
}
