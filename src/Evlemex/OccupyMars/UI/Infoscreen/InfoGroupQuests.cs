/*
 * Fills the quest part of the info screen from the mission QuestController has selected: its name,
 * its quest-log text and one row per objective. Prepare switches between a "choose a mission"
 * prompt and the mission view. RefreshObjectives reuses or clones the rows under objectivesHolder,
 * using the first child as the template. GetTranslteText builds each row's text by translating the
 * objective key and filling in placeholders. Nothing happens when there is no QuestController
 * instance.
 */
using System.Linq;
using LeTai.Asset.TranslucentImage;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.QuestSystem;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.UI.Infoscreen
{
    public class InfoGroupQuests : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI missionName;
        [SerializeField] private TextMeshProUGUI missionDescription;
        [SerializeField] private  Transform objectivesHolder;
        [SerializeField] private Sprite complitedSprite;
        [SerializeField] private Sprite nonComplitedSprite;
        [SerializeField] private Color complitedColor;

        [SerializeField] private Color nonComplitedColor;


        public void Prepare()
        {
            if (!QuestController.Instance)
            {
                return;
            }

            var choosedMission =QuestController.Instance.currentSelected;
            // The none-select sentinel hides the name and objectives and shows the prompt text in
            // the description instead.
            if (choosedMission == QuestController.Instance.noneSelect)
            {
                missionName.gameObject.SetActive(false);
                missionDescription.text = Language.Get(QuestTranslation.ObjectiveChooseMission);
                objectivesHolder.gameObject.SetActive(false);
            }
            else if (choosedMission)
            {
                // Reached only for a selection that is neither the sentinel nor null; a null
                // selection leaves the panel as it was.
                missionName.text = Language.Get(choosedMission.consolText);
                missionDescription.text = Language.Get(choosedMission.questLogText);
                RefreshObjectives(choosedMission);
                // The name and objectives are turned back on together, only when the name was
                // hidden by the prompt state.
                if (!missionName.gameObject.activeSelf)
                {
                    missionName.gameObject.SetActive(true);
                    objectivesHolder.gameObject.SetActive(true);
                }
            }
        }

        public void RefreshObjectives(Mission missionToShow)
        {
            // Every row is hidden first, so rows left over from a mission with more objectives do
            // not stay visible.
            for (int i = 0; i < objectivesHolder.childCount; i++)
            {
                objectivesHolder.GetChild(i).gameObject.SetActive(false);
            }

            if (missionToShow.missionsToComplete.Count > 0)
            {
                for (int i = 0; i < missionToShow.missionsToComplete.Count; i++)
                {
                    Transform t;
                    // An objective is listed when the controller says it can end, the mission
                    // starts all objectives at once, or it has already ended. Row i always holds
                    // objective i, so skipped objectives leave hidden rows in between.
                    if (QuestController.Instance.CheckCanSetEnd(missionToShow.missionsToComplete[i]) || missionToShow.startAllMission || missionToShow.missionsToComplete[i].MissionIsEnded)
                    {
                        if (i >= objectivesHolder.childCount)
                        {
                            // Adds hidden clones until the child count equals i, then one more
                            // clone becomes row i; with 2 rows and i = 4, clones land at indices 2
                            // and 3 hidden and at 4 visible.
                            while (objectivesHolder.childCount < i)
                            {
                                Instantiate(objectivesHolder.GetChild(0), objectivesHolder).gameObject.SetActive(false);
                            }
                            t = Instantiate(objectivesHolder.GetChild(0), objectivesHolder);
                        }
                        else
                        {
                            t = objectivesHolder.GetChild(i);
                        }

                        t.GetComponentInChildren<TextMeshProUGUI>().text =
                            GetTranslteText(missionToShow.missionsToComplete[i]);
                        // The row's first child must hold a TranslucentImage; its sprite marks
                        // whether this objective has ended.
                        t.GetChild(0).GetComponent<TranslucentImage>().sprite = missionToShow.missionsToComplete[i].MissionIsEnded ? complitedSprite : nonComplitedSprite;
                        t.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                // A mission without sub-objectives shows its own objective text in the first row;
                // this branch sets no completion sprite, and the holder needs at least one child.
                Transform t = objectivesHolder.GetChild(0);
                t.GetComponentInChildren<TextMeshProUGUI>().text = GetTranslteText(missionToShow);
                if (!t.gameObject.activeSelf)
                {
                    t.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// A zero objective key skips translation and returns a fixed marker joined to the
        /// mission's name.
        /// </summary>
        string GetTranslteText(Mission mission)
        {
            if (mission.objectiveText == 0)
            {
                return "!BK- " + mission.name;
            }
            string s = "";
            s = Language.Get(mission.objectiveText);
            // For Build missions each ".." becomes the first building value padded with spaces;
            // "Build .. domes" with value 3 gives "Build  3  domes".
            if (s.Contains("..") && mission.completionType == WayOfCompletion.Build)
            {
                s = s.Replace("..", " " + mission.buildingValue[0] + " ");
            }

            if (mission.objectivesFormat)
            {
                for (int i = 0; i < mission.objectivesFormat.formats.Count; i++)
                {
                    // Each format key found in the text is replaced by its value with a space on
                    // each side, applied in format order.
                    var pair = mission.objectivesFormat.GetPairAtIndex(i);
                    if (s.Contains(pair.Key))
                    {
                        s = s.Replace(pair.Key, " " + pair.Value + " ");
                    }
                }


            }

            return s;
        }
    }
}
