using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

/// <summary>
/// Panel that moves reward items into the hotbar or main inventory. Reward rows are pooled: Init
/// reuses existing rows and creates a new one only when there are more items than rows.
/// </summary>
public class RewardsSetupUI : MonoBehaviour
{
    [SerializeField] private OneRewardData exampleRewardItem;
    [SerializeField] private TMP_Text allItemsCollectedText;
    [SerializeField] private RectTransform rewardsParent;
    [SerializeField] private GameObject collectAllButton;

    private List<OneRewardData> oneRewardDatas = new List<OneRewardData>();

    private bool allRewardsCollected;

    private List<SavableItem> items;
    /// <summary>
    /// A null or empty list marks the panel as collected at once and keeps the previously stored
    /// items list.
    /// </summary>
    public void Init(List<SavableItem> items)
    {
        // Rows past the new list hold an earlier list's rewards: hidden and marked collected, so
        // neither collect-all nor a save takes them again.
        for (int i = items == null ? 0 : items.Count; i < oneRewardDatas.Count; i++)
        {
            oneRewardDatas[i].CollectItem();
            oneRewardDatas[i].gameObject.SetActive(false);
        }

        if (items == null || items.Count == 0)
        {
            ChangeCollectedState();
            return;
        }

        this.items = items;

        allRewardsCollected = false;
        collectAllButton.SetActive(!allRewardsCollected);
        allItemsCollectedText.text = "";

        // Only the first items.Count rows are activated and filled here. Rows left over from a
        // longer earlier list were hidden above.
        for (int i = 0; i < items.Count; i++)
        {
            if (oneRewardDatas.Count <= i)
            {
                var newOne = Instantiate(exampleRewardItem, rewardsParent);
                newOne.gameObject.SetActive(true);
                newOne.Init(items[i]);
                oneRewardDatas.Add(newOne);
            }
            else
            {
                oneRewardDatas[i].gameObject.SetActive(true);
                oneRewardDatas[i].Init(items[i]);
            }
        }
    }


    /// <summary>
    /// Hides the collect-all button and shows the translated message in upper case. Only a
    /// non-empty Init clears this state.
    /// </summary>
    public void ChangeCollectedState()
    {
        allRewardsCollected = true;
        collectAllButton.SetActive(!allRewardsCollected);
        allItemsCollectedText.text = Language.Get(KeyTranslation.AllItemsCollected).ToUpper();
    }

    /// <summary>
    /// Does nothing once everything is collected. If any reward is only partly moved, the
    /// not-enough-space message is shown instead of the collected state.
    /// </summary>
    public void CollectAllItems()
    {
        if (allRewardsCollected)
        {
            return;
        }

        bool allItemsCollected = true;
        MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds,
            MonoSingleton<SoundManager>.Instance.interfaceClips, 5);
        for (int i = 0; i < oneRewardDatas.Count; ++i)
        {
            if (oneRewardDatas[i].IsItemCollected())
            {
                continue;
            }

            //First we check if there is enough space for the item 
            var checkIfEnoughSpaceToAddHotbar = MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer
                .CheckIfEnoughSpaceToAddItemsAmount(oneRewardDatas[i].GetItem().ItemData,
                    oneRewardDatas[i].GetItem().CurrentInStack,
                    out int howManyCanBeAddedToHotbar);
            
            var checkIfEnoughSpaceToAddInventory = MonoSingleton<InventoryController>.Instance.mainInventory
                .CheckIfEnoughSpaceToAddItemsAmount(oneRewardDatas[i].GetItem().ItemData,
                    oneRewardDatas[i].GetItem().CurrentInStack,
                    out int howManyCanBeAddedToInventory);
            
            // Neither container can take the whole stack, so the inventory takes as much as it reports
            // and the hotbar what is left, up to its room. The
            // reward stays uncollected only if both amounts together fall short. For example, with
            // a stack of 10, a hotbar room of 3 and an inventory room of 4, 7 are moved and 3
            // remain.
            if (!checkIfEnoughSpaceToAddInventory && !checkIfEnoughSpaceToAddHotbar)
            {
                if (howManyCanBeAddedToHotbar + howManyCanBeAddedToInventory <
                    oneRewardDatas[i].GetItem().CurrentInStack)
                {
                    allItemsCollected = false;
                }
                
                CollectPartOfItems(i, howManyCanBeAddedToHotbar, howManyCanBeAddedToInventory);
                continue;
            }

            // When both containers could take the full stack, the main inventory is used.
            if (checkIfEnoughSpaceToAddInventory)
            {
                MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(oneRewardDatas[i].GetItem());
            }
            else
            {
                MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer
                    .TryAddItem(oneRewardDatas[i].GetItem());
            }

            oneRewardDatas[i].CollectItem();
            oneRewardDatas[i].gameObject.SetActive(false);
            items.Remove(oneRewardDatas[i].GetItem());
        }

        if (allItemsCollected)
        {
            ChangeCollectedState();
        }
        else
        {
            DisplayNotEnoughSpaceMsg();
        }
    }

    /// <summary>
    /// Moves the inventory share first and then the rest, up to the hotbar share, skipping zero amounts. The row is
    /// hidden only when the reward reports itself fully collected.
    /// </summary>
    private void CollectPartOfItems(int rewardIndex, int howManyCanBeAddedToHotbar, int howManyCanBeAddedToInventory)
    {
        if (howManyCanBeAddedToInventory > 0)
        {
            oneRewardDatas[rewardIndex].CollectAmountOfItem(howManyCanBeAddedToInventory);
            MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(oneRewardDatas[rewardIndex].GetItem().ItemData,howManyCanBeAddedToInventory);
        }

        howManyCanBeAddedToHotbar = Mathf.Min(howManyCanBeAddedToHotbar, oneRewardDatas[rewardIndex].GetItem().CurrentInStack);
        if (howManyCanBeAddedToHotbar > 0)
        {
            oneRewardDatas[rewardIndex].CollectAmountOfItem(howManyCanBeAddedToHotbar);
            MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.TryAddItem(oneRewardDatas[rewardIndex].GetItem().ItemData,howManyCanBeAddedToHotbar);
        }
        
        if (oneRewardDatas[rewardIndex].IsItemCollected())
        {
            items.Remove(oneRewardDatas[rewardIndex].GetItem()); 
            oneRewardDatas[rewardIndex].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stamps the time of the full-inventory message, plays an alert and pushes a red console
    /// message for 10 seconds.
    /// </summary>
    private void DisplayNotEnoughSpaceMsg()
    {
        MonoSingleton<Evlemex.OccupyMars.UI.Notification.NotificationController>.Instance.LastFullInventoryMessageTime = Time.time;
        MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[38]);
        MonoSingleton<Evlemex.OccupyMars.UI.Notification.NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NotEnoughtPlaceInInventory), Values.NotificationValue.LOW_PRIORITY, true, Color.red, 16, InfoPanelManager.MType.Info);
    }

    public bool AreAllRewardsCollected()
    {
        return allRewardsCollected;
    }

    /// <summary>
    /// Returns the live pooled list, including hidden rows and rows left over from earlier Init
    /// calls.
    /// </summary>
    public List<OneRewardData> GetRewardData()
    {
        return oneRewardDatas;
    }
}
