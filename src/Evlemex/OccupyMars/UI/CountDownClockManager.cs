/*
 * Drives an on-screen mm:ss countdown. InitTimer stores the thresholds and an end callback, Init
 * shows the starting value, and StartCountDown activates the object and runs a coroutine that
 * ticks once per second. Each tick plays a slow or fast tick sound, decrements secondsLeft and
 * repaints the text and colour through UpdateClockDisplay. On reaching endingTimeSeconds the
 * coroutine plays the end clip, invokes OnCountDownEndEvent, waits one second and calls
 * ResetCountdownTimer. That call hides the object and clears isCoroutineRunning so that a new
 * InitTimer is accepted. Start hides the clock until a countdown begins.
 */
using Evlemex.DevConsole;
using Evlemex.OccupyMars.UI;
using System;
using System.Collections;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Sirenix.OdinInspector;
using UltimateSurvival.Mod.Tools.UI;
using UnityEngine.UI;
using Mirror;


namespace Evlemex.OccupyMars.UI
{
    [Cheatable(true)]
    public class CountDownClockManager : MonoBehaviour
    {
        public delegate void onEndDelegate();

        [SerializeField]
        private TextMeshProUGUI clockText;
        [SerializeField]
        private int startingTimeSeconds;
        [SerializeField]
        private int midDangerBorderTimeSeconds;
        [SerializeField]
        private int highDangerBorderTimeSeconds;
        [SerializeField]
        private int endingTimeSeconds;
        [SerializeField]
        private Color defaultColor;
        [SerializeField]
        private Color midDangerColor;
        [SerializeField]
        private Color highDangerColor;
        public int secondsLeft { get; private set; }

        [SerializeField]
        private AudioClip slowCountDownSoundClip;
        [SerializeField]
        private AudioClip fastCountDownSoundClip;
        [SerializeField]
        private AudioClip onCountDownStartClip;
        [SerializeField]
        private AudioClip onEndSoundClip;

        private TimeSpan clocktextDisplayed;

        /// <summary>
        /// Assigned rather than added to by InitTimer, so each countdown has one end callback; a
        /// null value skips the call.
        /// </summary>
        public onEndDelegate OnCountDownEndEvent;

        private bool isCoroutineRunning;
                
        private void Start()
        {
            ResetCountdownTimer();
        }

        public void InitTimer(int startingTimeSeconds, int midDangerBorderTimeSeconds, int highDangerBorderTimeSeconds, onEndDelegate method)
        {
            // A second InitTimer while a countdown runs is ignored entirely, including its new
            // thresholds and callback.
            if (isCoroutineRunning) return;

            this.startingTimeSeconds = startingTimeSeconds;
            this.midDangerBorderTimeSeconds = midDangerBorderTimeSeconds;
            this.highDangerBorderTimeSeconds = highDangerBorderTimeSeconds;
            OnCountDownEndEvent = method;
            Init();
            StartCountDown();
        }
        public void Init()
        {
            secondsLeft = startingTimeSeconds;
            clockText.color = defaultColor;
            UpdateClockDisplay();
        }

        [ContextMenu("Start")]
        public void StartCountDown()
        {
            isCoroutineRunning = true;
            // The object must be active before StartCoroutine, since Unity cannot start a
            // coroutine on an inactive GameObject.
            gameObject.SetActive(true);
            if (onCountDownStartClip != null)
            {
                SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, onCountDownStartClip);
            }
            StartCoroutine(CountDownCoroutine());
        }

        private IEnumerator CountDownCoroutine()
        {
            secondsLeft = startingTimeSeconds;
            while (secondsLeft > endingTimeSeconds)
            {
                // The wait comes before the decrement, so the first change shows one second after
                // start; with start 10 and ending 0 the end branch runs after about ten seconds.
                yield return new WaitForSeconds(1f);
                // Called before the decrement, so the sound choice uses the value still on screen:
                // with high border 5, the tick leaving 6 is slow and the tick leaving 5 is fast.
                PlayTimerSFX();
                secondsLeft--;
                UpdateClockDisplay();
            }
            // Runs only on an exact match; if the cheat sets secondsLeft below endingTimeSeconds,
            // the loop exits without the end sound, the callback or the reset.
            if (secondsLeft == endingTimeSeconds)
            {
                if (onEndSoundClip != null)
                {
                    SoundManager.Instance.PlayClip(SoundManager.Instance.interfaceSounds, onEndSoundClip);

                }
                if (OnCountDownEndEvent != null)
                {
                    OnCountDownEndEvent();
                }

                yield return new WaitForSeconds(1f);
                ResetCountdownTimer();
            }
        }
        [Cheat("Sets Destoryed Base Timer", "Debug", "Time in sec")]
        public void SetDestroyedbaseTimer(int sec)
        {
            secondsLeft = sec;
        }

        [ContextMenu("End")]
        public void ResetCountdownTimer()
        {
            gameObject.SetActive(false);
            StopAllCoroutines();

            isCoroutineRunning = false;
        }
        public void UpdateClockDisplay()
        {
            UpdateClockColor();
            // Only the Minutes and Seconds parts are shown, so 125 reads 02:05 and hours are
            // dropped.
            clocktextDisplayed = TimeSpan.FromSeconds(secondsLeft);
            clockText.text = clocktextDisplayed.Minutes.ToString("00") + ":" + clocktextDisplayed.Seconds.ToString("00");
        }
        public void UpdateClockColor()
        {
            // Each border belongs to the lower band: with mid 7 and high 5, values of 8 and up use
            // the default colour, 6 and 7 use mid, and 5 or less use high.
            if (secondsLeft > midDangerBorderTimeSeconds)
            {
                clockText.color = defaultColor;
            }
            else if (secondsLeft > highDangerBorderTimeSeconds)
            {
                clockText.color = midDangerColor;
            }
            else
            {
                clockText.color = highDangerColor;
            }

        }



        private void PlayTimerSFX()
        {
            if (secondsLeft > highDangerBorderTimeSeconds)
            {
                SoundManager.Instance.PlayClip(SoundManager.Instance.interfaceSounds, slowCountDownSoundClip);
            }
            else
            {
                SoundManager.Instance.PlayClip(SoundManager.Instance.interfaceSounds, fastCountDownSoundClip);
            }
        }

        public void Test()
        {
            Debug.Log("DZIAŁA"); 
        }
        [ContextMenu("StartTimer")]
        public void StartTimer()
        {
            // Starts a 10-second test countdown on the instance reached through the helmet GUI,
            // which need not be this component.
            UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetAllViews.CountdownTimerManager.InitTimer(10, 7, 5, () => { Test(); });
        }
    }
}
