/*
 * Tutorial step that finishes when the player selects the hotbar slot holding itemName or, with
 * checkObjectInHands, once that item is equipped. Init subscribes to the static
 * Hotbar.OnTryHotbarSelect event and runs base.Init with no tutorial object. With OptionalInHands
 * set and the item already equipped, it finishes at once instead. Each UpdateStep moves hotbarSlot
 * to wherever the item now sits and rewrites the tip text. DeInit removes the listener, and
 * OnStepFinished and OnDestroy both call it.
 */
using UnityEngine;
using UltimateSurvival;
using Evlemex.OccupyMars.UI.Tips;
using Evlemex.OccupyMars.IntroBaseNewSystem;

[CreateAssetMenuAttribute(fileName = "PullOutHideToolStep", menuName = "NewTutorials/BasicBuilding/PullOutHideToolStep", order = 9)]
public class PullOutHideToolStep : TutorialBaseStep
{
    [SerializeField] string itemName;
    [SerializeField] int hotbarSlot;
    [SerializeField] bool checkObjectInHands;
    [SerializeField] bool OptionalInHands;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        UltimateSurvival.GUISystem.Hotbar.OnTryHotbarSelect.AddListener(OnTryHotbarSelect);

        if (!OptionalInHands)
        {
            base.Init(null, listener);
        } else
        {
            if (GameController.LocalPlayer.EquippedItem.Get() != null && GameController.LocalPlayer.EquippedItem.Get().Name == itemName)
            {
                // base.Init is skipped on this path, so these two fields are set directly before
                // finishing.
                this.tutorialObject = tutorialObject;
                this.listener = listener;

                OnStepFinished();
            }
            else
            {
                base.Init(null, listener);
            }
        }
    }

    public override void UpdateStep()
    {
        base.UpdateStep();

        // A result of -1 means the item is not in the hotbar; the previous slot, or the inspector
        // value, is then kept.
        var itemSlot = ItemHotbarSlot(itemName);
        if (itemSlot != -1)
            if (hotbarSlot != itemSlot)
                hotbarSlot = itemSlot;

        if (checkObjectInHands)
            CheckObjectInHands();

        UpdateText();
    }

    public override void UpdateText()
    {
        if (MonoSingleton<TipsController>.Instance.currentShowType)
            MonoSingleton<TipsController>.Instance.CustomChangeText(string.Format(Language.Get(MissionMessage), hotbarSlot + 1));
    }

    void CheckObjectInHands()
    {
        if (GameController.LocalPlayer.EquippedItem.Get() != null && GameController.LocalPlayer.EquippedItem.Get().Name == itemName)
        {
            OnStepFinished();
        }
    }

    int ItemHotbarSlot(string name)
    {
        var list = MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.GetItemHolderList();

        for (int i = 0; i < list.Count; i++)
        {
            var element = list[i];
            if (element.HasItem)
            {
                if (name == element.CurrentItem.Name)
                {
                    return i;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// The index is compared with the slot tracked by UpdateStep. A select made before the first
    /// update is compared with the inspector value.
    /// </summary>
    protected virtual void OnTryHotbarSelect(int index)
    {
        if (index == hotbarSlot)
        {
            OnStepFinished();
        }
    }

    public override bool CheckFinishCondition()
    {
        // Polling never finishes this step; only the hotbar event, CheckObjectInHands or the
        // equipped-item check in Init do.
        return false;
    }

    public override void OnStepFinished()
    {
        base.OnStepFinished();
        DeInit();
    }

    private void OnDestroy()
    {
        UltimateSurvival.GUISystem.Hotbar.OnTryHotbarSelect.RemoveListener(OnTryHotbarSelect);
        DeInit();
    }

    public override void DeInit()
    {
        // Both OnStepFinished and OnDestroy reach this, so it may run more than once.
        UltimateSurvival.GUISystem.Hotbar.OnTryHotbarSelect.RemoveListener(OnTryHotbarSelect);
        base.DeInit();
    }
}
