using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// What a health change carries: the amount (negative for damage), who caused it and where it hit.
    /// One instance is reused (MemoryBuffer), so Set fills it in and hands it back.
    /// </summary>
    public class HealthEventData
    {
        public float Delta { get; set; }
        public EntityEventHandler Damager { get; set; }
        public Vector3 HitPoint { get; set; }
        public Vector3 HitDirection { get; set; }
        public float HitImpulse { get; set; }

        public HealthEventData() { }

        public HealthEventData(float delta, EntityEventHandler damager = null, Vector3 hitPoint = default(Vector3), Vector3 hitDirection = default(Vector3), float hitImpulse = 0f)
        {
            Set(delta, damager, hitPoint, hitDirection, hitImpulse);
        }

        public HealthEventData Set(float delta, EntityEventHandler damager = null, Vector3 hitPoint = default(Vector3), Vector3 hitDirection = default(Vector3), float hitImpulse = 0f)
        {
            Delta = delta;
            Damager = damager;
            HitPoint = hitPoint;
            HitDirection = hitDirection;
            HitImpulse = hitImpulse;
            return this;
        }
    }
}
