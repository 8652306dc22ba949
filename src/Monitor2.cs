/*
 * Turns a world-space monitor into an interactable touchscreen. When the player looks at it, the
 * raycast callbacks show a crosshair prompt. OnInteract runs a chain of guards, then moves the
 * camera onto the screen, hides the player model and helmet canvases, and marks the monitor as
 * open. back/ChangeState undo those steps and fire the exit events. EnablePanel, DisablePanel and
 * ChangeStateOnOpen switch the screen's canvases and panels on or off. RemoteUse lends the screen
 * canvas to another panel and BackFromRemoteUse returns it, with ChangeState routing to
 * BackFromRemoteUse while a remote session is active. The flags isOpen, isRemoteOpen,
 * duringInteraction and blockInteraction carry state between these calls.
 */
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.Minimap;
using Evlemex.OccupyMars.UI.ChangePanel;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.Utils;
using Evlemex.OccupyMars.Utils.Keys;
using UltimateSurvival;
using UltimateSurvival.Building;
using static UltimateSurvival.GUISystem.MessageForPlayer;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Monitor2 : InteractableObject
{
    /// <summary>
    /// Callback stored by RemoteUse and called once by BackFromRemoteUse, after the canvas is back
    /// in place and before the owning panel is told to stop.
    /// </summary>
    public delegate void OnRemoteUsePanelEnd();
    
    /// <summary>
    /// Invoked at the end of a successful OnInteract; DoOnExit is invoked near the end of a
    /// non-remote ChangeState.
    /// </summary>
    public UnityEvent DoOnInteract;
    public UnityEvent DoOnExit;
    
    /// <summary>
    /// The screen's raycaster. Its enabled flag, its sibling Canvas and its transform are all
    /// changed here, and RemoteUse reparents the raycaster's transform.
    /// </summary>
    public GraphicRaycaster canvasToEnableRaycast;
    public ChangePanel changePanelToEnable;
    [SerializeField] private ChangePanelGroup changePanelGroupToEnable;
    /// <summary>
    /// Name passed to EnableGroup and GetGroup on the group above.
    /// </summary>
    [SerializeField] private string changePanelGroupToEnableName;
    /// <summary>
    /// FOV, touchscreenTransition and touchscreenAngles are handed to Touchscreen.enableCamera
    /// together with this transform when interaction starts.
    /// </summary>
    public float FOV = 60f;
    public Vector3 touchscreenTransition = new Vector3(0f, 0f, 0.4f);
    public Vector3 touchscreenAngles = new Vector3(0f, 180f, 0f);
    /// <summary>
    /// Only consulted when canvasToSwitchDisable is not set; it then hides or shows the raycaster's
    /// Canvas component instead.
    /// </summary>
    public bool hideNotUseCanvas = true;

    [SerializeField] protected DoorState doorStateToShowPanel = DoorState.CLOSE;
    /// <summary>
    /// Applied as the canvas's local scale while it is parented under the remote target in
    /// RemoteUse.
    /// </summary>
    [SerializeField] private Vector3 remotePanelScale = new Vector3(0f, 0f, 0f);
    
    /// <summary>
    /// Exposed to other classes read-only through DisableLightOnUse.
    /// </summary>
    [SerializeField] private bool disableLightOnUse = true;
    [SerializeField] private KeyTranslation customInteractionText = KeyTranslation.Use;

    /// <summary>
    /// isOpen is set by OnInteract and RemoteUse and cleared by ChangeState, BackFromRemoteUse and
    /// ChangeStateOnOpen(true). While it is set, OnInteract returns early and DisablePanel does
    /// nothing; isRemoteOpen makes ChangeState take the remote-return path.
    /// </summary>
    private bool isOpen, isRemoteOpen;

    public ChangePanelGroup ChangePanelGroupToEnable => changePanelGroupToEnable;

    public bool DisableLightOnUse { get => disableLightOnUse; private set => disableLightOnUse = value; }

    public GameObject canvasToSwitchEnable;
    public GameObject canvasToSwitchDisable;
    public Door door;

    /// <summary>
    /// Snapshot of the canvas's parent and local transform, taken in RemoteUse and written back in
    /// BackFromRemoteUse, so it only has meaning after RemoteUse has run.
    /// </summary>
    private Transform remotePanelStartParent;
    private Vector3 remotePanelStartPosition, remotePanelStartScale;
    private Quaternion remotePanelStartRotation;
    private BasePanel basePanel;
    private OnRemoteUsePanelEnd onRemoteUsePanelEnd;
    
    /// <summary>
    /// Raised for three seconds by RetoggleWithDelay. It blocks OnInteract and shows the crosshair
    /// prompt in its non-interactable state.
    /// </summary>
    private bool blockInteraction = false;
    
    /// <summary>
    /// Cast to int to index GameController.Crossair.listOfMessages, so the enum order must match
    /// that list.
    /// </summary>
    [SerializeField] private CrossairType crossairType = CrossairType.USE_MONITOR;

    /// <summary>
    /// True from a successful OnInteract until a non-remote ChangeState; while set, OnRaycastEnd
    /// leaves the prompt and base raycast state untouched.
    /// </summary>
    protected bool duringInteraction;

    /// <summary>
    /// Returns true when no door is linked. It returns false while the door animates. Otherwise it
    /// requires the door's state to match doorStateToShowPanel unless that is NOT_IMPORTANT.
    /// Example: CLOSE required and door.Open true gives false.
    /// </summary>
    protected bool CheckDoorCondition()
    {
        if (!door)
        {
            return true;
        }
        else
        {
            if (door.inAnimation)
            {
                return false;
            }

            if (doorStateToShowPanel != DoorState.NOT_IMPORTANT)
            {

                if (doorStateToShowPanel == DoorState.CLOSE && door.Open)
                {
                    return false;
                }

                if (doorStateToShowPanel == DoorState.OPEN && !door.Open)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Puts the screen into its idle look: the in-use canvas is off and the idle canvas is on. When
    /// there is no idle canvas, the raycaster's Canvas is hidden instead, if hideNotUseCanvas is
    /// set.
    /// </summary>
    public void Start()
    {
        if (canvasToSwitchEnable != null)
        {
            canvasToSwitchEnable.SetActive(false);
        }

        if (canvasToSwitchDisable != null)
        {
            canvasToSwitchDisable.SetActive(true);
        }
        else
        {
            if (hideNotUseCanvas && canvasToEnableRaycast
                && canvasToEnableRaycast.TryGetComponent(out Canvas c))
            {
                c.enabled = false;
            }
        }
    }

    /// <summary>
    /// Guards run in order and the first match returns. Blocked touchscreen or cooldown, a held
    /// tool (the only case that tells the player why), dragging or sitting, a vehicle other than
    /// the truck, the door condition, an already open screen, then jumping or being airborne
    /// outside the truck. After the guards pass, the sound, camera move, flags and model hiding
    /// happen before the events fire.
    /// </summary>
    public override void OnInteract(PlayerEventHandler player)
    {
        if (Touchscreen.Instance.IsBlocked || blockInteraction)
        {
            return;
        }
        else if (FPManager.Instance.IsToolEquipped)
        {
            NotificationController.Instance.PushConsoleMessage(Language.Get(KeyTranslation.ToolInHandWarning), Values.NotificationValue.LOW_PRIORITY);
            return;
        }
        else if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active || GameController.LocalPlayer.Sit.Active)
        {
            return;
        }
        else if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle && GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().VelhicleType != OccupyVelhicleType.MarsTruck)
        {
            return;
        }
        else if (!CheckDoorCondition())
        {
            return;
        }
        else if (isOpen)
        {
            return;
        }
        else if (GameController.LocalPlayer.Jump.Active || (!GameController.LocalPlayer.GetComponent<PlayerAnimationController>().anim.GetBool(Keys.PlayerAnimatorKeys.GROUNDED) && GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().VelhicleType != OccupyVelhicleType.MarsTruck))
        {
            return;
        }

        GameControllerSecond.TargetManager.HideAllTargets();
        
        
        
        SoundManager.Instance.PlayClip(SoundManager.Instance.interfaceSounds, SoundManager.Instance.interfaceClips, 5, false );
        Touchscreen.Instance.enableCamera(transform, this.touchscreenTransition,  this.touchscreenAngles, this.gameObject, Values.TouchscreenValue.SHOW_TIME, FOV);
        isOpen = true;
        // Cleared here and set back to true in ChangeState.
        PlayerTouchscreen.Instance.canChange = false;

        GameControllerSecond.helmetGUI.HelmetAllViews.EnableCanvases(false);
        player.GetComponent<PlayerAnimationController>().anim.GetComponent<PlayerAnimatorController>().DisablePlayerModel();

        this.DoOnInteract.Invoke();

        InvokeOnInteractEvent();
        
        duringInteraction = true;
    }

    /// <summary>
    /// The base always receives true. Prompt interactivity is decided here instead, from
    /// allowInteraction and the cooldown. Unlike OnRaycastUpdate, this also waits out an active
    /// opening animation.
    /// </summary>
    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
        {
            return;
        }
        
        if (PlayerAnimatorController.Instance.IsOpeningAnimationActive)
        {
            return;
        }
        
        if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle && GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().VelhicleType != OccupyVelhicleType.MarsTruck)
        {
            return;
        }
        
        if (!CheckDoorCondition())
        {
            return;
        }

        base.OnRaycastStart(player, true);

        GameController.Crossair.listOfMessages[((int) this.crossairType)].Toggle(true, (allowInteraction
                                                                                        && !blockInteraction)
                                                                                      );
        // The prompt text is re-set on every start and update, so changing customInteractionText
        // takes effect on the next raycast.
        GameController.Crossair.listOfMessages[((int) this.crossairType)].SetText(Language.Get(customInteractionText));
    }

    public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
        {
            return;
        }
        
        if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle && GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().VelhicleType != OccupyVelhicleType.MarsTruck)
        {
            return;
        }
        
        if (!CheckDoorCondition())
        {
            return;
        }

        base.OnRaycastUpdate(player, true);

        GameController.Crossair.listOfMessages[((int) this.crossairType)].Toggle(true, (allowInteraction
                                                                                         && !blockInteraction)
        );
        GameController.Crossair.listOfMessages[((int) this.crossairType)].SetText(Language.Get(customInteractionText));
    }

    /// <summary>
    /// The door condition is not checked here, so the prompt is still cleared after the door
    /// changes state. It is only kept while the player is using the screen.
    /// </summary>
    public override void OnRaycastEnd(PlayerEventHandler player)
    {
        if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle && GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().VelhicleType != OccupyVelhicleType.MarsTruck)
        {
            return;
        }
        
        if (duringInteraction)
        {
            return;
        }

        base.OnRaycastEnd(player);

        GameController.Crossair.listOfMessages[((int) this.crossairType)].Toggle(false, false);
        GameController.Crossair.listOfMessages[((int) this.crossairType)].SetText("");
    }

    /// <summary>
    /// Shows the in-use canvas and hides the idle one, or re-enables the raycaster's Canvas when
    /// there is no idle canvas. It then enables the single panel and/or the named group.
    /// </summary>
    public void EnablePanel(bool allowInteraction)
    {
        if (canvasToEnableRaycast)
        {
            canvasToEnableRaycast.enabled = true;
            
            if (canvasToSwitchEnable != null)
            {
                canvasToSwitchEnable.SetActive(true);
            }

            if (canvasToSwitchDisable != null)
            {
                canvasToSwitchDisable?.SetActive(false);
            }
            else
            {
                if (hideNotUseCanvas && canvasToEnableRaycast.GetComponent<Canvas>())
                {
                    canvasToEnableRaycast.GetComponent<Canvas>().enabled = true;
                }
            }
        }

        if (changePanelToEnable)
        {
            changePanelToEnable.Enable(true);
        }

        if (ChangePanelGroupToEnable)
        {
            ChangePanelGroupToEnable.EnableGroup(changePanelGroupToEnableName);
        }
    }


    /// <summary>
    /// Mirror of EnablePanel. It is skipped entirely while the player's own touchscreen is opened
    /// or while this monitor is open, so an active session keeps its panels.
    /// </summary>
    public void DisablePanel()
    {
        if (PlayerTouchscreen.Instance.opened)
        {
            return;
        }

        if (!isOpen)
        {
            if (canvasToSwitchEnable != null)
            {
                canvasToSwitchEnable.SetActive(false);
            }

            if (canvasToSwitchDisable != null)
            {
                canvasToSwitchDisable.SetActive(true);
            }
            else
            {
                if (hideNotUseCanvas && canvasToEnableRaycast != null
                                     && canvasToEnableRaycast.TryGetComponent(out Canvas c))
                {
                    c.enabled = false;
                }
            }

            if (changePanelToEnable)
            {
                changePanelToEnable.Disable(true);
            }

            if (ChangePanelGroupToEnable)
            {
                ChangePanelGroupToEnable.DisableLastGroup();
            }
        }
    }

    /// <summary>
    /// Ignored while the touchscreen is blocked; otherwise it closes through ChangeState.
    /// </summary>
    public void back()
    {
        if (Touchscreen.Instance.IsBlocked)
        {
            return;
        }

        ChangeState();
    }

    /// <summary>
    /// Each call starts its own coroutine, so overlapping calls let the earliest one clear
    /// blockInteraction.
    /// </summary>
    public void ReactivateWithDelay()
    {
        StartCoroutine(RetoggleWithDelay());
    }

    private IEnumerator RetoggleWithDelay()
    {
        blockInteraction = true;
        yield return new WaitForSeconds(3f);
        blockInteraction = false;
    }

    /// <summary>
    /// During a remote session, only the canvas is returned: duringInteraction, the camera and the
    /// player model are left as they are. Otherwise the player model, flags, targets and helmet
    /// canvases are restored and the camera is released before the exit events fire, which reverses
    /// OnInteract.
    /// </summary>
    public void ChangeState()
    {
        if (isRemoteOpen)
        {
            BackFromRemoteUse();
            return;
        }

        duringInteraction = false;

        if (GameControllerSecond.Instance)
        {
            GameControllerSecond.Instance.InsideAreaController.ResetPlayerTriggerAreasCounter();
        }
        GameController.LocalPlayer.GetComponent<PlayerAnimationController>().anim.GetComponent<PlayerAnimatorController>().EnablePlayerModel();
        
        isOpen = false;
        PlayerTouchscreen.Instance.canChange = true;
        
        GameControllerSecond.TargetManager.ShowAllTargets();
        
        GameControllerSecond.helmetGUI.HelmetAllViews.RefreshAllViewCanvases();
        Touchscreen.Instance.disableCamera();

        DoOnExit.Invoke();

        InvokeOnInteractEndEvent();
    }

    /// <summary>
    /// true hides the screen canvas and the idle canvas and clears isOpen; false re-enables the
    /// panels, the canvas and the idle canvas.
    /// </summary>
    public void ChangeStateOnOpen(bool opening)
    {
        if (opening)
        {
            isOpen = false;
            if (canvasToEnableRaycast.GetComponent<Canvas>())
            {
                canvasToEnableRaycast.GetComponent<Canvas>().enabled = false;
            }

            if (canvasToSwitchDisable)
            {
                canvasToSwitchDisable.SetActive(false);
            }
        }
        else
        {
            if (changePanelToEnable)
            {
                changePanelToEnable.Enable(true);
            }

            if (ChangePanelGroupToEnable)
            {
                ChangePanelGroupToEnable.EnableGroup(changePanelGroupToEnableName);
            }

            if (canvasToEnableRaycast.GetComponent<Canvas>())
            {
                canvasToEnableRaycast.GetComponent<Canvas>().enabled = true;
            }

            if (canvasToSwitchDisable)
            {
                canvasToSwitchDisable.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Saves the canvas's parent and local transform before moving it, so that BackFromRemoteUse
    /// can restore them. The canvas is then placed at the target's origin with no rotation and
    /// remotePanelScale. Setting both flags stops OnInteract from opening the monitor locally and
    /// makes ChangeState return the canvas.
    /// </summary>
    public void RemoteUse(RectTransform whereToMove, BasePanel basePanel, OnRemoteUsePanelEnd onRemoteUsePanelEnd)
    {
        this.basePanel = basePanel;
        this.onRemoteUsePanelEnd = onRemoteUsePanelEnd;
        
        remotePanelStartRotation = canvasToEnableRaycast.transform.localRotation;
        remotePanelStartPosition = canvasToEnableRaycast.transform.localPosition;
        remotePanelStartScale = canvasToEnableRaycast.transform.localScale;

        remotePanelStartParent = canvasToEnableRaycast.transform.parent;

        canvasToEnableRaycast.transform.parent = whereToMove.transform;
        canvasToEnableRaycast.transform.localPosition = Vector3.zero;
        canvasToEnableRaycast.transform.localRotation = Quaternion.identity;
        canvasToEnableRaycast.transform.localScale = remotePanelScale;

        canvasToEnableRaycast.enabled = true;
        canvasToSwitchEnable.SetActive(true);

        this.isOpen = true;
        this.isRemoteOpen = true;
    }

    /// <summary>
    /// Restores the saved transform and hides the canvas, clears both flags, then notifies the
    /// callback before the owning panel.
    /// </summary>
    public void BackFromRemoteUse()
    {
        canvasToEnableRaycast.transform.parent = this.remotePanelStartParent;
        canvasToEnableRaycast.transform.localPosition = this.remotePanelStartPosition;
        canvasToEnableRaycast.transform.localRotation = this.remotePanelStartRotation;
        canvasToEnableRaycast.transform.localScale = this.remotePanelStartScale;

        canvasToEnableRaycast.enabled = false;
        canvasToSwitchEnable.SetActive(false);

        this.isOpen = false;
        this.isRemoteOpen = false;
        
        if (onRemoteUsePanelEnd != null)
        {
            onRemoteUsePanelEnd();
        }
        
        basePanel.StopUseRemotePanel();
    }

    /// <summary>
    /// A single panel takes precedence over the group; null means neither is assigned.
    /// </summary>
    public ChangePanelGroup.GroupElement GetRemoteGroup()
    {
        if (changePanelToEnable)
        {
            return new ChangePanelGroup.GroupElement(changePanelToEnable);
        }
        if (ChangePanelGroupToEnable)
        {
            return ChangePanelGroupToEnable.GetGroup(changePanelGroupToEnableName);
        }
        return null;
    }

    /// <summary>
    /// Lets the prompt appear while a tool is held, so that OnInteract can push its tool-in-hand
    /// warning.
    /// </summary>
    public override bool CanRaycastWithToolInHand => true;

    /// <summary>
    /// OPEN and CLOSE require that door state, and NOT_IMPORTANT accepts either; CheckDoorCondition
    /// reads it.
    /// </summary>
    protected enum DoorState
    {
        OPEN,
        CLOSE,
        NOT_IMPORTANT,
    }
}
