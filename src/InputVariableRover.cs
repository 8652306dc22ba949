/*
 * Holds a per-frame snapshot of rover driving input, polled from a Rewired player. OnStart must
 * set PlayerInput before UpdateKeys runs, and UpdateKeys writes only the movement axes and three
 * button presses. The gear, blinker, lights, horn, engine, boost, flip, cruise and shift fields
 * are never written by UpdateKeys here; ResetVariables only clears them.
 */
using System;
using UnityEngine;

/// <summary>
/// Here are the variables for the rover and the crain, trailer variables are also here
/// </summary>
[Serializable]
public class InputVariableRover : IInputVariable
{
    #region Variables

    public Rewired.Player PlayerInput { get; set; }

    public float moveHorizontal;
    public float moveVertical;
    public float handbrake;
    public float accelerator;
    public bool trailerAttachDetach;
    public bool changeToCrainDown;
    public int shiftinto;
    public bool shiftup;
    public bool shiftdown;
    public bool leftblinker;
    public bool rightblinker;
    public bool lights;
    public bool horn;
    public bool engineStartStop;
    public bool boost;
    public bool flip;
    public bool bruiseControl;
    public bool radarDown;

    #endregion

    #region Methods

    public   void OnStart(Rewired.Player sendPlayerInput)
    {
        PlayerInput = sendPlayerInput;
    }

    public void UpdateKeys()
    {
        moveHorizontal = PlayerInput.GetAxis("Move Horizontal Vehicle");
        // Throttle-type axes use raw reads without Rewired's smoothing, while steering and
        // handbrake use the smoothed GetAxis.
        moveVertical = PlayerInput.GetAxisRaw("Move Vertical Vehicle");
        handbrake = PlayerInput.GetAxis("Handbrake");
        accelerator = PlayerInput.GetAxisRaw("Accelerator");
        // GetButtonDown flags are true only on the frame a press starts.
        trailerAttachDetach = PlayerInput.GetButtonDown("TrailerAttachDetach");
        changeToCrainDown = PlayerInput.GetButtonDown("ChangeToCrain");
        radarDown = PlayerInput.GetButtonDown("Radar");
    }

    /// <summary>
    /// Every field is zeroed, including those UpdateKeys never writes.
    /// </summary>
    public  void ResetVariables()
    {
        moveHorizontal = 0;
        moveVertical = 0;
        handbrake = 0;
        accelerator = 0;
        trailerAttachDetach = false;
        changeToCrainDown = false;
        shiftinto = 0;
        shiftup = false;
        shiftdown = false;
        leftblinker = false;
        rightblinker = false;
        lights = false;
        horn = false;
        engineStartStop = false;
        boost = false;
        flip = false;
        bruiseControl = false;
        radarDown = false;
    }

    #endregion
}
