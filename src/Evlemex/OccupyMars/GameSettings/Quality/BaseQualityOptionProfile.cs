/*
 * Generic asset that holds a list of option elements, each with a name, a translation key and a
 * numeric id, plus a default id. It converts between two numberings: the profile id that settings
 * store, and an element's position in the list, which is what a UI dropdown reports. Inspector
 * choices and translation keys are both built in list order, so a list position matches a dropdown
 * index.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Evlemex.OccupyMars.GameSettings.Quality
{
    [Serializable]
    public class BaseQualityOptionProfile<T> : ScriptableObject where T : BaseQualityOptionProfileElement
    {
        [SerializeField]
        protected List<T> elements = new List<T>();
        [SerializeField]
        protected int defaultProfileId;

        public int DefaultProfileId => defaultProfileId;

        public ValueDropdownList<int> GetElementsForInspector()
        {
            var result = new ValueDropdownList<int>();
            foreach (var item in elements)
            {
                result.Add(item.Name, item.Id);
            }

            return result;
        }

        public List<KeyTranslation> GetElementsTranslationsKeys()
        {
            List<KeyTranslation> result = new List<KeyTranslation>();
            foreach (var item in elements)
            {
                result.Add(item.Translation);
            }

            return result;
        }

        /// <summary>
        /// Indexes the list directly, so a dropdown value outside 0..Count-1 throws rather than
        /// falling back.
        /// </summary>
        public int ConvertUIDropdanValueToProfileId(int id)
        {
            return elements[id].Id;
        }

        public int ConvertProfileIdToUIDropdanValue(int id)
        {
            for(int i=0; i < elements.Count; i++)
            {
                if(elements[i].Id == id)
                {
                    return i;
                }
            }
            // An id with no matching element selects the first entry.
            return 0;
        }

        public bool IsProfileExist(int id)
        {
            foreach(var item in elements)
            {
                if(item.Id == id)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
