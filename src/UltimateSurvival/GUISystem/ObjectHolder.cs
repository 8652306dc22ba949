using System.Collections.Generic;
using UnityEngine;

namespace UltimateSurvival.GUISystem
{
    /// <summary>A named group of objects (e.g. the recipe slots made for one category of a crafting list).</summary>
    public class ObjectHolder
    {
        public string Name;
        public List<GameObject> ObjectList;

        public ObjectHolder(string name, List<GameObject> objectList = null)
        {
            Name = name;
            ObjectList = objectList ?? new List<GameObject>();
        }

        public void Add(GameObject obj)
        {
            ObjectList.Add(obj);
        }

        public void Clear()
        {
            ObjectList.Clear();
        }

        /// <summary>Shows or hides every object of the group.</summary>
        public void SetActive(bool active)
        {
            foreach (var obj in ObjectList)
                if (obj != null)
                    obj.SetActive(active);
        }
    }
}
