/*
 * Drives the local player's Animator from gameplay state and exposes animation commands that other
 * systems call. In Start it subscribes to the player's jump, crouch and respawn activities and to
 * camera changes, and turns them into animator parameters. Public methods cover sitting, lying,
 * object pickup and drag, doors, levers and helmets. During the IK pass it blends hands, elbow
 * hints and look-at toward the assigned transforms, with separate first-person and third-person
 * weights. Helmet actions run in stages: RemoveHelmet or PutOnHelmet locks movement, refills three
 * callback slots and fires a trigger, and later calls to OnHelmetTake, OnHelmetChange and
 * OnHelmetRemove run whatever was queued.
 */
using Cinemachine;
using UnityEngine.Serialization;
using PlayerProfile;
using static Evlemex.OccupyMars.GameSettings.Values;
using Evlemex.OccupyMars.Managers.Audio;
using Evlemex.OccupyMars.Managers.Audio.Player;
using Evlemex.OccupyMars.Player;
using Evlemex.OccupyMars.Utils.Keys;
using System;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Events;
using PlayerAnimatorKeys = Evlemex.OccupyMars.Utils.Keys.Keys.PlayerAnimatorKeys;

public class PlayerAnimatorController : MonoBehaviour
{
    [SerializeField] private FacePartsChanger faceParts;
    [SerializeField] private ActorProfileUpdater profileUpdater;

    /// <summary>
    /// In the first-person IK branch this scales the animator's IK hands weight before it feeds the
    /// right-hand weights.
    /// </summary>
    public float IKHandsWeightMultiplier = 1f;
    /// <summary>
    /// Used unscaled as both the left-hand position weight and the left-hand rotation weight in the
    /// first-person IK branch.
    /// </summary>
    public float IKHandsWeightMultiplierL = 1f;

    /// <summary>
    /// In the third-person look-at branch this scales the IK hands weight, which then scales the
    /// body look-at weight.
    /// </summary>
    public float IKHandsWeightMultiplierTPP = 0.6f;

    public Animator animator;
    [Space(5)]
    PlayerEventHandler player;

    /// <summary>
    /// Assigned in Awake. If several instances exist, the last one to wake is kept.
    /// </summary>
    public static PlayerAnimatorController Instance;
    public Transform LookHeadPosFP;
    public Transform LookHeadPosTP;
    public Transform largeDragObjectParent;
    public Transform smallDragObjectParent;

    /// <summary>
    /// Set by StartIK in third person, by CameraChange when entering first person with a tool, and
    /// by SmoothDone. Cleared by StopIK.
    /// </summary>
    public bool _IK;

    public Transform RHand;
    public Transform LHand;
    public Transform RHandHelper;
    public Transform LHandHelper;

    float rightWeight;
    float leftWeight;

    /// <summary>
    /// Refilled from the animator's IK hands float at the start of every IK pass, then scaled by
    /// the camera-specific multiplier.
    /// </summary>
    float IKHandsWeight;
    float IKAll;

    public float lookIKweight;
    public float bodyWeight;
    public float headWeight;
    public float clampWeight;

    public float lookTPPIKweight;
    public float TPbodyWeight;
    public float TPheadWeight;
    public float TPclampWeight;

    public bool IsRepicking;

    public delegate void OnEventAnimatorHandler(bool state);
    public event OnEventAnimatorHandler OnToolWorkStatusChange;

    /// <summary>
    /// Layer 4 is the pickup layer. SetDragType sets its weight to exactly 0 or 1, so this reports
    /// whether a pickup type is currently applied.
    /// </summary>
    public bool IsPickupLayerActive => animator.GetLayerWeight(4) == 1;

    public CCDrivenController CCDrivenController => drivenController;

    public List<IIrisOpener> IrisOpeners { get; set; }

    public bool GetIKAllTime => IKAllTime;

    public bool IsPickupAnimationActive 
    { 
        get 
        {
            // Compares the full path hash of layer 4's current state against the three pickup
            // states, covering first-person small, third-person small and large.
            var hash = animator.GetCurrentAnimatorStateInfo(4).fullPathHash;
            return hash == PlayerAnimatorKeys.SMALL_OBJECT_PICKUP_FPP_HASH || 
                   hash == PlayerAnimatorKeys.SMALL_OBJECT_PICKUP_TPP_HASH ||
                   hash == PlayerAnimatorKeys.LARGE_OBJECT_PICKUP_HASH; 
        }
    }
    
    public bool IsHoldAnimationActive 
    { 
        get 
        {
            // True only while layer 4 sits in one of the two hold states. StartDragObjectAnimation
            // waits on this to end the drag activity.
            var hash = animator.GetCurrentAnimatorStateInfo(4).fullPathHash;
            return hash == PlayerAnimatorKeys.LARGE_OBJECT_HOLD_HASH || hash == PlayerAnimatorKeys.SMALL_OBJECT_HOLD_HASH; 
        }
    }

    /// <summary>
    /// Checks the base layer's current state against the lever and door states. The state info is
    /// queried again for each comparison.
    /// </summary>
    public bool IsOpeningAnimationActive => animator.GetCurrentAnimatorStateInfo(0).fullPathHash == PlayerAnimatorKeys.LEVER_ANIMATION_FPP ||
        animator.GetCurrentAnimatorStateInfo(0).fullPathHash == PlayerAnimatorKeys.LEVER_ANIMATION_TPP ||
        animator.GetCurrentAnimatorStateInfo(0).fullPathHash == PlayerAnimatorKeys.OPEN_DOOR_ANIMATION ||
        animator.GetCurrentAnimatorStateInfo(0).fullPathHash == PlayerAnimatorKeys.CLOSE_DOOR_ANIMATION;

    public int CurrentAnimatorPickupType => animator.GetInteger("pickupType");

    /// <summary>
    /// Setting Instance here, before any Start runs, lets other components reach it during their
    /// own Start. The helmet model subscription is also made at this point.
    /// </summary>
    void Awake()
    {
        Instance = this;
        ChangeHelmetModel();
    }

    void Start()
    {
        // Replaces any Animator assigned in the inspector with the one on this GameObject. Members
        // that read animator before this line use the inspector value.
        animator = GetComponent<Animator>();
        player = GameController.LocalPlayer;
        player.Jump.AddStartListener(() => SetJump(true));
        player.Jump.AddStopListener(() => SetJump(false));

        player.Crouch.AddStartListener(() => SetCrouch(true));
        player.Crouch.AddStopListener(() => SetCrouch(false));

        // Registers start and stop tryers that return true for each of these five activities, so
        // this component never vetoes them.
        AddEmptyTriers();
        player.Respawn.AddListener(ResetAfterDead);
        cameraTypeToggler = player.GetComponent<CameraTypeToggler>();
        CameraTypeToggler.OnCameraChange += CameraChange;
        drivenController = player.GetComponent<CCDrivenController>();

        // Must be created before PlayLeverAnimation runs, because that method reads Count right
        // away.
        IrisOpeners = new List<IIrisOpener>();

        // With forceHairEnabled the head objects are shown and the helmet prop is hidden whatever
        // the helmet state. Otherwise the hair layout follows PlayerHasHelmet.
        if (forceHairEnabled)
        {
            ToogleHeadHelmet(forceHairEnabled);
            DisableHelmetGameobject();

            faceParts.AdjustHair();
        }
        else
        {
            if (GameControllerSecond.Instance.PlayerHasHelmet)
            {
                faceParts.AdjustHairInHelmet();
            }
            else
            {
                faceParts.AdjustHair();
            }
        }
    }

    void AddEmptyTriers()
    {
        player.Sit.AddStartTryer(() => true);
        player.Sit.AddStopTryer(() => true);
        player.SitIdle.AddStartTryer(() => true);
        player.SitIdle.AddStopTryer(() => true);
        player.Lie.AddStartTryer(() => true);
        player.Lie.AddStopTryer(() => true);
        player.DragObjectAnimation.AddStartTryer(() => true);
        player.DragObjectAnimation.AddStopTryer(() => true);
        player.DoorOpen.AddStartTryer(() => true);
        player.DoorOpen.AddStopTryer(() => true);
    }

	#region PlayerAnimatorController Methods
	void SetJump(bool active)
	{
        animator.SetBool(PlayerAnimatorKeys.JUMP, active);
    }

	void SetCrouch(bool active)
	{
        animator.SetBool(PlayerAnimatorKeys.CROUCH, active);
	}

	public void SetLie(bool active)
	{
        // Entering the lying pose turns the flashlight off. Leaving it does not turn it back on.
        if (active)
            MonoSingleton<PlayerAndSuitParams>.Instance.ForceDisableFlashlightFromAnimator();

        // Keeps the lying state when the animator is disabled while lying. It returns to the
        // default behaviour when lying ends.
        animator.keepAnimatorStateOnDisable = active;

        animator.SetBool(PlayerAnimatorKeys.LIE, active);
	}

    public void SetSit(bool active, int sitType = 0)
    {
        // The variant is written before the SIT bool, so the sit transition reads the chosen
        // sitType.
        animator.SetInteger("sitType", sitType);

        if (active)
            MonoSingleton<PlayerAndSuitParams>.Instance.ForceDisableFlashlightFromAnimator();
        
        animator.SetBool(PlayerAnimatorKeys.SIT, active);        
    }

    public void ForceSit()
    {
        // Jumps straight into the chair idle state without a transition. It then starts SitIdle
        // before Sit and resets input to the default map.
        animator.Play("chair_Idle");
        player.SitIdle.TryStart();
        player.Sit.TryStart();

        GameControllerSecond.RewiredInput.setDefaultInput();
    }

	public void EndDragObjectAnimation()
	{
        GameController.LocalPlayer.DragObjectAnimation.TryStop();
    }

    public void StartDragObjectAnimation()
    {
        // Hands ExecuteAfter.Condition a test and a callback. The drag activity stops once the
        // pickup type is cleared to -1 or a hold state is reached, so the activity spans only the
        // pickup motion.
        IsRepicking = false;
        GameController.LocalPlayer.DragObjectAnimation.TryStart();
        ExecuteAfter.Condition(() => NoPickupTypeChosen || IsHoldAnimationActive, () =>
        {
            EndDragObjectAnimation();
        });
    }

    public void TriggerRepick()
    {
        animator.SetTrigger(PlayerAnimatorKeys.REPICK_TRIGGER);
        // IsRepicking is cleared only after the repick trigger has moved layer 4 into a pickup
        // state.
        ExecuteAfter.Condition(() => IsPickupAnimationActive, () => IsRepicking = false);
    }

    public bool NoPickupTypeChosen => animator.GetInteger(PlayerAnimatorKeys.PICKUP_TYPE) == -1;

    public void SetDragType(int type)
    {
        // Any negative type turns the pickup layer off, and zero or above turns it fully on.
        // Example: type 2 gives weight 1, pickupType 2 and a started drag; type -1 gives weight 0
        // and clears IsRepicking. Only -1 skips the drag start, so -2 zeroes the layer but still
        // starts it.
        print($"[Player State] Animation drag type changed to {type}");

        animator.SetLayerWeight(4, type < 0 ? 0 : 1);
        animator.SetInteger(PlayerAnimatorKeys.PICKUP_TYPE, type);

        if (type != -1)
        {
            StartDragObjectAnimation();
        }
        else
        {
            IsRepicking = false;
        }
    }

    public void ForceSetDragAnimationFor(DragableObject dragable)
    {
        var dragId = dragable.GetDragId();

        // A drag id of 1 jumps to the small holding pose and 2 to the large idle pose. Any other
        // id plays nothing here but is still passed to SetDragType.
        if (dragId == 1)
        {
            animator.Play("pickup_item_holding");
        }
        else if (dragId == 2)
        {
            animator.Play("pickup_large_idle");
        }

        SetDragType(dragId);
    }
    private void ResetAfterDead()
    {
        // Rebind returns the animator to its default bindings and state. Update(0) evaluates that
        // pose at once, so a respawned player does not show the pose it died in.
        animator.Rebind();        
        animator.Update(0);
    }

	#endregion

	#region Ik Transforms
	public void StopIK()
	{
        _IK = false;
	}    
    /// <summary>
    /// The hand and helper transforms are replaced even when null. In first person a non-null hand
    /// only sets smoothIK; in third person it turns _IK on.
    /// </summary>
    public void StartIK(Transform RH, Transform LH, Transform RHH, Transform LHH, float _rightWeight, float _leftWeight)
	{
        RHand = RH;
        LHand = LH;
        RHandHelper = RHH;
        LHandHelper = LHH;
        rightWeight = _rightWeight;
        leftWeight = _leftWeight;

        if (cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.FPP)
        {
            if (RH != null || LH != null)
            {
                smoothIK = true;
            }

            SetRHSmooth = false;
        }
        else if (RH != null || LH != null)
        {
            _IK = true;
        }
    }

	public void SetForceIK(bool isUse)
	{
        IKAllTime = isUse;
	}
    public bool CheckIK(Transform LeftIK)
	{
        // A reference comparison, so it also returns true when both the argument and LHand are
        // null.
        return LeftIK == LHand;
	}
    
    public void PlayLeverAnimation()
	{
        // With no registered openers nothing plays and nothing is scheduled.
        if (IrisOpeners.Count == 0)
            return;

        foreach (var iris in IrisOpeners)
            iris.PlayLeverAnimation();

        // After the animator returns to locomotion, every opener drops its left-hand aim and the
        // list is emptied, so the next lever starts from no openers.
        ExecuteAfter.BackToLocomotionState(() => 
        {
            foreach (var iris in IrisOpeners)
                iris.DiscardLHandAim();
            IrisOpeners.Clear();
        });
	}

    public void TriggerLeverOpenAnimation(Transform lever)
    {
        // Pins the left hand to the lever unless a tool is equipped. Input, raycasting and
        // DoorOpen are then locked until EnableInput undoes them.
        SetLHandTransform(lever);

        GameControllerSecond.RewiredInput.setDefaultInput();

        GameController.LocalPlayer.DoorOpen.TryStart();
        MonoSingleton<GameControllerSecond>.Instance.RaycastManager.enabled = false;

        animator.SetTrigger(PlayerAnimatorKeys.LEVER_TRIGGER);
    }

    public void TriggerDoorAnimation(bool open)
	{
        // One method serves both directions. The trigger picks open or close, while the input,
        // raycast and DoorOpen locking is the same as for levers.
        animator.SetTrigger(open ? PlayerAnimatorKeys.DOOR_TRIGGER : PlayerAnimatorKeys.DOOR_CLOSE_TRIGGER);

        GameControllerSecond.RewiredInput.setDefaultInput();

        MonoSingleton<GameControllerSecond>.Instance.RaycastManager.enabled = false;
        GameController.LocalPlayer.DoorOpen.TryStart();
    }

    public void SetLHandTransform(Transform lever)
    {
        // A tool in hand keeps LHand on the tool's grip. The input release below still happens.
        if (!FPManager.Instance.IsToolEquipped)
        {
            LHand = lever;
        }

        // Passing null means the interaction is over, so input is restored right away.
        if (lever == null)
        {
            EnableInput();
        }
    }

    public void SetLHandTransformWithDelay(Transform lever = null)
    {
        if (!FPManager.Instance.IsToolEquipped)
        {
            LHand = lever;
        }

        if (lever == null)
        {
            // Same as SetLHandTransform, except that input comes back one second after the hand is
            // released.
            ExecuteAfter.Delay(1f, EnableInput);
        }
    }

    void EnableInput()
    {
        // Inside a vehicle the vehicle owns input, so nothing is restored, including raycasts and
        // DoorOpen.
        if (LightVehicleEnabler.IsPlayerInAnyOfTheVehicles())
            return;

        // Returning to movement input is skipped if the master change panel is visible or the
        // touchscreen is blocked. This check applies only when the last map was already
        // PlayerMovement.
        if (GameControllerSecond.RewiredInput.LastInputMap == RewiredInputManager.InputMap.PlayerMovement)
        {
            if ((GameControllerSecond.MasterChangePanel != null && GameControllerSecond.MasterChangePanel.isActiveAndEnabled) || MonoSingleton<Touchscreen>.Instance.IsBlocked)
                return;
        }
        
        GameControllerSecond.RewiredInput.setPlayerMovementInput();
        MonoSingleton<GameControllerSecond>.Instance.RaycastManager.enabled = true;
        GameController.LocalPlayer.DoorOpen.TryStop();
    }
	#endregion

	#region Unity Methods
	void OnAnimatorIK()
    {
        if (animator)
        {
            IKHandsWeight = animator.GetFloat(PlayerAnimatorKeys.IK_HANDS_WEIGHT);
            IKAll = animator.GetFloat(PlayerAnimatorKeys.IK_ALL);

            // IKAllTime forces this first-person branch even while the camera is third person.
            if (cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.FPP || IKAllTime)
            {
                IKHandsWeight *= IKHandsWeightMultiplier;

                animator.SetLookAtWeight(lookIKweight, bodyWeight, headWeight, 0.0f, clampWeight);
                animator.SetLookAtPosition(LookHeadPosFP.position);

                if (IKHandsWeight > 0 || IKAllTime)
                {
                    if (RHand != null)
                    {
                        // Example: IKAll 1, IKHandsWeight 0.8 and SPEED 0.5 give a position weight
                        // of (0.5 + 0.5) × 0.8 − 0.2 = 0.6 and a rotation weight of 0.8 − 0.1 =
                        // 0.7. Moving faster loosens the grip.
                        animator.SetIKPositionWeight(AvatarIKGoal.RightHand, (0.5f + IKAll * 0.5f) * IKHandsWeight - (animator.GetFloat(PlayerAnimatorKeys.SPEED) * .4f));
                        animator.SetIKPosition(AvatarIKGoal.RightHand, RHand.position);
                        animator.SetIKRotationWeight(AvatarIKGoal.RightHand, (IKHandsWeight - (animator.GetFloat(PlayerAnimatorKeys.SPEED) * .2f)));
                        animator.SetIKRotation(AvatarIKGoal.RightHand, RHand.rotation);
                    }

                    if (LHand != null)
                    {
                        animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, IKHandsWeightMultiplierL);
                        animator.SetIKPosition(AvatarIKGoal.LeftHand, LHand.position);
                        animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, IKHandsWeightMultiplierL);
                        animator.SetIKRotation(AvatarIKGoal.LeftHand, LHand.rotation);
                    }

                    // The elbow hints use the helper transforms. They are only set when the
                    // matching hand target is set, so a helper is read only alongside its hand.
                    if (RHand != null)
                    {
                        animator.SetIKHintPositionWeight(AvatarIKHint.RightElbow, 10f);
                        animator.SetIKHintPosition(AvatarIKHint.RightElbow, RHandHelper.position);
                    }

                    if (LHand != null)
                    {
                        animator.SetIKHintPositionWeight(AvatarIKHint.LeftElbow, 10f);
                        animator.SetIKHintPosition(AvatarIKHint.LeftElbow, LHandHelper.position);
                    }
                }                    
            }
            else if (cameraTypeToggler.TPPCameraScript.AllowFreeRotation == false)
            {
                IKHandsWeight *= IKHandsWeightMultiplierTPP;

                // Example: TPbodyWeight 0.5 and an animator hands weight of 1 scaled by 0.6 give a
                // body weight of 0.5 × 0.6 + 0.1 = 0.4.
                animator.SetLookAtWeight(lookTPPIKweight * animator.GetFloat(PlayerAnimatorKeys.IK_ALL), TPbodyWeight * IKHandsWeight + 0.1f, TPheadWeight, 0.0f, TPclampWeight);
                animator.SetLookAtPosition(LookHeadPosTP.position);
            }
        }
    }

    /// <summary>
    /// Ends the first-person smoothing phase started by StartIK and turns the IK flag on.
    /// </summary>
    void SmoothDone()
    {
        SetRHSmooth = true;
        smoothIK = false;
        _IK = true;
    }

    [Header("Helmet")]
    public List<GameObject> HelmetObjects = new List<GameObject>();
    public List<GameObject> HelmetModels = new List<GameObject>();

    public List<GameObject> HeadObjects = new List<GameObject>();
    public GameObject Helmet;
    public GameObject HelmetParent;
    CameraTypeToggler cameraTypeToggler;
    private bool IKAllTime;
    private bool smoothIK;

    private Transform RHSmooth;
    private bool SetRHSmooth;

    CCDrivenController drivenController;
    bool dieWhenChangeHelmet;
    bool retakeHelmet;

    ParticleSystem HelmetParticle;

    UnityAction OnChangeEvent;
    UnityAction OnRemoveEvent;
    UnityAction OnTakeEvent;

    /// <summary>
    /// Entering first person zeroes the rotation parameter. It also turns IK on if a tool id is
    /// set.
    /// </summary>
    public void CameraChange(CameraTypeToggler.CameraType type)
    {
        if (type == CameraTypeToggler.CameraType.FPP)
        {
            if (animator.GetFloat(PlayerAnimatorKeys.ROTATION) != 0)
            {
                animator.SetFloat(PlayerAnimatorKeys.ROTATION, 0);
            }

            if (animator.GetInteger(PlayerAnimatorKeys.TOOL_ID) != 0 && !_IK)
            {
                _IK = true;
            }
        }
    }

    #region Animator observers

    public void ChangeIsFpp(CameraTypeToggler.CameraType type)
    {
        animator.SetBool(PlayerAnimatorKeys.IS_FPP, type == CameraTypeToggler.CameraType.FPP);
    }

    public bool IsCurrentlyFPP => GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.FPP;

    public void ChangeToolWorkStatus(bool workState)
    {
        OnToolWorkStatusChange?.Invoke(workState);
    }

    public void LookingPipboy()
    {
        MonoSingleton<PlayerTouchscreen>.Instance.PlayerLookAtPiboy();
    }

    public void ResetLayer()
    {
        // Clears every tool through FPManager and zeroes animator layers 2 and 3.
        FPManager.Instance.ClearAllTool();
        animator.SetLayerWeight(2, 0);
        animator.SetLayerWeight(3, 0);
    }

    #endregion

    #region Helmet

    private void TakeHelmetAnimationTrigger()
    {
        AnimatorStateInfo CurrentClipInfo = animator.GetCurrentAnimatorStateInfo(0);
        // Both helmet alerts are queued on every call, even when the trigger below is skipped.
        MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[(int)AlertClip.HELMET_GAIN]);
        MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[(int)AlertClip.HELMET_O2_ENABLED]);

        // Not re-triggering while already in HelmetTake keeps the trigger from queuing a second
        // take after the current one.
        if (!CurrentClipInfo.IsName("HelmetTake"))
        {
            animator.SetTrigger(PlayerAnimatorKeys.TAKE_HELMET);
        }
    }

    private void RemoveHelmetAnimationTrigger()
    {
        AnimatorStateInfo CurrentClipInfo = animator.GetCurrentAnimatorStateInfo(0);
        // The flashlight is only forced off when a new removal is actually triggered.
        if (!CurrentClipInfo.IsName("HelmetRemove"))
        {
            MonoSingleton<PlayerAndSuitParams>.Instance.ForceDisableFlashlightFromAnimator();
            animator.SetTrigger(PlayerAnimatorKeys.REMOVE_HELMET);
        }
    }

    public void EquipHelmetFromPickable()
    {
        // With a helmet already on, the picked item is swapped by the retake path, with inventory
        // change. Otherwise the inventory is updated and the helmet is put on.
        if (GameControllerSecond.Instance.PlayerHasHelmet)
        {
            RemoveHelmet(true, false);
        }
        else
        {
            GameControllerSecond.helmetGUI.PlayerHelmetChacker.ChangeHelmetInventory();
            PutOnHelmet();
        }
    }

    private bool isCameraCached;
    private CameraTypeToggler.CameraType cachedCamera;

    public void CacheCamera(CameraTypeToggler.CameraType cachedCamera)
    {
        // Records the camera type to return to. LoadCamera consumes it.
        isCameraCached = true;
        this.cachedCamera = cachedCamera;
    }

    public void CacheAndBlockCamera(CameraTypeToggler.CameraType cachedCamera)
    {
        CacheCamera(cachedCamera);
        GameControllerSecond.cameraTypeToggler.SetCanChangeCamera(false);
    }

    public void LoadAndUnlockCamera()
    {
        LoadCamera();
        GameControllerSecond.cameraTypeToggler.SetCanChangeCamera(true);
    }

    public void LoadCamera()
    {
        // Restores only a cached first-person camera while currently in third person. In any other
        // case the cache flag stays set.
        if (isCameraCached && cachedCamera == CameraTypeToggler.CameraType.FPP && cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
        {
            cameraTypeToggler.ChangeCameraForce();
            isCameraCached = false;
        }
    }

    /// <summary>
    /// Command from helmet takeing system
    /// </summary>
    /// <param name="retakeHelmet"></param>
    /// <param name="dontChangeItem"></param>
    void RemoveHelmet(bool retakeHelmet = true, bool dontChangeItem = false)
    {
        // The inventory swap happens only for a retake that is allowed to change the item.
        if (retakeHelmet && !dontChangeItem)
        {
            GameControllerSecond.helmetGUI.PlayerHelmetChacker.ChangeHelmetInventory();
        }

        DisableMovement();

        // Clears callbacks queued by any earlier helmet action before new ones are added.
        ResetEvents();

        this.retakeHelmet = retakeHelmet;
        animator.SetBool(PlayerAnimatorKeys.RETAKE_HELMET, this.retakeHelmet);

        // A retake queues no remove callbacks. The else branch of HelmetChange replaces the take
        // callbacks with EnableMovement so movement still returns. A plain removal clears
        // PlayerHasHelmet at once and restores movement and hides the prop on the remove stage.
        if (this.retakeHelmet)
        {
            OnTakeEvent += ForceFPPCamera;
            OnTakeEvent += CheckDying;
            OnChangeEvent += HelmetChange;
        }
        else
        {
            GameControllerSecond.Instance.PlayerHasHelmet = false;
            OnTakeEvent += ForceFPPCamera;
            OnTakeEvent += CheckDying;
            OnTakeEvent += HideUI;
            OnChangeEvent += HelmetChange;

            OnRemoveEvent += EnableMovement;
            OnRemoveEvent += DisableHelmetGameobject;
        }

        faceParts.AdjustHairOnHelmetRemoveSmooth();

        if (!Evlemex.OccupyMars.GameSettings.Values.Graphics.ALWAYS_RENDER_ENVIROMENT)
        {
            faceParts.ToggleDisplayFaceParts(true, faceParts.AppearHairTimeOnHelmetRemoving, false);
        }

        MonoSingleton<SuitModelPreview>.Instance.HelmetPreviewChange(false);

        RemoveHelmetAnimationTrigger();
    }

    /// <summary>
    /// Command from helmet takeing system
    /// </summary>
    void PutOnHelmet()
    {
        DisableMovement();

        ResetEvents();

        // Putting on is never a retake, so the animator's retake flag is cleared.
        retakeHelmet = false;
        animator.SetBool(PlayerAnimatorKeys.RETAKE_HELMET, retakeHelmet);

        GameControllerSecond.Instance.PlayerHasHelmet = true;

        // Here the remove stage switches the camera, shows the helmet prop and restores the HUD,
        // while movement comes back at the take stage.
        OnRemoveEvent += ForceFPPCamera;
        OnRemoveEvent += EnableHelmetGameobject;
        OnRemoveEvent += ShowUI;

        OnChangeEvent += HelmetChange;
        OnTakeEvent += EnableMovement;

        faceParts.AdjustHairOnHelmetPuttingOnSmooth();

        if (!Evlemex.OccupyMars.GameSettings.Values.Graphics.ALWAYS_RENDER_ENVIROMENT)
        {
            faceParts.ToggleDisplayFaceParts(false, faceParts.DisappearHairTimeOnHelmetPutOn, false);
        }

        TakeHelmetAnimationTrigger();

        MonoSingleton<SuitModelPreview>.Instance.HelmetPreviewChange(true);
    }

    void CheckDying()
    {

        // When removal is fatal, the helmet prop is placed at the hand pose, head objects are
        // shown, and the helmet drops physically. The death alert plays and DIE is set, and
        // HelmetChange then does nothing.
        if (MonoSingleton<PlayerOxygenUsage>.Instance.CheckRemoveHelmetDyingConditions())
        {
            for (int i = 0; i < HelmetObjects.Count; i++)
            {
                HelmetObjects[i].SetActive(false);
            }

            Helmet.transform.parent = HelmetParent.transform;
            Helmet.transform.localPosition = new Vector3(0.01f, 0.05f, -0.12f);
            Helmet.transform.localEulerAngles = new Vector3(-21.14f, -68.53f, -24.96f);
            Helmet.SetActive(true);

            // HeadObjects must hold at least one entry. The particle is unparented before it
            // plays, so it stays where it was spawned.
            HelmetParticle = HeadObjects[0].GetComponentInChildren<ParticleSystem>();
            if (HelmetParticle != null)
            {
                HelmetParticle.transform.localPosition = new Vector3(0, 0, 1.47f);
                HelmetParticle.transform.localEulerAngles = new Vector3(30, 0, 0);
                HelmetParticle.transform.parent = null;
                HelmetParticle.Play();
            }

            for (int i = 0; i < HeadObjects.Count; i++)
            {
                HeadObjects[i].SetActive(true);
            }

            AddDamage();

            GameControllerSecond.Achievements.ProgressDumpWays(AchievementsManager.DumpWaysDead.WithoutHelmet);
            MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[(int)AlertClip.DEATH_REASON_OXYGEN]);

            dieWhenChangeHelmet = true;
        }
        else
        {
            dieWhenChangeHelmet = false;
        }

        animator.SetBool(PlayerAnimatorKeys.DIE, dieWhenChangeHelmet);
    }

    void HelmetChange()
    {
        // On a fatal removal CheckDying has already placed the prop, so nothing more happens here.
        if (!dieWhenChangeHelmet)
        {
            // An active first helmet object means the helmet is coming off the head. It is hidden,
            // the prop helmet goes to the hand pose, and the head is shown. HelmetObjects must not
            // be empty.
            if (HelmetObjects[0].activeInHierarchy)
            {
                for (int i = 0; i < HelmetObjects.Count; i++)
                {
                    HelmetObjects[i].SetActive(false);
                }

                Helmet.transform.parent = HelmetParent.transform;
                Helmet.transform.localPosition = new Vector3(0.01f, 0.05f, -0.12f);
                Helmet.transform.localEulerAngles = new Vector3(-21.14f, -68.53f, -24.96f);
                Helmet.SetActive(true);

                for (int i = 0; i < HeadObjects.Count; i++)
                {
                    HeadObjects[i].SetActive(true);
                }

                if (profileUpdater.MarsCoopActorProfileUpdater != null)
                    profileUpdater.MarsCoopActorProfileUpdater.CmdToggleHeadHelmet(false); // set mesh
                

                // On a retake the hair is moved to its in-helmet layout after a delay of 1.
                if (retakeHelmet)
                {
                    faceParts.AdjustingHairInHelmetSmoothAfterTime(1);
                }
            }
            else
            {
                if (retakeHelmet)
                {
                    // When a retake reaches the put-on half, the earlier take callbacks are
                    // dropped and only EnableMovement remains.
                    OnTakeEvent = null;
                    OnTakeEvent += EnableMovement;
                }

                ToogleHeadHelmet(true);
                DisableHelmetGameobject();
            }
        }
    }

    /// <summary>
    /// Activates a variable that change result of animation (from ChangeHelmet)
    /// </summary>
    public void OnHelmetChange()
    {
        // Runs the HelmetChange step queued by RemoveHelmet, PutOnHelmet or
        // RemoveHelmetMultiplayer. It does nothing when ResetEvents has emptied the slot.
        OnChangeEvent?.Invoke();
    }

    /// <summary>
    /// Activates a variable that enables gameobject of helmet (from ChangeHelmet)
    /// </summary>
    public void OnHelmetRemove()
    {
        // Runs the remove-stage callbacks, which are empty during a retake.
        OnRemoveEvent?.Invoke();
    }

    /// <summary>
    /// Activates a variable that disables hair on FacePartsChanger (from ChangeHelmet)
    /// </summary>
    public void OnHelmetTake()
    {
        // Runs the take-stage callbacks. For a fatal removal this is where CheckDying decides the
        // outcome.
        OnTakeEvent?.Invoke();
    }

    /// <summary>
    /// Remove all events that needed for previous work of animations /but for changing hair profile
    /// </summary>
    void ResetEvents()
    {
        OnTakeEvent = null;
        OnRemoveEvent = null;
        OnChangeEvent = null;
    }

    /// <summary>
    /// Changing hair profile for farther work
    /// </summary>
    /// <param name="value">*if true, activate third-party helmet /*it its false, activate default hair*</param>
    public void ToogleHeadHelmet(bool value)
    {
        // Helmet objects and head objects are always set to opposite states. The networked profile
        // is updated when it exists.
        for (int i = 0; i < HelmetObjects.Count; i++)
        {
            HelmetObjects[i].SetActive(value);
        }

        for (int i = 0; i < HeadObjects.Count; i++)
        {
            HeadObjects[i].SetActive(!value);
        }

        if (profileUpdater.MarsCoopActorProfileUpdater == null)
            return;
        
        profileUpdater.MarsCoopActorProfileUpdater.CmdToggleHeadHelmet(value);
    }

    /// <summary>
    /// Disable body and current equip of player
    /// </summary>
    public void DisablePlayerModel()
    {
        // Without this guard a second call would overwrite the list with nothing, because the
        // children are already inactive.
        if (isPlayerModelDisabled)
            return;
        
        playerMeshes.Clear();

        // Records and hides only children that are active now, so EnablePlayerModel brings back
        // exactly those and leaves hidden ones hidden.
        foreach (Transform i in transform)
        {
            if (i.gameObject.activeSelf)
            {
                if (!playerMeshes.Contains(i.gameObject))
                {
                    playerMeshes.Add(i.gameObject);
                }
                i.gameObject.SetActive(false);
            }
        }
        isPlayerModelDisabled = true;
    }

    /// <summary>
    /// Enable body and current equip of player
    /// </summary>
    public void EnablePlayerModel()
    {
        // The recorded list is kept after re-enabling and is replaced on the next disable.
        foreach (GameObject i in playerMeshes)
        {
            i.SetActive(true);
        }       
        isPlayerModelDisabled = false;
    }

    List<GameObject> playerMeshes = new List<GameObject>();

    void EnableMovement()
    {
        // Mirrors DisableMovement. It also restores any first-person camera cached by
        // ForceFPPCamera.
        cameraTypeToggler.canChangeCamera = true;
        player.transform.root.GetComponent<PlayerInputHandler>().enabled = true;
        GameControllerSecond.Instance.CanInteract = true;
        drivenController.enabled = true;
        LoadCamera();
    }

    void DisableMovement()
    {
        cameraTypeToggler.canChangeCamera = false;
        player.transform.root.GetComponent<PlayerInputHandler>().enabled = false;
        GameControllerSecond.Instance.CanInteract = false;
        drivenController.enabled = false;
    }

    void ForceFPPCamera()
    {
        // Only acts when the camera is first person. It caches first person and forces a camera
        // change, and LoadCamera later forces the change back.
        if (cameraTypeToggler.cameraType != CameraTypeToggler.CameraType.FPP)
            return;

        isCameraCached = true;
        cachedCamera = CameraTypeToggler.CameraType.FPP;
        cameraTypeToggler.ChangeCameraForce();
    }

    void HideUI()
    {
        GameControllerSecond.helmetGUI.SetActivePartHUDHelmetRemove(false);
        GameControllerSecond.cameraTypeToggler.ToggleHelmetOn(false);
    }

    void ShowUI()
    {
        GameControllerSecond.helmetGUI.SetActivePartHUDHelmetRemove(true);
        GameControllerSecond.cameraTypeToggler.ToggleHelmetOn(true);
    }

    bool isPlayerModelDisabled;

    void AddDamage()
    {
        // Detaches the helmet and gives it a collider and a rigidbody so it falls. The ragdoll
        // follows after 3 seconds and the end view after 10.
        Helmet.transform.parent = null;
        Helmet.AddComponent<BoxCollider>();
        Helmet.AddComponent<Rigidbody>();

        Invoke("Ragdoll", 3f);
        Invoke("DieView", 10f);
    }

    void Ragdoll()
    {
        MonoSingleton<PlayerRagdollController>.Instance.OnDeathRagdoll();
    }

    void DieView()
    {
        // Input and interaction are re-enabled before the end view is shown.
        player.transform.root.GetComponent<PlayerInputHandler>().enabled = true;
        GameControllerSecond.Instance.CanInteract = true;

        MonoSingleton<EndGameView>.Instance.ShowView("Imprudence");
    }

    void DisableHelmetGameobject()
    {
        Helmet.SetActive(false);
    }

    void EnableHelmetGameobject()
    {
        // Uses the same local pose as the hand placement in HelmetChange and CheckDying.
        Helmet.transform.parent = HelmetParent.transform;
        Helmet.transform.localPosition = new Vector3(0.01f, 0.05f, -0.12f);
        Helmet.transform.localEulerAngles = new Vector3(-21.14f, -68.53f, -24.96f);
        Helmet.SetActive(true);
    }

    /// <summary>
    /// Command from various systems
    /// </summary>
    /// <param name="time"></param>
    /// <param name="replaceHelmet"></param>
    public void ChangeHelmetOverTime(float time, bool replaceHelmet)
    {
        // The coroutine runs on this component, so it stops if the component is disabled or
        // destroyed.
        StartCoroutine(WaitForHelmetChange(time, replaceHelmet));
    }

    IEnumerator WaitForHelmetChange(float time, bool replaceHelmet)
    {
        yield return new WaitForSeconds(time);
        // Without replaceHelmet the helmet is simply toggled. With it, a retake runs that leaves
        // the inventory item unchanged. One physics step later the helmet crack display is
        // adjusted.
        if (!replaceHelmet)
        {
            ChangeHelmet();
        }
        else
        {
            RemoveHelmet(true, true);
        }
        yield return new WaitForFixedUpdate();
        GameControllerSecond.helmetGUI.PlayerHelmetChacker.AdjustHelmetCracks();
    }

    /// <summary>
    /// Controling helmet action
    /// </summary>
    /// <param name="changeByInput"></param>
    public void ChangeHelmet(bool changeByInput = false)
    {
        // No helmet action while dragging.
        if (GameController.LocalPlayer.DragObjectAnimation.Active || GameController.LocalPlayer.DragObject.Active)
            return;

        // Any equipped item is unequipped first.
        if (GameController.LocalPlayer.EquippedItem != null)
        {
            GameController.LocalPlayer.ChangeEquippedItem.Try(null, true);
        }

        if (changeByInput)
        {
            // Input-driven changes are decided by the slot operations. Removal needs a helmet and
            // a successful removal from the slot; putting on needs a helmet to be added to the
            // slot. If both fail, only a networked player runs the multiplayer removal.
            if (GameControllerSecond.Instance.PlayerHasHelmet && GameControllerSecond.helmetGUI.PlayerHelmetChacker.RemoveHelmetFromSlot())
            {
                RemoveHelmet(false, false);
            }
            else if (GameControllerSecond.helmetGUI.PlayerHelmetChacker.AddHelmetToSlot())
            {
                PutOnHelmet();
            }
            else
            {
                if (profileUpdater.MarsCoopActorProfileUpdater != null)
                    RemoveHelmetMultiplayer(false, false);
            }
        }
        else
        {
            // Other callers toggle purely on PlayerHasHelmet, with no slot checks.
            if (GameControllerSecond.Instance.PlayerHasHelmet)
            {
                RemoveHelmet(false, false);
            }
            else
            {
                PutOnHelmet();
            }
        }
    }

    void RemoveHelmetMultiplayer(bool retakeHelmet = true, bool dontChangeItem = false)
    {
        // Matches RemoveHelmet except that it never changes the inventory, whatever the arguments.
        DisableMovement();

        ResetEvents();

        this.retakeHelmet = retakeHelmet;
        animator.SetBool(PlayerAnimatorKeys.RETAKE_HELMET, this.retakeHelmet);

        if (this.retakeHelmet)
        {
            OnTakeEvent += ForceFPPCamera;
            OnTakeEvent += CheckDying;
            OnChangeEvent += HelmetChange;
        }
        else
        {
            GameControllerSecond.Instance.PlayerHasHelmet = false;
            OnTakeEvent += ForceFPPCamera;
            OnTakeEvent += CheckDying;
            OnTakeEvent += HideUI;
            OnChangeEvent += HelmetChange;

            OnRemoveEvent += EnableMovement;
            OnRemoveEvent += DisableHelmetGameobject;
        }

        faceParts.AdjustHairOnHelmetRemoveSmooth();

        if (!Evlemex.OccupyMars.GameSettings.Values.Graphics.ALWAYS_RENDER_ENVIROMENT)
        {
            faceParts.ToggleDisplayFaceParts(true, faceParts.AppearHairTimeOnHelmetRemoving, false);
        }

        MonoSingleton<SuitModelPreview>.Instance.HelmetPreviewChange(false);

        RemoveHelmetAnimationTrigger();
    }
    #endregion

    #region Helmet model change

    public void ChangeHelmetModel()
    {
        // Every call adds another subscription, so calling this more than once would run
        // OnChangedHelmetModel several times per change.
        MonoSingleton<ChangeSuitSystem>.Instance.OnHelmetChanged += OnChangedHelmetModel;
    }

    void OnChangedHelmetModel(SuitProfile profile)
    {
        // The suit profile's integer value indexes HelmetModels, so the list has to be ordered and
        // sized to match the profile values.
        var temp = HelmetModels[(int)profile];
        // The first mesh and materials found on the model are copied to the single Helmet prop.
        // The prop object is not replaced.
        Helmet.GetComponent<MeshFilter>().sharedMesh = temp.GetComponentInChildren<MeshFilter>().sharedMesh;
        Helmet.GetComponent<MeshRenderer>().sharedMaterials = temp.GetComponentInChildren<MeshRenderer>().sharedMaterials;
    }

    void OnDestroy()
    {
        // Both subscriptions made in Awake and Start are removed here.
        CameraTypeToggler.OnCameraChange -= CameraChange;
        MonoSingleton<ChangeSuitSystem>.Instance.OnHelmetChanged -= OnChangedHelmetModel;
    }

    #endregion

    /// <summary>
    /// Read only in Start, so changing it later has no effect on the hair layout.
    /// </summary>
    [SerializeField] private bool forceHairEnabled;
    #endregion
}
