using System;
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>An item a recipe or a building needs, and how many of it.</summary>
    [Serializable]
    public class RequiredItem
    {
        [SerializeField] private string m_Name;
        [SerializeField] private int m_Amount = 1;

        public string Name { get => m_Name; set => m_Name = value; }
        public int Amount { get => m_Amount; set => m_Amount = value; }

        public RequiredItem() { }
        public RequiredItem(string name, int amount) { m_Name = name; m_Amount = amount; }
    }
}
