using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// The event hub of a living thing (player, building piece, unit): its health, the attempt to change it and its death.
    /// The vitals component sets the ChangeHealth tryer and answers it.
    /// </summary>
    public class EntityEventHandler : MonoBehaviour
    {
        public enum DamageType
        {
            None,
            Default,
            Normal,
            Natural,
            Intentional,
            Accidental,
            Explosion,
            Fire,
            Electrocution,
            Radiation,
            Suffocation,
            Exhaustion,
            Player,
            DeathByFall
        }

        /// <summary>Current health.</summary>
        public Value<float> Health = new Value<float>(100f);

        /// <summary>Asks for a health change: the data, the kind of damage and whether it may kill.</summary>
        public Attempt<HealthEventData, DamageType, bool> ChangeHealth = new Attempt<HealthEventData, DamageType, bool>();

        /// <summary>The kind of the last health change that went through (e.g. how the entity died).</summary>
        public DamageType damageType = DamageType.None;

        public Message Death = new Message();

        public Message Respawn = new Message();
    }
}
