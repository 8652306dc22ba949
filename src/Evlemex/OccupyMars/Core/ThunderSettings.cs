/*
 * Weather settings asset for thunderstorms: besides the alert and warning texts, it exposes the
 * thunder prefab, count, interval and player-hit percentage, and picks random positions on a disk
 * around a center point.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace Evlemex.OccupyMars.Core
{
    [CreateAssetMenu(fileName = "Thunder Settings", menuName = "Weather/Thunder Settings")]
    public class ThunderSettings : WeatherSettings
    {
        [SerializeField] private float radius = 100f;
        [SerializeField] private int thunderCount = 10;
        [SerializeField] private float thunderInterval = 1f;
        [Range(0, 100)] [SerializeField] private float percentageOfThunderToHitPlayer = 1f;
        [SerializeField] private GameObject thunderPrefab;

        /// <summary>
        /// Picks a point inside a disk of the given radius around offset in the XZ plane and keeps
        /// offset.y; with radius 100 and a unit-circle sample of (0.5, -0.2), the result is offset
        /// + (50, 0, -20).
        /// </summary>
        public Vector3 RandomPosition(Vector3 offset)
        {
            Vector2 result = radius * Random.insideUnitCircle;

            return new Vector3(result.x + offset.x, offset.y, result.y + offset.z);
        }

        public override string AlertText => Language.Get(KeyTranslation.ThunderstormAlert);

        public override string WarningText(int hoursLeft)
        {
            return Language.Get(KeyTranslation.ThunderstormWarning, hoursLeft);
        }

        public GameObject ThunderPrefab => thunderPrefab;
        public int ThunderCount => thunderCount;
        public float ThunderInterval => thunderInterval;
        public float PercentageOfThunderToHitPlayer => percentageOfThunderToHitPlayer;
    }
}
