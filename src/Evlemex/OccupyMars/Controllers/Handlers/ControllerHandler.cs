using Evlemex.OccupyMars.Controllers.Additional.Properties;
using Evlemex.OccupyMars.Controllers.Devices;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvivalMod;
using Object = UnityEngine.Object;

namespace Evlemex.OccupyMars.Controllers.Handlers
{
    /// <summary>
    /// The base class that contains logic of how all controller handlers will work
    /// </summary>
    public class ControllerHandler : MonoBehaviour, IPivot
    {
        // The time period is after what time 'ControllerHandler' will check other devices (needs for remote range and connect devices properly)
        private const float DEVICE_CONNECTEDNESS_PERIOD = 2.2f;
	
        #region Protected Serialized Fields
        /// <summary>
		///		The <see cref="Transform"/> from that handler's position will be obtained; uses default transform by default
		/// </summary>
        [SerializeField]
        protected Transform pivot;
        /// <summary>
		///		Called on handler initialization when handler was instantiated
		/// </summary>
        [Header("Events")]
        [SerializeField]
        protected ControllerEvent onInit;
        /// <summary>
		///		Called when new device will appear in game world
		/// </summary>
        [SerializeField]
        protected ControllerEvent onAdd;
        /// <summary>
		///		Called when device will disappear from the game world (or other conditions occur that affect handler's device connection)
		/// </summary>
        [SerializeField]
        protected ControllerEvent onRemove;
        /// <summary>
		///		Called when user or handler will select other device to control
		/// </summary>
        [SerializeField]
        protected ControllerEvent onSelect;
        /// <summary>
		///		Called when the device list will be cleared 
		/// </summary>
        [SerializeField]
        protected ZeroEvent onClear;
        #endregion

        #region Public Properties
        /// <summary>
		///		The currently selected index of the controlled device
		/// </summary>
        public int SelectedIndex { get; private set; }
        /// <summary>
		///		The currently selected controlled device by handler
		/// </summary>
        public ControllerDevice SelectedDevice => SelectedIndex >= 0 && SelectedIndex < connectedDevices.Count ? connectedDevices[SelectedIndex].device : null;
        /// <summary>
		///		Value indicating whether logical handler is currently running
		/// </summary>
        public bool Active { get; protected set; }
        /// <summary>
		///		Value indicating whether user can interact with handler
		/// </summary>
        public bool InteractionAllowed
        {
            // Setting enabled also makes Unity run OnEnable or OnDisable when the value changes,
            // so enabling restarts the range refresh and the check coroutine as well as checking
            // devices here.
            get => enabled;
            set
            {
                enabled = value;
                if (value)
                {
                    CheckDevices();
                }
            }
        }
        /// <summary>
		///		The position from that device will be under control of that handler
		/// </summary>
        public Vector3 Position => pivot.position;
        /// <summary>
		///		The rotation from that device will be under control of that handler
		/// </summary>
        public Vector3 Rotation => pivot.rotation.eulerAngles;
        #endregion

        #region Private Fields
        // The connected devices to that handler, id of device is necessary to process device list correctly on remote range loss
        private List<(int id, ControllerDevice device)> connectedDevices = new List<(int id, ControllerDevice device)>();
        /// <summary>
        /// Every registered device, in range or not; connectedDevices holds only the ones currently
        /// attached to this handler.
        /// </summary>
        private List<ControllerDevice> allDevices = new List<ControllerDevice>();
        
        private Coroutine deviceConnectednessRoutine;
        #endregion

        /// <summary>
        /// The simple access method to device's list
        /// </summary>
        public IReadOnlyList<(int, ControllerDevice)> DevicesRestricted => connectedDevices;

        #region Event Invocators

        protected void Awake()
        {
            // Make sure pivot is assigned
            if (pivot == null)
            {
                pivot = transform;
            }
			
            // Zero is kept even with an empty list; SelectedDevice then returns null because the
            // index is out of range.
            SelectedIndex = 0;
        }
		
        protected virtual void Start()
        {
            // Invoke initial events, which was as Unity event because handler designed to be used as global variable (generally, script will handle himself)
            onInit.Invoke(this);
            // Raised once at start so listeners show the initial selection, which stays null until
            // a device connects.
            onSelect.Invoke(this);
        }
		
        protected void OnEnable()
        {
            // Paired with the stop call in OnDisable, so the neighbour refresh runs only while
            // this handler is enabled.
            GameControllerSecond.Instance.RemoteRangeController.StartRefreshPlayerNieghboursEnumerator();

            // Turn on logic processor
            Active = true;

            // Check new devices
            CheckDevices();

            // Disabling a MonoBehaviour does not stop its coroutines in Unity, so OnDisable stops
            // this one explicitly.
            deviceConnectednessRoutine = StartCoroutine(CheckDeviceConnectednessCoroutine());
        }
        
        protected void OnDisable()
        {
            GameControllerSecond.Instance.RemoteRangeController.StopRefreshPlayerNieghboursEnumerator();
            
            // Turn off logic processor
            Active = false;
            
            StopCoroutine(deviceConnectednessRoutine);
            deviceConnectednessRoutine = null;
        }
		
        protected virtual void OnDestroy()
        {
            // Clear below still invokes onClear and onSelect, so it has to run before those
            // delegate fields are set to null.
            allDevices.Clear();
			
            // Clear handler's remaining devices, if there was
            Clear();

            // Remove delegates
            onSelect = null;
            onRemove = null;
            onClear = null;
            onAdd = null;
        }
        #endregion

        #region Protected Methods

        /// <summary>
		///		The method that releases associated devices and clears list of them
		/// </summary>
        protected void Clear()
        {
            // Every connected device is detached before the list is emptied. Selection then
            // returns to 0 and onSelect is raised, so listeners see SelectedDevice as null.
            for (var i = 0; i < connectedDevices.Count; i++)
            {
                connectedDevices[i].device.Detach();
            }
            
            connectedDevices.Clear();
            
            onClear.Invoke();
            
            // Turn off any active device selection, because there is no devices
            SelectedIndex = 0;
            onSelect.Invoke(this);
        }
        
        /// <summary>
        /// The method that checks all devices to appropriate assign or remove device
        /// </summary>
        protected void CheckDevices()
        {
            // This pass only removes: a device that is assigned but no longer belongs is detached
            // and dropped. New devices are attached only by the periodic coroutine.
            for (int i = 0; i < allDevices.Count; i++)
            {
                if (allDevices[i].Assigned && !allDevices[i].IsBelonging(this))
                {
                    // AddConnectedDevice never stores an id twice, so at most one entry matches
                    // and the loop can stop there.
                    for (int j = connectedDevices.Count - 1; j >= 0; j--)
                    {
                        if (allDevices[i].Id == connectedDevices[j].id)
                        {
                            // The index is adjusted without raising onSelect. Both events are
                            // raised once after the loop, even when nothing was removed.
                            UpdateIndexAfterRemoval(j, false);

                            // Release device's connection with controller handler
                            connectedDevices[j].device.Detach();
						
                            connectedDevices.RemoveAt(j);
						
                            break;
                        }
                    }
                }
            }
			
            // Invoke events
            onRemove.Invoke(this);
            onSelect.Invoke(this);
        }
        
        /// <summary>
        /// Returns the list position the id was removed from, or -1 when it was not connected.
        /// Callers check DeviceConnected first, because UpdateIndexAfterRemoval would treat -1 as a
        /// removal before the selection.
        /// </summary>
        protected int RemoveDevice(int id)
        {
            var indexAtList = -1;
            for (int i = 0; i < connectedDevices.Count; i++)
            {
                if (connectedDevices[i].id == id)
                {
                    indexAtList = i;
                    break;
                }
            }

            if (indexAtList != -1)
            {
                connectedDevices.RemoveAt(indexAtList);
            }

            return indexAtList;
        }

        /// <summary>
        /// Clamps without wrapping. With 3 devices, 3 becomes 2 and -1 becomes 0. With no devices,
        /// any non-negative index becomes -1, which SelectedDevice reads as no selection.
        /// </summary>
        protected int AlignNewIndex(int index)
        {
            if (index >= 0)
            {
                return index < connectedDevices.Count ? index : connectedDevices.Count - 1;
            }
            
            return 0;
        }

        /// <summary>
        /// Runs every DEVICE_CONNECTEDNESS_PERIOD (2.2 s) and is the only place devices get
        /// attached. A device whose relay list is still being built returns false from IsBelonging,
        /// so it joins on a later pass.
        /// </summary>
        protected IEnumerator CheckDeviceConnectednessCoroutine()
        {
            var checkPeriod = new WaitForSeconds(DEVICE_CONNECTEDNESS_PERIOD);
            while (true)
            {
                while (!enabled)
                {
                    yield return checkPeriod;
                }
        
                for (var i = allDevices.Count - 1; i >= 0; i--)
                {
                    var device = allDevices[i];
                    // Devices failing IsAcceptable are skipped entirely; they are neither attached
                    // nor detached here.
                    if (IsAcceptable(device))
                    {
                        var belonging = device.IsBelonging(this);

                        // Assigned is a single flag on the device and is not tied to a handler. An
                        // assigned device that still belongs is left as is, and a new entry is
                        // attached only when its id was not already listed.
                        if (!device.Assigned)
                        {
                            if (belonging && AddConnectedDevice(device))
                            {
                                device.Attach();
                            }
                        }
                        else if (!belonging)
                        {
                            RemoveConnectedDevice(device);
                            device.Detach();
                        }
                    }
                }
        
                yield return checkPeriod;
            }
        }

        protected bool AddConnectedDevice(ControllerDevice device)
        {
            if (DeviceConnected(device.Id))
            {
                return false;
            }
            
            connectedDevices.Add((device.Id, device));
            
            onAdd.Invoke(this);

            // Raises onSelect when the new entry lands on the selected index. For example, with an
            // empty list and SelectedIndex 0, the count becomes 1 after the add, so the first
            // device becomes the selection.
            if (SelectedIndex == connectedDevices.Count - 1)
            {
                onSelect.Invoke(this);
            }

            return true;
        }

        protected void RemoveConnectedDevice(ControllerDevice device)
        {
            if (!DeviceConnected(device.Id))
            {
                return;
            }

            var index = RemoveDevice(device.Id);
			
            onRemove.Invoke(this);

            UpdateIndexAfterRemoval(index);
        }

        /// <summary>
        /// Keeps the selection on the same device where possible. Selected 2, remove 1: becomes 1,
        /// same device. Remove 2 itself: becomes 1, the previous device. Selected 0, remove 0:
        /// stays 0, now the next device. Removals after the selection change nothing.
        /// </summary>
        protected void UpdateIndexAfterRemoval(int removeIndex, bool callUpdate = true)
        {
            if (removeIndex > SelectedIndex)
            {
                return;
            }
            
            if (SelectedIndex != 0)
            {
                SelectedIndex--;
            }

            // CheckDevices passes false so that onSelect is raised only once, after its loop.
            if (callUpdate)
            {
                onSelect.Invoke(this);
            }
        }

        #endregion
        
        #region Public Methods
        
        /// <summary>
		///		The method that switch current controlled device to next in 'connectedDevices' list
		/// </summary>
        public void NextDevice()
        {
            // No wrap-around: at the last device the index stays put and onSelect is still raised.
            var newIndex = AlignNewIndex(SelectedIndex + 1);
            SelectedIndex = newIndex;
			
            // Invoke device selected event at the end of method
            onSelect.Invoke(this);
        }

        /// <summary>
        ///		The method that switch current controlled device to previous in 'connectedDevices' list
        /// </summary>
        public void PreviousDevice()
        {
            var newIndex = AlignNewIndex(SelectedIndex - 1);
            SelectedIndex = newIndex;
			
            // Invoke device selected event at the end of method
            onSelect.Invoke(this);
        }
        
        /// <summary>
		///		The method that checks whether device was connected to handler
		/// </summary>
        /// <param name="id">Device's id</param>
        /// <returns>Returns 'true' is device was connected to the controller handler</returns>
        public bool DeviceConnected(int id)
        {
            // ReSharper disable once ForCanBeConvertedToForeach
            for (var i = 0; i < connectedDevices.Count; i++)
            {
                if (connectedDevices[i].id == id)
                {
                    return true;
                }
            }
            
            return false;
        }
        
        /// <summary>
		///		The method that add device to the controller
		/// </summary>
        /// <param name="device">The device that will be added</param>
        public void AddDevice(ControllerDevice device)
        {
            // Devices are deduplicated by Id, so a device registered twice is stored once.
            if (allDevices.Exists(existingDevice => device.Id == existingDevice.Id))
            {
                return;
            }
            
            allDevices.Add(device);
            
            // Set handler's events (only two available for ControllerDevice)
            device.ONDisable += DisconnectDevice;
            // ONDisable only drops the device from the connected list and keeps it registered.
            // ONDestroy binds to the RemoveDevice(ControllerDevice) overload, which also
            // unregisters it.
            device.ONDestroy += RemoveDevice;
        }
        
        /// <summary>
		///		The method used for removing devices from the Controller Handler, but devices are managed separated ('Controller Device' : MonoBehaviour)
		/// </summary>
        /// <param name="device">Controller device object that will be removed</param>
        public void RemoveDevice(ControllerDevice device)
        {
            if (!allDevices.Exists(existingDevice => device.Id == existingDevice.Id))
            {
                return;
            }
            
            // Release any association with device, if there is connection with device
            if (device.Assigned)
            {
                // When this runs from a device's ONDestroy, Unity has already called that device's
                // OnDisable, which raised DisconnectDevice and detached it. Assigned is then
                // false, and only the unregistration below happens.
                RemoveConnectedDevice(device);
            }
            
            allDevices.Remove(device);
        }
        
        /// <summary>
		///		The method that disconnects controller handler from the device
		/// </summary>
        /// <param name="device">The device with that connection will be removed</param>
        public void DisconnectDevice(ControllerDevice device)
        {
            if (!allDevices.Exists(existingDevice => device.Id == existingDevice.Id))
            {
                return;
            }

            RemoveConnectedDevice(device);
        }

        public virtual bool IsAcceptable(ControllerDevice device)
        {
            // The base ignores the device and only requires the handler to be running and enabled.
            return Active && enabled;
        }
        #endregion

        [Serializable]
        protected class ControllerEvent : UnityEvent<ControllerHandler>
        {
        }
        
        [Serializable]
        protected class ZeroEvent : UnityEvent
        {
        }

        /// <summary>
        /// Forces each registered device to rebuild its relay connection list. Until that finishes,
        /// IsBelonging returns false for devices outside the free-use range.
        /// </summary>
        public void ResetGeneratedRemoteRangeDeviceConnection()
        {
            for (var i = 0; i < allDevices.Count; i++)
            {
                allDevices[i].ResetGeneratedRemoteRangeConnection();
            }
        }
    }
}
