// Stand-in for Rewired's keyboard key members (Rewired): the parts that name Unity's KeyCode (needs the engine modules' Input stand-in).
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
    }
}

namespace Rewired.UI.ControlMapper
{
    public abstract partial class LanguageDataBase
    {
        public abstract string GetElementIdentifierName(KeyCode keyCode, ModifierKeyFlags modifierKeyFlags);
    }
}
