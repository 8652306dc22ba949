using UnityEngine;
using System.Collections.Generic;

namespace KnowlageBase
{
    /// <summary>
    /// That component will be scriptabble object which will hold 
    /// Category object with structure of knowlage section you can use that to 
    /// categorise all knowlagebase section.
    /// </summary>
    [CreateAssetMenu(fileName = "KnowlageBase", menuName = "KnowlageBase/Setting", order = 0)]
    public class KnowlageSetting : ScriptableObject
    {
        [SerializeField]
        public List<Category> categories;

        [ContextMenu("Categorize")]
        public void Categorize()
        {
            foreach (var category in categories)
            {
                category.categoryId = category.categoryName.ToLower();

                foreach (var section in category.sections)
                {
                    section.sectionId = $"{category.categoryId}_{section.sectionName.ToLower()}";

                    for (int i = 0; i < section.pages.Count; i++)
                    {
                        int index = i;
                        section.pages[i].pageId = $"{section.sectionId}_{index}";
                    }

                }
            }
        }

    }
}
