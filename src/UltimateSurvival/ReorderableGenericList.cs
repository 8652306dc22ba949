using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// A serialized list shown as a reorderable list in the Inspector; the game reads it by index, Count and List.
    /// </summary>
    [Serializable]
    public class ReorderableGenericList<T> : IEnumerable<T>
    {
        [SerializeField] private List<T> m_List = new List<T>();

        public List<T> List => m_List;
        public int Count => m_List.Count;
        public T this[int index] { get => m_List[index]; set => m_List[index] = value; }

        public IEnumerator<T> GetEnumerator() => m_List.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_List.GetEnumerator();
    }

    [Serializable]
    public class ReorderableStringList : ReorderableGenericList<string>
    {
    }

    [Serializable]
    public class ReorderableRectTransformList : ReorderableGenericList<RectTransform>
    {
    }

    /// <summary>Draws a ReorderableGenericList field as a reorderable list in the Inspector.</summary>
    public class ReorderableAttribute : PropertyAttribute
    {
    }

    /// <summary>Which container an item goes to when equipped: the first entry whose property the item has.</summary>
    [Serializable]
    public class ItemPropertyToContainer
    {
        public string ItemProperty;
        public GUISystem.ItemContainer ItemContainer;
    }
}
