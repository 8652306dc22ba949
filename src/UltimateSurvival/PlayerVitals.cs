using System;
using Evlemex.OccupyMars.Explosions;
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// The player's health plus stamina: running uses stamina, resting brings it back, and health regenerates slowly unless
    /// the regeneration is paused (after damage or on request). Adrenaline stops stamina from running out.
    /// </summary>
    public class PlayerVitals : GenericVitals
    {
        public float maximumStaminaLevel = 100f;
        [SerializeField] private float m_StaminaDepletionPerSecond = 10f;
        [SerializeField] private float m_StaminaRegenerationPerSecond = 5f;
        [SerializeField] private float m_HealthRegenerationPerSecond = 0.5f;
        [SerializeField] private float m_HealthRegenerationPauseAfterDamage = 5f;

        /// <summary>Raised when the player touches the ground after being in the air.</summary>
        public event Action PlayerLanded;

        private float m_RegenPausedUntil;
        private bool m_Adrenaline;
        private bool m_WasGrounded = true;

        /// <summary>Hunger and thirst below this (of 100) count as too low to sleep on.</summary>
        private const float NEEDS_BORDER = 10f;

        /// <summary>The suit refills thirst from its water on its own (a learned upgrade, saved with the suit).</summary>
        public bool AutoChangeWaterUnlocked { get; set; }
        /// <summary>How fast thirst goes down, 1 being normal (saved with the suit).</summary>
        public float ThirstDeplationMultiplayer { get; set; } = 1f;

        public PlayerEventHandler Player => Entity as PlayerEventHandler;

        /// <summary>Hunger left above the border, the sleep panel's limit in 10-minute steps as for oxygen.</summary>
        public float maxChangeHunger()
        {
            return Player != null ? Player.Hunger.Get() - NEEDS_BORDER : 0f;
        }

        /// <summary>Thirst left above the border, the sleep panel's limit in 10-minute steps as for oxygen.</summary>
        public float maxChangeThirst()
        {
            return Player != null ? Player.Thirst.Get() - NEEDS_BORDER : 0f;
        }

        public override void Awake()
        {
            base.Awake();
            if (Player != null)
                Player.Stamina.SetAndDontUpdate(maximumStaminaLevel);
        }

        public override bool Try_ChangeHealth(HealthEventData healthEventData, EntityEventHandler.DamageType damageType, bool canKill)
        {
            bool changed = base.Try_ChangeHealth(healthEventData, damageType, canKill);
            if (changed && healthEventData.Delta < 0f)
                PauseHealthRegen(m_HealthRegenerationPauseAfterDamage);
            return changed;
        }

        /// <summary>A vehicle crash changes the player's health by <paramref name="delta"/> (negative hurts) and can kill.</summary>
        public void ChangeHealthOnVehicleCrash(float delta)
        {
            Try_ChangeHealth(new HealthEventData(delta), EntityEventHandler.DamageType.Default, true);
        }

        /// <summary>A blast hurts the player less the farther from its centre (as it does pieces); only a blast that can kill takes the last health.</summary>
        public override void OnExplossionHit(ExplosionEffect expEffect, Vector3 expCollidPos)
        {
            float distance = Vector3.Distance(expEffect.transform.position, expCollidPos);
            if (distance >= expEffect.radius)
                return;
            float damage = 17.5f * (1f - distance / expEffect.radius) * expEffect.radius * expEffect.forceModifier;
            if (!expEffect.CanKill)
                damage = Mathf.Min(damage, Mathf.Max(0f, Entity.Health.Get() - 1f));
            Try_ChangeHealth(new HealthEventData(-damage), EntityEventHandler.DamageType.Explosion, expEffect.CanKill);
        }

        /// <summary>No health comes back for the next <paramref name="seconds"/>.</summary>
        public void PauseHealthRegen(float seconds)
        {
            m_RegenPausedUntil = Mathf.Max(m_RegenPausedUntil, Time.time + seconds);
        }

        public void SetAdrenaline(bool active)
        {
            m_Adrenaline = active;
        }

        private void Update()
        {
            var player = Player;
            if (player == null)
                return;

            float stamina = player.Stamina.Get();
            if (player.Run.Active && !m_Adrenaline)
                stamina -= m_StaminaDepletionPerSecond * Time.deltaTime;
            else
                stamina += m_StaminaRegenerationPerSecond * Time.deltaTime;
            player.Stamina.Set(Mathf.Clamp(stamina, 0f, maximumStaminaLevel));
            if (player.Stamina.Get() <= 0f && player.Run.Active)
                player.Run.ForceStop();

            float health = player.Health.Get();
            if (health > 0f && health < m_MaxHealth && Time.time >= m_RegenPausedUntil)
                player.Health.Set(Mathf.Min(m_MaxHealth, health + m_HealthRegenerationPerSecond * Time.deltaTime));

            bool grounded = player.IsGrounded.Get();
            if (grounded && !m_WasGrounded)
                PlayerLanded?.Invoke();
            m_WasGrounded = grounded;
        }
    }
}
