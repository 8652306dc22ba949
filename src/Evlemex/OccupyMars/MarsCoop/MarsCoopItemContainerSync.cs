/*
 * Keeps an item container's slots in step over the network through an ISynchronizer.
 * GetDeclaredParameters declares one parameter per slot. Initialize sizes the buffers, stops
 * change requests for its component id, and starts a coroutine that waits for the container's
 * holders before subscribing to slot updates and to the monitor's interact and exit events. Each
 * slot change is converted into a NetworkParameter and cached. Entering the monitor asks for the
 * current state, leaving it sends every cached slot parameter, and states received from the
 * synchronizer are written back into the matching slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.MarsCoop.Synchronization;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class MarsCoopItemContainerSync : MonoBehaviour, Evlemex.OccupyMars.MarsCoop.Synchronization.ISynchronizedComponent
    {
        [SerializeField] private Monitor2 monitor2;
        [SerializeField] private ItemContainer itemContainer;
        
        public Evlemex.OccupyMars.MarsCoop.Synchronization.ISynchronizer Synchronizer { get; set; }
        public int ComponentId { get; set; }
        /// <summary>
        /// One cached parameter per slot, filled by onItemHolderUpdated; a slot that was never
        /// updated keeps its default entry when the array is sent.
        /// </summary>
        private NetworkParameter[] slotsParameters;
        private NetworkValue[] slotValues;
        private bool listeningToEvents = false;
        private const string emptySlotItemName = "none";
        
        /// <summary>
        /// The number of values each slot parameter declares.
        /// </summary>
        private const int valuesAmount = 14;
        private const int propertiesStartingIndex = 3;

        public List<DeclaredParameter> GetDeclaredParameters()
        {
            var parameters = new List<DeclaredParameter>();

            for (int i = 0; i < itemContainer.ElementsCount; i++)
            {
                // Names run itemInfo0, itemInfo1 and so on. A 6-slot container declares itemInfo0
                // to itemInfo5, each with 14 values.
                parameters.Add(new DeclaredParameter($"{"itemInfo"}{i}", valuesAmount));
            }

            return parameters;
        }

        
        public void Initialize(Evlemex.OccupyMars.MarsCoop.Synchronization.ISynchronizer synchronizer, int componentId, bool serverInitializeByYou)
        {
            slotsParameters = new NetworkParameter[itemContainer.ElementsCount];
            slotValues = new NetworkValue[valuesAmount];
            ComponentId = componentId;
            
            Synchronizer = synchronizer;
            
            Synchronizer.StopReceivingChangesRequest(componentId);
            
            StartCoroutine(InitializeCoroutine());
        }


        private IEnumerator InitializeCoroutine()
        {
            // Prevents a second set of subscriptions when both Initialize and OnEnable start the
            // coroutine.
            if (listeningToEvents)
            {
                yield break;
            }
            
            // Waits one frame at a time until the container has created its holders.
            while (itemContainer.ItemHolders == null)
            {
                yield return null;
            }
        
            foreach (var itemHolder in itemContainer.ItemHolders)
            {
                itemHolder.Updated.AddListener(onItemHolderUpdated);
            }
        
            monitor2.DoOnExit.AddListener(onMonitorInteractEnd);
            monitor2.DoOnInteract.AddListener(onMonitorInteract);

            // Set only after every subscription is made, so an interrupted coroutine leaves it
            // false.
            listeningToEvents = true;
        }
        
        
        /// <summary>
        /// Entering the monitor requests the current state for this component id.
        /// </summary>
        private void onMonitorInteract()
        {
            //request update from server
            Synchronizer.GetStateRequest(ComponentId);
        }
        
        /// <summary>
        /// Leaving the monitor sends the whole cached array, one entry per slot.
        /// </summary>
        private void onMonitorInteractEnd()
        {
            Synchronizer.SendStateSynchronizeRequest(ComponentId, slotsParameters);
        }

        private void OnEnable()
        {
            // Before Initialize there is no synchronizer, so enabling does nothing. After
            // Initialize, re-enabling restarts the coroutine if deactivation stopped it before it
            // finished.
            if (Synchronizer == null)
            {
                return;
            }
            
            if (!listeningToEvents)
            {
                StartCoroutine(InitializeCoroutine());
            }
        }
        
        private void onItemHolderUpdated(ItemHolder itemHolder)
        {
            // The slot index is the holder's position in the list. It is also stored inside the
            // parameter so the receiving side can find the slot.
            var itemIndex = itemContainer.ItemHolders.IndexOf(itemHolder);
            
            //convert this slot item to NetworkParameter and save it
            slotsParameters[itemIndex] = NetworkParameterHelper.GetParameterFromSaveableItem(itemHolder.CurrentItem, itemIndex);
        }

        /// <summary>
        /// Receives slots items updates
        /// </summary>
        public void ReceiveUpdatedState(NetworkParameter[] stateParameters)
        {
            foreach (var parameter in stateParameters)
            {
                UpdateSlot(parameter);
            }
        }

        private void UpdateSlot(NetworkParameter parameter)
        {
            // Parameters with no values, or whose first value is unset, are skipped and leave the
            // slot unchanged.
            if (parameter.Values == null)
            {
                return;
            }
            if (!parameter.Values[0].HasValue)
            {
                return;
            }
            
            var saveableItem = NetworkParameterHelper.GetSaveableItemFromParameter(parameter, out var index);
            // An update is dropped if the holders do not exist yet or the index is out of range.
            // For example, index 8 with 6 holders is ignored.
            if (itemContainer.ItemHolders == null || index < 0 || index >= itemContainer.ItemHolders.Count)
            {
                return;
            }
            itemContainer.ItemHolders[index].SetItem(saveableItem);
        }

        private void OnDestroy()
        {
            // Only the monitor listeners are removed here.
            monitor2.DoOnInteract.RemoveListener(onMonitorInteract);
            monitor2.DoOnExit.RemoveListener(onMonitorInteractEnd);
        }
        /// <summary>
        /// The editor's Reset fills the references from the parent monitor and from the container
        /// on this object.
        /// </summary>
        private void Reset() {
            
            monitor2 = GetComponentInParent<Monitor2>();
            itemContainer = GetComponent<ItemContainer>();
        }
        	
    }
}
