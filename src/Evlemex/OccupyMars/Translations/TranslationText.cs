/*
 * Pairs a translation key with the TextMeshPro text that TranslateText writes it into.
 */
using TMPro;
using UnityEngine;

namespace Evlemex.OccupyMars.Translations
{
    [System.Serializable]
    public class TranslationText
    {
        public KeyTranslation translation;

        public TextMeshProUGUI textToTranslate;
    }
}
