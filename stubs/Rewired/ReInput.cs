// Stand-in for Rewired's input system (Rewired): ReInput, players and their input, mapping data, controller events and the user data store; no input device is read.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }
    public enum ControllerElementType { Axis, Button }
    public enum AxisRange { Full, Positive, Negative }
    public enum AxisType { None, Normal, Split }
    public enum Pole { Positive, Negative }
    public enum ModifierKey { None, Control, Alt, Shift, Command }
    [Flags] public enum ModifierKeyFlags { None = 0, Control = 1, Alt = 2, Shift = 4, Command = 8 }

    /// <summary>Rewired's entry point. The stand-in has one player (id 0), a keyboard and a mouse, and no joysticks.</summary>
    public static class ReInput
    {
        public static readonly PlayerHelper players = new PlayerHelper();
        public static readonly ControllerHelper controllers = new ControllerHelper();
        public static readonly MappingHelper mapping = new MappingHelper();
        public static Data.UserDataStore userDataStore { get; set; } = new Data.UserDataStore_PlayerPrefs();

        /// <summary>
        /// Nothing in this stub raises these three events, so handlers added to them never run;
        /// Rewired raises them as controllers connect and disconnect.
        /// </summary>
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        public sealed class PlayerHelper
        {
            readonly List<Player> m_Players = new List<Player> { new Player(0, "Player0", "Player 0") };
            internal PlayerHelper() { }
            public int playerCount => m_Players.Count;
            internal IList<Player> All => m_Players;

            /// <summary>Run by the engine as a run starts: no button held or axis moved from a run before.</summary>
            [RuntimeInitializeOnLoadMethod]
            static void ResetInput() { foreach (var p in players.m_Players) p.ClearInput(); }

            /// <summary>The player with this id, or null when there is none.</summary>
            public Player GetPlayer(int playerId) => m_Players.FirstOrDefault(p => p.id == playerId);
        }

        public sealed class ControllerHelper
        {
            readonly List<Joystick> m_Joysticks = new List<Joystick>();
            internal Controller m_LastActive;
            internal ControllerHelper() { }
            public Keyboard Keyboard { get; } = new Keyboard();
            public Mouse Mouse { get; } = new Mouse();
            public IList<Joystick> Joysticks => m_Joysticks.AsReadOnly();
            public int joystickCount => m_Joysticks.Count;
            /// <summary>The controller that gave input last, or null before any input.</summary>
            public Controller GetLastActiveController() => m_LastActive;
        }

        /// <summary>The input manager's data: actions, categories and layouts (a scene's InputManager authors them).</summary>
        public sealed class MappingHelper
        {
            internal readonly List<InputAction> m_Actions = new List<InputAction>();
            internal readonly List<InputMapCategory> m_MapCategories = new List<InputMapCategory>();
            /// <summary>
            /// Awake in InputManager fills every list here but this one, so GetActionCategory finds
            /// nothing; Rewired's data always holds at least its Default action category.
            /// </summary>
            internal readonly List<InputCategory> m_ActionCategories = new List<InputCategory>();
            internal readonly List<(ControllerType type, InputLayout layout)> m_Layouts = new List<(ControllerType, InputLayout)>();
            internal MappingHelper() { }

            public InputAction GetAction(int actionId) => m_Actions.FirstOrDefault(a => a.id == actionId);
            public InputAction GetAction(string actionName) => m_Actions.FirstOrDefault(a => a.name == actionName);
            public InputMapCategory GetMapCategory(int mapCategoryId) => m_MapCategories.FirstOrDefault(c => c.id == mapCategoryId);
            public InputCategory GetActionCategory(int actionCategoryId) => m_ActionCategories.FirstOrDefault(c => c.id == actionCategoryId);
            public InputLayout GetLayout(ControllerType controllerType, int layoutId)
                => m_Layouts.Where(l => l.type == controllerType).Select(l => l.layout).FirstOrDefault(l => l.id == layoutId);
        }
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public string name { get; }
        public int controllerId { get; }
        public ControllerType controllerType { get; }
        public ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType)
        {
            this.name = name; this.controllerId = controllerId; this.controllerType = controllerType;
        }
    }

    public class InputAction
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public string descriptiveName { get; internal set; }
        public string positiveDescriptiveName { get; internal set; }
        public string negativeDescriptiveName { get; internal set; }
    }

    public class InputCategory
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public string descriptiveName { get; internal set; }
    }

    public class InputMapCategory : InputCategory { }

    public class InputLayout
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public string descriptiveName { get; internal set; }
    }

    /// <summary>
    /// One player's input. There is no device, so every button is up and every axis 0 until a host or test
    /// sets a state with SetButtonState / SetAxisValue (it counts as keyboard input; a button change shows from the next frame).
    /// </summary>
    public class Player
    {
        /// <summary>
        /// These times are fixed here; in Rewired the double-press and long-press times come from
        /// the input behaviour settings authored in the Input Manager.
        /// </summary>
        const float DoublePressTime = 0.3f;
        const float LongPressTime = 1f;

        sealed class ButtonState
        {
            public bool before, after;
            public int frame;
            public float downTime = float.NegativeInfinity, prevDownTime = float.NegativeInfinity;
            // A change shows from the next frame; a frame further ahead is from before the clock was reset (a new run): settled.
            public bool Pressed => Time.frameCount >= frame || frame > Time.frameCount + 1 ? after : before;
            public bool Changed => Time.frameCount == frame && after != before;
        }

        readonly Dictionary<string, ButtonState> m_Buttons = new Dictionary<string, ButtonState>();
        readonly Dictionary<string, float> m_Axes = new Dictionary<string, float>();

        internal void ClearInput() { m_Buttons.Clear(); m_Axes.Clear(); }

        internal Player(int id, string name, string descriptiveName)
        {
            this.id = id; this.name = name; this.descriptiveName = descriptiveName;
            controllers = new ControllerHelper(this);
        }

        public int id { get; }
        public string name { get; }
        public string descriptiveName { get; }
        public ControllerHelper controllers { get; }

        /// <summary>Sets the state of an action's button, as a device would (stand-in only, for hosts and tests).</summary>
        public void SetButtonState(string actionName, bool pressed)
        {
            if (!m_Buttons.TryGetValue(actionName, out var b)) m_Buttons[actionName] = b = new ButtonState();
            bool now = b.Pressed;
            if (now == pressed && b.after == pressed) return;
            b.before = now;
            b.after = pressed;
            b.frame = Time.frameCount + 1;
            if (pressed) { b.prevDownTime = b.downTime; b.downTime = Time.unscaledTime; }
            controllers.Touch();
        }

        /// <summary>Sets the value of an action's axis, as a device would (stand-in only, for hosts and tests).</summary>
        public void SetAxisValue(string actionName, float value)
        {
            m_Axes[actionName] = Mathf.Clamp(value, -1f, 1f);
            controllers.Touch();
        }

        ButtonState Button(string actionName) => actionName != null && m_Buttons.TryGetValue(actionName, out var b) ? b : null;
        float Held(ButtonState b) => Time.unscaledTime - b.downTime;

        public bool GetButton(string actionName) => Button(actionName)?.Pressed ?? false;
        public bool GetButtonDown(string actionName) { var b = Button(actionName); return b != null && b.Changed && b.after; }
        public bool GetButtonUp(string actionName) { var b = Button(actionName); return b != null && b.Changed && !b.after; }
        public bool GetButtonDoublePressDown(string actionName)
        {
            var b = Button(actionName);
            return b != null && b.Changed && b.after && b.downTime - b.prevDownTime <= DoublePressTime;
        }
        /// <summary>True once, when a press was not followed by a second one within the double-press time.</summary>
        public bool GetButtonSinglePressDown(string actionName)
        {
            var b = Button(actionName);
            if (b == null || b.downTime - b.prevDownTime <= DoublePressTime) return false;
            float t = Held(b);
            return t >= DoublePressTime && t - Time.unscaledDeltaTime < DoublePressTime;
        }
        public bool GetButtonLongPress(string actionName) { var b = Button(actionName); return b != null && b.Pressed && Held(b) >= LongPressTime; }
        public bool GetButtonLongPressDown(string actionName)
        {
            var b = Button(actionName);
            if (b == null || !b.Pressed) return false;
            float t = Held(b);
            return t >= LongPressTime && t - Time.unscaledDeltaTime < LongPressTime;
        }
        public bool GetAnyButtonDown() => m_Buttons.Values.Any(b => b.Changed && b.after);

        public float GetAxis(string actionName) => actionName != null && m_Axes.TryGetValue(actionName, out var v) ? v : 0f;
        /// <summary>
        /// Returns exactly what GetAxis returns; Rewired's GetAxis can differ from the raw value,
        /// because it applies the input behaviour's settings such as sensitivity, which GetAxisRaw
        /// skips.
        /// </summary>
        public float GetAxisRaw(string actionName) => GetAxis(actionName);

        public sealed class ControllerHelper
        {
            readonly Player m_Player;
            Controller m_LastActive;
            internal ControllerHelper(Player player) { m_Player = player; maps = new MapHelper(); }
            public MapHelper maps { get; }
            /// <summary>The controller this player used last, or null before any input.</summary>
            public Controller GetLastActiveController() => m_LastActive;
            /// <summary>
            /// The keyboard becomes the last active controller on every button or axis change, axes
            /// included, because this stub reads no device; Rewired reports the controller that
            /// actually gave the input.
            /// </summary>
            internal void Touch() { m_LastActive = ReInput.controllers.Keyboard; ReInput.controllers.m_LastActive = m_LastActive; }
        }

        /// <summary>The player's controller maps (a scene's InputManager authors them); enabling and lookups act on those it holds.</summary>
        public sealed class MapHelper
        {
            internal readonly List<ControllerMap> m_Maps = new List<ControllerMap>();
            internal MapHelper() { }

            public IEnumerable<ControllerMap> GetAllMaps() => m_Maps.ToArray();

            public void SetAllMapsEnabled(bool state) { foreach (var m in m_Maps) m.enabled = state; }
            public void SetMapsEnabled(bool state, string categoryName) { foreach (var m in m_Maps.Where(m => m.categoryName == categoryName)) m.enabled = state; }
            public void SetMapsEnabled(bool state, string categoryName, string layoutName)
            {
                foreach (var m in m_Maps.Where(m => m.categoryName == categoryName && m.layoutName == layoutName)) m.enabled = state;
            }

            public ControllerMap GetMap(Controller controller, string categoryName, string layoutName)
                => controller == null ? null : m_Maps.FirstOrDefault(m => m.controller == controller && m.categoryName == categoryName && m.layoutName == layoutName);

            /// <summary>Puts the controller type's maps back to their authored state.</summary>
            public void LoadDefaultMaps(ControllerType controllerType)
            {
                // Only each map's enabled state goes back to its authored value; the bindings stay
                // as edited or loaded. Rewired's LoadDefaultMaps reloads the maps themselves from
                // the Input Manager, bindings included.
                foreach (var m in m_Maps) if (m.controllerType == controllerType) m.enabled = m.m_EnabledByDefault;
            }

            IEnumerable<ActionElementMap> WithAction(Controller controller, string actionName, bool skipDisabledMaps)
            {
                var action = ReInput.mapping.GetAction(actionName);
                if (controller == null || action == null) yield break;
                foreach (var m in m_Maps.ToArray())
                {
                    if (m.controller != controller || skipDisabledMaps && !m.enabled) continue;
                    foreach (var e in m.AllMaps) if (e.actionId == action.id) yield return e;
                }
            }

            public ActionElementMap GetFirstElementMapWithAction(Controller controller, string actionName, bool skipDisabledMaps)
                => WithAction(controller, actionName, skipDisabledMaps).FirstOrDefault();
            public IEnumerable<ActionElementMap> ElementMapsWithAction(Controller controller, string actionName, bool skipDisabledMaps)
                => WithAction(controller, actionName, skipDisabledMaps);
            public IEnumerable<ActionElementMap> ButtonMapsWithAction(Controller controller, string actionName, bool skipDisabledMaps)
                => WithAction(controller, actionName, skipDisabledMaps).Where(e => e.elementType == ControllerElementType.Button);
        }
    }
}

namespace Rewired.Data
{
    /// <summary>Where players' controller maps are saved between runs.</summary>
    public abstract class UserDataStore
    {
        /// <summary>
        /// A plain abstract class here; in Rewired, UserDataStore is a MonoBehaviour component
        /// added to the Rewired Input Manager.
        /// </summary>
        public abstract void Save();
        public abstract void Load();
    }

    /// <summary>Keeps each player's maps in PlayerPrefs, one key a player: each map's state and its bindings.</summary>
    public class UserDataStore_PlayerPrefs : UserDataStore
    {
        /// <summary>
        /// All of a player's maps go under this one key, in a text format of this stub's own;
        /// Rewired's store keeps each controller map as XML under a key of its own, so data it
        /// saved cannot be read here.
        /// </summary>
        static string Key(Player p) => "RewiredSaveData|playerName=" + p.name + "|dataType=ControllerMaps";

        public override void Save()
        {
            foreach (var p in ReInput.players.All)
                PlayerPrefs.SetString(Key(p), string.Join(";", p.controllers.maps.m_Maps.Select(m => m.controllerType + ":" + m.categoryId + ":" + m.layoutId + ":" + (m.enabled ? 1 : 0)
                    + ":" + string.Join(",", m.m_Elements.Select(e => e.actionId + "." + e.elementIdentifierId + "." + (int)e.axisContribution)))));
            PlayerPrefs.Save();
        }

        public override void Load()
        {
            foreach (var p in ReInput.players.All)
            {
                if (!PlayerPrefs.HasKey(Key(p))) continue;
                foreach (var entry in PlayerPrefs.GetString(Key(p)).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var f = entry.Split(':');
                    if (f.Length != 5 || !Enum.TryParse(f[0], out ControllerType type)) continue;
                    foreach (var m in p.controllers.maps.m_Maps)
                    {
                        if (m.controllerType != type || m.categoryId.ToString() != f[1] || m.layoutId.ToString() != f[2]) continue;
                        m.enabled = f[3] == "1";
                        m.m_Elements.Clear();
                        foreach (var e in f[4].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Split('.').Select(int.Parse).ToArray()))
                            m.m_Elements.Add(ActionElementMap.ForElement(m, e[0], e[1], (Pole)e[2]));
                    }
                }
            }
        }
    }
}

namespace Rewired.Data.Mapping
{
    /// <summary>The authored description of one joystick model, known by its hardware Guid.</summary>
    public class HardwareJoystickMap : ScriptableObject
    {
        [SerializeField] string guid = "";
        public Guid Guid => Guid.TryParse(guid, out var g) ? g : Guid.Empty;
    }
}

namespace Rewired.Utils
{
    public static class MathTools
    {
        public static bool IsNear(float a, float b) => Math.Abs(a - b) <= 0.0001f;
    }
}

namespace Rewired.Demos { }
namespace Rewired.Components { }
namespace Rewired.ComponentControls.Effects { }
