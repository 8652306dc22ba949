/*
 * Ties the local player's Drunk value to a chromatic aberration effect, lets that value wear off
 * over game time, and saves and loads it with the game data. Start registers DrunkEffect as the
 * Drunk change listener, reads the aberration settings from the volume's profile, and subscribes
 * to DataManager's save and load events. DrunkEffect attaches DecreasingDrunk to the ten-minute
 * time events only while the value is above zero. OnDestroy removes every subscription.
 */
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Evlemex.OccupyMars.Player
{
    public class PlayerDrunk : MonoBehaviour
    {
        /// <summary>
        /// Multiplier applied to the Drunk value scaled to 0–1; with 1.5, a Drunk of 100 gives
        /// aberration 1.5 and a Drunk of 40 gives 0.6.
        /// </summary>
        [SerializeField] private float intensity = 1.5f;
        [SerializeField] private PostProcessVolume drunkPostProcessing;

        private ChromaticAberration chromaticAberration;
        private PlayerEventHandler player;
        private void Start()
        {
            player = GameController.LocalPlayer;
            player.Drunk.AddChangeListener(DrunkEffect);
            drunkPostProcessing.profile.TryGetSettings(out chromaticAberration);
            DataManager.OnSaveData += OnSave;
            DataManager.OnLoadData += OnLoad;
        }
        private void OnSave()
        {
            try
            {
                // The key must match the one OnLoad checks and reads.
                ES2.Save(player.Drunk.Get(), "PlayerData?tag=PlayerDrunk");
            }
            catch (System.Exception ex)
            {
                // Catch any exception and log the error
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }
        private void OnLoad()
        {
            try
            {
                // With no saved entry, the current Drunk value is left unchanged.
                if (ES2.Exists("PlayerData?tag=PlayerDrunk"))
                {
                    player.Drunk.Set(ES2.Load<float>("PlayerData?tag=PlayerDrunk"));
                }
            }
            catch (System.Exception ex)
            {
                // Catch any exception and log the error
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }
        private void DrunkEffect()
        {
            // Reacting only to the crossings from zero to positive and from positive to zero keeps
            // at most one decay subscription per event, even when the value rises again while
            // already above zero.
            if (player.Drunk.GetLastValue() == 0 && player.Drunk.Get() > 0)
            {
                MainTimeControler.after10MinuteUpdateEvent += DecreasingDrunk;
                MainTimeControler.forceAfter10MinuteEvent += DecreasingDrunk;
            }
            else if (player.Drunk.GetLastValue() > 0 && player.Drunk.Get() == 0)
            {
                MainTimeControler.after10MinuteUpdateEvent -= DecreasingDrunk;
                MainTimeControler.forceAfter10MinuteEvent -= DecreasingDrunk;
            }
            // Updated on every change, so the effect follows both drinking and the decay steps.
            chromaticAberration.intensity.value = player.Drunk.Get()/100f * intensity;
        }
        private void DecreasingDrunk()
        {
            // Each ten-minute tick takes off 2, clamped to 0–100; for example 3 becomes 1, then 0,
            // and that change to 0 takes the unsubscribe branch in DrunkEffect.
            player.Drunk.Set(Mathf.Clamp(player.Drunk.Get() - 2f, 0f, 100f));
        }
        private void OnDestroy()
        {
            // Removed without a check, which covers destruction while still drunk; removing an
            // absent handler from a C# event does nothing.
            MainTimeControler.after10MinuteUpdateEvent -= DecreasingDrunk;
            MainTimeControler.forceAfter10MinuteEvent -= DecreasingDrunk;
            player.Drunk.RemoveChangeListener(DrunkEffect);
            DataManager.OnSaveData -= OnSave;
            DataManager.OnLoadData -= OnLoad;
        }
    }
}
