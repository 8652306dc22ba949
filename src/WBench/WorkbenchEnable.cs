/*
 * Turns a built workbench piece into a usable station. Looking at it with empty hands shows a
 * crosshair prompt. Interacting checks pause, dragging, build state and power, then hides the
 * player body, switches camera and input, blocks saving and activates the WorkbenchTable. The exit
 * input, through Update, or a direct DisableWorkbench call undoes these steps, and the
 * Simplification coroutine finishes after a 0.71 s camera blend. The isInUse and canInteract flags
 * stop re-entry, and table progress is saved and loaded with ES2 under a key built from the
 * building piece ID.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.UI;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine;
using Cinemachine;
using System.Collections;
using UltimateSurvival.Audio;
using Utils;
using Rewired;
using Game.HexagonMap;
using BuildingPiece = UltimateSurvival.Building.BuildingPiece;
using Evlemex.OccupyMars.Utils.Keys;

namespace WBench
{
    public class WorkbenchEnable : InteractableObject
    {
        public WorkbenchTable WorkbenchController => workbenchController;

        public WorkbenchTutorialController Tutorial => tutorial;

        public BuildingPiece BuildingPiece => buildingPiece;

        /// <summary>
        /// Looks up PieceParameters among the parents on first use and caches it. Only a successful
        /// lookup subscribes CheckPower to power changes, so the listener is added once. When no
        /// parent exists, every access repeats the search and returns null.
        /// </summary>
        protected PieceParameters ParentPiece
        {
            get
            {
                if (parentPiece)
                {
                    return parentPiece;
                }

                parentPiece = GetComponentInParent<PieceParameters>();

                if (parentPiece)
                {
                    parentPiece.powerDevice.valueGainedPer10Min.AddChangeListener(CheckPower);
                }

                return parentPiece;
            }
        }


        /// <summary>
        /// Subscribes to the save and load events that OnDestroy unsubscribes. Calls PreComplete so
        /// a forced piece is already Builded before any raycast or interaction checks its state.
        /// </summary>
        public void Awake()
        {   
            DataManager.OnSaveData += OnTabeSave;
            DataManager.OnLoadDataAfterBuildings += OnTableLoad;
            PreComplete();
        }

        protected void CheckPower()
        {
            if (!ParentPiece.powerDevice.isEnoughValue() && !workbenchController.tutorialLaunchedAlready && workbenchController.canClose)
            {
            }
        }
        /// <summary>
        /// Goes false for 0.2 s after entering the table, and from DisableWorkbench until
        /// Simplification ends, so repeated presses cannot enter again mid-transition.
        /// </summary>
        private bool canInteract = true;

        [ContextMenu("PreComplete")]
        public void PreComplete()
        {
            if (forceCompletion)
            {
                buildingPiece.SetState(PieceState.Builded);
            }
        }

        IEnumerator CanInteract()
        {
            canInteract = false;
            yield return new WaitForSeconds(0.2f);
            canInteract = true;
        }


        public void Cutscene()
        {
            GameControllerSecond.CutscenesDirectors.GetExplosionCutscensActivator().PlayExplosionCutscene();
        }
        /// <summary>
        /// Each guard returns silently: pause menu open, object being dragged or animated, piece
        /// not Builded, cooldown active, or an item in hand. The tutorial and power checks below
        /// also return before isInUse is set, so neither of those paths counts as entering the
        /// table.
        /// </summary>
        public override void OnInteract(PlayerEventHandler player)
        {
            if (GameControllerSecond.Instance.PauseMenuManager.IsActive) return;

            if (GameController.LocalPlayer.DragObject.Active)
            {
                return;
            }
            if (GameController.LocalPlayer.DragObjectAnimation.Active)
            {
                return;
            }

            if (buildingPiece.State != PieceState.Builded)
            {
                return;
            }

            if (canInteract)
            {
                if (GameController.LocalPlayer.EquippedItem.Get() == null)
                {
                    RaycastData _data;
                    // The first interaction while the tutorial is pending hides the listed objects
                    // and plays the explosion cutscene instead of opening the table. Null entries
                    // in the list are skipped.
                    if (workbenchController.launchTutorial && !workbenchController.tutorialLaunchedAlready)
                    {
                        foreach(GameObject obj in objectToDisableBeforeCinematic)
                        {
                            if (obj != null)
                                obj.SetActive(false);
                        }
                        GameControllerSecond.CutscenesDirectors.GetExplosionCutscensActivator().PlayExplosionCutscene();
                        return;
                    }

                    // The power requirement applies only when a parent PieceParameters exists. A
                    // workbench without one opens regardless of power.
                    if (ParentPiece && !ParentPiece.powerDevice.isEnoughValue())
                    {
                        MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoPower), Values.NotificationValue.LOW_PRIORITY, true, new Color(), 16, InfoPanelManager.MType.Info);
                        return;
                    }

                    isInUse = true;
                    GameControllerSecond.isInWorkingStation = true;

                    // A simple workbench shows a lightweight model outside use. Here it is swapped
                    // for the full model objects, and Simplification swaps it back.
                    if (this.simple)
                    {
                        this.simpleWorkBench.SetActive(false);
                        foreach(GameObject go in this.mainWorkBench)
                        {
                            go.SetActive(true);
                        }
                    }

                    InfoPanelManager.Instance.canShow = false;

                    // The table view needs the non-TPP camera, so a third-person camera is toggled
                    // before the main camera is turned off.
                    if (GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
                    {
                        GameControllerSecond.cameraTypeToggler.changeCamera();
                    }

                    StartCoroutine(CanInteract());
                    base.OnInteract(player);

                    MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 5);

                    mainCamera = Camera.main;
                    mainCamera.gameObject.SetActive(false);

                    workbenchController.enabled = true;
                    activationCollider.enabled = false;
                    cableCollider.SetActive(true);

                    workbenchController.ActivateTable();

                    // Clears any building preview and stops crouch, run and walk, so no build
                    // ghost or movement state carries over while the player body is hidden.
                    GameController.LocalPlayer.GetComponent<PlayerBuilder>().m_BuildingHelpers.ClearPreview(force: true, cancelBuilding: true);

                    GameController.LocalPlayer.Crouch.ForceStop();
                    GameController.LocalPlayer.Run.ForceStop();
                    GameController.LocalPlayer.Walk.ForceStop();

                    ChangeWhenUsingVehicles c = GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>();

                    c.actorObj.SetActive(false);
                    c.ccDriven.enabled = false;

                    GameController.LocalPlayer.GetComponent<FootstepPlayer>().enabled = false;
                    GameController.LocalPlayer.GetComponent<FootstepPlayer>().enabled = false;
                    
                    
                    GameController.LocalPlayer.GetComponent<FootstepPlayer>().enabled = false;

                    // With the raycast manager off, the object currently under the crosshair gets
                    // its OnRaycastEnd now and the stored hit is cleared. Without this, its prompt
                    // would stay on screen while the table is open.
                    GameControllerSecond.Instance.RaycastManager.enabled = false;
                    _data = GameController.LocalPlayer.RaycastData.Get();

                    if (_data)
                    {
                        if (_data.ObjectIsInteractable)
                        {
                            _data.InteractableObject.OnRaycastEnd(GameController.LocalPlayer);
                        }

                        GameController.LocalPlayer.RaycastData.Set(null);
                    }

                    // The tutorial component runs only once the tutorial has already been
                    // launched. DisableWorkbench always turns it off again.
                    if (this.workbenchController.tutorialLaunchedAlready)
                    {
                        Tutorial.enabled = true;
                    }
                    MonoSingleton<GameEvents>.Instance.CallOnTableEnter(TableType.Workbench);

                    GameController.Crossair.listOfMessages[(int)crossairType].Toggle(false);
                    GameController.Crossair.listOfMessages[(int)crossairType].SetText("");

                    GameControllerSecond.TargetManager.HideAllTargets();
                    // Saving and loading stay blocked for as long as the table is open.
                    // DisableWorkbench is the matching call that unblocks them.
                    DataManager.Instance.BlockCanSaveLoad();


                    GameControllerSecond.RewiredInput.setWorkbenchInput();
                }
            }
        }


        /// <summary>
        /// Exit works only when the table is in use, the tutorial is not running, and the table
        /// allows closing.
        /// </summary>
        private void Update()
        {
            if (GameControllerSecond.RewiredInput.inputVarWorkbench.exitDown && !workbenchController.tutorialLaunchedAlready && workbenchController.canClose && isInUse == true)
            {
                DisableWorkbench();
            }
        }
        /// <summary>
        /// Leaves the table by undoing OnInteract's steps. The camera blend is reset only when the
        /// table was in use. An in-progress board repair on the mounted variant is cancelled before
        /// the table is deactivated.
        /// </summary>
        public void DisableWorkbench()
        {
            if(isInUse)
            {
                CameraBlend.instance.ResetBlend();
            }
            if (workbenchController.currentVariant)
            {
                workbenchController.OnBoardRepairCanceled();
            }

            workbenchController.DeactivateTable();

            canInteract = false;


            workbenchController.enabled = false;
            tutorial.enabled = false;
            GameController.LocalPlayer.GetComponent<FootstepPlayer>().enabled = true;

            ChangeWhenUsingVehicles c = GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>();

            c.actorObj.SetActive(true);
            c.ccDriven.enabled = true;
            
            GameControllerSecond.Instance.RaycastManager.enabled = true;

            // The repair slot is emptied only when no variant is mounted, so a board still mounted
            // keeps its slot item.
            if (workbenchController.slotController.repairSlot.ItemHolder != null && WorkbenchController.currentVariant == null)
            {
                workbenchController.slotController.repairSlot.ItemHolder.SetItem(null);
            }
            workbenchController.slotController.uiController.inventoryView.SetItemName("");
            activationCollider.enabled = true;

            if (PlayerActivator.instance != null)
            {
                PlayerActivator.instance.ActivatePlayer();
            }

            // A mounted blueprint is put back in place and a "Blueprint" item is returned to the
            // main inventory when the player leaves.
            if (WorkbenchController.currentVariant != null && workbenchController.currentVariant.TypeOfItem == WorkbenchEnums.ItemType.Blueprint)
            {
                workbenchController.currentVariant.ResetPosition();
                MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem("Blueprint");
            }

            // Unity cannot start a coroutine on an inactive object. In that case Simplification
            // never runs, and isInUse and canInteract stay as they are.
            if (gameObject.activeSelf)
            {
                StartCoroutine(Simplification());
            }

            GameControllerSecond.TargetManager.ShowAllTargets();
            GameControllerSecond.RewiredInput.setPlayerMovementInput();
            DataManager.Instance.UnblockCanSaveLoad();

            if (workbenchController.slotController.uiController.CircuitPanel.IsOpen)
                workbenchController.slotController.uiController.CircuitPanel.Close();
        }

        /// <summary>
        /// Starts a 0.71 s blend only if the table was in use, then waits the same 0.71 s.
        /// Afterwards it restores the simple model when configured and clears the station flags.
        /// Because isInUse is cleared last, it stays true for the whole wait.
        /// </summary>
        IEnumerator Simplification()
        {
            if (isInUse)
            {
                CameraBlend.instance.Init(false, null, 0.71f);
            }
            yield return new WaitForSeconds(0.71f);
            if (this.simple)
            {
                foreach (GameObject go in this.mainWorkBench)
                {
                    go.SetActive(false);
                }
                this.simpleWorkBench.SetActive(true);
            }

            canInteract = true;
            InfoPanelManager.Instance.canShow = true;
            GameControllerSecond.isInWorkingStation = false;
            isInUse = false;
        }

        public void DeactivateOutlines()
        {
            workbenchController.TurnOffOutlines();
        }

        /// <summary>
        /// Chooses the data layout by save version. For example, version 20 uses Load_V11, 30 uses
        /// Load_V27, and 40 uses Load_V36. A null version makes both comparisons false and falls
        /// through to Load_V36. A missing key loads nothing, and exceptions are logged rather than
        /// rethrown.
        /// </summary>
        public void OnTableLoad()
        {
            int? sv = DataManager.Instance.SaveFileManager.SaveVersion;

            try
            {
                if (ES2.Exists("BuildingSpecificData?tag=WB"+buildingPiece.ID.ToString()))
                {
                    if (sv <= 26)
                    {
                        Load_V11();
                    }
                    else if (sv < 36)
                    {
                        
                        Load_V27();
                    }
                    else
                    {
                        Load_V36();
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Versions 36 and above read the WorkbenchES2_V34 layout, the same type OnTabeSave writes,
        /// including the assembly fields.
        /// </summary>
        void Load_V36()
        {
            var savedData = ES2.Load<WorkbenchES2_V34>("BuildingSpecificData?tag=WB" + buildingPiece.ID.ToString());
            workbenchController.LoadTableSetting(savedData.boardDuringFix, savedData.durability, savedData.brokenPartIndex, savedData.upgradeTimeLeft, savedData.toolType, savedData.level, savedData.repairTimeLeft, savedData.repairToolType, savedData.repairLevel, savedData.AssemblyTimeLeft, savedData.AssemblyToolType);
        }
        /// <summary>
        /// Older saves have no repair or assembly data, so repair time 0, no repair tool and repair
        /// level 0 are passed, and the assembly arguments are left out.
        /// </summary>
        void Load_V11()
        {
            var savedData = ES2.Load<WorkbenchES2_V11>("BuildingSpecificData?tag=WB" + buildingPiece.ID.ToString());
            workbenchController.LoadTableSetting(savedData.boardDuringFix, savedData.durability, savedData.brokenPartIndex, savedData.upgradeTimeLeft, savedData.toolType, savedData.level, 0f, null, 0);
        }

        /// <summary>
        /// These saves carry repair data but no assembly data, so the assembly arguments are left
        /// out.
        /// </summary>
        void Load_V27()
        {
            var savedData = ES2.Load<WorkbenchES2_V27>("BuildingSpecificData?tag=WB" + buildingPiece.ID.ToString());
            workbenchController.LoadTableSetting(savedData.boardDuringFix, savedData.durability, savedData.brokenPartIndex, savedData.upgradeTimeLeft, savedData.toolType, savedData.level, savedData.repairTimeLeft, savedData.repairToolType, savedData.repairLevel);
        }
        /// <summary>
        /// Always writes the newest WorkbenchES2_V34 layout from the current variant and the
        /// upgrade, repair and assembly controllers, whatever version the game was loaded from.
        /// </summary>
        public void OnTabeSave()
        {
            try
            {
                    ES2.Save(new WorkbenchES2_V34(workbenchController.currentVariant, workbenchController.upgradeController, workbenchController.repairController, workbenchController.assemblyController), "BuildingSpecificData?tag=WB" + buildingPiece.ID.ToString());
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Removes itself from OnBuildComplete so it runs only once. It ends the current quest only
        /// when the tutorial's current ID is 25.
        /// </summary>
        public void TriggerTutorialHQ()
        {
            GetComponent<BuildStepByStep>().OnBuildComplete -= TriggerTutorialHQ;

            if (TutorialController.Instance.currID == 25)
            {
                TutorialController.Instance.QuestEnd();
            }
        }
        /// <summary>
        /// Releases every subscription made in Awake, in ParentPiece and through TriggerTutorialHQ.
        /// The power listener is removed only if a parent piece was actually cached.
        /// </summary>
        private void OnDestroy()
        {
            GetComponent<BuildStepByStep>().OnBuildComplete -= this.TriggerTutorialHQ;
            DataManager.OnSaveData -= OnTabeSave;
            DataManager.OnLoadDataAfterBuildings -= OnTableLoad;
            if (this.parentPiece)
            {
                this.parentPiece.powerDevice.valueGainedPer10Min.RemoveChangeListener(CheckPower);
            }
        }


        /// <summary>
        /// Records whether the prompt was set up. OnRaycastStart returns early while the piece is
        /// unbuilt or an item is held, so OnRaycastUpdate retries it each frame until it succeeds.
        /// </summary>
        private bool raycastStarted = false;
        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {
            if (GameController.LocalPlayer.DragObject.Active)
            {
                return;
            }
            if (GameController.LocalPlayer.DragObjectAnimation.Active)
            {
                return;
            }

            if (buildingPiece.State == PieceState.Builded)
            {
                if (player.EquippedItem.Get() != null)
                {
                    return;
                }
                base.OnRaycastStart(player, true);

                // The crossairType value picks which entry of Crossair.listOfMessages this
                // workbench drives. OnInteract and OnRaycastEnd hide and clear that same entry.
                GameController.Crossair.listOfMessages[(int)crossairType].Toggle(true, allowInteraction);
                GameController.Crossair.listOfMessages[(int)crossairType].SetText(Language.Get(customInteractionText));
                raycastStarted = true;
            }
        }
        [SerializeField] KeyTranslation customInteractionText = KeyTranslation.Use;

        [Header("ForExplosionCinematic")]
        [SerializeField] List<GameObject> objectToDisableBeforeCinematic = new List<GameObject>();
        /// <summary>
        /// Does nothing while dragging, driving a vehicle or before the piece is Builded. Otherwise
        /// it refreshes the prompt and starts it late when OnRaycastStart has not yet succeeded.
        /// </summary>
        public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
        {
            if (GameController.LocalPlayer.DragObject.Active)
            {
                return;
            }
            if (GameController.LocalPlayer.DragObjectAnimation.Active)
            {
                return;
            }

            if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle || buildingPiece.State != PieceState.Builded)
            {
                return;
            }
            base.OnRaycastUpdate(player, allowInteraction);
            GameController.Crossair.listOfMessages[(int)crossairType].Toggle(true, allowInteraction);
           
            if (raycastStarted == false)
            {
                OnRaycastStart(player, allowInteraction);
                return;
            }
        }

        /// <summary>
        /// Hides and clears the prompt and resets raycastStarted, so the next look at the workbench
        /// starts the prompt again.
        /// </summary>
        public override void OnRaycastEnd(PlayerEventHandler player)
        {
            base.OnRaycastEnd(player);
            GameController.Crossair.listOfMessages[(int)crossairType].Toggle(false);
            GameController.Crossair.listOfMessages[(int)crossairType].SetText("");
            raycastStarted = false;
        }

        [SerializeField]
        private WorkbenchTable workbenchController;

        [SerializeField]
        private WorkbenchTutorialController tutorial;

        [SerializeField]
        private Collider activationCollider;

        [SerializeField]
        private BuildingPiece buildingPiece;

        private Camera mainCamera;

        [SerializeField]
        private MessageForPlayer.CrossairType crossairType;

        public CableSystem[] cables;

        public GameObject cableCollider;

        public ToolInteractableWorkbench[] toolsWithCable;

        /// <summary>
        /// Read by PreComplete to mark the piece Builded on Awake.
        /// </summary>
        public bool forceCompletion;

        /// <summary>
        /// When true, the simple model and the mainWorkBench objects are swapped on entering and
        /// leaving the table.
        /// </summary>
        public bool simple = true;

        public List<GameObject> mainWorkBench;

        public GameObject simpleWorkBench;

        private PieceParameters parentPiece;

        bool isInUse = false;
    }

}
