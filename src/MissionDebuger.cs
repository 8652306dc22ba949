/*
 * Backs one row of a quest debugging list. Init binds a mission and the parent QuestDebuger,
 * showing the name and a completed or open icon; the row buttons then remove the mission from the
 * active list, select it, toggle its completion, or jump the campaign to it. Every action ends
 * with the parent's Refresh so the whole list is redrawn.
 */
using System.Collections.Generic;
using Evlemex.QuestSystem;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvivalMod;

public class MissionDebuger : MonoBehaviour
{
    public TextMeshProUGUI textName;
    public Image completedIMG;
    public Image noCompletedIMG;
    public Color selectCol;
    public Color unSelectCol;
    public Image selectionIMG;

    /// <summary>
    /// Held by reference, but the controller calls look missions up again by name through
    /// GetMission, so names are the key.
    /// </summary>
    private Mission mission;
    private QuestDebuger debugerController;

    public void Init( Mission value, QuestDebuger controller)
    {
        mission = value;
        debugerController = controller;
        textName.text = value.name;
        // changeStatus toggles both images, so it is skipped unless both are assigned.
        if (completedIMG && noCompletedIMG)
        {
            changeStatus(value.MissionIsEnded);
        }

        // Only a row showing the selected colour is reset to the unselected one; otherwise its
        // colour is left as it is.
        if (selectionIMG && selectionIMG.color == selectCol)
        {
            SetSelect(false);
        }
    }

    public void SetSelect(bool value)
    {
        if (value)
        {
            selectionIMG.color = selectCol;
        }
        else
        {
            selectionIMG.color = unSelectCol;
        }
    }

    public void Remove()
    {
        // The mission's events are unloaded before it leaves activeMissions.
        MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.GetMission(mission.name).UnloadEvents();
        MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.activeMissions.Remove(mission);
        debugerController.Refresh();
    }

    public void OnClickSelect()
    {
        MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.SetSelectedMission(MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.GetMission(mission.name));
        debugerController.Refresh();
    }

    public void OnClickStatus()
    {
        // An ended mission is reopened and started again; an open one is ended through QuestEnd.
        if (MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.GetMission(mission.name).MissionIsEnded)
        {
            MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.GetMission(mission.name).MissionIsEnded = false;
            MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.StartMission(mission);
        }
        else
        {
            MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.QuestEnd(mission);
        }
        changeStatus(mission.MissionIsEnded);
        debugerController.Refresh();

    }

    private void changeStatus(bool value)
    {
        completedIMG.gameObject.SetActive(value);
        noCompletedIMG.gameObject.SetActive(!value);

    }

    public void OnClickSetMission()
    {
        List<Mission> allMission = MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.GetAllMission();
        // Every active mission unloads its events before the list is cleared below.
        for (int i = 0; i < MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.activeMissions.Count; i++)
        {
            MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.GetMission(
                MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.activeMissions[i].name).UnloadEvents();
        }
        // Walks missions in GetAllMission order and marks each one before the target as ended,
        // firing its first matching after-mission event. For A, B, C with target C, A and B are
        // ended and their events run; the loop stops at C, leaving C and later missions untouched.
        for (int i = 0; i < allMission.Count; i++)
        {
            if (allMission[i].name == mission.name)
            {
                Debug.Log(mission.name);
                break;
            }
            if (!allMission[i].MissionIsEnded)
            {
                allMission[i].MissionIsEnded = true;
            }
            if (MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.ListEvents.Exists(s => s._mission.name == (allMission[i].name)))
            {
                var index = MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.ListEvents.FindIndex(s => s._mission.name == (allMission[i].name));
                MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.ListEvents[index]._EventAfterMission.Invoke();
            }
        }

        // Active missions and their targets are cleared so the target starts alone, then it is
        // selected and the campaign init is called.
        MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.activeMissions.Clear();
        GameControllerSecond.TargetManager.ClearMissionTargets();
        MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.StartMission(mission);
        MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.SetSelectedMission(mission);
        MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.CallCampaigneInit();
        debugerController.Refresh();
    }

}
