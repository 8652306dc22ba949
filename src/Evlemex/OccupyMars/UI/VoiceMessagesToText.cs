/*
 * Shows subtitles for voice notifications. Clips from GameEvents.OnVoiceNotification are queued
 * when they have a mapped translation key and subtitles are enabled in the settings. The queue
 * head is printed by a TextPrinter component, which calls OnPrintFinished. After a print finishes,
 * the component waits for the clip length plus an extra delay and then unprints. When the unprint
 * finishes, it dequeues the head and either shows the next clip or hides the canvas group.
 */
using Utils;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UnityEngine;
namespace Evlemex.OccupyMars.UI
{
    using Utils;
    public class VoiceMessagesToText : MonoBehaviour, IPrinter
    {
        #region variables

        [SerializeField] private List<VoiceMessagesData> voiceMessages = new List<VoiceMessagesData>();
        [SerializeField] private CanvasGroup mainCanvasGroup;
        [SerializeField] private TextMeshProUGUI displayingText;
        [SerializeField] private float addictionalTimeToDisplay;
        /// <summary>
        /// The head is the clip currently on screen; it is dequeued only after its unprint
        /// finishes.
        /// </summary>
        private Queue<AudioClip> queueOfMesages = new Queue<AudioClip>();
        private AudioClip lastClip;
        /// <summary>
        /// True from the start of a print until that print finishes, and false during the wait and
        /// the unprint. This tells OnPrintFinished which phase has ended.
        /// </summary>
        private bool showingText;
        #endregion
        private void Start()
        {
            DisableScreen();
        }
        private bool initialized;
        private void OnEnable()
        {
            // This flag prevents a second subscription if OnEnable runs again without OnDisable.
            if (initialized) return;
            UltimateSurvival.MonoSingleton<GameEvents>.Instance.OnVoiceNotification += AddToMessages;
            initialized = true;
            // The queue is kept across disable, so a pending head message restarts from the
            // beginning when the object is enabled again.
            if (queueOfMesages.Count > 0)
            {
                EnableScreen();
                ChangeToText(queueOfMesages.Peek());
            }
        }
        private void OnDisable()
        {
            if (!initialized) return;
            UltimateSurvival.MonoSingleton<GameEvents>.Instance.OnVoiceNotification -= AddToMessages;
            // Any print or unprint in progress is destroyed; its message stays at the queue head
            // for OnEnable to show again.
            foreach (TextPrinter printer in GetComponents<TextPrinter>()) Destroy(printer);
            initialized = false;
        }

        void AddToMessages(AudioClip clipPlayed)
        {
            // Clips with no matching entry, or any clip while subtitles are turned off, are
            // dropped without being queued.
            if (ChooseTranslation(clipPlayed) == KeyTranslation.Empty || 
                GameSettings.Values.Interface.ENABLE_VOICE_MESSAGE_SUBTITLES == false) return;

            // If other messages are already queued, this one waits until OnPrintFinished dequeues
            // the ones ahead of it.
            queueOfMesages.Enqueue(clipPlayed);
            
            //chenking the size here because when the message is first to be added to the queue the other one is removing it
            if (queueOfMesages.Count == 1)
            {
                EnableScreen();
                ChangeToText(clipPlayed);
            }
        }
        KeyTranslation ChooseTranslation(AudioClip clipPLayed)
        {
            foreach (VoiceMessagesData item in voiceMessages)
            {
                // Clips are matched by name and the first matching entry wins. If none matches,
                // Empty is returned.
                if (clipPLayed.name == item.alertClip.name)
                {
                    return item.textToDisplay;
                }
            }
            return KeyTranslation.Empty;
        }
        void ChangeToText(AudioClip clipPlayed)
        {
            KeyTranslation key = ChooseTranslation(clipPlayed);
            lastClip = clipPlayed;
            showingText = true;

            // Each phase adds a fresh TextPrinter, and this component is passed in to receive
            // OnPrintFinished.
            TextPrinter printer = gameObject.AddComponent<TextPrinter>();
            printer.InitPrint(displayingText, Language.Get(key), this);
        }
        IEnumerator waitToDisableScreen(float timeToWait)
        {
            showingText = false;
            // The wait uses real time, so pausing with timeScale does not stretch it. Example: a 4
            // s clip with 1.5 extra waits 5.5 s.
            yield return new WaitForSecondsRealtime(timeToWait + addictionalTimeToDisplay);
            TextPrinter printer = gameObject.AddComponent<TextPrinter>();
            printer.InitUnprint(displayingText, this);
        }

        /// <summary>
        /// The printing phase leads to the timed unprint, and the unprint phase leads to the next
        /// message or to hiding the screen.
        /// </summary>
        public void OnPrintFinished()
        {
            if (showingText)
            {
                StartCoroutine(waitToDisableScreen(lastClip.length));
            }
            else
            {
                queueOfMesages.Dequeue();
                if (queueOfMesages.Count > 0)
                {
                    ChangeToText(queueOfMesages.Peek());
                }
                else
                {
                    DisableScreen();
                    // The text is cleared once the last message has been unprinted.
                    displayingText.text = "";
                }
            }
        }
        private void EnableScreen()
        {
            mainCanvasGroup.alpha = 1f;
        }
        private void DisableScreen()
        {
            mainCanvasGroup.alpha = 0f;
        }
    }
    /// <summary>
    /// Pairs a voice clip with its subtitle key; ChooseTranslation matches incoming clips to this
    /// entry by clip name.
    /// </summary>
    [System.Serializable]
    public class VoiceMessagesData
    {
        public AudioClip alertClip;
        public KeyTranslation textToDisplay;
    }
}
