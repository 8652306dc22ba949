/*
 * Runs the mission campaign from the quest lines set on this singleton, where each quest line is
 * an ordered list of MissionElements. Init clears every ended flag, initialises every mission,
 * then starts and selects the first mission of the first line. When a mission finishes,
 * AfterMissionFisnish moves it from activeMissions to completedMissions, fires its configured
 * events and starts the next unended mission in its line. The selected mission (currentSelected)
 * decides which mission's map targets are shown (currentNavigation), and those targets are swapped
 * through TargetManager or MultiTarget components. Progress is written to ES2 on DataManager's
 * save event and rebuilt by name on its load event, which also replays the mission events.
 */
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.QuestSystem;
using Evlemex.UI.View;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.QuestSystem
{ 
    public class QuestController : MonoSingleton<QuestController>
    {
        /// <summary>
        /// Order matters here. Index 0 is the campaign line, and GetMainMission, GetFirstMissions,
        /// CheckIsCampaign and GetCampaignMissionsForQuestLog read only that line.
        /// GetOthersForQuestLog reads the lines from index 1 on. Inside a line, element order
        /// decides what GetNextMission returns.
        /// </summary>
        public List<QuestLineElement> questLines = new List<QuestLineElement>();
        /// <summary>
        /// Rebuilt by SetSubQuests in Awake, with one entry per mission whose completionType is
        /// CompleteMission, paired with that mission's missionsToComplete.
        /// </summary>
        public List<ListSubQuestsElement> subQuests = new List<ListSubQuestsElement>();
        /// <summary>
        /// Start and finish hooks for each mission. Only the first entry whose _mission matches is
        /// invoked: _EventBeforeMission on start and _EventAfterMission on finish. Load replays
        /// these hooks for restored missions.
        /// </summary>
        public List<MissionEvents> ListEvents = new List<MissionEvents>();
        public List<QuestTipElement> QuestTips = new List<QuestTipElement>();
        /// <summary>
        /// Missions move from here to completedMissions in AfterMissionFisnish.
        /// CheckIsActive(Mission) compares by reference, while most other lookups compare by name.
        /// </summary>
        public List<Mission> activeMissions = new List<Mission>();
        public List<Mission> completedMissions = new List<Mission>();        

        public delegate void QuestEvent();
        /// <summary>
        /// Raised only through CallCampaigneInit, and only when something has subscribed.
        /// </summary>
        public QuestEvent OnCampaignInit;

        public QuestReferenceGetterHubBase questReferenceGetterHub;
        /// <summary>
        /// This is the mission chosen in the quest log. It is reset to noneSelect rather than null,
        /// because AfterMissionFisnish reads currentSelected.missionsToComplete without a null
        /// check.
        /// </summary>
        public Mission currentSelected;
        /// <summary>
        /// This is the mission whose targets are currently spawned. It can be a child of
        /// currentSelected rather than the selected mission itself.
        /// </summary>
        public Mission currentNavigation;
        /// <summary>
        /// Used as the "nothing selected" value. SetSelectedMission treats passing this mission the
        /// same as passing null.
        /// </summary>
        public Mission noneSelect;
        public KeyTranslation headerCampaigne;

        bool isInit = false;
        bool CampaignIsEnd = false;

        /// <summary>
        /// Filters the fresh list from GetAllMission in place. The i-- after RemoveAt keeps the
        /// index on the element that slid into the removed slot. Example: for [A(CompleteMission),
        /// B, C, D(CompleteMission)], i=1 removes B, i returns to 1 and removes C, then D is kept
        /// at i=1.
        /// </summary>
        void SetSubQuests()
        {
            subQuests.Clear();
            List<Mission> mission = GetAllMission();
            for (int i = 0; i < mission.Count; i++)
            {
                if(mission[i] == null || mission[i].completionType != WayOfCompletion.CompleteMission)
                {
                    mission.RemoveAt(i);
                    i--;
                }
            }
            for (int i = 0; i < mission.Count; i++)
            {
                subQuests.Add(new ListSubQuestsElement(mission[i], mission[i].missionsToComplete));
            }
        }

        /// <summary>
        /// Runs before Start, so subQuests, the noneSelect defaults and the references filled in by
        /// each element's getter are ready before DataManager's load event can reach Load.
        /// </summary>
        private void Awake()
        {
            
                SetSubQuests();
                    BetterDebug.Log("Campaign", "QuestController::AWAKE()");
            currentSelected = noneSelect;
            currentNavigation = noneSelect;
            foreach (QuestLineElement questLine in questLines)
            {
                foreach (MissionElement mission in questLine.QuestLine)
                {
                    if(mission.questRefferenceGetterMethod != null)
                    {
                        // Each element is passed to its own getter method so that the getter can
                        // fill in that element's references.
                        mission.questRefferenceGetterMethod.Invoke(mission);
                    }
                }
            }

        }

        /// <summary>
        /// Save and Load are hooked here and unhooked in OnDestroy. Load follows DataManager's
        /// after-buildings load event, so quest state is applied after that stage.
        /// </summary>
        private void Start()
        {
                   BetterDebug.Log("Campaign", "QuestController::START()");
            DataManager.OnSaveData += Save;
            DataManager.OnLoadDataAfter2xBuildings += Load;
        }

        /// <summary>
        /// Queues three alert clips before Init, so they are queued ahead of the main mission's
        /// start sound.
        /// </summary>
        public void StartAfterIntro()
        {
            SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[39]);
            SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[105]);
            SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[36]);
            Init();
        }
        /// <summary>
        /// Does the same as StartAfterIntro without the clips. It can also be run from the
        /// component's inspector context menu.
        /// </summary>
        [ContextMenu("Start Quests")]
        public void StartFreeplay()
        {
            Init();
        }

        public void RestartEscapeFromDestroyedBase()
        {
          
            // The lists must be emptied before Init.
            activeMissions.Clear();
            completedMissions.Clear();
            currentSelected = noneSelect;
            // Targets, objectives and the quest log buttons are torn down here, before Init starts
            // the main mission again.
            TargetManager.Instance.ClearMissionTargets();
            QuestDisplayer.Instance.UpdateObjectives();
            UltimateSurvivalMod.GameControllerSecond.QuestLog.DeInit();
            UltimateSurvivalMod.GameControllerSecond.QuestLog.ClearAllMissionButtons();          
            Init();
        }

        /// <summary>
        /// StartMission runs before SetSelectedMission because SetSelectedMission picks navigation
        /// with CheckCanSetEnd, which needs the mission to already be in activeMissions. If
        /// currentSelected is already the main mission, SetSelectedMission treats the call as a
        /// toggle and clears the selection instead.
        /// </summary>
        protected void Init()
        {
            ClearMissions();      
            foreach (Mission mission in GetAllMission())
            {
                mission.Init();
            }
            StartMission(GetMainMission());
            SetSelectedMission(GetMainMission());

            // Uses the Unity object truth test. When QuestLog is missing, the call only logs and
            // skips it.
            if (UltimateSurvivalMod.GameControllerSecond.QuestLog)
            {
                UltimateSurvivalMod.GameControllerSecond.QuestLog.Init(this);
            }
            else
            {
                Debug.Log("QuestLog not defined in GameControllerSecond");
            }
        }

        /// <summary>
        /// Resets and initialises missions the same way as Init, but starts and selects nothing,
        /// because Load fills the lists from the save afterwards.
        /// </summary>
        protected void InitAfterLoad()
        {
           
            ClearMissions();
          
            foreach(Mission mission in GetAllMission())
            {
              mission.Init();
            }


            if(UltimateSurvivalMod.GameControllerSecond.QuestLog)
            UltimateSurvivalMod.GameControllerSecond.QuestLog.Init(this);
            else
            {
                Debug.Log("QuestLog not defined in GameControllerSecond");
            }
        }

        /// <summary>
        /// Expects questLines to hold at least one line with at least one element, otherwise the
        /// index access throws.
        /// </summary>
        public Mission GetMainMission()
        {
            return questLines[0].QuestLine[0].mission;
        }

        /// <summary>
        /// Only the MissionIsEnded flags are reset here. The activeMissions and completedMissions
        /// lists are left untouched.
        /// </summary>
        private void ClearMissions()
        {
            BetterDebug.Log("Campaign", "QuestController::ClearMissions()");
            List<Mission> mis = GetAllMission();
            for (int i = 0; i < mis.Count; i++)
            {
                if(mis[i].MissionIsEnded)
                    mis[i].MissionIsEnded = false;
            }
            
        }

        private void OnDestroy()
        {
            DataManager.OnSaveData -= Save;
            DataManager.OnLoadDataAfter2xBuildings -= Load;
            // Pairs with the mission.Init calls made in Init and InitAfterLoad.
            foreach (Mission mission in GetAllMission())
            {
                mission.Deinit();
            }

        }

        public void CallCampaigneInit()
        {
               BetterDebug.Log("Campaign", "QuestController::CallCampaigneInit ");
            if (OnCampaignInit != null)
            {
                   BetterDebug.Log("Campaign", "QuestController::CallCampaigneInit.Invoke()");
                OnCampaignInit();
            }
        }

        /// <summary>
        /// With exactly one clip, that clip is queued with the extra argument 5. With several
        /// clips, each is queued in order without that argument. With none, Random.Range(0,10)
        /// returns an integer from 0 to 9: the five even results queue alertsClips[59] and the five
        /// odd results queue alertsClips[36], so each is chosen about half the time.
        /// </summary>
        void PlaySoundAtMissionStart(Mission missionToStart)
        {
           
            if(missionToStart.clipsToPlay.Count > 0)
            {
                if(missionToStart.clipsToPlay.Count == 1)
                {
                    SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, missionToStart.clipsToPlay[0], 5);
                }
                else
                {
                    foreach(AudioClip clip in missionToStart.clipsToPlay)
                    {
                        SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, clip);
                    }
                }
            }
            else
            {
                if(UnityEngine.Random.Range(0,10) %2 == 0)
                {
                    SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[59], 5);
                }
                else
                {
                    SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[36], 5);
                }
            }
        }

        /// <summary>
        /// The mission is added to activeMissions, and its sound plays only once the game has
        /// started. If it is not yet ended, its before-event and AfterStartMission run. If it is
        /// already ended, it is finished straight away, which hands off to its successor.
        /// </summary>
        public void StartMission(Evlemex.QuestSystem.Mission missionToStart)
        {
            // Missions flagged isUnlocked, or completed and still ended, are skipped entirely: they
            // get no sound, no event and no tip. A completed mission whose ended flag was cleared
            // starts again and leaves the completed list.
            if (missionToStart.isUnlocked)
                return;

            if (completedMissions.Contains(missionToStart) && missionToStart.MissionIsEnded)
                return;
            completedMissions.Remove(missionToStart);



        
            // This happens before the ended check, so an already ended mission passes through
            // activeMissions briefly until AfterMissionFisnish moves it to completedMissions.
            activeMissions.Add(missionToStart);


         
            if(DataManager.Instance.GameStarted) PlaySoundAtMissionStart(missionToStart);
        




            if (!missionToStart.MissionIsEnded)
            {

                // Only the first matching ListEvents entry fires.
                for (int mis = 0; mis < ListEvents.Count; mis++)
                {
                    if (ListEvents[mis]._mission == missionToStart)
                    {
                        ListEvents[mis]._EventBeforeMission.Invoke();
                        break;
                    }
                }


                missionToStart.AfterStartMission();
            }
            else
            {
                // Selecting the mission first makes the check missionToEnd == currentSelected in
                // AfterMissionFisnish succeed, so the selection moves on to the next mission.
                currentSelected = missionToStart;
                AfterMissionFisnish(missionToStart);
            }
            // The tip is shown on both branches, including for missions that are finished
            // immediately.
            ShowMissionTip(missionToStart);
        }

        /// <summary>
        /// Plays the completion clip, updates both lists and removes the active children of a
        /// CompleteMission. Unless isNotSetNext is true, it also raises the completion event,
        /// deinitialises MultiTarget targets and fires the after-event. It then starts the next
        /// mission, moves the selection or navigation, finishes ItemPickup missions whose goal is
        /// already met, and refreshes the objectives.
        /// </summary>
        public void AfterMissionFisnish(Mission missionToEnd, bool isNotSetNext = false)
        {
            SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[3]);


            // The console message is posted only when the name is in neither list. Example:
            // TryCompleteMission finishing a mission that was never started.
            if (!activeMissions.Exists((Mission s) => s.name == missionToEnd.name) && !completedMissions.Exists((Mission s) => s.name == missionToEnd.name))
            {
                Debug.Log("=== AfterMissionFinish()  NotificationController.Instance.PushConsoleMessage()");
                NotificationController.Instance.PushConsoleMessage(Language.Get(KeyTranslation.Completed) + " " + Language.Get(missionToEnd.consolText), Values.NotificationValue.MEDOUM_PRIORITY, true);
            }

            //isNotSetNext - если по каким либо причинам нужно не выключать targets, или не устанавливать новую миссию
            List<Mission> currentMissions = new List<Mission>();

            // Keeps only top-level active missions, meaning those not required in another mission.
            for (int i = 0; i < activeMissions.Count; i++)
            {
                if (!activeMissions[i].isRequiredInAnotherMission)
                {
                    currentMissions.Add(activeMissions[i]);
                }
            }

            // When some top-level mission is active and the finished top-level mission is not
            // among them (it was not active), isNotSetNext is forced to true. The mission is then
            // only moved between the lists, and nothing further is triggered.
            if (currentMissions.Count > 0)
            {
                if (missionToEnd != null && !missionToEnd.isRequiredInAnotherMission)
                {
                    bool isRequired = false;
                    for (int i = 0; i < currentMissions.Count; i++)
                    {
                        if (currentMissions[i].Equals(missionToEnd))
                        {
                            isRequired = true;
                            break;
                        }
                    }
                    if (isRequired == false)
                    {
                        isNotSetNext = true;
                    }
                }
            }

            activeMissions.Remove(missionToEnd);
            completedMissions.Add(missionToEnd);

            // Once a CompleteMission parent finishes, its children still in activeMissions are
            // removed. The name match finds them and Remove then drops the child object itself.
            if (missionToEnd.completionType == WayOfCompletion.CompleteMission)
            {
                for (int i = 0; i < missionToEnd.missionsToComplete.Count; i++)
                {
                    if (activeMissions.Exists((Mission s) => s.name == missionToEnd.missionsToComplete[i].name))
                    {
                        activeMissions.Remove(missionToEnd.missionsToComplete[i]);
                    }
                }
            }
            if (isNotSetNext == true)
            {
                return;
            }
            GameEvents.Instance.CallOnMissionCompleted(missionToEnd.name);
            // Only MultiTarget targets are released here. Plain transforms are removed later by
            // ChangeNavigation when the navigation moves.
            List<Transform> parent = GetTarget(missionToEnd);
            if (parent != null)
            {
                foreach (Transform targ in parent)
                {
                    if (IsMultitarget(targ))
                    {
                        targ.GetComponent<MultiTarget>().Deinit();
                    }
                }
            }



            for (int mis = 0; mis < ListEvents.Count; mis++)
            {
                if (ListEvents[mis]._mission == missionToEnd)
                {
                    ListEvents[mis]._EventAfterMission.Invoke();
                    break;
                }
            }

            Mission nextMission = null;

            // The line advances for top-level missions, and for children whose parent does not
            // have startAllMission set. That parent must be assigned for every mission flagged
            // isRequiredInAnotherMission.
            if (missionToEnd.isRequiredInAnotherMission == false || !missionToEnd.requiredMainMission.startAllMission)
            {
                nextMission = GetNextMission(missionToEnd);
                if (nextMission)
                {
                    // GetNextMission already skips ended successors, so StartMission receives the
                    // next unended mission in the line.
                    StartMission(nextMission);
                }
            }

            // If the finished mission was selected, the next mission becomes selected. If it was
            // one of the selected mission's children, only the map targets move to the next
            // mission.
            if (nextMission && nextMission.showInQuestLog)
            {
                if (missionToEnd == currentSelected)
                {
                    SetSelectedMission(nextMission);
                }
                else if (currentSelected.missionsToComplete.Exists((Mission s) => s.name == missionToEnd.name))
                {
                    ChangeNavigation(nextMission);
                }
            }

            // если завершенная миссия именно удержание предмета, а сама миссия уже началась
            if (nextMission)
            {
                // An ItemPickup mission that checks past progress may already be satisfied by
                // items the player holds, so it is ended right away.
                if (nextMission.completionType == WayOfCompletion.ItemPickup && nextMission.IsCheckPastProgress)
                {
                    if (nextMission.CheckPickItemMissionIsEnd())
                    {
                        nextMission.EndMission();
                    }
                }

                // если завершенная миссия именно удержание предмета, а сама дочерняя миссия уже началась
                for (int i = 0; i < nextMission.missionsToComplete.Count; i++)
                {
                    if (nextMission.missionsToComplete[i].completionType == WayOfCompletion.ItemPickup && nextMission.missionsToComplete[i].IsCheckPastProgress)
                    {
                        if (nextMission.missionsToComplete[i].CheckPickItemMissionIsEnd())
                        {
                            nextMission.missionsToComplete[i].EndMission();
                        }
                    }
                }
            }

            // Runs last, after every list change. It is skipped on the isNotSetNext early return.
            QuestDisplayer.Instance.UpdateObjectives();
        }

        /// <summary>
        /// The first unended child of the resolved mission is returned when there is one.
        /// Otherwise, for a mission with children, the result comes from GetNextMission. A mission
        /// without children is returned as it is.
        /// </summary>
        private Mission FindNextMissionAfterQuestlineEnd(Mission endMission)
        {
            Mission nextMission = endMission;
            // While the line containing the mission is fully ended, a mission that has a
            // requiredMainMission is replaced by that parent.
            while (CheckIsQuestLineIsEnd(nextMission))
            {
                if (nextMission.isRequiredInAnotherMission == true)
                {
                    nextMission = nextMission.requiredMainMission;
                }
            }
            if (nextMission.missionsToComplete.Count != 0)
            {
                for (int i = 0; i < nextMission.missionsToComplete.Count; i++)
                {
                    if (!nextMission.missionsToComplete[i].MissionIsEnded)
                    {
                        return nextMission.missionsToComplete[i];
                    }
                }
                nextMission = GetNextMission(nextMission);
            }
            return nextMission;
        }

        public void QuestEnd(string QuestName)
        {
            Mission mission = GetMission(QuestName);
            // An unknown name gives null from GetMission, and then nothing is ended.
            mission?.EndMission();
        }

        public void QuestEnd(Mission mission)
        {
            // There is no null check in this overload, unlike the string overload.
            mission.EndMission();
        }

        public void SetSelectedMission(string missionToSelectName)
        {
            SetSelectedMission(GetMission(missionToSelectName));
            
        }

        /// <summary>
        /// Passing the selected mission, noneSelect or null clears the selection, the console quest
        /// line and the navigation. Otherwise the mission is selected and its navigation is chosen
        /// as follows.
        /// </summary>
        public void SetSelectedMission(Mission missionToSelect)
        {
            if (missionToSelect == currentSelected || missionToSelect == noneSelect || missionToSelect == null)
            {
                currentSelected = noneSelect;
                UltimateSurvivalMod.GameControllerSecond.QuestLog.ClearSelection();

                NotificationController.Instance.AddQuestToConsole("");
                ChangeNavigation(noneSelect);                
                return;
            }
            currentSelected = missionToSelect;



            // A mission with no children, or one with targets of its own, is navigated to
            // directly.
            if (currentSelected.missionsToComplete.Count == 0)
            {
                ChangeNavigation(currentSelected);
            }
            else
            {
                if (GetTarget(currentSelected) != null)
                {
                    ChangeNavigation(currentSelected);
                }
                else
                {
                    // Without startAllMission, the first child that is active and unended is
                    // followed. With startAllMission, that child must also have targets. Example:
                    // with children A (active, no targets) and B (active, with targets) under a
                    // startAllMission parent, B is followed. If no child qualifies, the navigation
                    // stays as it was.
                    for (int i = 0; i < currentSelected.missionsToComplete.Count; i++)
                    {
                        if (CheckCanSetEnd(currentSelected.missionsToComplete[i]) && !currentSelected.startAllMission)
                        {
                            ChangeNavigation(currentSelected.missionsToComplete[i]);
                            break;
                        }
                        if (CheckCanSetEnd(currentSelected.missionsToComplete[i]) && GetTarget(currentSelected.missionsToComplete[i]) != null)
                        {
                            ChangeNavigation(currentSelected.missionsToComplete[i]);
                            break;
                        }

                    }
                }
            }

            // When the mission has no console text, a "!BK- " prefix plus the mission name is
            // shown instead.
            if (currentSelected.consolText != QuestTranslation.Empty)
            {
                NotificationController.Instance.AddQuestToConsole(Language.Get(missionToSelect.consolText));
            }
            else
            {
                if (currentSelected != noneSelect)
                {
                    NotificationController.Instance.AddQuestToConsole("!BK- " + currentSelected.name);
                }
            }
            
        }

        /// <summary>
        /// Clears the targets of the previous navigation mission before spawning those of the new
        /// one, so only one mission's targets are shown at a time.
        /// </summary>
        private void ChangeNavigation(Mission toFallow)
        {
            if (currentNavigation)
            {
                List<Transform> lastTargets = GetTarget(currentNavigation);
                if (lastTargets != null)
                {
                    foreach (Transform targ in lastTargets)
                    {
                        if (IsMultitarget(targ))
                        {
                            targ.GetComponent<MultiTarget>().RemoveTargets();
                        }
                        else
                        {
                            TargetManager.RemoveTransformTarget(targ);
                        }
                    }
                }
            }

            currentNavigation = toFallow;
            List<Transform> nextTargets = GetTarget(toFallow);
            if (nextTargets != null)
            {
                foreach (Transform targ in nextTargets)
                {
                    if (IsMultitarget(targ))
                    {
                        targ.GetComponent<MultiTarget>().SpownTargets();
                    }
                    else
                    {
                        TargetManager.Instance.AddNewTransformTarget(targ, TargetType.Mission);
                    }
                }
            }
        }

        public List<Transform> GetTarget(string missionName)
        {
            return GetTarget(GetMission(missionName));
        }

        /// <summary>
        /// Returns the fixed missionTarget list of the first matching element when that list is
        /// non-empty, otherwise the result of its getTranformTargets delegate. A match that has
        /// neither keeps the scan going, so a mission listed twice can take targets from its later
        /// entry. The result is null when nothing supplies targets.
        /// </summary>
        public List<Transform> GetTarget(Mission mission)
        {
            for (int i = 0; i < questLines.Count; i++)
            {
                for (int j = 0; j < questLines[i].QuestLine.Count; j++)
                {
                    if (questLines[i].QuestLine[j].mission == mission)
                    {
                        if (questLines[i].QuestLine[j].missionTarget.Count != 0) return questLines[i].QuestLine[j].missionTarget;

                        else if (questLines[i].QuestLine[j].getTranformTargets != null)
                            return questLines[i].QuestLine[j].getTranformTargets();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The scan stops one element short, so the last mission of a line has no successor. An
        /// ended successor replaces missionIndex, and the loop moves on to match it at the next
        /// position. Example: for line [A,B,C] with B ended, the call on A matches A at j=0, takes
        /// B, matches B at j=1, and returns C. If every later mission is ended, the result is null.
        /// </summary>
        public Mission GetNextMission(Mission missionIndex)
        {
            for (int i = 0; i < questLines.Count; i++)
            {
                for (int j = 0; j < questLines[i].QuestLine.Count - 1; j++)
                {
                    if (questLines[i].QuestLine[j].mission == missionIndex)
                    {
                        if (j + 1 < questLines[i].QuestLine.Count)
                        {
                            if (questLines[i].QuestLine[j + 1].mission.MissionIsEnded == true)
                            {
                                missionIndex = questLines[i].QuestLine[j + 1].mission;
                            }
                            else
                            {
                                return questLines[i].QuestLine[j + 1].mission;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a new list on each call, walking the lines in order and skipping elements without
        /// a mission.
        /// </summary>
        public List<Mission> GetAllMission()
        {
            List<Mission> mission = new List<Mission>();
            for (int i = 0; i < questLines.Count; i++)
            {
                for (int j = 0; j < questLines[i].QuestLine.Count; j++)
                {
                    if (questLines[i].QuestLine[j].mission != null)
                    {
                        mission.Add(questLines[i].QuestLine[j].mission);
                    }
                }
            }
            return mission;
        }

        /// <summary>
        /// Returns the campaign line's missions in order, including sub-missions, which
        /// CheckIsCampaign relies on.
        /// </summary>
        public List<Mission> GetFirstMissions()
        {
            List<Mission> mission = new List<Mission>();
            if (questLines.Count > 0)
            {
                for (int i = 0; i < questLines[0].QuestLine.Count; i++)
                {
                    mission.Add(questLines[0].QuestLine[i].mission);
                }
            }
            return mission;
        }

        // показывать кампанию в looked QuestLog
        public List<Mission> GetCampaignMissionsForQuestLog()
        {
            List<Mission> mission = new List<Mission>();
            if (questLines.Count > 0)
            {
                for (int i = 0; i < questLines[0].QuestLine.Count; i++)
                {
                    // Sub-missions of the campaign line are included whenever they are flagged
                    // showInQuestLog. GetOthersForQuestLog drops sub-missions for the other lines.
                    if (questLines[0].QuestLine[i].mission.showInQuestLog)
                    {
                        mission.Add(questLines[0].QuestLine[i].mission);
                    }
                }
            }
            return mission;
        }

        // показывать ОСТАЛЬНЫЕ миссии в looked QuestLog
        public List<Mission> GetOthersForQuestLog()
        {
            List<Mission> mission = new List<Mission>();
            // Starts at 1 to leave out the campaign line.
            for (int i = 1; i < questLines.Count; i++)
            {
                for (int j = 0; j < questLines[i].QuestLine.Count; j++)
                {
                    if (!questLines[i].QuestLine[j].mission.isRequiredInAnotherMission)
                    {
                        if (questLines[i].QuestLine[j].mission.showInQuestLog)
                        {
                            mission.Add(questLines[i].QuestLine[j].mission);
                        }
                    }
                }
            }
            return mission;
        }

        /// <summary>
        /// Returns the first active mission in quest-line order, or null when none is active.
        /// </summary>
        private Mission GetCurrentMainMission()
        {
            for (int i = 0; i < questLines.Count; i++)
            {
                for (int j = 0; j < questLines[i].QuestLine.Count; j++)
                {
                    if (CheckIsActive(questLines[i].QuestLine[j].mission))
                    {
                        return questLines[i].QuestLine[j].mission;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first mission with a matching name, or null. Every element must have a
        /// mission assigned, since .name is read without a check.
        /// </summary>
        public Mission GetMission(string missionName)
        {
            for (int i = 0; i < questLines.Count; i++)
            {
                for (int j = 0; j < questLines[i].QuestLine.Count; j++)
                {
                    if (questLines[i].QuestLine[j].mission.name == missionName)
                    {
                        return questLines[i].QuestLine[j].mission;
                    }
                }
            }
            return null;
        }

        public bool CheckCampaignIsEnd()
        {

            return CampaignIsEnd;
        }

        public void SetEndCampaign()
        {
            // Passing null takes the clearing branch of SetSelectedMission, so the selection, the
            // console line and the targets are cleared before the flag is set.
            SetSelectedMission((Mission)null);
            CampaignIsEnd = true;
            QuestDisplayer.Instance.UpdateObjectives();
        }

        public void SetCampaigneStatus(bool status)
        {
            CampaignIsEnd = status;
        }

        public void SetTargetMission(Mission missionToTargetSet, Transform TargetToSet)
        {
            SetTargetMission(missionToTargetSet.name, TargetToSet);
        }

        /// <summary>
        /// Overwrites every slot of the first matching element's missionTarget with the same
        /// transform. The count does not change, so an empty list stays empty and GetTarget keeps
        /// using the delegate.
        /// </summary>
        public void SetTargetMission(string missionName, Transform TargetToSet)
        {
            for (int i = 0; i < questLines.Count; i++)
            {
                for (int j = 0; j < questLines[i].QuestLine.Count; j++)
                {
                    if (questLines[i].QuestLine[j].mission.name == missionName)
                    {
                        for (int targ = 0; targ < questLines[i].QuestLine[j].missionTarget.Count; targ++)
                            questLines[i].QuestLine[j].missionTarget[targ] = TargetToSet;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Unknown or already ended missions are ignored. An inactive mission that checks past
        /// progress is marked achieved and recorded with isNotSetNext true, so no next mission
        /// starts. An active mission is ended normally. An inactive mission without past-progress
        /// checking is left alone.
        /// </summary>
        public void TryCompleteMission(string missionName)
        {
            Mission mission = GetMission(missionName);
            if (mission == null)
                return;
            if (CheckIsEnd(mission))
                return;

            if (!CheckIsActive(mission) && mission.IsCheckPastProgress)
            {
                mission.MissionGoalAchieved();
                AfterMissionFisnish(mission, true);
                return;
            }

            if (CheckIsActive(mission))
            {
                QuestEnd(missionName);
            }
        }

        public bool CheckCanSetEnd(string mission)
        {
            // Unknown names return false before the by-name active and ended checks run.
            if (GetMission(mission) == null) return false;

            if (CheckIsActive(mission) && !CheckIsEnd(mission))
            {
                return true;
            }
            else return false;
        }

        public bool CheckCanSetEnd(Mission mission)
        {
            if (CheckIsActive(mission) && !CheckIsEnd(mission))
            {
                return true;
            }
            else return false;
        }

        public bool CheckIsActive(Mission mission)
        {
            for (int i = 0; i < activeMissions.Count; i++)
            {
                if (activeMissions[i] == mission)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This overload compares by name, while the Mission overload compares by reference.
        /// </summary>
        public bool CheckIsActive(string name)
        {
            for (int i = 0; i < activeMissions.Count; i++)
            {
                if (activeMissions[i].name == name)
                {
                    return true;
                }
            }
            return false;
        }

        public bool CheckIsEnd(Mission mission)
        {
            return mission.MissionIsEnded;            
        }

        public bool CheckIsEnd(string mission)
        {
            Mission mis = GetMission(mission);
            // Uses the Mission's bool conversion, so a missing or destroyed mission reads as not
            // ended.
            return (bool)mis ? CheckIsEnd(mis) : false;
        }

        // является ли миссия часть кампании
        public bool CheckIsCampaign(Mission mission)
        {
            // Checks membership in the campaign line, index 0, only.
            if (!GetFirstMissions().Any(item => item == mission))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Finds the first line that holds a mission with the same name. It returns true only if
        /// every mission in that line is ended, and false when no line holds the mission.
        /// </summary>
        public bool CheckIsQuestLineIsEnd(Mission mission)
        {
            for (int i = 0; i < questLines.Count; i++)
            {
                bool missionInQuestline = false;
                for (int j = 0; j < questLines[i].QuestLine.Count; j++)
                {
                    if (questLines[i].QuestLine[j].mission.name == mission.name)
                    {
                        missionInQuestline = true;
                        break;
                    }
                }
                if (missionInQuestline == true)
                {
                    for (int j = 0; j < questLines[i].QuestLine.Count; j++)
                    {
                        if (questLines[i].QuestLine[j].mission.MissionIsEnded == false)
                        {
                            return false;
                        }
                    }
                    return true;

                }
            }
            return false;
        }

        public void ShowMissionTip(Mission mission)
        {
            // Only the first tip that matches is displayed.
            foreach(QuestTipElement tip in QuestTips)
            {
                if(tip.mission == mission)
                {
                    tip.tipContainer.DisplayTip();
                    break;
                }
            }
        }

        /// <summary>
        /// A null or destroyed transform gives false. Otherwise the result is whether the transform
        /// carries a MultiTarget component.
        /// </summary>
        bool IsMultitarget(Transform toCheck)
        {
            if (!toCheck) return false;

            return (bool)toCheck.GetComponent<MultiTarget>();
        }

        /// <summary>
        /// Called on DataManager.OnSaveData. It writes a QuestControllerES2 snapshot built from
        /// this controller under the QuestController tag.
        /// </summary>
        public void Save()
        {
            try
            {
                ES2.Save<QuestControllerES2>(new QuestControllerES2(this), "GameData?tag=QuestController");
            }
            catch
            {

            }
        }

        //LoadAfter
        public void Load()
        {
            // Runs before the save is checked. Even without saved quest data, every ended flag is
            // cleared and missions are re-initialised with none active.
            InitAfterLoad();
                  
            try
            {
                   BetterDebug.Log("Campaign", "QuestController::Load");
                if (ES2.Exists("GameData?tag=QuestController"))
                {
                    QuestControllerES2 loadPacket = ES2.Load<QuestControllerES2>("GameData?tag=QuestController");

                    // Both lists are rebuilt from the saved names, so they hold this controller's
                    // own Mission objects.
                    activeMissions.Clear();
                    completedMissions.Clear();

                    for (int i = 0; i < loadPacket.HolderActiveMissions.Count; i++)
                    {
                        activeMissions.Add(GetMission(loadPacket.HolderActiveMissions[i].name));
                    }
                    for (int i = 0; i < loadPacket.HolderCompletedMissions.Count; i++)
                    {
                        completedMissions.Add(GetMission(loadPacket.HolderCompletedMissions[i].name));
                    }
                    // Resetting to noneSelect first stops the toggle in SetSelectedMission from
                    // clearing a saved selection that equals the current one.
                    currentSelected = noneSelect;
                    SetSelectedMission(GetMission(loadPacket.HolderCurrentSelected.name));
                    // When the saved navigation differs from the selection and from what
                    // SetSelectedMission just chose, ChangeNavigation swaps in its targets. When
                    // it is the selected mission, only the field is set.
                    if (currentSelected != loadPacket.HolderCurrentNavigation)
                    {
                        if (loadPacket.HolderCurrentNavigation.name != currentNavigation.name)
                        {
                            ChangeNavigation(GetMission(loadPacket.HolderCurrentNavigation.name));
                        }
                    }
                    else
                    {
                        currentNavigation = GetMission(loadPacket.HolderCurrentNavigation.name);

                    }
                    // Entries named "Empty" are skipped. The ended flag is restored for each named
                    // mission, and per-mission progress is loaded only for active missions. For
                    // FreePlay saves with SaveVersion below 22, the loop stops at index 1, so only
                    // the first entry applies.
                    for (int i = 0; i < loadPacket.missionsData.Count; i++)
                    {
                        if (loadPacket.missionsData[i].missionName != "Empty")
                        {
                            if (DataManager.Instance.SaveFileManager.SaveVersion < 22 && DataManager.Instance.GetMode() == GameMode.FreePlay)
                            {
                                if (i == 1)
                                {
                                    break;
                                }
                            }
                            GetMission(loadPacket.missionsData[i].missionName).MissionIsEnded = loadPacket.missionsData[i].isEnd;
                            for (int j = 0; j < activeMissions.Count; j++)
                            {
                                if (loadPacket.missionsData[i].missionName.Equals(activeMissions[j].name))
                                {
                                    GetMission(loadPacket.missionsData[i].missionName).Load(loadPacket.missionsData[i]);

                                }
                            }
                        }
                    }

                    // The quest log and objectives are rebuilt after the lists and flags are
                    // restored.
                    UltimateSurvivalMod.GameControllerSecond.QuestLog.Init(this);
                    QuestDisplayer.Instance.UpdateObjectives();

                    // Completed missions replay both their before and after events, and active
                    // missions replay only their before event, so the effects these events set up
                    // are applied again in the loaded game.
                    for (int i = 0; i < completedMissions.Count; i++)
                    {
                        for (int mis = 0; mis < ListEvents.Count; mis++)
                        {
                            if (ListEvents[mis]._mission == completedMissions[i])
                            {
                                ListEvents[mis]._EventBeforeMission.Invoke();
                                ListEvents[mis]._EventAfterMission.Invoke();
                                break;
                            }
                        }
                    }

                    for (int j = 0; j < activeMissions.Count; j++)
                    {
                        for (int mis = 0; mis < ListEvents.Count; mis++)
                        {
                            if (ListEvents[mis]._mission == activeMissions[j])
                            {
                                ListEvents[mis]._EventBeforeMission.Invoke();
                                break;
                            }
                        }
                    }

                    //Сбрасываем обьекты навигации
                    TargetManager.Instance.IsHiddingTargets = true;
                    TargetManager.Instance.ShowAllTargets();
                }
            }
            catch
            {
                // An exception anywhere in the restore stops it at that point, and the lists keep
                // whatever had been rebuilt so far.
                Debug.LogError("BROKEN QUESTLOG LOAD");
            }
        }
    }

}
