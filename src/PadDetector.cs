/*
 * Tracks which input device the first Rewired player last used, and turns a controller element
 * into a sprite index in a TextMesh Pro sprite atlas. Awake keeps one persistent instance. That
 * instance subscribes to Rewired connection events and seeds the last-used device with the first
 * joystick, or with the keyboard when no joystick is connected. Other code must call
 * UpdateLastDevice to refresh that device; it raises OnControllerLastUseChange only when the
 * device changes. GetSpriteIndex first looks for a sprite table whose hardware GUID matches the
 * controller. If none matches, it falls back to the shared template table through the controller's
 * first template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using Rewired.Data.Mapping;
using Sirenix.Serialization;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using TMPro;

public class PadDetector : SerializedMonoBehaviour
{
    /// <summary>
    /// Set only by the first component to run Awake; later copies destroy their GameObject instead.
    /// </summary>
    public static PadDetector Instance;
    public Rewired.UI.ControlMapper.TranslationRewiredData translationData;
    private Player player;
    /// <summary>
    /// Compared by reference in UpdateLastDevice, so listeners hear only real changes of device.
    /// </summary>
    private Controller LastUsedController;

    /// <summary>
    /// Fallback table keyed by template element id, used when no hardware-specific table matches
    /// the controller.
    /// </summary>
    [OdinSerialize] private PadDetector.GamepadSprites templateGamepadSprites;
    /// <summary>
    /// Set once the Rewired handlers are added, so OnDestroy removes them only on the instance that
    /// added them.
    /// </summary>
    private bool hasEvents;

    /// <summary>
    /// One sprite table per hardware joystick map: keys are element identifier ids, values are
    /// sprite names in the icon atlas.
    /// </summary>
    [Serializable]
    public class GamepadSprites
    {
        [SerializeField]
        private HardwareJoystickMap joystick;
        public HardwareJoystickMap Joystick { get { return joystick; } }
        [SerializeField]
        private Dictionary<int, string> indexSpritePair = new Dictionary<int, string>();

        /// <summary>
        /// Returns false with spriteIndex set to null when the id has no entry.
        /// </summary>
        public bool GetSpriteIndex(int index, out string spriteIndex)
        {
            return indexSpritePair.TryGetValue(index, out spriteIndex);
        }
    }

    /// <summary>
    /// Searched in list order; the first entry whose GUID matches the controller settles the
    /// result, even if it lacks the element.
    /// </summary>
    [OdinSerialize] private List<PadDetector.GamepadSprites> gamepadSprites = new List<PadDetector.GamepadSprites>();
    /// <summary>
    /// Scratch list reused by GetSpriteIndex to avoid a new allocation per call; cleared before
    /// each use.
    /// </summary>
    private List<ControllerTemplateElementTarget> tempTemplateElementTargets = new List<ControllerTemplateElementTarget>();
    /// <summary>
    /// Receives the new device, which can be null when neither keyboard nor first joystick is
    /// available.
    /// </summary>
    [HideInInspector] public UnityAction<Controller> OnControllerLastUseChange;

    [SerializeField] private TMP_SpriteAsset iconAtlas;


    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
            Initialization();
        }
        else
        {
            DestroyImmediate(this.gameObject);
        }
        // Seeds the comparison value so the first UpdateLastDevice call fires only if the device
        // actually differs.
        if (ReInput.controllers.joystickCount > 0)
        {
            LastUsedController = ReInput.controllers.Joysticks[0];
        }
        else
        {
            LastUsedController = ReInput.controllers.Keyboard;
        }
    }

    private void Initialization()
    {
        player = ReInput.players.GetPlayer(0);

        ReInput.ControllerConnectedEvent += OnControllerConnected;
        ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;

        hasEvents = true;
    }

    private void OnControllerConnected(ControllerStatusChangedEventArgs args)
    {
        Debug.Log("A controller was connected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
    }

    private void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
    {
        Debug.Log("A controller was disconnected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
    }

    public void UpdateLastDevice()
    {
        var currentController = player.controllers.GetLastActiveController();
        // Mouse or no activity falls back to keyboard, then first joystick, then null; so the
        // mouse never becomes the last-used device here.
        if (currentController == null || currentController.type == ControllerType.Mouse)  //Fail safe if switched from controll to mouse
        {
            if (ReInput.controllers.Keyboard == null)
            {
                if (ReInput.controllers.Joysticks[0] == null)
                {
                    currentController = null;
                }
                else
                {
                    currentController = ReInput.controllers.Joysticks[0];
                }
            }
            else
            {
                currentController = ReInput.controllers.Keyboard;
            }
        }
        if (currentController != LastUsedController)
        {
            LastUsedController = currentController;
            if (OnControllerLastUseChange != null)
            {
                OnControllerLastUseChange(currentController);
            }
        }
    }

    /// <summary>
    /// Unlike GetLastUsedDevice, this has no fallback and can return the mouse or null.
    /// </summary>
    public Controller GetRealLastActiveCotnroller()
    {
        return player.controllers.GetLastActiveController();
    }

    public Controller GetLastUsedDevice()
    {
        return LastUsedController;
    }

    private void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args)
    {
        Debug.Log("A controller is being disconnected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
    }
    /// <summary>
    /// Returns false with spriteIndex 0 when no sprite is found. Example: a controller whose GUID
    /// matches the second table, and whose element id is in that table, gets the atlas index of the
    /// mapped sprite name and true.
    /// </summary>
    public bool GetSpriteIndex(Controller controller, ActionElementMap action, out int spriteIndex)
    {
        spriteIndex = 0;
        string spriteIndexName = "";
        for (int c_i = 0; c_i < gamepadSprites.Count; c_i++)
        {
            if (gamepadSprites[c_i].Joystick.Guid == controller.hardwareTypeGuid)
            {
                if (gamepadSprites[c_i].GetSpriteIndex(action.elementIdentifierId, out spriteIndexName))
                {
                    spriteIndex = iconAtlas.GetSpriteIndexFromName(spriteIndexName);
                    return true;
                }
                // A matching hardware table without this element ends the lookup; the template
                // fallback is not tried.
                return false;
            }
        }

        // Only the first template and, below, its first element target are used.
        if (controller.templateCount == 0) return false;
        IControllerTemplate template = controller.Templates[0];
        tempTemplateElementTargets.Clear();
        if (template.GetElementTargets(action, tempTemplateElementTargets) == 0) return false;

        // Just use first one
        ControllerTemplateElementTarget target = tempTemplateElementTargets[0];
        if (templateGamepadSprites.GetSpriteIndex(target.element.id, out spriteIndexName))
        {
            spriteIndex = iconAtlas.GetSpriteIndexFromName(spriteIndexName);
            return true;
        }
        return false;
    }

    private void OnDestroy()
    {
        if (hasEvents)
        {
            // Handlers are instance methods, so removal must happen on this same instance to
            // detach them.
            ReInput.ControllerConnectedEvent -= OnControllerConnected;
            ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
            ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;
        }
    }
}
