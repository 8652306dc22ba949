namespace Evlemex.OccupyMars.Dialogue {
    using UltimateSurvival;
    using UnityEngine;

    public class PlaySoundEvent : BaseDialogueEvent {
        [SerializeField]
        private AudioClip soundClip;

        [SerializeField]
        private AudioSource soundAudioSource;
        public override void RunDialogueEvent() {
            base.RunDialogueEvent();

            // Plays through the SoundManager singleton on the given source.
            MonoSingleton<SoundManager>.Instance.PlayClip(soundAudioSource, soundClip);
        }
    }
}
