/*
 * An item produced by a food processing unit. SetBonus sets the min and max of its Hunger Change
 * random range. Interacting adds the item straight to the main inventory rather than dragging it.
 * On success it raises pick events, adds the stack count to food storage, shows a pickup message
 * and hides itself. On failure it shows the throttled full-inventory warning.
 */
using UltimateSurvival;
using static UltimateSurvival.ItemProperty;
using Evlemex.OccupyMars.Utils.Keys;

public class FoodProcessingUnitCreatedItem : DeviceCreatedItem
{
	public void SetBonus(float hungerMin, float hungerMax)
	{
		// The range is taken from the item, its bounds are changed, and it is written back to the
		// Hunger Change property.
		RandomFloat randomFloat = ItemToAdd.GetPropertyValue("Hunger Change").RandomFloat;
		randomFloat.setMin(hungerMin);
		randomFloat.setMax(hungerMax);
		ItemToAdd.GetPropertyValue("Hunger Change").SetValue(ItemProperty.Type.RandomFloat, randomFloat);
	}

	public override void OnInteract(PlayerEventHandler player)
	{
		MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 5);
		// Unlike the base OnInteract, this does not check for an active drag.
		if (addToInventory())
		{
			MonoSingleton<GameEvents>.Instance.CallOnItemPick(ItemToAdd.Name);
			MonoSingleton<GameEvents>.Instance.CallOnCPickup(ItemToAdd.Name, (ulong)ItemToAdd.CurrentInStack);
			// Storage grows by the stack count: a stack of 4 adds 4.0.
			MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.foodManager.AddFoodToStorege(ItemToAdd.CurrentInStack);
			MonoSingleton<Evlemex.OccupyMars.UI.Notification.NotificationController>.Instance.PushConsoleMessage(new Evlemex.OccupyMars.UI.Notification.GroupMessageItemData(ItemToAdd.ItemData, ItemToAdd.CurrentInStack));
			base.gameObject.SetActive(value: false);
		}
		else if (MonoSingleton<Evlemex.OccupyMars.UI.Notification.NotificationController>.Instance.LastFullInventoryMessageTime + 2f < UnityEngine.Time.time)
		{
			MonoSingleton<Evlemex.OccupyMars.UI.Notification.NotificationController>.Instance.LastFullInventoryMessageTime = UnityEngine.Time.time;
			MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[38]);
			MonoSingleton<Evlemex.OccupyMars.UI.Notification.NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.FullInventory), Values.NotificationValue.LOW_PRIORITY, addToLog: true, UnityEngine.Color.red);
		}
	}
}
