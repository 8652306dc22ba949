/*
 * Drives Rewired input for player 0 by choosing which controller map categories are enabled and
 * which input-variable objects are polled each frame. Awake fetches the player, builds one
 * IInputVariable list per InputMap value (inputVarDefault plus that mode's own objects) and calls
 * OnStart on them. Each set*Input method funnels into SwitchToMaps, which disables every map,
 * enables the named categories in LayoutName's layout, optionally lights an RGB key set, records
 * LastInputMap and swaps the polled variable list, resetting variables that drop out. Update polls
 * only the current list, and disableMaps blocks input until the next Update re-applies
 * LastInputMap.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Rewired;
using UltimateSurvival;
using UnityEngine;

public class RewiredInputManager : MonoBehaviour
{

    private List<ControllerMap> inputMap = new List<ControllerMap>();
    /// <summary>
    /// Rewired player index fetched in Awake; every map change in this class goes through that one
    /// player.
    /// </summary>
    private int playerId = 0;
    private Rewired.Player playerInput;
    /// <summary>
    /// Set by disableMaps; GetInput clears it on the next Update and re-applies LastInputMap.
    /// </summary>
    private bool block = false;

    /// <summary>
    /// Frames still to skip in GetInput; set to 2 after a blocked input is restored.
    /// </summary>
    private int lastFrameBlock = 0;

    /// <summary>
    /// Once a layout lookup fails, every later SwitchToMaps call skips LayoutName and enables maps
    /// in the "Default" layout, since nothing here clears this flag.
    /// </summary>
    private bool wasFoundError = false;
    public int LayoutId { get; private set; }
    /// <summary>
    /// Layout name tried first when enabling map categories; LayoutId then records the resolved
    /// layout's id.
    /// </summary>
    public string LayoutName { get; set; } = "Default";

    public InputVariableDefault inputVarDefault = new InputVariableDefault();
    public InputVariablePlayerMovement inputVarPlayerMovement = new InputVariablePlayerMovement();
    public InputVariableTouchscreen inputVarTouchscreen = new InputVariableTouchscreen();
    public InputVariableTabletShortcuts inputVarTabletShortcuts = new InputVariableTabletShortcuts();
    public InputVariableRover inputVarRover = new InputVariableRover();
    public InputVariableQuad inputVarQuad = new InputVariableQuad();
    public InputVariableRoverCrain inputVarRoverCrain = new InputVariableRoverCrain();
    public InputVariableWorkbench inputVarWorkbench = new InputVariableWorkbench();
    public InputVariableUI inputVarUI = new InputVariableUI();
    public InputVariableHelicopterDrone inputVarHelicopterDrone = new InputVariableHelicopterDrone();

    /// <summary>
    /// Filled once in SetInputVariables with an entry for every InputMap value, so the lookup in
    /// SwitchInputVariables always finds a list.
    /// </summary>
    private Dictionary<InputMap, List<IInputVariable>> inputVariables = new Dictionary<InputMap, List<IInputVariable>>();

    /// <summary>
    /// Variables polled each Update; empty until the first SwitchToMaps call, so no input is read
    /// before a mode is set.
    /// </summary>
    private List<IInputVariable> currentInputKeys = new List<IInputVariable>();
    private List<IInputVariable> oldInputKeys = new List<IInputVariable>();

    public enum InputMap
    {
        Touchscreen,
        PlayerMovement,
        Rover,
        Quad,
        RoverCrain,
        Workbench,
        HelicopterDrone,
        Default
    }

    private InputMap _lastInputMap = InputMap.PlayerMovement;

    public InputMap LastInputMap
    {
        get { return _lastInputMap; }
        set
        {
            if (_lastInputMap != value)
            {
                _lastInputMap = value;
            }
        }
    }

    private void Update()
    {
        GetInput();
    }


    private void Awake()
    {
        playerInput = Rewired.ReInput.players.GetPlayer(playerId);
        inputMap.AddRange(playerInput.controllers.maps.GetAllMaps());
        SetInputVariables();
    }

    /// <summary>
    /// Re-enables the maps for the given input map, Default included.
    /// </summary>
    public void setLastInputMap(InputMap inputMap)
    {
        switch (inputMap)
        {
            case InputMap.PlayerMovement:
                setPlayerMovementInput();
                break;

            case InputMap.Quad:
                setQuadInput();
                break;

            case InputMap.Rover:
                setRoverInput();
                break;

            case InputMap.RoverCrain:
                setRoverCrainInput();
                break;

            case InputMap.Touchscreen:
                setTouchscreenInput();
                break;

            case InputMap.Workbench:
                setWorkbenchInput();
                break;

            case InputMap.HelicopterDrone:
                setHelicopterDroneInput();
                break;

            case InputMap.Default:
                setDefaultInput();
                break;
        }
    }

    /// <summary>
    /// Restores a saved mode, not always the same one: Default, Touchscreen and HelicopterDrone
    /// load as PlayerMovement, RoverCrain loads as Rover, the rest load as themselves.
    /// </summary>
    public void SetInputMapFromLoad(InputMap inputMap)
    {
        switch (inputMap)
        {
            case InputMap.Default:
                setPlayerMovementInput();
                break;

            case InputMap.PlayerMovement:
                setPlayerMovementInput();
                break;

            case InputMap.Quad:
                setQuadInput();
                break;

            case InputMap.Rover:
                setRoverInput();
                break;

            case InputMap.RoverCrain:
                setRoverInput();
                break;

            case InputMap.Touchscreen:
                setPlayerMovementInput();
                break;

            case InputMap.Workbench:
                setWorkbenchInput();
                break;

            case InputMap.HelicopterDrone:
                setPlayerMovementInput();
                break;
        }
    }

    #region input methods

    public void setTouchscreenInput()
    {
        SwitchToMaps(InputMap.Touchscreen, null, "UI", "Default", "Touchscreen");
    }

    public void setPlayerMovementInput()
    {
        // This switch passes no key set to SwitchToMaps, so restoring the last device colors here
        // is the only lighting change it makes.
        MonoSingleton<RGBcontroller>.Instance.LightAllDevicesWithLastColors();
        SwitchToMaps(InputMap.PlayerMovement, null, "Default", "PlayerMovement");
    }

    public void setRoverInput()
    {
        SwitchToMaps(InputMap.Rover, SetOfKeys.Rover, "Default", "Vehicle");
    }

    public void setQuadInput()
    {
        SwitchToMaps(InputMap.Quad, SetOfKeys.Quad, "Default", "Vehicle");
    }

    public void setRoverCrainInput()
    {
        SwitchToMaps(InputMap.RoverCrain, SetOfKeys.Crain, "Default", "RoverCrain");
    }

    public void setWorkbenchInput()
    {
        SwitchToMaps(InputMap.Workbench, SetOfKeys.WorkBench, "Default", "Workbench");
    }

    public void setHelicopterDroneInput()
    {
        SwitchToMaps(InputMap.HelicopterDrone, SetOfKeys.Helicopter, "Default", "Vehicle");
    }

    public void setDefaultInput()
    {
        // Passes SetOfKeys.None explicitly, so unlike the null of the touchscreen and movement
        // switches, the key-set lighting call still runs.
        SwitchToMaps(InputMap.Default, SetOfKeys.None, "Default");
    }

    #endregion


    /// <summary>
    /// Categories are enabled in the given order and LayoutId ends as the layout of the last one
    /// handled; for the PlayerMovement switch the log lists "Default", "PlayerMovement".
    /// </summary>
    private void SwitchToMaps(InputMap inputMapToSet, SetOfKeys? rgbLightToSet = null, params string[] mapsToEnable)
    {
        var sb = new StringBuilder("Input map switched, current active: ");

        if (rgbLightToSet.HasValue)
            MonoSingleton<RGBcontroller>.Instance.LightKeySet(rgbLightToSet.Value);

        // Everything is disabled first so only the listed categories stay active after the switch.
        playerInput.controllers.maps.SetAllMapsEnabled(false);


        for(int i = 0; i < mapsToEnable.Length; i++)
        {
            if (!wasFoundError)
            {
                try
                {
                    playerInput.controllers.maps.SetMapsEnabled(true, mapsToEnable[i], LayoutName);

                    // Reads the layout id from the map of the last active controller, falling back
                    // to the keyboard when none has been active.
                    LayoutId = playerInput.controllers.maps.GetMap(ReInput.controllers.GetLastActiveController() ?? ReInput.controllers.Keyboard, mapsToEnable[i], LayoutName).layoutId;
                }
                catch (System.Exception ex)
                {
                    // Any exception from enabling or reading the layout lands here; the failing
                    // category is enabled in the "Default" layout and LayoutId becomes 0.
                    SetDefaultMap(mapsToEnable, i);

                    Debug.LogError($"Layout not found: {ex.Message} set default layout {LayoutId}");
                    wasFoundError = true;
                }
            }
            else
            {
                SetDefaultMap(mapsToEnable, i);
            }

            sb.Append($"\"{mapsToEnable[i]}\"");

            if (i < mapsToEnable.Length - 1)
                sb.Append(", ");
        }
            
        LastInputMap = inputMapToSet;
        SwitchInputVariables(inputMapToSet);
        Debug.LogError($"[Input] {sb.ToString()}");
    }

    private void SetDefaultMap(string[] mapsToEnable, int i)
    {
        playerInput.controllers.maps.SetMapsEnabled(true, mapsToEnable[i], "Default");
        LayoutId = 0;
    }

    /// <summary>
    /// Toggles one category without disabling others or changing LastInputMap, yet always swaps the
    /// polled variables to the PlayerMovement set.
    /// </summary>
    public void SetMapWithoutRemeberIt(string mapName, bool value)
    {
        playerInput.controllers.maps.SetMapsEnabled(value, mapName);
        SwitchInputVariables(InputMap.PlayerMovement);
    }

    /// <summary>
    /// Blocks only until the next Update: GetInput then polls once with maps off, re-applies
    /// LastInputMap and skips the following two frames.
    /// </summary>
    public void disableMaps()
    {
        playerInput.controllers.maps.SetAllMapsEnabled(false);
        block = true;
    }
    
    /// <summary>
    /// PlayerMovement, Touchscreen and Default have no key set of their own and map to None.
    /// </summary>
    public SetOfKeys GetLastUsedKeySet()
    {

        switch (this.LastInputMap)
        {
            case InputMap.Rover:
                return SetOfKeys.Rover;
            case InputMap.Quad:
                return SetOfKeys.Quad;
            case InputMap.RoverCrain:
                return SetOfKeys.Crain;
            case InputMap.Workbench:
                return SetOfKeys.WorkBench;
            case InputMap.HelicopterDrone:
                return SetOfKeys.Helicopter;
            default:
                return SetOfKeys.None;
        }
    }

    #region Update Inputs

    private void GetInput()
    {
        // Countdown from a restored block: with lastFrameBlock at 2 the next two Updates return
        // here without polling.
        if (lastFrameBlock > 0)
        {
            lastFrameBlock--;
            return;
        }

        foreach (IInputVariable inputVariable in currentInputKeys)
        {
            inputVariable.UpdateKeys();
        }

        if (block)
        {
            block = false;
            setLastInputMap(LastInputMap);
            lastFrameBlock = 2;
        }
    }

    /// <summary>
    /// Every mode's list starts with inputVarDefault; Touchscreen adds both the UI and touchscreen
    /// variables, Default adds nothing more.
    /// </summary>
    private List<IInputVariable> GetInputVariable(InputMap inputMap)
    {
        List<IInputVariable> list = new List<IInputVariable>();

        list.Add(inputVarDefault);

        switch (inputMap)
        {
            case InputMap.PlayerMovement:
                list.Add(inputVarPlayerMovement);
                break;
            case InputMap.Rover:
                list.Add(inputVarRover);
                break;
            case InputMap.Touchscreen:
                list.Add(inputVarUI);
                list.Add(inputVarTouchscreen);
                break;
            case InputMap.Quad:
                list.Add(inputVarQuad);
                break;
            case InputMap.RoverCrain:
                list.Add(inputVarRoverCrain);
                break;
            case InputMap.Workbench:
                list.Add(inputVarWorkbench);
                break;
            case InputMap.HelicopterDrone:
                list.Add(inputVarHelicopterDrone);
                break;
        }

        return list;
    }

    private void SetInputVariables()
    {
        inputVariables.Clear();

        foreach (InputMap item in Enum.GetValues(typeof(InputMap)))
        {
            inputVariables.Add(item, GetInputVariable(item));
        }

        // inputVarDefault sits in every list, so its OnStart runs once per InputMap value, eight
        // times, while each other variable runs once.
        foreach (List<IInputVariable> item in inputVariables.Values)
        {
            foreach (IInputVariable item2 in item)
            {
                item2.OnStart(playerInput);
            }
        }
    }

    /// <summary>
    /// Diffs the old list against the new one: switching PlayerMovement to Rover resets the
    /// movement variables, while inputVarDefault, present in both, keeps its state.
    /// </summary>
    private void SwitchInputVariables(InputMap inputMapToSet)
    {
        oldInputKeys = new List<IInputVariable>();
        oldInputKeys.AddRange(new List<IInputVariable>(currentInputKeys));
        currentInputKeys = null;

        inputVariables.TryGetValue(inputMapToSet, out currentInputKeys);

        foreach (IInputVariable oldKey in oldInputKeys)
        {
            if (!currentInputKeys.Contains(oldKey))
            {
                oldKey.ResetVariables();
            }
        }
    }
    #endregion

    public class InputVariableTabletShortcuts
    {

    }
}
