using Evlemex.OccupyMars.Controllers.Additional.Properties;
using Evlemex.OccupyMars.Controllers.Devices.Data;
using Evlemex.OccupyMars.Controllers.Handlers;
using Evlemex.OccupyMars.Controllers.Handlers.Getters;
using Evlemex.OccupyMars.Controllers.Handlers.Validators;
using Evlemex.OccupyMars.Controllers.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using HighlightPlus;
using Evlemex.OccupyMars.RemoteControlling;
using TechTree.Features;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.Controllers.Devices
{
    /// <summary>
    /// The most basic class that the device (with which it's possible to control it remotely) should inherit
    /// </summary>
    [RequireComponent(typeof(IHandlerValidator))]
    public class ControllerDevice : MonoBehaviour, IPivot
    {
        /// <summary>
        /// Bounds of the random delay before each relay-list step, so devices created together do
        /// not all run their checks in the same frame.
        /// </summary>
        private static readonly float CHECK_CONDITION_TIME_MIN = 0.01f;
        private static readonly float CHECK_CONDITION_TIME_MAX = 1f;
	
        /// <summary>
        /// The devices's unique id
        /// </summary>
        public int Id { get; private set; }
        #region Public Properties
        /// <summary>
        ///		Value indicating whether there device is belongs to some of 'ControllerHandler'
        /// </summary>
        public bool Assigned { get; protected set; }

        /// <summary>
        /// Called when device is destroyed or disabled
        /// </summary>
        public event Action<ControllerDevice> ONDisable
        {
            add => onDisable = onDisable + value;
            remove => onDisable = onDisable - value;
        }
        /// <summary>
        /// Called when device is destroyed or disabled
        /// </summary>
        public event Action<ControllerDevice> ONDestroy
        {
            add => onDestroy += value;
            remove => onDestroy -= value;
        }

        public ItemDescription GraphicDescription => graphicDescription;
        public ItemView GraphicRepresentation => graphicRepresentation;
        /// <summary>
		///		The type of device to control
		/// </summary>
        public DeviceType Type => deviceType;
        /// <summary>
		///		The position that ControllerHandler will use
		/// </summary>
        public Vector3 Position => pivot.position;
        /// <summary>
		///		The rotation rotation that ControllerHandler will use
		/// </summary>
        public Vector3 Rotation => pivot.rotation.eulerAngles;

        /// <summary>
        /// Returns the live list, which GenerateRemoteRangeConnectionList clears and refills.
        /// </summary>
        public List<int> RemoteRangeConnectionList => remoteRangeConnectionIdList;
        #endregion

        #region Private Fields

        [SerializeField]
        private DeviceType deviceType;
        #endregion

        #region Protected Serialization Fields

        [SerializeField]
        private Transform pivot;
        [SerializeField]
        private ItemView graphicRepresentation;
        [SerializeField]
        private ItemDescription graphicDescription;
        #endregion

        #region Private Ссшвы

        private IHandlerValidator validator;
        #endregion
        #region Events

        /// <summary>
		///		Called when device is destroyed or disabled
		/// </summary> 
        private Action<ControllerDevice> onDisable;
        /// <summary>
		///		Called when device is destroyed or disabled
		/// </summary> 
        private Action<ControllerDevice> onDestroy;
        #endregion

        /// <summary>
        ///		Called on device initialization
        /// </summary>
        protected virtual void Awake()
        {
            // Handlers match and deduplicate devices by this value.
            Id = GetInstanceID();

            // Make sure pivot is assigned
            if (pivot == null)
            {
                pivot = transform;
            }

            // Fails in Awake, instead of later in IsBelonging, when no component implements
            // IHandlerValidator.
            validator = GetComponent<IHandlerValidator>();
            if (validator == null)
            {
                throw new NullReferenceException("Handler validator should be assigned to object");
            }
        }

        protected void Start()
        {
            // Registers once; the handler drops the device again through ONDestroy, and keeps it
            // registered across disable.
            HandlerGetter<VehiclesControllerHandler>.Instance.GetController().AddDevice(this);
        }
		
        protected virtual void OnDisable()
        {
            // Invoke any device disconnect events (see ONDisable and ONDestroy events)
            onDisable?.Invoke(this);

            // Unity stops this object's coroutines on disable; clear their handles so the next
            // IsBelonging starts generation again.
            ResetGeneratedRemoteRangeConnection();

            // Listeners run while Assigned still holds its old value. Detach afterwards leaves the
            // device unassigned for every handler.
            Detach();
        }

        /// <summary>
        /// Unity calls OnDisable before OnDestroy for an enabled object, so the disable listeners
        /// have already run when this fires.
        /// </summary>
        protected void OnDestroy()
        {
            // Consider OnDestroy like OnDisable due to they are same

            // Invoke any device disconnect events (see ONDisable and ONDestroy events)
            onDestroy?.Invoke(this);

            // Remove delegates
            onDisable = null;
            onDestroy = null;
        }
        /// <summary>
		///		The method that sets assigned property
		/// </summary>
        public void Attach()
        {
            // Only a flag: it records no handler, so every handler reads the same Assigned value.
            Assigned = true;
        }

        /// <summary>
		///		The method that sets assigned property
		/// </summary>
        public void Detach()
        {
            Assigned = false;
        }

        /// <summary>
		///		The method that checks if Controller Device is belongs to Controller Handler
		/// </summary>
        /// <param name="checkController">The <seealso cref="ControllerHandler"/> that will be checked</param>
        public virtual bool IsBelonging(ControllerHandler checkController)
        {
            // Checks run cheapest first: free-use radius, then the relay list, then relay
            // reachability, then the normal radius. Outside the free-use radius, the first call
            // returns false while the relay list is still being built.
            if (validator.IsInMaxDistanceToFreeUse(checkController, this))
            {
                return true;
            }

            if (!CheckremoteRangeConnectionListGeneratedAndStartGenerating())
            {
                return false;
            }
            
            // Returns false before the distance check, so a device within maxDistance but not
            // reachable through relays does not belong.
            if (!GameControllerSecond.Instance.RemoteRangeController.
                CheckIsInRemoteRange(GameControllerSecond.Instance.playerRemoteRangeNeighbours, RemoteRangeConnectionList, out _, true))
            {
                return false;
            }
            
            return validator.IsBelonging(checkController, this);
        }

        private List<int> remoteRangeConnectionIdList = new List<int>();
        private List<IRemoteRange> remoteRangeConnectionList = new List<IRemoteRange>();
        private List<IRemoteRange> remoteRangeConnectionListConditionNotPassed = new List<IRemoteRange>();
        /// <summary>
        /// Grid cell and position captured when generation starts; CheckPositionEnumerator compares
        /// against them.
        /// </summary>
        private StandardCords.Cords positionOnGeneratingRemoteRangeConnectionList;
        private bool remoteRangeConnectionListGenerated;
        private Coroutine generatingRemoteRangeConnectionListCor;
        private Coroutine checkPositionEnumeratorCor;
        private Coroutine checkRemoteRangeConditionEnumeratorCor;

        /// <summary>
        /// Stops all three coroutines and clears the flag, so the next IsBelonging starts a fresh
        /// generation. The old id list stays until that generation replaces it.
        /// </summary>
        public void ResetGeneratedRemoteRangeConnection()
        {
            remoteRangeConnectionListGenerated = false;
            if (checkPositionEnumeratorCor != null)
            {
                StopCoroutine(checkPositionEnumeratorCor);
            }

            checkPositionEnumeratorCor = null;
            if (checkRemoteRangeConditionEnumeratorCor != null)
            {
                StopCoroutine(checkRemoteRangeConditionEnumeratorCor);
            }

            checkRemoteRangeConditionEnumeratorCor = null;
            if (generatingRemoteRangeConnectionListCor != null)
            {
                StopCoroutine(generatingRemoteRangeConnectionListCor);
            }
            
            generatingRemoteRangeConnectionListCor = null;
        }

        /// <summary>
        /// Returns true only once a list exists. Each watcher runs once and clears its handle, so
        /// the next call after it finishes starts it again; rechecks happen only as often as this
        /// method is called. While generation is pending, this returns false without starting a
        /// second one.
        /// </summary>
        public bool CheckremoteRangeConnectionListGeneratedAndStartGenerating()
        {
            var cords = StandardCords.GetCordsPosition(transform.position, false);
            if (remoteRangeConnectionListGenerated)
            {
                if (checkPositionEnumeratorCor == null)
                {
                    checkPositionEnumeratorCor = StartCoroutine(CheckPositionEnumerator());
                }

                if (checkRemoteRangeConditionEnumeratorCor == null)
                {
                    checkRemoteRangeConditionEnumeratorCor = StartCoroutine(CheckRemoteRangeConditionEnumerator());
                }
                
                return true;
            }
            if (generatingRemoteRangeConnectionListCor == null)
            {
                positionOnGeneratingRemoteRangeConnectionList = cords;
                remoteRangeConnectionListGenerated = false;
                generatingRemoteRangeConnectionListCor = StartCoroutine(GenerateRemoteRangeConnectionList());
            }
            
            return false;
        }

        private IEnumerator CheckPositionEnumerator()
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(CHECK_CONDITION_TIME_MIN, CHECK_CONDITION_TIME_MAX));
            var cords = StandardCords.GetCordsPosition(transform.position, false);
            // The list goes stale when the grid cell changes, or when the Vector2_XZ projections
            // of the captured and current positions are 1 or more apart.
            if (positionOnGeneratingRemoteRangeConnectionList.x != cords.x ||
                positionOnGeneratingRemoteRangeConnectionList.y != cords.y ||
                Vector2.Distance(positionOnGeneratingRemoteRangeConnectionList.position.Vector2_XZ(),
                    cords.position.Vector2_XZ()) >= 1)
            {
                remoteRangeConnectionListGenerated = false;
            }

            checkPositionEnumeratorCor = null;
        }

        private IEnumerator CheckRemoteRangeConditionEnumerator()
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(CHECK_CONDITION_TIME_MIN, CHECK_CONDITION_TIME_MAX));
            // A false result marks the list stale, and the next IsBelonging call regenerates it.
            if (!GameControllerSecond.Instance.RemoteRangeController.CheckRemoteRangeObjectsIdNotNeedsRegenerate(
                    remoteRangeConnectionList, remoteRangeConnectionListConditionNotPassed))
            {
                remoteRangeConnectionListGenerated = false;
            }

            checkRemoteRangeConditionEnumeratorCor = null;
        }
        
        private IEnumerator GenerateRemoteRangeConnectionList()
        {
            // Because of this delay, IsBelonging returns false at least once. The flag is set only
            // after the lists are refilled in the same step, so a half-filled list is never
            // reported as ready.
            yield return new WaitForSeconds(UnityEngine.Random.Range(CHECK_CONDITION_TIME_MIN, CHECK_CONDITION_TIME_MAX));
            remoteRangeConnectionIdList.Clear();
            GameControllerSecond.Instance.RemoteRangeController.GetRemoteRangeObjectConnectionList(
                transform.position,
                ref remoteRangeConnectionList,
                ref remoteRangeConnectionListConditionNotPassed,
                ref remoteRangeConnectionIdList,
                true);
            remoteRangeConnectionListGenerated = true;
            // Clearing the handle lets a later reset or invalidation start a new generation.
            generatingRemoteRangeConnectionListCor = null;
        }
    }
}
