/*
 * Holds a per-frame snapshot of workbench input polled from the Rewired player set in OnStart.
 * Buttons are read as one-frame edges, and board rotation, monitor position, chair, scroll,
 * rotation and camera values are analog axes. ResetVariables clears every field to false or zero.
 */
using System;
using UnityEngine;

[Serializable]
public class InputVariableWorkbench:IInputVariable
{
    #region Variables

    public bool hideMonitorDown;
    public bool changeCameraProfileDown;
    public float rotateBoard;
    public float monitorForward;
    public float monitorSide;
    public float moveChair;
    public float scroll;
    public bool startRotateBoardDown;
    public float rotateHorizontal;
    public float rotateVertical;
    public bool exitDown;
    public bool cancelDown;
    public bool precisionToolDown;
    public bool precisionToolUp;
    public bool interactDown;
    public float cameraHorizontal;
    public float cameraVertical;
 
    public Rewired.Player PlayerInput { get; set; }

    #endregion

    #region Methods

    public   void OnStart(Rewired.Player sendPlayerInput)
    {
        PlayerInput = sendPlayerInput;
    }

    public void UpdateKeys()
    {
        // Each button here is a one-frame edge, so a held button sets its flag only on the frame
        // it is pressed.
        hideMonitorDown = PlayerInput.GetButtonDown("WorkbenchHideMonitor");
        changeCameraProfileDown = PlayerInput.GetButtonDown("WorkbenchChangeCameraProfile");
        startRotateBoardDown = PlayerInput.GetButtonDown("WorkbenchStartRotateBoard");
        cancelDown = PlayerInput.GetButtonDown("WorkbenchCancel");
        interactDown = PlayerInput.GetButtonDown("WorkbenchInteract");
        exitDown = PlayerInput.GetButtonDown("WorkbenchExit");
        // The precision tool records both the press and the release edge, so callers can bracket
        // the period the button is held.
        precisionToolDown = PlayerInput.GetButtonDown("PrecisionTool");
        precisionToolUp = PlayerInput.GetButtonUp("PrecisionTool");

        // These axes come from GetAxis and so carry Rewired's smoothing.
        rotateBoard = PlayerInput.GetAxis("WorkbenchRotateBoard");
        monitorForward = PlayerInput.GetAxis("WorkbenchMonitorForward");
        monitorSide = PlayerInput.GetAxis("WorkbenchMonitorSide");
        moveChair = PlayerInput.GetAxis("WorkbenchMoveChair");
        scroll = PlayerInput.GetAxis("WorkbenchScroll");
        rotateHorizontal = PlayerInput.GetAxis("WorkbenchRotateHorizontal");
        rotateVertical = PlayerInput.GetAxis("WorkbenchRotateVertical");
        cameraHorizontal = PlayerInput.GetAxis("WorkbenchCameraHorizontal");
        cameraVertical = PlayerInput.GetAxis("WorkbenchCameraVertical");
    }

    /// <summary>
    /// Every field UpdateKeys writes is cleared here, so no press or axis value carries over after
    /// a reset.
    /// </summary>
    public  void ResetVariables()
    {
        hideMonitorDown = false;
        changeCameraProfileDown = false;
        rotateBoard = 0;
        monitorForward = 0;
        monitorSide = 0;
        moveChair = 0;
        scroll = 0;
        startRotateBoardDown = false;
        rotateHorizontal = 0;
        rotateVertical = 0;
        exitDown = false;
        cancelDown = false;
        precisionToolDown = false;
        precisionToolUp = false;
        interactDown = false;
        cameraHorizontal = 0;
        cameraVertical = 0;
    }

    #endregion
}
