/*
 * Attaches a badge image as the first child of a UI element and removes it once the element is
 * selected or pointed at. CreateNotification checks child 0 for a NotificationElement and
 * instantiates the prefab as first sibling. It then registers two EventTrigger entries that call
 * DestroyNotification, sizes and positions the badge against the element's bounds, sets its sprite
 * and records it. Every helper reaches the badge through GetChild(0), so the badge must stay first
 * sibling. The entries are also stored on the badge's NotificationElementTechTree so
 * DestroyNotification can remove exactly those entries from the parent's trigger list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

[System.Serializable]
public class NotificationSystemManager
{
    /// <summary>
    /// Prefab cloned for each badge. Later calls require it to carry NotificationElementTechTree,
    /// Image and RectTransform components.
    /// </summary>
    [SerializeField] private GameObject notificationImage;

    [SerializeField] private List<GameObject> notifications;

    /// <summary>
    /// These two fields hold only the entries from the most recent AddEventTriggerToNotification
    /// call; each call overwrites them.
    /// </summary>
    [SerializeField] private EventTrigger.Entry entrySelect;

    [SerializeField] private EventTrigger.Entry entryOnEnter;

    public enum NotificationPositionType
    {
        LEFT_UP_CORNER,
        LEFT_DOWN_CORNER,
        RIGHT_UP_CORNER,
        RIGHT_DOWN_CORNER,
        CENTER
    }

    public void CreateNotification(GameObject baseElement, Vector2 size, Sprite image, NotificationPositionType posType, Vector2 posOffside)
    {
        // An element with no children has no badge yet.
        if (isThereAlreadyNotification(baseElement))
        {
            return;
        }

        // The later steps depend on AddNotificationImage having made the badge child 0.
        GameObject notification = AddNotificationImage(baseElement);

        AddEventTriggerToNotification(baseElement);

        ChangeSizeAndPos(baseElement, size, posType, posOffside);

        ChangeSprite(baseElement, image);

        notifications.Add(notification);
    }

    public GameObject AddNotificationImage(GameObject baseElement)
    {
        GameObject notification = GameObject.Instantiate(notificationImage, baseElement.transform);

        notification.transform.SetAsFirstSibling();

        return notification;
    }

    /// <summary>
    /// Only the first child is inspected, so a badge at any other sibling index is not detected.
    /// </summary>
    public bool isThereAlreadyNotification(GameObject baseElement)
    {
        if (baseElement.transform.childCount == 0)
        {
            return false;
        }

        if (baseElement.transform.GetChild(0).GetComponent<NotificationElement>() != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Reuses the element's EventTrigger if present, otherwise adds one. Each lambda captures this
    /// particular badge, so it destroys only that badge.
    /// </summary>
    public void AddEventTriggerToNotification(GameObject baseElement)
    {
        EventTrigger eventTrigger = baseElement.GetComponent<EventTrigger>();

        if (eventTrigger == null)
        {
            eventTrigger = baseElement.AddComponent<EventTrigger>();
        }

        GameObject notification = baseElement.transform.GetChild(0).gameObject;

        //On Select

        entrySelect = new EventTrigger.Entry();

        entrySelect.eventID = EventTriggerType.Select;

        entrySelect.callback.AddListener((eventData) => {
            DestroyNotification(notification);
        } );

        // The badge keeps references to its own entries so DestroyNotification can match them by
        // reference.
        notification.GetComponent<NotificationElementTechTree>().EntrySelect = entrySelect;

        eventTrigger.triggers.Add(entrySelect);

        //On Enter

        entryOnEnter = new EventTrigger.Entry();

        entryOnEnter.eventID = EventTriggerType.PointerEnter;

        entryOnEnter.callback.AddListener((eventData) => {
            DestroyNotification(notification);
        });

        notification.GetComponent<NotificationElementTechTree>().EntryOnEnter = entryOnEnter;

        eventTrigger.triggers.Add(entryOnEnter);
    }

    /// <summary>
    /// Corners are inset by one full badge size from the element's half extents. Example: a 200x100
    /// element with a 20x20 badge at RIGHT_UP_CORNER gets (100 - 20, 50 - 20) = (80, 30) before the
    /// offset is applied.
    /// </summary>
    public void ChangeSizeAndPos(GameObject element, Vector2 notificationSize, NotificationPositionType type, Vector2 offside)
    {
        RectTransform notificationTransform = element.transform.GetChild(0).GetComponent<RectTransform>();

        RectTransform elementTransform = element.GetComponent<RectTransform>();

        notificationTransform.sizeDelta = notificationSize;

        switch (type)
        {
            case NotificationPositionType.LEFT_UP_CORNER:
                notificationTransform.localPosition = new Vector2(-(elementTransform.sizeDelta.x / 2) + notificationTransform.sizeDelta.x, (elementTransform.sizeDelta.y / 2) - notificationTransform.sizeDelta.y);
                break;
            case NotificationPositionType.LEFT_DOWN_CORNER:
                notificationTransform.localPosition = new Vector2(-(elementTransform.sizeDelta.x / 2) + notificationTransform.sizeDelta.x, -(elementTransform.sizeDelta.y / 2) + notificationTransform.sizeDelta.y);
                break;
            case NotificationPositionType.RIGHT_UP_CORNER:
                notificationTransform.localPosition = new Vector2((elementTransform.sizeDelta.x / 2) - notificationTransform.sizeDelta.x, (elementTransform.sizeDelta.y / 2) - notificationTransform.sizeDelta.y);
                break;
            case NotificationPositionType.RIGHT_DOWN_CORNER:
                notificationTransform.localPosition = new Vector2(elementTransform.sizeDelta.x / 2 - notificationTransform.sizeDelta.x, -(elementTransform.sizeDelta.y / 2) + notificationTransform.sizeDelta.y);
                break;
            case NotificationPositionType.CENTER:
                notificationTransform.localPosition = new Vector2(0, 0);
                break;
        }

        // The offset is added in every case, including CENTER.
        notificationTransform.localPosition += new Vector3(offside.x, offside.y, 0);
    }

    public void ChangeSprite(GameObject element, Sprite notificationSprite)
    {
        element.transform.GetChild(0).GetComponent<Image>().sprite = notificationSprite;
    }

    public void DestroyNotification(GameObject element)
    {

        // Unity's overloaded comparison also treats an already destroyed badge as null.
        if (element != null)
        {
            notifications.Remove(element);

            EventTrigger eventTrigger = element.transform.parent.GetComponent<EventTrigger>();

            if (eventTrigger == null)
            {
                return;
            }

            // Each loop removes at most one entry and then breaks at once, since changing the list
            // during foreach would throw on the next step.
            foreach (EventTrigger.Entry entry in eventTrigger.triggers)
            {
                if (entry == element.GetComponent<NotificationElementTechTree>().EntrySelect)
                {
                    eventTrigger.triggers.Remove(entry);

                    break;
                }
            }

            foreach (EventTrigger.Entry entry in eventTrigger.triggers)
            {
                if (entry == element.GetComponent<NotificationElementTechTree>().EntryOnEnter)
                {
                    eventTrigger.triggers.Remove(entry);

                    break;
                }
            }

            // The entries are gone before destruction, so the trigger no longer calls back into
            // this badge.
            GameObject.Destroy(element);
        }
    }
}
