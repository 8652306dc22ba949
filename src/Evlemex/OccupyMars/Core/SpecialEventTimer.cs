/*
 * Shows the accepted event's countdown on the helmet and ticks it down. StartCountdown restarts
 * two coroutines over the same ReferencedTime. Countdown subtracts frame time from it, writes the
 * formatted text back into TimeText and switches color in the last tenth. PlaySound beeps about
 * once a second during that final tenth. While save data is loading, counting waits for the start
 * button, and the timer hides when time runs out or ResetCountdown is called.
 */
using System;
using System.Collections;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Serialization;

namespace Evlemex.OccupyMars.Core
{
    public class SpecialEventTimer : MonoBehaviour 
    {
        [SerializeField] private TextMeshProUGUI timerText;
        [SerializeField] private AudioClip slowCountDownSoundClip;
        
        [SerializeField] private Color defaultColor;
        [SerializeField] private Color highDangerColor;
        
        /// <summary>
        /// Set to a tenth of the starting time when Countdown begins; for example, 60 s gives a
        /// danger zone in the last 6 s.
        /// </summary>
        private float dangerTime;
        
        private bool allowCountdown = true;
        private Coroutine countdown;
        private Coroutine soundPlay;
        
        private void Awake() => gameObject.SetActive(false);

        public void StartCountdown(ReferencedTime time)
        {
            timerText.color = defaultColor;
            gameObject.SetActive(true);
            
            // Stops any earlier run, so only one countdown and one sound loop work on the timer at
            // a time.
            if (countdown != null)
            {
                StopCoroutine(countdown);
                countdown = null;
            }
            
            if (soundPlay != null)
            {
                StopCoroutine(soundPlay);
                soundPlay = null;
            }
            
            countdown = StartCoroutine(Countdown(time));
            soundPlay = StartCoroutine(PlaySound(time));
        }

        private IEnumerator PlaySound(ReferencedTime time)
        {
            while (time.Time > 0)
            {
                if (allowCountdown)
                {
                    if (dangerTime > time.Time)
                    {
                        // Waits a second before each beep, so beeps come roughly once per second
                        // plus a frame.
                        yield return new WaitForSeconds(1);
                        PlaySoundEffect();
                    }
                }

                yield return null;
            }
        }
        private void OnDestroy()
        {
            if (countdown != null)
            {
                StopCoroutine(countdown);
                countdown = null;
            }
        }
        private IEnumerator Countdown(ReferencedTime time)
        {
            dangerTime = time.Time * 0.1f;
            
            // On a loaded game the countdown stays frozen until DataManager raises
            // OnStartButtonClick.
            if (DataManager.isLoadData)
            {
                DataManager.OnStartButtonClick += AllowCountdown;
                allowCountdown = false;
            }
            
            while (time.Time > 0)
            {
               
                if (allowCountdown)
                {
                   
                    time.Time -= Time.deltaTime;
                    TimeSpan timeSpan = TimeSpan.FromSeconds(time.Time);
                    
                    // Mathf.Clamp returns 0 for any negative value here, so the shared time never
                    // goes below zero.
                    time.Time = Mathf.Clamp(time.Time, 0, time.Time);
                    
                    // Example: 75.437 s becomes 1 minute, 15 seconds and 437 ms, shown as 1:15:43
                    // using the first two millisecond digits.
                    var millisW = timeSpan.Milliseconds.ToString("000");
                    var millis = millisW.Substring(0, 2);

                    timerText.text = timeSpan.Minutes.ToString("0") + ":" + timeSpan.Seconds.ToString("00") + ":"+ millis;

                    // Copied into TimeText, which SpecialEventMissionView shows.
                    time.TimeText = timerText.text;
                        
                    if (dangerTime > time.Time)
                    {    
                        timerText.color = highDangerColor;
                    }
                }
                
                yield return null;
            }
            
            timerText.text = "0:00:00";
            
            yield return new WaitForSeconds(0.2f);
            
            timerText.text = "0:00:00";
                
            ResetCountdown();
        }

        private void PlaySoundEffect()
        {
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, slowCountDownSoundClip);
        }
        
        private void AllowCountdown()
        {
            // Unsubscribes so the handler runs once per load.
            DataManager.OnStartButtonClick -= AllowCountdown;
            allowCountdown = true;
        }

        public void ResetCountdown()
        {
            if (countdown != null)
            {
                StopCoroutine(countdown);
                countdown = null;
            }
            
            // Deactivating the object also stops every coroutine on this component, including the
            // sound loop.
            gameObject.SetActive(false);
        }
    }
}
