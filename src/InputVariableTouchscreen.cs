/*
 * Holds a per-frame snapshot of tablet and touchscreen input: quest log, consume, arrows, map
 * controls, remote range, flashlight and the tablet toggle. Every button read is a press edge that
 * is true for one frame, and the two axes are analog. TabletTouchScreen wraps a private field, and
 * both UpdateKeys and ResetVariables write it through the property.
 */
using System;

[Serializable]
public class InputVariableTouchscreen:IInputVariable
{
    #region Variables

    public bool consumeDown;
    public bool questLogDown;
    public float arrows;
    public float mouseScrollMap;
    public bool mapPinDown;
    public bool mapGoToPlayerDown;
    public bool mapOpenPinList;
    public bool remoteRange;
    public bool flashlightDown;
    private bool tabletTouchScreen;
    public Rewired.Player PlayerInput { get; set; }

    public bool TabletTouchScreen
    {
        get => tabletTouchScreen;
        set => tabletTouchScreen = value;
    }

    #endregion

    #region Methods

    public   void OnStart(Rewired.Player sendPlayerInput)
    {
        PlayerInput = sendPlayerInput;
    }

    public void UpdateKeys()
    {
        questLogDown = PlayerInput.GetButtonDown("QuestLogClick");
        consumeDown = PlayerInput.GetButtonDown("ConsumeClick");

        // The arrows axis is smoothed by Rewired.
        arrows = PlayerInput.GetAxis("TouchscreenArrows");

        // The map scroll uses a raw read, so wheel steps reach the map without smoothing.
        mouseScrollMap = PlayerInput.GetAxisRaw("Map Mouse ScrollWheel");
        mapGoToPlayerDown = PlayerInput.GetButtonDown("MapGoToPlayer");
        mapOpenPinList = PlayerInput.GetButtonDown("MapOpenPinList");
        mapPinDown = PlayerInput.GetButtonDown("MapPin");

        remoteRange = PlayerInput.GetButtonDown("RemoteRange");
        flashlightDown = PlayerInput.GetButtonDown("TouchScreenFlashlight");
        // Because the toggle is written through the property, any logic later added to the setter
        // would run on both the update and the reset.
        TabletTouchScreen = PlayerInput.GetButtonDown("TabletTouchScreen");

    }

    public  void ResetVariables()
    {
        consumeDown = false;
        questLogDown = false;

        arrows = 0;

        mouseScrollMap = 0;
        mapPinDown = false;
        mapGoToPlayerDown = false;
        mapOpenPinList = false;
        remoteRange = false;
        flashlightDown = false;
        TabletTouchScreen = false;

    }

    #endregion
}
