/*
 * Links a player inventory view and a container inventory view, and tracks how full the container
 * is as a storage fraction that is sent to a connected rover. Setup binds both views once: 0.1
 * seconds after Awake by default, or directly in Start when alternateSetup is set, which also
 * starts loading saved items. Slot update events keep storage current, partly or fully recounted.
 * A one-time starter item grant is queued by SetItemTommatoToAdd and runs only once Setup has
 * finished.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using System;
using UltimateSurvival;
using UnityEngine;

public class ConteinerInventoryPanel : ChangePanel
{
	public System.Collections.Generic.List<ItemHolder> m_inventoryPlayer;

	public UltimateSurvival.GUISystem.ItemContainer ContainerPlayer;

	public UltimateSurvival.GUISystem.ItemContainer ContainerConteiner;

	public System.Collections.Generic.List<UnityEngine.RectTransform> blockersToAdd = new System.Collections.Generic.List<UnityEngine.RectTransform>();

	/// <summary>
	/// Fill fraction summed over slots; a container whose slots all hold full stacks gives 1.
	/// </summary>
	public float storage;

	public int SlotsFoContainer = 41;

	private System.Collections.Generic.List<ItemHolder> m_ItemHolders = new System.Collections.Generic.List<ItemHolder>();

	/// <summary>
	/// Last item id seen in each container slot, with -1 meaning empty; sized to SlotsFoContainer
	/// in Start.
	/// </summary>
	private System.Collections.Generic.List<int> lastItemsInHolder = new System.Collections.Generic.List<int>();

	public ConteinerDataHolder conDataHolder;

	/// <summary>
	/// Guards Setup so the holders are fetched and bound only once, even if Setup is called again.
	/// </summary>
	private bool setupDone;

	private bool isNeedAddTommato;

	[SerializeField]
	private bool alternateSetup;

	[SerializeField]
	private ContainerData containerData;

	public void connectRover(RoverPanelController rover)
	{
		UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetTPP.ContainerInventoryComponentsGUITPP.SetInfo(ContainerConteiner);
		RoverChangeBitController.Instance.toogleWelderPoster(true);
		conDataHolder.connectedRover = rover;
		conDataHolder.connectedRover.fillStorage(Trailer.SemiTruckType.Container, storage);
	}

	public void sendStorageInfoToRover()
	{
		conDataHolder.connectedRover.fillStorage(Trailer.SemiTruckType.Container, storage);
	}

	public override void Awake()
	{
		base.Awake();
		if (!alternateSetup)
		{
			Invoke("Setup", 0.1f);
		}
	}

	public void Setup()
	{
		if (!setupDone)
		{
			setupDone = true;
			m_inventoryPlayer = InventoryController.Instance.GetInventoryCollection();
			m_ItemHolders = InventoryController.Instance.GetListHolders(SlotsFoContainer);
			ContainerPlayer.Setup(m_inventoryPlayer);
			ContainerConteiner.Setup(m_ItemHolders);
		}
		if (isNeedAddTommato)
		{
			AddTommato();
		}
	}

	private void Start()
	{
		if (alternateSetup)
		{
			Setup();
			StartCoroutine(containerData.SlowLoadItems());
		}
		// Slot tracking and rover updates happen only when a data holder is assigned.
		if (!(conDataHolder == null))
		{
			for (int i = 0; i < SlotsFoContainer; i++)
			{
				lastItemsInHolder.Add(-1);
			}
			foreach (ItemHolder m_ItemHolder in m_ItemHolders)
			{
				m_ItemHolder.Updated.AddListener(slotUpdated);
			}
			if ((bool)conDataHolder.connectedRover)
			{
				sendStorageInfoToRover();
			}
		}
	}

	public override void Enable(bool asMaster)
	{
		base.Enable(asMaster);
		ContainerPlayer.gameObject.SetActive(value: true);
		ContainerConteiner.gameObject.SetActive(value: true);
		GameController.controllerGUI.addSelectionBlocker(blockersToAdd);
	}

	public override void Disable(bool asMaster)
	{
		// On touchscreen, the panel does its own teardown (detaching the controller-change
		// handler, invoking WhenDisable, clearing the master panel) instead of calling the base
		// Disable.
		if (UltimateSurvival.MonoSingleton<GameController>.Instance.touchscreenStarted)
		{
			PadDetector.Instance.OnControllerLastUseChange = (UnityEngine.Events.UnityAction<Rewired.Controller>)Delegate.Remove(PadDetector.Instance.OnControllerLastUseChange, new UnityEngine.Events.UnityAction<Rewired.Controller>(SetTextInfoPanel));
			WhenDisable?.Invoke();
			UltimateSurvivalMod.GameControllerSecond.MasterChangePanel = null;
			base.enabled = false;
		}
		else
		{
			base.Disable(asMaster);
		}
		ContainerPlayer.gameObject.SetActive(value: false);
		ContainerConteiner.gameObject.SetActive(value: false);
		if (blockersToAdd.Count > 0)
		{
			GameController.controllerGUI.removeSelectionBlocker(blockersToAdd);
		}
	}

	/// <summary>
	/// A newly filled slot adds only its own share. An emptied slot or a different item id triggers
	/// a full recount, as does a count change with the same id.
	/// </summary>
	public void slotUpdated(ItemHolder holder)
	{
		int holderIndex = m_ItemHolders.IndexOf(holder);
		if (!holder.HasItem)
		{
			if (lastItemsInHolder[holderIndex] != -1)
			{
				calculateRecive();
				lastItemsInHolder[holderIndex] = -1;
			}
		}
		else if (lastItemsInHolder[holderIndex] == -1)
		{
			float tmpStorage = 0f;
			calculateReciveInOne(holder, ref tmpStorage);
			// Incremental case: only this slot's share is added to the running storage.
			storage += tmpStorage;
			lastItemsInHolder[holderIndex] = holder.CurrentItem.Id;
		}
		else
		{
			calculateRecive();
			lastItemsInHolder[holderIndex] = holder.CurrentItem.Id;
		}
		if ((bool)conDataHolder.connectedRover)
		{
			sendStorageInfoToRover();
		}
	}

	/// <summary>
	/// Adds one slot's share: stack count over stack size, divided by slot count. Example: 50 of a
	/// stack size of 100 in 41 slots adds 0.5 / 41, about 0.0122.
	/// </summary>
	private void calculateReciveInOne(ItemHolder item, ref float tmpStorage)
	{
		if (item.HasItem)
		{
			tmpStorage += item.CurrentItem.CurrentInStack / (float)item.CurrentItem.ItemData.StackSize / SlotsFoContainer;
		}
	}

	public void calculateRecive()
	{
		float tmpStorage = 0f;
		foreach (ItemHolder m_ItemHolder in m_ItemHolders)
		{
			calculateReciveInOne(m_ItemHolder, ref tmpStorage);
		}
		storage = tmpStorage;
	}

	/// <summary>
	/// Grants one Tomato and one Welder only if the ES2 marker key does not exist yet, then saves
	/// that key so the grant never repeats.
	/// </summary>
	private void AddTommato()
	{
		if (isNeedAddTommato)
		{
			isNeedAddTommato = false;
			if (!ES2.Exists("EnviroData?tag=CampTomato"))
			{
				ItemDatabase database = InventoryController.Instance.Database;
				database.FindItemByName("Tomato", out ItemData itemData);
				ContainerConteiner.TryAddItem(itemData, 1);
				database.FindItemByName("Welder", out itemData);
				ContainerConteiner.TryAddItem(itemData, 1);
				ES2.Save(true, "EnviroData?tag=CampTomato");
			}
		}
	}

	/// <summary>
	/// If Setup has not run yet, the flag stays set and Setup performs the grant.
	/// </summary>
	public void SetItemTommatoToAdd()
	{
		isNeedAddTommato = true;
		if (setupDone)
		{
			AddTommato();
		}
	}
}
