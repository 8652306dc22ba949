/*
 * Shows one message at a time in an animated info panel. Messages that arrive while one is shown
 * are queued, and when showing is off they go straight to the console notification list.
 * ShowMessage stores the text, fires the show animation, plays a type-specific sound and sets
 * duringDisplay. StartPrinting then types the text, the first OnPrintFinished schedules Hide,
 * OnFirstHideStage erases the text, and the second OnPrintFinished closes the panel and pulls the
 * next queued message. Hide also copies the shown text to the console list with the stored
 * priority, backpack flag, color and type.
 */
using MapMagic;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OccupyMars.UI.Notification;
using System;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Evlemex.OccupyMars.Utils.Keys;
using static BuildStepByStep;

public class InfoPanelManager : MonoBehaviour, Utils.IPrinter {
    /// <summary>
    /// When false, messages skip the panel entirely and go only to the console notification list.
    /// </summary>
    public bool canShow = true;
    public INotification listener;
    public Animator panelAnimator;
    public TMPro.TextMeshProUGUI textMessage;

    public List<MessageQueueElement> messageQueue = new List<MessageQueueElement>();

    public GameObject skipTutorial;

    /// <summary>
    /// While true, the default overload leaves the current colors as they are; Hide and the end of
    /// the default overload clear it.
    /// </summary>
    private bool customColor = false;

    /// <summary>
    /// The border shares the font color's hue but uses 0.3 alpha.
    /// </summary>
    private Color DefaultBorderColor = new Color(0.23f, 0.80f, 0.98f, 0.3f);
    private Color DefaultFontColor = new Color(0.23f, 0.80f, 0.98f, 1f);

    /// <summary>
    /// Assigned in Start, so it is null until this component has started.
    /// </summary>
    public static InfoPanelManager Instance;


    private void Start() {
        m_Image.color = DefaultBorderColor;

        Instance = this;
        m_Image.gameObject.SetActive(false);

        // Replaces any list assigned in the Inspector, so the queue always starts empty.
        messageQueue = new List<MessageQueueElement>();
    }

    /// <summary>
    /// Main Info Panel
    /// </summary>
    /// <param name="Msg">Message text</param>
    public void ShowMessage(string Msg, int priority, bool showOnBackpack, MType type = MType.Info) {
        // With showing disabled, the message is not queued; it is only pushed to the console list
        // in the default font color.
        if (!canShow) {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Msg, priority, showOnBackpack, DefaultFontColor, type: type);
            return;
        }
        // While a panel is on screen, this message is deferred until the current one has fully
        // hidden.
        if (duringDisplay) {
            AddMessageToQueue(Msg, priority, showOnBackpack,DefaultBorderColor, type);
            return;
        }

        if (Msg == "-2") {
            skipTutorial.SetActive(true);
        }

        // Restores the default colors unless the color overload has just set its own.
        if (!customColor) {
            textMessage.color = DefaultFontColor;
            m_Image.color = DefaultBorderColor;
            foreach(var m in preAnimImage) {
                m.color = DefaultBorderColor;
            }
        }

        // An empty message shows nothing and leaves duringDisplay false, so it neither blocks nor
        // queues later messages.
        if (Msg != "") {
            m_Image.gameObject.SetActive(true);
            actualMessageType = type;
            actualMessagePriority = priority;
            actualMessageShowOnBackpack = showOnBackpack;

            // Kept separately because the text component is only filled later, character by
            // character, in StartPrinting.
            messageToDisplay = Msg; // Store the new message
            panelAnimator.SetTrigger("ShowInfoPanel");
            PlayAlertSound(type);
            duringDisplay = true;
        }
        customColor = false;
    }
    public void ShowMessage(string Msg, int priority, bool showOnBackpack, Color BorderColor, MType type = MType.Info) {
        if (!canShow) {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Msg, priority, showOnBackpack, BorderColor, type: type);
            return;
        }
        if (duringDisplay) {
            AddMessageToQueue(Msg, priority, showOnBackpack, BorderColor, type);
            return;
        }

        // The inner call passes both checks again and displays in default colors. The lines after
        // it then overwrite those colors: the border gets alpha 0.3, the accent images get alpha
        // 1, and the text gets the given color unchanged.
        ShowMessage(Msg, priority, showOnBackpack, type);
        customColor = true;
        m_Image.color = new Color(BorderColor.r, BorderColor.g, BorderColor.b, 0.3f);
        foreach (var m in preAnimImage) {
            m.color = new Color(BorderColor.r, BorderColor.g, BorderColor.b, 1f);
        }
        textMessage.color = BorderColor;
    }

    /// <summary>
    /// Notifies the listener once and drops it, starts the hide animation, and copies the shown
    /// text to the console list using the settings stored by ShowMessage.
    /// </summary>
    public void Hide() {
        if(listener != null) {
            listener.OnMessageDisplayed(NotificationType.MainInfo);
            listener = null;
        }
        customColor = false;
        ResetTriggers();
        panelAnimator.SetTrigger("HideInfoPanel");
        MonoSingleton<NotificationController>.Instance.PushConsoleMessage(textMessage.text, actualMessagePriority, actualMessageShowOnBackpack, textMessage.color, type: actualMessageType);
    }

    /// <summary>
    /// Warning and ChunkDiscovered each use their own alert clip, and Info and InfoSaveLoad are
    /// silent. Alert, HealthLetter and any other type use the shared default clip.
    /// </summary>
    private void PlayAlertSound(MType type) {
        switch (type) {
            case MType.Warning:
                MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[98], 0);
                break;
            case MType.ChunkDiscovered:
                MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[130], 0);
                break;
            case MType.Info:
            case MType.InfoSaveLoad:
                break;
            default:
                MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[16], 0);
                break;
        }
    }

    public List<Image> preAnimImage;

    /// <summary>
    /// Event triggered after info panel animation.
    /// </summary>
    public void OnFirstHideStage() {
        // Adds a fresh TextPrinter that erases the text; yetPrinted tells the next OnPrintFinished
        // that this was the erase pass.
        this.gameObject.AddComponent<Utils.TextPrinter>().InitUnprint(textMessage, this);
        yetPrinted = true;
    }
    /// <summary>
    /// Event triggered after printing animation of main info panel
    /// </summary>
    public void StartPrinting() {
        var margin = textMessage.margin;
        // Short texts get a top margin, so they sit lower in the panel. For example, a
        // 30-character message gets 75 and a 60-character one gets 0.
        margin.y = (this.messageToDisplay.Length < 50) ? 75 : 0;
        textMessage.margin = margin;
        this.gameObject.AddComponent<Utils.TextPrinter>().InitPrint(textMessage, this.messageToDisplay, this);
        yetPrinted = false;
    }
    //Używane animacji
    public void DisablePanel() {
        // Also clears duringDisplay, so a new ShowMessage can display immediately.
        m_Image.gameObject.SetActive(false);
        duringDisplay = false;
    }

    //Wykorzystywane do pomniejszania okna z informacjami
    public void ResetTriggers() {
        // Clears pending triggers so that a leftover show or hide trigger cannot fire after the
        // next one is set.
        panelAnimator.ResetTrigger("HideInfoSecond");
        panelAnimator.ResetTrigger("HideInfoPanel");
        panelAnimator.ResetTrigger("ShowInfoPanel");
    }

    //Funczja do poprawnego tworzenia kolejki
    public void AddMessageToQueue(string message, int priority, bool showOnBackpack, Color color, MType type) {
        messageQueue.Add(new MessageQueueElement(message, priority, showOnBackpack, color, type));
    }
    //Funkcja składająca kolejkę
    public void PostponeMessageFromQueue() {
        // Goes through the color overload with the stored color. If a display has started in the
        // meantime, the element is appended again before index 0 is removed, so it moves to the
        // back of the queue.
        ShowMessage(messageQueue[0].message, messageQueue[0].priority, messageQueue[0].showOnBackpack, messageQueue[0].color, messageQueue[0].messageType);
        messageQueue.RemoveAt(0);
    }

    /// <summary>
    /// Info Panel printing called event
    /// </summary>
    public void OnPrintFinished() {
        // The call after typing waits HIDE_TIME and then runs Hide; the call after erasing closes
        // the panel and frees it for the queue.
        if (!yetPrinted) {
            Invoke("Hide", Values.NotificationValue.HIDE_TIME);
            return;
        }
        ResetTriggers();
        panelAnimator.SetTrigger("HideInfoSecond");
        duringDisplay = false;
        if (messageQueue.Count > 0) {
            // Scheduled only when the queue is non-empty, so index 0 exists in
            // PostponeMessageFromQueue; the next message starts one second later.
            Invoke("PostponeMessageFromQueue", 1);
        }
    }

    string messageToDisplay;
    bool duringDisplay;
    bool yetPrinted;

    public Image m_Image;

    public enum MType {
        Warning, Info, Alert, InfoSaveLoad, ChunkDiscovered, HealthLetter
    }

    /// <summary>
    /// Saved by ShowMessage so that Hide can forward the same settings to the console list.
    /// </summary>
    private MType actualMessageType;
    private int actualMessagePriority;
    private bool actualMessageShowOnBackpack;
}

[Serializable]
public class MessageQueueElement {
    public string message;
    public Color color;
    public InfoPanelManager.MType messageType;
    public int priority;
    public bool showOnBackpack;

    //Konstruktor
    public MessageQueueElement(string mes, int priority, bool showOnBackpack, Color col, InfoPanelManager.MType typ) {
        message = mes;
        color = col;
        messageType = typ;
        this.priority = priority;
        this.showOnBackpack = showOnBackpack;
    }
}
