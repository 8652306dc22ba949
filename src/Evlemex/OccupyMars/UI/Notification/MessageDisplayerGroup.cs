/*
 * Shows short coloured notifications on the helmet HUD, and merges repeated notifications of the
 * same kind into one on-screen entry instead of stacking new ones. GroupMessage subclasses hold
 * the mergeable content and build its text. MessageDisplayer, a singleton, either clones a plain
 * template or finds an on-screen MessageToDisplayGroup with the same MessageType, merges into it
 * and restarts its fade. Each entry runs an animator-driven show, a TextPrinter typing pass, and a
 * coroutine fade that notifies its listener and destroys the object. Group entries hold back text
 * refreshes with canUpdate and needUpdate until printing or an update animation has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace Evlemex.OccupyMars.UI.Notification
{
    /// <summary>
    /// Mergeable notification content. MessageDisplayer merges two messages only when
    /// GetMessageType matches, and the subclasses cast the argument to their own type with as, so
    /// Merge expects the same concrete subclass.
    /// </summary>
    public abstract class GroupMessage
    {
        public enum MessageType
        {
            SUIT_CHARGED_TO,
            OXYGEN_CHARGED_TO,
            WATER_CHARGED_TO,
            JETPACK_OXYGEN_CHARGED_TO,
            JETPACK_METHANE_CHARGED_TO,
            PICKED_UP
        }

        public abstract MessageType GetMessageType();
        public abstract string GetText();

        public abstract void Merge(GroupMessage groupMessageToMerge);
    }

    public class GroupMessageFloat : GroupMessage
    {
        protected float value;
        protected KeyTranslation keyTranslation;
        protected MessageType messageType;

        public GroupMessageFloat(MessageType messageType, KeyTranslation keyTranslation, float value)
        {
            this.messageType = messageType;
            this.keyTranslation = keyTranslation;
            this.value = value;
        }

        public override MessageType GetMessageType()
        {
            return messageType;
        }

        public override string GetText()
        {
            // The value is truncated toward zero before it is appended, so 87.9 shows as the
            // translated prefix followed by 87.
            return Language.Get(keyTranslation) + ((int)value);
        }

        public override void Merge(GroupMessage groupMessageToMerge)
        {
            // The newer reading replaces the old one rather than adding to it: merging 40 into an
            // entry holding 25 leaves 40.
            value = (groupMessageToMerge as GroupMessageFloat).value;
        }
    }

    public class GroupMessageFloatProcentage : GroupMessageFloat
    {
        public GroupMessageFloatProcentage(MessageType messageType, KeyTranslation keyTranslation, float value) : base(messageType, keyTranslation, value)
        {
        }

        public override string GetText()
        {
            // Same truncation, plus a percent sign: 99.6 becomes the prefix followed by 99%.
            return Language.Get(keyTranslation) + ((int)value) + "%";
        }
    }

    public class GroupMessageItemData : GroupMessage
    {
        /// <summary>
        /// One builder is shared by every instance. GetText clears it first and copies the result
        /// out with ToString, so no text carries over between calls.
        /// </summary>
        static StringBuilder stringBuilderCache = new StringBuilder();

        /// <summary>
        /// Parallel lists: itemsQuantitiy[i] is the count for itemsData[i], so both must stay the
        /// same length.
        /// </summary>
        protected List<ItemData> itemsData = new List<ItemData>();
        protected List<int> itemsQuantitiy = new List<int>();

        public GroupMessageItemData(ItemData itemData, int itemQuantitiy)
        {
            itemsData.Add(itemData);
            itemsQuantitiy.Add(itemQuantitiy);
        }

        /// <summary>
        /// The given lists are stored as they are, not copied, so later merges also grow the
        /// caller's lists.
        /// </summary>
        public GroupMessageItemData(List<ItemData> itemsData, List<int> itemsQuantitiy)
        {
            this.itemsData = itemsData;
            this.itemsQuantitiy = itemsQuantitiy;
        }

        public override MessageType GetMessageType()
        {
            return MessageType.PICKED_UP;
        }

        public override string GetText()
        {
            stringBuilderCache.Clear();
            // Example: two of A and three of B give A, the multiply sign, 2, a comma, then B, the
            // sign, 3. That joined list fills the format item of the translated PickedUpMultiItems
            // string.
            for (int i = 0; i < itemsData.Count; i++)
            {
                stringBuilderCache.Append(Language.Get(itemsData[i].TranslationName));
                stringBuilderCache.Append(" ");
                stringBuilderCache.Append(Language.Get(KeyTranslation.PickedUpMultiplySign));
                stringBuilderCache.Append(" ");
                stringBuilderCache.Append(itemsQuantitiy[i].ToString());
                if (i < itemsData.Count-1)
                {
                    stringBuilderCache.Append(", ");
                }
            }

            return String.Format(Language.Get(KeyTranslation.PickedUpMultiItems), stringBuilderCache.ToString());
        }

        public override void Merge(GroupMessage groupMessageToMerge)
        {

            // Items are matched with IndexOf, so ItemData equality decides what counts as a
            // duplicate. Example: an entry [A×2] merged with [A×1, B×4] becomes [A×3, B×4].
            for (int i = 0; i < (groupMessageToMerge as GroupMessageItemData).itemsData.Count; i++)
            {
                int idx = itemsData.IndexOf((groupMessageToMerge as GroupMessageItemData).itemsData[i]);
                if (idx >= 0)
                {
                    itemsQuantitiy[idx] += (groupMessageToMerge as GroupMessageItemData).itemsQuantitiy[i];
                }
                else
                {
                    itemsData.Add((groupMessageToMerge as GroupMessageItemData).itemsData[i]);
                    itemsQuantitiy.Add((groupMessageToMerge as GroupMessageItemData).itemsQuantitiy[i]);
                }
            }
        }
    }

    public class MessageToDisplayGroup : MessageToDisplay
    {
        protected GroupMessage groupMessage;
        public GroupMessage GroupMessage { get => groupMessage; }

        protected MessageDisplayer messageDisplayer;
        /// <summary>
        /// canUpdate starts false and turns true only after printing or an update animation ends.
        /// While it is false, merges only set needUpdate, so the text refresh waits.
        /// </summary>
        protected bool canUpdate;
        protected bool needUpdate;

        protected Coroutine updateTextCor;

        public void InitGroupMessage(MessageDisplayer messageDisplayer, GroupMessage groupMessage)
        {
            this.messageDisplayer = messageDisplayer;
            this.groupMessage = groupMessage;
        }


        public void Merge(GroupMessage groupMessageToMerge)
        {
            // The content is merged at once; only the on-screen refresh may be deferred.
            groupMessage.Merge(groupMessageToMerge);

            if (canUpdate)
            {
                UpdateText();
            }
            else
            {
                needUpdate = true;
            }
        }
        /// <summary>
        /// Fires the update animation and blocks further refreshes until
        /// OnEndUpdateTextFromAnimator sets canUpdate again. The text itself changes in
        /// UpdateTextFromAnimator.
        /// </summary>
        protected void UpdateText()
        {
            animator.SetTrigger("UpdateMessage");

            needUpdate = false;
            canUpdate = false;
        }

        /// <summary>
        /// Rebuilds the text from the merged content and writes it to both meshes, so the
        /// width-controlling copy matches the visible one.
        /// </summary>
        public void UpdateTextFromAnimator()
        {
            needUpdate = false;
            message = groupMessage.GetText();
            widthControllingTextMesh.text = message;
            displayTextMesh.text = message;
        }

        /// <summary>
        /// Reopens refreshes and replays the update once if a merge arrived during the animation,
        /// so several merges that pile up are shown in a single pass.
        /// </summary>
        public void OnEndUpdateTextFromAnimator()
        {
            canUpdate = true;

            if (needUpdate)
            {
                UpdateText();
            }
        }

        /// <summary>
        /// The text is swapped directly, without the update animation, and canUpdate is left as the
        /// caller set it.
        /// </summary>
        protected void UpdateTextInstant()
        {
            message = groupMessage.GetText();
            widthControllingTextMesh.text = message;
            displayTextMesh.text = message;

            needUpdate = false;
        }
        protected override IEnumerator FadeMessage(float fadeDelay, float fadeSpeed)
        {
            yield return new WaitForSeconds(fadeDelay);
            while (canvasGroup.alpha > Mathf.Epsilon)
            {
                canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 0f, Time.deltaTime * fadeSpeed);
                yield return null;
            }

            if (listener != null)
            {
                listener.OnMessageDisplayed(NotificationType.Message);
                listener = null;
            }
            fadeCor = null;
            // Unlike the base fade, this removes the entry from the displayer's list before
            // destroying it. A later message of the same type then starts a new entry instead of
            // merging into a destroyed one.
            messageDisplayer.RemoveGroupMesssage(this);
            Destroy(canvasGroup.gameObject);
        }

        public override void OnPrintFinished()
        {
            base.OnPrintFinished();
            // Merges that arrived while the text was being typed are applied at once here, without
            // animation.
            canUpdate = true;
            if (needUpdate)
            {
                UpdateTextInstant();
            }
        }
    }

    public class MessageDisplayer : MonoSingleton<MessageDisplayer>
    {
        /// <summary>
        /// Both templates stay inactive (Start hides them). Each message is a clone placed under
        /// the same parent.
        /// </summary>
        [SerializeField] private MessageToDisplay messageTemplate = null;
        [SerializeField] private MessageToDisplayGroup messageGroupTemplate = null;
        [SerializeField] Color baseMessageColor = Color.yellow;
        [SerializeField] float fadeDelay = 3f;
        [SerializeField] float fadeSpeed = 0.3f;
        [SerializeField] GameObject tutorialMessage = null;

        /// <summary>
        /// Group entries still on screen. PushMessage searches them by MessageType to merge, and
        /// each entry removes itself when its fade ends.
        /// </summary>
        List<MessageToDisplayGroup> actualGroupMesssages = new List<MessageToDisplayGroup>();

        public void RemoveGroupMesssage(MessageToDisplayGroup messageToDelete)
        {
            actualGroupMesssages.Remove(messageToDelete);
        }

        public void PushMessage(INotification listener, string message, Color color = default(Color), int lineHeight = 16)
        {
            Debug.Log($"[Messages] Displaying message \"{message}\"");
            // default(Color) is transparent black, so passing that colour explicitly also gives
            // baseMessageColor.
            if (color == default(Color))
            {
                color = baseMessageColor;
            }

            // While the helmet GUI is hidden the message is dropped and the listener is never
            // notified.
            if (UltimateSurvivalMod.GameControllerSecond.helmetGUI.gameObject.activeSelf)
            {
                MessageToDisplay newMessage = Instantiate(messageTemplate, messageTemplate.transform.parent, false);
                newMessage.gameObject.SetActive(true);
                newMessage.transform.SetAsLastSibling();
                newMessage.Init(listener, message, color);
                // With the field defaults the message stays fully opaque for 3 seconds. Alpha then
                // falls by 0.3 per second, so it fades out in about 3.3 seconds.
                newMessage.StartFading(fadeDelay, fadeSpeed);

                if (tutorialMessage)
                {
                    tutorialMessage.gameObject.SetActive(false);
                }
            }
        }
        public void PushMessage(INotification listener, GroupMessage message, Color color = default(Color), int lineHeight = 16)
        {
            if (color == default(Color))
            {
                color = baseMessageColor;
            }

            if (UltimateSurvivalMod.GameControllerSecond.helmetGUI.gameObject.activeSelf)
            {
                MessageToDisplayGroup newMessage = null;

                if (tutorialMessage)
                {
                    tutorialMessage.gameObject.SetActive(false);
                }

                foreach (MessageToDisplayGroup groupedMessage in actualGroupMesssages)
                {
                    // Only the first entry with a matching MessageType is reused, and a new entry
                    // is created only when none matches, so each type has at most one entry on
                    // screen.
                    if (groupedMessage.GroupMessage.GetMessageType() == message.GetMessageType())
                    {
                        newMessage = groupedMessage;
                        break;
                    }
                }

                if(newMessage == null)
                {
                    newMessage = Instantiate(messageGroupTemplate, messageGroupTemplate.transform.parent, false);
                    newMessage.gameObject.SetActive(true);
                    actualGroupMesssages.Add(newMessage);
                    newMessage.InitGroupMessage(this, message);
                    // The listener is kept on the new entry and notified when that entry finishes
                    // fading.
                    newMessage.Init(listener, newMessage.GroupMessage.GetText(), color);
                }
                else
                {
                    // Cancels the running fade and resets alpha to full, so the merged entry
                    // restarts its whole delay.
                    newMessage.StopFading();
                    newMessage.Merge(message);
                    // The merged message never gets its own fade, so its listener is notified
                    // right away. The entry keeps the listener it was created with.
                    if (listener != null)
                    {
                        listener.OnMessageDisplayed(NotificationType.Message);
                    }
                }

                // The entry moves to the end of its parent's children, whether it is new or
                // merged.
                newMessage.transform.SetAsLastSibling();
                newMessage.StartFading(fadeDelay, fadeSpeed);
            }
        }

        void Start()
        {
            messageTemplate.gameObject.SetActive(false);
            messageGroupTemplate.gameObject.SetActive(false);
            if (tutorialMessage)
            {
                tutorialMessage.gameObject.SetActive(false);
            }
            // Positions the displayer one second after Start.
            Invoke(nameof(RefreshPosition), 1f);
        }

        void RefreshPosition()
         {
             transform.localPosition = new Vector3(-450, 470, 0);
         }
    }

    public class MessageToDisplay : MonoBehaviour, IPrinter
    {
        /// <summary>
        /// Receives the whole message at once, while displayTextMesh starts empty and is filled by
        /// TextPrinter.
        /// </summary>
        [SerializeField] protected TextMeshProUGUI widthControllingTextMesh;
        [SerializeField] protected TextMeshProUGUI displayTextMesh;
        [SerializeField] protected Animator animator;
        [SerializeField] protected Image backgroundImage;
        [SerializeField] protected CanvasGroup canvasGroup;

        protected string message;
        protected INotification listener;
        protected Coroutine fadeCor;

        public void Init(INotification listener, string message, Color color)
        {
            this.listener = listener;
            this.message = message;
            displayTextMesh.color = color;
            backgroundImage.color = color;
            PrepareTextForPrinting(message);
        }

        public void PrepareTextForPrinting(string message)
        {
            // The visible text is cleared, and the stored message goes to the width-controlling
            // mesh, before the show animation is triggered.
            displayTextMesh.text = String.Empty;
            widthControllingTextMesh.text = this.message;
            animator.SetTrigger("ShowMessage");
        }

        public void PrintMessage()
        {
            // Adds a new TextPrinter component on each call, handing it the visible mesh, the
            // stored message and this object as its IPrinter.
            gameObject.AddComponent<global::Utils.TextPrinter>().InitPrint(displayTextMesh, message, this);
        }

        public void StartFading(float fadeDelay, float fadeSpeed)
        {
            fadeCor = StartCoroutine(FadeMessage(fadeDelay, fadeSpeed));
        }

        public void StopFading()
        {
            // fadeCor keeps its old handle here; the next StartFading overwrites it.
            if (fadeCor != null)
            {
                StopCoroutine(fadeCor);
            }
            canvasGroup.alpha = 1f;
        }

        /// <summary>
        /// Waits fadeDelay seconds of scaled time, then lowers alpha at fadeSpeed per second until
        /// it reaches zero. The listener is notified once and cleared before the object is
        /// destroyed.
        /// </summary>
        protected virtual IEnumerator FadeMessage(float fadeDelay, float fadeSpeed)
        {
            yield return new WaitForSeconds(fadeDelay);
            while (canvasGroup.alpha > Mathf.Epsilon)
            {
                canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 0f, Time.deltaTime * fadeSpeed);
                yield return null;
            }

            if (listener != null)
            {
                listener.OnMessageDisplayed(NotificationType.Message);
                listener = null;
            }
            fadeCor = null;
            Destroy(canvasGroup.gameObject);
        }

        public virtual void OnPrintFinished()
        {
            // Starts the second stage of the show animation once printing is done.
            animator.SetTrigger("ShowMessageSecond");
        }
    }
}
