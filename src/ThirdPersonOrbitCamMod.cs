/*
 * Drives a third-person orbit camera around the local player. Awake places the camera, caches the
 * player, animator and world camera, and subscribes zoom to scroll changes. Each LateUpdate reads
 * look input once, updates the yaw and pitch angles, turns the player and sets its animator
 * rotation value, eases the field of view, searches for an unblocked camera distance with two
 * sphere casts, and eases the offsets toward it. Offsets pass through three layers: ToChange
 * values edited by zoom, live pivotOffset and camOffset copied from them, and targets copied from
 * those by ResetTargetOffsets.
 */
using System;
using System.Collections.Generic;
using Evlemex.OccupyMars.Controllers.Devices.Usable;
using Evlemex.OccupyMars.GameSettings;
using Evlemex.OccupyMars.Utils;
using Evlemex.OccupyMars.Utils.Keys;
using Values = Evlemex.OccupyMars.GameSettings.Values;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class ThirdPersonOrbitCamMod : MonoBehaviour
{
    [HideInInspector][Tooltip("Player's reference")]
    public Transform player;
    [SerializeField][Tooltip("Float to store camera horizontal angle related to mouse movement")]
    private float angleH = 0f;
    [SerializeField][Tooltip("Float to store camera vertical angle related to mouse movement")]
    private float angleV = 0f;

    [Header("Zoom offset")]
    [SerializeField]
    private float minZoomOffsetForTPP = -5.5f;
    [SerializeField]
    private float maxZoomOffsetForTPP = -1.5f;
    
    [SerializeField]
    private float minZoomOffsetForVehicle = -9.5f;
    [SerializeField]
    private float maxZoomOffsetForVehicle = -1.5f;

    /// <summary>
    /// True only while the free-camera input is held, the camera type is TPP and the player's
    /// animation controller is not blocking walk direction. When it is true, LateUpdate stops
    /// turning the player and aims the camera at MouseLook's TransformToKeep.
    /// </summary>
    private bool allowFreeRotation
    {
        get
        {
            return UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarPlayerMovement.freeCameraRotation && GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP && !player.GetComponent<PlayerAnimationController>().BlockWalkDirectionSet;
        }
    }

    public bool AllowFreeRotation { get { return allowFreeRotation; } }
    public float AngleV { get { return angleV; }}

    [SerializeField][Tooltip("Offset to repoint the camera")]
    private Vector3 pivotOffset = new Vector3(0.0f, 1.0f, 0.0f);
    [SerializeField][Tooltip("Offset to relocate the camera related to the player position")]
    private Vector3 camOffset = new Vector3(0.0f, 0.7f, -3.0f);
    [SerializeField][Tooltip("Speed of camera responsiveness")]
    private float smooth = 10f;
    [SerializeField][Tooltip("Horizontal turn speed")]
    public float horizontalAimingSpeed = 400f;
    [SerializeField][Tooltip("Vertical turn speed")]
    public float verticalAimingSpeed = 400f;
    [SerializeField][Tooltip("Camera max clamp angle")]
    public float maxVerticalAngle = 30f;
    [SerializeField][Tooltip("Camera min clamp angle")]
    public float minVerticalAngle = -60f;
    /// <summary>
    /// When set, OnEnable copies the ToChange offsets and speeds into the live values and resets
    /// the targets.
    /// </summary>
    [SerializeField]
    private bool changeOffsetOnEnble = true;
    /// <summary>
    /// Staging values: zoom edits them and ResetToPlayerCameraMode replaces them. They reach the
    /// camera only when zoomByScrollValue or OnEnable copies them into pivotOffset and camOffset.
    /// </summary>
    public Vector3 pivotOffsetToChange = new Vector3(0.0f, 1.0f, 0.0f);
    public Vector3 camOffsetToChange = new Vector3(0.0f, 0.7f, -3.0f);
    [SerializeField]
    private float horizontalAimingSpeedToChange = 400f;
    [SerializeField]
    private float verticalAimingSpeedToChange = 400f;
    
    private Transform cam;
    private Vector3 relCameraPos;
    /// <summary>
    /// Set once in Awake and used as the length of the sphere cast in ViewingPosCheck. With the
    /// default offsets the camera starts at (0, 1.7, -3) from the player, magnitude about 3.45, so
    /// this is about 2.95.
    /// </summary>
    private float relCameraPosMag;
    private Vector3 smoothPivotOffset;
    private Vector3 smoothCamOffset;
    private Vector3 targetPivotOffset;
    private Vector3 targetCamOffset;

    private float defaultFOV;
    private float targetFOV;
    /// <summary>
    /// Upper clamp for angleV, set through SetMaxVerticalAngle or ResetMaxVerticalAngle; LateUpdate
    /// may tighten it further when the camera is close to the pivot.
    /// </summary>
    private float targetMaxVerticalAngle;

    /// <summary>
    /// One-shot flag armed by ResetToPlayerCameraMode. The next non-Manual LateUpdate copies the
    /// player's yaw into angleH and clears it, skipping the device's horizontal view block for that
    /// frame.
    /// </summary>
    private bool unpackRotationFromPlayer;

    [SerializeField]
    private Animator animator;
    public bool canScroll;

    [SerializeField]
    private LayerMask rayLayers;

    /// <summary>
    /// Awake returns early once this is true, so a second call does not re-subscribe to scroll
    /// changes or re-place the camera.
    /// </summary>
    public bool initialized = false;

    /// <summary>
    /// Normal reads look input every frame. Manual takes m_CurrentMouseLook as absolute angles from
    /// setPositionManual. OnClick reads input only while the rover crane manual-camera input is
    /// active, and zeroes the look otherwise.
    /// </summary>
    public enum Mode
    {
        Normal,
        Manual,
        OnClick,
    }
    public Mode mode = Mode.Normal;
    
    /// <summary>
    /// Upper bound of the distance search in LateUpdate, which starts at targetCamOffset.z. If the
    /// target z is already above it, the loop does not run and the target z is used unchanged.
    /// </summary>
    [SerializeField]
    private float maxOffset;

    /// <summary>
    /// Set by LateUpdate when the close-range clamp pulled angleV down. On the next frame only
    /// input with a negative vertical value moves angleV. It is cleared again before each search.
    /// </summary>
    private bool notMoveAngleY;

    [SerializeField]
    private float offsetStep = 0.5f;
    
    /// <summary>
    /// Height above the player position used as the ray anchor in DoubleViewingPosCheck when
    /// driving a vehicle or when the player has no CharacterController.
    /// </summary>
    public float vechivleHeightOff = 2f;

    /// <summary>
    /// Fraction of the CharacterController height used as that anchor on foot; a height of 2 with
    /// 0.5 gives 1.
    /// </summary>
    [SerializeField]
    private float offsetY = 0.5f;
    
    [SerializeField]
    private int frameNumber;

    private Camera mainCam;

    private bool isCameraRotating = true;
    
    /// <summary>
    /// LateUpdate uses these values directly as angleH and angleV in Manual mode, with angleV still
    /// clamped. CalculateMouseInput returns early in that mode, so nothing overwrites them.
    /// </summary>
    public void setPositionManual(float horizontal, float vertical) {
        m_CurrentMouseLook = new Vector2(horizontal, vertical);
    }
    
    /// <summary>
    /// Listener on the player's ScrollValue, added in Awake. It picks the vehicle or on-foot zoom,
    /// then copies every staged value into the live ones and resets the targets, so LateUpdate
    /// eases toward the new distance.
    /// </summary>
    public void zoomByScrollValue()
    {
        if ( ! this.gameObject.activeInHierarchy) return;
        if ( ! canScroll) return;

        var playerScrollValue = GameController.LocalPlayer.ScrollValue.Get();

        // A scroll value of zero counts as additive but multiplies the step by zero, so the zoom
        // level stays the same.
        bool additive = playerScrollValue >= 0;
        if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle)
        {
            ChangeZoomInVehicle(playerScrollValue, additive);
        }
        else
        {
            ChangeZoomInTPP(playerScrollValue, additive);
        }
       

        pivotOffset = pivotOffsetToChange;
        camOffset = camOffsetToChange;
        horizontalAimingSpeed = horizontalAimingSpeedToChange;
        verticalAimingSpeed = verticalAimingSpeedToChange;
        
        ResetTargetOffsets();
    }

    public void OnEnable()
    {
        if (changeOffsetOnEnble)
        {
             
            pivotOffset = pivotOffsetToChange;
            camOffset = camOffsetToChange;
            horizontalAimingSpeed = horizontalAimingSpeedToChange;
            verticalAimingSpeed = verticalAimingSpeedToChange;
        
            ResetTargetOffsets();
        }
    }
    
    public void Awake()
    {
        if (initialized)
        {
            return;
        }
        
        canScroll = true;
        if(!player)
            player = GameController.LocalPlayer.transform;
            
        // The animator always comes from the local player's "Actor" child, even when player was
        // assigned in the inspector.
        animator = GameController.LocalPlayer.transform.Find("Actor").GetComponent<Animator>();
        cam = this.transform;
        // The camera is placed with identity rotation, so both offsets are applied along world
        // axes.
        cam.position = player.position + Quaternion.identity * pivotOffset + Quaternion.identity * camOffset;
        cam.rotation = Quaternion.identity;
        relCameraPos = transform.position - player.position;
        relCameraPosMag = relCameraPos.magnitude - 0.5f;
        smoothPivotOffset = pivotOffset;
        smoothCamOffset = camOffset;
        defaultFOV = GameController.WorldCamera.fieldOfView;
        ResetTargetOffsets();
        // The configured FOV becomes targetFOV; LateUpdate only eases the world camera toward it
        // while in TPP.
        SetFOV(Evlemex.OccupyMars.GameSettings.Values.Game.FOV);
        ResetMaxVerticalAngle();
        
        GameController.LocalPlayer.ScrollValue.AddChangeListener(zoomByScrollValue);
        mainCam = GameController.WorldCamera;
        initialized = true;
    }

    void Start()
    {
        Evlemex.OccupyMars.GameSettings.Game.OnFovChanged += SetFOV;
    }
    
    /// <summary>
    /// Matches the first-person view on entry: yaw comes from the player, and MouseLook's lerp
    /// factor maps onto the pitch range. For example, 0.5 with -60 to 30 gives -15.
    /// </summary>
    public void FromFPP()
    {
        angleH = GameController.LocalPlayer.transform.rotation.eulerAngles.y;
        angleV = Mathf.Lerp(minVerticalAngle, maxVerticalAngle,
            MouseLook.Instance.GetLerpFactor());
    }
    
    public void FromIdentity()
    {
        angleH = 0f;
    }
    
    /// <summary>
    /// Hands the current yaw to the first-person MouseLook, zeroes its look delta and roll, and
    /// parents the main camera at this transform's origin. cam is repointed at the main camera, so
    /// LateUpdate now moves that camera.
    /// </summary>
    public void fromTPP(GameObject FPPCamera)
    {
        cam = Camera.main.transform;
        FPPCamera.GetComponent<MouseLook>().m_LookAngles.y = angleH;
        FPPCamera.GetComponent<MouseLook>().m_CurrentMouseLook = new Vector2(0,0);
        FPPCamera.GetComponent<MouseLook>().m_CurrentRollAngle = 0;
        Camera.main.transform.parent = this.transform;
        Camera.main.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Frame stamp that limits CalculateMouseInput to one run per frame.
    /// </summary>
    private int m_LastLookFrame;
    private Vector2 m_CurrentMouseLook;
    private Vector2 m_SmoothMove;
    /// <summary>
    /// Sliding window of recent look deltas, used only when mouse acceleration is enabled.
    /// </summary>
    private List<Vector2> m_SmoothBuffer = new List<Vector2>();
    [SerializeField]
    [Range(0f, 20f)]
    private int m_SmoothSteps = 10;
    [SerializeField]
    [Range(0f, 1f)]
    private float m_SmoothWeight = 0.4f;

    /// <summary>
    /// Fills m_CurrentMouseLook from the look axes, scaled by TPP sensitivity and by the inversion
    /// settings, either raw or as a weighted average of recent deltas.
    /// </summary>
    private void CalculateMouseInput(float deltaTime)
    {
        if (m_LastLookFrame == Time.frameCount || mode == Mode.Manual)
            return;
        m_LastLookFrame = Time.frameCount;

        if (mode == Mode.OnClick && !UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarRoverCrain
                .manualCamera)
        {
            m_CurrentMouseLook = new Vector2(0, 0);
            return;
        }


        Vector2 __smoothMove = new Vector2(
            GameControllerSecond.RewiredInput.inputVarDefault.lookHorizontal * Values.Game.MOUSE_SENSITIVITY_TPP *
            (Values.Game.MOUSE_INVERT_HORIZONTAL ? -1f : 1f),
            GameControllerSecond.RewiredInput.inputVarDefault.lookVertical * Values.Game.MOUSE_SENSITIVITY_TPP *
            (Values.Game.MOUSE_INVERT ? -1f : 1f)
        );
        m_SmoothMove = __smoothMove;
        if (Values.Game.MOUSE_ACCELERATION)
        {


            m_SmoothSteps = Mathf.Clamp(m_SmoothSteps, 1, 20);
            m_SmoothWeight = Mathf.Clamp01(m_SmoothWeight);
            // Trimming happens before the add, so the buffer holds up to m_SmoothSteps plus one
            // entries.
            while (m_SmoothBuffer.Count > m_SmoothSteps)
                m_SmoothBuffer.RemoveAt(0);
            m_SmoothBuffer.Add(m_SmoothMove);

            float __weight = 1f;
            Vector2 __average = Vector2.zero;
            float __sum = 0f;
            // Walks from the newest entry down to index 1, multiplying the weight by
            // m_SmoothWeight/(deltaTime*60) each step. At 60 fps and 0.4, three entries give
            // (newest + 0.4 * middle) / 1.4.
            for (int i = m_SmoothBuffer.Count - 1; i > 0; i--)
            {
                __average += m_SmoothBuffer[i] * __weight;
                __sum += __weight;
                __weight *= m_SmoothWeight / (deltaTime * 60f);
            }

            // The floor of 1 keeps the division defined when the loop adds nothing, as with a
            // one-entry buffer.
            __sum = Mathf.Max(1f, __sum);
            m_CurrentMouseLook = __average / __sum;
        }
        else
        {
            
            m_CurrentMouseLook = m_SmoothMove;
        }
    }

 
    void LateUpdate()
    {
        // Yaw before this frame's update, compared later to choose the animator's turn value.
        var tempangleH = angleH;
        CalculateMouseInput(Time.deltaTime);
        // A zero delta, for example with time scale 0, leaves the camera where it is; input has
        // already been sampled for this frame.
        if (Time.deltaTime == 0)
            return;
        if (mode != Mode.Manual)
        {
            // While a usable controller device blocks horizontal view, the yaw follows that
            // device's rotation around y.
            if (!unpackRotationFromPlayer && UsableControllerDevice.InstanceRestricted != null &&
                UsableControllerDevice.InstanceRestricted.HorizontalViewBlocked)
            {
                angleH = UsableControllerDevice.InstanceRestricted.Rotation.y;
            }
            else if (unpackRotationFromPlayer ||
                     GameController.LocalPlayer.Fly.Active)
            {
                // Flying keeps the camera yaw locked to the player's yaw.
                unpackRotationFromPlayer = false;
                angleH = player.eulerAngles.y;
            }
            else
            {
                // The input is clamped to ±1 and the turn speed drops to a fifth outside TPP. For
                // example, an input of 1 at 400 with a delta of 0.016 turns 6.4 degrees.
                var horizontalTValue = MouseLook.Instance.IsTPP ? horizontalAimingSpeed : horizontalAimingSpeed / 5;
                angleH += Mathf.Clamp(m_CurrentMouseLook.x, -1f, 1f) * horizontalTValue * Time.deltaTime;
            }

            var tempVal = Mathf.Clamp(m_CurrentMouseLook.y, -1f, 1f) * verticalAimingSpeed * Time.deltaTime;

            // A device that blocks vertical view forces the pitch to level.
            if (!unpackRotationFromPlayer && UsableControllerDevice.InstanceRestricted != null &&
                UsableControllerDevice.InstanceRestricted.VerticalViewBlocked)
            {
                angleV = 0;
            }
            else if (tempVal < 0 || !notMoveAngleY)
            {
                // Vertical speed drops to a third outside TPP.
                var verticalValue = MouseLook.Instance.IsTPP ? verticalAimingSpeed : verticalAimingSpeed / 3;
                angleV += Mathf.Clamp(m_CurrentMouseLook.y, -1f, 1f) * verticalValue * Time.deltaTime;
            }
        }
        else
        {

            angleH = m_CurrentMouseLook.x;
            angleV = m_CurrentMouseLook.y;

        }

        // The upper limit is targetMaxVerticalAngle rather than maxVerticalAngle, so
        // SetMaxVerticalAngle can narrow the range.
        angleV = Mathf.Clamp(angleV, minVerticalAngle, targetMaxVerticalAngle);
        
        Quaternion camYRotation = Quaternion.Euler(0, angleH, 0);
        // Pitch is negated because a positive Euler x tilts down in Unity, so a positive angleV
        // looks up.
        Quaternion aimRotation = Quaternion.Euler(-angleV, angleH, 0);
        Quaternion _finalRotation = Quaternion.Euler(0, angleH, 0);

        
        // The player is turned only on foot, outside free rotation and flight. It also needs the
        // TPP view and must not be sitting, lying or sitting idle, or have its walk direction
        // blocked.
        if (!allowFreeRotation && MonoSingleton<GameControllerSecond>.Instance.PlayerState1 !=
            GameControllerSecond.PlayerState.Vehicle && !GameController.LocalPlayer.Fly.Active)
        {
            if (MouseLook.Instance.IsTPP && !GameController.LocalPlayer.Sit.Active &&
                !GameController.LocalPlayer.Lie.Active &&
                !GameController.LocalPlayer.SitIdle.Active &&
                !GameController.LocalPlayer.GetComponent<PlayerAnimationController>().BlockWalkDirectionSet)
            {
                player.rotation = _finalRotation;
            }
            
            // The animator gets 1 when yaw fell by more than 5 degrees this frame, -1 when it rose
            // by more than 5, and 0 otherwise.
            if (tempangleH > angleH && tempangleH - angleH > 5)
            {
                animator.SetFloat(Keys.PlayerAnimatorKeys.ROTATION, 1.0f);
            }
            else if (tempangleH < angleH && angleH - tempangleH > 5)
            {
                animator.SetFloat(Keys.PlayerAnimatorKeys.ROTATION, -1.0f);
            }
            else
            {
                animator.SetFloat(Keys.PlayerAnimatorKeys.ROTATION, 0f);
            }
        }


        if (GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
        {
            // Moves a fraction of about deltaTime of the remaining gap each frame, so the FOV
            // change is gradual.
            mainCam.fieldOfView = Mathf.Lerp(mainCam.fieldOfView, targetFOV, Time.deltaTime);

        }

        // The pivot uses yaw only, so its height above the player does not change with pitch.
        Vector3 tPivot = player.position + camYRotation * targetPivotOffset;
        Vector3 tcamOffset = targetCamOffset;
        notMoveAngleY = false;
        
        // Searches from the target distance toward the player. For example, -3 is tried, then
        // -2.5, -2 and so on in offsetStep increments up to maxOffset, stopping at the first
        // position both checks accept. If none passes, the last tried z is kept.
        float i = targetCamOffset.z;
        while (i <= maxOffset)
        {
            tcamOffset.z = i;
            if (i >= -1)
            {
                var tempAgnelV = angleV;
                // Within 1 unit of the pivot the allowed pitch shrinks: z of -1 allows 30, -0.5
                // allows 0 and 0 allows -30, never above targetMaxVerticalAngle.
                var maxAngleDependZOffset = Mathf.Min(targetMaxVerticalAngle, -30 - (60 * i));
                angleV = Mathf.Clamp(angleV, minVerticalAngle, maxAngleDependZOffset);
                if (!Mathf.Approximately(angleV, tempAgnelV))
                {
                    // A changed pitch is blended toward the clamped value with a factor of
                    // 4*deltaTime rather than set at once. The aim is rebuilt from it and upward
                    // input is held off next frame.
                    angleV = Mathfx.Lerp(tempAgnelV, angleV, 4 * Time.deltaTime);
                    aimRotation = Quaternion.Euler(-angleV, angleH, 0);
                    notMoveAngleY = true;
                }
            }

            // The candidate lies on the aim ray from the pivot; its distance |z| is the length for
            // the reverse check.
            if (DoubleViewingPosCheck(tPivot + aimRotation * tcamOffset, Mathf.Abs(i)))
                break;
            i += offsetStep;
        }
        
        if (allowFreeRotation)
        {
            // With an infinite step RotateTowards turns fully, so the camera looks straight at the
            // kept transform.
            Quaternion target = Quaternion.LookRotation(MouseLook.Instance.TransformToKeep.position - cam.position);
            cam.rotation = Quaternion.RotateTowards(cam.rotation, target, Mathf.Infinity);
            camYRotation = new Quaternion(camYRotation.x/2,camYRotation.y/2,camYRotation.z/2,camYRotation.w/2);
         }
        else
        {
            cam.rotation = aimRotation;
        }
        // Each frame closes smooth*deltaTime of the gap, for example 10 * 0.016 = 0.16, so
        // distance changes from the search or zoom ease in.
        smoothPivotOffset = Vector3.Lerp(smoothPivotOffset, targetPivotOffset, smooth * Time.deltaTime);
        smoothCamOffset = Vector3.Lerp(smoothCamOffset, tcamOffset, smooth * Time.deltaTime);

        if (allowFreeRotation)
        {
            // In free rotation the position moves a fixed 15% of the way per frame instead of
            // snapping.
            cam.position = Vector3.Slerp(cam.position, player.position + camYRotation*smoothPivotOffset + aimRotation * smoothCamOffset, 0.15f);

        }
        else
        {
            cam.position = player.position + camYRotation * smoothPivotOffset + aimRotation * smoothCamOffset;
        }
    }

    /// <summary>
    /// Overrides the targets until the next ResetTargetOffsets, which Awake, OnEnable and every
    /// zoom call.
    /// </summary>
    [ContextMenu("setTarget")]
    public void SetTargetOffsets(Vector3 newPivotOffset, Vector3 newCamOffset)
    {
        targetPivotOffset = newPivotOffset;
        targetCamOffset = newCamOffset;
    }

    [ContextMenu("resetTarget")]
    public void ResetTargetOffsets()
    {
        targetPivotOffset = pivotOffset;
        targetCamOffset = camOffset;
    }

    /// <summary>
    /// Changes only the target height; the next ResetTargetOffsets restores it from camOffset.
    /// </summary>
    public void SetYCamOffset(float y)
    {
        targetCamOffset.y = y;
    }

    public void SetFOV(float customFOV)
    {
        targetFOV = customFOV;
    }

    public void ResetFOV()
    {
        targetFOV = defaultFOV;
    }

    public void SetMaxVerticalAngle(float angle)
    {
        targetMaxVerticalAngle = angle;
    }

    [ContextMenu("ResetMaxVertical")]
    public void ResetMaxVerticalAngle() 
    {
        targetMaxVerticalAngle = maxVerticalAngle;
    }

    /// <summary>
    /// A candidate is accepted only when both the sight line from the camera to the player and the
    /// reverse line from the player to the camera are clear. Both use an anchor point above the
    /// player.
    /// </summary>
    bool DoubleViewingPosCheck(Vector3 checkPos, float offset)
    {
        CharacterController char_cont = player.GetComponent<CharacterController>();
        if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 != GameControllerSecond.PlayerState.Vehicle && char_cont)
        {
            // On foot the anchor height is the controller height times offsetY.
            float playerHeight = char_cont.height * offsetY;
            return ViewingPosCheck(checkPos,playerHeight) && ReverseViewingPosCheck(checkPos,playerHeight, offset);
        }
        else
        {
             return ViewingPosCheck(checkPos,vechivleHeightOff) && ReverseViewingPosCheck(checkPos,vechivleHeightOff, offset);
        }
    
        
    }
    
    private Vector3 originPosCheck; 
    [SerializeField] 
    private bool posCheck;
    /// <summary>
    /// Sphere cast of radius 0.01 from the candidate toward a point 0.1 ahead of the player at the
    /// anchor height, as long as relCameraPosMag. A non-trigger hit on anything but the player
    /// fails it. The origin and result are kept for gizmos and the inspector.
    /// </summary>
    bool ViewingPosCheck(Vector3 checkPos, float deltaPlayerHeight)
    {
        this.originPosCheck = checkPos;
        RaycastHit hit;
        

        if (Physics.SphereCast(checkPos, 0.01f, player.position + player.forward*0.1f + Vector3.up * deltaPlayerHeight - checkPos , out hit, relCameraPosMag, rayLayers, QueryTriggerInteraction.Ignore) && hit.transform != player && !hit.collider.isTrigger)
        {
            posCheck = false;
            return false;
        }
        posCheck = true;
        return true;
    }

    private Vector3 origin;  
    /// <summary>
    /// Sphere cast of radius 0.5 from the player anchor toward the candidate, up to maxDistance.
    /// Hits on the player or on this camera are ignored.
    /// </summary>
    bool ReverseViewingPosCheck(Vector3 checkPos, float deltaPlayerHeight, float maxDistance)
    {
        origin = player.position + player.forward*0.1f + Vector3.up * deltaPlayerHeight;
        RaycastHit hit;
        if (Physics.SphereCast(player.position + player.forward*0.1f + Vector3.up * deltaPlayerHeight, .5f, checkPos - (player.position + player.forward*0.1f + Vector3.up * deltaPlayerHeight) , out hit, maxDistance, rayLayers, QueryTriggerInteraction.Ignore) && hit.transform != player && hit.transform != transform && !hit.collider.isTrigger)
        {
            return false;
        }
        return true;
    }
    
    
    
    /// <summary>
    /// Distance between the given pivot offset and the current smoothed pivot.
    /// </summary>
    public float getCurrentPivotMagnitude(Vector3 finalPivotOffset)
    {
        return Mathf.Abs((finalPivotOffset - smoothPivotOffset).magnitude);
    }

    /// <summary>
    /// Marks the last reverse-check origin as a wire sphere and the last forward-check origin as a
    /// solid sphere.
    /// </summary>
    public void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(origin, 0.1f);
        Gizmos.DrawSphere(originPosCheck, 0.1f);
    }

    /// <summary>
    /// Retargets the local player and arms the yaw copy for the next LateUpdate. It stages a pivot
    /// 1.7 up and a camera 3 back, applying them now only if enabled; OnEnable itself still
    /// requires changeOffsetOnEnble.
    /// </summary>
    public void ResetToPlayerCameraMode()
    {
        player = GameController.LocalPlayer.transform;
        unpackRotationFromPlayer = true;

        this.pivotOffsetToChange = new Vector3(0,1.7f,0);
        this.camOffsetToChange = new Vector3(0,0,-3);
        if (enabled)
        {
            OnEnable();
        }
    }

    /// <summary>
    /// Step = sensitivity * 0.4 * Lerp(1, 0.5, sensitivity/20) * |scroll|. Sensitivity 10 gives 3
    /// per scroll unit, clamped to the vehicle range. Positive scroll raises z toward the upper
    /// limit.
    /// </summary>
    private void ChangeZoomInVehicle(float playerScrollValue, bool additive)
    {
        var previousZoomLevel = camOffsetToChange.z;
        
        float zoomStep = Values.Game.MOUSE_SENSITIVITY_TPP;
        zoomStep *= 0.4f * Mathf.Lerp(1f, 0.5f, Values.Game.MOUSE_SENSITIVITY_TPP/ 20f);
        
        zoomStep *= Mathf.Abs(playerScrollValue);
        float newZoomLevel = additive? 
            Mathf.Clamp(camOffsetToChange.z + zoomStep, minZoomOffsetForVehicle, maxZoomOffsetForVehicle):
            Mathf.Clamp(camOffsetToChange.z - zoomStep, minZoomOffsetForVehicle, maxZoomOffsetForVehicle);

        if (!Mathf.Approximately(previousZoomLevel, newZoomLevel))
        {
            // When the distance changes, the pivot height moves by 0.11 per 0.5 of z change, in
            // the same direction. For example, z going from -5 to -6 lowers the pivot by 0.22.
            pivotOffsetToChange = new Vector3(
                pivotOffsetToChange.x, 
                pivotOffsetToChange.y + ((newZoomLevel-previousZoomLevel)/0.5f * 0.11f), 
                pivotOffsetToChange.z);
            
            camOffsetToChange = new Vector3(camOffsetToChange.x, camOffsetToChange.y, newZoomLevel);
        }
        
    }
    
    /// <summary>
    /// Step = 0.1 + sensitivity * 0.13 * Lerp(1, 0.5, sensitivity/20), times |scroll|. Sensitivity
    /// 10 gives 1.075 per unit, clamped to the on-foot range; only z changes here.
    /// </summary>
    private void ChangeZoomInTPP(float playerScrollValue, bool additive)
    {
        var previousZoomLevel = camOffsetToChange.z;
        
        float zoomStep = 0.1f+ Values.Game.MOUSE_SENSITIVITY_TPP * 0.13f * Mathf.Lerp(1f, 0.5f, Values.Game.MOUSE_SENSITIVITY_TPP/ 20f);
        
        zoomStep *= Mathf.Abs(playerScrollValue);
        float newZoomLevel = additive? 
            Mathf.Clamp(camOffsetToChange.z + zoomStep, minZoomOffsetForTPP, maxZoomOffsetForTPP):
            Mathf.Clamp(camOffsetToChange.z - zoomStep, minZoomOffsetForTPP, maxZoomOffsetForTPP);

        if (!Mathf.Approximately(previousZoomLevel, newZoomLevel))
        {
            camOffsetToChange = new Vector3(
                camOffsetToChange.x, 
                camOffsetToChange.y, 
                newZoomLevel);
        }

    }

}
