/*
 * Asset for one knowledge-base section: its name, its display-name key, the full id that
 * ActivateGivenSection matches, and its pages in display order.
 */
namespace KnowlageBase
{
    using System.Collections.Generic;
    using UnityEngine;

    [CreateAssetMenu(fileName = "KnowlageSection", menuName = "KnowlageBase/KnowlageSection",order =1)]
    public class KnowledgeSection : ScriptableObject
    {
        public string             sectionName;
        public KeyTranslation     sectionNameKey = default;
        public string             sectionId;
        
        public List<Page> pages;
    }
}
