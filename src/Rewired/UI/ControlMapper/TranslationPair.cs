using System;

namespace Rewired.UI.ControlMapper
{
    /// <summary>
    /// A control mapper name (action, category or mouse element) and the language key that
    /// translates it.
    /// </summary>
    [Serializable]
    public class TranslationPair
    {
        public string key;
        public KeyTranslation translationKey;
    }
}
