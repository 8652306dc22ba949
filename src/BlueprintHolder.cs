/*
 * Holds the blueprints not yet found and unlocks them one at a time, picked by weighted roll or by
 * TechBoard. Every unlock goes through GetBlueprint, which saves the entry's master-list index,
 * hands usable boards to the tech board controller, removes the entry, raises the found event and
 * recomputes maxWeight. Awake copies the inspector list, then replays unlocks saved in earlier
 * sessions.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UltimateSurvivalMod;
using Newtonsoft.Json.Linq;
using System.Linq;
using System;
public class BlueprintHolder : MonoSingleton<BlueprintHolder>
{
    #region Inspector Variables
    /// <summary>
    /// Master list; its indices are the save keys.
    /// </summary>
    [SerializeField] private List<UsableBlueprint> usableBlueprints;
    #endregion

    #region Public Variables
    #endregion

    #region Private Variables
    /// <summary>
    /// Shrinks by one entry per unlock, so its indices shift after each one.
    /// </summary>
    private List<UsableBlueprint> currentBlueprints = new List<UsableBlueprint>();
    private List<int> usedIDs = new List<int>();
    private TechBoard currentBlueprint;
    /// <summary>
    /// Recomputed after every removal, so the roll never counts removed entries.
    /// </summary>
    private int maxWeight;
    private int randomNumber;
    private int temporaryWeight;
    #endregion

    #region Public Methods

    /// <summary>
    /// Weighted pick. The roll is in [0, maxWeight), and the loop walks the cumulative weights.
    /// With usable weights 3, 5, 2, maxWeight is 10, and a roll of 6 stops at index 1 because 3+5
    /// &gt; 6. Entries not usable add nothing to the walk. The result is -1 when nothing matches,
    /// including on an empty list.
    /// </summary>
    public int GetRandomBlueprint()
    {
        randomNumber = UnityEngine.Random.Range(0, maxWeight);
        temporaryWeight = 0;
        for (int i = 0; i < currentBlueprints.Count; i++)
        {
            if ((int)currentBlueprints[i].techBoard.Weight + temporaryWeight > randomNumber && currentBlueprints[i].usable)
            {
                GetBlueprint(i);
                // The index is the entry's position before removal; afterwards it no longer points
                // at that entry.
                return i;
            }
            else if (currentBlueprints[i].usable)
            {
                temporaryWeight += (int)currentBlueprints[i].techBoard.Weight;
            }
        }
        return -1;
    }

    public void UnlockSelectedBlueprint(TechBoard techboard)
    {
        int id = GetBlueprintIndex(techboard);
        if (id != -1)
        {
            GetBlueprint(id); // The signal of unlocking blueprint is sent from method GetBlueprint
        }
    }

    public bool CheckIfBlueprintExists(TechBoard blueprint)
    {
        foreach (UsableBlueprint currentBlueprint in currentBlueprints)
        {
            if (currentBlueprint.techBoard.Equals(blueprint))
            {
                return true;
            }
        }
        return false;
    }

    public int GetBlueprintIndex(TechBoard blueprint)
    {
        for (int i = 0; i < currentBlueprints.Count; i++)
        {
            if (currentBlueprints[i].techBoard.Equals(blueprint))
            {
                return i;
            }
        }
        return -1;
    }

    public void UnlockAllBlueprints()
    {
        List<UsableBlueprint> tempList = new List<UsableBlueprint>(currentBlueprints);
        for (int i = 0; i < tempList.Count; i++)
        {
            // Each call removes index 0, so one call per original entry empties the list.
            GetBlueprint(0);
        }
    }
    #endregion

    #region Private Methods
    private TechBoard GetBlueprint(int id)
    {
        currentBlueprint = currentBlueprints[id].techBoard;
        // Must run before RemoveAt, since SaveBlueprint looks the entry up by this index.
        SaveBlueprint(id);
        usedIDs.Add(id);
        // Unusable entries are still removed and announced, but never added to the tech boards.
        if (currentBlueprints[id].usable)
        {
            GameControllerSecond.Instance.PipboyGUI.TechBoardsController.AddTechnology(currentBlueprint);
        }
        currentBlueprints.RemoveAt(id);
        GameEvents.Instance.CallOnBlueprintFounded(currentBlueprint);
        CalculateMaxWeight();
        return currentBlueprint;
    }

    private void SaveBlueprint(int id)
    {
        // Maps to the master index: with master A, B, C and A already unlocked, current index 0 is
        // B and becomes 1.
        id = usableBlueprints.IndexOf(currentBlueprints[id]);
        ES2.Save(id, "TechData?tag=BlueprintIDs" + id);
    }

    private void LoadBlueprints()
    {
        // The canvas is active only while saved unlocks are replayed.
        PlayerTouchscreen.Instance.canvas.SetActive(true);
        for (int i = 0; i < usableBlueprints.Count; i++)
        {
            // Replay goes through GetBlueprint, so it raises the found event and saves again.
            if (ES2.Exists("TechData?tag=BlueprintIDs" + i))
            {
                GetBlueprint(currentBlueprints.IndexOf(usableBlueprints[i]));
            }
        }
        PlayerTouchscreen.Instance.canvas.SetActive(false);
    }

    private int CalculateMaxWeight()
    {
        maxWeight = 0;
        foreach (UsableBlueprint bp in currentBlueprints)
        {
            if (bp.usable)
            {
                // Usable weights 3 and 5 plus an unusable 4 give 8.
                maxWeight += (int)bp.techBoard.Weight;
            }
        }
        return maxWeight;
    }
    #endregion

    #region Builtin Methods
    private void Awake()
    {
        foreach (UsableBlueprint bp in usableBlueprints)
        {
            currentBlueprints.Add(bp);
        }
        CalculateMaxWeight();
        LoadBlueprints();
    }
    #endregion

    /// <summary>
    /// Serializable so each inspector entry can set its board and flag.
    /// </summary>
    [System.Serializable]
    private class UsableBlueprint
    {
        public TechBoard techBoard;
        public bool usable;

        public UsableBlueprint(TechBoard techBoard, bool usable)
        {
            this.techBoard = techBoard;
            this.usable = usable;
        }
    }
}
