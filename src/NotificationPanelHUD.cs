/*
 * Drives a row of per-category badges found among this object's children, and keeps each badge's
 * points label and visibility in step with dev-point, experience and tech-tree-change events.
 * Start runs Init once. Init builds three category-keyed dictionaries, subscribes to the events
 * and then restores saved state through Load. Save is hooked to DataManager.OnSaveData and
 * unhooked in OnDestroy. Each handler refreshes the label through CheckForDevPointsTextChange,
 * which rewrites text only when the count changed, and then calls ResizeNotificationHUDPanel so a
 * spacer shrinks as more badges are active.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.TechTree;
using Evlemex.OccupyMars.UI.Notification;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

public class NotificationPanelHUD : MonoBehaviour
{
    /// <summary>
    /// Spacer whose width ResizeNotificationHUDPanel recomputes from the number of active badges.
    /// </summary>
    [SerializeField] private RectTransform dummy;
    [SerializeField] private List<NotificationElementHUD> notifications;
    /// <summary>
    /// Serialized only for viewing in the Inspector; each resize overwrites it.
    /// </summary>
    [SerializeField] private int activeNotificationsCount;
    private Dictionary<TechTreeEnums.Category, NotificationElementHUD> notificationsDictionary;
    /// <summary>
    /// Last point count written to each badge's label. It is compared with the tech tree to skip
    /// redundant text updates and is persisted by Save.
    /// </summary>
    private Dictionary<TechTreeEnums.Category, int> newDevPointsDictionary;
    /// <summary>
    /// True while a category has a dev point that no tree change has cleared yet. Load uses it to
    /// show or hide the badge.
    /// </summary>
    private Dictionary<TechTreeEnums.Category, bool> newPointsToCheckDictionary;

    /// <summary>
    /// ES2 keys for the two persisted dictionaries. Load and Save must use the same strings.
    /// </summary>
    private readonly string topNotificationsSaveName = "TechTreeData?tag=NotificationPanelHUD";
    private readonly string topNotificationsTechsNotChecked = "TechTreeData?tag=NotificationPanelHUDTechsNotChecked";

    private bool isInitialized = false;
    public List<NotificationElementHUD> Notifications => notifications;

    void Start()
    {
        // Init and the save subscription happen once per instance, but the resize runs on every
        // Start.
        if (!isInitialized)
        {
            Init();
            DataManager.OnSaveData += Save;
            isInitialized = true;
        }

        ResizeNotificationHUDPanel();
    }

    private void Init()
    {
        // includeInactive is true so hidden badges are registered too. The resize count later sees
        // only active ones.
        notifications = new List<NotificationElementHUD>(GetComponentsInChildren<NotificationElementHUD>(true));

        // The dictionaries must exist before Load or any event handler indexes them.
        InitTechnologies();

        MonoSingleton<GameControllerSecond>.Instance.DevPointsManager.AddDevPointEvent.AddListener(ShowLevelNotification);
        MonoSingleton<GameControllerSecond>.Instance.DevPointsManager.AddExpEvent.AddListener(AddExpNotification);
        GameControllerSecond.TechTreeController.TreeUIManager.OnTreeChange.AddListener(HideLevelNotification);

        // Load runs last so restored values replace the zeros written by InitTechnologies.
        Load();
    }

    private void InitTechnologies()
    {
        notificationsDictionary = new Dictionary<TechTreeEnums.Category, NotificationElementHUD>();
        newDevPointsDictionary = new Dictionary<TechTreeEnums.Category, int>();
        newPointsToCheckDictionary = new Dictionary<TechTreeEnums.Category, bool>();

        foreach (var notification in notifications)
        {
            // If two children share a category, the first one found is tracked and later ones are
            // ignored.
            if (!notificationsDictionary.ContainsKey(notification.Tech))
            {
                notificationsDictionary.Add(notification.Tech, notification);
                newDevPointsDictionary.Add(notification.Tech, 0);
                newPointsToCheckDictionary.Add(notification.Tech, false);
            }
        }
    }

    /// <summary>
    /// Categories outside the five cases keep the KeyTranslation.None text. The translated template
    /// gets the activity name, exp and tech name as format arguments 0, 1 and 2.
    /// </summary>
    public void ShowExpNotification(TechTreeEnums.Category tech, PlayerActivity activity, float exp)
    {
        var activityName = Language.Get(activity.Translation);

        var techName = Language.Get(KeyTranslation.None);

        switch (tech)
        {
            case TechTreeEnums.Category.Botany:
                techName = Language.Get(KeyTranslation.BotanyButton);
                break;
            case TechTreeEnums.Category.Chemistry:
                techName = Language.Get(KeyTranslation.ChemistryButton);
                break;
            case TechTreeEnums.Category.Electricity:
                techName = Language.Get(KeyTranslation.ElectricityButton);
                break;
            case TechTreeEnums.Category.Materials:
                techName = Language.Get(KeyTranslation.MaterialsButton);
                break;
            case TechTreeEnums.Category.Mechanics:
                techName = Language.Get(KeyTranslation.MechanicsButton);
                break;
        }

        var message = Language.Get(KeyTranslation.ReceivedExpNotification);

        MonoSingleton<NotificationController>.Instance.PushConsoleMessage(string.Format(message, activityName, exp, techName), Values.NotificationValue.LOW_PRIORITY, false, Color.yellow, 12, InfoPanelManager.MType.Info);
    }

    /// <summary>
    /// Handles AddDevPointEvent. The category must have a registered badge, or the dictionary
    /// indexer throws KeyNotFoundException. It marks the category unchecked, then shows and blinks
    /// the badge.
    /// </summary>
    public void ShowLevelNotification(TechTreeEnums.Category tech)
    {
        NotificationElementHUD currentNotification = notificationsDictionary[tech];

        CheckForDevPointsTextChange(tech, currentNotification);

        newPointsToCheckDictionary[tech] = true;

        currentNotification.ChangeNotificationStatus(true);
        currentNotification.Blink();

        ResizeNotificationHUDPanel();
    }

    /// <summary>
    /// Handles a tree change for the category. It saves at once so the cleared flag persists
    /// without waiting for DataManager.OnSaveData.
    /// </summary>
    public void HideLevelNotification(TechTreeEnums.Category tech)
    {
        NotificationElementHUD currentNotification = notificationsDictionary[tech];

        currentNotification.ChangeNotificationStatus(false);

        CheckForDevPointsTextChange(tech, currentNotification);
        newPointsToCheckDictionary[tech] = false;

        Save();

        ResizeNotificationHUDPanel();
    }

    /// <summary>
    /// Experience gains only refresh the label and blink. Visibility and the unchecked flag stay as
    /// they are.
    /// </summary>
    public void AddExpNotification(TechTreeEnums.Category tech)
    {
        NotificationElementHUD currentNotification = notificationsDictionary[tech];

        CheckForDevPointsTextChange(tech, currentNotification);

        currentNotification.Blink();

        ResizeNotificationHUDPanel();
    }

    public void ResizeNotificationHUDPanel()
    {
        activeNotificationsCount = GetComponentsInChildren<NotificationElementHUD>().Length;

        // Worked example: with 2 active badges the width is 85 * (6 - 2) = 340; with 6 active it
        // is 0.
        dummy.sizeDelta = new Vector2(85 * (6 - activeNotificationsCount), dummy.sizeDelta.y);
    }

    private void CheckForDevPointsTextChange(TechTreeEnums.Category tech, NotificationElementHUD notificationElement)
    {
        var currentTechLevel = GameControllerSecond.TechTreeController.GetCurrentDevPoints(tech);

        // Stored counts start at 0, so a category still at 0 points never has its label written
        // here.
        if (currentTechLevel != newDevPointsDictionary[tech])
        {
            ChangeDevPointsText(notificationElement, currentTechLevel);

            newDevPointsDictionary[tech] = currentTechLevel;
        }
    }

    private void ChangeDevPointsText(NotificationElementHUD notificationElement, int currentTechLevel)
    {
        // Unity's object-to-bool check skips badges that have no label assigned or whose label was
        // destroyed.
        if (notificationElement.DevPointLevelText)
        {
            // Zero or negative counts show an empty label instead of a number.
            notificationElement.DevPointLevelText.text = currentTechLevel > 0 ? currentTechLevel.ToString() : "";
        }
    }
    public void Save()
    {
        // Failures are logged and swallowed so a save error does not stop the caller, such as
        // HideLevelNotification.
        try
        {
            ES2.Save(newDevPointsDictionary, topNotificationsSaveName);
            ES2.Save(newPointsToCheckDictionary, topNotificationsTechsNotChecked);
        }
        catch (System.Exception e)
        {
            Debug.LogError($"Exception caught: {e.Message}");
            Debug.LogError($"Stack Trace: {e.StackTrace}");
        }
    }

    public void Load()
    {
        // When the game is not loading data, the dictionaries keep their InitTechnologies
        // defaults.
        if (!DataManager.isLoadData)
        {
            return;
        }

        if (!ES2.Exists(topNotificationsSaveName))
        {
            return;
        }

        // The loaded dictionary replaces the one built in InitTechnologies, so only categories it
        // contains are counted from here on.
        newDevPointsDictionary = ES2.LoadDictionary<TechTreeEnums.Category, int>(topNotificationsSaveName);

        // If only the counts key exists, counts are restored but no labels or badge visibility are
        // touched.
        if (!ES2.Exists(topNotificationsTechsNotChecked))
        {
            return;
        }

        newPointsToCheckDictionary = ES2.LoadDictionary<TechTreeEnums.Category, bool>(topNotificationsTechsNotChecked);

        foreach(var technology in newPointsToCheckDictionary)
        {
            // Saved categories with no badge among the children are skipped.
            if(notificationsDictionary.ContainsKey(technology.Key))
            {
                ChangeDevPointsText(notificationsDictionary[technology.Key], newDevPointsDictionary[technology.Key]);


                // The badge is shown when the category still had unchecked points at save time and
                // hidden otherwise.
                if (!technology.Value)
                {
                    notificationsDictionary[technology.Key].ChangeNotificationStatus(false);
                }
                else
                {
                    notificationsDictionary[technology.Key].ChangeNotificationStatus(true);
                }
            }
        }
    }
    void OnDestroy()
    {
        // During teardown the controller or its TreeUIManager may already be destroyed; Unity's
        // bool check guards the unsubscribe.
        if (GameControllerSecond.TechTreeController && GameControllerSecond.TechTreeController.TreeUIManager)
        {
            GameControllerSecond.TechTreeController.TreeUIManager.OnTreeChange.RemoveListener(HideLevelNotification);
        }

        DataManager.OnSaveData -= Save;
    }
}
