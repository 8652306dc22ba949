/*
 * Lets a built piece be upgraded through a series of levels from an UpgradeStages asset, where
 * each level needs set amounts of components fed in by the player. While the player looks at it
 * with the required item equipped and the needed recipe known, the raycast callbacks show a panel
 * of required against added amounts. TryAddComponent adds material either one item at a time with
 * a cooldown, or all at once for one-step levels. CheckIfFinished then swaps in the next level's
 * prefab and resets the counters. Progress is saved and loaded as an int array through the
 * DataManager events.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;
using UltimateSurvival.ActionSystem;
using UltimateSurvival.Building;
using UltimateSurvival.CraftingHistory;
using static UltimateSurvival.FPTool;
using UltimateSurvival.StorageContainer;
using UnityEngine;
using UltimateSurvivalMod;
using TMPro;
using PlayFab.ClientModels;
using PlayFab.EconomyModels;
using UnityEngine.UI;
using PlayFab;
using PlayFab.SharedModels;
using DG.Tweening;

public class UpgradableObject : InteractableObject
{
    public delegate void UpgrEvent(UpgradableObject upgr);
    /// <summary>
    /// Raised by doWhenUpgrade at the start of each level change, including each one replayed
    /// during loading.
    /// </summary>
    public UpgrEvent OnUpgradeComplete;
    [HideInInspector]
    public int actualUpgradeLvl = 0;
    public string objectEqRequiredToUpgrade;
    public string recipeNeedToKnowToUpgrade;

    public UpgradeStages m_UpgradeStage;

    List<BuildingRequiredComponents> cur_ComponentAdded = new List<BuildingRequiredComponents>();
    /// <summary>
    /// Base cooldown in seconds between single-item additions, divided by the tool's effectivity in
    /// TryAddComponent.
    /// </summary>
    float WaitTime = 0.3f; //per Item

    public Transform upgradeCompObj;
    /// <summary>
    /// completMax is the sum of required amounts for the current level, and Progres is the sum of
    /// amounts added so far. The level completes when Progres reaches completMax.
    /// </summary>
    int completMax = 0;
    int Progres = 0;

    [HideInInspector]
    public bool isDisplaing = false;

    Material MatToProcced;

    /// <summary>
    /// False for the first two seconds after Start and during a shader animation, which blocks
    /// TryAddComponent.
    /// </summary>
    bool canUpgrade;
    private void Start()
    {
        init();
        StartCoroutine(waitAfterStart());
        DataManager.OnSaveData += saveData;
        DataManager.OnLoadDataAfterBuildings += onload;
    }
    /// <summary>
    /// Restores saved progress after buildings load. The key combines the object name, a position
    /// string and "upgrade", so it matches the one saveData writes. If component counts were
    /// stored, it runs CheckIfFinished in case the saved amounts already complete the level.
    /// </summary>
    public void onload()
    {
        try
        {
            int[] savedData = ES2.LoadArray<int>("BuildingSpecificData?tag=" + name + StandardCords.GetSaveString(this.transform.position, false) + "upgrade");
            loadedInit(savedData);
            if (savedData.Length > 1)
            {
                CheckIfFinished();
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }
    /// <summary>
    /// Prepares empty counters for the current level, one entry per required component in the same
    /// order, which GetRequierComponenetList and TryAddComponent rely on. Once the last level has
    /// passed, it only clears the list and leaves completMax and Progres untouched.
    /// </summary>
    public void init()
    {
        cur_ComponentAdded.Clear();

        if (m_UpgradeStage.UpgradeLevels.Count > actualUpgradeLvl)
        {
            completMax = 0;
            Progres = 0;
            for (int i = 0; i < m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents.Count; i++)
            {
                cur_ComponentAdded.Add(new BuildingRequiredComponents(m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents[i].m_Components, 0));
                completMax += m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents[i].m_ComonentsAmmount;
                cur_ComponentAdded[i].m_ComonentsAmmount = 0;
            }
        }
    }
    /// <summary>
    /// Expects the saveData layout: element 0 is the level, followed by one added amount per
    /// component.
    /// </summary>
    public void loadedInit(int[] fromES2)
    {
        // Replays each earlier upgrade with fromLoad set, so each passed level's prefab is placed
        // immediately with no shader animation.
        while(actualUpgradeLvl != fromES2[0])
        {
            doWhenUpgrade(true);
        }

        cur_ComponentAdded.Clear();

        // Example: [1, 4, 0] with requirements 5 and 3 restores level 1 with 4 and 0 added, giving
        // Progres 4 and completMax 8.
        if (m_UpgradeStage.UpgradeLevels.Count > actualUpgradeLvl)
        {
            completMax = 0;
            Progres = 0;
            for (int i = 0; i < m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents.Count; i++)
            {
                cur_ComponentAdded.Add(new BuildingRequiredComponents(m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents[i].m_Components, fromES2[i+1]));
                completMax += m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents[i].m_ComonentsAmmount;
                cur_ComponentAdded[i].m_ComonentsAmmount = fromES2[i + 1];
                Progres += fromES2[i + 1];
            }
        }
    }

    /// <summary>
    /// Ignored while the player is dragging an object. When the parent piece is built and levels
    /// remain, it subscribes onChangeEq so that switching items toggles the panel. The panel only
    /// shows when the equipped item name matches objectEqRequiredToUpgrade and either no recipe is
    /// required or it is known.
    /// </summary>
    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
        {
            return;
        }
        base.OnRaycastStart(player, true);
        if (GetComponentInParent<BuildingPiece>().State == PieceState.Builded)
        {
            if(m_UpgradeStage.UpgradeLevels.Count > actualUpgradeLvl)
            {
                GameController.LocalPlayer.EquippedItem.AddChangeListener(onChangeEq);
                if (GameController.LocalPlayer.EquippedItem.Get() != null && GameController.LocalPlayer.EquippedItem.Get().Name == objectEqRequiredToUpgrade)
                {
                    if (recipeNeedToKnowToUpgrade == "" || InventoryController.Instance.recipeInventory.Contains(recipeNeedToKnowToUpgrade))
                    {
                        DisplayComponenetList();
                        isDisplaing = true;
                    }
                }
            }           
        }
    }
    /// <summary>
    /// Colors the first crosshair message by allowInteraction and refreshes the panel every frame
    /// while it is shown, so the amounts track progress.
    /// </summary>
    public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
        {
            return;
        }
        GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
        if (isDisplaing)
        {
            DisplayComponenetList();
        }
    }
    /// <summary>
    /// Undoes OnRaycastStart by removing the listener, hiding the panel and clearing the display
    /// flag.
    /// </summary>
    public override void OnRaycastEnd(PlayerEventHandler player)
    {
        base.OnRaycastEnd(player);
        GameController.LocalPlayer.EquippedItem.RemoveChangeListener(onChangeEq);
        GameControllerSecond.helmetGUI.BuildingRequiredPanel.Hide(false);
        isDisplaing = false;
    }
    /// <summary>
    /// Builds one panel entry per required component of the current level, pairing each with
    /// cur_ComponentAdded at the same index. If the translation lookup throws, the name falls back
    /// to a fixed text plus the item's raw name, and then to a fixed text alone.
    /// </summary>
    public BuildingInfoState[] GetRequierComponenetList()
    {
        BuildingInfoState[] state = new BuildingInfoState[m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents.Count];
        for (int i = 0; i < m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents.Count; i++)
        {
            state[i] = new BuildingInfoState();
            try
            {
                state[i]._Name = Language.Get(m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents[i].m_Components.TranslationName);
            }
            catch
            {
                try
                {
                    state[i]._Name = "Brak Klucza tłumaczeń" + m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents[i].m_Components.Name;
                }
                catch
                {
                    state[i]._Name = "Brak Klucza ItemSettingd";
                }

            }
            state[i].Icon = m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents[i].m_Components.Icon;
            state[i].currAmmount = cur_ComponentAdded[i].m_ComonentsAmmount;
            state[i].RequiredAmount = m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents[i].m_ComonentsAmmount;
        }
        return state;
    }
    public void DisplayComponenetList()
    {
        // The fraction is Progres over completMax, so 3 of 10 gives 0.3.
        GameControllerSecond.helmetGUI.BuildingRequiredPanel.SetInfo(GetRequierComponenetList(), Progres / (float)completMax);
    }
    /// <summary>
    /// Listener on the equipped item: it shows or hides the panel under the same item and recipe
    /// conditions as OnRaycastStart.
    /// </summary>
    protected void onChangeEq()
    {
        if (GameController.LocalPlayer.EquippedItem.Get() != null && GameController.LocalPlayer.EquippedItem.Get().Name == objectEqRequiredToUpgrade)
        {
            if (recipeNeedToKnowToUpgrade == "" || InventoryController.Instance.recipeInventory.Contains(recipeNeedToKnowToUpgrade))
            {
                DisplayComponenetList();
                isDisplaing = true;
            }
        }
        else
        {
            isDisplaing = false;
            GameControllerSecond.helmetGUI.BuildingRequiredPanel.Hide(false);
        }
    }
    /// <summary>
    /// Returns true when material was consumed or the level completed. It refuses during the start
    /// delay, animations and the cooldown, and also when the piece is not built, when no levels
    /// remain, when the level requires nothing, or when no tool purpose is BuildObjects.
    /// </summary>
    public bool TryAddComponent(ToolPurpose[] TP, float Efectivity)
    {
        if (!canUpgrade)
        {
            return false;
        }
        if (GetComponentInParent<BuildingPiece>().State != PieceState.Builded)
        {
            return false;
        }
        if (m_UpgradeStage.UpgradeLevels.Count <= actualUpgradeLvl)
        {
            return false;
        }
        if(completMax == 0 || WaitToAddComopnent)
        {
            return false;
        }
        var hasBuildPurpose = false;
        for (int i = 0; i < TP.Length; i++)
        {
            if (TP[i] == ToolPurpose.BuildObjects)
            {
                hasBuildPurpose = true;
            }
        }

        if (!hasBuildPurpose)
        {
            return false;
        }

        bool finish = false;
        // One-step levels take every required amount at once, and only if the main inventory and
        // hotbar together hold enough of each component.
        if (m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].onlyOneStepWithMaterial)
        {
            for (int i = 0; i < m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents.Count; i++)
            {
                if(InventoryController.Instance.mainInventory.GetItemCount(m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents[i].m_Components.Name) + GameControllerSecond.hotbar.m_HotbarContainer.GetItemCount(m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents[i].m_Components.Name) < m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents[i].m_ComonentsAmmount)
                {
                    return false;
                }
            }

            for (int i = 0; i < m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents.Count; i++)
            {
                int amount_removed = 0;
                // Takes from the main inventory first, then the shortfall from the hotbar. For
                // example, needing 5 with 3 in the main inventory removes 3 there and 2 from the
                // hotbar.
                InventoryController.Instance.mainInventory.RemoveItems(m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents[i].m_Components.Name, m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents[i].m_ComonentsAmmount, out amount_removed);
                if (amount_removed < m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents[i].m_ComonentsAmmount)
                {
                    GameControllerSecond.hotbar.m_HotbarContainer.RemoveItems(m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents[i].m_Components.Name, m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents[i].m_ComonentsAmmount - amount_removed);
                }
                cur_ComponentAdded[i].m_ComonentsAmmount += m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents[i].m_ComonentsAmmount;
                Progres += m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents[i].m_ComonentsAmmount;
               
            }
            CheckIfFinished();
            return true;
        }

         
        string name = "";
        // Finds the first component still short and records its index in ID. If an earlier
        // component is already full, CheckIfFinished runs first and may complete the level.
        for (int i = 0; i < m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents.Count; i++)
        {
            if (cur_ComponentAdded[i].m_ComonentsAmmount < m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].m_RequiredComponents[i].m_ComonentsAmmount)
            {
                name = cur_ComponentAdded[i].m_Components.Name;
                ID = i;
                break;
            }
            else if (CheckIfFinished())
            {
                finish = true;
                break;
            }
        }
        if (finish)
        {
            return true;
        }
        // The per-item path only takes from the main inventory, one unit per call.
        if (InventoryController.Instance.mainInventory.GetItemCount(name) > 0)
        {
            InventoryController.Instance.mainInventory.RemoveItems(name, 1);
            cur_ComponentAdded[ID].m_ComonentsAmmount++;
            Progres++;
            CheckIfFinished();
            WaitToAddComopnent = true;
            // The cooldown shrinks as effectivity grows: 0.3 × (1 / 2) = 0.15 s for an effectivity
            // of 2.
            Invoke("CanAddNextElement", WaitTime * (1 / Efectivity));
            return true;
        }
        else
        {
            return false;
        }
    }
    bool WaitToAddComopnent = false;
    void CanAddNextElement()
    {
        WaitToAddComopnent = false;
    }
    /// <summary>
    /// Runs the completion event, removes everything under upgradeCompObj, then places the prefab
    /// of the level just finished. It places it directly for multi-step levels or when loading, and
    /// through the shader animation otherwise. The level is incremented last, so the index used
    /// above is the finished level.
    /// </summary>
    void doWhenUpgrade(bool fromLoad = false)
    {
        if (OnUpgradeComplete != null)
        {
            OnUpgradeComplete(this);
        }

        if (upgradeCompObj != null)
        {
            for (int i = upgradeCompObj.childCount - 1; i >= 0; i--)
            {
                Destroy(upgradeCompObj.GetChild(i).gameObject);
            }
            if (m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].onlyOneStepWithMaterial == false || fromLoad)
            {
                if (m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].prefabToInstatiate != null)
                {
                    var _pfx = Instantiate(m_UpgradeStage.UpgradeLevels[actualUpgradeLvl].prefabToInstatiate, Vector3.zero, Quaternion.identity, upgradeCompObj) as GameObject;
                    _pfx.transform.localPosition = Vector3.zero;
                    _pfx.transform.localRotation = Quaternion.identity;
                }
            }
            else
            {
                StartCoroutine(doShaderAnim(actualUpgradeLvl));
            }
            
        }

        actualUpgradeLvl++;
    }
    public IEnumerator waitAfterStart()
    {
        canUpgrade = false;
        yield return new WaitForSeconds(2f);
        canUpgrade = true;
    }
    /// <summary>
    /// Takes the level index as an argument because actualUpgradeLvl has already advanced by the
    /// time this runs. It tweens the material's _Progress from 0 to 1 over the configured seconds,
    /// then replaces the animated object with the final prefab and allows upgrading again.
    /// </summary>
    public IEnumerator doShaderAnim(int tempLevel)
    {
        canUpgrade = false;
        GameObject CurrVisableObject = Instantiate(m_UpgradeStage.UpgradeLevels[tempLevel].prefabWithMaterial, Vector3.zero, Quaternion.identity, upgradeCompObj) as GameObject;
        CurrVisableObject.transform.localPosition = Vector3.zero;
        CurrVisableObject.transform.localRotation = Quaternion.identity;
        MatToProcced = CurrVisableObject.GetComponentInChildren<Renderer>().material;
        MatToProcced.SetFloat("_Progress", 0);
        MatToProcced.DOFloat(1, "_Progress", m_UpgradeStage.UpgradeLevels[tempLevel].shaderAnimationInSeconds);
        yield return new WaitForSeconds(m_UpgradeStage.UpgradeLevels[tempLevel].shaderAnimationInSeconds);
        Destroy(CurrVisableObject.gameObject);
        var _pfx = Instantiate(m_UpgradeStage.UpgradeLevels[tempLevel].prefabToInstatiate, Vector3.zero, Quaternion.identity, upgradeCompObj) as GameObject;
        _pfx.transform.localPosition = Vector3.zero;
        _pfx.transform.localRotation = Quaternion.identity;
        canUpgrade = true;
    }
    /// <summary>
    /// When the added total reaches the required total, it upgrades. After the last level it
    /// detaches the listener and hides the panel, and init then prepares counters for the next
    /// level.
    /// </summary>
    bool CheckIfFinished()
    {
        Debug.Log("Sprawdzam");
        if (Progres >= completMax)
        {
            Debug.Log("Skończył");
            doWhenUpgrade();
            if(m_UpgradeStage.UpgradeLevels.Count == actualUpgradeLvl)
            {
                GameController.LocalPlayer.EquippedItem.RemoveChangeListener(onChangeEq);
                GameControllerSecond.helmetGUI.BuildingRequiredPanel.Hide(false);
                isDisplaing = false;
            }
            init();
            return true;
        }
        return false;
    }

    void saveData()
    {
        try
        {
            // Layout: element 0 is the current level, followed by the added amount of each
            // component in list order, which is what loadedInit reads back.
            int[] savedData = new int[cur_ComponentAdded.Count + 1];
            savedData[0] = actualUpgradeLvl; //Nr stage
            for (int i = 1; i < savedData.Length; i++)
            {
                savedData[i] = cur_ComponentAdded[i-1].m_ComonentsAmmount;
            }
            ES2.Save(savedData, "BuildingSpecificData?tag=" + name + StandardCords.GetSaveString(this.transform.position, false) + "upgrade");
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }
    /// <summary>
    /// Index of the component fed by the single-item path in TryAddComponent, set in the search
    /// loop just before it is used.
    /// </summary>
    int ID;
    /// <summary>
    /// Unsubscribes from the static DataManager events so they do not call into a destroyed object.
    /// </summary>
    void OnDestroy()
    {
        DataManager.OnSaveData -= saveData;
        DataManager.OnLoadDataAfterBuildings -= onload;
        StopAllCoroutines();
    }

}
/// <summary>
/// Per-level settings: the final prefab, the prefab whose material is animated for one-step levels,
/// the animation length, and the required components.
/// </summary>
[System.Serializable]
public class UpgradeLevel
{
    public Object prefabToInstatiate;
    public Object prefabWithMaterial;
    public float shaderAnimationInSeconds;
    public bool onlyOneStepWithMaterial = false;
    public List<BuildingRequiredComponents> m_RequiredComponents = new List<BuildingRequiredComponents>();

}

/// <summary>
/// Asset holding the ordered levels. actualUpgradeLvl indexes this list, and reaching its count
/// means fully upgraded.
/// </summary>
[CreateAssetMenu(fileName = "BuildingConfig", menuName = "Buildings/UpgradeConfig", order = 2)]
public class UpgradeStages : ScriptableObject
{
    public List<UpgradeLevel> UpgradeLevels = new List<UpgradeLevel>();
}
