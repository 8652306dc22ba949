/*
 * Puts a preset stack of one item into the player's main inventory when the player interacts with
 * this world object, then removes the object. Awake builds the stack by looking up the configured
 * item name in the inventory database. The raycast callbacks show the item's name and count on the
 * first crosshair label. OnInteract adds the stack, plays a sound, posts a notification, fires the
 * pick-up event and destroys the object. When the inventory is full, it shows a red warning
 * instead, at most once every two seconds.
 */
using System;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Evlemex.OccupyMars.UI;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.PickableVariant
{
	public class RockPickup : InteractableObject
	{
		[SerializeField] protected string m_DefaultItem;
		[SerializeField] protected AudioClip m_OnDestroySound;
		[SerializeField] protected int m_DefaultAmount =1;
		[SerializeField] protected float m_OnDestroyVolume = 0.5f;
		[SerializeField] public AfterPickUpEvent DoAfterPickUp;
		[SerializeField] public AfterPickUpEvent DoAfterDrop;


		public SavableItem ItemToAdd { get; set; }

		public void Awake()
		{
			// ItemToAdd is only assigned when the database exists and knows m_DefaultItem, so a
			// wrong name leaves it unset.
			ItemDatabase database = MonoSingleton<InventoryController>.Instance.Database;
			if( database && database.FindItemByName( m_DefaultItem, out ItemData itemData ) )
			{
				ItemToAdd = new SavableItem( itemData, m_DefaultAmount );
			}
		}

		public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
		{
			// The prompt is not shown at all while the player drags an object or the drag
			// animation runs.
			if(GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
				return;

			// The base call always gets true, while the crosshair label below still receives the
			// real allowInteraction flag.
			base.OnRaycastStart( player, true );

			GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
			// A stack of 3 shows as the item name followed by " x 3". A stack of 1 shows only the
			// name.
			GameController.Crossair.listOfMessages[0].SetText(ItemToAdd.TranslationName + (ItemToAdd.CurrentInStack > 1 ? " x " + ItemToAdd.CurrentInStack : ""));
		}

		public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
		{
			if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
				return;

			base.OnRaycastUpdate(player, allowInteraction);

			GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
		}

		public override void OnRaycastEnd(PlayerEventHandler player)
		{
			base.OnRaycastEnd(player);

			GameController.Crossair.listOfMessages[0].Toggle(false, false);
		}

		public override void OnInteract(PlayerEventHandler player)
		{
			if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
				return;

			// On success, the notification and DoAfterPickUp both run before Destroy, so listeners
			// still see this object and its stack.
			if( addToInventory() )
			{
				MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 5);
				var inventoryMsg = new GroupMessageItemData(ItemToAdd.ItemData, ItemToAdd.CurrentInStack);
				MonoSingleton<NotificationController>.Instance.PushConsoleMessage(inventoryMsg,Values.NotificationValue.LOW_PRIORITY);
				DoAfterPickUp.Invoke();
				Destroy(gameObject);
			}
			else if (MonoSingleton<NotificationController>.Instance.LastFullInventoryMessageTime + 2f < Time.time)
			{
				MonoSingleton<NotificationController>.Instance.LastFullInventoryMessageTime = Time.time;
				MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[38]);
				MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.FullInventory), Values.NotificationValue.LOW_PRIORITY, true, Color.red);
			}
		}

		/// <summary>
		/// This is the virtual hook that decides where the stack goes. The base version tries only
		/// the main inventory and reports whether the item was accepted.
		/// </summary>
		protected virtual bool addToInventory()
		{
			return MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(ItemToAdd);
		}
		
		/// <summary>
		/// A parameterless UnityEvent marked Serializable so that the DoAfterPickUp and DoAfterDrop
		/// fields can be wired in the inspector.
		/// </summary>
		[Serializable]
		public class AfterPickUpEvent : UnityEvent{}
	}
}
