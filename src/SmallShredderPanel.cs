/*
 * UI panel for a small shredder that pairs the player's inventory with the crusher inventory. Init
 * sets up both containers and registers load handlers, which OnDestroy removes again.
 * subscribeEvent and unSubscribeEvent add and remove a listener on the power device, so that
 * energyChange can show an error text and block input while power is short. BasicDeathMethod drops
 * the crusher's items into the world, and the arrow methods move all items from one container to
 * the other.
 */
using I2.Loc;
using Evlemex.OccupyMars.UI.ChangePanel;
using Evlemex.OccupyMars.UI.View.SpacePannel;
using Rewired;
using ObveNor;
using ObveNor.GUISystemAddition;
using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;

public class SmallShredderPanel : MonoBehaviour
{
	protected List<ItemHolder> playerHolders;

	[SerializeField]
	protected ItemContainer playerInventory;

	[SerializeField]
	protected ItemContainer crusherInventory;

	[SerializeField]
	protected SmallShredder smallShredder;

	[SerializeField]
	protected ChangePanel changePanel;

	[SerializeField]
	private GameObject errorPanel;

	[SerializeField]
	private TextMeshProUGUI energyErrorPanelText;

	[SerializeField]
	protected ContainerData[] containerData;

	protected bool updateEventSubscribed;

	public ItemContainer CrusherInventory => crusherInventory;

	public void Init()
	{
		// The player container is built from the inventory controller's holder list, while the
		// crusher container is set up without one.
		playerHolders = MonoSingleton<InventoryController>.Instance.GetInventoryCollection();
		playerInventory.Setup(playerHolders);
		crusherInventory.Setup();
		playerInventory.CreateChangePanelSetLastSelectedOnSelectAction(changePanel);
		crusherInventory.CreateChangePanelSetLastSelectedOnSelectAction(changePanel);
		foreach (ContainerData data in containerData)
		{
			DataManager.OnLoadDataAfterBuildings += data.load;
		}
	}

	public void BasicDeathMethod()
	{
		// Only occupied holders drop, each at the shredder's position with its full stack count.
		List<ItemHolder> itemHolderList = crusherInventory.GetItemHolderList();
		for (int i = 0; i < itemHolderList.Count; i++)
		{
			if (itemHolderList[i].CurrentItem != null)
			{
				MonoSingleton<InventoryController>.Instance.dropItemInWorld(smallShredder.transform.position, itemHolderList[i].CurrentItem.ItemData, itemHolderList[i].CurrentItem.CurrentInStack);
			}
		}
	}

	public virtual void subscribeEvent()
	{
		// The flag keeps the listener from being added twice, and the immediate energyChange call
		// shows the current state before any change event arrives.
		if (!updateEventSubscribed)
		{
			updateEventSubscribed = true;
			energyChange();
			smallShredder.GetPowerDevice().valueGainedPer10Min.AddChangeListener(energyChange);
		}
	}

	public virtual void unSubscribeEvent()
	{
		if (updateEventSubscribed)
		{
			updateEventSubscribed = false;
			smallShredder.GetPowerDevice().valueGainedPer10Min.RemoveChangeListener(energyChange);
		}
	}

	public void energyChange()
	{
		if (!smallShredder.GetPowerDevice().isEnoughValue())
		{
			errorPanel.SetActive(value: true);
			// Shows gained power over needed power to one decimal, for example 15.0/20.0 followed
			// by the translated unit label.
			energyErrorPanelText.text = GetPowerValueGained().ToString("F1") + "/" + GetPowerValueNeeded().ToString("F1") + " " + Language.Get(KeyTranslation.kWSlashH);
			changePanel.InputEnabled = false;
			// Clears the UI selection only when the game controller exists and this panel is the
			// master change panel.
			if (MonoSingleton<GameControllerSecond>.Instance != null && GameControllerSecond.MasterChangePanel == this)
			{
				EventSystem.current.SetSelectedGameObject(null);
			}
		}
		else
		{
			errorPanel.SetActive(value: false);
			changePanel.InputEnabled = true;
		}
	}

	protected float GetPowerValueGained()
	{
		// Multiplies by six so the gained value is shown beside the hourly need; for example, 2.5
		// becomes 15.0.
		return smallShredder.GetPowerDevice().getValueGained() * 6f;
	}

	protected float GetPowerValueNeeded()
	{
		return smallShredder.GetPowerDevice().GetValuePerHourNow();
	}

	public void OnDestroy()
	{
		unSubscribeEvent();
		foreach (ContainerData data in containerData)
		{
			DataManager.OnLoadDataAfterBuildings -= data.load;
		}
	}

	public void leftArrow()
	{
		// Reads the first drag element, so it fails if DragElements is empty.
		crusherInventory.TransferAllToAnotherContainer(crusherInventory.DragElements[0]);
	}

	public void rightArrow()
	{
		playerInventory.TransferAllToAnotherContainer(playerInventory.DragElements[0]);
	}
}
