/*
 * Provides an in-game debug panel for the quest system. Enabling the panel pauses the game (time
 * scale 0, player put to sleep, cursor freed) and builds one row per active mission and one per
 * known mission from hidden templates. Disabling it undoes the pause, reinitialises the quest log
 * and destroys the rows. ResetAll and FisniAll rewrite QuestController state in bulk, and then
 * Refresh rebuilds the rows to match. When no QuestController exists, the panel only looks up the
 * intro mission controller and builds no rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UltimateSurvival;
using UltimateSurvivalMod;
using IntroBase;
using Evlemex.OccupyMars.QuestSystem;

using TMPro;

namespace Evlemex.QuestSystem
{
    public class QuestDebuger : MonoBehaviour
    {
        public TextMeshProUGUI selectedText;
        [Space(20)]
        public Transform activeMissionContent;
        public MissionDebuger ActiveMissionTemplate;
        [Space(20)]
        public Transform AllMissionContent;
        public MissionDebuger AllMissionTemplate;

        /// <summary>
        /// These lists hold the row instances created by Settup; Clear destroys the rows and
        /// empties both lists, so each refresh starts from no rows.
        /// </summary>
        private List<MissionDebuger> missionActiveList = new List<MissionDebuger>();
        private List<MissionDebuger> missionAllList = new List<MissionDebuger>();


        private IntroBase.IntroMissionController introMissionController;
        private void Start()
        {
            // The templates are hidden so that only their clones appear; Settup activates each
            // clone after calling its Init.
            ActiveMissionTemplate.gameObject.SetActive(false);
            AllMissionTemplate.gameObject.SetActive(false);
        }
        private void OnEnable()
        {
            if (QuestController.Instance)
            {
                Settup(QuestController.Instance);
            }
            else
            {
                if (!introMissionController)
                {
                    // The intro controller is cached in the field, so the scene search runs only
                    // on the first enable without a QuestController.
                    introMissionController = FindObjectOfType<IntroBase.IntroMissionController>();
                }
            }


            // A time scale of zero stops scaled-time updates while the panel is open; OnDisable
            // sets it back to 1, not to whatever value it had before.
            Time.timeScale = 0;
            GameController.LocalPlayer.GetComponent<PlayerData>().SleepPlayer();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
        /// <summary>
        /// Rewinds the campaign. It clears every ended flag and unloads the active missions' events
        /// before emptying that list. It then restarts and selects the main mission, runs campaign
        /// init again, reinitialises the quest log, sets campaign status to false and rebuilds the
        /// rows.
        /// </summary>
        public void ResetAll()
        {
            List<Mission> missions = QuestController.Instance.GetAllMission();

            for (int i = 0; i < missions.Count; i++)
            {
                if (missions[i].MissionIsEnded)
                {
                    missions[i].MissionIsEnded = false;
                }
            }

            for (int i = 0; i < QuestController.Instance.activeMissions.Count; i++)
            {
                QuestController.Instance.activeMissions[i].UnloadEvents();
            }

            QuestController.Instance.activeMissions.Clear();
            GameControllerSecond.TargetManager.ClearMissionTargets();
            QuestController.Instance.StartMission(QuestController.Instance.GetMainMission());
            QuestController.Instance.SetSelectedMission(QuestController.Instance.GetMainMission());

            
            QuestController.Instance.CallCampaigneInit();

            GameControllerSecond.QuestLog.Init(QuestController.Instance);
            QuestController.Instance.SetCampaigneStatus(false);
            Refresh();
        }
        public void Save()
        {
            QuestController.Instance.Save();
        }
        public void Load()
        {
            QuestController.Instance.Load();
            Refresh();

        }
        /// <summary>
        /// Forces the campaign into its end state. It marks every mission ended, unloads the active
        /// missions' events and fires every after-mission event in ListEvents. It then clears
        /// active missions and targets, deselects, sets campaign status to true and rebuilds the
        /// rows.
        /// </summary>
        public void FisniAll()
        {
            List<Mission> missions = QuestController.Instance.GetAllMission();

            for (int i = 0; i < missions.Count; i++)
            {
                if (!missions[i].MissionIsEnded)
                {
                    missions[i].MissionIsEnded = true;

                }
            }

            for (int i = 0; i < QuestController.Instance.activeMissions.Count; i++)
            {
                // Each active mission is looked up again by name through GetMission before its
                // events are unloaded, whereas ResetAll unloads the list entries directly.
                QuestController.Instance.GetMission(QuestController.Instance.activeMissions[i].name).UnloadEvents();
            }

            for (int i = 0; i < QuestController.Instance.ListEvents.Count; i++)
            {
                Debug.Log(QuestController.Instance.ListEvents[i]._mission.name);
                QuestController.Instance.ListEvents[i]._EventAfterMission.Invoke();
            }

            QuestController.Instance.activeMissions.Clear();
            GameControllerSecond.TargetManager.ClearMissionTargets();
            QuestController.Instance.SetSelectedMission((Mission)null);
            QuestController.Instance.SetCampaigneStatus(true);

            Refresh();
        }

        public void Refresh()
        {
            Clear();
            Settup(QuestController.Instance);
        }

        void Settup(QuestController controller)
        {
            // An active row is marked selected when its name equals the selected mission's name,
            // so the match is by name, not by reference.
            selectedText.text = controller.currentSelected.name;
            for (int i = 0; i < controller.activeMissions.Count; i++)
            {
                GameObject missionObj = Instantiate(ActiveMissionTemplate.gameObject, activeMissionContent);
                MissionDebuger missionDebuger = missionObj.GetComponent<MissionDebuger>();
                missionDebuger.Init(controller.activeMissions[i], this);
                missionActiveList.Add(missionDebuger);

                if (controller.activeMissions[i].name == controller.currentSelected.name)
                {
                    missionDebuger.SetSelect(true);
                }
                missionObj.SetActive(true);
            }

            List<Mission> missions = QuestController.Instance.GetAllMission();
            for (int i = 0; i < missions.Count; i++)
            {
                GameObject missionObj = Instantiate(AllMissionTemplate.gameObject, AllMissionContent);
                MissionDebuger missionDebuger = missionObj.GetComponent<MissionDebuger>();
                missionDebuger.Init(missions[i], this);
                missionAllList.Add(missionDebuger);
                missionObj.SetActive(true);
            }
        }

        /// <summary>
        /// DestroyImmediate removes the rows at once instead of at the end of the frame, so the
        /// Settup that follows in Refresh does not lay out old and new rows together.
        /// </summary>
        void Clear()
        {
            for (int i = 0; i < missionActiveList.Count; i++)
            {
                DestroyImmediate(missionActiveList[i].gameObject);
            }
            missionActiveList.Clear();
            for (int i = 0; i < missionAllList.Count; i++)
            {
                DestroyImmediate(missionAllList[i].gameObject);
            }
            missionAllList.Clear();
        }

        void OnDisable()
        {
            if(QuestController.Instance)
                GameControllerSecond.QuestLog.Init(QuestController.Instance);
            GameController.LocalPlayer.GetComponent<PlayerData>().StartGame();
            Time.timeScale = 1;
            Clear();
        }
    }

}
