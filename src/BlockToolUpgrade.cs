/*
 * Singleton that records which tool upgrades are unlocked and broadcasts rover tool and
 * controller-distance unlocks through static events.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;

public class BlockToolUpgrade : MonoBehaviour
{
    public static BlockToolUpgrade instance;
    public List<string> CanUpgradeList;
    void Start()
    {
        // A second instance removes only this component, not its GameObject.
        if(instance != null) { Destroy(this); return; }
        instance = this;
    }

    public void UnlockTool(string toolname)
    {
        CanUpgradeList.Add(toolname);
    }
    public bool IsOnCanUpgradeList(string toolName,int lvl)
    {
        // For example, toolName "Saw lvl1" with lvl 1 is cut at the last space to "Saw" and then
        // becomes "Saw lvl2", which must match a list entry exactly.
        if (toolName.Contains(" ")) toolName = toolName.Remove(toolName.LastIndexOf(' '));
        toolName = toolName + " lvl" + (lvl + 1);
        foreach(var item in CanUpgradeList)
        {
            if (item.Equals(toolName))
                return true;
        }
        return false;
    }


    public delegate void RoverToolEvent(CrainEnd tool);
    public static event RoverToolEvent OnRoverEndUnlock;
    public void UnlockRoverTool(int tool)
    {
        // The int must be a CrainEnd value; subscribers receive it as that enum.
        CrainEnd toset = (CrainEnd)tool;
        OnRoverEndUnlock?.Invoke(toset);
    }
    public delegate void RoverControllerEvent(int distance);
    public static event RoverControllerEvent OnRoverControllerUnlock;
    public int distance = 75;
    public void UnlockRoverControllerDistance(int distance)
    {
        this.distance = distance;
        OnRoverControllerUnlock?.Invoke(distance);
    }
}
