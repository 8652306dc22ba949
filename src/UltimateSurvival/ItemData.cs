using System;
using System.Collections.Generic;
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// What the database knows about one kind of item: its name and id, category, icon, the object dropped into the
    /// world, how many fit in one stack, its recipe and the properties every new item of this kind starts with.
    /// </summary>
    [Serializable]
    public class ItemData
    {
        /// <summary>One line of an item's secondary description: a label and the property whose value it shows.</summary>
        [Serializable]
        public class PropertyDescriptionLine
        {
            public KeyTranslation Label;
            public string PropertyName;
        }

        [SerializeField] private string m_Name;
        [SerializeField] private int m_Id;
        [SerializeField] private KeyTranslation m_TranslationName;
        [SerializeField] private KeyTranslation m_TranslationDescription;
        [SerializeField] private string m_Category;
        [SerializeField] private Sprite m_Icon;
        [SerializeField] private GameObject m_WorldObject;
        [SerializeField] private int m_StackSize = 1;
        [SerializeField] private bool m_IsBuildable;
        [SerializeField] private InventoryRecipe m_Recipe;
        [SerializeField] private List<ItemProperty.Value> m_PropertyValues = new List<ItemProperty.Value>();
        [SerializeField] private List<PropertyDescriptionLine> m_PropertyDescription = new List<PropertyDescriptionLine>();

        public string Name { get => m_Name; set => m_Name = value; }
        public int Id { get => m_Id; set => m_Id = value; }
        public KeyTranslation TranslationName { get => m_TranslationName; set => m_TranslationName = value; }
        public KeyTranslation TranslationDescription { get => m_TranslationDescription; set => m_TranslationDescription = value; }
        public string Category { get => m_Category; set => m_Category = value; }
        public Sprite Icon { get => m_Icon; set => m_Icon = value; }
        public GameObject WorldObject { get => m_WorldObject; set => m_WorldObject = value; }
        public int StackSize { get => m_StackSize; set => m_StackSize = Mathf.Max(1, value); }
        public bool IsBuildable { get => m_IsBuildable; set => m_IsBuildable = value; }
        public InventoryRecipe Recipe { get => m_Recipe; set => m_Recipe = value; }
        /// <summary>A recipe with at least one required item makes the item craftable.</summary>
        public bool IsCraftable => m_Recipe != null && m_Recipe.RequiredItems != null && m_Recipe.RequiredItems.Length > 0;
        public List<ItemProperty.Value> PropertyValues => m_PropertyValues;
        public List<PropertyDescriptionLine> PropertyDescription => m_PropertyDescription;

        public ItemData() { }

        public ItemData(string name, int id, string category, int stackSize)
        {
            m_Name = name;
            m_Id = id;
            m_Category = category;
            StackSize = stackSize;
        }

        public bool HasProperty(string name)
        {
            return GetPropertyByName(name) != null;
        }

        /// <summary>The starting property of that name, or null.</summary>
        public ItemProperty.Value GetPropertyByName(string name)
        {
            for (int i = 0; i < m_PropertyValues.Count; i++)
                if (m_PropertyValues[i].Name == name)
                    return m_PropertyValues[i];
            return null;
        }

        public override string ToString() => m_Name;
    }
}
