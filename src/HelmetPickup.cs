/*
 * Acts as a helmet pickup whose prompt depends on
 * PlayerOxygenUsage.CheckRemoveHelmetDyingConditions. When that returns false, the prompt shows
 * the item name and isSavePlace is set to true. Otherwise an alert plays, a warning text shows and
 * isSavePlace is false. On interact the held item is unequipped and the helmet-equip animation
 * plays; cracks are repaired only when the last aim set isSavePlace and cracks are active. The
 * pickup then removes and destroys itself through doOnTimeEnd. Both aiming and interacting do
 * nothing while the player is in a vehicle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UltimateSurvival;
using UltimateSurvivalMod;
using UltimateSurvival.GUISystem;

public class HelmetPickup : ItemPickup
{
    [Header("Helmet Section")]
    [SerializeField] private bool isRover = false;
    [SerializeField] private bool isRoverDoorOpen = false;
    [SerializeField] private bool playerIsInside = false;
    [SerializeField] private bool isSavePlace = false;

    private DamageGUI helmetGUI;

    protected override void Start()
    {
        base.Start();
        // helmetGUI is cached here, so OnInteract depends on Start having run before the first
        // interaction.
        helmetGUI = GameControllerSecond.damageGUI;
    }

    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle) return;

        GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);

        //prepare messages
        if (!PlayerOxygenUsage.Instance.CheckRemoveHelmetDyingConditions())
        {
            GameController.Crossair.listOfMessages[0].SetText(
            ItemToAdd.TranslationName + ((ItemToAdd.CurrentInStack > 1) ?
            " x " + ItemToAdd.CurrentInStack.ToString() : ""));
            // isSavePlace carries this check's result over to OnInteract, which uses it to decide
            // whether to repair the helmet.
            isSavePlace = true;
            return;
        }

        SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[35], 0.0f);

        GameController.Crossair.listOfMessages[0].SetText(
            Language.Get(KeyTranslation.HelmetWarning));

        isSavePlace = false;
    }

    public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
    {
        base.OnRaycastUpdate(player, allowInteraction);

        GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
    }

    public override void OnInteract(PlayerEventHandler player)
    {
        if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle) return;

        DetachParent();
        ItemParentSaverOnInteract();

        // The equipped item is cleared first, so the helmet animation starts with empty hands.
        if (GameController.LocalPlayer.EquippedItem != null) GameController.LocalPlayer.ChangeEquippedItem.Try(null, true);

        PlayerAnimatorController.Instance.EquipHelmetFromPickable();

        if (isSavePlace && helmetGUI.helmetCracksActive)
        {
            helmetGUI.repairHelmet();
        }

        // doOnTimeEnd is called right away, so the pickup finishes on the press itself;
        // OnInteractHold has no body.
        doOnTimeEnd(player);
    }

    public override void OnInteractEnd(PlayerEventHandler player)
    {
        ItemParentSaverOnInteract();
    }

    public override void OnInteractHold(PlayerEventHandler player)
    {
    }

    public override bool doOnTimeEnd(PlayerEventHandler player)
    {
        ItemParentSaverOnInteract();

        // The save entry is removed before the object is destroyed, so the pickup does not come
        // back on the next load.
        if (useItemPickupSave) PickableItemsManager.Remove(this);

        DoAfterPickUp.Invoke();

        // destroingObjAfterPickUp, when set, is destroyed instead of this object; the method
        // returns true in both cases.
        if (destroingObjAfterPickUp)
        {
            Destroy(destroingObjAfterPickUp);
        }
        else
        {
            Destroy(gameObject);
        }

        return true;
    }
}
