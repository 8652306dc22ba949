/*
 * Tutorial step that waits for a plug socket to connect while its tip text names the hotbar slot
 * holding a given item. Each update looks the item up in the hotbar, keeps the last slot found,
 * refreshes the shown text, then tests the socket.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.UI.Tips;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

[CreateAssetMenu(fileName = "ConnectPlugHotbarInfo", menuName = "NewTutorials/ConnectPlugHotbarInfo", order = 20)]
public class ConnectPlugStepHotbarInfo : TutorialBaseStep
{
    [SerializeField]
    private string itemName;
    [SerializeField]
    private int hotbarSlot;

    [SerializeField]
    private PowerPlugSocket TargetPlug;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        TargetPlug = tutorialObject.GetComponent<TutorialConnectPlugSupport>().TargetPlug;
        base.Init(tutorialObject, listener);
    }

    public override void UpdateStep()
    {
        base.UpdateStep();

        var itemSlot = ItemHotbarSlot(itemName);
        // A -1 result, meaning the item is not in the hotbar, keeps the previous slot, so the text
        // never shows 0 from a failed search.
        if (itemSlot != -1 && hotbarSlot != itemSlot)
        {
            hotbarSlot = itemSlot;
        }
        UpdateText();

        if (CheckFinishCondition())
        {
            OnStepFinished();
        }
    }

    public override void UpdateText()
    {
        if (TipsController.Instance.currentShowType)
        {
            // MissionMessage is used as a format string with the slot as its argument; index 2
            // appears as 3 in the text.
            TipsController.Instance.CustomChangeText(string.Format(Language.Get(MissionMessage), hotbarSlot + 1));
        }
    }

    public override bool CheckFinishCondition()
    {
        return TargetPlug.Connected;
    }

    /// <summary>
    /// Returns the index of the first hotbar holder that has an item whose Name equals the given
    /// name, or -1 when none match.
    /// </summary>
    private int ItemHotbarSlot(string name)
    {
        List<ItemHolder> items = InventoryController.Instance.hotbar.m_HotbarContainer.GetItemHolderList();

        for (int i = 0; i < items.Count; i++)
        {
            ItemHolder item = items[i];
            if (item.HasItem && name == item.CurrentItem.Name)
            {
                return i;
            }
        }

        return -1;
    }
}
