/*
 * Turns an entity that dies from an explosion into a wreck: a drag-builder prefab is spawned at
 * its pose and part of its sockets are filled, more when the last explosion was close and strong.
 */
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.DragBuilder
{
    public class DragBuilderChanger : EntityBehaviour
    {
        [SerializeField]
        protected GameObject dragBuilderObj;

        /// <summary>
        /// The death listener is added only when an Entity is present at Awake.
        /// </summary>
        private void Awake()
        {
            if (Entity)
            {
                Entity.Death.AddListener(OnDeath);
            }
        }

        protected void OnDeath()
        {
            if (TryGetComponent(out UnitVitals u))
            {
                CreateDragBuilder(u);
            }
        }

        public void CreateDragBuilder(UnitVitals vitals)
        {
            if (Entity.damageType == EntityEventHandler.DamageType.Explosion)
            {
                DragBuilder dragBuilder = SpawnDragBuilder();
                if (vitals.lastExplosion)
                {
                    float distance = Vector3.Distance(gameObject.transform.position, vitals.lastExplosion.transform.position);
                    // With radius 10, distance 4 and modifier 1 this gives (1 - 0.4) * 10 * 1 = 6,
                    // so createPart fills 0.06 of the sockets after the clamp.
                    float damage = (1 - distance / vitals.lastExplosion.radius) * vitals.lastExplosion.radius * vitals.lastExplosion.forceModifier;

                    dragBuilder.createPart(Mathf.Clamp(damage / 100, 0, 1), vitals.lastExplosion);
                }
                else
                {
                    // No recorded explosion fills every socket.
                    dragBuilder.createPart(1, null);
                }
            }
        }

        /// <summary>
        /// Returns null when no prefab is assigned.
        /// </summary>
        public DragBuilder SpawnDragBuilder()
        {
            if (dragBuilderObj != null)
            {
                GameObject newDragBuilder = Instantiate(dragBuilderObj);
                Extensions.SetNullParent(newDragBuilder.transform);
                newDragBuilder.transform.position = transform.position;
                newDragBuilder.transform.localEulerAngles = transform.localEulerAngles;
                return newDragBuilder.GetComponent<DragBuilder>();
            }
            return null;
        }
    }
}
