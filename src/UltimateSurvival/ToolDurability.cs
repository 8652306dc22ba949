using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// Wears down the held tool: each use takes amount x multiplier from the "Durability" property of the equipped item.
    /// At zero durability the tool is unusable.
    /// </summary>
    public class ToolDurability : MonoBehaviour
    {
        public const string DurabilityProperty = "Durability";

        [SerializeField] private float m_DurabilityMultiplier = 1f;

        private static SavableItem EquippedItem
        {
            get
            {
                var player = GameController.LocalPlayer;
                return player != null ? player.EquippedItem.Get() : null;
            }
        }

        /// <summary>True when the equipped item has durability left at zero.</summary>
        public bool ToolUnusable
        {
            get
            {
                var item = EquippedItem;
                if (item == null || !item.FindPropertyValue(DurabilityProperty, out ItemProperty.Value durability))
                    return false;
                return durability.Float.Current <= 0f;
            }
        }

        public void ManageToolDurability(float amount = 1f)
        {
            var item = EquippedItem;
            if (item == null || !item.FindPropertyValue(DurabilityProperty, out ItemProperty.Value durability))
                return;
            var value = durability.Float;
            value.Current = Mathf.Max(0f, value.Current - amount * m_DurabilityMultiplier);
            durability.SetValue(ItemProperty.Type.Float, value);
        }
    }
}
