/*
 * Once, in Start, sets each listed TextMeshPro text to Language.Get of its key, skipping entries
 * without a text component; later changes are not reapplied.
 */
using System.Collections.Generic;
using UnityEngine;
using Evlemex.OccupyMars.Languages;

namespace Evlemex.OccupyMars.Translations
{
    public class TranslateText : MonoBehaviour
    {
        [SerializeField]
        private List<TranslationText> textsToTranslate = new List<TranslationText>();

        private void Start()
        {
            if (textsToTranslate.Count > 0)
            {
                foreach (TranslationText text in textsToTranslate)
                {
                    if (text.textToTranslate != null)
                        text.textToTranslate.text = Language.Get(text.translation);
                }
            }
        }
    }
}
