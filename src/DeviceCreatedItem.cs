/*
 * An item left at a device that the local player can pick up. While the player looks at it, the
 * raycast callbacks show its name and stack count in the first crosshair message, except while the
 * player is dragging something. Interacting drops the item as a draggable object at this spot,
 * hides this object, and starts dragging the new one at once. After Initialize builds the two
 * network parameters, every enable or disable sends the active flag and current item through the
 * synchronizer. Received states replace the item and the active flag.
 */
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.MarsCoop;
using Evlemex.OccupyMars.MarsCoop.Synchronization;
using Evlemex.OccupyMars.UI.Notification;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

public class DeviceCreatedItem : InteractableObject, ISynchronizedComponent
{
	private GameObject lastCreatedObject;

	public SavableItem ItemToAdd;

	protected bool needRaycastUpdate;

	protected NetworkParameter[] deviceCreatedItemNetworkParameters;

	public GameObject LastCreatedObject => lastCreatedObject;

	/// <summary>
	/// Returns true when the main inventory can take ItemToAdd, and otherwise falls back to the
	/// hotbar container's answer.
	/// </summary>
	private bool CheckCanBeAdded
	{
		get
		{
			if (!MonoSingleton<InventoryController>.Instance.mainInventory.CheckCanBeAdded(ItemToAdd))
			{
				return MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.CheckCanBeAdded(ItemToAdd);
			}
			return true;
		}
	}

	public ISynchronizer Synchronizer { get; set; }

	public int ComponentId { get; set; }

	/// <summary>
	/// Before Initialize, Synchronizer is null, so enabling or disabling sends nothing.
	/// </summary>
	protected virtual void OnEnable()
	{
		SendEnableDisableSynchronizeRequest(enabled: true);
	}

	protected virtual void OnDisable()
	{
		SendEnableDisableSynchronizeRequest(enabled: false);
	}

	public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
	{
		// Nothing is shown while a drag or drag animation is active. The base call always gets
		// allowInteraction true, while the message uses the flag that was passed in.
		if (!GameController.LocalPlayer.DragObject.Active && !GameController.LocalPlayer.DragObjectAnimation.Active)
		{
			base.OnRaycastStart(player, allowInteraction: true);
			GameController.Crossair.listOfMessages[0].Toggle(state: true, allowInteraction);
			// A stack of 3 shows as "Name x 3". A stack of 1 shows only the name.
			GameController.Crossair.listOfMessages[0].SetText(ItemToAdd.TranslationName + ((ItemToAdd.CurrentInStack > 1) ? (" x " + ItemToAdd.CurrentInStack) : ""));
			needRaycastUpdate = false;
		}
	}

	public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
	{
		if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
		{
			return;
		}
		base.OnRaycastUpdate(player, allowInteraction);
		// When needRaycastUpdate is set, the next update rebuilds the message through
		// OnRaycastStart, which clears the flag again.
		if (needRaycastUpdate)
		{
			OnRaycastStart(player, allowInteraction);
			needRaycastUpdate = false;
		}
		GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
	}

	public override void OnRaycastEnd(PlayerEventHandler player)
	{
		base.OnRaycastEnd(player);
		GameController.Crossair.listOfMessages[0].Toggle(state: false, allowInteraction: false);
		// The text is cleared so the next target does not briefly show this item's name.
		GameController.Crossair.listOfMessages[0].SetText("");
	}

	/// <summary>
	/// Returns whether the add succeeded. AddToInventory below returns the amount reported as added
	/// instead.
	/// </summary>
	protected virtual bool addToInventory()
	{
		return MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(ItemToAdd);
	}

	protected virtual int AddToInventory()
	{
		MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(ItemToAdd, out var amountAdded);
		return amountAdded;
	}

	public override void OnInteract(PlayerEventHandler player)
	{
		if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
		{
			return;
		}
		base.OnInteract(player);
		MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 5);
		// If no object is created, or it has no DragableObject, nothing else happens and this
		// object stays active.
		lastCreatedObject = MonoSingleton<InventoryController>.Instance.Try_DropItemGameObj(ItemToAdd);
		if ((bool)lastCreatedObject)
		{
			DragableObject component = lastCreatedObject.GetComponent<DragableObject>();
			if ((bool)component)
			{
				// The new object takes this object's place and pose, gets its size and drag
				// animation, and becomes the raycast target so that its own OnInteract starts the
				// drag.
				base.gameObject.SetActive(value: false);
				component.transform.position = base.transform.position;
				component.transform.rotation = base.transform.rotation;
				component.SetObjectSize();
				PlayerAnimatorController.Instance.SetDragType(component.GetDragId());
				MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.RaycastManager.ForceSetLastInteractableObject(component);
				if (component is IPickable)
				{
					GameController.LocalPlayer.SelectedPickable.Set(component as IPickable);
				}
				component.OnInteract(player);
			}
		}
	}

	public override void OnInteractEnd(PlayerEventHandler player)
	{
		// Whenever a draggable is created, this object is hidden, whatever doOnTimeEnd returns.
		GameObject droppedObject = MonoSingleton<InventoryController>.Instance.Try_DropItemGameObj(ItemToAdd);
		if ((bool)droppedObject)
		{
			DragableObject component = droppedObject.GetComponent<DragableObject>();
			if ((bool)component)
			{
				// The full-inventory warning is throttled through the shared
				// LastFullInventoryMessageTime. If the last warning was at 10.0, the next can
				// appear only once Time.time passes 12.0.
				if (!component.doOnTimeEnd(player) && MonoSingleton<NotificationController>.Instance.LastFullInventoryMessageTime + 2f < Time.time)
				{
					MonoSingleton<NotificationController>.Instance.LastFullInventoryMessageTime = Time.time;
					MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[38]);
					MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.FullInventory), Values.NotificationValue.LOW_PRIORITY, addToLog: true, Color.red);
				}
				base.gameObject.SetActive(value: false);
			}
		}
	}

	/// <summary>
	/// These names and sizes must match the array built in Initialize: index 0 holds the active
	/// flag and index 1 the item info.
	/// </summary>
	public virtual List<DeclaredParameter> GetDeclaredParameters()
	{
		return new List<DeclaredParameter>
		{
			new DeclaredParameter("isEnabledDisabled", 1),
			new DeclaredParameter("itemInfo", 12)
		};
	}

	public virtual void Initialize(ISynchronizer synchronizer, int componentId, bool serverInitializeByYou)
	{
		Synchronizer = synchronizer;
		ComponentId = componentId;
		// Send and Receive rely on indices 0 and 1, so this must run before any state is sent.
		deviceCreatedItemNetworkParameters = new NetworkParameter[2];
		deviceCreatedItemNetworkParameters[0] = new NetworkParameter("isEnabledDisabled", 1);
		deviceCreatedItemNetworkParameters[1] = NetworkParameterHelper.GetParameterFromSaveableItem(ItemToAdd);
	}

	public virtual void SendEnableDisableSynchronizeRequest(bool enabled)
	{
		if (Synchronizer != null && Synchronizer.Initialized)
		{
			deviceCreatedItemNetworkParameters[0].SetValue(0, enabled);
			// The item parameter is rebuilt on every send so that changes to ItemToAdd, such as
			// bonuses set by subclasses, go out with the state.
			deviceCreatedItemNetworkParameters[1] = NetworkParameterHelper.GetParameterFromSaveableItem(ItemToAdd);
			Synchronizer.SendStateSynchronizeRequest(ComponentId, deviceCreatedItemNetworkParameters);
		}
	}

	public virtual void ReceiveUpdatedState(NetworkParameter[] parameters)
	{
		// The received array replaces the local one, so later sends reuse it.
		deviceCreatedItemNetworkParameters = parameters;
		bool isEnabled = parameters[0].Values[0].BoolVal.Value;
		// The item is replaced only when the item parameter has a value, while the active state is
		// always applied. SetActive fires OnEnable or OnDisable when the state changes, which
		// sends a state request in turn.
		if (parameters[1].Values[0].HasValue)
		{
			ItemToAdd = NetworkParameterHelper.GetSaveableItemFromParameter(parameters[1], out var _);
		}
		base.gameObject.SetActive(isEnabled);
	}
}
