using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// A held object that attacks: at most one attack per m_TimeBetweenAttacks; an attack that reaches something within
    /// m_MaxReach hits it (On_Hit) after m_HitDelay. MeleeAttack tells whether the attack was in range, Attack that one happened.
    /// </summary>
    public class FPMelee : FPObject
    {
        public Message<bool> MeleeAttack = new Message<bool>();
        public Message Attack = new Message();

        [Header("Melee")]
        [SerializeField] protected float m_MaxReach = 2f;
        [SerializeField] protected float m_TimeBetweenAttacks = 0.5f;
        [SerializeField] protected float m_HitDelay = 0.2f;
        [SerializeField] protected float m_DamagePerHit = 15f;

        protected float m_NextUseTime;

        public float DamagePerHit => m_DamagePerHit;
        public float MaxReach => m_MaxReach;

        protected override void Awake()
        {
            base.Awake();
            MeleeAttack.AddListener(On_MeleeAttack);
        }

        private void On_MeleeAttack(bool inRange)
        {
            if (inRange)
                Invoke("On_Hit", m_HitDelay);
        }

        /// <summary>Called when an attack reaches its target.</summary>
        protected virtual void On_Hit()
        {
        }

        public virtual bool TryAttackOnce(Camera camera)
        {
            if (Time.time < m_NextUseTime)
                return false;
            var raycastData = Player.RaycastData.Get();
            MeleeAttack.Send(raycastData != null && raycastData.HitInfo.distance < m_MaxReach);
            Attack.Send();
            m_NextUseTime = Time.time + m_TimeBetweenAttacks;
            return true;
        }

        public virtual bool TryAttackContinuously(Camera camera)
        {
            return TryAttackOnce(camera);
        }
    }
}
