/*
 * Handles drawing the cable item. When drawing is allowed where the player stands, it takes 15
 * cable units from the equipped stack, then from the main inventory, then from other hotbar slots.
 * It then spawns a placed cable in front of the player, hands the cable's end to the player and
 * raises OnCableSpawned. With fewer than 15 units in total, it resets the FPManager cable state
 * and shows a warning. All refusal warnings share one throttle, so repeated attempts raise at most
 * one message per stepToAlert seconds.
 */
using System;
using Evlemex.OccupyMars.MarsCoop;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

public class CableSystemFPObject : FPObject, IFpObjectStateEvents
{
    public GameObject cablePrefab;

    /// <summary>
    /// Minimum number of seconds between two warning messages.
    /// </summary>
    [SerializeField] private float stepToAlert = 5f;

    private FPManager _FPManager;
    
    /// <summary>
    /// Starts at 0, so no warning appears until Time.time exceeds stepToAlert.
    /// </summary>
    private float lastAlertTime;

    public event Action<GameObject> OnCableSpawned;
    
    #region OVERRIDES

    public override void On_Draw(SavableItem correspondingItem)
    {
        // Visibility is reported as true before any check, and false again once a cable is laid or
        // the tool is holstered.
        OnVisibilityStateChanged?.Invoke(this.ObjectName, true);
        if (!CheckDrawCondition(correspondingItem))
        {
            return;
        }

        // Looked up on the first draw and cached afterwards.
        if (_FPManager == null)
        {
            _FPManager = GetComponentInParent<FPManager>();
        }

        _FPManager.timeToDisable = disableTime;
        int cableAmount = 0;

        if (GameController.LocalPlayer.EquippedItem.Get() != null)
        {
            // Counts units in the main inventory and the hotbar by the equipped item's name. With
            // nothing equipped, the total stays 0 and the draw is refused.
            cableAmount = InventoryController.Instance.mainInventory.GetItemCount(GameController.LocalPlayer.EquippedItem.Get().Name) + GameControllerSecond.hotbar.m_HotbarContainer.GetItemCount(GameController.LocalPlayer.EquippedItem.Get().Name);
        }

        // fp object
        IsEnabled = true;
        CorrespondingItem = correspondingItem;
        LastDrawTime = Time.time;

        if (cableAmount >= 15)
        {
            int cableCount = 0;

            // Worked case: a stack of 10 gives all 10 units and drops to 0. The remaining 5 come
            // from the main inventory, and if it yields only 3, hotbar slots must supply the last
            // 2.
            if (GameController.LocalPlayer.EquippedItem.Get().CurrentInStack >= 15)
            {
                 cableCount = 15;
                GameController.LocalPlayer.EquippedItem.Get().CurrentInStack -= 15;
            }
            else
            {
                cableCount = GameController.LocalPlayer.EquippedItem.Get().CurrentInStack;
                GameController.LocalPlayer.EquippedItem.Get().CurrentInStack = 0;
            }

            if (cableCount != 15)
            {
                int howManyCutted;
                
                // howManyCutted reports how many units were actually removed, which may be fewer
                // than requested.
                InventoryController.Instance.mainInventory.RemoveItems(correspondingItem.Name, 15 - cableCount, out howManyCutted);
                
                cableCount += howManyCutted;

                if (cableCount != 15)
                {
                    var itemHolders = GameControllerSecond.hotbar.m_HotbarContainer.GetItemHolderList();
                    int selectedIndex = GameControllerSecond.hotbar.getIndexOfSelected(); 

                    // Each hotbar slot gives what is still missing, as far as it holds. Slots left of
                    // the selected one are checked first, then slots to its right.
                    var i = 0;
                    //search left
                    for (; i < selectedIndex; i++)
                    {
                        if(itemHolders[i].HasItem && itemHolders[i].CurrentItem.Name == correspondingItem.Name)
                        {
                            itemHolders[i].RemoveFromStack(15 - cableCount, out howManyCutted);
                            cableCount += howManyCutted;
                            if (cableCount == 15)
                            {
                                i = itemHolders.Count;
                                break;
                            }
                        }
                    }
                    //search right
                    i += 1;
                    for (; i < itemHolders.Count; i++)
                    {
                        if(itemHolders[i].HasItem && itemHolders[i].CurrentItem.Name == correspondingItem.Name)
                        {
                            itemHolders[i].RemoveFromStack(15 - cableCount, out howManyCutted);
                            cableCount += howManyCutted;
                            if (cableCount == 15)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            
            // Spawns the cable 2 units above the player, shifted along the player's forward axis
            // by the configured constant, with the player's rotation.
            GameObject cable = Instantiate(cablePrefab, GameController.LocalPlayer.transform.position + new Vector3(0f, 2f, 0f) + GameController.LocalPlayer.transform.forward * Values.CableSystemValue.DRAW_CABLE_PLAYER_BACKWARD_SHIFT, GameController.LocalPlayer.transform.rotation);
            
            BuildingCable _cable = cable.GetComponent<BuildingCable>();
            // The cable is marked as placed before its end is handed to the player through the
            // IDragCable found under the end object.
            _cable.SetState(PieceState.Placed, false, false);
            _cable.Cable.ObjectInsideEnd.GetComponentInChildren<IDragCable>().OnInteractEndIDragCable(GameController.LocalPlayer);
            
            OnCableSpawned?.Invoke(_cable.gameObject);
            OnVisibilityStateChanged?.Invoke(this.ObjectName, false);
        }
        else
        {
            // Reached when fewer than 15 units exist in total; in that case nothing is consumed.
            _FPManager.ResetCableAfterNull();
            ShowCantDrawNotification(Language.Get(KeyTranslation.TooFewCable));
        }
    }

    public override void On_Holster()
    {
        IsEnabled = false;
        CorrespondingItem = null;
        OnVisibilityStateChanged?.Invoke(this.ObjectName, false);
    }

    public override bool CheckDrawCondition(SavableItem correspondingItem)
    {
        // Inside, drawing needs a current piece that allows cable management; if there is no
        // current piece, drawing is also refused.
        if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)
        {
            if (MonoSingleton<PlayerBuildingLightEnabler>.Instance.ActualPieceParams == null || !MonoSingleton<PlayerBuildingLightEnabler>.Instance.ActualPieceParams.CableManagementPossible)
            {
                ShowCantDrawNotification(Language.Get(KeyTranslation.YouCantUseItem));
                return false;
            }
        }
        else
        {
            // Outside, drawing is refused while the player stands in the crane RPC's light-enabler
            // trigger. It is also refused while an airlock animator exists, is not in the close
            // state and has Open set. Because && binds tighter than ||, the three door checks
            // group together.
            if (MonoSingleton<CrainManipulation>.Instance.RPC.inLightEnabler.IsPlayerInTrigger() || 
                MonoSingleton<GameController>.Instance.doorAnimation != null && (MonoSingleton<GameController>.Instance.doorAnimation.AirlockAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash != IrisOpener.closeHash && 
                MonoSingleton<GameController>.Instance.doorAnimation.AirlockAnimator.GetBool("Open")))
            {
                ShowCantDrawNotification(Language.Get(KeyTranslation.YouCantUseItem));
                return false;
            }

            PieceParameters raycasted = MonoSingleton<PlayerBuildingLightEnabler>.Instance.GetRaycastedPiece();

            // A raycast that finds no piece does not block drawing; only a hit piece that forbids
            // cable management does.
            if (raycasted && !raycasted.CableManagementPossible)
            {
                ShowCantDrawNotification(Language.Get(KeyTranslation.YouCantUseItem));
                return false;
            }
        }

        return true;
    }
    
    private void ShowCantDrawNotification(string notification)
    {
        // Example with stepToAlert 5: after a warning at t = 10, the next one shows only once
        // Time.time passes 15, and calls in between are dropped.
        if (lastAlertTime + stepToAlert < Time.time)
        {
            lastAlertTime = Time.time;

            NotificationController.Instance.PushConsoleMessage(notification, Values.NotificationValue.LOW_PRIORITY, true, Color.red, 16, InfoPanelManager.MType.Info);
        }
    }

    /// <summary>
    /// This is the only event the class raises, and it always passes ObjectName.
    /// </summary>
    public event Action<string, bool> OnVisibilityStateChanged;
    public event Action<string, bool> OnParticlePlayStateChanged;
    public event Action<string, bool, string, bool> OnSoundPlayStateChanged;

    #endregion
}
