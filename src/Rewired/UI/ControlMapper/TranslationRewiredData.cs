/*
 * Supplies the text the ControlMapper UI shows, mapping each fixed label, title and message to a
 * KeyTranslation key that is resolved through Language.Get, with messages filled in by
 * string.Format. Names of actions, map and action categories, and mouse elements pass through
 * GetCustomTranslation, which maps a Rewired name to a translation key through the serialized
 * _customTranslation list. A separate serialized key/value array becomes customDict in Initialize,
 * which must run before GetCustomEntry or ContainsCustomEntryKey. Keyboard element names are built
 * from localized modifier names, a separator and the key name, and unmodified arrow keys get
 * localized signs instead.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;
using System;

namespace Rewired.UI.ControlMapper {
    [Serializable]
    public class TranslationRewiredData : LanguageDataBase {
        

        /// <summary>
        /// Serialized modifier text; of its fields, only separator is read here, to join the
        /// modifier part to the key name and to decide whether modifiers are joined to each other.
        /// </summary>
        [SerializeField]
        ModifierKeys _modifierKeys;
         [Serializable] 
        protected class ModifierKeys {
            public string control = "Control";
            public string alt = "Alt";
            public string shift = "Shift";
            public string command = "Command";
            public string separator = " + ";
        }

        /// <summary>
        /// Raw key/value pairs edited in the inspector; Initialize turns them into customDict, and
        /// later edits to this array are not seen once that has run.
        /// </summary>
        [SerializeField]
        CustomEntry[] _customEntries;

        [Serializable]
        protected class CustomEntry {
            public string key;
            public string value;

            public CustomEntry() {}
            public CustomEntry(string key, string value) { this.key = key; this.value = value; }

            /// <summary>
            /// Builds a fresh dictionary in array order and never returns null, so a null array
            /// yields an empty dictionary. Null entries and entries with an empty key or value are
            /// dropped. On a duplicate key the first entry is kept and an error is logged, so
            /// [("a","1"),("a","2")] gives {"a":"1"} plus one log line.
            /// </summary>
            public static Dictionary<string, string> ToDictionary(CustomEntry[] array) { 
                if(array == null) return new Dictionary<string, string>();
                var output = new Dictionary<string, string>();
                for(int i = 0; i < array.Length; i++) {
                    if(array[i] == null) continue;
                    if(string.IsNullOrEmpty(array[i].key) || string.IsNullOrEmpty(array[i].value)) continue; // either key or value empty; ignore
                    // Checking first avoids the ArgumentException that Dictionary.Add throws on a
                    // duplicate key.
                    if(output.ContainsKey(array[i].key)) {
                       Debug.LogError("Key \"" + array[i].key + "\" is already in dictionary!"); 
                       continue;
                    }
                    output.Add(array[i].key, array[i].value);
                }
                return output;
            }
        }
        
      
            /// <summary>
            /// Ordered list searched by GetCustomTranslation; each pair maps a Rewired name
            /// (action, category, mouse element name) to the key handed to Language.Get.
            /// </summary>
            [SerializeField] List<TranslationPair> _customTranslation;
        

        /// <summary>
        /// Not serialized, so it starts false on each load; it makes Initialize run its body once
        /// per instance.
        /// </summary>
        bool _initialized = false;
        /// <summary>
        /// Adds predefined entries of new or override existing entries to the language data.
        /// </summary>
        public  override void Initialize() {
            // A repeat call returns here and keeps the dictionary built by the first call.
            if(_initialized) return; // init only once
            customDict = CustomEntry.ToDictionary(_customEntries);
            _initialized = true;
        }

        /// <summary>
        /// Stays null until Initialize runs, so GetCustomEntry and ContainsCustomEntryKey depend on
        /// Initialize having been called first.
        /// </summary>
        private Dictionary<string, string> customDict;
        /// <summary>
        /// Gets a custom translation from the language database. If the key is not found, an empty string will be returned.
        /// </summary>
        public  override string GetCustomEntry(string key) {
            // Null or empty keys are answered before the lookup, because Dictionary.TryGetValue
            // throws on a null key.
            if (string.IsNullOrEmpty(key)) return string.Empty;
           
            string value;
            // A missing key gives the same empty string as an empty key, so callers can't tell a
            // missing entry from a blank one; use ContainsCustomEntryKey for that.
            if(!customDict.TryGetValue(key, out value)) return string.Empty;
            return value;
           
        }

        /// <summary>
        /// Checks if a key is found in the language database.
        /// </summary>
        public  override bool ContainsCustomEntryKey(string key) {
            // Same null/empty guard as GetCustomEntry, returning false rather than passing null to
            // ContainsKey.
            if(string.IsNullOrEmpty(key)) return false;
           return customDict.ContainsKey(key);
        }

        /// <summary>
        /// Get a custom translation for control map category, action, controller and layout names.
        /// </summary>
        public string GetCustomTranslation(string key) {
            // Find a custom translation for the key.
            int index = _customTranslation.FindIndex(delegate(TranslationPair s) { return s.key == key; });
            // The search is linear with exact, case-sensitive matching, and the first matching
            // pair wins. When no pair matches, the key comes back with the "!BK: " prefix, so
            // "Jump" with no entry shows as "!BK: Jump".
            if(index == -1) return "!BK: " + key;
            // Translate read value
            return Language.Get(_customTranslation[index].translationKey);
        }
        

        /// <summary>
        /// Each of these properties looks the text up again through Language.Get on every read
        /// rather than caching it, so reads always reflect the language current at that moment.
        /// </summary>
        public override string yes { get { return Language.Get(KeyTranslation.Yes); } }
        public override string no { get { return Language.Get(KeyTranslation.No); } }
        public override string add { get { return Language.Get(KeyTranslation.Add); } }
        public override string replace { get { return Language.Get(KeyTranslation.Replace); } }
        public override string remove { get { return Language.Get(KeyTranslation.Remove); } }
        public override string swap { get { return Language.Get(KeyTranslation.Swap); } }
        public override string cancel { get { return Language.Get(KeyTranslation.Cancel); } }
        public override string none { get { return Language.Get(KeyTranslation.NoneKey); } }
        public override string okay { get { return Language.Get(KeyTranslation.Okay); } }
        public override string done { get { return Language.Get(KeyTranslation.Done); } }
        public override string default_ { get { return Language.Get(KeyTranslation.Default); } }
        public override string assignControllerWindowTitle { get { return Language.Get(KeyTranslation.AssignControllerWindowTitle); } }
        public override string assignControllerWindowMessage { get { return Language.Get(KeyTranslation.AssignControllerWindowMessage); } }
        public override string controllerAssignmentConflictWindowTitle { get { return Language.Get(KeyTranslation.ControllerAssignmentConflictWindowTitle); } }
        public override string elementAssignmentPrePollingWindowMessage { get { return Language.Get(KeyTranslation.ElementAssignmentPrePollingWindowMessage); } }
        public override string elementAssignmentConflictWindowMessage { get { return Language.Get(KeyTranslation.ElementAssignmentConflictWindowMessage); } }
        public override string mouseAssignmentConflictWindowTitle { get { return Language.Get(KeyTranslation.MouseAssignmentConflictWindowTitle); } }
        public override string calibrateControllerWindowTitle { get { return Language.Get(KeyTranslation.CalibrateControllerWindowTitle); } }
        public override string calibrateAxisStep1WindowTitle { get { return Language.Get(KeyTranslation.CalibrateAxisStep1WindowTitle); } }
        public override string calibrateAxisStep2WindowTitle { get { return Language.Get(KeyTranslation.CalibrateAxisStep2WindowTitle); } }
        public override string inputBehaviorSettingsWindowTitle { get { return Language.Get(KeyTranslation.InputBehaviorSettingsWindowTitle); } }
        public override string restoreDefaultsWindowTitle { get { return Language.Get(KeyTranslation.RestoreDefaultsWindowTitle); } }
        public override string actionColumnLabel { get { return Language.Get(KeyTranslation.ActionColumnLabel); } }
        public override string keyboardColumnLabel { get { return Language.Get(KeyTranslation.KeyboardColumnLabel); } }
        public override string mouseColumnLabel { get { return Language.Get(KeyTranslation.MouseColumnLabel); } }
        public override string controllerColumnLabel { get { return Language.Get(KeyTranslation.ControllerColumnLabel); } }
        public override string removeControllerButtonLabel { get { return Language.Get(KeyTranslation.RemoveControllerButtonLabel); } }
        public override string calibrateControllerButtonLabel { get { return Language.Get(KeyTranslation.CalibrateControllerButtonLabel); } }
        public override string assignControllerButtonLabel { get { return Language.Get(KeyTranslation.AssignControllerButtonLabel); } }
        public override string inputBehaviorSettingsButtonLabel { get { return Language.Get(KeyTranslation.InputBehaviorSettingsButtonLabel); } }
        public override string doneButtonLabel { get { return Language.Get(KeyTranslation.DoneButtonLabel); } }
        public override string restoreDefaultsButtonLabel { get { return Language.Get(KeyTranslation.RestoreDefaultsButtonLabel); } }
        public override string controllerSettingsGroupLabel { get { return Language.Get(KeyTranslation.ControllerSettingsGroupLabel); } }
        public override string playersGroupLabel { get { return Language.Get(KeyTranslation.PlayersGroupLabel); } }
        public override string assignedControllersGroupLabel { get { return Language.Get(KeyTranslation.AssignedControllersGroupLabel); } }
        public override string settingsGroupLabel { get { return Language.Get(KeyTranslation.SettingsGroupLabel); } }
        public override string mapCategoriesGroupLabel { get { return Language.Get(KeyTranslation.MapCategoriesGroupLabel); } }
        /// <summary>
        /// The wording depends on the live player count: with two or more players the multi-player
        /// message is used, and with one or zero the single-player one.
        /// </summary>
        public override string restoreDefaultsWindowMessage { get { return (ReInput.players.playerCount > 1) ? Language.Get(KeyTranslation.RestoreDefaultsWindowMessage_multiPlayer) : Language.Get(KeyTranslation.RestoreDefaultsWindowMessage_onePlayer); } }

        public override string calibrateWindow_deadZoneSliderLabel { get { return Language.Get(KeyTranslation.CalibrateWindow_deadZoneSliderLabel); } }
        public override string calibrateWindow_zeroSliderLabel { get { return Language.Get(KeyTranslation.CalibrateWindow_zeroSliderLabel); } }
        public override string calibrateWindow_sensitivitySliderLabel { get { return Language.Get(KeyTranslation.CalibrateWindow_sensitivitySliderLabel); } }
        public override string calibrateWindow_invertToggleLabel { get { return Language.Get(KeyTranslation.CalibrateWindow_invertToggleLabel); } }
        public override string calibrateWindow_calibrateButtonLabel { get { return Language.Get(KeyTranslation.CalibrateWindow_calibrateButtonLabel); } }
        

        /// <summary>
        /// The localized format string receives the joystick name as {0}, the other player as {1}
        /// and the current player as {2}, so each translation must use those indices.
        /// </summary>
        public override string GetControllerAssignmentConflictWindowMessage(string joystickName, string otherPlayerName, string currentPlayerName) { return string.Format(Language.Get(KeyTranslation.ControllerAssignmentConflictWindowMessage), joystickName, otherPlayerName, currentPlayerName); }
        public override string GetJoystickElementAssignmentPollingWindowMessage(string actionName) { return string.Format(Language.Get(KeyTranslation.JoystickElementAssignmentPollingWindowMessage), actionName); }
        public override string GetJoystickElementAssignmentPollingWindowMessage_FullAxisFieldOnly(string actionName) { return string.Format(Language.Get(KeyTranslation.JoystickElementAssignmentPollingWindowMessage_fullAxisFieldOnly), actionName); }
        public override string GetKeyboardElementAssignmentPollingWindowMessage(string actionName) { return string.Format(Language.Get(KeyTranslation.KeyboardElementAssignmentPollingWindowMessage), actionName); }
        public override string GetMouseElementAssignmentPollingWindowMessage(string actionName) { return string.Format(Language.Get(KeyTranslation.MouseElementAssignmentPollingWindowMessage), actionName); }
        public override string GetMouseElementAssignmentPollingWindowMessage_FullAxisFieldOnly(string actionName) { return string.Format(Language.Get(KeyTranslation.MouseElementAssignmentPollingWindowMessage_fullAxisFieldOnly), actionName); }
        public override string GetElementAlreadyInUseBlocked(string elementName) { return string.Format(Language.Get(KeyTranslation.ElementAlreadyInUseBlocked), elementName); }
        /// <summary>
        /// allowConflicts only selects which localized format is used; in both cases the element
        /// name is slot {0}.
        /// </summary>
        public override string GetElementAlreadyInUseCanReplace(string elementName, bool allowConflicts) { return allowConflicts ? string.Format(Language.Get(KeyTranslation.ElementAlreadyInUseCanReplace_conflictAllowed), elementName) : string.Format(Language.Get(KeyTranslation.ElementAlreadyInUseCanReplace), elementName); }
        public override string GetMouseAssignmentConflictWindowMessage(string otherPlayerName, string thisPlayerName) { return string.Format(Language.Get(KeyTranslation.MouseAssignmentConflictWindowMessage), otherPlayerName, thisPlayerName); }
        public override string GetCalibrateAxisStep1WindowMessage(string axisName) { return string.Format(Language.Get(KeyTranslation.CalibrateAxisStep1WindowMessage), axisName); }
        public override string GetCalibrateAxisStep2WindowMessage(string axisName) { return string.Format(Language.Get(KeyTranslation.CalibrateAxisStep2WindowMessage), axisName); }
        /// <summary>
        /// An unknown id throws instead of returning text, and the player's descriptiveName comes
        /// back without any Language lookup.
        /// </summary>
        public override string GetPlayerName(int playerId) { var player = ReInput.players.GetPlayer(playerId); if(player == null) throw new System.ArgumentException("Invalid player id: " + playerId.ToString()); return player.descriptiveName; }
        public override string GetControllerName(Controller controller) { if(controller == null) throw new System.ArgumentNullException("controller"); return controller.name; }
        /// <summary>
        /// Keyboard maps are named from key code and modifiers. Mouse maps build the element name
        /// and then pass it through GetCustomTranslation, so every mouse element name needs a
        /// _customTranslation entry or it shows with the "!BK: " prefix. Every other controller
        /// type returns the element name untranslated.
        /// </summary>
        public override string GetElementIdentifierName(ActionElementMap actionElementMap) { 
            if(actionElementMap == null) throw new ArgumentNullException("actionElementMap");
            if(actionElementMap.controllerMap.controllerType == ControllerType.Keyboard) return GetElementIdentifierName(actionElementMap.keyCode, actionElementMap.modifierKeyFlags);
            else if(actionElementMap.controllerMap.controllerType == ControllerType.Mouse) {
                // The mouse element's display name (axis names include the range) is itself used
                // as the lookup key in _customTranslation.
                string code = GetElementIdentifierName(actionElementMap.controllerMap.controller, actionElementMap.elementIdentifierId, actionElementMap.axisRange);
                return GetCustomTranslation(code);
            } 
            return GetElementIdentifierName(actionElementMap.controllerMap.controller, actionElementMap.elementIdentifierId, actionElementMap.axisRange);
        }
        /// <summary>
        /// The same id is used to find both the element identifier and the element. A missing
        /// identifier throws, while a missing element gives an empty string.
        /// </summary>
        public override string GetElementIdentifierName(Controller controller, int elementIdentifierId, AxisRange axisRange) { 
            if(controller == null) throw new ArgumentNullException("controller");
            // Get the element identifier
            var identifier = controller.GetElementIdentifierById(elementIdentifierId);
            if(identifier == null) throw new System.ArgumentException("Invalid element identifier id: " + elementIdentifierId.ToString());

            // Get the element
            var element = controller.GetElementById(elementIdentifierId);
            if(element == null) return string.Empty;

            // Get the name
            switch(element.type) {
                // Only axes take axisRange into account, through GetDisplayName, so a positive or
                // negative half of an axis can be named differently from the full axis.
                case ControllerElementType.Axis:
                    return identifier.GetDisplayName(element.type, axisRange);
                case ControllerElementType.Button:
                    return identifier.name;
                // Buttons and every other element type use the plain identifier name and ignore
                // axisRange.
                default:
                    return identifier.name;
            }
        }
        
        /// <summary>
        /// With no modifiers, arrow keys get a localized arrow sign and other keys use
        /// Keyboard.GetKeyName. With modifiers, even arrow keys use GetKeyName. For example,
        /// Control+Shift with A gives the localized Control, the localized separator, the localized
        /// Shift, then the serialized " + " and A's key name.
        /// </summary>
        public override string GetElementIdentifierName(KeyCode keyCode, ModifierKeyFlags modifierKeyFlags) { 
            if(modifierKeyFlags == ModifierKeyFlags.None) {
                if(isArrow(keyCode))
                    return GetArrowSign(keyCode);
                else
                    return Keyboard.GetKeyName(keyCode);
            } else {
                // The join between the modifier text and the key uses the serialized
                // _modifierKeys.separator, not the localized RewiredSeparator used between
                // modifiers.
                return ModifierKeyFlagsToString(modifierKeyFlags) + _modifierKeys.separator + Keyboard.GetKeyName(keyCode);
            }
        }

        /// <summary>
        /// True only for the four arrow KeyCodes, exactly the cases GetArrowSign translates.
        /// </summary>
        private bool isArrow(KeyCode key) {
            if( key != KeyCode.DownArrow 
                && key != KeyCode.UpArrow
                && key != KeyCode.RightArrow
                && key != KeyCode.LeftArrow) {
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Each arrow key maps to its own KeyTranslation entry.
        /// </summary>
        string GetArrowSign(KeyCode kye) {
             string sign;
            switch( kye )
                {
                case KeyCode.DownArrow:
                    sign = Language.Get(KeyTranslation.DownArrow);
                break;
                case KeyCode.UpArrow:
                    sign = Language.Get(KeyTranslation.UpArrow);
                break;
                case KeyCode.RightArrow:
                    sign = Language.Get(KeyTranslation.RightArrow);
                break;
                case KeyCode.LeftArrow:
                    sign = Language.Get(KeyTranslation.LeftArrow);
                break;
                // Reached only for non-arrow keys; GetElementIdentifierName calls this only after
                // isArrow is true, so that path never gets the empty string.
                default:
                    sign = "";
                break;
            }
            return sign;
        }

        /// <summary>
        /// The action's internal name, not its descriptive name, is the key for
        /// GetCustomTranslation; an unknown id throws.
        /// </summary>
        public override string GetActionName(int actionId) { InputAction action = ReInput.mapping.GetAction(actionId); if(action == null) throw new System.ArgumentException("Invalid action id: " + actionId.ToString()); return GetCustomTranslation(action.name);}
        public override string GetActionName(int actionId, AxisRange axisRange) { InputAction action = ReInput.mapping.GetAction(actionId);
             if(action == null) throw new System.ArgumentException("Invalid action id: " + actionId.ToString());
             switch(axisRange){
                case AxisRange.Full: return  GetCustomTranslation(action.name);
                // When no positive descriptive name is set, the action's descriptiveName is
                // translated and " +" appended; otherwise the key is name plus "Positive", so an
                // action "Move" looks up "MovePositive". The descriptive name decides the branch
                // but its own text is never used.
                case AxisRange.Positive: return string.IsNullOrEmpty(action.positiveDescriptiveName) ?  GetCustomTranslation(action.descriptiveName) + " +" : GetCustomTranslation(action.name+"Positive");
                // Mirrors the positive case: the descriptiveName translation with " -" appended,
                // or the key name plus "Negative", such as "MoveNegative".
                case AxisRange.Negative: return string.IsNullOrEmpty(action.negativeDescriptiveName) ?  GetCustomTranslation(action.descriptiveName) + " -" : GetCustomTranslation(action.name + "Negative");
                // Any AxisRange other than Full, Positive or Negative throws.
                default: throw new NotImplementedException();
                }
             }
        /// <summary>
        /// Category names are translated through _customTranslation, so an untranslated name shows
        /// with the "!BK: " prefix; an unknown id throws.
        /// </summary>
        public override string GetMapCategoryName(int id) { InputMapCategory category = ReInput.mapping.GetMapCategory(id); if(category == null) throw new System.ArgumentException("Invalid map category id: " + id.ToString()); return GetCustomTranslation(category.name); }
        public override string GetActionCategoryName(int id) { InputCategory category = ReInput.mapping.GetActionCategory(id); if(category == null) throw new System.ArgumentException("Invalid action category id: " + id.ToString()); return GetCustomTranslation(category.name); }
        /// <summary>
        /// Layout names are not translated; the descriptiveName is returned as is after the id
        /// check.
        /// </summary>
        public override string GetLayoutName(ControllerType controllerType, int id) { InputLayout layout = ReInput.mapping.GetLayout(controllerType, id); if(layout == null) throw new System.ArgumentException("Invalid " + controllerType.ToString() + " layout id: " + id.ToString()); return layout.descriptiveName;}
        

        /// <summary>
        /// Builds the modifier text in a fixed order (Control, Command, Alt, Shift), whatever order
        /// the flags were set in. numModifiers counts what has been written, so a separator goes
        /// only between modifiers, never before the first. Control+Alt gives the localized Control,
        /// the separator, then the localized Alt.
        /// </summary>
        public override string ModifierKeyFlagsToString(ModifierKeyFlags flags) {
            int numModifiers = 0;
            string output = string.Empty;
            if(Keyboard.ModifierKeyFlagsContain(flags, ModifierKey.Control)) {
                output += Language.Get(KeyTranslation.RewiredControl); 
                numModifiers++;
            }
            if(Keyboard.ModifierKeyFlagsContain(flags, ModifierKey.Command)) {
                // The separator text comes from Language, but whether one is written at all
                // depends on the serialized _modifierKeys.separator being non-empty; an empty
                // serialized separator runs the names together.
                if(numModifiers > 0 && !string.IsNullOrEmpty(_modifierKeys.separator)) output += Language.Get(KeyTranslation.RewiredSeparator);
                output += Language.Get(KeyTranslation.RewiredCommand);
                numModifiers++;
            }
            if(Keyboard.ModifierKeyFlagsContain(flags, ModifierKey.Alt)) {
                if(numModifiers > 0 && !string.IsNullOrEmpty(_modifierKeys.separator)) output += Language.Get(KeyTranslation.RewiredSeparator);
                output += Language.Get(KeyTranslation.RewiredAlt);
                numModifiers++;
            }
            // When Control, Command and Alt are all set, the method returns here, so Shift is
            // never added and the text holds at most those three names.
            if(numModifiers >= 3) return output;
            if(Keyboard.ModifierKeyFlagsContain(flags, ModifierKey.Shift)) {
                if(numModifiers > 0 && !string.IsNullOrEmpty(_modifierKeys.separator)) output += Language.Get(KeyTranslation.RewiredSeparator);
                output += Language.Get(KeyTranslation.RewiredShift);
                numModifiers++;
            }
            
            return output;
        }
    }
}
