using System;
using System.Collections.Generic;
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// One stack of items in an inventory: its kind (ItemData), how many are in the stack, whether it is a quest
    /// item and its own copies of the properties (durability, oxygen...). Changes of the stack or of a property
    /// are told through Changed, which the holder passes on as its Updated message.
    /// </summary>
    [Serializable]
    public class SavableItem
    {
        private readonly ItemData m_ItemData;
        private int m_CurrentInStack;
        private bool m_QuestItem;
        private readonly List<ItemProperty.Value> m_CurrentPropertyValues = new List<ItemProperty.Value>();

        /// <summary>Sent when the stack count or a property changes.</summary>
        public Message<SavableItem> Changed = new Message<SavableItem>();

        public ItemData ItemData => m_ItemData;
        public int Id => m_ItemData.Id;
        public string Name => m_ItemData.Name;
        /// <summary>The kind's name in the chosen language.</summary>
        public string TranslationName => Language.Get(m_ItemData.TranslationName);
        public bool QuestItem { get => m_QuestItem; set => m_QuestItem = value; }
        /// <summary>Set on items that came from loot (a container's random contents).</summary>
        public bool LootItem { get; set; }
        public List<ItemProperty.Value> CurrentPropertyValues => m_CurrentPropertyValues;

        public int CurrentInStack
        {
            get => m_CurrentInStack;
            set
            {
                int clamped = Mathf.Max(value, 0);
                if (clamped == m_CurrentInStack)
                    return;
                m_CurrentInStack = clamped;
                Changed.Send(this);
            }
        }
        /// <summary>True once the stack has its kind (always, for a stack made by a constructor).</summary>
        public bool Initialized => m_ItemData != null;

        public SavableItem(ItemData data, int currentInStack = 1, List<ItemProperty.Value> customPropertyValues = null)
            : this(data, false, currentInStack, customPropertyValues) { }

        /// <summary>
        /// The item gets its own copies of the properties: the given ones if any, else the kind's starting ones.
        /// </summary>
        public SavableItem(ItemData data, bool questItem, int currentInStack, List<ItemProperty.Value> customPropertyValues = null)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            m_ItemData = data;
            m_QuestItem = questItem;
            m_CurrentInStack = Mathf.Max(currentInStack, 0);
            foreach (var property in customPropertyValues ?? data.PropertyValues)
            {
                var copy = property.GetClone();
                copy.Changed.AddListener(On_PropertyChanged);
                m_CurrentPropertyValues.Add(copy);
            }
        }

        private void On_PropertyChanged(ItemProperty.Value property)
        {
            Changed.Send(this);
        }

        public bool HasProperty(string name)
        {
            return GetPropertyValue(name) != null;
        }

        /// <summary>The item's property of that name, or null.</summary>
        public ItemProperty.Value GetPropertyValue(string name)
        {
            for (int i = 0; i < m_CurrentPropertyValues.Count; i++)
                if (m_CurrentPropertyValues[i].Name == name)
                    return m_CurrentPropertyValues[i];
            return null;
        }

        public bool FindPropertyValue(string name, out ItemProperty.Value value)
        {
            value = GetPropertyValue(name);
            return value != null;
        }

        /// <summary>
        /// Line <paramref name="index"/> of the kind's secondary description: the label and this item's value of the property.
        /// </summary>
        public string GetDescription(int index)
        {
            var line = m_ItemData.PropertyDescription[index];
            string label = Language.Get(line.Label);
            var property = string.IsNullOrEmpty(line.PropertyName) ? null : GetPropertyValue(line.PropertyName);
            return property == null ? label : label + " " + property;
        }

        /// <summary>
        /// True when both items have the same properties with the same data, leaving out the named ones.
        /// </summary>
        public bool checkIfHaveSamePropertyValue(SavableItem other, ICollection<string> propertiesToIgnore = null)
        {
            if (other == null)
                return false;
            return SameValues(other.m_CurrentPropertyValues, propertiesToIgnore);
        }

        public bool checkIfHaveSamePropertyValue(List<ItemProperty.Value> otherValues)
        {
            return SameValues(otherValues, null);
        }

        private bool SameValues(List<ItemProperty.Value> otherValues, ICollection<string> ignore)
        {
            if (otherValues == null)
                otherValues = m_ItemData.PropertyValues;
            int mine = 0, theirs = 0;
            foreach (var value in m_CurrentPropertyValues)
            {
                if (ignore != null && ignore.Contains(value.Name)) continue;
                mine++;
                ItemProperty.Value match = otherValues.Find(v => v.Name == value.Name);
                if (match == null || !value.HasSameValue(match))
                    return false;
            }
            foreach (var value in otherValues)
                if (ignore == null || !ignore.Contains(value.Name))
                    theirs++;
            return mine == theirs;
        }

        /// <summary>
        /// Gives the player what one unit of this item brings: the health, hunger, thirst and drunkenness changes
        /// in its properties (a random pick for random ranges), and tells GameEvents of the unit consumed. The caller
        /// takes the unit from the stack.
        /// </summary>
        public void consumeItem(PlayerEventHandler player)
        {
            if (player == null)
                return;

            float health = ChangeAmount("Health Change");
            if (health != 0f)
                player.ChangeHealth.Try(new HealthEventData(health), EntityEventHandler.DamageType.Intentional, false);

            float hunger = ChangeAmount("Hunger Change");
            if (hunger != 0f)
                player.Hunger.Set(Mathf.Clamp(player.Hunger.Get() + hunger, 0f, 100f));

            float thirst = ChangeAmount("Thirst Change");
            if (thirst != 0f)
                player.Thirst.Set(Mathf.Clamp(player.Thirst.Get() + thirst, 0f, 100f));

            float drunk = ChangeAmount("Drunk Change");
            if (drunk != 0f)
                player.Drunk.Set(Mathf.Clamp(player.Drunk.Get() + drunk, 0f, 100f));

            MonoSingleton<GameEvents>.Instance.CallOnConsumed(Name, 1);
        }

        private float ChangeAmount(string propertyName)
        {
            var property = GetPropertyValue(propertyName);
            if (property == null)
                return 0f;
            switch (property.Type)
            {
                case ItemProperty.Type.Float: return property.Float.Current;
                case ItemProperty.Type.RandomFloat: return property.RandomFloat.RandomValue;
                case ItemProperty.Type.FloatRange: return property.FloatRange.Current;
                case ItemProperty.Type.Int: return property.Int.Current;
                case ItemProperty.Type.RandomInt: return property.RandomInt.RandomValue;
                case ItemProperty.Type.IntRange: return property.IntRange.Current;
                default: return 0f;
            }
        }

        public static implicit operator bool(SavableItem item)
        {
            return item != null;
        }

        public override string ToString()
        {
            return string.Format("{0} x{1}", Name, m_CurrentInStack);
        }
    }
}
