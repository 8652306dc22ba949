/*
 * Drives a building piece's danger state: flickering lights, child particle systems, and danger
 * music with an alarm and a stinger. StartAll and StopAll fan out to these three groups. Each
 * group has its own started flag, so repeated calls are ignored. A forced StartAll sets
 * blockTurningOff, and after that only a forced StopAll can end the effects. Music is shared
 * across instances through the static music counter and the SoundManager PlayDangerMusic flag, so
 * background music returns only when the last counted instance stops or a stop is forced. If
 * danger starts before the game has started, only the flag is set, and playSoundAfterLoad plays
 * the sounds once loading finishes.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.Building
{
    public class BaseDangerEffects : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// GetLightFlicker reads the first entry, so other instances that sync to this one need at
        /// least one flicker in this list.
        /// </summary>
        [SerializeField] List<ColorLightFlicker> lightFlickers = new List<ColorLightFlicker>();
        [SerializeField] private Transform particlesContainer;
        /// <summary>
        /// Replaced in Awake by the ParticleSystems under this object; the no-argument
        /// GetComponentsInChildren skips inactive objects.
        /// </summary>
        List<ParticleSystem> particles = new List<ParticleSystem>();
        [SerializeField]
        AudioClip dangerMusic;
        [SerializeField] AudioClip stingerSound;
        [SerializeField] AudioClip alarm;

        /// <summary>
        /// Shared by all instances. StartAllFlickers queues its lights here only when they were
        /// synchronized to a light that is already flickering, and every Awake empties it.
        /// </summary>
        public static Queue<ColorLightFlicker> EnablingLights = new Queue<ColorLightFlicker>();

        #endregion

        #region Bool Controllers

        /// <summary>
        /// Guard flags that make the start and stop calls idempotent; StopAll also resets the first
        /// two after stopping.
        /// </summary>
        bool startedFlickers;
        bool startedParticles;
        bool audioPlaying;

        #endregion

        #region Properties

        public ColorLightFlicker GetLightFlicker => lightFlickers[0];
        #endregion

        #region Unity Methods

        private void Awake()
        {
            particles = new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>());

            // Every instance's Awake resets the shared music count, the queue and the SoundManager
            // flag, so static state left from before this object existed is discarded.
            music = 0;
            EnablingLights.Clear();
            MonoSingleton<SoundManager>.Instance.PlayDangerMusic = false;

            // Each subscription here is removed in OnDestroy, so the static events never call into
            // a destroyed component.
            GameControllerSecond.OnPlayerStateChange += ControlCheck;

            DataManager.OnLoadFinish += playSoundAfterLoad;
        }

        private void OnDestroy()
        {
            GameControllerSecond.OnPlayerStateChange -= ControlCheck;

            DataManager.OnLoadFinish -= playSoundAfterLoad;
        }

        private void ControlCheck()
        {
            // Runs only on a return to the Outside (default) state, and StopAll still respects
            // blockTurningOff.
            if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 != GameControllerSecond.PlayerState.Outside) return;

            StopAll();
        }

        /// <summary>
        /// Runs when loading finishes. If no instance asked for danger music, it stops any leftover
        /// alarm. Otherwise it plays the same music, alarm and stinger sequence that
        /// StartDangerMusic skips while the game has not started.
        /// </summary>
        private void playSoundAfterLoad()
        {
            if (!MonoSingleton<SoundManager>.Instance.PlayDangerMusic) // don't play 
            {
                if (MonoSingleton<SoundManager>.Instance.additionalSounds.isPlaying)
                {
                    MonoSingleton<SoundManager>.Instance.additionalSounds.Stop();
                }
                return;
            }

            // if alarm is already playing then don't do anything
            if (MonoSingleton<SoundManager>.Instance.additionalSounds.isPlaying) return;

            MonoSingleton<SoundManager>.Instance.StopAllCoroutines();
            MonoSingleton<SoundManager>.Instance.PlayLoop(
                           MonoSingleton<SoundManager>.Instance.musicAudio, // Audio Source
                           new() { dangerMusic }, // clips to add to audio source
                           0); // order in which clips are first to play
            MonoSingleton<SoundManager>.Instance.PlayClip(
                           MonoSingleton<SoundManager>.Instance.additionalSounds, // Audio Source
                           new() { alarm }, // clips to add to audio source
                           0,
                           true); // order in which clips are first to play
            MonoSingleton<SoundManager>.Instance.PlayOneShoot(
                           MonoSingleton<SoundManager>.Instance._asOneShoot, // Audio Source
                           new() { stingerSound }, // clips to add to audio source
                           0); // the clip to play
            MonoSingleton<SoundManager>.Instance.AiAudioClips.Clear();
        }

        #endregion

        #region Audio & Effects 

        /// <summary>
        /// force pins the effects on: blockTurningOff makes every stop method return early until
        /// StopAll(true) clears it.
        /// </summary>
        public void StartAll(bool force = false)
        {
            if (force) blockTurningOff = true;

            StartAllFlickers();
            StartAllParticles();
            StartDangerMusic();
        }

        bool blockTurningOff;
        /// <summary>
        /// A forced stop clears the pin first. The music stop is always forced, which zeroes the
        /// shared counter and restores background music even if other instances still count as
        /// playing.
        /// </summary>
        public void StopAll(bool force = false)
        {
            if (force) blockTurningOff = false;
            if (blockTurningOff) return;

            StopAllFlickers();
            startedFlickers = false;
            
            StopAllParticles();
            startedParticles = false;

            StopDangerMusic(true);
        }

        #region Flickers

        [ContextMenu(nameof(StartAllFlickers))]
        public void StartAllFlickers()
        {
            if (startedFlickers) return;
            startedFlickers = true;

            // IMPORTANT: DO NOT CHANGE ORDER!
            ColorLightFlicker flicker;

            // During the put-out-fire quest only neighbouring pieces are searched for a reference
            // flicker; otherwise the current piece is also tried after the neighbours.
            if (QuestReferenceGetterWarehouse2.putOutFireQuest)
            {
                flicker = SynchronizeFireQuest();
            }
            else
            {
                flicker = Synchronize();
            }

            // With a reference, every light starts in step with it and is queued in
            // EnablingLights; without one, the lights start on their own.
            if (flicker != null)
            {
                foreach (ColorLightFlicker item in lightFlickers)
                {
                    item.transform.gameObject.SetActive(true);
                    item.StartFlickering(flicker);
                    EnablingLights.Enqueue(item);
                }
            }
            else
            {
                foreach (ColorLightFlicker item in lightFlickers)
                {
                    item.transform.gameObject.SetActive(true);
                    item.StartFlickering();
                }
            }

        }

        [ContextMenu(nameof(StopAllFlickers))]
        public void StopAllFlickers()
        {
            // Both guards must pass: nothing stops if flickering never started, or while it is
            // pinned by a forced start.
            if (!startedFlickers) return;
            if (blockTurningOff) return;

            startedFlickers = false;

            foreach (ColorLightFlicker item in lightFlickers)
            {
                item.stopFlickering();
                item.transform.gameObject.SetActive(false);
            }
        }

        // Caches
        List<PieceParameters> neightbours = new List<PieceParameters>();

        /// <summary>
        /// Returns the first running flicker found among the neighbour pieces' danger effects, or
        /// null; pieces without DangerEffects are skipped.
        /// </summary>
        public ColorLightFlicker SynchronizeFireQuest()
        {
            neightbours = PlayerBuildingLightEnabler.Instance.NeightbourPieceParamsCache;
            foreach (PieceParameters item in neightbours)
            {
                if (item.DangerEffects == null) continue;

                if (item.DangerEffects.GetLightFlicker.IsFlickering)
                {
                    return item.DangerEffects.GetLightFlicker;
                }
            }

            return null;
        }

        public ColorLightFlicker Synchronize()
        {
            neightbours = PlayerBuildingLightEnabler.Instance.NeightbourPieceParamsCache;
            PieceParameters current = PlayerBuildingLightEnabler.Instance.CurrentPieceParams;
            foreach (PieceParameters item in neightbours)
            {
                if (item.DangerEffects == null) continue;

                if (item.DangerEffects.GetLightFlicker.IsFlickering)
                {
                    return item.DangerEffects.GetLightFlicker;
                }
            }

            // Only the current piece's DangerEffects is null-checked, so CurrentPieceParams itself
            // has to be set when this runs.
            if (current.DangerEffects != null)
            {
                if (current.DangerEffects.GetLightFlicker.IsFlickering)
                {
                    return current.DangerEffects.GetLightFlicker;
                }
            }

            return null;
        }
        #endregion

        #region Particles

        /// <summary>
        /// Plays every cached particle system once per start; later calls return early until
        /// StopAllParticles runs.
        /// </summary>
        public void StartAllParticles()
        {
            if (startedParticles) return;
            startedParticles = true;

            foreach (ParticleSystem item in particles)
            {
                item.Play();
            }
        }

        public void StopAllParticles()
        {
            if (!startedParticles) return;
            if (blockTurningOff) return;

            startedParticles = false;

            foreach (ParticleSystem item in particles)
            {
                item.Stop();
            }
        }
        #endregion

        #region DangerMusic

        /// <summary>
        /// Counts instances whose danger music is on, across all BaseDangerEffects. Example: two
        /// rooms start (2); one stops unforced (1, and the music keeps playing); the other stops
        /// (0, and the background loop returns).
        /// </summary>
        static int music = 0;
        public void StartDangerMusic()
        {
            if (audioPlaying) return;

            // The counter rises even when another instance already started the music, so each
            // start needs a matching stop before the background comes back.
            music++;

            audioPlaying = true;

            // Only the first instance to start plays the clips. The flag also tells
            // playSoundAfterLoad to play them later if the game has not started yet.
            if (MonoSingleton<SoundManager>.Instance.PlayDangerMusic) return;

            // setting flag
            MonoSingleton<SoundManager>.Instance.PlayDangerMusic = true;

            // stop beeing silent
            if (!DataManager.Instance.GameStarted) return;

            MonoSingleton<SoundManager>.Instance.StopAllCoroutines();
            MonoSingleton<SoundManager>.Instance.PlayLoop(
                           MonoSingleton<SoundManager>.Instance.musicAudio, // Audio Source
                           new() { dangerMusic }, // clips to add to audio source
                           0); // order in which clips are first to play
            MonoSingleton<SoundManager>.Instance.PlayClip(
                           MonoSingleton<SoundManager>.Instance.additionalSounds, // Audio Source
                           new() { alarm }, // clips to add to audio source
                           0,
                           true); // order in which clips are first to play
            MonoSingleton<SoundManager>.Instance.PlayOneShoot(
                           MonoSingleton<SoundManager>.Instance._asOneShoot, // Audio Source
                           new() { stingerSound }, // clips to add to audio source
                           0); // the clip to play
            MonoSingleton<SoundManager>.Instance.AiAudioClips.Clear();
        }

        public void StopDangerMusic(bool force = false)
        {
            if (!audioPlaying) return;
            if (blockTurningOff) return;

            music--;

            audioPlaying = false;

            if (!force)
            {
                // then first queue has its music when others finish theirs
                if (music != 0) return;
            }
            else
            {
                // A forced stop drops the count straight to zero, however many instances started.
                music = 0;
            }
            

            // setting flag
            MonoSingleton<SoundManager>.Instance.PlayDangerMusic = false;

            // stop beeing silent
            if (!DataManager.Instance.GameStarted) return;

            MonoSingleton<SoundManager>.Instance.StopAllCoroutines();
            // The looping alarm on additionalSounds is stopped explicitly, then the background
            // loop replaces the danger music on musicAudio.
            MonoSingleton<SoundManager>.Instance.additionalSounds.Stop();

            MonoSingleton<SoundManager>.Instance.PlayLoop(
               MonoSingleton<SoundManager>.Instance.musicAudio,  // Audio Source
               MonoSingleton<SoundManager>.Instance.backGroundLoop,  // clips to add to audio source
               0); // order in which clips are first to play
            MonoSingleton<SoundManager>.Instance.background = true;
            MonoSingleton<SoundManager>.Instance.AiAudioClips.Clear();
        }

        /// <summary>
        /// Plays or queues one fixed entry of alertsClips on the alerts source through the
        /// SoundManager.
        /// </summary>
        public void PlayAIMessage()
        {
            MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(
                MonoSingleton<SoundManager>.Instance.alertsSounds,
                MonoSingleton<SoundManager>.Instance.alertsClips[80]);
        }
        #endregion

        #endregion
    }
}
