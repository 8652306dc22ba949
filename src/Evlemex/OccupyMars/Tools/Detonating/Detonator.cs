/*
 * Keeps a shared, static list of armed explosive items and lets the equipped detonator tool fire
 * them. While the tool is enabled, the interact input uses the earliest-listed item, and the
 * alternative input calls Activate on the item under the crosshair. Cancel takes one dynamite out
 * of the inventory, drops it into the world and passes it to the same toggle. Enabling and
 * disabling the tool shows or hides a danger marker on each listed item. A static flag tells the
 * static toggle whether markers are currently shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.Tools.Detonating
{
	public class Detonator : MonoBehaviour
	{
		#region Fields
		// Inspector
		[SerializeField] private float alertTimeStep;
		private ToolDurability toolDurability;
		/// <summary>
		/// Time.time of the last stacked-item warning; together with alertTimeStep it allows at
		/// most one warning per alertTimeStep seconds.
		/// </summary>
		private float lastAlertTime;
		/// <summary>
		/// Static so that the static ToggleDetonatingItem, called without an instance, knows
		/// whether to show a marker right away.
		/// </summary>
		private static bool activated;
		/// <summary>
		/// Shared by every detonator and reachable from outside through the static toggle;
		/// insertion order decides which item the interact input fires first.
		/// </summary>
		private static List<IDetonatingItem> detonatingItems = new List<IDetonatingItem>();
		#endregion

		#region Properties
		public static List<IDetonatingItem> DetonatingItems
        {
			get
            {
				// Walks backwards so RemoveAt does not shift entries still to be checked; every
				// read of the property prunes null entries before returning the live list.
				for (var i = detonatingItems.Count - 1; i > -1; i--)
					if (detonatingItems[i] == null)
						detonatingItems.RemoveAt(i);
				return detonatingItems;
			}
			}
		#endregion

		#region Unity methods
		private void Start()
		{
			// Requires an FPTool on the same object; its durability may be unset, which is why
			// every use below tests it first.
			toolDurability = gameObject.GetComponent<FPTool>().toolDurability;
		}
		private void Update()
		{
			// A worn-out tool ignores all detonator input.
			if (toolDurability && toolDurability.ToolUnusable)
				return;

			InputVariableDefault input = UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarDefault;
			// Each press fires the first listed item and charges one durability use, then unlists
			// it so the next press fires the next item.
			if (input.interactDown)
            {
				while (DetonatingItems.Count > 0 && DetonatingItems[0] == null)
					DetonatingItems.RemoveAt(0);
				if (DetonatingItems.Count != 0) {
					if (toolDurability)
						toolDurability.ManageToolDurability();

					IDetonatingItem item = DetonatingItems[0];
					item.Use();
					// Unlists through the static toggle so the item's danger marker is removed as
					// well.
					ToggleDetonatingItem(item, false);
				}
            }
			else if (input.alternativeInteractDown)
            {
				// Null when the ray hits nothing, or hits an object with no IDetonatingItem in its
				// parents; the instance toggle ignores null.
				IDetonatingItem item = GetDetonatingItemRaycast();
				ToggleDetonatingItem(item);
            }
		}

		private void OnEnable()
		{
			// Turns markers on, takes over the cancel input and stops the hotbar from handling
			// cancel itself, so cancel drops dynamite instead; changing the equipped item hands
			// cancel back to the hotbar.
			activated = true;
			PlayerInputHandler.OnCancel += DetectCancel;
			Hotbar.DisableCancelEvent(true);
			GameController.LocalPlayer.EquippedItem.AddChangeListener(OnChanged_EquippedItem);
			// Items listed while the tool was put away get their markers now.
			foreach (IDetonatingItem item in DetonatingItems)
				ToggleDetonatingIndicator(item, true);
		}
		private void OnDisable()
		{
			// Mirrors OnEnable; markers are hidden, but the items stay in the list.
			activated = false;
			PlayerInputHandler.OnCancel -= DetectCancel;
			Hotbar.DisableCancelEvent(false);
			GameController.LocalPlayer.EquippedItem.RemoveChangeListener(OnChanged_EquippedItem);
			foreach (IDetonatingItem item in DetonatingItems)
				ToggleDetonatingIndicator(item, false);
		}

		/// <summary>
		/// Takes one dynamite from the main inventory and falls back to the hotbar when none was
		/// removed, then spawns it as a world object and toggles it at once.
		/// </summary>
		private void DetectCancel()
        {
			InventoryController.Instance.mainInventory.RemoveItems("Dynamite", 1, out int removedItems);
			if (removedItems == 0)
				UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.RemoveItems("Dynamite", 1, out removedItems);
			if (removedItems > 0)
            {
				InventoryController.Instance.Database.FindItemByName("Dynamite", out ItemData itemData);
				SavableItem savableItem = new SavableItem(itemData, 1, null);
				IDetonatingItem dynamite = InventoryController.Instance.Try_DropItemGameObj(savableItem, null, 2).GetComponent<IDetonatingItem>();
				// Continuous collision detection keeps the fast-moving dropped stick from passing
				// through thin colliders.
				dynamite.Pickup.rigid.collisionDetectionMode = CollisionDetectionMode.Continuous;
				ToggleDetonatingItem(dynamite);
			}
		}
		/// <summary>
		/// Equipping something else returns cancel handling to the hotbar, even though DetectCancel
		/// stays subscribed until OnDisable.
		/// </summary>
		private void OnChanged_EquippedItem()
        {
			Hotbar.DisableCancelEvent(false);
		}
		#endregion

		#region Private methods
		private IDetonatingItem GetDetonatingItemRaycast()
		{
			IDetonatingItem item = null;
			RaycastData raycastData = GameController.LocalPlayer.RaycastData.Get();
			if (raycastData && raycastData.GameObject)
				item = raycastData.GameObject.GetComponentInParent<IDetonatingItem>();
			return item;
		}

		/// <summary>
		/// Only single-item stacks are toggled: Activate gets true when the item is not yet listed
		/// and false when it already is.
		/// </summary>
		private void ToggleDetonatingItem(IDetonatingItem item)
		{
			if (item == null || !item.Interactable)
				return;
			// For example, a pickup holding 3 stacked dynamite only triggers the warning.
			const int DRAG_BUILDER_ORIGIN_VALUE = 1;
			if (item.Pickup.ItemToAdd.CurrentInStack != DRAG_BUILDER_ORIGIN_VALUE)
			{
				// Example: with alertTimeStep 2 and the last warning at 10 s, nothing shows at
				// 11.5 s, and at 12.1 s the warning shows and the timer restarts. Durability is
				// charged only when the warning actually shows.
				if (lastAlertTime + alertTimeStep < Time.time)
				{
					lastAlertTime = Time.time;
					NotificationController.Instance.PushConsoleMessage(Language.Get(KeyTranslation.StackedDynamiteNotification), Values.NotificationValue.LOW_PRIORITY, true, Color.red, 16, InfoPanelManager.MType.Info);
					if (toolDurability)
						toolDurability.ManageToolDurability();
				}
				return;
			}

			bool activate = !DetonatingItems.Contains(item);
			item.Activate(activate);
		}
		private static void ToggleDetonatingIndicator(IDetonatingItem item, bool active)
		{
			// Does nothing while either the GUI controller or the game controller instance is
			// missing.
			if (UltimateSurvival.GUISystem.GUIController.Instance == null || UltimateSurvivalMod.GameControllerSecond.Instance == null)
				return;
			if (active)
				TargetManager.Instance.AddNewTransformTarget(item.Transform, TargetType.Danger);
			else
				TargetManager.RemoveTransformTarget(item.Transform);
		}
		/// <summary>
		/// Public entry for listing or unlisting an item without duplicates; while a detonator is
		/// enabled the marker follows the requested state, even when the list did not change.
		/// </summary>
		public static void ToggleDetonatingItem(IDetonatingItem item, bool active)
		{
			bool contains = DetonatingItems.Contains(item);
			if (contains && !active)
				DetonatingItems.Remove(item);
			else if (!contains && active)
				DetonatingItems.Add(item);
			if (activated)
				ToggleDetonatingIndicator(item, active);
		}
		#endregion
	}
}
