/*
 * Extension methods that change the case of only the first character, keep the rest of the string
 * as it is, and return an empty string for null or empty input instead of throwing.
 */
namespace Evlemex.DevConsole
{
    public static class StringExtensions
    {
        /// <summary>
        /// char.ToUpper applies the current culture's casing rules; for example, "help" becomes
        /// "Help".
        /// </summary>
        public static string FirstLetterToUpper(this string text)
        {
            if (string.IsNullOrEmpty(text) || text.Length == 0)
            {
                return string.Empty;
            }
            if (text.Length == 1)
            {
                return char.ToUpper(text[0]).ToString();
            }
            return char.ToUpper(text[0]) + text.Substring(1);
        }
        
        /// <summary>
        /// Mirrors FirstLetterToUpper with char.ToLower; for example, "Help" becomes "help".
        /// </summary>
        public static string FirstLetterToLower(this string text)
        {
            if (string.IsNullOrEmpty(text) || text.Length == 0)
            {
                return string.Empty;
            }
            if (text.Length == 1)
            {
                return char.ToLower(text[0]).ToString();
            }
            return char.ToLower(text[0]) + text.Substring(1);
        }
    }
}
