// Stand-in for TextMesh Pro's TMPro.TMPro_ExtensionMethods: the char-array-to-string helper that src/ calls.
namespace TMPro
{
    public static class TMPro_ExtensionMethods
    {
        public static string ArrayToString(this char[] chars)
        {
            return chars == null ? string.Empty : new string(chars);
        }
    }
}
