// Stand-in for Rewired's keyboard key members (Rewired): the parts that name Unity's KeyCode (needs the engine modules' Input stand-in).
using System.Linq;
using System.Text;
using UnityEngine;

namespace Rewired
{
    public sealed partial class Keyboard
    {
        /// <summary>The key's display name, e.g. "Left Shift" or "1".</summary>
        public static string GetKeyName(KeyCode keyCode)
        {
            string s = keyCode.ToString();
            if (s.StartsWith("Alpha") && s.Length == 6) return s.Substring(5);
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (i > 0 && char.IsUpper(s[i]) && !char.IsUpper(s[i - 1])) sb.Append(' ');
                sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }

    public partial class ActionElementMap
    {
        public KeyCode keyCode { get; internal set; }

        /// <summary>A binding of an element of the map's controller (on the keyboard, the element id is the KeyCode) to an action.</summary>
        internal static ActionElementMap ForElement(ControllerMap map, int actionId, int elementIdentifierId, Pole contribution)
        {
            bool key = map.controllerType == ControllerType.Keyboard;
            return new ActionElementMap
            {
                controllerMap = map, actionId = actionId, elementIdentifierId = elementIdentifierId, elementType = ControllerElementType.Button,
                axisContribution = contribution, keyCode = key ? (KeyCode)elementIdentifierId : KeyCode.None,
                elementIdentifierName = key ? Keyboard.GetKeyName((KeyCode)elementIdentifierId) : map.controller.GetElementIdentifierById(elementIdentifierId)?.name,
            };
        }
    }
}

namespace Rewired.UI.ControlMapper
{
    public partial class ControlMapper
    {
        /// <summary>
        /// A key pressed in the screen's assignment window: in player 0's keyboard map of the selected map category and
        /// LayoutId, the action's bindings of that pole are replaced by the key; OnBindChange is raised.
        /// </summary>
        public void AssignKey(string actionName, KeyCode key, Pole contribution = Pole.Positive)
        {
            var action = ReInput.mapping.GetAction(actionName);
            var map = ReInput.players.GetPlayer(0).controllers.maps.m_Maps.FirstOrDefault(m =>
                m.controllerType == ControllerType.Keyboard && m.categoryId == currentMapCategoryId && m.layoutId == LayoutId);
            if (action == null || map == null) return;
            map.m_Elements.RemoveAll(e => e.actionId == action.id && e.axisContribution == contribution);
            map.m_Elements.Add(ActionElementMap.ForElement(map, action.id, (int)key, contribution));
            OnBindChange?.Invoke();
        }
    }

    public abstract partial class LanguageDataBase
    {
        public abstract string GetElementIdentifierName(KeyCode keyCode, ModifierKeyFlags modifierKeyFlags);
    }
}
