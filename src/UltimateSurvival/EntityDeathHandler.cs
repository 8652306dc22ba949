using UnityEngine;
using UnityEngine.Events;

namespace UltimateSurvival
{
    /// <summary>
    /// Reacts once to the entity's death: invokes DoOnDeath, optionally spawns a destroyed version and removes the object.
    /// A respawn (or setIsDestroyed(false), e.g. after a vehicle is repaired) lets it react again.
    /// </summary>
    public class EntityDeathHandler : EntityBehaviour
    {
        public UnityEvent DoOnDeath = new UnityEvent();

        [SerializeField] private GameObject m_DestroyedPrefab;
        [SerializeField] private bool m_DestroyOnDeath;

        private bool m_IsDestroyed;

        public bool IsDestroyed => m_IsDestroyed;

        private void Awake()
        {
            if (Entity == null)
                return;
            Entity.Death.AddListener(On_Death);
            Entity.Respawn.AddListener(On_Respawn);
        }

        private void OnDestroy()
        {
            if (Entity == null)
                return;
            Entity.Death.RemoveListener(On_Death);
            Entity.Respawn.RemoveListener(On_Respawn);
        }

        public void setIsDestroyed(bool isDestroyed)
        {
            m_IsDestroyed = isDestroyed;
        }

        private void On_Death()
        {
            if (m_IsDestroyed)
                return;
            m_IsDestroyed = true;
            DoOnDeath.Invoke();
            if (m_DestroyedPrefab != null)
                Instantiate(m_DestroyedPrefab, transform.position, transform.rotation);
            if (m_DestroyOnDeath)
                Destroy(gameObject);
        }

        private void On_Respawn()
        {
            m_IsDestroyed = false;
        }
    }
}
