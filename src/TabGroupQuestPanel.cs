/*
 * Quest log tabs built on TabGroupTemplate. Selecting a tab by index shows its page, updates the
 * header translation and marks the button selected. It also clicks the page's QuestGroupButton if
 * it has one and removes any notification on the tab button. Focus then moves to the first active
 * child of the matching panel, or to the tab button if there is none, and the quest details are
 * hidden. currentlySelectedButtonIndex is the state the left and right switches wrap around.
 * AddNotification plays an alert and attaches a notification to one tab's object.
 */
using Evlemex;
using Evlemex.OccupyMars.UI.ChangePanel;
using Evlemex.QuestLog;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;
using static NotificationSystemManager;

public class TabGroupQuestPanel : TabGroupTemplate
{
    [SerializeField] private Translate messagesTypeText;

    [SerializeField] private List<KeyTranslation> titlesTranslations;

    [SerializeField] private List<GameObject> panelsToSwap;
    [SerializeField] ChangePanel changePanel;
    [SerializeField] public int currentlySelectedButtonIndex;
    [SerializeField] private QuestInfoController questInfoController;
    [SerializeField] public QuestInfoController QuestInfoController { get { return questInfoController; } }





    [Header("Notification parameters")]
    [SerializeField] Vector2 notifSize;
    [SerializeField] Sprite notifImage;
    [SerializeField] NotificationPositionType posType;
    [SerializeField] Vector2 posOffside;
    public List<GameObject> objectsForNotifications;

    /// <summary>
    /// This override does not call base.Start, so no tab opens automatically; it only registers
    /// this group with each button's TabButtonTemplate.
    /// </summary>
    protected override void Start()
    {
       foreach (var button in tabButtons)
        {
            button.GetComponent<TabButtonTemplate>().TabGroup = this;
        }
    }

    public override void OnTabSelected(Button button)
    {
        // While FirstOpening is set, a click only clears the flag and the tab stays the same.
        if (!QuestInfoController.FirstOpening)
        {
            int index = tabButtons.IndexOf(button);

            OnTabSelectedByIndex(index);
        }
        else
        {
            QuestInfoController.FirstOpening = false;
        }
    }

    public void OnTabSelectedWithDelay(int index)
    {
        StartCoroutine(OnTabSelectedWithDelayCor(index));
    }

    IEnumerator OnTabSelectedWithDelayCor(int index)
    {
        // The selection runs at the end of the current frame, after rendering.
        yield return new WaitForEndOfFrame();
        OnTabSelectedByIndex(index);
    }

    public void OnTabSelectedByIndex(int index)
    {
        currentlySelectedButtonIndex = index;

        // objectsToSwap, titlesTranslations, panelsToSwap and tabButtons share indexes, so index
        // must be valid in all four.
        for (int i = 0; i < objectsToSwap.Count; i++)
        {
            if (i == index)
            {
                objectsToSwap[i].SetActive(true);
            }
            else
            {
                objectsToSwap[i].SetActive(false);
            }
        }
        messagesTypeText.translation = titlesTranslations[index];
        messagesTypeText.Refresh();

        selectedKeeper.ChangeToSelected(tabButtons[index]);

        // Pages without a QuestGroupButton skip the click.
        if (panelsToSwap[index].TryGetComponent<QuestGroupButton>(out var test))
        {
            test.SelectionClick();
        }

        if (GameControllerSecond.Instance.NotificationSystemManager.isThereAlreadyNotification(tabButtons[index].gameObject))
        {
            GameControllerSecond.Instance.NotificationSystemManager.DestroyNotification(tabButtons[index].gameObject);
        }

        // If the panel has no active child, the tab button itself takes focus.
        if (GetFirstActiveObject(index) == null)
        {
            changePanel.setSelected(tabButtons[index].gameObject);
        }
        else
        {
            changePanel.setSelected(GetFirstActiveObject(index));
        }


       

        questInfoController.TurnOffInfo();
        // Every page in objectsToSwap must have a ScrollRectScroller, or this line throws.
        objectsToSwap[index].GetComponent<ScrollRectScroller>().SetOffScrollRect();
    }

    public void OnLeftSwitch()
    {
        // With 3 tabs, index 0 becomes -1 and wraps to 2.
        currentlySelectedButtonIndex--;
        if (currentlySelectedButtonIndex < 0)
        {
            currentlySelectedButtonIndex = tabButtons.Count - 1;
        }
        OnTabSelectedByIndex(currentlySelectedButtonIndex);
    }

    public void OnRightSwitch()
    {
        // With 3 tabs, index 2 becomes 3 and wraps to 0.
        currentlySelectedButtonIndex++;
        if (currentlySelectedButtonIndex >= tabButtons.Count)
        {
            currentlySelectedButtonIndex = 0;
        }
        OnTabSelectedByIndex(currentlySelectedButtonIndex);
    }

    public GameObject GetFirstActiveObject(int index)
    {
        GameObject panel = panelsToSwap[index];
        GameObject resultObject = null;

        for (int i = 0, length = panel.transform.childCount; i < length; i++)
        {
            if (panel.transform.GetChild(i).gameObject.activeSelf)
            {
                resultObject = panel.transform.GetChild(i).gameObject;
                return resultObject;
            }
        }
        return resultObject;
    }

    public void AddNotification(int tabIndex)
    {
        SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[59], 0);
        
        // A notification is created only if objectsForNotifications has entries, and the break
        // limits it to one, placed on the entry at tabIndex.
        foreach (var obj in objectsForNotifications)
        {
            GameControllerSecond.Instance.NotificationSystemManager.CreateNotification(objectsForNotifications[tabIndex], notifSize, notifImage, posType, posOffside);
            break;
        }
    }
}
