/*
 * Serializable section page with an id, a content translation key, an optional image and inline
 * text.
 */
using UnityEngine;

namespace KnowlageBase
{
    [System.Serializable]
    public class Page
    {
        [Header("Page")]
        public string pageId;
        public KeyTranslation pageContentKey;
        public Sprite pageImage;
        [Space]
        [TextArea]
        [Tooltip("Leave that field empty if u want to use content from language key")]
        public string tempText;

    }

}
