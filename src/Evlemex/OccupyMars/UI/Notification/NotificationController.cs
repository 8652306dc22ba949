/*
 * Front end for player notifications: it forwards messages to the info panel, the console display,
 * the warning icons, the quest displayer and the tips controller. Messages flagged for the log are
 * kept in a queue stamped with the in-game sol and clock time, trimmed to 20 entries after each
 * add. The log is saved and restored through ES2 on DataManager save and load events, encoded as
 * Day|Message|Time records ended by ';'. DisableWarningMessage suppresses ShowMessage for a given
 * time through canShowMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using System.Text;
using Evlemex.OccupyMars.UI.Tips;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.UI.Notification
{
    public class NotificationController : MonoSingleton<NotificationController>, INotification
    {
        private float lastFullInventoryMessageTime;
        public float LastFullInventoryMessageTime { get => lastFullInventoryMessageTime; set => lastFullInventoryMessageTime = value; }
        /// <summary>
        /// Oldest-first log of notifications; AddToCollection trims it to
        /// notificationCollectionSize entries.
        /// </summary>
        public Queue<Notification> NotificationCollection { get; } = new Queue<Notification>();
        private readonly int notificationCollectionSize = 20;

        /// <summary>
        /// Cleared for a time by DisableWarningMessage; it gates only the ShowMessage overloads,
        /// not console messages.
        /// </summary>
        private bool canShowMessage = true;
        
        /// <summary>
        /// Save and load are driven by DataManager events, and OnDestroy unsubscribes so a
        /// destroyed instance is no longer called.
        /// </summary>
        void Awake()
        {
            DataManager.OnSaveData += SaveData;
            DataManager.OnLoadData += LoadData;
        }

        void OnDestroy()
        {
            DataManager.OnSaveData -= SaveData;
            DataManager.OnLoadData -= LoadData;
        }

        private void SaveData()
        {
            ES2.Save(new Scripts.UI.Notification.NotificationES2(SerializeNotifications()), "NotificationData?tag=NC");
        }

        /// <summary>
        /// A missing key leaves the current collection as it is; any exception is logged and not
        /// rethrown.
        /// </summary>
        private void LoadData()
        {
            try
            {
                if (ES2.Exists("NotificationData?tag=NC"))
                {
                    Scripts.UI.Notification.NotificationES2 notificationData = ES2.Load<Scripts.UI.Notification.NotificationES2>("NotificationData?tag=NC");
                    DeserializeNotifications(notificationData.Notifications);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Each entry becomes Day|Message|Time followed by ';'. Example: "Sol 3", "· Msg" and
        /// "07:05" give "Sol 3|· Msg|07:05;".
        /// </summary>
        private string SerializeNotifications()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Notification n in NotificationCollection)
            {
                sb.Append(n.Day);
                sb.Append('|');
                sb.Append(n.Message);
                sb.Append('|');
                sb.Append(n.Time);
                sb.Append(';');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Replaces the whole collection. Empty or whitespace fragments, such as the one after the
        /// final ';', are skipped. Records that do not split into exactly three parts are also
        /// skipped.
        /// </summary>
        private void DeserializeNotifications(string serializedData)
        {
            NotificationCollection.Clear();
            string[] notifications = serializedData.Split(';');
            foreach (string notification in notifications)
            {
                if (!string.IsNullOrWhiteSpace(notification))
                {
                    string[] parts = notification.Split('|');
                    if (parts.Length == 3)
                    {
                        NotificationCollection.Enqueue(new Notification(parts[0], parts[1], parts[2]));
                    }
                }
            }
        }

        private Coroutine disabledNotification;

        /// <summary>
        /// Restarting replaces any running timer, so messages stay suppressed for time seconds from
        /// the latest call.
        /// </summary>
        public void DisableWarningMessage(float time)
        {
            if(disabledNotification != null) 
            { 
                StopCoroutine(disabledNotification);
                disabledNotification = null;
            }
            disabledNotification = StartCoroutine(DisableNotificationController(time));
        }

        private IEnumerator DisableNotificationController(float time)
        {
            canShowMessage = false;
            yield return new WaitForSeconds(time);
            canShowMessage = true;
        }

        /// <summary>
        /// Sent to the console display and raised as a console-notification event whatever the
        /// value of canShowMessage.
        /// </summary>
        public void PushConsoleMessage(string message, int priority = Values.NotificationValue.LOW_PRIORITY, bool addToLog = false, Color color = default, int lineHeight = 16, InfoPanelManager.MType type = InfoPanelManager.MType.Info)
        {
            MessageDisplayer.Instance.PushMessage(this, message, color, lineHeight);
            GameEvents.Instance.CallOnConsoleNotification(type, priority, addToLog);
        }

        /// <summary>
        /// showOnBackpack is passed in the same argument position that the string overload uses for
        /// addToLog.
        /// </summary>
        public void PushConsoleMessage(GroupMessage message, int priority = Values.NotificationValue.LOW_PRIORITY, bool showOnBackpack = false, Color color = default, int lineHeight = 16, InfoPanelManager.MType type = InfoPanelManager.MType.Info)
        {
            MessageDisplayer.Instance.PushMessage(this, message, color, lineHeight);
            GameEvents.Instance.CallOnConsoleNotification(type, priority, showOnBackpack);
        }

        /// <summary>
        /// While suppressed, the message is neither shown nor added to the log.
        /// </summary>
        public void ShowMessage(string Msg, int priority, bool showOnBackpack, Color BorderColor, InfoPanelManager.MType type = InfoPanelManager.MType.Info, bool shouldBeInCollection = false)
        {
            if (!canShowMessage)
            {
                return;
            }
            InfoPanelManager.Instance.listener = this;
            InfoPanelManager.Instance.ShowMessage(Msg, priority, showOnBackpack, BorderColor, type);

            AddToCollection(Msg, shouldBeInCollection);
        }

        public void ShowMessage(string Msg, int priority = Values.NotificationValue.LOW_PRIORITY, bool showOnBackpack = false, InfoPanelManager.MType type = InfoPanelManager.MType.Info, bool shouldBeInCollection = false)
        {
            if (!canShowMessage)
            {
                return;
            }
            InfoPanelManager.Instance.listener = this;
            InfoPanelManager.Instance.ShowMessage(Msg, priority, showOnBackpack, type);

            AddToCollection(Msg, shouldBeInCollection);
        }

        /// <summary>
        /// Stamps the entry with the in-game sol and time. Sols count from 1 after a fixed
        /// reference date: a date 10 days after it gives sol 11, and that date or any earlier one
        /// gives sol 1. The time uses two-digit hour and minute, so 7 and 5 give "07:05". After
        /// adding, the oldest entries are dropped until at most 20 remain.
        /// </summary>
        private void AddToCollection(string Msg, bool shouldBeInCollection)
        {
            if (shouldBeInCollection)
            {              
                DateTime gameControllerDate = new DateTime(UltimateSurvivalMod.GameControllerSecond.unistorm.Year, UltimateSurvivalMod.GameControllerSecond.unistorm.Month, UltimateSurvivalMod.GameControllerSecond.unistorm.Day);
                DateTime solZeroDate = new DateTime(2018, 6, 21);
                TimeSpan timeBetweenDates = gameControllerDate - solZeroDate;
                int solsNumber = Convert.ToInt32(timeBetweenDates.TotalDays) > 0 ? Convert.ToInt32(timeBetweenDates.TotalDays) + 1 : 1;
                string solText = Language.Get(KeyTranslation.Sol);
                string day = string.Format("{0} {1}", solText, solsNumber);
                NotificationCollection.Enqueue(new Notification(day, "· " + Msg, string.Format("{0:00}:{1:00}", UltimateSurvivalMod.GameControllerSecond.unistorm.Hour, UltimateSurvivalMod.GameControllerSecond.unistorm.Minute)));
                while (NotificationCollection.Count > notificationCollectionSize)
                {
                    NotificationCollection.Dequeue();
                }
            }
        }

        public void ChangeWarningIconState(WarningIconType type, bool value, bool isWarrning = false)
        {
            WarningIconsView.Instance.ChangeIconState(type, value, isWarrning);
        }

        public void AddQuestToConsole(string text)
        {
            QuestDisplayer.Instance.AddQuest(text);
        }

        public void AddQuestToQuestLog(string text)
        {
        }

        public void OnMessageDisplayed(NotificationType type)
        {

        }

        public void ShowTip(string tipsID)
        {
            TipsController.Instance.ShowNewTip(tipsID);
            PlayTipSound();
        }
        public void ShowMission(KeyTranslation key)
        {
            TipsController.Instance.ShowNewMission(key);
            PlayTipSound();
        }
        /// <summary>
        /// A call with only a key binds to the one-parameter overload above, so this one runs only
        /// when playTip is passed explicitly.
        /// </summary>
        public void ShowMission(KeyTranslation key, bool playTip = true)
        {
            TipsController.Instance.ShowNewMission(key);
            if (playTip)
            {
                PlayTipSound();
            }
        }

        public void ShowMission(QuestTranslation key)
        {
            TipsController.Instance.ShowNewMission(key);
            PlayTipSound();
        }
        /// <summary>
        /// Plays an interface clip and an alert clip, the alert clip through the sound manager's
        /// play-or-queue call.
        /// </summary>
        private void PlayTipSound()
        {
            SoundManager.Instance.PlayClip(SoundManager.Instance.interfaceSounds, SoundManager.Instance.interfaceClips, 5, false);
            SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[37], 2);
        }
    }
}
