// Stand-in for Rewired's Control Mapper (Rewired.UI.ControlMapper): the mapper screen's state, events and saving, and the language data base its texts come from.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Rewired.UI.ControlMapper
{
    /// <summary>
    /// The remapping screen. No screen is drawn: Open/Close keep its state and raise its events, a save writes the
    /// players' maps through ReInput.userDataStore. A key is bound with AssignKey (RewiredEngine.cs).
    /// </summary>
    public partial class ControlMapper : MonoBehaviour
    {
        /// <summary>Raised when a binding is changed in the mapper.</summary>
        public static event Action OnBindChange;
        public static ControlMapper Instance { get; private set; }

        public event Action ScreenOpenedEvent;
        public event Action ScreenClosedEvent;
        /// <summary>What the scene runs when the screen opens or closes.</summary>
        [SerializeField] UnityEvent _onScreenOpened = new UnityEvent();
        [SerializeField] UnityEvent _onScreenClosed = new UnityEvent();

        public bool isOpen { get; private set; }
        /// <summary>The keyboard layout whose maps the mapper shows.</summary>
        public int LayoutId { get; set; }
        public int currentMapCategoryId { get; private set; }

        void Awake() { if (Instance == null) Instance = this; }
        void OnDestroy() { if (Instance == this) Instance = null; }

        public void Open()
        {
            if (isOpen) return;
            isOpen = true;
            ScreenOpenedEvent?.Invoke();
            _onScreenOpened.Invoke();
        }

        public void Close(bool save)
        {
            if (!isOpen) return;
            if (save) forceSave();
            isOpen = false;
            ScreenClosedEvent?.Invoke();
            _onScreenClosed.Invoke();
        }

        /// <summary>Selects the first map category, as the screen shows on opening.</summary>
        public void SetDefaultMapCategorySelection()
        {
            // The category is taken straight from ReInput.mapping, and no category at all gives id
            // 0; the real mapper chooses among the map categories of the mapping sets set up on
            // its own inspector.
            var first = ReInput.mapping.m_MapCategories.FirstOrDefault();
            currentMapCategoryId = first != null ? first.id : 0;
        }

        /// <summary>Saves the players' controller maps now.</summary>
        public void forceSave() => ReInput.userDataStore?.Save();
    }

    /// <summary>The texts of the Control Mapper; a game's data asset supplies them.</summary>
    public abstract partial class LanguageDataBase : ScriptableObject
    {
        public abstract bool ContainsCustomEntryKey(string key);
        public abstract string GetActionCategoryName(int id);
        public abstract string GetActionName(int actionId);
        public abstract string GetActionName(int actionId, AxisRange axisRange);
        public abstract string GetCalibrateAxisStep1WindowMessage(string axisName);
        public abstract string GetCalibrateAxisStep2WindowMessage(string axisName);
        public abstract string GetControllerAssignmentConflictWindowMessage(string joystickName, string otherPlayerName, string currentPlayerName);
        public abstract string GetControllerName(Controller controller);
        public abstract string GetCustomEntry(string key);
        public abstract string GetElementAlreadyInUseBlocked(string elementName);
        public abstract string GetElementAlreadyInUseCanReplace(string elementName, bool allowConflicts);
        public abstract string GetElementIdentifierName(ActionElementMap actionElementMap);
        public abstract string GetElementIdentifierName(Controller controller, int elementIdentifierId, AxisRange axisRange);
        public abstract string GetJoystickElementAssignmentPollingWindowMessage(string actionName);
        public abstract string GetJoystickElementAssignmentPollingWindowMessage_FullAxisFieldOnly(string actionName);
        public abstract string GetKeyboardElementAssignmentPollingWindowMessage(string actionName);
        public abstract string GetLayoutName(ControllerType controllerType, int id);
        public abstract string GetMapCategoryName(int id);
        public abstract string GetMouseAssignmentConflictWindowMessage(string otherPlayerName, string thisPlayerName);
        public abstract string GetMouseElementAssignmentPollingWindowMessage(string actionName);
        public abstract string GetMouseElementAssignmentPollingWindowMessage_FullAxisFieldOnly(string actionName);
        public abstract string GetPlayerName(int playerId);
        public abstract string ModifierKeyFlagsToString(ModifierKeyFlags flags);
        public abstract void Initialize();
        public abstract string actionColumnLabel { get; }
        public abstract string add { get; }
        public abstract string assignControllerButtonLabel { get; }
        public abstract string assignControllerWindowMessage { get; }
        public abstract string assignControllerWindowTitle { get; }
        public abstract string assignedControllersGroupLabel { get; }
        public abstract string calibrateAxisStep1WindowTitle { get; }
        public abstract string calibrateAxisStep2WindowTitle { get; }
        public abstract string calibrateControllerButtonLabel { get; }
        public abstract string calibrateControllerWindowTitle { get; }
        public abstract string calibrateWindow_calibrateButtonLabel { get; }
        public abstract string calibrateWindow_deadZoneSliderLabel { get; }
        public abstract string calibrateWindow_invertToggleLabel { get; }
        public abstract string calibrateWindow_sensitivitySliderLabel { get; }
        public abstract string calibrateWindow_zeroSliderLabel { get; }
        public abstract string cancel { get; }
        public abstract string controllerAssignmentConflictWindowTitle { get; }
        public abstract string controllerColumnLabel { get; }
        public abstract string controllerSettingsGroupLabel { get; }
        public abstract string default_ { get; }
        public abstract string done { get; }
        public abstract string doneButtonLabel { get; }
        public abstract string elementAssignmentConflictWindowMessage { get; }
        public abstract string elementAssignmentPrePollingWindowMessage { get; }
        public abstract string inputBehaviorSettingsButtonLabel { get; }
        public abstract string inputBehaviorSettingsWindowTitle { get; }
        public abstract string keyboardColumnLabel { get; }
        public abstract string mapCategoriesGroupLabel { get; }
        public abstract string mouseAssignmentConflictWindowTitle { get; }
        public abstract string mouseColumnLabel { get; }
        public abstract string no { get; }
        public abstract string none { get; }
        public abstract string okay { get; }
        public abstract string playersGroupLabel { get; }
        public abstract string remove { get; }
        public abstract string removeControllerButtonLabel { get; }
        public abstract string replace { get; }
        public abstract string restoreDefaultsButtonLabel { get; }
        public abstract string restoreDefaultsWindowMessage { get; }
        public abstract string restoreDefaultsWindowTitle { get; }
        public abstract string settingsGroupLabel { get; }
        public abstract string swap { get; }
        public abstract string yes { get; }
    }
}
