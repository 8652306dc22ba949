/*
 * Runs a construction site that players fill with required materials one chunk at a time. As the
 * site advances it swaps staged models, or ramps a shader _Progress value, and once every amount
 * is met it reveals the finished building or replaces the site with a vehicle or trailer.
 * Per-component counts live in cur_ComponentAdded and the unit totals in progres against
 * completMax, while progressStep against maxProgressStep counts coarser chunks; stage visuals
 * follow from comparing progressStep with currentStep and stepToNext. Start for a fresh site, or
 * Load for a saved one, must fill these lists and totals before TryAddComponent, RemoveComponent
 * or the display methods index into them. In co-op, each local change is sent to the
 * synchronization object and server state is applied back, and the rollback methods return or take
 * back materials when the server disagrees.
 */
using DG.Tweening;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.MarsCoop.Synchronization;
using Evlemex.OccupyMars.UI.Notification;
using System;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using static UltimateSurvival.FPTool;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine;
using BuildingPiece = UltimateSurvival.Building.BuildingPiece;
using Evlemex.OccupyMars.Utils.Keys;

public class BuildStepByStep : BuildStepByStepBase
{
    /// <summary>
    /// Parameterless callback type used by the two build lifecycle events below.
    /// </summary>
    public delegate void BuldEvent();
    /// <summary>
    /// Raised by CheckIfFinished when a Building-type site completes, and by Load when saved
    /// progress is already complete; vehicle and trailer completion return before it is raised.
    /// </summary>
    public BuldEvent OnBuildComplete;
    /// <summary>
    /// Raised from OnDestroy, except while the scene is being unloaded.
    /// </summary>
    public BuldEvent OnBuildingDestroyed;
    /// <summary>
    /// Chooses the completion path in CheckIfFinished: Building reveals TargetObject, Vehicle
    /// spawns a vehicle, and any other value spawns trailerPrefab.
    /// </summary>
    [SerializeField]
    private BuildingType buildingType;
    /// <summary>
    /// Passed to the vehicle spawner on completion; DestroyRoverGhost also removes only sites whose
    /// value is Rover.
    /// </summary>
    [SerializeField]
    private VehicleType vehicleType = VehicleType.Rover;
    /// <summary>
    /// Euler offset added to the site's own rotation when the finished vehicle or trailer is
    /// spawned.
    /// </summary>
    [SerializeField]
    private Vector3 rotationAddictive;
    /// <summary>
    /// Spawned at trailerTransformTarget's position when a site that is neither Building nor
    /// Vehicle completes.
    /// </summary>
    [SerializeField]
    private GameObject trailerPrefab;
    [SerializeField]
    private Transform trailerTransformTarget;
    /// <summary>
    /// Material of the single MaterialOnly object, whose _Progress float shows the fraction of
    /// chunks built.
    /// </summary>
    private Material MatToProcced;
    /// <summary>
    /// One entry per required component, in m_RequiredComponents order, holding how many units have
    /// been put in; index i here pairs with m_RequiredComponents[i].
    /// </summary>
    List<BuildingRequiredComponents> cur_ComponentAdded = new List<BuildingRequiredComponents>();
    /// <summary>
    /// Index of the build stage currently shown; picks prefab, position, rotation and scale from
    /// the stage lists and indexes Olds when walking back.
    /// </summary>
    private int BuildingID;
    /// <summary>
    /// Instantiated model of the current stage; its name is compared with stage prefab names to
    /// decide whether a swap is needed, so it must always be set to the prefab's name.
    /// </summary>
    private GameObject CurrVisableObject;
    /// <summary>
    /// Finished model, hidden while building and shown on completion; if unset it is taken from the
    /// first child carrying a LODGroup.
    /// </summary>
    public GameObject TargetObject;
    /// <summary>
    /// Earlier stage models kept visible on StacableBuild sites, added in stage order so that
    /// Olds[BuildingID] is the model of that stage when RemoveParts walks back.
    /// </summary>
    List<GameObject> Olds = new List<GameObject>();
    /// <summary>
    /// Index of the component to highlight or report next, copied from ID after add attempts.
    /// </summary>
    private int requiercomponentID = 0;
    /// <summary>
    /// Minimum seconds between console messages about missing materials.
    /// </summary>
    float alertTimeStep = 2f;
    /// <summary>
    /// Last progres seen by GetRequierComponenetList; together with previousBuildingStage and the
    /// cached array it decides whether the cache is reused.
    /// </summary>
    int previousProgress = -1;
    /// <summary>
    /// Base cooldown in seconds between tool additions, divided by three times the tool
    /// effectivity.
    /// </summary>
    float WaitTime = 0.3f;
    /// <summary>
    /// Cleared by each grind in RemoveComponent and set again by CanRemove one second later, so
    /// grinding takes out at most one chunk per second.
    /// </summary>
    bool canRemove = true;

    /// <summary>
    /// LODGroup on this object, looked up lazily by SetLODs and extended there with stage
    /// renderers.
    /// </summary>
    [HideInInspector]
    public LODGroup mLOD;
    /// <summary>
    /// progressStep counts chunks put in so far and maxProgressStep all chunks needed; a chunk is
    /// up to StackSize / 100 + 1 units of one component.
    /// </summary>
    private int progressStep = 0, maxProgressStep = 0;
    /// <summary>
    /// stepToNext is the number of chunks per stage change; currentStep is the chunk count at which
    /// the shown stage began.
    /// </summary>
    private float stepToNext, currentStep;
    /// <summary>
    /// Guards Start so initialization and event subscription run once; Load sets it so a later
    /// Start does nothing.
    /// </summary>
    bool initialized = false;
    private float lastAlertTime;
    private bool setNewObjectNotDestroyable;
    /// <summary>
    /// Cached result of GetRequierComponenetList, cleared by Reset.
    /// </summary>
    private BuildingInfoState[] previousReturnedRequieredComponents = null;
    BuldingStages previousBuildingStage;
    /// <summary>
    /// True during the cooldown after a successful TryAddComponent; cleared by CanAddNextElement.
    /// </summary>
    private bool WaitToAddComopnent;
    /// <summary>
    /// Minimum seconds between lack-of-materials audio alerts.
    /// </summary>
    private float audioFrequency = 10f;
    private float lastAudioPlayTime;

    /// <summary>
    /// Co-op link set by COOP_Initialize; while it is null every COOP_ helper behaves as in
    /// single-player.
    /// </summary>
    private BuildStepByStepSynchronization COOP_synchronization;
    /// <summary>
    /// Reusable buffer of per-component amounts sent to the synchronization object.
    /// </summary>
    private int[] COOP_materialsAmounts;


    /// <summary>
    /// Fresh initialization, taken only when no save is being loaded; with saved data Load is
    /// expected to run instead and marks the component initialized.
    /// </summary>
    public void Start()
    {
        if (!initialized)
        {
            initialized = true;
            if (!DataManager.isLoadData)
            {
                normalStart();

                // Spreads the chunk count over the stage transitions: with maxProgressStep 9 and 5
                // stages, (9 - 1) / (5 - 1) gives 2 chunks per stage.
                stepToNext = ((float)maxProgressStep - 1) / (m_BuildStage.BuildingStages.Count - 1);
                currentStep = 0;
            }
        }

    }

    /// <summary>
    /// Restores a site from ES2 data keyed by its BuildingPiece ID, falling back to a fresh start
    /// when no such key exists.
    /// </summary>
    public void Load()
    {
        initialized = true;

        var data = GetComponent<UltimateSurvival.Building.BuildingPiece>();

        if (ES2.Exists("BuildingSpecificData?tag=" + data.ID.ToString() + " progress"))
        {
            var fromES2 = ES2.LoadArray<int>("BuildingSpecificData?tag=" + data.ID.ToString() + " progress");

            // Counts must be rebuilt before the step size is computed, because maxProgressStep is
            // accumulated inside loadedStart.
            loadedStart(fromES2);
            data.CreateIDsForDependables();

            stepToNext = ((float)maxProgressStep - 1) / (m_BuildStage.BuildingStages.Count - 1);
            currentStep = 0;

            // A site saved as complete only raises the completion event; otherwise the first stage
            // model is created and CheckIfFinished walks it forward to the stage matching the
            // restored progressStep.
            if (progres >= completMax)
            {
                OnBuildComplete?.Invoke();
            }
            else
            {
                ObjectWasPlaced();
                CheckIfFinished();
            }
        }
        else
        {
            normalStart();

            stepToNext = ((float)maxProgressStep - 1) / (m_BuildStage.BuildingStages.Count - 1);
            currentStep = 0;
        }
    }

    /// <summary>
    /// Subscribes to the save and rover-built events and builds zeroed counts; completMax and
    /// maxProgressStep are added to rather than reset, so this must run only once per site.
    /// </summary>
    public void normalStart()
    {
        DataManager.OnSaveData += saveData;
        GameEvents.Instance.OnRoverBuild += DestroyRoverGhost;
        cur_ComponentAdded.Clear();
        for (int i = 0; i < m_BuildStage.m_RequiredComponents.Count; i++)
        {
            cur_ComponentAdded.Add(new BuildingRequiredComponents(m_BuildStage.m_RequiredComponents[i].m_Components, 0));
            completMax += m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount;
            cur_ComponentAdded[i].m_ComonentsAmmount = 0;
            // Chunk count for this component, a rounded-up division: 10 units with StackSize 250
            // give a chunk of 250 / 100 + 1 = 3, and (10 - 1) / 3 + 1 = 4 chunks of 3, 3, 3 and 1.
            maxProgressStep += ((m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount - 1) / ((m_BuildStage.m_RequiredComponents[i].m_Components.StackSize / 100) + 1)) + 1;
        }
    }

    /// <summary>
    /// Rebuilds counts from saved per-component amounts through AddProgress, which also restores
    /// progres, completMax and both chunk counters.
    /// </summary>
    public void loadedStart(int[] fromES2)
    {
        DataManager.OnSaveData += saveData;
        GameEvents.Instance.OnRoverBuild += DestroyRoverGhost;
        cur_ComponentAdded.Clear();
        bool prevComponentFinished = false;
        for (int i = 0; i < m_BuildStage.m_RequiredComponents.Count; i++)
        {
            // Saved data may hold fewer entries than there are components; a missing entry counts
            // as full when the last saved component was full, otherwise as empty. With required
            // [5, 3, 8] and saved [5, 3], the third becomes 8.
            if (i >= fromES2.Length)
            {
                AddProgress(prevComponentFinished ? m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount : 0, i);
            }
            else
            {
                AddProgress(fromES2[i], i);
                prevComponentFinished = m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount == fromES2[i];
            }
        }
    }

    /// <summary>
    /// Appends entry i, so it must be called with i equal to the current list length; it also adds
    /// the component's required amount to completMax and maxProgressStep and the given amount to
    /// progres.
    /// </summary>
    private void AddProgress(int amount, int i)
    {
        cur_ComponentAdded.Add(new BuildingRequiredComponents(m_BuildStage.m_RequiredComponents[i].m_Components, amount));
        completMax += m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount;
        cur_ComponentAdded[i].m_ComonentsAmmount = amount;
        progres += amount;
        maxProgressStep += ((m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount - 1) / ((m_BuildStage.m_RequiredComponents[i].m_Components.StackSize / 100) + 1)) + 1;
        if (amount != 0)
        {
            // Chunks already covered by the given amount, using the same rounding as the chunk
            // total; an amount of 0 adds none.
            progressStep += ((amount - 1) / ((m_BuildStage.m_RequiredComponents[i].m_Components.StackSize / 100) + 1)) + 1;
        }
    }

    /// <summary>
    /// Public entry to AddProgress; the same rule that i must equal the current list length
    /// applies.
    /// </summary>
    public void AddProgressFromOutside(int amount, int i)
    {
        AddProgress(amount, i);
    }

    /// <summary>
    /// Handler for the rover-built event: an unfinished rover site deletes its saved building data
    /// and destroys itself, while finished sites and other types are left alone.
    /// </summary>
    private void DestroyRoverGhost()
    {
        
        if (buildingType == BuildingType.Vehicle && vehicleType == VehicleType.Rover && progres < completMax)
        {
            BuildingData.DeleteData(GetComponent<UltimateSurvival.Building.BuildingPiece>().ID, transform);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Forces the next GetRequierComponenetList call to rebuild its array.
    /// </summary>
    public override void Reset()
    {
        previousReturnedRequieredComponents = null;
    }

    /// <summary>
    /// Marks every component as fully supplied, running Start first if needed so the lists exist;
    /// full amounts and chunk counts are added on top of the current progres and progressStep.
    /// </summary>
    public override void setToMax()
    {
        if (!initialized)
            Start();
        for (int i = 0; i < m_BuildStage.m_RequiredComponents.Count; i++)
        {
            cur_ComponentAdded[i].m_ComonentsAmmount = m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount;
            progres += m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount;
            progressStep += ((m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount - 1) / ((m_BuildStage.m_RequiredComponents[i].m_Components.StackSize / 100) + 1)) + 1;
        }
    }

    /// <summary>
    /// Unsubscribing from saving happens every time; the rover event, coroutines and the destroyed
    /// event are handled only when the scene is not being unloaded.
    /// </summary>
    void OnDestroy()
    {
        DataManager.OnSaveData -= saveData;
        if (!DataManager.Instance.DuringSceneUnloading)
        {
            GameEvents.Instance.OnRoverBuild -= DestroyRoverGhost;
            StopAllCoroutines();
            OnBuildingDestroyed?.Invoke();
        }
    }

    /// <summary>
    /// Index of the first component not yet full, set by AddItemFromOtherInventory and
    /// TryAddComponent and read afterwards by RemoveItem and ShowNotEnoughResources.
    /// </summary>
    int ID;
    /// <summary>
    /// Moves one chunk of the first unfinished component from the given container, or from
    /// circuit-board boxes inside it, into the site; returns whether anything was taken, and false
    /// at once when the site is complete.
    /// </summary>
    public bool AddItemFromOtherInventory(ItemContainer data)
    {
        if (progres >= completMax)
            return false;

        bool added = false;
        string componentName = "";

        // Finds the first component still below its required amount; each full component passed on
        // the way triggers CheckIfFinished.
        for (int i = 0; i < m_BuildStage.m_RequiredComponents.Count; i++)
        {
            if (cur_ComponentAdded[i].m_ComonentsAmmount < m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount)
            {
                componentName = cur_ComponentAdded[i].m_Components.Name;
                ID = i;
                break;
            }
            else
                CheckIfFinished();
        }

        Debug.Log("Mam w" + progressStep);
        // Items held directly in the container are used before boards stored in boxes.
        if (data.HasItem(componentName))
        {
            Debug.Log("Mam w EQ");
            RemoveItem(data, componentName);
            added = true;
            CheckIfFinished();
        }
        else
        {
            // Each box's contents are loaded into the circuit boards panel so its container can be
            // searched, then saved back whether or not a board was taken.
            var itemsWithBox = data.GetItemsWithProperty("Box");
            foreach (var item in itemsWithBox)
            {
                var slot = data.GetSlotWithItem(item);
                GUIController.Instance.CircuitBoardsContainerPanel.LoadItems(slot);
                SavableItem board = null;
                // Only boards meeting IsBoardFound's durability threshold count.
                if (IsBoardFound(ref board, GUIController.Instance.CircuitBoardsContainerPanel.Container, componentName))
                {
                    RemoveItem(GUIController.Instance.CircuitBoardsContainerPanel.Container, componentName);
                    GUIController.Instance.CircuitBoardsContainerPanel.SaveItems();
                    added = true;
                    CheckIfFinished();
                    break;
                }
                else
                    GUIController.Instance.CircuitBoardsContainerPanel.SaveItems();
            }
        }

        requiercomponentID = ID;
        return added;
    }

    /// <summary>
    /// Takes one chunk, capped by what is still missing, from the container and updates the counts;
    /// with chunk 3, required 10 and 9 already in, only 1 is requested.
    /// </summary>
    void RemoveItem(ItemContainer data, string itemName)
    {
        var stackSize = m_BuildStage.m_RequiredComponents[ID].m_Components.StackSize / 100 + 1;
        if (stackSize > m_BuildStage.m_RequiredComponents[ID].m_ComonentsAmmount - cur_ComponentAdded[ID].m_ComonentsAmmount)
        {
            stackSize = m_BuildStage.m_RequiredComponents[ID].m_ComonentsAmmount - cur_ComponentAdded[ID].m_ComonentsAmmount;
        }
        var removed = 0;
        data.RemoveItems(itemName, stackSize, out removed);
        // progressStep grows when a removal starts a new chunk: with chunk 3 and 3 already in,
        // adding 3 gives before (3 - 1) / 3 = 0 and after (6 - 1) / 3 = 1, so one step; the first
        // units put into an empty component always start chunk one.
        if (removed > 0)
        {
            if (cur_ComponentAdded[ID].m_ComonentsAmmount == 0)
            {
                progressStep++;
            }
            else
            {
                var before = (cur_ComponentAdded[ID].m_ComonentsAmmount - 1) / ((m_BuildStage.m_RequiredComponents[ID].m_Components.StackSize / 100) + 1);
                var after = (cur_ComponentAdded[ID].m_ComonentsAmmount + removed - 1) / ((m_BuildStage.m_RequiredComponents[ID].m_Components.StackSize / 100) + 1);

                if (before != after)
                {
                    progressStep++;
                }
            }
        }
        // Counts grow by what the container reported as removed, which may be less than requested.
        cur_ComponentAdded[ID].m_ComonentsAmmount += removed;
        progres += removed;
    }

    /// <summary>
    /// Hides the finished model and creates the first visible stage, or the single shader-driven
    /// object for MaterialOnly sites, then plays panel clip 0.
    /// </summary>
    public void ObjectWasPlaced()
    {
        if (TargetObject == null)
            TargetObject = (GetComponentInChildren<LODGroup>().transform).gameObject;

		TargetObject.SetActive(false);
        if (m_BuildStage.MaterialOnly == false)
        {
            try
            {
                // Instantiated from stage 0 but placed and named using BuildingID, which is 0 on a
                // fresh site; the name has to match the stage prefab for the comparisons in
                // CheckIfFinished.
                CurrVisableObject = Instantiate(m_BuildStage.BuildingStages[0]) as GameObject;
                CurrVisableObject.transform.SetParent(transform);
                CurrVisableObject.transform.localPosition = m_BuildStage.m_Position[BuildingID];
                CurrVisableObject.transform.localRotation = Quaternion.Euler(m_BuildStage.m_Rotation[BuildingID]);
                CurrVisableObject.transform.localScale = m_BuildStage.m_Scale[BuildingID];
                CurrVisableObject.name = m_BuildStage.BuildingStages[BuildingID].name;


                // The fade-in runs only if the first child's material exposes _Progress; SetLODs
                // then adds the stage's child renderers to this object's LODGroup.
                if (CurrVisableObject.transform.childCount > 0)
                {
                    if (CurrVisableObject.transform.GetChild(0).GetComponent<MeshRenderer>().material.HasProperty("_Progress"))
                    {
                        StartCoroutine(Materialflashes(CurrVisableObject.transform));
                    }
                    SetLODs();
                }

                // Optional collider and spectrum objects are parented to the stage model, so they
                // are destroyed along with it.
                if (m_BuildStage.BuildingCollider != null)
                {
                    GameObject collider = Instantiate(m_BuildStage.BuildingCollider, CurrVisableObject.transform) as GameObject;
                    collider.transform.localPosition = m_BuildStage.collider_Position;
                    collider.transform.localRotation = Quaternion.Euler(m_BuildStage.collider_Rotation);
                    collider.transform.localScale = m_BuildStage.collider_Scale;
                }

                if (m_BuildStage.spectrumBuild != null)
                {
                    GameObject spectrumBuild = Instantiate(m_BuildStage.spectrumBuild, CurrVisableObject.transform) as GameObject;
                    spectrumBuild.transform.localPosition = m_BuildStage.spectrumBuild_Position;
                    spectrumBuild.transform.localRotation = Quaternion.Euler(m_BuildStage.spectrumBuild_Rotation);
                    spectrumBuild.transform.localScale = m_BuildStage.spectrumBuild_Scale;
                }
            }
            catch { Debug.LogError("<color= pink>" + m_BuildStage.BuildingName + "</color>" + "  was not configured property"); }
        }
        else
        {
            // MaterialOnly path: one object whose _Progress starts at 0 and is later tweened
            // towards progressStep / maxProgressStep.
            CurrVisableObject = Instantiate(m_BuildStage.ObjectWithMaterial) as GameObject;
            CurrVisableObject.transform.SetParent(transform);
            CurrVisableObject.transform.localPosition = m_BuildStage.MatBuildPos;
            CurrVisableObject.transform.localScale = m_BuildStage.MatBuildScale;
            CurrVisableObject.transform.localRotation = Quaternion.Euler(m_BuildStage.MatBildRot);
            MatToProcced = CurrVisableObject.GetComponent<Renderer>().material;
            MatToProcced.SetFloat("_Progress", 0);
            // Each shader parameter is written only when its configured value is non-zero, leaving
            // the material's own value otherwise.
            if (m_BuildStage.InternalShaderParam.x != 0)
                MatToProcced.SetFloat("_InternalShaderParamX", m_BuildStage.InternalShaderParam.x);
            if (m_BuildStage.InternalShaderParam.y != 0)
                MatToProcced.SetFloat("_InternalShaderParamY", m_BuildStage.InternalShaderParam.y);
            if (m_BuildStage.InternalShaderParam.z != 0)
                MatToProcced.SetFloat("_InternalShaderParamZ", m_BuildStage.InternalShaderParam.z);

            if (m_BuildStage.spectrumBuild != null)
            {
                GameObject spectrumBuild = Instantiate(m_BuildStage.spectrumBuild, CurrVisableObject.transform) as GameObject;
                spectrumBuild.transform.localPosition = m_BuildStage.spectrumBuild_Position;
                spectrumBuild.transform.localRotation = Quaternion.Euler(m_BuildStage.spectrumBuild_Rotation);
                spectrumBuild.transform.localScale = m_BuildStage.spectrumBuild_Scale;
            }
        }

        GameControllerSecond.helmetGUI.BuildingRequiredPanel.PlayAudioClips(0);
    }

    /// <summary>
    /// Applies the cached size and position of the build stage to the current model, if one exists.
    /// </summary>
    public void FixPosition()
    {
        if (CurrVisableObject)
        {
            CurrVisableObject.transform.localScale = m_BuildStage.cachedSize;
            CurrVisableObject.transform.localPosition = m_BuildStage.cachedPosition;
        }
    }

    /// <summary>
    /// Tool-driven add of one chunk of the first unfinished component from the main inventory, the
    /// hotbar or a circuit board; returns true only when materials were taken and the cooldown
    /// started.
    /// </summary>
    public bool TryAddComponent(ToolPurpose[] TP, float Efectivity)
    {
        // Rejects when nothing is required, during the cooldown, or when the site is already
        // complete.
        if (completMax == 0 || WaitToAddComopnent)
            return false;
        if (progres >= completMax)
            return false;

        // In co-op the player is queued as a builder first, and the add is refused while the
        // synchronization object does not allow it.
        COOP_TryAddPlayerToBuildersQueue();
        if (!COOP_CanAddMaterials())
        {
            return false;
        }

        bool isBuildTool = false;
        // Only a tool with the BuildObjects purpose can add materials.
        for (int i = 0; i < TP.Length; i++)
            if (TP[i] == ToolPurpose.BuildObjects)
            {
                isBuildTool = true;
            }
        if (!isBuildTool)
            return false;

        string componentName = "";
        ItemData requiredItem = null;

        for (int i = 0; i < m_BuildStage.m_RequiredComponents.Count; i++)
        {
            if (cur_ComponentAdded[i].m_ComonentsAmmount < m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount)
            {
                componentName = cur_ComponentAdded[i].m_Components.Name;
                requiredItem = cur_ComponentAdded[i].m_Components;
                ID = i;
                break;
            }
            else
                CheckIfFinished();
        }

        SavableItem board;
        ItemContainer containerWithBoard;
        // isBoardRequired is true for any component with Durability and UseOnWorkbench properties,
        // whether or not a usable board was found; board is null when none was.
        bool isBoardRequired = TryToFindBoardIfRequired(requiredItem, out board, out containerWithBoard);

        // Passes when plain items of that name are held or a board container was found; a required
        // board that was not found then falls back to the not-enough message.
        if (InventoryController.Instance.mainInventory.GetItemCount(componentName) > 0 ||
            GameControllerSecond.hotbar.m_HotbarContainer.GetItemCount(componentName) > 0 ||
            containerWithBoard != null)
        {
            if (isBoardRequired && board == null)
            {
                ShowNotEnoughResources();
                return false;
            }

            // Chunk size capped by the missing amount: chunk 3 with 2 still missing requests 2.
            var stackSize = m_BuildStage.m_RequiredComponents[ID].m_Components.StackSize / 100 + 1;
            if (stackSize > m_BuildStage.m_RequiredComponents[ID].m_ComonentsAmmount - cur_ComponentAdded[ID].m_ComonentsAmmount)
            {
                stackSize = m_BuildStage.m_RequiredComponents[ID].m_ComonentsAmmount - cur_ComponentAdded[ID].m_ComonentsAmmount;
            }
            int mainContainerRemoved = 0;
            int hotbarContainerRemoved = 0;
            if (isBoardRequired)
            {
                if (containerWithBoard != null)
                {
                    // Boards are removed by matching properties and counted as the full requested
                    // amount; if they came from the boxes panel, its contents are saved back to
                    // the box.
                    containerWithBoard.TryRemoveItemWithSameProperties(board, stackSize);

                    if (containerWithBoard == GUIController.Instance.CircuitBoardsContainerPanel.Container)
                        GUIController.Instance.CircuitBoardsContainerPanel.SaveItems();
                    mainContainerRemoved = stackSize;
                }
            }
            else
            {
                // Plain items come from the main inventory first, and the hotbar covers any
                // shortfall.
                InventoryController.Instance.mainInventory.RemoveItems(componentName, stackSize, out mainContainerRemoved);                
                if (mainContainerRemoved < stackSize)
                {
                    GameControllerSecond.hotbar.m_HotbarContainer.RemoveItems(componentName, stackSize - mainContainerRemoved, out hotbarContainerRemoved);
                }
            }
            int removed = mainContainerRemoved + hotbarContainerRemoved;

            // Same chunk-boundary rule as in RemoveItem.
            if (removed > 0)
            {
                if (cur_ComponentAdded[ID].m_ComonentsAmmount == 0)
                {
                    progressStep++;
                }
                else
                {
                    var before = (cur_ComponentAdded[ID].m_ComonentsAmmount - 1) / ((m_BuildStage.m_RequiredComponents[ID].m_Components.StackSize / 100) + 1);
                    var after = (cur_ComponentAdded[ID].m_ComonentsAmmount + removed - 1) / ((m_BuildStage.m_RequiredComponents[ID].m_Components.StackSize / 100) + 1);

                    if (before != after)
                    {
                        progressStep++;
                    }
                }
            }
            cur_ComponentAdded[ID].m_ComonentsAmmount += removed;
            progres += removed;
            // Advances stage visuals or completes the site; true marks the progress as tool-made
            // so the builder achievement is counted.
            CheckIfFinished(true);
            WaitToAddComopnent = true;
            if (progres >= completMax)
                GameControllerSecond.helmetGUI.BuildingRequiredPanel.PlayAudioClips(2);
            else
                GameControllerSecond.helmetGUI.BuildingRequiredPanel.PlayAudioClips(1);

            // The cooldown shrinks as tool effectivity grows: WaitTime 0.3 with effectivity 1
            // gives 0.3 / 3 = 0.1 s, and with 0.5 gives 0.2 s.
            Invoke("CanAddNextElement", WaitTime * (1 / (Efectivity * 3)));

            // Broadcast as building, not grinding.
            COOP_SendBuildProgress(false);
            return true;
        }
        else
        {
            ShowNotEnoughResources();
            return false;
        }
    }

    /// <summary>
    /// Searches, in order, the main inventory, the hotbar, then each CircuitBoardsBox in the main
    /// inventory and then in the hotbar, stopping at the first usable board. Each box is loaded
    /// into the shared circuit boards panel, so a returned panel container holds that box's
    /// contents.
    /// </summary>
    private bool TryToFindBoardIfRequired(ItemData requiredItem, out SavableItem board, out ItemContainer itemContainer)
    {
        bool isBoardRequired = requiredItem != null && requiredItem.HasProperty("Durability") && requiredItem.HasProperty("UseOnWorkbench");

        board = null;
        itemContainer = null;
        if (isBoardRequired)
        {
            if (IsBoardFound(ref board, InventoryController.Instance.mainInventory, requiredItem.Name))
            {
                itemContainer = InventoryController.Instance.mainInventory;
                return true;
            }

            if (IsBoardFound(ref board, GameControllerSecond.hotbar.m_HotbarContainer, requiredItem.Name))
            {
                itemContainer = GameControllerSecond.hotbar.m_HotbarContainer;
                return true;
            }
            var itemsWithBox = InventoryController.Instance.mainInventory.GetItems("CircuitBoardsBox");
            foreach (var item in itemsWithBox)
            {
                var slot = InventoryController.Instance.mainInventory.GetSlotWithItem(item);
                GUIController.Instance.CircuitBoardsContainerPanel.LoadItems(slot);

                if (IsBoardFound(ref board, GUIController.Instance.CircuitBoardsContainerPanel.Container, requiredItem.Name))
                {
                    itemContainer = GUIController.Instance.CircuitBoardsContainerPanel.Container;
                    return true;
                }
            }

            var hotbarItemsWithBox = GameControllerSecond.hotbar.m_HotbarContainer.GetItems("CircuitBoardsBox");
            foreach (var item in hotbarItemsWithBox)
            {
                var slot = GameControllerSecond.hotbar.m_HotbarContainer.GetSlotWithItem(item);
                GUIController.Instance.CircuitBoardsContainerPanel.LoadItems(slot);

                if (IsBoardFound(ref board, GUIController.Instance.CircuitBoardsContainerPanel.Container, requiredItem.Name))
                {
                    itemContainer = GUIController.Instance.CircuitBoardsContainerPanel.Container;
                    return true;
                }
            }
        }
        // Reached when no board was found or none is needed; the result tells whether one is
        // needed.
        return isBoardRequired;
    }

    /// <summary>
    /// Picks the first item named boardName that has both board properties and a current durability
    /// of at least 64; returns false and leaves board unchanged otherwise.
    /// </summary>
    private bool IsBoardFound(ref SavableItem board, ItemContainer fromContainer, string boardName)
    {
        var availableBoards = fromContainer.GetItems(boardName);
        foreach (var item in availableBoards)
        {
            if (item.HasProperty("Durability") && item.HasProperty("UseOnWorkbench"))
            {
                if (item.GetPropertyValue("Durability").Float.Current >= 64)
                {
                    board = item;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Warns about missing materials: the console message at most once every alertTimeStep seconds
    /// with its last three characters trimmed, the audio alert on its own throttle, and a highlight
    /// of the component at ID.
    /// </summary>
    private void ShowNotEnoughResources()
    {
        Debug.Log("Nie mam w EQ");
        if (lastAlertTime + alertTimeStep < Time.time)
        {
            lastAlertTime = Time.time;
            string message = Language.Get(KeyTranslation.DontHaveMaterialsToBuild);
            NotificationController.Instance.PushConsoleMessage(message.Remove(message.Length - 3), Values.NotificationValue.LOW_PRIORITY, true, Color.red, 16, InfoPanelManager.MType.Info);
        }
        PlayLackOfMaterialsAudioClip();
        requiercomponentID = ID;
        LightUpRequredComponent();
    }

    /// <summary>
    /// Called by name through Invoke from TryAddComponent to end the add cooldown, so renaming it
    /// breaks that call.
    /// </summary>
    void CanAddNextElement()
    {
        WaitToAddComopnent = false;
    }
    /// <summary>
    /// Called by name through Invoke from RemoveParts one second after a grind.
    /// </summary>
    public void CanRemove()
    {
        canRemove = true;
    }
    /// <summary>
    /// Reads the BuildingPiece flag that blocks grinding of this site.
    /// </summary>
    private bool CheckObjectIsSetToNotDestroyable()
    {
        UltimateSurvival.Building.BuildingPiece BPComp = GetComponent<UltimateSurvival.Building.BuildingPiece>();
        setNewObjectNotDestroyable = BPComp.setNewObjectNotDestroyable;

        return setNewObjectNotDestroyable;
    }

    /// <summary>
    /// Grinds one chunk back out of the site, from the last component that holds any units; when
    /// every component is empty it instead applies damage equal to the site's full max health.
    /// </summary>
    public override void RemoveComponent(float Efectivity)
    {
        if (CheckObjectIsSetToNotDestroyable())
            return;

        if (canRemove)
        {

            COOP_TryAddPlayerToBuildersQueue();
            if (!COOP_CanAddMaterials())
            {
                return;
            }
            List<ItemData> itemData = new List<ItemData>();
            List<int> items = new List<int>();
            // Walks from the last component down, so materials come back in the reverse of the
            // order they went in.
            for (int i = cur_ComponentAdded.Count - 1; i >= 0; i--)
            {
                if (cur_ComponentAdded[i].m_ComonentsAmmount > 0)
                {
                    // Chunk capped by what is held: chunk 3 with 2 held returns 2.
                    var stackSize = m_BuildStage.m_RequiredComponents[i].m_Components.StackSize / 100 + 1;
                    if (stackSize > cur_ComponentAdded[i].m_ComonentsAmmount)
                    {
                        stackSize = cur_ComponentAdded[i].m_ComonentsAmmount;
                    }
                    var added = 0;
                    // Only what the inventory reported as added is listed in the notification, but
                    // the site's count drops by the whole chunk either way.
                    AddItemToInventory(cur_ComponentAdded[i].m_Components, stackSize, out added);

                    if (added > 0)
                    {
                        itemData.Add(cur_ComponentAdded[i].m_Components);
                        items.Add(added);
                    }

                    canRemove = false;
                    // progressStep drops when the removal lowers the chunk count: with chunk 3 and
                    // 4 held, removing 3 gives before (4 - 1) / 3 = 1 and after (1 - 1) / 3 = 0;
                    // emptying a component drops its last chunk.
                    if (cur_ComponentAdded[i].m_ComonentsAmmount - stackSize == 0)
                    {
                        progressStep--;
                    }
                    else
                    {
                        var before = (cur_ComponentAdded[i].m_ComonentsAmmount - 1) / ((m_BuildStage.m_RequiredComponents[i].m_Components.StackSize / 100) + 1);
                        var after = (cur_ComponentAdded[i].m_ComonentsAmmount - stackSize - 1) / ((m_BuildStage.m_RequiredComponents[i].m_Components.StackSize / 100) + 1);

                        if (before != after)
                        {
                            progressStep--;
                        }
                    }

                    cur_ComponentAdded[i].m_ComonentsAmmount -= stackSize;
                    RemoveParts(stackSize);
                    GameControllerSecond.helmetGUI.BuildingRequiredPanel.PlayAudioClips(1);

                    // Broadcast as grinding.
                    COOP_SendBuildProgress(true);
                    break;
                }
                else
                {
                    // Reached with i at 0 only after every later component was empty too, because
                    // any component holding units breaks the loop.
                    if (i == 0 && cur_ComponentAdded[i].m_ComonentsAmmount == 0)
                    {
                        // Room connection checks are switched off before intentional damage equal
                        // to the full max health is applied to the site.
                        MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler.CheckRoomsConnectionAfterPieceRemove = false;
                        GetComponent<UltimateSurvival.GenericVitals>().Try_ChangeHealth(GameControllerSecond.MemoryBuffer.HealthEventData.
                            Set(-GetComponent<UltimateSurvival.GenericVitals>().m_MaxHealth, null, default(Vector3), default(Vector3), 0), UltimateSurvival.EntityEventHandler.DamageType.Intentional, true);
                    }
                }
            }

            // Pushed after every allowed grind attempt, listing whatever items came back, possibly
            // none.
            NotificationController.Instance.PushConsoleMessage(new GroupMessageItemData(itemData, items), Values.NotificationValue.LOW_PRIORITY, false, new Color(), 16, InfoPanelManager.MType.Info);
        }
    }
    /// <summary>
    /// Lowers progres by the given amount and walks stage visuals back while progressStep is below
    /// the start of the shown stage; it also schedules CanRemove.
    /// </summary>
    private void RemoveParts(int added)
    {
        Invoke("CanRemove", 1f);
        progres -= added;
        if (m_BuildStage.MaterialOnly == false)
        {
            if (m_BuildStage.BuildingStages.Count > 0)
            {
                // Each pass undoes one stage: with stepToNext 2, currentStep 4 and progressStep 3,
                // currentStep falls to 2 and BuildingID drops by one, then the loop stops because
                // 3 is not below 2.
                while (progressStep < currentStep)
                {
                    currentStep -= stepToNext;
                    BuildingID--;

                    // Stackable sites remove the current model, fading it out first if it supports
                    // _Progress, and show the earlier model kept in Olds at the new BuildingID.
                    if (m_BuildStage.StacableBuild == true)
                    {
                        if (CurrVisableObject.transform.childCount > 0)
                        {
                            if (CurrVisableObject.transform.GetChild(0).GetComponent<MeshRenderer>().material.HasProperty("_Progress"))
                            {
                                StartCoroutine(MaterialflashesReverse(CurrVisableObject.transform));
                            }
                            else
                                Destroy(CurrVisableObject);
                        }
                        else
                            Destroy(CurrVisableObject);

                        Olds.Remove(CurrVisableObject);
                        CurrVisableObject = Olds[BuildingID];
                    }
                    else
                    {
                        // Other sites replace the current model with a fresh instance of the
                        // earlier stage prefab.
                        if (CurrVisableObject.transform.childCount > 0)
                        {
                            if (CurrVisableObject.transform.GetChild(0).GetComponent<MeshRenderer>().material.HasProperty("_Progress"))
                            {
                                StartCoroutine(MaterialflashesReverse(CurrVisableObject.transform));
                            }
                            else
                                Destroy(CurrVisableObject);
                        }
                        else
                            Destroy(CurrVisableObject);

                        CurrVisableObject = Instantiate(m_BuildStage.BuildingStages[BuildingID]) as GameObject;
                        CurrVisableObject.name = m_BuildStage.BuildingStages[BuildingID].name;
                        CurrVisableObject.transform.SetParent(transform);
                        CurrVisableObject.transform.localPosition = m_BuildStage.m_Position[BuildingID];
                        CurrVisableObject.transform.localRotation = Quaternion.Euler(m_BuildStage.m_Rotation[BuildingID]);
                        CurrVisableObject.transform.localScale = m_BuildStage.m_Scale[BuildingID];
                        if (CurrVisableObject.transform.childCount > 0)
                        {

                            if (CurrVisableObject.transform.GetChild(0).GetComponent<MeshRenderer>().material.HasProperty("_Progress"))
                            {
                                StartCoroutine(Materialflashes(CurrVisableObject.transform));
                            }
                            SetLODs();
                        }

                    }

                }
            }
        }
        else
        {
            // DOFloat tweens _Progress to the chunk fraction over one second: 4 of 8 chunks gives
            // 0.5.
            MatToProcced.DOFloat((progressStep / (float)maxProgressStep), "_Progress", 1);
        }
    }

    /// <summary>
    /// Brings visuals in line with the current totals: at completion it clears stage models and
    /// finishes the building or converts the site, otherwise it advances the shown stage to match
    /// progressStep.
    /// </summary>
    public void CheckIfFinished(bool isProgressedByTool = false)
    {
        if (progres >= completMax)
        {
            // All stage models, stacked ones included, are removed before the finished result
            // appears.
            Destroy(CurrVisableObject);

            for (int i = 0; i < Olds.Count; i++)
            {
                Destroy(Olds[i]);
            }
            Olds.Clear();
            if (buildingType == BuildingType.Building)
            {
                TargetObject.SetActive(true);
            }
            else if (buildingType == BuildingType.Vehicle)
            {
                // The vehicle and trailer paths destroy this object themselves and return before
                // OnBuildComplete and the achievement code below run.
                BuildVehicles(isProgressedByTool);
                return;
            }
            else
            {
                BuildTrailers(isProgressedByTool);
                return;
            }

            OnBuildComplete?.Invoke();

            CurrVisableObject = null;

            if (isProgressedByTool)
                GameControllerSecond.Achievements.AddProgress(Achievement.NEW_ACHIEVEMENT_THE_BUILDER);
            MonoSingleton<GameControllerSecond>.Instance.lastBuildedObject = GetComponent<BuildingPiece>();
        }
        else
        {
            if (m_BuildStage.MaterialOnly == false)
            {
                // Without a stage model there is nothing to advance, as before ObjectWasPlaced has
                // run.
                if (CurrVisableObject == null)
                {
                    Debug.Log("Builds SbS current visible null");
                    return;
                }
                if (progressStep >= currentStep + stepToNext)
                {
                    // Advances once per full stage step: with stepToNext 2, currentStep 0 and
                    // progressStep 5, it moves to 2 and then 4, raising BuildingID by two, and
                    // stops because 5 is below 6.
                    while (progressStep >= currentStep + stepToNext)
                    {
                        currentStep += stepToNext;
                        BuildingID++;

                        // A stage index past the list, or a prefab with the same name as the shown
                        // model, leaves the model as it is while BuildingID and currentStep still
                        // advance.
                        if (BuildingID < m_BuildStage.BuildingStages.Count && CurrVisableObject.name != m_BuildStage.BuildingStages[BuildingID].name)
                        {
                            // Stackable stages keep the previous model visible and remember it in
                            // Olds; others destroy it.
                            if (m_BuildStage.StacableBuild == true)
                            {
                                if (!Olds.Contains(CurrVisableObject))
                                {
                                    Olds.Add(CurrVisableObject);
                                }

                            }
                            else
                                Destroy(CurrVisableObject);


                            CurrVisableObject = Instantiate(m_BuildStage.BuildingStages[BuildingID]) as GameObject;
                            CurrVisableObject.name = m_BuildStage.BuildingStages[BuildingID].name;
                            CurrVisableObject.transform.SetParent(transform);
                            CurrVisableObject.transform.localPosition = m_BuildStage.m_Position[BuildingID];
                            CurrVisableObject.transform.localRotation = Quaternion.Euler(m_BuildStage.m_Rotation[BuildingID]);
                            CurrVisableObject.transform.localScale = m_BuildStage.m_Scale[BuildingID];
                            if (CurrVisableObject.transform.childCount > 0)
                            {
                                if (CurrVisableObject.transform.GetChild(0).GetComponent<MeshRenderer>().material.HasProperty("_Progress"))
                                {
                                    StartCoroutine(Materialflashes(CurrVisableObject.transform));
                                }

                                SetLODs();
                            }
                        }
                    }
                }
                else
                {
                    // Without a whole new step, the shown model is still replaced when it does not
                    // match the stage at BuildingID.
                    if (m_BuildStage.BuildingStages.Count > BuildingID && CurrVisableObject.name != m_BuildStage.BuildingStages[BuildingID].name)
                    {
                        if (m_BuildStage.StacableBuild == true)
                        {
                            if (!Olds.Contains(CurrVisableObject))
                            {
                                Olds.Add(CurrVisableObject);
                            }
                        }
                        else
                            Destroy(CurrVisableObject);

                        CurrVisableObject = Instantiate(m_BuildStage.BuildingStages[BuildingID]) as GameObject;
                        CurrVisableObject.name = m_BuildStage.BuildingStages[BuildingID].name;
                        CurrVisableObject.transform.SetParent(transform);
                        CurrVisableObject.transform.localPosition = m_BuildStage.m_Position[BuildingID];
                        CurrVisableObject.transform.localRotation = Quaternion.Euler(m_BuildStage.m_Rotation[BuildingID]);
                        CurrVisableObject.transform.localScale = m_BuildStage.m_Scale[BuildingID];
                        if (CurrVisableObject.transform.childCount > 0)
                        {
                            if (CurrVisableObject.transform.GetChild(0).GetComponent<MeshRenderer>().material.HasProperty("_Progress"))
                            {
                                StartCoroutine(Materialflashes(CurrVisableObject.transform));
                            }

                            SetLODs();
                        }

                    }
                }
            }
            else
            {
                // The tween runs only when the material exposes _Progress.
                if (MatToProcced.HasProperty("_Progress"))
                {
                    MatToProcced.DOFloat((progressStep / (float)maxProgressStep), "_Progress", 1);
                }
            }
        }
    }

    /// <summary>
    /// Turns the finished site into a vehicle: its saved building data is deleted, a vehicle of
    /// vehicleType is spawned at the site's position with the site rotation plus rotationAddictive,
    /// and the site is destroyed.
    /// </summary>
    private void BuildVehicles(bool isProgressedByTool)
    {
        // Euler angles are added before conversion, so a site at yaw 90 with rotationAddictive (0,
        // 180, 0) gives a yaw of 270.
        Quaternion additivefinalRot = Quaternion.Euler(transform.rotation.eulerAngles + rotationAddictive);

        if (isProgressedByTool)
        {
            GameControllerSecond.Achievements.AddProgress(Achievement.NEW_ACHIEVEMENT_THE_BUILDER);
        }

        CurrVisableObject = null;

        BuildingData.DeleteData(GetComponent<UltimateSurvival.Building.BuildingPiece>().ID, transform);

        MonoSingleton<VehiclesSpawner>.Instance.SpawnLightVehicle(vehicleType, this.transform.position, additivefinalRot, true);

        Destroy(this.gameObject);
    }

    /// <summary>
    /// Works like BuildVehicles, but instantiates trailerPrefab at trailerTransformTarget's
    /// position.
    /// </summary>
    private void BuildTrailers(bool isProgressedByTool)
    {
        Quaternion additivefinalRot = Quaternion.Euler(transform.rotation.eulerAngles + rotationAddictive);

        if (isProgressedByTool)
        {
            GameControllerSecond.Achievements.AddProgress(Achievement.NEW_ACHIEVEMENT_THE_BUILDER);
        }

        CurrVisableObject = null;

        BuildingData.DeleteData(GetComponent<UltimateSurvival.Building.BuildingPiece>().ID, transform);

        GameObject.Instantiate<GameObject>(trailerPrefab, trailerTransformTarget.position, additivefinalRot);

        Destroy(this.gameObject);
    }

    /// <summary>
    /// Flashes the panel row of the component at requiercomponentID.
    /// </summary>
    void LightUpRequredComponent()
    {
        GameControllerSecond.helmetGUI.BuildingRequiredPanel.LightUpRequestedForWhile(requiercomponentID);
    }

    /// <summary>
    /// Reports the component at requiercomponentID, or the next one if that one is full, clamped to
    /// the last index; null once the site is complete. With three components and index 2 full,
    /// index 2 is still reported.
    /// </summary>
    public BuildingInfoState GetRequierComponenet()
    {
        if (progres >= completMax)
            return null;

        BuildingInfoState info = new BuildingInfoState();

        int i = requiercomponentID;
        if (cur_ComponentAdded[i].m_ComonentsAmmount == m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount)
            i = Math.Clamp(i + 1, 0, m_BuildStage.m_RequiredComponents.Count - 1);

        info._Name = Language.Get(m_BuildStage.m_RequiredComponents[i].m_Components.TranslationName);
        info.Icon = m_BuildStage.m_RequiredComponents[i].m_Components.Icon;
        info.currAmmount = cur_ComponentAdded[i].m_ComonentsAmmount;
        info.RequiredAmount = m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount;
        return info;
    }

    /// <summary>
    /// Builds a per-component status array for the helmet panel: localized name, icon, amount put
    /// in, amount required and how many the player holds.
    /// </summary>
    public BuildingInfoState[] GetRequierComponenetList()
    {
        // The cached array is reused while progres and the build stage are unchanged; inventory
        // changes alone do not refresh it, but Reset does.
        if (previousProgress == progres && previousBuildingStage == m_BuildStage && previousReturnedRequieredComponents != null)
        {
            return previousReturnedRequieredComponents;
        }
        else
        {
            previousProgress = progres;
        }
        previousBuildingStage = m_BuildStage;

        BuildingInfoState[] returned = new BuildingInfoState[m_BuildStage.m_RequiredComponents.Count];
        for (int i = 0; i < returned.Length; i++)
        {
            returned[i] = new BuildingInfoState();
            // The name lookup falls back to a fixed text plus the item Name, and to another fixed
            // text if that also throws.
            try
            {
                returned[i]._Name = Language.Get(m_BuildStage.m_RequiredComponents[i].m_Components.TranslationName);
            }
            catch
            {

                try
                {
                    returned[i]._Name = "Brak Klucza tłumaczeń" + m_BuildStage.m_RequiredComponents[i].m_Components.Name;
                }
                catch
                {
                    returned[i]._Name = "Brak Klucza ItemSettingd";
                }
            }
            returned[i].Icon = m_BuildStage.m_RequiredComponents[i].m_Components.Icon;
            returned[i].currAmmount = cur_ComponentAdded[i].m_ComonentsAmmount;
            returned[i].RequiredAmount = m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount;

            int amountItemIInContainer = 0;
            // Counts by item Id across the containers InventoryController returns for the
            // InventoryHotbar set.
            foreach (ItemContainer itemContainer in InventoryController.Instance.ItemContainers(InventoryController.Instance.InventoryHotbar))
            {
                amountItemIInContainer += itemContainer.GetItemCount(m_BuildStage.m_RequiredComponents[i].m_Components.Id);
            }

            // Units inside boxes are added when there is no earlier array or the earlier one had
            // the same length; an earlier array of another length skips them this time.
            if (previousReturnedRequieredComponents != null)
            {
                if (previousReturnedRequieredComponents.Length == returned.Length)
                {
                    amountItemIInContainer += BoxUtils.GetItemCountFromBoxesInPlayerInventory(m_BuildStage.m_RequiredComponents[i].m_Components, component: "Board");
                }
            }
            else
            {
                amountItemIInContainer += BoxUtils.GetItemCountFromBoxesInPlayerInventory(m_BuildStage.m_RequiredComponents[i].m_Components, component: "Board");
            }
            returned[i].InInventory = amountItemIInContainer;
            returned[i].ShouldUseInventoryItems = true;
        }
        previousReturnedRequieredComponents = returned;
        return returned;
    }

    /// <summary>
    /// Variant that reports what the player holds as currAmmount instead of what the site holds; it
    /// is not cached, and ShouldUseInventoryItems is false.
    /// </summary>
    public BuildingInfoState[] GetRequierComponenetListItemsFromInv()
    {
        BuildingInfoState[] returned = new BuildingInfoState[m_BuildStage.m_RequiredComponents.Count];
        for (int i = 0; i < returned.Length; i++)
        {
            returned[i] = new BuildingInfoState();
            try
            {
                returned[i]._Name = Language.Get(m_BuildStage.m_RequiredComponents[i].m_Components.TranslationName);
            }
            catch
            {
                try
                {
                    returned[i]._Name = "Brak Klucza tłumaczeń" + m_BuildStage.m_RequiredComponents[i].m_Components.Name;
                }
                catch
                {
                    returned[i]._Name = "Brak Klucza ItemSettingd";
                }
            }
            returned[i].Icon = m_BuildStage.m_RequiredComponents[i].m_Components.Icon;
            returned[i].RequiredAmount = m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount;

            foreach (ItemContainer itemContainer in InventoryController.Instance.ItemContainers(InventoryController.Instance.InventoryHotbar))
            {
                returned[i].currAmmount += itemContainer.GetItemCount(m_BuildStage.m_RequiredComponents[i].m_Components.Id);
            }

            returned[i].currAmmount += BoxUtils.GetItemCountFromBoxesInPlayerInventory(m_BuildStage.m_RequiredComponents[i].m_Components, component: "Board");
            returned[i].InInventory = returned[i].currAmmount;
            returned[i].ShouldUseInventoryItems = false;
        }
        return returned;
    }

    /// <summary>
    /// Fills the required-materials panel and colors each row: complete rows in CompletedColor,
    /// rows the player cannot finish with held items in ErrorColor for name, required and used, and
    /// everything else in BaseColor.
    /// </summary>
    public override void DisplayComponenetList()
    {
        // Nothing is redrawn while the panel's CheckBuildingCor returns true.
        if (GameControllerSecond.helmetGUI.BuildingRequiredPanel.CheckBuildingCor())
        {
            return;
        }

        string circleText = MonoSingleton<HPCirclePanel>.Instance.getCircleText();
        if (circleText != null && circleText != string.Empty)
        {
            GameControllerSecond.helmetGUI.BuildingRequiredPanel.AttachBuildingName(circleText, true);
        }

        var buildingInfoState = GetRequierComponenetList();
        // The second call returns the cached array built by the first, since progres and the stage
        // have not changed.
        GameControllerSecond.helmetGUI.BuildingRequiredPanel.SetInfo(GetRequierComponenetList(), progres / (float)completMax);

        for (int i = 0; i < buildingInfoState.Length; i++)
        {
            // Example: required 10, used 4 and 5 held gives 5, which is below the 6 missing, so
            // the row shows an error.
            if (buildingInfoState[i].RequiredAmount <= buildingInfoState[i].currAmmount)
            {
                GameControllerSecond.helmetGUI.BuildingRequiredPanel.LightUpRequestedBuilding(i,
                    GameControllerSecond.helmetGUI.BuildingRequiredPanel.CompletedColor, 1, true, null);
            }
            else if (buildingInfoState[i].InInventory < buildingInfoState[i].RequiredAmount - buildingInfoState[i].currAmmount)
            {
                GameControllerSecond.helmetGUI.BuildingRequiredPanel.LightUpRequestedBuilding(i,
                    GameControllerSecond.helmetGUI.BuildingRequiredPanel.ErrorColor, 1, true, new[] { "Name", "Required", "Used" });

                GameControllerSecond.helmetGUI.BuildingRequiredPanel.LightUpRequestedBuilding(i,
                    GameControllerSecond.helmetGUI.BuildingRequiredPanel.BaseColor, 1, true, new[] { "Available" });
            }
            else
            {
                GameControllerSecond.helmetGUI.BuildingRequiredPanel.LightUpRequestedBuilding(i,
                    GameControllerSecond.helmetGUI.BuildingRequiredPanel.BaseColor, 1, true, new[] { "Name", "Required", "Used" });

                GameControllerSecond.helmetGUI.BuildingRequiredPanel.LightUpRequestedBuilding(i,
                    GameControllerSecond.helmetGUI.BuildingRequiredPanel.BaseColor, 1, true, new[] { "Available" });
            }
        }
    }

    /// <summary>
    /// Panel for the inventory-only view: rows turn ErrorColor when the player holds less than
    /// required; the name comes from the piece's UnitVitals, or stays empty when it has none.
    /// </summary>
    public void DisplayComponenetListItemsFromInv(BuildingPiece piece)
    {
        var buildingInfoState = GetRequierComponenetListItemsFromInv();
        GameControllerSecond.helmetGUI.BuildingRequiredPanel.SetInfo(buildingInfoState, progres / (float)completMax);
        var unit = piece.GetComponent<UnitVitals>();

        string circleText = "";
        if (unit)
        {
            circleText = unit.GetTranslationName();
        }
        GameControllerSecond.helmetGUI.BuildingRequiredPanel.AttachBuildingName(circleText, true);

        for (int i = 0; i < buildingInfoState.Length; i++)
        {
            if (buildingInfoState[i].currAmmount < buildingInfoState[i].RequiredAmount)
            {
                GameControllerSecond.helmetGUI.BuildingRequiredPanel.LightUpRequestedBuilding(i,
                    GameControllerSecond.helmetGUI.BuildingRequiredPanel.ErrorColor, 1, true, null);
            }
            else
            {
                GameControllerSecond.helmetGUI.BuildingRequiredPanel.LightUpRequestedBuilding(i,
                    GameControllerSecond.helmetGUI.BuildingRequiredPanel.BaseColor, 1, true, null);
            }
        }
    }

    /// <summary>
    /// Wizulane efekty materialu w postaci podmiany na poprzednie jeśli dioda _Progress jest urzytwa i jest więcej niż jeden obiekt
    /// </summary>
    /// <param name="_parent"> Parent</param>
    IEnumerator Materialflashes(Transform _parent)
    {
        List<Material> materials = new List<Material>();

        // Only the first three children are checked, and those without a MeshRenderer are skipped.
        for (int i = 0; i < _parent.childCount && i < 3; i++)
        {
            MeshRenderer mR = _parent.GetChild(i).GetComponent<MeshRenderer>();
            if (mR)
            {
                materials.Add(mR.material);
            }
        }
        
        for (int i = 0; i < materials.Count; i++)
        {
            if (materials[i].GetFloat("_Progress") != 0)
            {
                materials[i].SetFloat("_Progress", 0);
            }
        }

        float _progress = 0f;

        // Raises _Progress by 0.1 every 0.1 s of real time, about ten steps over one second
        // whatever Time.timeScale is.
        while (_progress < 1f)
        {

            _progress += 0.1f;
            for (int i = 0; i < materials.Count; i++)
            {
                materials[i].SetFloat("_Progress", _progress);
            }

            yield return new WaitForSecondsRealtime(0.1f);
        }
    }

    /// <summary>
    /// Mirror of Materialflashes: it sets _Progress to 1, lowers it by 0.1 every 0.1 s of real
    /// time, then destroys the faded stage object, so callers that start it must not destroy that
    /// object themselves.
    /// </summary>
    IEnumerator MaterialflashesReverse(Transform _parent)
    {
        List<Material> materials = new List<Material>();
        for (int i = 0; i < _parent.childCount && i < 3; i++)
        {
            MeshRenderer mR = _parent.GetChild(i).GetComponent<MeshRenderer>();
            if (mR)
            {
                materials.Add(mR.material);
            }
        }


        for (int i = 0; i < materials.Count; i++)
        {
            if (!Mathf.Approximately(materials[i].GetFloat("_Progress"), 1))
            {
                materials[i].SetFloat("_Progress", 1);
            }
        }

        float _progress = 1;

        while (_progress > 0)
        {

            _progress -= 0.1f;
            for (int i = 0; i < materials.Count; i++)
            {
                materials[i].SetFloat("_Progress", _progress);
            }

            yield return new WaitForSecondsRealtime(0.1f);
        }

        Destroy(_parent.gameObject);
    }

    /// <summary>
    /// Appends one renderer from the current stage model to each LOD level of this object's
    /// LODGroup: child i for level i, or the last child when there are fewer children. With three
    /// levels and two children, level 2 gets child 1; renderers already in each list stay.
    /// </summary>
    private void SetLODs()
    {
        if (mLOD == null)
        {
            mLOD = GetComponent<LODGroup>();

            if (mLOD == null)
            {
                Debug.LogWarning("Nie ma lod grupy");
                return;
            }
        }

        // GetLODs returns a copy, so the edited array takes effect only when written back with
        // SetLODs.
        LOD[] lods = mLOD.GetLODs();

        for (int i = 0; i < mLOD.lodCount; i++)
        {
            Renderer[] tempRend = new Renderer[lods[i].renderers.Length + 1];

            for (int j = 0; j < tempRend.Length - 1; j++)
            {
                tempRend[j] = lods[i].renderers[j];
            }

            if (i < CurrVisableObject.transform.childCount)
                tempRend[tempRend.Length - 1] = (CurrVisableObject.transform.GetChild(i)).GetComponent<Renderer>();
            else
                tempRend[tempRend.Length - 1] = (CurrVisableObject.transform.GetChild(CurrVisableObject.transform.childCount - 1)).GetComponent<Renderer>();

            lods[i] = new LOD(lods[i].screenRelativeTransitionHeight, tempRend);
        }

        mLOD.SetLODs(lods);
    }

    /// <summary>
    /// Saves per-component amounts under the same ES2 key that Load reads; an exception is caught
    /// and logged instead of reaching the save event.
    /// </summary>
    private void saveData()
    {
        try
        {
            int[] buildingProgress = new int[cur_ComponentAdded.Count];


            for (int i = 0; i < buildingProgress.Length; i++)
            {
                buildingProgress[i] = cur_ComponentAdded[i].m_ComonentsAmmount;
            }

            var data = GetComponent<UltimateSurvival.Building.BuildingPiece>();

            ES2.Save<int>(buildingProgress, "BuildingSpecificData?tag=" + data.ID.ToString() + " progress");
        }
        catch (Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

    /// <summary>
    /// Returns every unit put into the site, trying the main inventory first and then the hotbar,
    /// and drops whatever still does not fit at the site's position. The notification lists only
    /// units that went into containers.
    /// </summary>
    public void addCurrentToInventory()
    {
        List<ItemData> itemData = new List<ItemData>();
        List<int> items = new List<int>();
        for (int i = 0; i < m_BuildStage.m_RequiredComponents.Count; i++)
        {
            var addedToHotbar = 0;
            int addedToInventory = 0;
            InventoryController.Instance.mainInventory.TryAddItem(m_BuildStage.m_RequiredComponents[i].m_Components, cur_ComponentAdded[i].m_ComonentsAmmount, out addedToInventory);
            if (addedToInventory < cur_ComponentAdded[i].m_ComonentsAmmount)
            {
                GameControllerSecond.hotbar.m_HotbarContainer.TryAddItem(m_BuildStage.m_RequiredComponents[i].m_Components, cur_ComponentAdded[i].m_ComonentsAmmount - addedToInventory, out addedToHotbar);
                if (addedToInventory + addedToHotbar < cur_ComponentAdded[i].m_ComonentsAmmount)
                {
                    InventoryController.Instance.dropItemInWorld(transform.position, m_BuildStage.m_RequiredComponents[i].m_Components, cur_ComponentAdded[i].m_ComonentsAmmount - (addedToInventory + addedToHotbar));
                }
            }
            itemData.Add(m_BuildStage.m_RequiredComponents[i].m_Components);
            items.Add(addedToInventory + addedToHotbar);
        }

        NotificationController.Instance.PushConsoleMessage(new GroupMessageItemData(itemData, items), Values.NotificationValue.LOW_PRIORITY, false, new Color(), 16, InfoPanelManager.MType.Info);
    }

    /// <summary>
    /// Drops every held unit at the site's position without trying the inventory.
    /// </summary>
    public void dropCurrentItems()
    {
        for (int i = 0; i < m_BuildStage.m_RequiredComponents.Count; i++)
        {
            InventoryController.Instance.dropItemInWorld(transform.position, m_BuildStage.m_RequiredComponents[i].m_Components, cur_ComponentAdded[i].m_ComonentsAmmount);
        }
    }

    /// <summary>
    /// Plays the alert at most once per audioFrequency seconds; calls in between do nothing.
    /// </summary>
    public void PlayLackOfMaterialsAudioClip()
    {
        if (Time.time - lastAudioPlayTime > audioFrequency)
        {
            SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[61], 0);
            lastAudioPlayTime = Time.time;
        }
    }

    /// <summary>
    /// Links the site to its co-op synchronization object and sizes the amount buffer to the
    /// current component count.
    /// </summary>
    public void COOP_Initialize(BuildStepByStepSynchronization buildStepByStepSynchronization)
    {
        COOP_synchronization = buildStepByStepSynchronization;
        COOP_materialsAmounts = new int[cur_ComponentAdded.Count];
    }

    /// <summary>
    /// Sends all per-component amounts plus progres and progressStep; isGrinding tells the server
    /// whether materials were removed or added.
    /// </summary>
    private void COOP_SendBuildProgress(bool isGrinding)
    {
        if (COOP_synchronization == null)
        {
            return;
        }

        // A site spawned on the network is initialized before its Start fills cur_ComponentAdded:
        // the buffer is sized to it here.
        if (COOP_materialsAmounts.Length != cur_ComponentAdded.Count)
        {
            COOP_materialsAmounts = new int[cur_ComponentAdded.Count];
        }

        for (int i = 0; i < cur_ComponentAdded.Count; i++)
        {
            COOP_materialsAmounts[i] = cur_ComponentAdded[i].m_ComonentsAmmount;
        }

        COOP_synchronization.UpdateBuildProgress(COOP_materialsAmounts, progres, progressStep, isGrinding);
    }

    /// <summary>
    /// Adopts the server's amounts and progressStep. If any local amount was higher than the
    /// server's, the surplus total goes to RemoveParts, which subtracts it from progres and walks
    /// visuals back; otherwise progres is taken from the server and CheckIfFinished advances or
    /// completes the site. With local [5, 3] and server [5, 1], RemoveParts receives 2.
    /// </summary>
    public void COOP_ApplyBuildProgressFromServer()
    {
        if (COOP_synchronization == null)
        {
            return;
        }

        int addedMaterialsSum = 0;
        for (int i = 0; i < cur_ComponentAdded.Count; i++)
        {
            var addedMaterials = cur_ComponentAdded[i].m_ComonentsAmmount - COOP_synchronization.AddedMaterials[i];
            if (addedMaterials > 0)
            {
                addedMaterialsSum += addedMaterials;
            }

            cur_ComponentAdded[i].m_ComonentsAmmount = COOP_synchronization.AddedMaterials[i];
        }
        // Set before either branch so that the stage walks use the server's chunk count.
        progressStep = COOP_synchronization.ProgressStep;

        if (addedMaterialsSum > 0)
        {
            // grinding
            RemoveParts(addedMaterialsSum);
        }
        else
        {
            // building
            progres = COOP_synchronization.Progress;
            CheckIfFinished(true);
        }
    }

    /// <summary>
    /// Undoes a local add the server did not accept: each unit above the server amount goes back to
    /// the player, then the server state is applied, and because local amounts still exceed the
    /// server's at that point, the apply takes its grinding branch.
    /// </summary>
    public void COOP_RollbackBuildProgress()
    {
        // add back materials
        var addedMaterials = new List<(ItemData materialType, int missingMaterialsAmount)>();

        for (int i = 0; i < cur_ComponentAdded.Count; i++)
        {
            Evlemex.OccupyMars.MarsCoop.MarsCoopLog.Log(this, $"mat: {COOP_synchronization.AddedMaterials.Length} ", Evlemex.OccupyMars.MarsCoop.MarsCoopLog.LogColor.Cyan);
            if (cur_ComponentAdded[i].m_ComonentsAmmount != COOP_synchronization.AddedMaterials[i])
            {
                var missingMaterialsAmount = cur_ComponentAdded[i].m_ComonentsAmmount - COOP_synchronization.AddedMaterials[i];
                addedMaterials.Add((cur_ComponentAdded[i].m_Components, missingMaterialsAmount));
            }
        }

        foreach (var (materialType, amount) in addedMaterials)
        {
            AddItemToInventory(materialType, amount, out var addedItem);
        }

        COOP_ApplyBuildProgressFromServer();
    }

    /// <summary>
    /// Undoes a local grind the server did not accept: the difference is taken back from the main
    /// inventory by item name, then server state is applied, which takes the building branch since
    /// local amounts are now lower.
    /// </summary>
    public void COOP_RollbackGrindingProgress()
    {
        // remove extra materials
        var addedMaterials = new List<(ItemData materialType, int extraMaterialsAmount)>();

        for (int i = 0; i < cur_ComponentAdded.Count; i++)
        {
            if (cur_ComponentAdded[i].m_ComonentsAmmount != COOP_synchronization.AddedMaterials[i])
            {
                var extraMaterialsAmount = COOP_synchronization.AddedMaterials[i] - cur_ComponentAdded[i].m_ComonentsAmmount;
                addedMaterials.Add((cur_ComponentAdded[i].m_Components, extraMaterialsAmount));
            }
        }

        foreach (var (materialType, amount) in addedMaterials)
        {
            InventoryController.Instance.mainInventory.RemoveItems(materialType.Name, amount, out var removedAmountFromMainInventory);
        }

        COOP_ApplyBuildProgressFromServer();
    }

    /// <summary>
    /// Registers this player with the synchronization object; does nothing without co-op.
    /// </summary>
    private void COOP_TryAddPlayerToBuildersQueue()
    {
        if (COOP_synchronization == null)
        {
            return;
        }

        COOP_synchronization.AddBuilder();
    }

    /// <summary>
    /// Without co-op materials can always be added; otherwise the synchronization object decides.
    /// </summary>
    private bool COOP_CanAddMaterials()
    {
        if (COOP_synchronization == null)
        {
            return true;
        }

        return COOP_synchronization.CanAddMaterials();
    }
}
