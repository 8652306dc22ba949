/*
 * Defines the names of input actions as public static strings in one class. Each value is an
 * action name wrapped in '#' characters, grouped by context: on foot, vehicles, crane, quad,
 * mechanic workbench, hotbar, UI and map. The fields are static but neither const nor readonly, so
 * any code may reassign one at runtime and every later reader sees the new value. Several fields
 * hold the same token, so any code that compares these strings by value cannot tell those fields
 * apart.
 */
using UnityEngine;

public class ControlsData
{
    /// <summary>
    /// INTERACT, MOUSE_INTERACT and INTERACT_ALL all hold "#Interact#", so a check against any one
    /// of them also matches the other two.
    /// </summary>
    public static string INTERACT = "#Interact#";
    public static string MOUSE_INTERACT = "#Interact#";
    /// <summary>
    /// CANCEL and MOUSE_CANCEL share one token in the same way as the interact pair.
    /// </summary>
    public static string CANCEL = "#Cancel#";
    public static string MOUSE_CANCEL = "#Cancel#";
    public static string CHANGE_CAMERA = "#Change Camera#";
    public static string HELP = "#Help#";
    public static string TUTORIALS = "#Tutorials#";
    public static string CONTROLS = "#Controls#";
    public static string FEEDBACK_MANAGER = "#FeedbackManager#";
    public static string QUICK_SAVE = "#Quick Save#";
    public static string QUICK_LOAD = "#Quick Load#";
    public static string TABLET = "#Tablet#";
    public static string FLASHLIGHT = "#Flashlight#";
    public static string MAP = "#Map#";
    public static string INVENTORY = "#Inventory#";
    /// <summary>
    /// The walking axes use the bare move names; the rover, crane and quad variants add the vehicle
    /// name inside the delimiters, so each context keeps its own distinct token.
    /// </summary>
    public static string MOVE_HORIZONTAL = "#Move Horizontal#";
    public static string MOVE_VERTICAL = "#Move Vertical#";
    public static string CROUCH = "#Crouch#";
    public static string JUMP = "#Jump#";
    public static string SPRINT = "#Sprint#";
    public static string ROVER_HORIZONTAL = "#Move Horizontal Vehicle#";
    public static string ROVER_VERTICAL = "#Move Vertical Vehicle#";
    /// <summary>
    /// The token text differs from the field name, so search for the string itself when tracing
    /// where this action is used.
    /// </summary>
    public static string CONNECT_SEMITRAILER = "#TrailerAttachDetach#";
    public static string PAUSE_MENU = "#PauseMenu#";
    public static string CHANGE_TO_CRAINE = "#ChangeToCrain#";
    /// <summary>
    /// Ordinary C# string comparison is case-sensitive, so "#HandBrake#" here and "#Handbrake
    /// Quad#" below differ in case as well as in wording.
    /// </summary>
    public static string HANDBRAKE_START = "#HandBrake#";
    /// <summary>
    /// The token names a scroll axis, not a button.
    /// </summary>
    public static string MOUSE_ZOOM = "#Mouse ScrollWheel#";
    public static string SPLIT = "#UISplitModifier#";
    public static string AUTO_WALK = "#AutoWalk#";
    public static string NIGHT_VISION = "#NightVision#";
    public static string RADAR = "#Radar#";
    public static string RESET = "#Reset#";

    //crane
    public static string CRAIN_HORIZONTAL = "#Move Horizontal Crain#";
    /// <summary>
    /// The crane axes and modifiers that follow each use a token of their own.
    /// </summary>
    public static string CRAIN_VERTICAL = "#Move Vertical Crain#";
    public static string CRAIN_SIZE_MODIFIER = "#CrainSizeModifier#";
    public static string CRAIN_END_MODIFIER = "#CrainEndRotationModifier#";
    public static string CRAIN_CHANGE_TO_DRIVE = "#ChangeToDrive#";
    public static string CRAIN_GRABBER_OPEN = "#GrabberOpen#";
    public static string CRAIN_GRABBER_CLOSE = "#GrabberClose#";
    public static string CRAIN_AUTOMATIC_GRAB = "#Automatic grab#";
    /// <summary>
    /// Manual camera mode has separate tokens for switching on and switching back, rather than one
    /// toggle.
    /// </summary>
    public static string MOUSE_CAMERA_MODE_ON = "#ManualCameraModeCrain#";
    public static string MOUSE_CAMERA_MODE_OFF = "#ManualCameraModeCrainBack#";
    /// <summary>
    /// The "NoKeybard" prefix is part of each token, and any lookup must match it exactly as
    /// spelled.
    /// </summary>
    public static string MOUSE_HORIZONTAL_CRANE = "#NoKeybardMove Horizontal Crain#";
    public static string MOUSE_VERTICAL_CRANE = "#NoKeybardMove Vertical Crain#";
    public static string MOUSE_VERTICAL_ARM2_CRANE = "#NoKeybardMove Vertical Crain Arm2#";
    public static string MOUSE_SIZE_CRANE = "#NoKeybardCrainSize#";
    public static string BUTTON_ZOOM_CRANE = "#ZoomCameraCrain#";

    //quad
    public static string CRUISE_CONTROL = "#CruiseControl#";
    /// <summary>
    /// The quad group mirrors the rover axes but carries its own brake, lights and jet tokens.
    /// </summary>
    public static string QUAD_HORIZONTAL = "#Move Horizontal Quad#";
    public static string QUAD_VERTICAL = "#Move Vertical Quad#";
    public static string QUAD_BRAKE = "#Handbrake Quad#";
    public static string QUAD_LIGHTS = "#Quad lights#";
    public static string QUAD_JET = "#Quad jet#";

    //mechanic workbench
    public static string WORKBENCH_ROTATE_HORIZONTAL = "#WorkbenchRotateHorizontal#";
    /// <summary>
    /// Rotation and chair movement at the workbench each have their own vertical or horizontal
    /// token.
    /// </summary>
    public static string WORKBENCH_ROTATE_VERTICAL = "#WorkbenchRotateVertical#";
    public static string WORKBENCH_CHAIR_VERTICAL = "#WorkbenchMoveChair#";
    public static string WORKBENCH_INTERACT = "#WorkbenchInteract#";
    public static string WORKBENCH_CANCEL = "#WorkbenchCancel#";
    public static string WORKBENCH_PRECISION_TOOL = "#PrecisionTool#";
    public static string WORKBENCH_SCROLL = "#WorkbenchScroll#";
    /// <summary>
    /// WORKBENCH_SCROLL, MOUSE_WORKBENCH_SCROLL and WORKBENCH_SCROLL_VERTICAL all hold
    /// "#WorkbenchScroll#".
    /// </summary>
    public static string MOUSE_WORKBENCH_SCROLL = "#WorkbenchScroll#";
    public static string WORKBENCH_SCROLL_VERTICAL = "#WorkbenchScroll#";
    public static string WORKBENCH_MONITOR_VERTICAL = "#WorkbenchMonitorForward#";
    public static string WORKBENCH_MONITOR_HORIZONTAL = "#WorkbenchMonitorSide#";
    public static string WORKBENCH_MONITOR_HIDE = "#WorkbenchHideMonitor#";
    public static string WORKBENCH_CHANGE_CAMERA_PROFILE = "#WorkbenchChangeCameraProfile#";
    public static string WORKBENCH_START_ROTATE_BOARD = "#WorkbenchStartRotateBoard#";
    public static string WORKBENCH_ROTATE_BOARD_HORIZONTAL = "#WorkbenchRotateBoard#";
    /// <summary>
    /// WORKBENCH_BOARD_FLIP holds the same token as WORKBENCH_START_ROTATE_BOARD.
    /// </summary>
    public static string WORKBENCH_BOARD_FLIP = "#WorkbenchStartRotateBoard#";
    public static string WORKBENCH_EXIT = "#WorkbenchExit#";
    /// <summary>
    /// WORKBENCH_CHANGE_MONITOR_PROFILE holds the same token as WORKBENCH_CHANGE_CAMERA_PROFILE.
    /// </summary>
    public static string WORKBENCH_CHANGE_MONITOR_PROFILE = "#WorkbenchChangeCameraProfile#";

    public static string QUEST_LOG_TRACKING_MISSION = "#QuestLogClick#";

    /// <summary>
    /// The six hotbar slots differ only by the trailing digit in the token.
    /// </summary>
    public static string HOTBAR_1 = "#Hotbar1#";
    public static string HOTBAR_2 = "#Hotbar2#";
    public static string HOTBAR_3 = "#Hotbar3#";
    public static string HOTBAR_4 = "#Hotbar4#";
    public static string HOTBAR_5 = "#Hotbar5#";
    public static string HOTBAR_6 = "#Hotbar6#";
    public static string CHANGE_HELMET = "#ChangeHelmet#";

    //UI
    public static string UI_ACTION = "#UIActionButton#";
    /// <summary>
    /// The UI tokens carry a "UI" prefix, which keeps them apart from similar gameplay actions such
    /// as CANCEL and SPLIT.
    /// </summary>
    public static string UI_SUBMIT = "#UISubmit#";
    public static string UI_HORIZONTAL = "#UIHorizontal#";
    public static string UI_VERTICAL = "#UIVertical#";
    public static string UI_CANCEL = "#UICancel#";
    public static string UI_SWITCH_TABS = "#UISwitchTabs#";
    public static string UI_SWITCH_CATEGORY = "#UISwitchCategory#";
    public static string UI_SCROLL_HORIZONTAL = "#UIScrollHorizontal#";
    public static string UI_SCROLL_VERTICAL = "#UIScrollVertical#";
    public static string UI_SPLIT_BUTTON = "#UISplitButton#";
    public static string UI_DROP_BUTTON = "#UIDropButton#";
    public static string UI_TRANSFER_MODIFIER = "#UITransferModifier#";
    public static string UI_TRANSFER_ALL_MODIFIER = "#UITransferAllModifier#";

    public static string MAP_GO_TO_PLAYER = "#MapGoToPlayer#";
    public static string MAP_PIN = "#MapPin#";
    public static string MAP_OPEN_PIN_LIST = "#MapOpenPinList#";

    /// <summary>
    /// INTERACT_ALL is the third field that resolves to "#Interact#".
    /// </summary>
    public static string INTERACT_ALL = "#Interact#";

    /// <summary>
    /// The token for the hotbar wheel is "GamepadHotbar", which does not match the field name.
    /// </summary>
    public static string HOTBAR_WHEEL = "#GamepadHotbar#";
    public static string ALTERNATIVE_INTERACT = "#AlternativeInteract#";
    public static string ROTATE_OBJECT = "#RotateObject#";
    public static string PLANTS_CRATE_VERTICAL = "#PlantsCrateVertical#";
    public static string TOGGLE_INTERACTABLE_OUTLINE = "#ToggleInteractablesOutline#";
}
