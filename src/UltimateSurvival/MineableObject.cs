using System;
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// Something a tool can mine (rocks). A hit counts only when one of the tool's purposes is the one this object needs;
    /// the damage (x efficiency) goes to the rock on the same object, or to this object's own health when there is none.
    /// Its loot is dropped as pickups (Spown); OnPickupSpawned tells listeners of every pickup made.
    /// </summary>
    public class MineableObject : MonoBehaviour
    {
        [SerializeField] private FPTool.ToolPurpose m_RequiredToolPurpose = FPTool.ToolPurpose.BreakRocks;
        [SerializeField] private float m_Health = 100f;

        public LootItem[] m_Loot = new LootItem[0];

        public event Action<GameObject> OnPickupSpawned;

        public FPTool.ToolPurpose RequiredToolPurpose => m_RequiredToolPurpose;

        public void init(FPTool.ToolPurpose requiredToolPurpose, LootItem[] loot)
        {
            m_RequiredToolPurpose = requiredToolPurpose;
            m_Loot = loot ?? new LootItem[0];
        }

        /// <summary>Takes the loot of the rock piece.</summary>
        public void InitLootFromRDF(RockDestroyerFinal rockDestroyerFinal)
        {
            if (rockDestroyerFinal != null && rockDestroyerFinal.m_Loot != null)
                m_Loot = rockDestroyerFinal.m_Loot;
        }

        public void OnToolHit(FPTool.ToolPurpose[] toolPurposes, float damage, float efficiency)
        {
            if (toolPurposes == null || Array.IndexOf(toolPurposes, m_RequiredToolPurpose) < 0)
                return;
            float amount = damage * efficiency;

            var rock = GetComponent<BaseRockDestroyer>();
            if (rock != null)
            {
                rock.applyDamage(amount, EntityEventHandler.DamageType.Normal, FPManager.Instance);
                return;
            }
            var rockStats = GetComponent<RockStats>();
            if (rockStats != null)
            {
                rockStats.applyDamage(amount, EntityEventHandler.DamageType.Normal, FPManager.Instance);
                return;
            }

            m_Health -= amount;
            if (m_Health <= 0f)
            {
                Spown(1, 1);
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Drops the loot around the object: every loot item that passes its chance gives between
        /// <paramref name="minAmount"/> and <paramref name="maxAmount"/> pickups, each with an amount from the loot item's own range.
        /// </summary>
        public void Spown(int minAmount, int maxAmount)
        {
            var inventory = InventoryController.Instance;
            if (inventory == null || m_Loot == null)
                return;
            foreach (var loot in m_Loot)
            {
                if (loot == null || string.IsNullOrEmpty(loot.ItemName) || UnityEngine.Random.value > loot.SpawnChance)
                    continue;
                int count = UnityEngine.Random.Range(Mathf.Min(minAmount, maxAmount), Mathf.Max(minAmount, maxAmount) + 1);
                for (int i = 0; i < count; i++)
                {
                    int amount = Mathf.Max(1, UnityEngine.Random.Range(Mathf.Min(loot.m_MinAmount, loot.m_MaxAmount), Mathf.Max(loot.m_MinAmount, loot.m_MaxAmount) + 1));
                    var pickup = inventory.dropItemInWorld(transform.position + UnityEngine.Random.insideUnitSphere * 0.5f, loot.ItemName, amount);
                    if (pickup != null)
                        OnPickupSpawned?.Invoke(pickup);
                }
            }
        }

        /// <summary>Records the rock's resources in the save before the object goes away (recycled, taken by a bucket).</summary>
        public void Save()
        {
            var rock = GetComponent<BaseRockDestroyer>();
            if (rock != null)
                rock.SaveResourcesIfNotSaved();
        }
    }
}
