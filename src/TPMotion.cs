/*
 * Poses a held tool and up to four hand transforms (RH, LH, RHH, LHH) from FPTool, switching
 * between a first-person pose recorded in Awake and third-person poses set in the inspector, plus
 * a separate crouch pose. OnEnable subscribes to camera-type changes and to the local player's
 * crouch start and stop events, then applies the pose for the current camera at once. Camera
 * changes snap transforms into place, except while crouching, when they hand over to the crouch
 * handlers. Crouch changes run one-second DOTween tweens, and FPMotion is disabled while crouched
 * in third person.
 */
using DG.Tweening;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

public class TPMotion : MonoBehaviour
{	

    /// <summary>
    /// Third-person poses that CameraChange snaps to and that StopCrouch tweens back to when the
    /// camera is TPP, applied as local position and local Euler angles.
    /// </summary>
    [Header("Tool")]
    public Vector3 ToolPositionTP;
    public Vector3 ToolRotationTP;

    [Header("Right hand")]
    public Vector3 RHPositionTP;
    public Vector3 RHRotationTP;

    [Space(10)]
    public Vector3 RHHPositionTP;
    public Vector3 RHHRotationTP;

    [Header("Left hand")]
    public Vector3 LHPositionTP;
    public Vector3 LHRotationTP;
    [Space(10)]
    public Vector3 LHHPositionTP;
    public Vector3 LHHRotationTP;

    [Space(20)]
    [Header("Kucanie TPP")]
    public Vector3 ToolCrouchPos;
    public Vector3 ToolCrouchRot;
    [Header("Right hand")]
    public Vector3 RCrouchPos;
    public Vector3 RCrouchRot;
    [Space(10)]
    public Vector3 RHCrouchPos;
    public Vector3 RHCrouchRot;
    [Header("Left hand")]
    public Vector3 LCrouchPos;
    public Vector3 LCrouchRot;
    [Space(10)]
    public Vector3 LHCrouchPos;
    public Vector3 LHCrouchRot;

    /// <summary>
    /// References copied from FPTool in Awake. Any of them may be null, so every use below checks
    /// it first.
    /// </summary>
    private Transform RH;
    private Transform LH;
    private Transform RHH;
    private Transform LHH;
    private Transform RH_TP;
    private Transform LH_TP;
    private Transform RHH_TP;
    private Transform LHH_TP;
    /// <summary>
    /// First-person baseline, taken from the local pose at Awake. Values for a null hand stay at
    /// zero and are never read, except when DebugIK logs them.
    /// </summary>
    private Vector3 ToolStartPos;
    private Vector3 ToolStartRot;
    private Vector3 RH_startPos;
    private Vector3 LH_startPos;
    private Vector3 RHH_startPos;
    private Vector3 LHH_startPos;
    private Vector3 RH_startRot;
    private Vector3 LH_startRot;
    private Vector3 RHH_startRot;
    private Vector3 LHH_startRot;
    private FPMotion mFPMotion;

    [Header("Draw IK")]
    public float m_Radius = 0.06f;
    
    CameraTypeToggler m_CameraTypeToggler;
    private void Awake()
    {
        // FPTool and FPMotion are read from this GameObject and CameraTypeToggler from a parent.
        // mFPTool is dereferenced without a check, so an FPTool must be present.
        FPTool mFPTool = GetComponent<FPTool>();
        m_CameraTypeToggler = GetComponentInParent<CameraTypeToggler>();

        mFPMotion = GetComponent<FPMotion>();

        // Whatever local pose the tool has when Awake runs becomes its first-person pose, so the
        // object must start out in that pose.
        ToolStartPos = transform.localPosition;
        ToolStartRot = transform.localEulerAngles;

        RH = mFPTool.RH;
        LH = mFPTool.LH;
        RHH = mFPTool.RHH;
        LHH = mFPTool.LHH;

        if (RH != null)
        {
            RH_startPos = RH.transform.localPosition;
            RH_startRot = RH.transform.localEulerAngles;
        }

        if (LH != null)
        {
            LH_startPos = LH.transform.localPosition;
            LH_startRot = LH.transform.localEulerAngles;
        }

        if (RHH != null)
        {
            RHH_startPos = RHH.transform.localPosition;
            RHH_startRot = RHH.transform.localEulerAngles;
        }

        if (LHH != null)
        {
            LHH_startPos = LHH.transform.localPosition;
            LHH_startRot = LHH.transform.localEulerAngles;
        }
    }

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps a disabled tool from reacting to
        // camera or crouch events.
        CameraTypeToggler.OnCameraChange += CameraChange;
        UltimateSurvival.GameController.LocalPlayer.Crouch.AddStartListener(StartCrouch);
        UltimateSurvival.GameController.LocalPlayer.Crouch.AddStopListener(StopCrouch);
        // Applies the current camera's pose right away, so a tool enabled after a switch still
        // matches the active view.
        CameraChange(m_CameraTypeToggler.cameraType);
    }

    private void OnDisable()
    {
        CameraTypeToggler.OnCameraChange -= CameraChange;
        UltimateSurvival.GameController.LocalPlayer.Crouch.RemoveStartListener(StartCrouch);
        UltimateSurvival.GameController.LocalPlayer.Crouch.RemoveStopListener(StopCrouch);
    }

    void CameraChange(CameraTypeToggler.CameraType type)
    {
        if(type == CameraTypeToggler.CameraType.FPP)
        {
            // While crouching, StopCrouch restores the first-person pose instead of a snap. It
            // tweens over one second and also re-enables FPMotion.
            if(UltimateSurvival.GameController.LocalPlayer.Crouch.Active == true)
            {
                StopCrouch();
                return;
            }

            transform.localPosition = ToolStartPos;
            transform.localEulerAngles = ToolStartRot;

            if (RH != null)
            {
                RH.transform.localPosition = RH_startPos;
                RH.transform.localEulerAngles = RH_startRot;
            }

            if (LH != null)
            {
                LH.transform.localPosition = LH_startPos;
                LH.transform.localEulerAngles = LH_startRot;
            }

            if (RHH != null)
            {
                RHH.transform.localPosition = RHH_startPos;
                RHH.transform.localEulerAngles = RHH_startRot;
            }

            if (LHH != null)
            {
                LHH.transform.localPosition = LHH_startPos;
                LHH.transform.localEulerAngles = LHH_startRot;
            }

        }
        else
        {
            //ked hrac tp
            if (UltimateSurvival.GameController.LocalPlayer.Crouch.Active == true)
            {
                // For any camera type other than FPP, an active crouch goes to the crouch pose
                // through StartCrouch instead of the standing third-person pose.
                StartCrouch();
                return;
            }


            // The snap replaces the whole local pose, so a tween still running from a crouch
            // change also keeps moving these transforms.
            transform.localPosition = ToolPositionTP;
            transform.localEulerAngles = ToolRotationTP;

            if (RH != null)
            {
                RH.transform.localPosition = RHPositionTP;
                RH.transform.localEulerAngles = RHRotationTP;
            }

            if (LH != null)
            {
                LH.transform.localPosition = LHPositionTP;
                LH.transform.localEulerAngles = LHRotationTP;
            }

            if (RHH != null)
            {
                RHH.transform.localPosition = RHHPositionTP;
                RHH.transform.localEulerAngles = RHHRotationTP;
            }

            if (LHH != null)
            {
                LHH.transform.localPosition = LHHPositionTP;
                LHH.transform.localEulerAngles = LHHRotationTP;
            }
        }
    }

	void OnDrawGizmosSelected()
	{
        // Green marks RHH and LHH, yellow marks RH and LH. The references are assigned only in
        // Awake, so the spheres show only after Awake has run.
        Gizmos.color = Color.green;
		if (LHH != null)
		{
			Gizmos.DrawSphere(LHH.transform.position, m_Radius);
		}
		if (RHH != null)
		{
		    Gizmos.DrawSphere(RHH.transform.position, m_Radius);
		}
        Gizmos.color = Color.yellow;
        if (LH != null)
        {
            Gizmos.DrawSphere(LH.transform.position, m_Radius);
        }
        if (RH != null)
        {
            Gizmos.DrawSphere(RH.transform.position, m_Radius);
        }
	}

    [ContextMenu("Debug")]
    void DebugIK()
    {
        // The tool line logs the current world position, but every other line logs the Awake
        // baseline values.
        Debug.Log("tools pos: " + transform.position.ToString());
        Debug.Log("tool rot: " + ToolStartRot.ToString());

        Debug.Log("RH pos: " + RH_startPos.ToString());
        Debug.Log("RH rot: " + RH_startRot.ToString());

        Debug.Log("LH pos: " + LH_startPos.ToString());
        Debug.Log("LH rot: " + LH_startRot.ToString());

        Debug.Log("RHH pos: " + RHH_startPos.ToString());
        Debug.Log("RHH rot: " + RHH_startRot.ToString());

        Debug.Log("LHH pos: " + LHH_startPos.ToString());
        Debug.Log("LHH rot: " + LHH_startRot.ToString());
    }

    void StartCrouch()
    {
        // This reads the toggler's cameraType field, not an argument. In FPP a crouch start leaves
        // both the poses and FPMotion unchanged.
        if(m_CameraTypeToggler.cameraType != CameraTypeToggler.CameraType.FPP)
        {
            // FPMotion stays disabled until StopCrouch runs.
            mFPMotion.enabled = false;

            // All position and rotation tweens last one second and run side by side. Only the
            // tool's position tween has a completion callback.
            transform.DOLocalMove(ToolCrouchPos, 1).OnComplete(StopMovieng);
            transform.DOLocalRotate(ToolCrouchRot, 1);

            if (RH != null)
            {
                RH.DOLocalMove(RCrouchPos, 1);
                RH.DOLocalRotate(RCrouchRot, 1);
            }

            if (RHH != null)
            {
                RHH.DOLocalMove(RHCrouchPos, 1);
                RHH.DOLocalRotate(RHCrouchRot, 1);
            }

            if (LH != null)
            {
                LH.DOLocalMove(LCrouchPos, 1);
                LH.DOLocalRotate(LCrouchRot, 1);
            }

            if (LHH != null)
            {
                LHH.DOLocalMove(LHCrouchPos, 1);
                LHH.DOLocalRotate(LHCrouchRot, 1);
            }
        }
    }

    void StopCrouch()
    {
        // FPMotion is re-enabled on every stop, whatever the camera type, which also undoes the
        // disable made in StartCrouch.
        mFPMotion.enabled = true;

        // A TPP camera returns to the inspector third-person poses. Every other camera type takes
        // the else branch back to the Awake baseline.
        if (m_CameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
        {
            transform.DOLocalMove(ToolPositionTP, 1).OnComplete(StopMovieng);
            transform.DOLocalRotate(ToolRotationTP, 1);

            if (RH != null)
            {
                RH.DOLocalMove(RHPositionTP, 1);
                RH.DOLocalRotate(RHRotationTP, 1);
            }

            if (RHH != null)
            {
                RHH.DOLocalMove(RHHPositionTP, 1);
                RHH.DOLocalRotate(RHHRotationTP, 1);
            }

            if (LH != null)
            {
                LH.DOLocalMove(LHPositionTP, 1);
                LH.DOLocalRotate(LHRotationTP, 1);
            }

            if (LHH != null)
            {
                LHH.DOLocalMove(LHHPositionTP, 1);
                LHH.DOLocalRotate(LHHRotationTP, 1);
            }
        }
        else
        {
            // This path also serves CameraChange when the camera switches to FPP during a crouch.
            // It blends back over one second instead of snapping.
            transform.DOLocalMove(ToolStartPos, 1).OnComplete(StopMovieng);
            transform.DOLocalRotate(ToolStartRot, 1);

            if (RH != null)
            {
                RH.DOLocalMove(RH_startPos, 1);
                RH.DOLocalRotate(RH_startRot, 1);
            }

            if (RHH != null)
            {
                RHH.DOLocalMove(RHH_startPos, 1);
                RHH.DOLocalRotate(RHH_startRot, 1);
            }

            if (LH != null)
            {
                LH.DOLocalMove(LH_startPos, 1);
                LH.DOLocalRotate(LH_startRot, 1);
            }

            if (LHH != null)
            {
                LHH.DOLocalMove(LHH_startPos, 1);
                LHH.DOLocalRotate(LHH_startRot, 1);
            }
        }
    }

    void StopMovieng()
    {

    }

}
