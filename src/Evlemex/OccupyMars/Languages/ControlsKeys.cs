/*
 * Replaces placeholders in translated text with the names of the inputs bound to them for Rewired
 * player 0. GetKeyName finds pairs of '#' marks and reads the action name between them. It asks
 * GetBindedButtonKey for the binding on the last used device, or on both keyboard and mouse when
 * the placeholder carries a ';'. Gamepad bindings become TextMeshPro sprite tags, mouse elements
 * use custom translations, and other elements use cleaned element names. The two static lists are
 * shared scratch buffers that GetKeyName clears each time, and the Rewired player is fetched on
 * the first lookup.
 */
using System.Collections.Generic;
using UltimateSurvivalMod;
using Rewired;

namespace Evlemex.OccupyMars.Languages
{
    public sealed class ControlsKeys
    {
        /// <summary>
        /// Pairs each '#...#' placeholder with its replacement text; rebuilt by every GetKeyName
        /// call that gets past the early returns.
        /// </summary>
        private static List<SubstringPair> allSubstrings = new List<SubstringPair>();

        /// <summary>
        /// Character positions of every '#' in the text being processed; each two consecutive
        /// entries bound one placeholder.
        /// </summary>
        private static List<int> separatorsIndex = new List<int>();

        private const int PLAYER_ID = 0;

        private static Rewired.Player player;

        /// <summary>
        /// Any name containing "Alpha" loses that word, so "Alpha1" becomes "1". Names containing
        /// "Arrow" become the localized arrow name, checked in the order Up, Down, Right, with Left
        /// as the fallback for any other arrow name. All other names pass through unchanged.
        /// </summary>
        private static string AdditionalStringModification(string bindedKey)
        {
            if (bindedKey.Contains("Alpha"))
            {
                return bindedKey.Replace("Alpha", string.Empty);
            }
            else if (bindedKey.Contains("Arrow"))
            {
                if (bindedKey.Contains("Up"))
                {
                    return Language.Get(KeyTranslation.UpArrow);
                }

                if (bindedKey.Contains("Down"))
                {
                    return Language.Get(KeyTranslation.DownArrow);
                }

                if (bindedKey.Contains("Right"))
                {
                    return Language.Get(KeyTranslation.RightArrow);
                }

                return Language.Get(KeyTranslation.LeftArrow);
            }

            return bindedKey;
        }

        /// <summary>
        /// Returns display text for the input bound to an action on one controller. A single space
        /// means no element map exists for the action, and GetKeyName tests for it; an empty string
        /// can come from a gamepad element that has no sprite.
        /// </summary>
        private static string GetBindedButtonKey(string action, Rewired.Controller type)
        {
            if (player == null)
            {
                player = ReInput.players.GetPlayer(PLAYER_ID);
            }

            ActionElementMap aem = player.controllers.maps.GetFirstElementMapWithAction(type, action, false);
            if (aem == null)
            {
                return " ";
            }

            // A Normal axis is described from the first map alone; when the joystick sprite lookup
            // fails, it falls through to the element name below.
            if (aem.axisType == AxisType.Normal)
            {
                if (type.type == ControllerType.Joystick)
                {
                    if (PadDetector.Instance.GetSpriteIndex(type, aem, out int spriteIndex))
                    {
                        if (spriteIndex != -1)
                        {
                            return "<sprite=" + spriteIndex + ">";
                        }

                        return string.Empty;
                    }
                }

                if (type.type != ControllerType.Mouse)
                {
                    return AdditionalStringModification(aem.elementIdentifierName);
                }

                return PadDetector.Instance.translationData.GetCustomTranslation(aem.elementIdentifierName);
            }

            string result = string.Empty;

            int index = 0;

            // Other axis types collect at most two maps, from the active layout only. Names are
            // separated by a space, but gamepad sprites are joined directly, e.g.
            // "<sprite=3><sprite=5>". When no map matches the layout, the result is empty rather
            // than a space.
            foreach (ActionElementMap aemItem in player.controllers.maps.ElementMapsWithAction(type, action, false))
            {
                if (GameControllerSecond.RewiredInput.LayoutId == aemItem.controllerMap.layoutId)
                {
                    if (type.type == ControllerType.Joystick)
                    {
                        if (PadDetector.Instance.GetSpriteIndex(type, aemItem, out int spriteIndex))
                        {
                            if (spriteIndex != -1)
                            {
                                result += "<sprite=" + spriteIndex + ">";
                            }
                        }
                        else
                        {
                            result += index != 0 ? " " : string.Empty;
                            result += AdditionalStringModification(aemItem.elementIdentifierName);
                        }
                    }
                    else if (type.type == ControllerType.Mouse)
                    {
                        result += PadDetector.Instance.translationData.GetCustomTranslation(aemItem.elementIdentifierName);
                    }
                    else
                    {
                        result += index != 0 ? " " : string.Empty;
                        result += AdditionalStringModification(aemItem.elementIdentifierName);
                    }

                    // Only maps in the current layout advance the counter, so maps from other
                    // layouts do not use up the two slots.
                    index = index + 1;

                    if (index == 2)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Describes one half of an axis. axisName "Positive" selects the positive pole, and any
        /// other string selects the negative one. The first button map contributing to that pole is
        /// described. Returns an empty string, not a space, when nothing matches.
        /// </summary>
        private static string GetBindedButtonKey(string action, string axisName, Rewired.Controller type)
        {
            if (player == null)
            {
                player = ReInput.players.GetPlayer(PLAYER_ID);
            }

            Pole pole = axisName == "Positive" ? Pole.Positive : Pole.Negative;
            IEnumerable<ActionElementMap> buttonsmaps = player.controllers.maps.ButtonMapsWithAction(type, action, false);
            foreach (ActionElementMap actionMap in buttonsmaps)
            {
                if (actionMap == null)
                {
                    continue;
                }

                if (actionMap.axisContribution == pole)
                {
                    if (type.type != ControllerType.Joystick)
                    {
                        return AdditionalStringModification(actionMap.elementIdentifierName);
                    }

                    if (PadDetector.Instance.GetSpriteIndex(type, actionMap, out int spriteIndex))
                    {
                        return spriteIndex == -1 ? string.Empty : "<sprite=" + spriteIndex + ">";
                    }

                    return type.type == ControllerType.Mouse ? PadDetector.Instance.translationData.GetCustomTranslation(actionMap.elementIdentifierName) : AdditionalStringModification(actionMap.elementIdentifierName);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Text with a colour tag, with no last used device, or with an odd number of '#' marks is
        /// returned unchanged.
        /// </summary>
        public static string GetKeyName(string originalTranslation)
        {
            // The '#' of a hex colour tag would otherwise be counted as a placeholder boundary.
            if (originalTranslation.Contains("color=#"))
            {
                return originalTranslation;
            }

            Rewired.Controller controller = PadDetector.Instance.GetLastUsedDevice();
            if (controller == null)
            {
                return originalTranslation;
            }

            separatorsIndex.Clear();

            for (int index = originalTranslation.IndexOf('#'); index >= 0; index = originalTranslation.IndexOf('#', index + 1))
            {
                separatorsIndex.Add(index);
            }

            if (separatorsIndex.Count % 2 != 0)
            {
                return originalTranslation;
            }

            allSubstrings.Clear();

            for (int i = 0; i <= separatorsIndex.Count - 2; i = i + 2)
            {
                // The substring keeps both marks. In "Press #Jump# now" the marks sit at 6 and 11,
                // so the length is 11-6+1=6 and the substring is "#Jump#".
                string originalSubstring = originalTranslation.Substring(separatorsIndex[i], (separatorsIndex[i + 1] - separatorsIndex[i]) + 1);

                // With a ';', only the text before the first ';' is the action name. Off a
                // gamepad, the keyboard and mouse bindings are both looked up.
                if (originalSubstring.Contains(";"))
                {
                    SubstringPair pair = new SubstringPair();
                    pair.OryginalSubstring = originalSubstring;

                    originalSubstring = originalSubstring.Replace("#", string.Empty);

                    string[] data = originalSubstring.Split(';');

                    if (controller.type == ControllerType.Joystick)
                    {
                        pair.KeyBinded = GetBindedButtonKey(data[0], controller);
                    }
                    else
                    {
                        string keyboardKey = " ";
                        if (ReInput.controllers.Keyboard != null)
                        {
                            keyboardKey = GetBindedButtonKey(data[0], ReInput.controllers.Keyboard);
                        }
                        if (ReInput.controllers.Mouse != null)
                        {
                            string mouseKey = GetBindedButtonKey(data[0], ReInput.controllers.Mouse);
                            if (!mouseKey.Equals(" "))
                            {
                                if (!keyboardKey.Equals(" "))
                                {
                                    // When both are bound, keyboard text K and mouse text M give
                                    // "K / M".
                                    pair.KeyBinded = keyboardKey + " / " + mouseKey;
                                }
                                else
                                {
                                    pair.KeyBinded = mouseKey;
                                }
                            }
                            else
                            {
                                pair.KeyBinded = keyboardKey;
                            }
                        }
                        else
                        {
                            pair.KeyBinded = keyboardKey;
                        }
                    }

                    allSubstrings.Add(pair);
                }
                else
                {
                    SubstringPair pair = new SubstringPair();
                    pair.OryginalSubstring = originalSubstring;

                    originalSubstring = originalSubstring.Replace("#", string.Empty);
                    pair.KeyBinded = GetBindedButtonKey(originalSubstring, controller);
                    // Plain placeholders use only the last used device, except that a keyboard
                    // with no binding falls back to the mouse binding.
                    if (pair.KeyBinded == " " && controller == ReInput.controllers.Keyboard)
                    {
                        if (ReInput.controllers.Mouse != null)
                        {
                            pair.KeyBinded = GetBindedButtonKey(originalSubstring, ReInput.controllers.Mouse);
                        }
                    }

                    allSubstrings.Add(pair);
                }
            }

            for (int i = 0; i < allSubstrings.Count; i++)
            {
                // Replace swaps every occurrence, so a placeholder repeated in the text is handled
                // by its first pair, and later identical pairs find nothing left.
                originalTranslation = originalTranslation.Replace(allSubstrings[i].OryginalSubstring, allSubstrings[i].KeyBinded);
            }

            return originalTranslation;
        }
    }
}
