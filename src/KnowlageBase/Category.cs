/*
 * Serializable data grouping knowledge sections under a name and translation key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace KnowlageBase
{
    /// <summary>Category which groups
    /// knowlage sections in knowlage base</summary>
    [System.Serializable]
    public class Category
    {
        [Header("--------------Category--------------")]
        [Space]
        public string categoryName;
        public KeyTranslation categoryNameKey;
        /// <summary>
        /// KnowlageSetting.Categorize overwrites this with the lowercased categoryName.
        /// </summary>
        public string categoryId;
        public List<KnowledgeSection> sections;
    }
}
