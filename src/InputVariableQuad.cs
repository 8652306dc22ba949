using System;
using UnityEngine;

/// <summary>
/// Here are the variables for the quad, between them, there is the input for the boost, plus a bool jet used in the
/// state of the quad
/// </summary>
[Serializable]
public class InputVariableQuad:IInputVariable
{
    #region Variables

    public Rewired.Player PlayerInput { get; set; }

    public float moveHorizontal;
    public float moveVertical;
    public float handbrake;
    public UltimateSurvival.Value<bool> jet = new UltimateSurvival.Value<bool>(false);
    public bool lightsDown;

    #endregion

    #region Methods

    /// <summary>
    /// Must run before UpdateKeys; until then PlayerInput is null and every read would throw.
    /// </summary>
    public   void OnStart(Rewired.Player sendPlayerInput)
    {
        PlayerInput = sendPlayerInput;
    }

    public void UpdateKeys()
    {
        moveHorizontal = PlayerInput.GetAxis("Move Horizontal Quad");
        moveVertical = PlayerInput.GetAxis("Move Vertical Quad");
        handbrake = PlayerInput.GetAxis("Handbrake Quad");
        lightsDown = PlayerInput.GetButtonDown("Quad lights");
        jet.Set(PlayerInput.GetButton("Boost"));
    }

    public  void ResetVariables()
    {
        moveHorizontal = 0;
        moveVertical = 0;
        handbrake = 0;
        // Resetting swaps in a new Value object, so anything still holding the old one keeps its
        // last state.
        jet = new UltimateSurvival.Value<bool>(false);
        lightsDown = false;
    }

    #endregion
}
