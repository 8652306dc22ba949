using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// A component of an entity; Entity is the event hub on the same object or above it.
    /// </summary>
    public class EntityBehaviour : MonoBehaviour
    {
        private EntityEventHandler m_Entity;

        public EntityEventHandler Entity
        {
            get
            {
                if (m_Entity == null)
                {
                    m_Entity = GetComponent<EntityEventHandler>();
                    if (m_Entity == null)
                        m_Entity = GetComponentInParent<EntityEventHandler>();
                }
                return m_Entity;
            }
        }
    }
}
