/*
 * Fills the quest log's objective list and description for one mission. The first
 * RefreshObjectives registers this panel in the master change panel's selectable queue, which then
 * routes cancel and scroll input through the IUICancelElement methods. Each refresh hides every
 * row and shows one per sub-mission that can be ended, is already ended, or belongs to a mission
 * starting all sub-missions, or one row for the mission itself when it has none. GetTranslteText
 * builds each row's localised text.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using Evlemex.OccupyMars.UI.QuestLog;
using Evlemex.QuestLog;
using Evlemex.QuestSystem;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class QuestLogObjectives : MonoBehaviour, IUICancelElement
{
    [SerializeField] private Transform objectivesHolder;
    [SerializeField] private Sprite complitedSprite;
    [SerializeField] private Sprite nonComplitedSprite;
    [SerializeField] private Color complitedColor;
    [SerializeField] private Color nonComplitedColor;
    [SerializeField] private Button nullButton;
    [SerializeField] private GameObject firstSelected;

    [SerializeField] private TextMeshProUGUI descriptionText;
    [SerializeField] protected Scrollbar scrollVerticalDescription;

    /// <summary>
    /// Set when the panel is queued and cleared by OnCancelForce; the cancel path itself does not
    /// clear it.
    /// </summary>
    private bool isOpen;
    public bool IsOpen => isOpen;
    [SerializeField] private MissionButton actualMission;

    public MissionButton ActualMission => actualMission;

    public GameObject GetFirstSelected()
    {
        return firstSelected;
    }
    
    void CallHidePanel()
    {
        if (isOpen)
            isOpen = false;
    }
    
    public bool OnCancel(out bool removeElement)
    {
        // Cancelling always asks for this element's removal and runs the master panel's instant
        // cancel.
        removeElement = true;
        GameControllerSecond.MasterChangePanel.InstantCancel();
        return true;
    }

    public void OnCancelForce()
    {
        CallHidePanel();
    }

    public bool OnScrollHorizontal(float value)
    {
        return false;
    }

    public bool OnScrollVertical(float value)
    {
        if (scrollVerticalDescription.gameObject.activeSelf)
        {
            // Each scroll unit moves the bar by half its handle size, so a handle of size 0.4
            // moves by 0.2 per unit.
            scrollVerticalDescription.value += value * (scrollVerticalDescription.size / 2);
        }

        // Returns true even when the scrollbar is hidden.
        return true;
    }

    public void RefreshObjectives(Mission missionToShow, string text, MissionButton missionButton)
    {
        if (!IsOpen)
        {
            GameControllerSecond.MasterChangePanel.AddSelectableQueueElement(this);
            isOpen = true;
        }

        descriptionText.text = text;
        actualMission = missionButton;
        // Clear tasks
        for (int i=0;i<objectivesHolder.childCount;i++)
        {
            // Rows are hidden, not destroyed, and reused by index on the next refresh.
            objectivesHolder.GetChild(i).gameObject.SetActive(false);
        }

        // Add Tasks
        if (missionToShow.missionsToComplete.Count > 0)
        {
            for (int i = 0; i < missionToShow.missionsToComplete.Count; i++)
            {
                if (MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.CheckCanSetEnd(missionToShow.missionsToComplete[i]) ||
                    missionToShow.startAllMission || missionToShow.missionsToComplete[i].MissionIsEnded)
                {
                    Transform objectiveText;
                    // Row i belongs to sub-mission i, so skipped entries leave hidden rows. Rows
                    // missing up to index i are cloned from child 0, those of skipped entries
                    // hidden.
                    if (i >= objectivesHolder.childCount)
                    {
                        // With two rows and i = 4, rows 2 and 3 are cloned hidden and a third
                        // clone becomes row 4. Child 0 must exist as the template.
                        while (objectivesHolder.childCount < i)
                        {
                            Instantiate(objectivesHolder.GetChild(0), objectivesHolder).gameObject.SetActive(false);
                        }
                        objectiveText = Instantiate(objectivesHolder.GetChild(0), objectivesHolder);
                    }
                    else
                    {
                        objectiveText = objectivesHolder.GetChild(i);
                    }
                    
                    objectiveText.GetComponentInChildren<TextMeshProUGUI>().text = GetTranslteText(missionToShow.missionsToComplete[i]);
                    // Each row's first child must carry the Image that shows the completed or open
                    // sprite.
                    objectiveText.GetChild(0).GetComponent<Image>().sprite = missionToShow.missionsToComplete[i].MissionIsEnded ? complitedSprite : nonComplitedSprite;
                    objectiveText.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            // A mission without sub-missions reuses row 0 for its own objective.
            var objectiveText = objectivesHolder.GetChild(0);
            objectiveText.GetComponentInChildren<TextMeshProUGUI>().text = GetTranslteText(missionToShow);
            if (!objectiveText.gameObject.activeSelf)
                objectiveText.gameObject.SetActive(true);
            objectiveText.GetChild(0).GetComponent<Image>().sprite = missionToShow.MissionIsEnded ? complitedSprite : nonComplitedSprite;
        }

        EventSystem.current.SetSelectedGameObject(GetFirstSelected());
        
    }

    private string GetTranslteText(Mission mission)
    {
        // A mission with no translation key shows its name behind the "!BK- " prefix instead of
        // localised text.
        if (mission.objectiveText == QuestTranslation.Empty)
        {
            return  "!BK- " + mission.name;
        }

        string objectiveText = "";
        objectiveText = Language.Get(mission.objectiveText);
        if (objectiveText.Contains("..") && mission.completionType == WayOfCompletion.Build)
        {
            // For Build missions, ".." in the text is replaced with the first building value
            // padded by spaces; buildingValue must have at least one entry.
            objectiveText = objectiveText.Replace("..", " "+ mission.buildingValue[0].ToString()+" ");
        }

        if (mission.objectivesFormat)
        {
            for (int i = 0; i < mission.objectivesFormat.formats.Count; i++)
            {
                // Every format pair whose key occurs in the text is replaced by its value wrapped
                // in spaces; pairs are applied in list order.
                var overritableArguments = mission.objectivesFormat.GetPairAtIndex(i);
                if (objectiveText.Contains(overritableArguments.Key))
                {
                    objectiveText =  objectiveText.Replace(overritableArguments.Key, " " + overritableArguments.Value + " ");
                }
            }
        }

        return objectiveText;
    }
    
}
