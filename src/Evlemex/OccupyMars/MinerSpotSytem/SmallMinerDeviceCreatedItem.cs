/*
 * Lets the player collect what a MinerSmall has mined, and shows how full the miner is.
 * SetCreatedItemStack turns the miner's mined-to-storage ratio into either a number of active rock
 * models or a shader progress value. AddToInventory moves as much of ItemToAdd as fits into the
 * main inventory, removes that amount from the miner and refreshes the display. OnInteract calls
 * it and reports the outcome, while OnRaycastStart sets the crosshair prompt; needRaycastUpdate is
 * set after changes so the prompt can be refreshed.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.UI.Notification;
using UnityEngine;
using UltimateSurvival;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.MinerSpotSytem
{
    public class SmallMinerDeviceCreatedItem : DeviceCreatedItem
    {
        public enum Mode
        {
            ROCK_OBJECTS,
            ROCK_SHADER
        }

        [SerializeField] protected Mode mode;
        
        [SerializeField] protected MinerSmall miner;

        [SerializeField] protected GameObject rockObjectsParent;
        [SerializeField] protected GameObject rockShaderParent;
        /// <summary>
        /// Filled by GetModels. SetCreatedItemStack activates these by index from the front, so
        /// their order decides which rocks appear first.
        /// </summary>
        [SerializeField] protected List<Transform> rockModels = new List<Transform>();
        
        [SerializeField] protected MeshRenderer rockShader;
        
        /// <summary>
        /// Number of rock models currently active. Only the models between this and the new count
        /// get toggled.
        /// </summary>
        protected int lastActiveModelCount;

        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {
            // No prompt is shown while the player is dragging an object.
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
            {
                return;
            }
            
            GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
            if (miner.SpotNotMono == null)
            {
                GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.NoneKey));
            }
            else
            {
                // The count is appended only for stacks above one; for example, a stack of 3 reads
                // "Name x 3".
                GameController.Crossair.listOfMessages[0].SetText(ItemToAdd.TranslationName +
                                                                  (ItemToAdd.CurrentInStack > 1 ? " x " + ItemToAdd.CurrentInStack : ""));
            }

            needRaycastUpdate = false;
        }

        /// <summary>
        /// Collects the grandchildren of this transform in hierarchy order, inactive ones included.
        /// </summary>
        public void GetModels()
        {
            rockModels.Clear();
            Transform[] allChildren = this.GetComponentsInChildren<Transform>(true);
            foreach (var child in allChildren)
            {
                if (child.parent.parent == this.transform)
                {
                    rockModels.Add(child);
                }
            }
        }

        public void SetCreatedItemStack()
        {
            if (mode == Mode.ROCK_OBJECTS)
            {
                rockObjectsParent.SetActive(true);
                rockShaderParent.SetActive(false);
                
                // For example, MinedResources 25 of StorageSize 100 with 8 models gives (int)(0.25
                // * 8) = 2. With 5 mined the result rounds down to 0, and the next check raises it
                // to 1 so that any whole unit mined shows a rock.
                int value = (int) (miner.MinedResources / miner.StorageSize * rockModels.Count);
                if (value == 0 && miner.MinedResources >= 1)
                {
                    value = 1;    
                }

                // Only the models between the old and new counts are toggled, which assumes the
                // models past lastActiveModelCount are already inactive.
                if (value > lastActiveModelCount)
                {
                    for (int i = lastActiveModelCount; i < value; i++)
                    {
                        rockModels[i].gameObject.SetActive(true);
                    }
                }
                else if (value < lastActiveModelCount)
                {
                    for (int i = lastActiveModelCount - 1; i >= value; i--)
                    {
                        rockModels[i].gameObject.SetActive(false);
                    }
                }

                lastActiveModelCount = value;
            }
            else
            {
                rockObjectsParent.SetActive(false);
                rockShaderParent.SetActive(true);

                rockShader.material.SetFloat("_Progress", miner.MinedResources / miner.StorageSize);
            }
            needRaycastUpdate = true;
        }
        
        protected override int AddToInventory()
        {
            int value;
            // value receives how many items fit, and only that many are removed from the miner and
            // from the stack.
            MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(ItemToAdd.ItemData,
                ItemToAdd.CurrentInStack, out value);

            miner.RemoveResources(out RockResources _, value);
            ItemToAdd.CurrentInStack -= value;
            
            SetCreatedItemStack();
            return value;
        }

        public override void OnInteract(PlayerEventHandler player)
        {
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds,
                MonoSingleton<SoundManager>.Instance.interfaceClips, 5, false);
            
            int itemsAdded = AddToInventory();
            
            
            //Push message
            if (itemsAdded > 0)
            {
                MonoSingleton<GameEvents>.Instance.CallOnItemPick(ItemToAdd.Name);
                MonoSingleton<GameEvents>.Instance.CallOnCPickup(ItemToAdd.Name, (ulong) itemsAdded);
                MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new  GroupMessageItemData(
                    ItemToAdd.ItemData, itemsAdded), Values.NotificationValue.LOW_PRIORITY, false, default,
                16, InfoPanelManager.MType.Info);
                
                needRaycastUpdate = true;
            }
            else
            {
                // When nothing was added, a miner holding less than one whole unit is reported as
                // empty; otherwise the full-inventory message is shown.
                if ((int) miner.MinedResources == 0)
                {
                    // Both messages share LastFullInventoryMessageTime, so at most one appears
                    // every 2 seconds.
                    if ((MonoSingleton<NotificationController>.Instance.LastFullInventoryMessageTime + 2f) <
                        Time.time)
                    {
                        MonoSingleton<NotificationController>.Instance.LastFullInventoryMessageTime = Time.time;
                        MonoSingleton<NotificationController>.Instance.PushConsoleMessage(
                            Language.Get(KeyTranslation.EmptyKey), Values.NotificationValue.LOW_PRIORITY, true, Color.red, 16, InfoPanelManager.MType.Info);
                    }
                }
                else
                {
                    if ((MonoSingleton<NotificationController>.Instance.LastFullInventoryMessageTime + 2f) <
                        Time.time)
                    {
                        MonoSingleton<NotificationController>.Instance.LastFullInventoryMessageTime = Time.time;
                        MonoSingleton<NotificationController>.Instance.PushConsoleMessage(
                            Language.Get(KeyTranslation.FullInventory), Values.NotificationValue.LOW_PRIORITY, true, Color.red, 16, InfoPanelManager.MType.Info);
                    }
                }
            }
        }

        public override void OnInteractEnd(PlayerEventHandler player)
        {

        }
    }
}
