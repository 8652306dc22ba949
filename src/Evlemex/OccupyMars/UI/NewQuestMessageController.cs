/*
 * Shows a quest or event notification panel and hides it again, either after it has been visible
 * for longer than showTime seconds or as soon as GameControllerSecond.MasterChangePanel is
 * non-null. Each Init method sets the panel text, enables the component so Update starts timing,
 * activates the panel and raises showPanel. HideMessage raises hidePanel and clears the flags at
 * once, but the panel and component stay live for disableOffset seconds before DisableMessage
 * turns them off. The status flags are public for other code to read.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.UI.Notification;

namespace Evlemex.OccupyMars.UI
{
    /// <summary> 
    /// Notification message for new quests.
    /// </summary>
    public class NewQuestMessageController : MonoBehaviour
    {
        /// <summary>
        /// Only the first instance to run Awake is stored; later ones leave it unchanged.
        /// </summary>
        public static NewQuestMessageController instance;

        [SerializeField] KeyTranslation questMessageKey;
        [SerializeField] KeyTranslation eventMessageKey;
        [SerializeField] float showTime;
        [SerializeField] float disableOffset;
        [SerializeField] GameObject messagePanel;
        [SerializeField] UnityEvent showPanel;
        [SerializeField] UnityEvent hidePanel;

        float currentShowTime = 0;
        Coroutine disableRoutine;

        [HideInInspector]
        public bool isMessageActive = false;
        [HideInInspector]
        public bool isEventMessageActive = false;
        [HideInInspector]
        public bool isEvenEndedMessageActive = false;

        private void Test_InitQuestMessage()
        {
            InitQuestMessage();
        }

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }

            // Disabling here stops Update from counting time before any message is initialised.
            if (enabled)
            {
                enabled = false;
            }

            messagePanel.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get(questMessageKey);
        }

        public void InitQuestMessage()
        {
            if (!GameSettings.Values.Interface.ENABLE_HUD)
                return;

            messagePanel.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get(questMessageKey);
            enabled = true;
            messagePanel.SetActive(true);
            showPanel.Invoke();
            isMessageActive = true;
        }

        public void InitEventMessage()
        {
            if (!GameSettings.Values.Interface.ENABLE_HUD)
                return;

            messagePanel.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get(questMessageKey);
            enabled = true;
            messagePanel.SetActive(true);
            showPanel.Invoke();
            isMessageActive = true;
            isEventMessageActive = true;
        }

        public void InitEventEndedMessage()
        {
            if (!GameSettings.Values.Interface.ENABLE_HUD)
                return;

            messagePanel.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get(eventMessageKey);
            enabled = true;
            messagePanel.SetActive(true);
            showPanel.Invoke();
            isMessageActive = true;
            isEvenEndedMessageActive = true;
        }

        void Update()
        {
            currentShowTime += Time.deltaTime;
            // currentShowTime resets only when a message is hidden, so an Init call while a
            // message is already shown does not restart the countdown.
            if (currentShowTime > showTime || (GameControllerSecond.MasterChangePanel != null && isMessageActive == true) )
            {
                HideMessage();
                // The component stays enabled until DisableMessage runs, so the timer keeps
                // counting from zero during the disableOffset delay.
                currentShowTime = 0f;
            }
        }

        public void HideMessage()
        {
            hidePanel.Invoke();
            isMessageActive = false;
            isEventMessageActive = false;
            isEvenEndedMessageActive = false;
            // Stopping the pending routine keeps at most one delayed disable running, so two quick
            // hides cannot disable a newer message early.
            if (disableRoutine != null)
                StopCoroutine(disableRoutine);
            disableRoutine = StartCoroutine(DisableMessage(disableOffset));
        }

        IEnumerator DisableMessage(float offset)
        {
            yield return new WaitForSeconds(offset);
            disableRoutine = null;
            // A message initialised during the delay keeps the panel and timer running.
            if (isMessageActive)
                yield break;
            messagePanel.SetActive(false);
            enabled = false;
        }
    }
}
