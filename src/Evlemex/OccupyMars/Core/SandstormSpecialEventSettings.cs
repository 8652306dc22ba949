/*
 * Designer-editable asset holding the sandstorm event's box prefab and tuning numbers;
 * SandstormSpecialEvent spawns Box and uses UpwardForce, TorqueStrength and TimeToDestroyBox while
 * blowing a failed box away.
 */
using Evlemex.OccupyMars.QuestEventSystem.Sandstorm;
using UnityEngine;

namespace Evlemex.OccupyMars.Core
{
    [CreateAssetMenu(fileName = "SandstormSpecialEventSettings", menuName = "Weather/SandstormSpecialEventSettings")]
    public class SandstormSpecialEventSettings : ScriptableObject
    {
        [field: SerializeField] public SandstormInventoryBoxView Box { get; private set; }
        [field: SerializeField] public float TorqueStrength { get; private set; } = 10f;
        [field: SerializeField] public float UpwardForce { get; private set; } = 15;
        [field: SerializeField] public float MinDistance { get; private set; } = 10;
        [field: SerializeField] public float MaxDistance { get; private set; } = 20;
        /// <summary>
        /// Seconds a failed box is pushed by the storm before it is destroyed, 6 by default.
        /// </summary>
        [field: SerializeField] public float TimeToDestroyBox { get; private set; } = 6;
        [field: SerializeField] public float TimeOfEvent { get; private set; } = 10f;
    }
}
