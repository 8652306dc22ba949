/*
 * Turns each frame's input from GameControllerSecond.RewiredInput into player actions: quick save
 * and load, build rotation and height, scrolling, sprint and jetpack flight, pause and cancel, the
 * tablet (PlayerTouchscreen) and its sections, auto-walk and auto-run, movement and look vectors,
 * interaction, jumping, camera switching, crouching and hotbar picks. Update calls ProcessInput
 * once per frame, and ProcessInput returns early after many one-shot actions so that the rest of
 * that frame's input is skipped. Clicks go through the async InteractDown, which waits up to
 * doubleClickWaitTime milliseconds for a double click before choosing between ending a drag and a
 * single interaction. The static delegates and the static BlockInteraction flag are shared state
 * that other code reads and changes. Awake blocks the pause key until Init runs one second later.
 */
using Evlemex.OccupyMars.AntiMeteorite.Data;
using Evlemex.OccupyMars.AntiMeteorite.Launcher;
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.UI;
using Evlemex.OccupyMars.UI.ChangePanel;
using Evlemex.OccupyMars.UI.DialogueSystem;
using Evlemex.OccupyMars.UI.Localisation;
using Evlemex.OccupyMars.Utils.Keys;
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading.Tasks;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.UI;

namespace UltimateSurvival
{
    /// <summary>
    /// Player component that polls input every frame and forwards it to the Player activities and
    /// the various singletons; it does not read devices itself.
    /// </summary>
    public class PlayerInputHandler : PlayerBehaviour
    {
        /// <summary>
        /// Named key blocks checked throughout by string: "PauseMenu", "Tablet", "Movement",
        /// "Jump", "Change Camera" and "Crouch". The instance is created in Awake, so it is null
        /// before Awake has run.
        /// </summary>
        public Utils.KeyBlocker.IKeyBlocker KeyBlocker { get; private set; }
        public Button MenuButton;
        /// <summary>
        /// Static and shared by all instances; fired when cancel is pressed. Handlers such as
        /// onDragCancelFunc are appended by addCancelDrag, and OnDestroy sets it to null.
        /// </summary>
        public static InputEvents OnCancel;
        public static InputEvents OnAction;
        /// <summary>
        /// OnSprint is fired on every frame the sprint condition holds, not only on the frame it
        /// starts; OnSprintEnd can also fire on several frames.
        /// </summary>
        public static InputEvents OnSprint, OnSprintEnd;
        public static InputEvents OnScrollUp, OnScrollDown;
        /// <summary>
        /// Holds the parked OnCancel handlers while canCopy is false; null whenever nothing is
        /// parked.
        /// </summary>
        public static InputEvents OnCancelCopy;
        public bool buidableCircleActive = true;
        /// <summary>
        /// Set to true when a crouch starts and back to false 1.5 seconds later by UnlockTablet;
        /// while true, the tablet key path and the Locomotion branch of OpenTabletAtSection do not
        /// open the tablet.
        /// </summary>
        private bool blockTablet;
        [SerializeField]
        private bool m_ShowControls;
        private Animator playerAnimator;
        /// <summary>
        /// True while InteractDown is waiting inside its double-click window; further InteractDown
        /// calls and hotbar picks return at once during that time.
        /// </summary>
        public bool InWhileLoop = false;
        /// <summary>
        /// Static gate for interaction, pause and cancel; set while a pickup animation plays or an
        /// object is being held, and cleared by callbacks passed to ExecuteAfter or by
        /// ProcessInteraction.
        /// </summary>
        public static bool BlockInteraction = false;

        /// <summary>
        /// Static raycast data chosen by InteractDown for the interaction that follows; set to null
        /// when the target is not interactable.
        /// </summary>
        public static RaycastData RaycastDataToUse = null;
        /// <summary>
        /// True means no OnCancel copy is parked; copyAndEreaseDelegate and restoreDelegate flip it
        /// so neither runs twice in a row.
        /// </summary>
        public static bool canCopy = true;
        /// <summary>
        /// When false, any positive forward (z) movement is clamped to 0, while sideways and
        /// backward movement still pass.
        /// </summary>
        public bool canMoveForvard = true;
        public bool canJump = true;
        /// <summary>
        /// Length in milliseconds of the window in which InteractDown waits for a double click or
        /// quick pickup.
        /// </summary>
        private int doubleClickWaitTime = 250;
        /// <summary>
        /// Set to false when an interaction press begins and back to true on most of the paths
        /// where InteractDown finishes.
        /// </summary>
        private bool interactDownEnded = true;
        /// <summary>
        /// Toggled together with autoRunActive by the auto-walk key; autoRunActive can also drop
        /// alone when stamina runs out and come back through WaitForStaminaReplenish.
        /// </summary>
        private bool autoWalkActive = false;
        private bool autoRunActive = false;

        /// <summary>
        /// Parameterless callback type used by all of the static input events.
        /// </summary>
        public delegate void InputEvents();

        /// <summary>
        /// Receives ManageInput calls in place of the normal pause handling while an external
        /// touchscreen or the pause menu is active.
        /// </summary>
        [SerializeField]
        private ChangePanelInputHandler changePanelInputHandler;

        /// <summary>
        /// Group names are passed to PipboyChangePanelGroup.EnableGroup and compared with
        /// GetLastGroup().Name, so they must match the names of the tablet's groups exactly.
        /// </summary>
        const string MapGroup = "Map";
        const string InventoryGroup = "Inventory";
        const string BuildGroup = "Build";
        const string KnowLedgeGroup = "KnowLedge";
        const string TechTreeGroup = "TechTree";
        const string ControlsGroup = "Controls";

        /// <summary>
        /// Assigned in Init; checked when the radar key is pressed in a rover, so that the sonar
        /// only toggles once this feature has been learned.
        /// </summary>
        TechTree.Features.Feature detectorInRoverFeature;

        /// <summary>
        /// Parks the current OnCancel handlers in OnCancelCopy and empties OnCancel, so cancel
        /// presses do nothing until restoreDelegate runs. The canCopy guard stops a second call
        /// from overwriting the parked handlers with the now-null OnCancel.
        /// </summary>
        public static void copyAndEreaseDelegate()
        {
            if (canCopy)
            {
                OnCancelCopy = OnCancel;
                OnCancel = null;
                canCopy = false;
            }
        }

        /// <summary>
        /// Puts the parked handlers back only when a copy exists. The assignment replaces OnCancel
        /// outright, so any handler added while the copy was parked is dropped.
        /// </summary>
        public static void restoreDelegate()
        {
            if (!canCopy)
            {
                OnCancel = OnCancelCopy;
                OnCancelCopy = null;
                canCopy = true;
            }
        }

        private bool isDuringTutorialMenu = false;
        private bool blockInputs = false;
        private bool blockHotbar;
        private bool blockHelmet;

        /// <summary>
        /// Cancel handler that asks the local player's DragObject activity to stop dragging.
        /// </summary>
        public static void onDragCancelFunc()
        {
            GameController.LocalPlayer.DragObject.TryStop();
        }
        /// <summary>
        /// Registered in Awake as a start tryer of DragObject. Each call appends onDragCancelFunc
        /// to OnCancel again, so repeated drag starts can leave several copies subscribed, and the
        /// method always returns true.
        /// </summary>
        private bool addCancelDrag()
        {
            OnCancel += onDragCancelFunc;
            return true;
        }
        /// <summary>
        /// Clears the local player's selected buildable by setting it to null.
        /// </summary>
        public static void onCancelSelectedBuildable()
        {
            GameController.LocalPlayer.SelectedBuildable.Set(null);
        }
        /// <summary>
        /// Registers this handler with GameControllerSecond, creates the key blocker, listens for
        /// successful placements and drag starts, and blocks the pause menu key until Init runs one
        /// second later.
        /// </summary>
        private void Awake()
        {
            MonoSingleton<GameControllerSecond>.Instance.playerInputHandler = this;

            KeyBlocker = new Utils.KeyBlocker.KeyBlocker();
            // canCopy is static and keeps its value from an earlier instance, so it is reset to
            // the "nothing parked" state here.
            canCopy = true;
            Player.PlaceObject.AddListener(OnSucceded_PlaceObject);
            Player.DragObject.AddStartTryer(addCancelDrag);
            KeyBlocker.AddBlockedKey(new Utils.KeyBlocker.BlockedKey("PauseMenu"));
            // Init is delayed by one second; until it runs, playerAnimator is null and the pause
            // menu key stays blocked.
            Invoke(nameof(Init), 1f);
        }

        /// <summary>
        /// Restores the saved input map when loading a save that stores one, by casting the stored
        /// int back to the InputMap enum. Otherwise it switches to the player movement map, but
        /// only when the last map is still Default.
        /// </summary>
        private void Init()
        {
            if (DataManager.isLoadData && ES2.Exists("GameData?tag=InputMap"))
            {
                int inputMapIndex = ES2.Load<int>("GameData?tag=InputMap");
                GameControllerSecond.RewiredInput.SetInputMapFromLoad((RewiredInputManager.InputMap)inputMapIndex);
            }
            else if (GameControllerSecond.RewiredInput.LastInputMap == RewiredInputManager.InputMap.Default)
            {
                GameControllerSecond.RewiredInput.setPlayerMovementInput();
            }
            // Cached for the tablet checks in ProcessInput and OpenTabletAtSection, which read
            // jump, grounded and state data from it.
            playerAnimator = PlayerAnimatorController.Instance.animator;
            // Lifts the block that Awake placed on the pause menu key.
            KeyBlocker.RemoveBlockedKey("PauseMenu");

            detectorInRoverFeature = MonoSingleton<GameControllerSecond>.Instance.PossibleFeatures.FindNecessaryFeature<TechTree.Features.DetectorInRoverFeature>();
        }

        /// <summary>
        /// While the player is in a working station, no input is processed at all, including pause
        /// and cancel.
        /// </summary>
        private void Update()
        {
            if (GameControllerSecond.isInWorkingStation)
                return;

            ProcessInput();
        }

        /// <summary>
        /// canJump is checked in ProcessInput's jump branch together with the "Jump" key block.
        /// </summary>
        public void SetCanJump(bool value)
        {
            canJump = value;
        }

        public bool GetCanJump()
        {
            return canJump;
        }

        /// <summary>
        /// While true, ProcessInput returns at its first line, so every kind of input is ignored.
        /// </summary>
        public bool IsDuringTutorialMenu
        {
            get { return isDuringTutorialMenu; }
            set { isDuringTutorialMenu = value; }
            
        }

        /// <summary>
        /// Same effect as IsDuringTutorialMenu: while true, ProcessInput does nothing.
        /// </summary>
        public bool BlockInputs
        {
            get { return blockInputs; }
            set { blockInputs = value; }
        }

        /// <summary>
        /// While true, the change-helmet key is ignored.
        /// </summary>
        public bool BlockHelmet
        {
            get { return blockHelmet; }
            set { blockHelmet = value; }
        }

        /// <summary>
        /// While true, TryPickItemFromHotbar returns without picking anything.
        /// </summary>
        public bool BlockHotbar
        {
            get { return blockHotbar; }
            set { blockHotbar = value; }
        }

        #region PROCESS INPUT

        /// <summary>
        /// Handles the actions in a fixed order: save/load, helmet, build rotation, flashlight,
        /// scroll, sprint, pause/cancel, tablet sections, the tablet key, auto-walk, movement and
        /// interaction, then crouch or hotbar. Several branches return, so an action earlier in
        /// this list can suppress the later ones for that frame.
        /// </summary>
        void ProcessInput()
        {
            if (isDuringTutorialMenu || blockInputs)
                return;

            // Vertical part of the movement vector: 1 only while the jetpack is in use and sprint
            // is held, and 0 otherwise.
            float a = 0;

            if (PadDetector.Instance)
            {
                // Refreshes the last used device each frame before any input is read, when a
                // PadDetector exists.
                PadDetector.Instance.UpdateLastDevice();
            }

            

            // The view counts as locked whenever the cursor is not locked to the game view or the
            // buildable selection is active; this later decides whether movement and look are
            // applied.
            Player.ViewLocked.Set(Cursor.lockState != CursorLockMode.Locked || Player.SelectBuildable.Active);

            // Save or load
            if (GameControllerSecond.RewiredInput.inputVarDefault.quickSaveDown && !MonoSingleton<PlayerTouchscreen>.Instance.opened && !MonoSingleton<GameControllerSecond>.Instance.PauseMenuManager.IsActive)
            {
                // A quick save is ignored while the master change panel is shown; when the player
                // is flying or CanSave is false, a red "can't save" message is shown instead.
                if (GameControllerSecond.MasterChangePanel == null || !GameControllerSecond.MasterChangePanel.isActiveAndEnabled)
                {
                    if (!Player.Fly.Active && DataManager.Instance.CanSave)
                    {
                        // After the intro the save is always labelled Campaign. For example, mode
                        // Campaign gives "QUICK SAVE Campaign" and "000 QUICK SAVE Campaign", with
                        // false as the third argument, where quick load passes true.
                        if (DataManager.Instance.GetModeAdditional().Contains(GameModeAdditional.AfterIntro))
                            DataManager.Instance.SaveFileManager.SetSaveData("QUICK SAVE " + GameMode.Campaign.ToString(), "000 QUICK SAVE " + GameMode.Campaign.ToString(), false);
                        else
                            DataManager.Instance.SaveFileManager.SetSaveData("QUICK SAVE " + DataManager.Instance.GetMode().ToString(), "000 QUICK SAVE " + DataManager.Instance.GetMode().ToString(), false);
                        DataManager.Instance.SaveFileManager.SaveGameWithTakaingScreen();
                        // Returning here skips every other input for the frame on which the save
                        // starts.
                        return;
                    }
                    else
                        InfoPanelManager.Instance.ShowMessage(
                            Language.Get(KeyTranslation.CantSaveRightNow), Values.NotificationValue.MEDOUM_PRIORITY,
                            true, Color.red, InfoPanelManager.MType.Info);
                }
            }

            // Character helect
            if (GameControllerSecond.RewiredInput.inputVarPlayerMovement.changeHelmetDown && !BlockHelmet)
            {
                // Toggles the helmet through the animator controller unless BlockHelmet is set.
                PlayerAnimatorController.Instance.ChangeHelmet(true);
            }


            // Quick load needs CanLoad and a "LastSave" entry in PlayerPrefs. Without that entry
            // nothing happens and no message is shown, and the music only changes when LoadGame
            // returns true.
            if (GameControllerSecond.RewiredInput.inputVarDefault.quickLoadDown)
            {
                if (DataManager.Instance.CanLoad)
                {
                    if (PlayerPrefs.HasKey("LastSave"))
                    {
                        DataManager.Instance.SaveFileManager.SetSaveData("", PlayerPrefs.GetString("LastSave"), true);
                        if (DataManager.Instance.SaveFileManager.LoadGame())
                        {
                            MonoSingleton<SoundManager>.Instance.ChangeMusicOnQuckLoad();
                        } 
                    }
                }
                else
                    InfoPanelManager.Instance.ShowMessage(
                        Language.Get(KeyTranslation.CantLoadRightNow), Values.NotificationValue.MEDOUM_PRIORITY,
                        true, Color.red, InfoPanelManager.MType.Info);
            }

            // Build mode
            if (GameControllerSecond.RewiredInput.inputVarPlayerMovement.rotateObject != 0)
            {
                // A nonzero rotate axis turns the selected buildable and is also copied raw into
                // rotateObjectY; a zero axis resets rotateObjectY to 0, so rotation of dragged
                // objects stops as soon as the input is released.
                if (GameController.LocalPlayer.SelectedBuildable.Get())
                {
                    Player.RotateObject.Try(GameControllerSecond.RewiredInput.inputVarPlayerMovement.rotateObject);
                }

                MonoSingleton<DragableObjectController>.Instance.rotateObjectY = GameControllerSecond.RewiredInput.inputVarPlayerMovement.rotateObject;
            }
            else
            {
                MonoSingleton<DragableObjectController>.Instance.rotateObjectY = 0;
            }
            // The flashlight key toggles the suit flashlight on every press.
            if (GameControllerSecond.RewiredInput.inputVarPlayerMovement.flashlightDown)
            {
                MonoSingleton<PlayerAndSuitParams>.Instance.toogleFlashlight();
            }
            // The touchscreen flashlight key also toggles the light unless the current monitor
            // sets DisableLightOnUse. A missing Touchscreen singleton is logged as an exception on
            // every frame, but processing continues.
            if(MonoSingleton<Touchscreen>.Instance != null)
            {
                if(MonoSingleton<Touchscreen>.Instance.CurrentMonitor2 != null)
                {
                    if(GameControllerSecond.RewiredInput.inputVarTouchscreen.flashlightDown && !MonoSingleton<Touchscreen>.Instance.CurrentMonitor2.DisableLightOnUse)
                    {
                        MonoSingleton<PlayerAndSuitParams>.Instance.toogleFlashlight();
                    }
                }
            }
            else
            {
                Debug.LogException(new Exception("No Touchscreen instance found in scene."));
            }
            // Same pattern as rotation: the height axis drives the selected buildable and
            // rotateObjectX, and a zero axis resets rotateObjectX to 0.
            if (GameControllerSecond.RewiredInput.inputVarPlayerMovement.changeHeightObject != 0)
            {
                if (GameController.LocalPlayer.SelectedBuildable.Get())
                {
                    Player.ChangeHeightObject.Try(GameControllerSecond.RewiredInput.inputVarPlayerMovement.changeHeightObject);
                }

                MonoSingleton<DragableObjectController>.Instance.rotateObjectX = GameControllerSecond.RewiredInput.inputVarPlayerMovement.changeHeightObject;
            }
            else
            {
                MonoSingleton<DragableObjectController>.Instance.rotateObjectX = 0;
            }

            // Scroll
            if (GameControllerSecond.RewiredInput.inputVarDefault.mouseScroll > 0)
            {
                // Scroll is stored with its sign; positive values fire OnScrollUp and negative
                // values OnScrollDown, and with no scroll the stored value is reset to 0 every
                // frame.
                Player.ScrollValue.Set(GameControllerSecond.RewiredInput.inputVarDefault.mouseScroll);
                OnScrollUp?.Invoke();
            }
            else if (GameControllerSecond.RewiredInput.inputVarDefault.mouseScroll < 0)
            {
                Player.ScrollValue.Set(GameControllerSecond.RewiredInput.inputVarDefault.mouseScroll);
                OnScrollDown?.Invoke();
            }
            else
            {
                Player.ScrollValue.Set(0);
            }

            // Sprint
            if (Jetpack.Instance != null && Jetpack.Instance.use)
            {
                // With the jetpack in use, sprint means climbing: a becomes 1 and flight starts if
                // it is not already active. The sprint events and the run stop below are skipped
                // entirely in this mode.
                if (GameControllerSecond.RewiredInput.inputVarPlayerMovement.sprint.Get())
                {
                    a = 1;

                    if (!Player.Fly.Active)
                    {
                        Player.Fly.TryStart();
                    }
                }
            }
            else
            {
                // Fires while auto-run is on or while sprint is held with any movement axis away
                // from zero.
                if (autoRunActive || (GameControllerSecond.RewiredInput.inputVarPlayerMovement.sprint.Get() && ((!Mathf.Approximately(GameControllerSecond.RewiredInput.inputVarPlayerMovement.moveHorizontal, 0f)) || !Mathf.Approximately(GameControllerSecond.RewiredInput.inputVarPlayerMovement.moveVertical, 0f))))
                {
                    OnSprint?.Invoke();
                }
                // Ends the sprint when the auto-walk key's last value is true while auto-run is
                // off, when sprint's current value is false but its last value is true, or when
                // sprint is held with both movement axes at zero.
                if ((!autoRunActive && GameControllerSecond.RewiredInput.inputVarPlayerMovement.autoWalkDown.GetLastValue()) ||
                    ((!GameControllerSecond.RewiredInput.inputVarPlayerMovement.sprint.Get() && GameControllerSecond.RewiredInput.inputVarPlayerMovement.sprint.GetLastValue()) ||
                    (GameControllerSecond.RewiredInput.inputVarPlayerMovement.sprint.Get() && Mathf.Approximately(GameControllerSecond.RewiredInput.inputVarPlayerMovement.moveHorizontal, 0f) && Mathf.Approximately(GameControllerSecond.RewiredInput.inputVarPlayerMovement.moveVertical, 0f))))
                {
                    OnSprintEnd?.Invoke();
                }

                if (Mathf.Approximately(GameControllerSecond.RewiredInput.inputVarPlayerMovement.moveHorizontal, 0f) &&
                    Mathf.Approximately(GameControllerSecond.RewiredInput.inputVarPlayerMovement.moveVertical, 0f))
                {
                    // With no movement input at all, running is force-stopped even if sprint is
                    // still held.
                    Player.Run.ForceStop();
                }
            }

            // Pipboy menu
            if (Touchscreen.Instance.lastTouchscreen != null)// external touchscreens
            {
                // While an external touchscreen is in use, its input goes to the change panel
                // handler, and this frame runs no pause or cancel handling.
                changePanelInputHandler.ManageInput();
            }
            else if (MonoSingleton<GameControllerSecond>.Instance.PauseMenuManager.IsActive)
            {
                // While the pause menu is open, the change panel handler also takes the input, so
                // the pause key is not handled again here.
                changePanelInputHandler.ManageInput();
            }
            else if (GameControllerSecond.RewiredInput.inputVarDefault.pauseMenuDown && !BlockInteraction
                 && !CameraBlend.instance.Proceed && !MonoSingleton<GameControllerSecond>.Instance.PauseMenuManager.Blocked && !KeyBlocker.IsKeyBlocked("PauseMenu") && !GameControllerSecond.isInWorkingStation)
            {
                // The pause menu opens only outside skippable cutscenes and menu transitions. A
                // sitting player is stood up by WaitBeforeEnablingInput instead of seeing the
                // pause panel.
                if (!MonoSingleton<GameControllerSecond>.Instance.SkipCutscene.enabled
                    && !MonoSingleton<GameControllerSecond>.Instance.PauseMenuManager.IsTransitionCorutineRunning)
                {
                    if (Player.SitIdle.Active)
                    {
                        StartCoroutine(WaitBeforeEnablingInput());
                    }
                    else
                    {
                        MonoSingleton<PlayerTouchscreen>.Instance.ShowPausePanel();
                    }
                }
            }
            else if (GameControllerSecond.RewiredInput.inputVarDefault.cancelDown && !BlockInteraction && !PlayerAnimatorController.Instance.IsPickupAnimationActive)
            {
                // Runs every subscribed cancel handler; the return below then ends the frame, so
                // no movement, interaction or tablet input is processed on the cancel frame.
                OnCancel?.Invoke();
                if (Player.SitIdle.Active)
                {
                    StartCoroutine(WaitBeforeEnablingInput());
                }
                return;
            }

            // With the tablet closed, each section key opens the tablet at its group when
            // CanOpenSection allows it; the first matching key wins and ends the frame.
            if (!MonoSingleton<PlayerTouchscreen>.Instance.opened)
            {
                if (GameControllerSecond.RewiredInput.inputVarDefault.mapDown && CanOpenSection())
                {
                    OpenTabletAtSection(MapGroup);
                    return;
                }
                else if (GameControllerSecond.RewiredInput.inputVarDefault.inventoryDown && CanOpenSection())
                {
                    OpenTabletAtSection(InventoryGroup);
                    return;
                }
                else if (GameControllerSecond.RewiredInput.inputVarDefault.buildingsDown && CanOpenSection())
                {
                    OpenTabletAtSection(BuildGroup);
                    return;
                }
                else if (GameControllerSecond.RewiredInput.inputVarDefault.knowledgeDown && CanOpenSection())
                {
                    OpenTabletAtSection(KnowLedgeGroup);
                    return;
                }
                else if (GameControllerSecond.RewiredInput.inputVarDefault.techTreeDown && CanOpenSection())
                {
                    OpenTabletAtSection(TechTreeGroup);
                    return;
                }
            }
            else
            {
                // With the tablet open, section keys switch groups, but not while the Controls
                // group is shown, the tablet key is blocked or canChange is false. For example,
                // with Map shown, the map key hides the tablet and the inventory key switches to
                // Inventory.
                if (MonoSingleton<PlayerTouchscreen>.Instance.canChange && MonoSingleton<PlayerTouchscreen>.Instance.PipboyChangePanelGroup.GetLastGroup().Name != ControlsGroup && !KeyBlocker.IsKeyBlocked("Tablet"))
                {
                    if (GameControllerSecond.RewiredInput.inputVarDefault.mapDown)
                    {
                        if (MonoSingleton<PlayerTouchscreen>.Instance.PipboyChangePanelGroup.GetLastGroup().Name == MapGroup)
                        {
                            MonoSingleton<PlayerTouchscreen>.Instance.Hide();
                        }
                        else
                        {
                            DisableAdditionalWindow();
                            MonoSingleton<PlayerTouchscreen>.Instance.PipboyChangePanelGroup.EnableGroup(MapGroup);
                        }
                        return;
                    }
                    else if (GameControllerSecond.RewiredInput.inputVarDefault.inventoryDown)
                    {
                        if (MonoSingleton<PlayerTouchscreen>.Instance.PipboyChangePanelGroup.GetLastGroup().Name == InventoryGroup)
                        {
                            MonoSingleton<PlayerTouchscreen>.Instance.Hide();
                        }
                        else
                        {
                            DisableAdditionalWindow();
                            MonoSingleton<PlayerTouchscreen>.Instance.PipboyChangePanelGroup.EnableGroup(InventoryGroup);
                        }
                        return;
                    }
                    else if (GameControllerSecond.RewiredInput.inputVarDefault.buildingsDown)
                    {
                        if (MonoSingleton<PlayerTouchscreen>.Instance.PipboyChangePanelGroup.GetLastGroup().Name == BuildGroup)
                        {
                            MonoSingleton<PlayerTouchscreen>.Instance.Hide();
                        }
                        else
                        {
                            DisableAdditionalWindow();
                            MonoSingleton<PlayerTouchscreen>.Instance.PipboyChangePanelGroup.EnableGroup(BuildGroup);
                        }
                        return;
                    }
                    else if (GameControllerSecond.RewiredInput.inputVarDefault.knowledgeDown)
                    {
                        if (MonoSingleton<PlayerTouchscreen>.Instance.PipboyChangePanelGroup.GetLastGroup().Name == KnowLedgeGroup)
                        {
                            MonoSingleton<PlayerTouchscreen>.Instance.Hide();
                        }
                        else
                        {
                            DisableAdditionalWindow();
                            MonoSingleton<PlayerTouchscreen>.Instance.PipboyChangePanelGroup.EnableGroup(KnowLedgeGroup);
                        }
                        return;
                    }
                    else if (GameControllerSecond.RewiredInput.inputVarDefault.techTreeDown)
                    {
                        if (MonoSingleton<PlayerTouchscreen>.Instance.PipboyChangePanelGroup.GetLastGroup().Name == TechTreeGroup)
                        {
                            MonoSingleton<PlayerTouchscreen>.Instance.Hide();
                        }
                        else
                        {
                            DisableAdditionalWindow();
                            MonoSingleton<PlayerTouchscreen>.Instance.PipboyChangePanelGroup.EnableGroup(TechTreeGroup);
                        }
                        return;
                    }
                }
            }

            // Pipboy
            if (GameControllerSecond.RewiredInput.inputVarPlayerMovement.tabletDown ||
                GameControllerSecond.RewiredInput.inputVarTouchscreen.TabletTouchScreen)
            {
                // The tablet key or touchscreen tablet input only works when the tablet can change
                // and the animator reports the player grounded and not jumping.
                if (MonoSingleton<PlayerTouchscreen>.Instance.canChange && !playerAnimator.GetBool(Keys.PlayerAnimatorKeys.JUMP) && playerAnimator.GetBool(Keys.PlayerAnimatorKeys.GROUNDED))
                {
                    // Works without an external touchscreen, or whenever the tablet is already
                    // open so that it can be closed.
                    if (Touchscreen.Instance.lastTouchscreen == null ||
                        MonoSingleton<PlayerTouchscreen>.Instance.opened)
                    {
                        // Not while flying, remotely controlling the crane, or while the "Tablet"
                        // key is blocked.
                        if (!Player.Fly.Active && CrainManipulation.Instance.remoteController == null && !KeyBlocker.IsKeyBlocked("Tablet"))
                        {
                            // Captured before the checks so that the Locomotion and
                            // LocomotionCrouched tests below use this frame's layer 0 state.
                            AnimatorStateInfo stateInfo = playerAnimator.GetCurrentAnimatorStateInfo(0);

                            // An active quest message takes priority over the normal toggle: the
                            // tablet opens at QuestLog and, for event messages, the matching event
                            // tab is selected.
                            if (NewQuestMessageController.instance.isMessageActive)
                            {
                                OpenTabletAtSection("QuestLog");

                                if (NewQuestMessageController.instance.isEventMessageActive)
                                {
                                    MonoSingleton<GameControllerSecond>.Instance.PipboyGUI.questLog.TabGroup.OnTabSelectedWithDelay((int)QuestCategory.Events);
                                }
                                else if (NewQuestMessageController.instance.isEvenEndedMessageActive)
                                {
                                    MonoSingleton<GameControllerSecond>.Instance.PipboyGUI.questLog.TabGroup.OnTabSelectedWithDelay((int)QuestCategory.CompletedEvents);
                                }

                                return;
                            }

                            // Not in a vehicle, not during the 1.5 seconds after crouching, and
                            // not while the crane is enabled.
                            if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 != GameControllerSecond.PlayerState.Vehicle && !blockTablet && !CrainManipulation.Instance.Enable)
                            {
                                // When something is dragged, the tablet only proceeds if the drag
                                // stops; TryStop is evaluated only when a draggable is selected.
                                if (GameController.LocalPlayer.SelectedDragableObject.Get() == null ||
                                    GameController.LocalPlayer.DragObject.TryStop())
                                {
                                    if (GameController.LocalPlayer.SelectedBuildable.Get())
                                    {
                                        GameController.LocalPlayer.SelectedBuildable.Set(null);
                                    }

                                    // The tablet is shown in first person, so a third-person
                                    // camera is switched over first.
                                    if (GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
                                    {
                                        GameControllerSecond.cameraTypeToggler.changeCamera();
                                    }

                                    // Closing refreshes the helmet's view canvases before hiding
                                    // the tablet.
                                    if (MonoSingleton<PlayerTouchscreen>.Instance.opened)
                                    {
                                        GameControllerSecond.helmetGUI.HelmetAllViews.RefreshAllViewCanvases();
                                        MonoSingleton<PlayerTouchscreen>.Instance.Hide();
                                        return;
                                    }
                                    else if (stateInfo.IsName("Locomotion") && !playerAnimator.GetBool(Keys.PlayerAnimatorKeys.JUMP) && playerAnimator.GetBool(Keys.PlayerAnimatorKeys.GROUNDED) && !FPManager.Instance.IsWaitingToSwap)
                                    {
                                        // Opens immediately only in the Locomotion state and when
                                        // no first-person swap is pending; when crouched, the
                                        // player stands up first and the panel opens 0.6 seconds
                                        // later through OpenPanelAfterActivity.
                                        MonoSingleton<PlayerTouchscreen>.Instance.Show();
                                    }
                                    else if (stateInfo.IsName("LocomotionCrouched") && !FPManager.Instance.IsWaitingToSwap)
                                    {
                                        Player.Crouch.TryStop();
                                        StartCoroutine(OpenPanelAfterActivity());
                                    }
                                    // Ends the frame whether or not the tablet was opened.
                                    return;
                                }
                            }
                        }
                    }
                }
            }

            // Both flags flip together. Starting from both false gives both true; if stamina had
            // already turned off auto-run (walk true, run false), a press gives walk false and run
            // true, and BlockAutoWalk then sets both to false.
            if (GameControllerSecond.RewiredInput.inputVarPlayerMovement.autoWalkDown.Get())
            {
                    autoWalkActive = !autoWalkActive;
                    autoRunActive = !autoRunActive;

                    if (!autoWalkActive)
                    {
                        BlockAutoWalk();
                    }
            }

            // Auto-walk is cancelled by opening the tablet, blocked movement, entering a vehicle,
            // using the jetpack, or any manual movement input.
            if (autoWalkActive && (MonoSingleton<PlayerTouchscreen>.Instance.opened ||
                KeyBlocker.IsKeyBlocked("Movement") ||
                MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle ||
                (Jetpack.Instance != null && Jetpack.Instance.use ||
                ((!Mathf.Approximately(GameControllerSecond.RewiredInput.inputVarPlayerMovement.moveHorizontal, 0f)) ||
                !Mathf.Approximately(GameControllerSecond.RewiredInput.inputVarPlayerMovement.moveVertical, 0f)))))
            {
                BlockAutoWalk();
            }


            // Auto-run drops at zero stamina and fires OnSprintEnd; WaitForStaminaReplenish turns
            // it back on once stamina reaches 0.4, provided auto-walk is still on.
            if (autoRunActive)
            {
                if (Mathf.Approximately(GameControllerSecond.helmetGUI.staminaValue.Get(), 0f))
                {
                    autoRunActive = false;
                    OnSprintEnd?.Invoke();
                    StartCoroutine(WaitForStaminaReplenish());
                }
            }

            // Movement, look, interaction, jump, camera and vehicle controls only run while the
            // tablet is closed.
            if (!MonoSingleton<PlayerTouchscreen>.Instance.opened)
            {
                // They need an unlocked view, except in a vehicle, where they run even when the
                // view is locked.
                if (Player.ViewLocked.Is(false) || MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle)
                {
                    if (!KeyBlocker.IsKeyBlocked("Movement"))
                    {
                        Vector3 movementVector = Vector3.zero;
                        if (autoWalkActive)
                        {
                            // Auto-walk forces forward input to 1 and keeps the horizontal axis.
                            // For example, horizontal 0.5 gives (0.5, 0, 1), and with
                            // canMoveForvard false this becomes (0.5, 0, 0).
                            movementVector = new Vector3(GameControllerSecond.RewiredInput.inputVarPlayerMovement.moveHorizontal, a, 1);
                            if (!canMoveForvard && movementVector.z > 0)
                            {
                                movementVector = new Vector3(movementVector.x, movementVector.y, 0);
                            }
                            
                            Player.MovementInput.Set(movementVector);
                        }
                        else
                        {
                            movementVector = new Vector3(GameControllerSecond.RewiredInput.inputVarPlayerMovement.moveHorizontal, a, GameControllerSecond.RewiredInput.inputVarPlayerMovement.moveVertical);
                            if (!canMoveForvard && movementVector.z > 0)
                            {
                                movementVector = new Vector3(movementVector.x, movementVector.y, 0);
                            }

                            Player.MovementInput.Set(movementVector);
                        }
                    }
                    else
                    {
                        // While movement is key-blocked the character stands still, but look input
                        // is still applied below.
                        Player.MovementInput.Set(Vector3.zero);
                    }

                    // Look input is reduced to its sign on each axis, so 0.3 becomes 1, -0.01
                    // becomes -1 and 0 stays 0; the stick or mouse magnitude is not passed on.
                    Player.LookInput.Set(new Vector2(
                            (GameControllerSecond.RewiredInput.inputVarDefault.lookHorizontal > 0 ? 1 : (GameControllerSecond.RewiredInput.inputVarDefault.lookHorizontal < 0 ? -1 : 0)),
                            (GameControllerSecond.RewiredInput.inputVarDefault.lookVertical > 0 ? 1 : (GameControllerSecond.RewiredInput.inputVarDefault.lookVertical < 0 ? -1 : 0))));

                    // With a buildable selected, the press places it when the preview is allowed.
                    // Any frame without the press re-enables the preview, which
                    // OnSucceded_PlaceObject turns off after a successful placement.
                    if (GameController.LocalPlayer.SelectedBuildable.Get())
                    {
                        if (GameControllerSecond.RewiredInput.inputVarDefault.interactDown)
                        {
                            if (Player.CanShowObjectPreview.Is(true))
                                Player.PlaceObject.Try();
                        }
                        else
                        {
                            Player.CanShowObjectPreview.Set(true);
                        }
                    }
                    else
                    {
                        // Without a buildable, the click goes to the normal interaction path.
                        ProcessInteraction();
                    }

                    // The jump key stands a crouched player up instead of jumping; it does nothing
                    // during a crouch animation, in a vehicle, or while the crane is enabled.
                    if (GameControllerSecond.RewiredInput.inputVarPlayerMovement.jumpDown && canJump && !KeyBlocker.IsKeyBlocked("Jump") && MonoSingleton<GameControllerSecond>.Instance.PlayerState1 != GameControllerSecond.PlayerState.Vehicle && !CrainManipulation.Instance.Enable)
                    {
                        if (Player.Crouch.Active)
                        {
                            Player.Crouch.TryStop();
                        }
                        else if (!MonoSingleton<GameControllerSecond>.Instance.DuringCrouchAnimation)
                        {
                            Player.Jump.TryStart();
                        }
                    }

                    // The camera switch is ignored while the jetpack is in use, while the view is
                    // locked, or while the "Change Camera" key is blocked.
                    if (GameControllerSecond.RewiredInput.inputVarDefault.changeCameraDown)
                    {
                        if (Jetpack.Instance == null || !Jetpack.Instance.use)
                        {
                            if (Player.ViewLocked.Is(false) && !KeyBlocker.IsKeyBlocked("Change Camera"))
                            {
                                GameControllerSecond.cameraTypeToggler.changeCamera();
                            }
                        }
                    }

                    // Running may start only when the player is grounded, not crouched and not
                    // already running.
                    bool b = Player.IsGrounded.Get() && !Player.Crouch.Active && !Player.Run.Active;

                    if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 !=
                        GameControllerSecond.PlayerState.Vehicle)
                    {
                        if (b)
                        {
                            // Running starts from sprint held with any movement, or from auto-run
                            // alone.
                            if (GameControllerSecond.RewiredInput.inputVarPlayerMovement.sprint.Get()
                                && ((!Mathf.Approximately(GameControllerSecond.RewiredInput.inputVarPlayerMovement.moveHorizontal,
                                    0f)) ||
                                    (!Mathf.Approximately(GameControllerSecond.RewiredInput.inputVarPlayerMovement.moveVertical,
                                        0f))))
                            {
                                Player.Run.TryStart();
                            }
                            else if (autoRunActive)
                            {
                                Player.Run.TryStart();
                            }
                        }

                        
                    }

                    // Without auto-run, running stops when sprint is released, when crouching, or
                    // when there is no movement input.
                    if (!autoRunActive)
                    {
                        if ((Player.Run.Active && !GameControllerSecond.RewiredInput.inputVarPlayerMovement.sprint.Get())
                            || Player.Crouch.Active ||
                            (Mathf.Approximately(GameControllerSecond.RewiredInput.inputVarPlayerMovement.moveHorizontal, 0f) &&
                                Mathf.Approximately(GameControllerSecond.RewiredInput.inputVarPlayerMovement.moveVertical, 0f)))
                        {
                            Player.Run.ForceStop();
                        }
                    }
                    

                    

                    // Attacks are tried alongside interaction: the held button tries a continuous
                    // attack on every frame, and the press frame also tries a single attack.
                    if (GameControllerSecond.RewiredInput.inputVarDefault.interact)
                    {
                        Player.AttackContinuously.Try();
                    }

                    if (GameControllerSecond.RewiredInput.inputVarDefault.interactDown)
                    {
                        Player.AttackOnce.Try();
                    }

                    

                    // Vehicle-only controls: reset and radar.
                    if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 ==
                        GameControllerSecond.PlayerState.Vehicle)
                    {
                        // The reset key resets a trailer only when the vehicle allows a reset, is
                        // not blocked, allows trailer resets and FindPositionVehicle returns 0 or
                        // more.
                        if (GameControllerSecond.RewiredInput.inputVarDefault.reset)
                        {
                            BaseVehicleEnabler currentVehicleEnabler = GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().CurrentVehicleEnabler;
                            if(currentVehicleEnabler.VehicleReset.CanResetVehicle && !currentVehicleEnabler.VehicleReset.Blocked)
                            {
                                int vehiclePosition = currentVehicleEnabler.VehicleReset.FindPositionVehicle();
                                if(currentVehicleEnabler.VehicleReset.CanResetTrailer && vehiclePosition >= 0)
                                {
                                    currentVehicleEnabler.VehicleReset.ResetTrailer(vehiclePosition);
                                }
                            }
                        }
                        // The radar toggles the sonar only in a rover, and only after the detector
                        // feature has been learned.
                        if (GameControllerSecond.RewiredInput.inputVarRover.radarDown)
                        {
                            if (GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().VelhicleType == OccupyVelhicleType.Rover)
                                if (detectorInRoverFeature.WasLearned)
                                    CrainManipulation.Instance.RPC.ToogleSonarRadar();
                        }
                    }
                }
                else
                {
                    // With the view locked outside a vehicle, both movement and look are zeroed so
                    // that the character stops.
                    Player.MovementInput.Set(Vector3.zero);
                    Player.LookInput.Set(Vector2.zero);
                }
            }

            // Crouch toggles outside vehicles, crane control, external touchscreens and the open
            // tablet; starting a crouch also blocks the tablet key for 1.5 seconds.
            if (GameControllerSecond.RewiredInput.inputVarPlayerMovement.crouchDown && !KeyBlocker.IsKeyBlocked("Crouch"))
            {
                if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 !=
                    GameControllerSecond.PlayerState.Vehicle && !CrainManipulation.Instance.Enable && Touchscreen.Instance.lastTouchscreen == null && !MonoSingleton<PlayerTouchscreen>.Instance.opened)
                {
                    if (!Player.Crouch.Active)
                    {
                        Player.Crouch.TryStart();
                        blockTablet = true;
                        StartCoroutine(UnlockTablet());
                    }
                    else
                        Player.Crouch.TryStop();
                }
            }
            else if (!PlayerAnimatorController.Instance.IsPickupAnimationActive)
            {
                // When the crouch key is not pressed or is blocked, the hotbar is checked instead,
                // unless a pickup animation is playing.
                TryPickItemFromHotbar();
            }
        }
        #endregion

        #region CANCLE WORK ON LAYER PANELS

        /// <summary>
        /// Called before switching tablet groups: when the last group has a null name, the master
        /// change panel is cancelled first.
        /// </summary>
        private static void DisableAdditionalWindow()
        {
            if (MonoSingleton<PlayerTouchscreen>.Instance.PipboyChangePanelGroup.GetLastGroup().Name == null)
            {
                GameControllerSecond.MasterChangePanel.OnCancel();
            }
        }

        #endregion

        #region AUTOWALK

        /// <summary>
        /// Clears both auto flags and fires OnSprintEnd. A running WaitForStaminaReplenish then
        /// finds autoWalkActive false and ends without turning auto-run back on.
        /// </summary>
        public void BlockAutoWalk()
        {
            autoRunActive = false;
            autoWalkActive = false;
            StopCoroutine(WaitForStaminaReplenish());
            OnSprintEnd?.Invoke();
        }

        /// <summary>
        /// Interactions stop auto-walk; this does nothing when auto-walk is off.
        /// </summary>
        void DisableAutoWalkWhenInteract()
        {
            if (autoWalkActive)
            {
                BlockAutoWalk();
            }
        }

        /// <summary>
        /// Polls every 0.05 seconds until stamina reaches 0.4 or auto-walk is turned off. For
        /// example, stamina rising from 0 to 0.41 sets autoRunActive, and the next ProcessInput
        /// restarts running.
        /// </summary>
        IEnumerator WaitForStaminaReplenish()
        {
            while (autoWalkActive && !(GameControllerSecond.helmetGUI.staminaValue.Get() >= 0.4f))
            {
                yield return new WaitForSeconds(0.05f);
            }

            if (autoWalkActive && GameControllerSecond.helmetGUI.staminaValue.Get() >= 0.4f)
            {
                autoRunActive = true;
            }
        }
        #endregion

        #region INTERACTION

        /// <summary>
        /// Starts on the frame of the press and, being async void, returns to ProcessInput at its
        /// first await; the rest runs on later frames. It either stores or drops the held pickable,
        /// picks up or ends the drag on a double click, or performs a single interaction after the
        /// 250 ms window.
        /// </summary>
        public async void InteractDown(IPickable selectedPickable)
        {
            // Guards against a second press starting another wait while the first one is still
            // counting.
            if (InWhileLoop)
                return;

            // Only the frame of the press starts an interaction.
            if (!GameControllerSecond.RewiredInput.inputVarDefault.interactDown)
                return;

            // When raycast interaction is not allowed, a press while holding a pickable (and not
            // building) stores it if it fits; otherwise the pickable is dropped with a "full
            // inventory" message, which is not shown for rocks.
            if (!MonoSingleton<GameControllerSecond>.Instance.RaycastManager.AllowInteraction)
            {
                if (selectedPickable != null &&
                    GameController.LocalPlayer.SelectedBuildable.Get() == null &&
                    GameController.DragableController.CurrentDragBuilderPart == null)
                {
                    if (selectedPickable.CanBeAdded)
                    {
                        selectedPickable.EndDragFunctionWrapWithoutDrop();
                        selectedPickable.doOnTimeEnd(Player);
                        // A drag type of -1 clears the drag animation after the item is stored.
                        PlayerAnimatorController.Instance.SetDragType(-1);
                        PlayerAnimatorController.Instance.IsRepicking = false;
                    }
                    else
                    {
                        if (!(selectedPickable is PickableRock))
                        {
                            Player.DragObject.TryStop();
                            selectedPickable.ShowFullInventoryMessage();
                        }
                    }
                }

                return;
            }

            RaycastData data = Player.RaycastData.Get();
            var usingJetpack = Jetpack.Instance != null && Jetpack.Instance.use;
            // An equipped tool stops all interaction. Another equipped item allows it only while
            // using the jetpack and only for objects the jetpack permits.
            if (FPManager.Instance.IsToolEquipped)
                return;

            if (Player.EquippedItem.Get() != null)
            {
                if (usingJetpack == false)
                    return;

                if (data == null || !Jetpack.Instance.IsInteractionWhileHavingEquippedJetpackPossible(data.InteractableObject))
                {
                    return;
                }
            }

            if (BlockInteraction)
                return;

            interactDownEnded = false;

            if (data != null)
            {// blockable interactions
                // Blocked interactions are reported to the object and end here.
                if (data.InteractableObject is IBlockableInteraction interactable)
                {
                    if (interactable.IsInteractionBlocked())
                    {
                        interactable.OnInteractionBlocked();
                        return;
                    }
                }
            }

            // Start draging
            if (data != null && data.ObjectIsDragable)
            {
                // Within interaction range, helmets and simple items are picked up at once; other
                // draggables are stored in RaycastDataToUse and start their drag animation, except
                // pickables with animations turned off.
                if (data.HitInfo.distance < MonoSingleton<GameControllerSecond>.Instance.RaycastManager.InteractableRayDistance)
                {
                    if (data.InteractableObject is HelmetPickup || data.InteractableObject is SimpleItemPickup)
                    {
                        DisableAutoWalkWhenInteract();
                        data.InteractableObject.OnInteract(Player);
                        return;
                    }
                    else
                    {
                        RaycastDataToUse = data;
                        if (!(data.InteractableObject is IPickable) || (data.InteractableObject as IPickable).PlayAnimation)
                            PlayerAnimatorController.Instance.SetDragType(data.InteractableObject.AsDraggable().GetDragId());
                    }
                }
            }

            // The timer adds real elapsed milliseconds after each 10 ms delay. With frames of
            // about 16 ms, roughly 16 passes reach the 250 ms limit, and slow frames use the
            // window up faster.
            int timer = 0;
            InWhileLoop = true;
            bool doubleClick = false;

            while (timer < doubleClickWaitTime)
            {
                // Elevator buttons skip the double-click wait completely.
                if (data != null && data.InteractableObject != null && data.InteractableObject is TestElevatorButton)
                    break;

                // A double click or quick pickup during the window counts, except when the target
                // is a pickable with animations turned off.
                if (GameControllerSecond.RewiredInput.inputVarDefault.doubleClick || GameControllerSecond.RewiredInput.inputVarPlayerMovement.quickPickup)
                {
                    if (!data || !data.InteractableObject || !(data.InteractableObject is IPickable) || (data.InteractableObject as IPickable).PlayAnimation)
                    {
                        doubleClick = true;
                    }
                }

                // A double click with no rock held and no build in progress ends the current drag,
                // then either picks up the targeted draggable or ends the interaction with the
                // target. Every branch resets the drag type, force-stops the drag and clears
                // InWhileLoop before returning.
                if (doubleClick &&
                    !(selectedPickable is PickableRock)
                    && GameController.DragableController.CurrentDragBuilderPart == null
                    && GameController.LocalPlayer.SelectedBuildable.Get() == null)
                {
                    DragableObject iDragableObject = Player.SelectedDragableObject.Get();

                    if (selectedPickable != null)
                    {
                        selectedPickable.EndDragFunctionWrap();
                    }
                    else if (iDragableObject != null)
                    {
                        iDragableObject.EndDragFunctionWrap();
                    }

                    if (data)
                    {
                        if (data.ObjectIsDragable)
                        {
                            // When the pickup cannot be completed, the drag is reset and the
                            // method returns without interacting.
                            if (data.InteractableObject.AsDraggable().CheckIfPossibleDoOnTimeEnd(Player))
                            {
                                // Layers, gravity and the rigidbody are prepared in this order
                                // before doOnTimeEnd takes the object.
                                data.InteractableObject.AsDraggable().CacheLayersOutside();
                                data.InteractableObject.AsDraggable().EnableGravity();
                                data.InteractableObject.AsDraggable().CacheRigidbody();
                                data.InteractableObject.AsDraggable().doOnTimeEnd(Player);
                            }
                            else
                            {
                                PlayerAnimatorController.Instance.SetDragType(-1);
                                Player.DragObject.ForceStop();

                                InWhileLoop = false;
                                interactDownEnded = true;
                                return;
                            }
                        }
                        else if (data.InteractableObject != null)
                        {
                            data.InteractableObject.OnInteractEnd(Player);
                        }
                    }

                    PlayerAnimatorController.Instance.SetDragType(-1);
                    Player.DragObject.ForceStop();

                    InWhileLoop = false;
                    interactDownEnded = true;
                    return;
                }

                // Measures each delay so that the timer reflects real time rather than the
                // requested 10 ms.
                Stopwatch stopWatch = Stopwatch.StartNew();

                await Task.Delay(10);

                timer += (int)stopWatch.ElapsedMilliseconds;
            }

            // The window has run out without a double click, or was skipped for an elevator
            // button.
            InWhileLoop = false;

            DragableObject selectedDragable = null;

            // The selected draggable is only looked up when no pickable is held; the cable branch
            // below relies on it.
            if (selectedPickable == null)
            {
                selectedDragable = GameController.LocalPlayer.SelectedDragableObject.Get();
            }


            // Onel croud click
            if (data != null && selectedPickable != null &&
                GameController.LocalPlayer.SelectedBuildable.Get() == null &&
                GameController.DragableController.CurrentDragBuilderPart == null)
            {


                // With an item held and a target hit, a plant aimed at a plant spot is left for
                // the player to drop by hand. A rocket launcher supply goes straight into the
                // supplier, and a DragBuilder without animation ends the method; anything else
                // stores or drops the held item.
                if (data.InteractableObject is PlaceForPlant && selectedPickable is PlantItemPickup)
                {
                    // let player drop plant manualy on ground
                }
                else if (data.InteractableObject is RocketLauncherSupplier && Player.SelectedDragableObject.Get().TryGetComponent<IRocketLauncherSupply>(out _))
                {
                    DisableAutoWalkWhenInteract();
                    data.InteractableObject.OnInteract(Player);
                    return;
                }
                else if (data.InteractableObject is DragBuilder && !(data.InteractableObject as DragBuilder).PlayAnimation)
                {
                    return;
                }
                else
                {
                    if (data.ObjectIsDragable && !data.ObjectIsCable)
                    {
                        // Marks a repick when the target can be dragged and is not a cable.
                        PlayerAnimatorController.Instance.IsRepicking = true;
                    }

                    // DragBuilder parts are never stored in the inventory and never show the "full
                    // inventory" message.
                    bool isDragBuilderPart = selectedPickable is DragBuilderPart;

                    if (selectedPickable.CanBeAdded && !isDragBuilderPart)
                    {
                        selectedPickable.EndDragFunctionWrapWithoutDrop();
                        selectedPickable.doOnTimeEnd(Player);
                    }
                    else
                    {
                        Player.DragObject.TryStop();

                        if (!(selectedPickable is PickableRock) && !isDragBuilderPart)
                        {
                            selectedPickable.ShowFullInventoryMessage();
                        }

                    }
                }

                // The following InteractOnce uses this data only when the target is interactable.
                RaycastDataToUse = data.ObjectIsInteractable ? data : null;


                // InteractOnce is always tried first. If it fails (and no rock is held), or a
                // non-plant is aimed at a plant spot, the drag animation is reset; otherwise
                // interaction stays blocked until the callback passed to
                // ExecuteAfter.HoldObjectState clears BlockInteraction.
                if (!Player.InteractOnce.Try() && !(selectedPickable is PickableRock) || (!(selectedPickable is PlantItemPickup) && data != null && data.ObjectIsPlaceForPlant))
                {
                    PlayerAnimatorController.Instance.SetDragType(-1);
                    PlayerAnimatorController.Instance.IsRepicking = false;
                }
                else
                {
                    BlockInteraction = true;
                    Action callback = () => BlockInteraction = false;
                    ExecuteAfter.HoldObjectState(callback);
                }

                interactDownEnded = true;
                return;
            }
            
            
            else if (data != null && selectedDragable != null && selectedDragable is IDragCable && GameController.LocalPlayer.SelectedBuildable.Get() == null && GameController.DragableController.CurrentDragBuilderPart == null)
            {
                // Holding a cable while aiming at a DragBuilder: without animation the method ends
                // here; otherwise the cable drag stops and the single-click path below runs.
                if (data.InteractableObject is DragBuilder)
                {
                    if (!(data.InteractableObject as DragBuilder).PlayAnimation)
                        return;

                    Player.DragObject.TryStop();
                }
            }

            // A plain single click stops auto-walk and tries one interaction with the target, with
            // RaycastDataToUse set only for interactable targets; with no target, RaycastDataToUse
            // is cleared.
            if (!doubleClick)
            {
                if (data != null)
                {
                    RaycastDataToUse = data.ObjectIsInteractable ? data : null;

                    DisableAutoWalkWhenInteract();
                    Player.InteractOnce.Try();
                }
                else
                {
                    RaycastDataToUse = null;
                }
            }

            interactDownEnded = true;
        }
        
        /// <summary>
        /// Runs each frame when no buildable is selected. It keeps BlockInteraction in step with
        /// pickup and hold state, starts InteractDown when not blocked, and forwards the examine,
        /// held-interact and release inputs.
        /// </summary>
        void ProcessInteraction()
        {
            IPickable selectedPickable = GameController.LocalPlayer.SelectedPickable.Get();

            // The !BlockInteraction check keeps a new condition from being registered on every
            // frame of the same pickup animation.
            if (PlayerAnimatorController.Instance.IsPickupAnimationActive && !BlockInteraction)
            {
                BlockInteraction = true;
                Func<bool> callback = () => !PlayerAnimatorController.Instance.IsPickupAnimationActive;
                Action onCompleted = () => BlockInteraction = false;
                // BlockInteraction is cleared through ExecuteAfter once the condition reports the
                // pickup animation as finished.
                ExecuteAfter.Condition(callback, onCompleted);
            }
            else if (selectedPickable == null &&
                     Player.SelectedDragableObject.Get() == null &&
                     !Player.DragObject.Active && !Player.DragObjectAnimation.Active &&
                     !PlayerAnimatorController.Instance.IsHoldAnimationActive &&
                     BlockInteraction)
            {
                // A block left over when nothing is held, dragged or animating is cleared so that
                // interaction can resume.
                BlockInteraction = false;
            }

            if (!BlockInteraction)
            {
                InteractDown(selectedPickable);
            }

            if (GameControllerSecond.RewiredInput.inputVarPlayerMovement.konwledge)
            {
                Player.ExamineOnce.Try();
            }

            // Mirrors the held interact button every frame, so it reads false as soon as the
            // button is released.
            Player.InteractContinuously.Set(GameControllerSecond.RewiredInput.inputVarDefault.interact);

            if (GameControllerSecond.RewiredInput.inputVarDefault.interactUp)
            {
                Player.InteractOnceEnd.Try();
            }
        }


        #region SIT

        /// <summary>
        /// Stands a sitting player up: the sit animation and the idle sit stop at once; after 2
        /// seconds the sit activity stops, the camera is reloaded and the player movement input map
        /// is restored.
        /// </summary>
        IEnumerator WaitBeforeEnablingInput()
        {
            PlayerAnimatorController.Instance.SetSit(false);
            Player.SitIdle.TryStop();
            yield return new WaitForSeconds(2f);
            Player.Sit.TryStop();
            PlayerAnimatorController.Instance.LoadCamera();
            GameControllerSecond.RewiredInput.setPlayerMovementInput();
        }
        #endregion

        #endregion

        #region PLAYER TOUCHSCREEN

        /// <summary>
        /// Lifts the tablet block that a crouch start set 1.5 seconds earlier.
        /// </summary>
        IEnumerator UnlockTablet()
        {
            yield return new WaitForSeconds(1.5f);
            blockTablet = false;
        }

        /// <summary>
        /// Opens the tablet at the named group under the same drag, buildable and camera rules as
        /// the tablet key; when the tablet is already open it hides it instead. It does nothing in
        /// a vehicle, while the touchscreen is blocked or while a first-person swap is pending, and
        /// needs playerAnimator, which is set in Init.
        /// </summary>
        public void OpenTabletAtSection(string sectionToShow)
        {
            AnimatorStateInfo stateInfo = playerAnimator.GetCurrentAnimatorStateInfo(0);
            if (MonoSingleton<Touchscreen>.Instance.IsBlocked ||
                FPManager.Instance.IsWaitingToSwap)
                return;

            if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 != GameControllerSecond.PlayerState.Vehicle)
            {
                if (GameController.LocalPlayer.SelectedDragableObject.Get() == null ||
                    GameController.LocalPlayer.DragObject.TryStop())
                {
                    if (GameController.LocalPlayer.SelectedBuildable.Get())
                    {
                        GameController.LocalPlayer.SelectedBuildable.Set(null);
                    }

                    if (GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
                    {
                        GameControllerSecond.cameraTypeToggler.changeCamera();
                    }

                    if (MonoSingleton<PlayerTouchscreen>.Instance.opened)
                    {
                        MonoSingleton<PlayerTouchscreen>.Instance.Hide();
                    }
                    else if (stateInfo.IsName("Locomotion") &&
                             !playerAnimator.GetBool(Keys.PlayerAnimatorKeys.JUMP) && playerAnimator.GetBool(Keys.PlayerAnimatorKeys.GROUNDED)
                             && !blockTablet)
                    {
                        MonoSingleton<PlayerTouchscreen>.Instance.Show();
                        MonoSingleton<PlayerTouchscreen>.Instance.PipboyChangePanelGroup.EnableGroup(sectionToShow);
                    }
                    else if (stateInfo.IsName("LocomotionCrouched"))
                    {
                        // When crouched, the player stands up and the group opens one second
                        // later, but only if the player is no longer crouching by then.
                        Player.Crouch.TryStop();
                        StartCoroutine(PlayerTouchscreenShow(1, sectionToShow));
                    }
                }
            }
        }

        /// <summary>
        /// Opens the tablet at the "TechBoards" group.
        /// </summary>
        public void OpenTabletAtTechBoardSection()
        {
            OpenTabletAtSection("TechBoards");
        }

        /// <summary>
        /// True only when the tablet can change, no external touchscreen is in use unless the
        /// tablet is already open, and neither the crane, flight nor a touchscreen block is active.
        /// </summary>
        bool CanOpenSection()
        {
            if (MonoSingleton<PlayerTouchscreen>.Instance.canChange &&
                (Touchscreen.Instance.lastTouchscreen == null ||
                MonoSingleton<PlayerTouchscreen>.Instance.opened) &&
                !CrainManipulation.Instance.Enable && !Player.Fly.Active &&
                !MonoSingleton<Touchscreen>.Instance.IsBlocked)
                return true;
            return false;
        }
        #endregion

        #region HOTBAR

        /// <summary>
        /// Skips hotbar picks while InteractDown is still waiting for a double click or while
        /// BlockHotbar is set.
        /// </summary>
        public void TryPickItemFromHotbar()
        {
            if (InWhileLoop || blockHotbar)
                return;

            GameControllerSecond.hotbar.TryPickItemFromHotbar();
        }
        #endregion


        #region PANEL COROUTINES

        /// <summary>
        /// Opens the given group after the delay, unless the player has crouched again in the
        /// meantime.
        /// </summary>
        IEnumerator PlayerTouchscreenShow(float delay, string sectionToShow)
        {
            yield return new WaitForSeconds(delay);
            if (!Player.Crouch.Active)
            {
                MonoSingleton<PlayerTouchscreen>.Instance.Show();
                MonoSingleton<PlayerTouchscreen>.Instance.PipboyChangePanelGroup.EnableGroup(sectionToShow);
            }
        }

        /// <summary>
        /// Overload without a group, used after the crouch-to-stand delay of the tablet key; it
        /// shows the tablet only when the player is not crouching.
        /// </summary>
        void PlayerTouchscreenShow()
        {
            if (!Player.Crouch.Active)
            {
                MonoSingleton<PlayerTouchscreen>.Instance.Show();
            }
        }
        #endregion

        /// <summary>
        /// Hides the object preview after a successful placement; ProcessInput re-enables it on the
        /// next frame without an interact press.
        /// </summary>
        void OnSucceded_PlaceObject()
        {
            Player.CanShowObjectPreview.Set(false);
        }

        /// <summary>
        /// Only OnCancel is cleared; OnCancelCopy, the other static events and BlockInteraction
        /// keep their values.
        /// </summary>
        void OnDestroy()
        {
            OnCancel = null;
        }

        /// <summary>
        /// Waits 0.6 seconds so that standing up from a crouch can progress before the tablet is
        /// shown.
        /// </summary>
        IEnumerator OpenPanelAfterActivity()
        {
            yield return new WaitForSeconds(0.6f);
            PlayerTouchscreenShow();
        }
    }

   
}
