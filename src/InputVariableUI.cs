/*
 * Holds a per-frame snapshot of menu and inventory input polled from a Rewired player. Submit is
 * read four ways: a press edge, a double press, a long-press edge and a continuous long-press
 * hold. Modifiers are held states, other buttons are edges, and navigation, tab, category and
 * scroll values are analog axes. ResetVariables clears every field to false or zero.
 */
using System;

[Serializable]
public class InputVariableUI:IInputVariable
{
    #region Variables

    public bool submit;
    public bool submitDouble;
    public bool submitLongPress;
    public bool submitHold;
    public bool cancel;
    public float horizontal;
    public float vertical;
    public bool splitModifier;
    public bool splitButton;
    public bool infoButtonDown;
    public bool infoButtonUp;
    public bool transferModifier;
    public bool transferAllModifier;
    public float switchTabs;
    public float switchCategory;
    public bool actionDown;
    public bool actionUp;
    public bool altAction;
    public bool dropButton;
    public float scrollHorizontal;
    public float scrollVertical;
    
    public Rewired.Player PlayerInput { get; set; }

    #endregion

    #region Methods

    public   void OnStart(Rewired.Player sendPlayerInput)
    {
        PlayerInput = sendPlayerInput;
    }

    public void UpdateKeys()
    {
        // submit is true only on the frame the press begins, so a held button does not repeat it.
        submit = PlayerInput.GetButtonDown("UISubmit");
        cancel = PlayerInput.GetButtonDown("UICancel");
        horizontal = PlayerInput.GetAxis("UIHorizontal");
        vertical = PlayerInput.GetAxis("UIVertical");
        submitDouble = PlayerInput.GetButtonDoublePressDown("UISubmit");
        // Split and transfer modifiers are read as held, so they can combine with a button edge on
        // the same frame.
        splitModifier= PlayerInput.GetButton("UISplitModifier");
        splitButton= PlayerInput.GetButtonDown("UISplitButton");
        dropButton= PlayerInput.GetButtonDown("UIDropButton");
        infoButtonDown= PlayerInput.GetButtonDown("UIInfoButton");
        infoButtonUp= PlayerInput.GetButtonUp("UIInfoButton");
        transferModifier = PlayerInput.GetButton("UITransferModifier");
        transferAllModifier = PlayerInput.GetButton("UITransferAllModifier");
        switchTabs = PlayerInput.GetAxis("UISwitchTabs");
        switchCategory = PlayerInput.GetAxis("UISwitchCategory");
        // The long-press edge fires once when the press reaches Rewired's long-press threshold,
        // while submitHold stays true for as long as that long press continues.
        submitLongPress = PlayerInput.GetButtonLongPressDown("UISubmit");
        submitHold = PlayerInput.GetButtonLongPress("UISubmit");
        actionDown = PlayerInput.GetButtonDown("UIActionButton");
        actionUp = PlayerInput.GetButtonUp("UIActionButton");
        // altAction reads the release edge, so it fires when UIAltActionButton is let go, unlike
        // actionDown, which fires on press.
        altAction = PlayerInput.GetButtonUp("UIAltActionButton");
        scrollHorizontal = PlayerInput.GetAxis("UIScrollHorizontal");
        scrollVertical = PlayerInput.GetAxis("UIScrollVertical");
    }

    public  void ResetVariables()
    {
        submit = false;
        submitDouble = false;
        submitLongPress = false;
        submitHold = false;
        cancel = false;
        horizontal = 0;
        vertical = 0;
        splitModifier = false;
        splitButton=false;
        infoButtonDown = false;
        infoButtonUp = false;
        transferModifier = false;
        transferAllModifier = false;
        switchTabs = 0;
        switchCategory = 0;
        actionDown = false;
        actionUp = false;
        altAction = false;
        dropButton = false;
        scrollHorizontal = 0;
        scrollVertical = 0;
    }

    #endregion
}
