/*
 * Holds a per-frame snapshot of rover crane input, polled from the Rewired player set in OnStart.
 * UpdateKeys mixes three kinds of read: held states from GetButton, one-frame edges from
 * GetButtonDown, GetButtonUp and double presses, and analog axes. A separate noKeyboard group of
 * axes carries its own movement, second-arm and size input alongside the keyboard axes.
 * ResetVariables returns every field to released or zero.
 */
using System;
using UnityEngine;

/// <summary>
/// Variables for the crain, between them there are camera modifiers and crain modifiers
/// </summary>
[Serializable]
public class InputVariableRoverCrain : IInputVariable
{
    #region Variables

    public Rewired.Player PlayerInput { get; set; }

    /// <summary>
    /// Field names ending in Down or Up hold a one-frame edge, and plain names such as grabberOpen
    /// are true for as long as the button is held.
    /// </summary>
    public bool automaticGrabDown;
    public bool grabberOpen;
    public bool grabberClose;
    public bool sizeModifier;
    public float moveHorizontal;
    public float moveVertical;
    public bool endRotationModifier;
    public bool nextEnd;
    public bool zoomCameraDown;
    public bool zoomCameraUp;
    public bool zoomCamera;
    public bool manualCameraDown;
    public bool manualCameraUp;
    public bool manualCamera;
    public bool manualCameraDouble;
    public bool manualCameraBackDown;
    public bool changeToDriveDown;
    
    public float noKeyboardMoveHorizontal;
    public float noKeyboardMoveVertical;
    public float noKeyboardCrainSize;
    public float noKeyboardMoveVerticalArm2;
    public bool grabberClick;

    #endregion

    #region Methods

    public   void OnStart(Rewired.Player sendPlayerInput)
    {
        PlayerInput = sendPlayerInput;
    }

    public void UpdateKeys()
    {
        moveHorizontal = PlayerInput.GetAxis("Move Horizontal Crain");
        moveVertical = PlayerInput.GetAxis("Move Vertical Crain");
        automaticGrabDown = PlayerInput.GetButtonDown("Automatic grab");
        grabberOpen = PlayerInput.GetButton("GrabberOpen");
        grabberClose = PlayerInput.GetButton("GrabberClose");
        sizeModifier = PlayerInput.GetButton("CrainSizeModifier");
        endRotationModifier = PlayerInput.GetButton("CrainEndRotationModifier");
        // nextEnd reads the held state rather than an edge, so it stays true on every frame the
        // button is down.
        nextEnd = PlayerInput.GetButton("CrainNextEnd");
        // Three reads of the same action give the press edge, the hold state and the release edge,
        // so callers can react to each phase separately.
        zoomCameraDown = PlayerInput.GetButtonDown("ZoomCameraCrain");
        zoomCameraUp = PlayerInput.GetButtonUp("ZoomCameraCrain");
        zoomCamera = PlayerInput.GetButton("ZoomCameraCrain");

        manualCameraUp = PlayerInput.GetButtonUp("ManualCameraModeCrain");
        manualCameraDown = PlayerInput.GetButtonDown("ManualCameraModeCrain");
        manualCamera = PlayerInput.GetButton("ManualCameraModeCrain");
        // A double press shares its action with the three manual camera reads above, so a frame
        // can report both manualCameraDown and manualCameraDouble.
        manualCameraDouble = PlayerInput.GetButtonDoublePressDown("ManualCameraModeCrain");
        manualCameraBackDown = PlayerInput.GetButtonDown("ManualCameraModeCrainBack");
        changeToDriveDown  = PlayerInput.GetButtonDown("ChangeToDrive");

        // These action names, spelled NoKeybard, must match the Rewired action names exactly or
        // the axes read nothing.
        noKeyboardMoveHorizontal = PlayerInput.GetAxis("NoKeybardMove Horizontal Crain");
        noKeyboardMoveVertical = PlayerInput.GetAxis("NoKeybardMove Vertical Crain");
        noKeyboardMoveVerticalArm2 = PlayerInput.GetAxis("NoKeybardMove Vertical Crain Arm2");
        noKeyboardCrainSize = PlayerInput.GetAxis("NoKeybardCrainSize");

        // Unlike grabberOpen and grabberClose, this is a one-frame press edge.
        grabberClick = PlayerInput.GetButtonDown("GrabberClick");
    }

    public  void ResetVariables()
    {
        automaticGrabDown = false;
        grabberOpen = false;
        grabberClose = false;
        sizeModifier = false;
        moveHorizontal = 0;
        moveVertical = 0;
        endRotationModifier = false;
        nextEnd = false;
        zoomCameraDown = false;
        zoomCameraUp = false;
        zoomCamera = false;
        manualCameraDown = false;
        manualCameraUp = false;
        manualCamera = false;
        manualCameraDouble = false;
        manualCameraBackDown = false;
        changeToDriveDown = false;
        noKeyboardMoveHorizontal = 0;
        noKeyboardMoveVertical = 0;
        noKeyboardCrainSize = 0;
        noKeyboardMoveVerticalArm2 = 0;
        grabberClick = false;
    }

    #endregion
}
