using Evlemex.OccupyMars.Explosions;
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// Health of an entity. It answers the entity's ChangeHealth attempts: the change is cut by the resistance (for damage
    /// that is not intentional), health stays between 0 and the maximum, and reaching 0 sends Death. The third argument
    /// of the attempt (named canKill here, isLocal by some callers) is handed on to the overrides and not used here.
    /// </summary>
    public class GenericVitals : EntityBehaviour
    {
        public float m_MaxHealth = 100f;
        /// <summary>0 takes damage in full, 1 takes none.</summary>
        [Range(0f, 1f)]
        public float m_Resistance;
        /// <summary>Name shown for it on the crosshair ring, the map and the info panels.</summary>
        [SerializeField] private KeyTranslation m_TranslationName;
        /// <summary>Whether looking at it with a tool shows its name and health on the crosshair ring.</summary>
        [SerializeField] private bool m_ShowCrosshairInfo = true;

        public bool ShowCrosshairInfo => m_ShowCrosshairInfo;

        public string GetTranslationName()
        {
            return Language.Get(m_TranslationName);
        }

        public virtual void Awake()
        {
            Entity.ChangeHealth.SetTryer(Try_ChangeHealth);
            Entity.Health.SetAndDontUpdate(m_MaxHealth);
        }

        public virtual void Start()
        {
        }

        public virtual bool Try_ChangeHealth(HealthEventData healthEventData, EntityEventHandler.DamageType damageType, bool canKill)
        {
            float current = Entity.Health.Get();
            if (current <= 0f && healthEventData.Delta < 0f)
                return false;

            float delta = healthEventData.Delta;
            if (delta < 0f && damageType != EntityEventHandler.DamageType.Intentional)
                delta *= 1f - Mathf.Clamp01(m_Resistance);

            float next = Mathf.Clamp(current + delta, 0f, m_MaxHealth);
            if (Mathf.Approximately(next, current))
                return false;

            Entity.damageType = damageType;
            Entity.Health.Set(next);
            if (next <= 0f)
                Entity.Death.Send();
            return true;
        }

        /// <summary>Called by an explosion that reaches this entity; the base takes no damage from it.</summary>
        public virtual void OnExplossionHit(ExplosionEffect expEffect, Vector3 expCollidPos)
        {
        }
    }
}
