/*
 * A trigger volume that acts on any collider carrying a CharacterController. In KILL mode it
 * applies one very large negative health change at once. In DAMAGE mode it starts a coroutine that
 * removes the configured damage every second until that collider leaves, and only one damage
 * coroutine runs at a time.
 */
using UnityEngine;
using UltimateSurvival;
using static UltimateSurvivalMod.GameControllerSecond;
using static UltimateSurvival.EntityEventHandler;

using System.Collections;

namespace Evlemex.OccupyMars.Core
{
    public class PlayerDeadTrigger : MonoBehaviour
    {
        public enum Mode
        {
            KILL,
            DAMAGE
        }
        [SerializeField]
        protected Mode mode;
        [SerializeField]
        protected float damage;
        protected Coroutine damageCor;

        protected virtual void OnTriggerEnter(Collider other)
        {
            if (other.GetComponent<CharacterController>())
            {
                if (mode == Mode.KILL)
                {
                    KillPlayer();
                }
                else if (mode == Mode.DAMAGE)
                {
                    DamagePlayer();
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            // Exit only matters in DAMAGE mode while a coroutine is running; KILL mode has nothing
            // to stop.
            if (mode == Mode.DAMAGE && damageCor != null && other.GetComponent<CharacterController>())
            {
                Debug.LogError("Stop");
                StopCoroutine(damageCor);
                damageCor = null;
            }

        }

        protected void KillPlayer()
        {
            GameController.LocalPlayer.ChangeHealth.Try(UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.HealthEventData.Set(-500000, null, Vector3.zero, Vector3.zero, 0f), DamageType.Natural, true);
        }

        protected void DamagePlayer()
        {
            // The null check stops a second overlapping collider from starting a parallel
            // coroutine.
            if (damageCor == null)
            {
                Debug.LogError("Start");
                damageCor = StartCoroutine(DamageEnumerator());

            }
        }
        protected IEnumerator DamageEnumerator()
        {
            // The first hit lands on entry, then one hit per scaled-time second follows; with
            // damage 5 and 3.5 seconds inside, that is four hits, 20 health in total.
            while (true)
            {
                GameController.LocalPlayer.ChangeHealth.Try(UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.HealthEventData.Set(-damage, null, Vector3.zero, Vector3.zero, 0f), DamageType.Natural, true);
                yield return new WaitForSeconds(1);
            }
        }
    }

}
