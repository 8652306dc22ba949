/*
 * Shows on each client a visual copy of the item a player holds. The owning client calls
 * UpdateHoldItem, which remembers the held item's NetworkIdentity and sends its name to the
 * server; the server stores the name in a SyncVar, and the hook runs on clients when it changes.
 * The hook destroys the previous copy and instantiates the item's world object from the inventory
 * database. It attaches the copy to a small or large hand point and strips its scripts, rigidbody
 * and root collider so it is only visual. Batch-mode instances make no copies.
 */
using Invector.vMelee;
using Invector.vShooter;
using Mirror;
using Evlemex.OccupyMars.MarsCoop.Components;
using Evlemex.OccupyMars.MarsCoop.Synchronization;
using RedefineBuilder;
using RedefineBuilder.Tools;
using UltimateSurvival;
using UltimateSurvival.Crafting;
using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop
{
public class NetworkPlayerObjectsInHands: NetworkBehaviour
    {
        [SerializeField] private Transform objectAttachPointSmall;
        [SerializeField] private Transform objectAttachPointBig;

        /// <summary>
        /// Mirror calls the hook on clients with the old and new names whenever the server changes
        /// the value.
        /// </summary>
        [SyncVar(hook = nameof(OnHoldItemUpdated))]
        private string holdItemName;

        [SyncVar]
        private bool holdingTool;

        private string lastHeldItemName;
        private bool holdingDragBuilderPart;
        private GameObject currentlyHoldInstantiated;

        /// <summary>
        /// Set only on the calling client; OnHoldItemDestroyed compares against it to empty the
        /// hands when that network object goes away.
        /// </summary>
        private NetworkIdentity holdItemNetId;

        #region Public Client to Server invokes

        /// <summary>
        /// Updates the item held in hands
        /// </summary>
        public void UpdateHoldItem(string itemName, NetworkIdentity netId)
        {
            holdItemNetId = netId;
            CmdUpdateHoldItem(itemName);
        }

        public void OnHoldItemDestroyed(NetworkIdentity destroyedItem)
        {
            if (holdItemNetId == destroyedItem)
            {
                // The null name reaches the hook, which destroys the copy and stops at the
                // empty-name check.
                UpdateHoldItem(null, null);
            }
        }
        #endregion

        #region Private Client to Server invokes
        private void OnItemInHandChangedSmall()
        {
        }

        private void OnItemInHandChangedBig()
        {
        }


        /// <summary>
        /// Without requiresAuthority = false, only the owning client may send this command.
        /// </summary>
        [Command]
        private void CmdUpdateHoldItem(string itemName)
        {
            holdItemName = itemName;
        }
        #endregion

        #region Private Server to Client invokes

        private void OnHoldItemUpdated(string oldItemName, string newItemName)
        {
            if (Application.isBatchMode)
            {
                return;
            }
            //reset current hold object
            if (currentlyHoldInstantiated != null)
                Destroy(currentlyHoldInstantiated);
            // A null or empty name means empty hands; the old copy is already gone.
            if (string.IsNullOrEmpty(newItemName))
            {
                return;
            }

            ItemData itemData;
            if (!MonoSingleton<InventoryController>.Instance.Database.FindItemByName(newItemName, out itemData))
            {
                MarsCoopLog.LogError(this, "ItemData not found: " + newItemName);
                return;
            }

            currentlyHoldInstantiated = Instantiate(itemData.WorldObject).gameObject;
            Rigidbody rigidbody = currentlyHoldInstantiated.GetComponent<Rigidbody>();
            rigidbody.isKinematic = true;
            
            DragableObject dragableObject = currentlyHoldInstantiated.GetComponent<DragableObject>();
            // The hold type and place are worked out from the copy's size, as the held object's are.
            dragableObject.SetObjectSize();
            
            // Large animation support goes to the big attach point and anything else to the small
            // one. DragPosition and DragRotation, in Euler degrees, then give the local offset.
            currentlyHoldInstantiated.transform.parent = dragableObject.AnimationSupportType == DragableObject.AnimationSupport.Large
                ? objectAttachPointBig
                : objectAttachPointSmall;
            currentlyHoldInstantiated.transform.localPosition = dragableObject.DragPosition;
            currentlyHoldInstantiated.transform.localRotation = Quaternion.Euler(dragableObject.DragRotation);

            // Every script on the copy and its children goes, including the DragableObject whose
            // values were just read. Unity's Destroy takes effect at the end of the frame.
            MonoBehaviour[] monoBehaviours = currentlyHoldInstantiated.GetComponentsInChildren<MonoBehaviour>();

            for (int i = 0; i < monoBehaviours.Length; i++)
            {
                if(monoBehaviours[i] != null)
                    Destroy(monoBehaviours[i]);
            }
            
            // Only the root collider is removed; colliders on child objects stay.
            Destroy(rigidbody);
            
            Collider collider = currentlyHoldInstantiated.GetComponent<Collider>();
            if(collider != null)
                Destroy(collider);
        }
        #endregion
    }
}
