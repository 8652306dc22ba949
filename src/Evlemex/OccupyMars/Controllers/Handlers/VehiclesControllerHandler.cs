using System;
using Devdog.General.ThirdParty.UniLinq;
using Evlemex.OccupyMars.Controllers.Devices;
using Evlemex.OccupyMars.Controllers.Devices.Data;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.Controllers.Handlers
{
    /// <summary>
    /// The controller that contains logic for vehicles controllers
    /// </summary>
    public class VehiclesControllerHandler : ControllerHandler
    {
        #region Public Properties
        /// <summary>
        ///		Contains information of how to sort and chose <see cref="ControllerDevice"/>
        /// </summary>
        /// <remarks>
        ///		Can be found in data classes folder
        /// </remarks>
        public DeviceType DeviceMode
        {
            get => deviceMode;
            private set => deviceMode = value;
        }

        #endregion

        /// <summary>
        /// The camera that will render remote controlling
        /// </summary>
        public GameObject RenderObject => renderObject;

        #region Protected Serialized Fields

        /// <summary>
		///		Granted render object for remote controller 
		/// </summary>
        [Header("Additional")]
        [SerializeField]
        private GameObject renderObject;
        /// <summary>
        ///		Indicates what controller will handle, based on <see cref="DeviceMode"/>; this behavior controls vehicles, drones, remote mining machines, etc.
        /// </summary>
        [Header("Vehicles")]
        [SerializeField]
        protected DeviceType deviceMode;

        /// <summary>
        ///		Invokes when <see cref="DeviceMode"/> will be changed 
        /// </summary>
        [Header("Vehicles-events")]
        [SerializeField]
        protected VehiclesControllerEvent onChangeMode;

        #endregion

        #region Event Invocators

        protected override void Start()
        {
            base.Start();
            // Raised after base.Start, so listeners receive onInit and onSelect before the mode.
            onChangeMode.Invoke(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            onChangeMode = null;
        }

        #endregion

        /// <summary>
		///		The utility method that gains device type based on index for logic below
		/// </summary>
        /// <param name="index">The index of <see cref="DeviceType"/> to obtain</param>
        /// <returns>The <see cref="DeviceType"/> based on index</returns>
        protected DeviceType GetModeByIndex(int index)
        {
            // Wraps at both ends: with values 0..3, index 4 gives None and -1 gives 3. Values in
            // between are cast directly, so stepping lands only on defined members when the enum
            // values are contiguous. Last() is the largest value because Enum.GetValues returns
            // them sorted.
            var modeMaxIndex = Enum.GetValues(typeof(DeviceType)).Cast<int>().Last();

            return index < 0 ? (DeviceType) modeMaxIndex :
                index > modeMaxIndex ? DeviceType.None : (DeviceType) index;
        }

        /// <summary>
        ///		The method used by UI binded to switch user's device mode form drones to vehicles and so on
        /// </summary>
        public void NextMode()
        {
            // Clear, because it's necessary to reconnect all devices
            Clear();
            // Once Clear has detached everything, the next periodic pass, up to 2.2 s later,
            // reattaches only the devices the new mode accepts.
            DeviceMode = GetModeByIndex((int) DeviceMode + 1);
            onChangeMode.Invoke(this);
        }
        /// <summary>
        ///		The method used by UI binded to switch user's device mode form vehicles to drones and so on
        /// </summary>
        public void PreviousMode()
        {
            // Clear, because it's necessary to reconnect all devices
            Clear();
            DeviceMode = GetModeByIndex((int) DeviceMode - 1);
            onChangeMode.Invoke(this);
        }

        /// <summary>
		///		The method that checks whether it's possible to connect user with that device depending on device mode and base availability
		/// </summary>
        /// <param name="device">The device that will be checked</param>
        /// <returns>'True' if device is acceptable by that handler</returns>
        public override bool IsAcceptable(ControllerDevice device)
        {
            // A mode whose value is 0 accepts every device type; any other mode accepts only its
            // own type.
            return base.IsAcceptable(device) && ((int) deviceMode == 0 || deviceMode == device.Type);
        }

        [Serializable]
        protected class VehiclesControllerEvent : UnityEvent<VehiclesControllerHandler>
        {
        }
    }
}
