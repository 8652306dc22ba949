/*
 * Drives the HUD tip panel, which shows a queue of tips fetched from TipsData by ID plus one
 * current mission entry. ShowNewTip enqueues a tip, opens the panel and briefly swaps the text to
 * the tip. Update counts unscaled time and, once the displayed tip's showTime passes, dequeues it.
 * It then cross-fades to the next tip through ChangeTip, or hides the panel when the queue is
 * empty. ShowNewMission replaces the mission and clears the queue. The component disables itself
 * while idle, and Init re-enables it so Update runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Zenject;
using Rewired;
using Rewired.UI.ControlMapper;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Evlemex.OccupyMars.UI.View.ViewModels.Settings;

namespace Evlemex.OccupyMars.UI.Tips
{
    public class TipsController : UltimateSurvival.MonoSingleton<TipsController>
    {
        [SerializeField] float defaultSecondOfTip = 20;
        [SerializeField] float transitionTime = 0.25f;
        [Tooltip("the value of disableOffset should match the duration of closing animation")]
        [SerializeField] float disableOffset = 1f;
        /// <summary>
        /// The head of the queue is the tip on screen; the tips behind it appear only as small
        /// icons under the panel.
        /// </summary>
        [SerializeField] Queue<SingleTips> waitingTips = new Queue<SingleTips>();
        /// <summary>
        /// Set in PreparePanel to the queue head, so SwapToTips can still show that tip after the
        /// queue empties.
        /// </summary>
        public SingleTips lastTips = null;
        public SingleTips currentMission = null;
        [SerializeField] TipsData tipsData = null;
        /// <summary>
        /// Seconds the displayed tip stays up. PreparePanel copies it from the tip's showTime, and
        /// Update compares it with currentShowTime.
        /// </summary>
        float showTipsTime = 0;

        [SerializeField] Transform tipPanel;
        public LeTai.Asset.TranslucentImage.TranslucentImage tipIcon;
        [SerializeField] TextMeshProUGUI tipText;

        [SerializeField] Transform waitingTipsContent;
        [SerializeField] Transform templateWaitingTips;

        public Transform TipPanel => tipPanel;

        public bool inTutorial = false;

        /// <summary>
        /// Unscaled seconds since the displayed tip came up. It is reset on each dequeue and at the
        /// end of each ChangeTip.
        /// </summary>
        float currentShowTime = 0;

        bool tutorialOffsetIncluded = false;

        /// <summary>
        /// Set by ShowNewMission so the next ChangeTip shows the mission instead of the queue head;
        /// ChangeTip clears it.
        /// </summary>
        bool isNewMissionSet = false;
        /// <summary>
        /// True while the mission text is on screen, false while a tip is.
        /// </summary>
        public bool currentShowType = true;

        [SerializeField] UnityEvent showPanel;
        [SerializeField] UnityEvent hidePanel;
        [SerializeField] UnityEvent nextTip;

        Coroutine hidingCoroutine = null;
        Coroutine changeTipCoroutine = null;

        /// <summary>
        /// Handle to the running ForceShowTip, kept so a newer tip can restart it.
        /// </summary>
        Coroutine forceShowTip = null;

        private void TestAddTip()
        {

            UltimateSurvival.MonoSingleton<UI.Notification.NotificationController>.Instance.ShowTip("HelpPanel");
        }

        private void TestAddTips()
        {
            UltimateSurvival.MonoSingleton<UI.Notification.NotificationController>.Instance.ShowTip("HelpPanel");
            UltimateSurvival.MonoSingleton<UI.Notification.NotificationController>.Instance.ShowTip("PlayerParameters");
            UltimateSurvival.MonoSingleton<UI.Notification.NotificationController>.Instance.ShowTip("HelpPanel");
            UltimateSurvival.MonoSingleton<UI.Notification.NotificationController>.Instance.ShowTip("HelpPanel");
            UltimateSurvival.MonoSingleton<UI.Notification.NotificationController>.Instance.ShowTip("PlayerParameters");
            UltimateSurvival.MonoSingleton<UI.Notification.NotificationController>.Instance.ShowTip("HelpPanel");
        }

        public void SwapToMission()
        {
            currentShowType = true;
            tipText.text = Language.Get(currentMission);
            tipIcon.sprite = GetTipIcon(currentMission.type);
        }
        public void SwapToTips()
        {
            currentShowType = false;

            if (HasWaitingTips())
            {
                tipText.text = Language.Get(waitingTips.Peek());
                tipIcon.sprite = GetTipIcon(waitingTips.Peek().type);
            }
            else
            {   
                // With nothing queued, falls back to the last tip seen, or blanks the text and
                // icon when that tip's key is Empty.
                if (lastTips.tip == KeyTranslation.Empty)
                {
                    tipText.text = "";
                    tipIcon.sprite = null;
                }
                else
                {
                    tipText.text = Language.Get(lastTips);
                    tipIcon.sprite = GetTipIcon(lastTips.type);
                }
            }
        }

        protected void OnControllerLastUseChange(Controller controller)
        {
            // Re-runs Language.Get on the queue head, or on the mission when nothing is queued,
            // after the last-used controller or a binding changes.
            UpdateTipText();
        }

        protected void OnBindChange()
        {
            UpdateTipText();
        }

        private void UpdateTipText()
        {
            if (HasWaitingTips())
            {
                SingleTips currentTip = waitingTips.Peek();
                tipText.text = Language.Get(currentTip);
            }
            else if (currentMission != null)
            {
                tipText.text = Language.Get(currentMission);
            }
        }

        private void Awake()
        {
            // Starts disabled, so Update does nothing until Init turns the component on.
            if (enabled)
                enabled = false;

            PadDetector.Instance.OnControllerLastUseChange += OnControllerLastUseChange;
            ControlMapper.OnBindChange += OnBindChange;
        }

        private void OnDestroy()
        {
            // Skips unsubscribing when PadDetector.Instance is already gone at teardown.
            if(PadDetector.Instance)
                PadDetector.Instance.OnControllerLastUseChange -= OnControllerLastUseChange;

            ControlMapper.OnBindChange -= OnBindChange;
        }

        public void CustomChangeText(string customKey)
        {
            tipText.text = customKey;
        }

        public void ShowNewTip(string id)
        {

            // With the HUD turned off, tips are dropped rather than queued for later.
            if (!GameSettings.Values.Interface.ENABLE_HUD) { return; }

            SingleTips newTip = tipsData.GetSingleTip(id);
            if (newTip != null)
            {
                // The first tip gets no icon because it is shown on the panel itself. Example:
                // ShowNewTip A on an empty queue shows A. ShowNewTip B then adds B's icon and
                // queues [A, B]. When A's time is up, Update dequeues it and ChangeTip shows B and
                // hides the first icon.
                if (HasWaitingTips())
                {
                    //INFO: Display newest tip under older tip
                    PrepareWaitingTip(newTip.type);
                }
                waitingTips.Enqueue(newTip);

                Init();

                if (forceShowTip != null)
                {
                    StopCoroutine(forceShowTip);
                    forceShowTip = null;
                }
                // Restarting the coroutine means only the newest request's timer decides when the
                // text swaps back to the mission.
                forceShowTip = StartCoroutine(ForceShowTip());
            }
            else
            {
                Debug.Log("Tips " + id + " dont exist. Check TipsData.asset");
            }
        }

        public void ShowNewMission(KeyTranslation missionKey)
        {
            // The mission replaces any queued tips and comes up through the ChangeTip cross-fade.
            isNewMissionSet = true;

            SingleTips newTip = new SingleTips();
            newTip.ID = "missionTip";
            newTip.type = TipType.Mission;
            newTip.tip = missionKey;
            newTip.showTime = 9999;
            newTip.transaltionType = TransaltionType.KEY;
            currentMission = newTip;
            if (waitingTips.Count > 0)
            {
                waitingTips.Clear();
            }

            Init();
            NextTip();
        }

        public void ShowNewMission(QuestTranslation missionKey)
        {
            // Same as the KeyTranslation overload, but stores a QuestTranslation and marks the tip
            // as QUEST.
            isNewMissionSet = true;

            SingleTips newTip = new SingleTips();
            newTip.ID = "missionTip";
            newTip.type = TipType.Mission;
            newTip.questTip = missionKey;
            newTip.showTime = 9999;
            newTip.transaltionType = TransaltionType.QUEST;
            currentMission = newTip;
            if (waitingTips.Count > 0)
            {
                waitingTips.Clear();
            }

            Init();
            NextTip();
        }

        public Sprite GetTipIcon(TipType tipType)
        {
            return tipsData.GetSprite(tipType);
        }

        public void Init()
        {
            if (!GameSettings.Values.Interface.ENABLE_HUD) { return; }

            // Opens the panel when it is hidden or still closing.
            if (!tipPanel.gameObject.activeSelf || hidingCoroutine != null)
            {
                ShowPanel();
            }

            // Marks the mission as displayed when the panel text already matches it.
            if(currentMission != null && tipText.text == Language.Get(currentMission))
            {
                currentShowType = true;
            }
            enabled = true;
        }

        void Update()
        {
            // Uses unscaled time, so tips keep advancing when the time scale is zero or slowed.
            currentShowTime += Time.unscaledDeltaTime;
            if (currentShowTime > showTipsTime)
            {
                // With only the mission showing there is nothing to dequeue, so the timer just
                // keeps running.
                if (waitingTips.Count == 0)
                {
                    return;
                }
                // The finished tip is the queue head. It is dropped before the code chooses
                // between cross-fading to the next tip and closing the panel.
                waitingTips.Dequeue();
                currentShowTime = 0;

                if (HasWaitingTips())
                {
                    NextTip();
                }
                else
                {
                    HidePanel();
                }
            }
        }

        void PreparePanel(SingleTips currentTip)
        {
            // lastTips takes the queue head, which may differ from the tip passed in when the
            // mission is being shown.
            if (HasWaitingTips())
            {
                lastTips = waitingTips.Peek();
            }

            tipIcon.sprite = tipsData.GetSprite(currentTip.type);
            tipText.text = Language.Get(currentTip);
            tipText.alignment = TextAlignmentOptions.TopLeft;
            // Example: a tip with showTime 17 makes Update dequeue it once more than 17 unscaled
            // seconds have passed.
            showTipsTime = currentTip.showTime;

        }

        public void ShowPanel()
        {
            // Cancels a pending DisableTipPanel, so a panel reopened during its close animation is
            // not switched off afterwards.
            if (hidingCoroutine != null)
            {
                StopCoroutine(hidingCoroutine);
                hidingCoroutine = null;
            }

            // The tutorial layout is applied only once: the panel's left offset moves by 50, the
            // font drops to 14 and the icon becomes fully transparent.
            if (inTutorial && !tutorialOffsetIncluded)
            {
                tutorialOffsetIncluded = true;
                tipPanel.GetComponent<RectTransform>().offsetMin = tipPanel.GetComponent<RectTransform>().offsetMin + new Vector2(50, 0);
                tipText.fontSize = 14;
                Color newColor = tipIcon.color;
                newColor.a = 0;
                tipIcon.color = newColor;
            }
            
            if (HasWaitingTips())
            {
                PreparePanel(waitingTips.Peek());
            }
            else
            {
                if (currentMission != null)
                    PreparePanel(currentMission);
            }

            // The panel becomes active only if the HUD setting is on.
            tipPanel.gameObject.SetActive(GameSettings.Values.Interface.ENABLE_HUD);
            UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayClip(UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsClips[15]);

            showPanel.Invoke();
        }

        public void HidePanel()
        {
            hidePanel.Invoke();
            hidingCoroutine = StartCoroutine(DisableTipPanel(disableOffset));
        }

        IEnumerator DisableTipPanel(float offset)
        {
            // WaitForSeconds uses scaled time, so a zero time scale holds the panel open.
            yield return new WaitForSeconds(offset);
            tipPanel.gameObject.SetActive(false);
            enabled = false;

        }

        void PrepareWaitingTip(TipType type)
        {
            // Reuses the first inactive icon under waitingTipsContent, and creates one from the
            // template only when every icon is active.
            Transform emptyWaitingTip = GetFreeDisableTransform();
            if (emptyWaitingTip == null)
            {
                emptyWaitingTip = Instantiate(templateWaitingTips, waitingTipsContent);
                emptyWaitingTip.gameObject.SetActive(false);
            }

            emptyWaitingTip.GetComponent<LeTai.Asset.TranslucentImage.TranslucentImage>().sprite = tipsData.GetSprite(type);
            emptyWaitingTip.gameObject.SetActive(true);

        }

        void RemoveWaitingTip()
        {
            // Hides the first icon and moves it to the end, so the active icons stay at the front
            // in queue order and the hidden one is reused next.
            Transform firstWaitingTip = waitingTipsContent.GetChild(0);
            firstWaitingTip.gameObject.SetActive(false);
            firstWaitingTip.SetAsLastSibling();
        }

        void NextTip()
        {
            // Only one ChangeTip runs at a time; a newer request restarts it.
            if (changeTipCoroutine != null)
            {
                StopCoroutine(changeTipCoroutine);
                changeTipCoroutine = null;
            }
            changeTipCoroutine = StartCoroutine(ChangeTip());
        }

        IEnumerator ChangeTip()
        {
            Color startColorText = tipText.color;
            Color startColorIcon = tipIcon.color;
            // GetChild(0) needs at least one icon under waitingTipsContent.
            Image firstQueueIcon = waitingTipsContent.GetChild(0).GetComponent<LeTai.Asset.TranslucentImage.TranslucentImage>();
            // Alpha falls by 0.1 each frame, so a fully opaque tip fades out in about ten frames,
            // and the first queue icon fades along with it.
            while (tipText.color.a > 0)
            {
                tipText.color = new Color(startColorText.r, startColorText.g, startColorText.b, startColorText.a -= 0.1f);
                tipIcon.color = new Color(startColorIcon.r, startColorIcon.g, startColorIcon.b, startColorIcon.a -= 0.1f);
                firstQueueIcon.color = tipIcon.color;
                yield return null;
            }

            // A newly set mission takes priority over the queue; otherwise the new queue head is
            // shown.
            if (currentMission != null && isNewMissionSet)
            {
                PreparePanel(currentMission);
                isNewMissionSet = false;
            }
            else
            {
                PreparePanel(waitingTips.Peek());
            }

            // Hides the icon of the tip that has just moved onto the panel.
            RemoveWaitingTip();

            // A realtime wait, so the gap between fade-out and fade-in ignores the time scale.
            yield return new WaitForSecondsRealtime(transitionTime);

            while (tipText.color.a < 1)
            {
                tipText.color = new Color(startColorText.r, startColorText.g, startColorText.b, startColorText.a += 0.1f);
                tipIcon.color = new Color(startColorIcon.r, startColorIcon.g, startColorIcon.b, startColorIcon.a += 0.1f);
                yield return null;
            }

            firstQueueIcon.color = tipIcon.color;

            // The new tip's time starts counting only after its fade-in ends.
            currentShowTime = 0;
            nextTip.Invoke();
        }

        Transform GetFreeDisableTransform()
        {
            for (int i = 0; i < waitingTipsContent.childCount; i++)
            {
                if (!waitingTipsContent.GetChild(i).transform.gameObject.activeSelf)
                {
                    return waitingTipsContent.GetChild(i).transform;
                }
            }
            return null;
        }

        bool HasWaitingTips()
        {
            // Counts the tip on screen too, since it stays at the head of the queue until Update
            // dequeues it.
            if (waitingTips.Count < 1)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        IEnumerator ForceShowTip()
        {
            // Shows the queue head right away and waits its showTime in scaled seconds, or
            // defaultSecondOfTip if the queue is empty. It then puts the mission back if one is
            // set.
            SwapToTips();
            if (waitingTips.Count > 0)
            {
                yield return new WaitForSeconds(waitingTips.Peek().showTime);
            }
            else
            {
                yield return new WaitForSeconds(defaultSecondOfTip);
            }

            if (currentMission != null)
            {
                SwapToMission();
            }

        }
    }
}
