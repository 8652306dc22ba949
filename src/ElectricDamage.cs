/*
 * Damages a player who stays inside this trigger by 10 health per tick and plays an environment
 * sound, unless they are welding. Ticks come at most once per two seconds of summed stay time.
 * That time is shared by every collider in the trigger and is reset after each tick, except when
 * the welding check returns early.
 */
using Evlemex.OccupyMars.Utils.Keys;
using UltimateSurvival;
using UnityEngine;
using UltimateSurvivalMod;
using Keys = Evlemex.OccupyMars.Utils.Keys.Keys;

public class ElectricDamage : MonoBehaviour
{
    private float checkTime;
    private void OnTriggerStay(Collider other)
    {
        checkTime += Time.deltaTime;
        if (checkTime < 2f)
            return;
        
        if (other.GetComponent<PlayerEventHandler>())
        {
            // Returning here leaves checkTime above two seconds, so the check runs again on the
            // next stay call and damage lands as soon as welding stops.
            if (GameController.LocalPlayer.EquippedItem.Get() != null && GameController.LocalPlayer.EquippedItem.Get().Name.Contains("Welder") && PlayerAnimatorController.Instance.animator.GetBool(Keys.PlayerAnimatorKeys.WORKING))
                return;
            
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.envSounds, MonoSingleton<SoundManager>.Instance.envClips, 30, false);
            other.GetComponent<PlayerEventHandler>().ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-10), EntityEventHandler.DamageType.Electrocution);
        }
        
        checkTime = 0f;
    }
}
