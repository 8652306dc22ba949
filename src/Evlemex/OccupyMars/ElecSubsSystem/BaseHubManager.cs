/*
 * Hub component of a device in the electricity and substance network. It owns the device's
 * sockets, records which drag cable sits in each socket, and rewires the device graph whenever a
 * cable is plugged or unplugged. PlugIn is the entry point: it updates the socket table and the
 * socket visuals, then routes to one of three handlers depending on whether this hub feeds a
 * section directly, belongs to an ordinary device, or belongs to a switch. Each handler checks the
 * cable's far end, lets subclass hooks validate and record the links, then clears section flags
 * and reruns updateMethod on every affected unit. searchInHub and searchOneCable walk across
 * cables and through section-less devices to collect the units they reach, scaling a distribution
 * factor as they go. Optionally the hub cuts all its cables once it moves more than 0.3 units from
 * where its first cable was plugged, while ignoring world shifts reported by WorldShifter.
 */
using System.Collections.Generic;
using LeTai.Asset.TranslucentImage;
using UltimateSurvival;
using UnityEngine;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UltimateSurvival.Building;
using MapMagic;
using Evlemex.OpenCoop;

using Evlemex.OccupyMars.ElecSubsSystem.UI;

using UnityEngine.Events;

namespace Evlemex.OccupyMars.ElecSubsSystem
{
    /// <summary>
    /// The five type parameters constrain one another, so cables, devices, sections, hubs and
    /// switches of one network family only refer to each other. HubType is the concrete subclass
    /// itself, which lets searches return and recurse into hubs of the same concrete type.
    /// </summary>
    public abstract class BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType> : MonoBehaviour where DragCableType : DragCable<DragCableType, HubType, DeviceType, SectionType, ContainerType> where DeviceType : BaseSingleDevice<DeviceType, SectionType, DragCableType, HubType, ContainerType> where SectionType : BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType> where HubType : BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType> where ContainerType : BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType>
    {
        /// <summary>
        /// Sockets gathered in Awake. A socket's index in this list is its slot in
        /// pluggedDragCable, and it is the socket id that is passed into searches and connection
        /// records.
        /// </summary>
        public List<Socket> sockets = new List<Socket>();
        /// <summary>
        /// Plug visuals gathered in Awake. searchInHub and searchOneCable read plugs[a] with the
        /// same index a as pluggedDragCable, so the a-th plug is treated as belonging to the a-th
        /// socket.
        /// </summary>
        public List<BasePlugSocket> plugs = new List<BasePlugSocket>();

        /// <summary>
        /// One entry per socket, null while the socket is empty. Awake sizes the list to
        /// sockets.Count, and ChangePlugTab only overwrites entries, so the list keeps the same
        /// length as sockets.
        /// </summary>
        public List<DragCableType> pluggedDragCable = new List<DragCableType>();

        [SerializeField]
        public ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> currentDevice;
        public GameObject currentDeviceObj;

        /// <summary>
        /// Optional. When it is assigned, Awake takes its IElecSubsConnectionInfoPanel component
        /// into connectionInfoPanel; otherwise the panel stays null.
        /// </summary>
        [SerializeField]
        protected GameObject currentConnectionInfoPanelObj; 

        /// <summary>
        /// When true, Awake subscribes to WorldShifter and Update disconnects every cable once the
        /// hub has drifted away from lastTransform.
        /// </summary>
        public bool disconnectWhenMove;
        /// <summary>
        /// Hub position recorded by PlugIn when a cable goes into an empty hub. onShiftEnd moves it
        /// along with the world, so that a world shift does not count as movement.
        /// </summary>
        protected Vector3 lastTransform;
        /// <summary>
        /// True between the WorldShifter start and end events. Update skips its move check
        /// meanwhile, because the position and lastTransform are out of step until onShiftEnd has
        /// run.
        /// </summary>
        protected bool duringShift;

        /// <summary>
        /// Marks a hub whose cable adds the far device straight into this device's section
        /// (PlugInDoIfAddToSectionHubType), instead of wiring the two devices to each other.
        /// </summary>
        [SerializeField]
        protected bool addToSectionHubType;
        /// <summary>
        /// Whether the device behind this hub may be put into the section of an AddToSectionHubType
        /// hub. Both section-joining checks reject the cable when this is false.
        /// </summary>
        [SerializeField]
        protected bool canBeAddedToSectionHubType;
        public bool AddToSectionHubType { get => addToSectionHubType; }
        public bool CanBeAddedToSectionHubType { get => canBeAddedToSectionHubType; }

        protected IElecSubsConnectionInfoPanel connectionInfoPanel;

        public IElecSubsConnectionInfoPanel ConnectionInfoPanel { get => connectionInfoPanel; set => connectionInfoPanel = value; }

        /// <summary>
        /// Virtual default that reports SubstanceType.Undef.
        /// </summary>
        public virtual SubstanceType getSubstance()
        {
            return SubstanceType.Undef;
        }

        /// <summary>
        /// Virtual setter that does nothing in this base class.
        /// </summary>
        public virtual void setSubstance(SubstanceType value)
        {

        }

        /// <summary>
        /// Hook called by ChangePlugTab after every change to the socket table, with the new
        /// plugged state. It does nothing here.
        /// </summary>
        protected virtual void CallOnPlugedEvent(bool value)
        {

        }

        /// <summary>
        /// currentDeviceObj is dereferenced without a check, so it must be assigned. The child
        /// searches pass true to include inactive objects, so disabled sockets and plugs still get
        /// a slot.
        /// </summary>
        protected void Awake()
        {
            currentDevice = this.currentDeviceObj.GetComponent<ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>>();
            if (this.currentConnectionInfoPanelObj)
            {
                this.connectionInfoPanel = this.currentConnectionInfoPanelObj.GetComponent<IElecSubsConnectionInfoPanel>();
            }
            this.GetComponentsInChildren(true, this.sockets);
            this.GetComponentsInChildren(true, this.plugs);

            // Pads pluggedDragCable with one null per socket, so that it can be indexed by socket
            // position from then on.
            for (int a = 0; a < this.sockets.Count; a++)
            {
                this.pluggedDragCable.Add(null);
            }

            // Only hubs that disconnect on move listen for world shifts. OnDestroy unsubscribes
            // under the same flag, so the flag must not change while the hub exists, or a handler
            // would be left subscribed.
            if (this.disconnectWhenMove)
            {
                WorldShifter.OnWorldShiftedStart += this.onShiftStart;
                WorldShifter.OnWorldShiftedEnd += this.onShiftEnd;
            }
        }

        /// <summary>
        /// Marks that a world shift is in progress, so that Update stops comparing positions until
        /// onShiftEnd.
        /// </summary>
        private void onShiftStart(Vector2 shift) { this.duringShift = true; }
        /// <summary>
        /// The shift is a 2D offset applied to x and z. For example, lastTransform (10,2,5) with
        /// shift (100,-50) becomes (110,2,-45), so a hub carried by the same shift shows no
        /// distance.
        /// </summary>
        private void onShiftEnd(Vector2 shift) {
            this.lastTransform = new Vector3(this.lastTransform.x + shift.x, this.lastTransform.y, this.lastTransform.z + shift.y);
            this.duringShift = false;
        }

        /// <summary>
        /// Virtual default of 0. If it is not overridden, the section-joining paths cap rates at
        /// Mathf.Min(0, initial), which is 0 for any non-negative initial value.
        /// </summary>
        public virtual float GetTargetOutputValue()
        {
            
            return 0;
        }

        /// <summary>
        /// Empty virtual Unity start hook.
        /// </summary>
        protected virtual void Start()
        {
        }

        /// <summary>
        /// Disconnects each plugged cable and then turns it into a pickup through
        /// rollCableAndCreatePickup. Empty slots are skipped.
        /// </summary>
        public void OnManualDestroyHub()
        {
            for (int a = 0; a < this.pluggedDragCable.Count; a++)
            {
                if (this.pluggedDragCable[a] != null)
                {
                    DragCableType cable = this.pluggedDragCable[a];
                    cable.disconnectAutomatically();
                    cable.rollCableAndCreatePickup();
                }
            }
        }

        /// <summary>
        /// Runs every frame, and only while disconnectWhenMove is set and no shift is in progress.
        /// For example, lastTransform (0,0,0) and position (0.2,0,0.25) give a distance of about
        /// 0.32, which is above 0.3, so every cable is disconnected.
        /// </summary>
        private void Update()
        {
            if (this.disconnectWhenMove && !this.duringShift)
            {
                if ((this.transform.position - this.lastTransform).magnitude > 0.3f)
                {
                    this.DisconnectAllCables();
                }
            }
        }

        /// <summary>
        /// Mirrors the subscription in Awake under the same flag, so that WorldShifter keeps no
        /// handler of a destroyed hub.
        /// </summary>
        private void OnDestroy()
        {
            if (this.disconnectWhenMove)
            {
                WorldShifter.OnWorldShiftedStart -= this.onShiftStart;
                WorldShifter.OnWorldShiftedEnd -= this.onShiftEnd;
            }
        }


        /// <summary>
        /// Asks each plugged cable to disconnect itself. Unlike OnManualDestroyHub, the cables are
        /// not turned into pickups.
        /// </summary>
        public void DisconnectAllCables()
        {
            for (int a = 0; a < this.pluggedDragCable.Count; a++)
            {
                if (this.pluggedDragCable[a] != null)
                {
                    this.pluggedDragCable[a].disconnectAutomatically();
                }
            }
        }

        /// <summary>
        /// socket must be one of this hub's sockets. Otherwise IndexOf returns -1 and the list
        /// indexer throws.
        /// </summary>
        protected void ChangePlugTab(Socket socket, DragCableType cable, bool pluged)
        {
            if (pluged)
            {
                this.pluggedDragCable[this.sockets.IndexOf(socket)] = cable;
            }
            else
            {
                this.pluggedDragCable[this.sockets.IndexOf(socket)] = null;
            }
            // if unpluged set cable to null; if pluged set cable to cable
            this.CallOnPlugedEvent(pluged);
        }

        /// <summary>
        /// Only a plug is validated; an unplug returns true at once. The far end (secondDragCable)
        /// goes through the subclass's in-to-out rule first and its loop rule second. Either one
        /// failing returns false, and the rule may also clear pluged through the ref parameter.
        /// </summary>
        protected bool PlugInDoIfSwitchConnectingCondition(DragCableType cable, ref bool pluged, bool checkLoop, bool checkInToOut, ElecSubsUnitInOut.InOrOut direction)
        {
            if (pluged)
            {
                DragCableType thisCable = cable.secondDragCable;

                if (!this.PlugInDoIfSwitchCheckInToOutCondition(thisCable, ref pluged, checkLoop, checkInToOut, direction))
                {
                    return false;
                }

                if (!this.PlugInDoIfSwitchCheckLoopCondition(thisCable, ref pluged, checkLoop, checkInToOut, direction))
                {
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Subclass rules applied to the far cable end. A false result makes PlugIn treat the cable
        /// as refused and undo the plug.
        /// </summary>
        protected abstract bool PlugInDoIfSwitchCheckInToOutCondition(DragCableType secondDragCable, ref bool pluged, bool checkLoop, bool checkInToOut, ElecSubsUnitInOut.InOrOut direction);
        protected abstract bool PlugInDoIfSwitchCheckLoopCondition(DragCableType secondDragCable, ref bool pluged, bool checkLoop, bool checkInToOut, ElecSubsUnitInOut.InOrOut direction);

        public bool PlugInDoIfSwitch(DragCableType cable, ref bool pluged, bool checkLoop, bool checkInToOut, Socket socket, bool calculateGain, SubstanceType actualSubstance, bool setDevicesConnection = true)
        {
            ElecSubsUnitInOut.InOrOut direction;
            // The direction is Out when this hub is the inHub of the device that owns the cable's
            // connected hub, and In otherwise. For example, a cable plugged into a switch's input
            // hub searches with Out.
            if (cable.connectedHub.currentDevice.inHub == this)
            {
                direction = ElecSubsUnitInOut.InOrOut.Out;
            }
            else
            {
                direction = ElecSubsUnitInOut.InOrOut.In;
            }

            // On a refused plug nothing below runs, and PlugIn undoes the socket table entry.
            if (!this.PlugInDoIfSwitchConnectingCondition(cable, ref pluged, checkLoop, checkInToOut, direction))
            {
                return false;
            }

            // With setDevicesConnection false only the checks run, and the device graph is left
            // unchanged.
            if (setDevicesConnection)
            {
                List<ElecSubsUnitInOut> unitsConn;
                List<ElecSubsUnitInOut> unitsConnHub;

                // unitsConn holds the units reached through the cable, and unitsConnHub holds the
                // units on the switch's other side. The subclass then links or unlinks all of them
                // according to pluged.
                this.PlugInDoIfSwitchSearch(out unitsConn, out unitsConnHub, direction, cable, socket, pluged, actualSubstance);

                this.PlugInDoIfSwitchConnecting(cable, ref pluged, direction, unitsConn, unitsConnHub);

                //artificial, for preventing problems by setting sections changed in GainCalculation hour, 
                //when section after disconnecting isnt destroyed first then it can cause problems because
                //this section is the only part in the network, and so the algorithm flood the section network
                //with groins and cause problems to the true sections on network
                if (calculateGain)
                {
                    // Every flag is cleared before any updateMethod runs, so the first unit
                    // updated already sees every touched section, including this device's own
                    // section, as cleared.
                    for (int a = 0; a < unitsConn.Count; a++)
                    {
                        if (unitsConn[a].unit.unit.getSection() != null)
                        {
                            unitsConn[a].unit.unit.getSection().wasInsectedInHour = false;
                        }
                    }
                    for (int a = 0; a < unitsConnHub.Count; a++)
                    {
                        if (unitsConnHub[a].unit.unit.getSection() != null)
                        {
                            unitsConnHub[a].unit.unit.getSection().wasInsectedInHour = false;
                        }
                    }

                    if (currentDevice.getSection() != null)
                    {
                        currentDevice.getSection().wasInsectedInHour = false;
                    }

                    // The update order is: units beyond the cable, then units on the switch's far
                    // side, then the switch itself.
                    for (int a = 0; a < unitsConn.Count; a++)
                    {
                        unitsConn[a].unit.unit.updateMethod(true);
                    }

                    for (int a = 0; a < unitsConnHub.Count; a++)
                    {
                        unitsConnHub[a].unit.unit.updateMethod(true);
                    }

                    this.currentDevice.updateMethod(true);
                }
            }
            // Also returns true for a completed unplug. False comes only from a failed check.
            return true;
        }

        /// <summary>
        /// Subclass step that records or removes the connections between the switch, unitsConn and
        /// unitsConnHub according to pluged and direction.
        /// </summary>
        protected abstract void PlugInDoIfSwitchConnecting(DragCableType cable, ref bool pluged, ElecSubsUnitInOut.InOrOut direction, List<ElecSubsUnitInOut> unitsConn, List<ElecSubsUnitInOut> unitsConnHub);

        /// <summary>
        /// Derives the two directions and the socket id that the device handlers share, and raises
        /// the connect or disconnect game event for the building. thisHubDirection is always the
        /// opposite of direction.
        /// </summary>
        protected void PlugInDoIfDeviceInit(DragCableType cable, Socket socket, out SectionType thisSection, out ElecSubsUnitInOut.InOrOut direction, out ElecSubsUnitInOut.InOrOut thisHubDirection, out int fromSocketId, bool pluged, SubstanceType actualSubstance)
        {
            thisSection = this.currentDevice.getSection();
            // If this hub is the device's inHub, the far side is searched Out and this hub counts
            // as In; otherwise it is the reverse. fromSocketId is the index of socket in the
            // cable's connected hub in both branches.
            if (cable.connectedHub.currentDevice.inHub == this)
            {
                direction = ElecSubsUnitInOut.InOrOut.Out;
                thisHubDirection = ElecSubsUnitInOut.InOrOut.In;
                fromSocketId = cable.connectedHub.sockets.IndexOf(socket);
            }
            else
            {
                direction = ElecSubsUnitInOut.InOrOut.In;
                thisHubDirection = ElecSubsUnitInOut.InOrOut.Out;
                fromSocketId = cable.connectedHub.sockets.IndexOf(socket);
            }

            // Game events are raised only while DataManager.isLoadData is false.
            if (!DataManager.isLoadData)
            {
                // The BuildingPiece is looked up on the device first and then on its parents. If
                // none is found, no event is raised.
                BuildingPiece parentPiece = this.currentDevice.GetComponent<BuildingPiece>();

                if (parentPiece == null)
                {
                    parentPiece = this.currentDevice.GetComponentInParent<BuildingPiece>();
                }

                if (parentPiece)
                {
                    // Out means the cable went into the input side, so the IN events are used; In
                    // maps to the OUT events. pluged picks connect or disconnect.
                    if (direction == ElecSubsUnitInOut.InOrOut.Out)
                    {
                        if (pluged)
                        {
                            MonoSingleton<GameEvents>.Instance.CallOnConnectedIN(parentPiece, actualSubstance);
                        }
                        else
                        {
                            MonoSingleton<GameEvents>.Instance.CallOnDisconnectedIN(parentPiece, actualSubstance);
                        }
                    }
                    else
                    {
                        if (pluged)
                        {
                            MonoSingleton<GameEvents>.Instance.CallOnConnectedOUT(parentPiece, actualSubstance);
                        }
                        else
                        {
                            MonoSingleton<GameEvents>.Instance.CallOnDisconnectedOUT(parentPiece, actualSubstance);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validation shared by both device handlers, and it runs only for a plug. The far end
        /// first passes the subclass's in-to-out rule, and then must not lead back to this same
        /// device.
        /// </summary>
        protected bool PlugInDoIfDeviceConnectingCondition(DragCableType cable, ref bool pluged, bool checkLoop, bool checkInToOut)
        {
            if (pluged)
            {
                DragCableType thisCable = cable.secondDragCable;

                if (!this.PlugInDoIfDeviceCheckInToOutCondition(thisCable, ref pluged, checkInToOut))
                {
                    return false;
                }

                //Prevents unconecting cable by user when conected to other cable (bypass)
                if (thisCable.connectedHub && thisCable.connectedHub.currentDevice == this.currentDevice)
                {
                    // Clearing pluged makes PlugIn handle the attempt like an unplug: it restores
                    // the socket tag, clears the slot, turns the light red and disconnects the
                    // cable.
                    pluged = false;
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Subclass in-to-out rule for device hubs. It receives the far cable end and may clear
        /// pluged.
        /// </summary>
        protected abstract bool PlugInDoIfDeviceCheckInToOutCondition(DragCableType secondDragCable, ref bool pluged, bool checkInToOut);

        /// <summary>
        /// Handler for hubs of ordinary devices. A cable whose far end hangs free passes at once,
        /// with nothing wired and no event raised. Otherwise the section compatibility check and
        /// the device checks run before any wiring.
        /// </summary>
        protected bool PlugInDoIfDevice(DragCableType cable, ref bool pluged, bool checkLoop, bool checkInToOut, Socket socket, SubstanceType newSubstance, bool setDevicesConnection = true)
        {
            if (cable.secondDragCable.connectedHub == null)
            {
                return true;
            }

            // A far hub that adds devices to its section accepts only devices whose hub allows it.
            // For example, a far AddToSectionHubType of true with this CanBeAddedToSectionHubType
            // false refuses the plug.
            if (cable.secondDragCable.connectedHub.AddToSectionHubType && !cable.connectedHub.CanBeAddedToSectionHubType)
            {
                pluged = false;
                return false;
            }

            if (!this.PlugInDoIfDeviceConnectingCondition(cable, ref pluged, checkLoop, checkInToOut))
            {
                return false;
            }

            if (setDevicesConnection)
            {
                SectionType thisSection;
                ElecSubsUnitInOut.InOrOut direction;
                ElecSubsUnitInOut.InOrOut thisHubDirection;
                int fromSocketId;

                this.PlugInDoIfDeviceInit(cable, socket, out thisSection, out direction, out thisHubDirection, out fromSocketId, pluged, newSubstance);

                // A subclass override that returns true takes over the rest of the connection; the
                // default returns false.
                if (this.PlugInDoIfDeviceCheckComboHubCondition(cable, ref pluged, ref direction, ref thisHubDirection, fromSocketId))
                {
                    return true;
                }

                // A far hub of the AddToSectionHubType kind gets this device added to its section,
                // instead of the device-to-device wiring done by PlugInDoIfDeviceStandardDevice.
                if (cable.secondDragCable.connectedHub != null && cable.secondDragCable.connectedHub.AddToSectionHubType)
                {
                    this.PlugInDoIfDeviceAddToSectionHubType(cable, ref pluged);
                }
                else
                {
                    this.PlugInDoIfDeviceStandardDevice(cable, ref pluged, newSubstance, thisSection, direction, fromSocketId, thisHubDirection);
                }
            }
            return true;
        }

        /// <summary>
        /// Puts this end's device into the far device's section, or takes it out. On a plug, while
        /// not loading and while the device's store is not full, its day and night per-hour values
        /// are capped at the far hub's target output. For example, target 5 with initial day 8 and
        /// night 3 gives 5 and 3. On an unplug, a store that is not full gets its initial values
        /// back. A full store keeps its current values in both cases.
        /// </summary>
        protected void PlugInDoIfDeviceAddToSectionHubType(DragCableType cable, ref bool pluged)
        {
            SectionType section = cable.secondDragCable.connectedHub.currentDevice.getSection();
            if (pluged)
            {
                if (!DataManager.isLoadData && (cable.connectedHub.currentDevice as DeviceType).getActualStore() != (cable.connectedHub.currentDevice as DeviceType).getMaxStore())
                {
                    float maxValueTicking = cable.secondDragCable.connectedHub.GetTargetOutputValue();

                    (cable.connectedHub.currentDevice as DeviceType).SetValuePerHourDay(Mathf.Min(maxValueTicking, (cable.connectedHub.currentDevice as DeviceType).GetInitialValuePerHourDay()));

                    (cable.connectedHub.currentDevice as DeviceType).SetValuePerHourNight(Mathf.Min(maxValueTicking, (cable.connectedHub.currentDevice as DeviceType).GetInitialValuePerHourNight()));
                }
                // The device is added to the section even when its rates were not capped, for
                // example during loading or with a full store.
                section.AddToSection(cable.connectedHub.currentDevice as DeviceType);
            }
            else
            {
                section.RemoveFromSection(cable.connectedHub.currentDevice as DeviceType);
                if ((cable.connectedHub.currentDevice as DeviceType).getActualStore() != (cable.connectedHub.currentDevice as DeviceType).getMaxStore())
                {
                    (cable.connectedHub.currentDevice as DeviceType).SetValuePerHourDay((cable.connectedHub.currentDevice as DeviceType).GetInitialValuePerHourDay());

                    (cable.connectedHub.currentDevice as DeviceType).SetValuePerHourNight((cable.connectedHub.currentDevice as DeviceType).GetInitialValuePerHourNight());
                }
            }
            // The section flag is cleared before the updates run. The far device is always
            // updated, and this device only on an unplug.
            section.wasInsectedInHour = false;
            cable.secondDragCable.connectedHub.currentDevice.updateMethod(true);
            if (!pluged)
            {
                this.currentDevice.updateMethod(true);
            }
        }

        /// <summary>
        /// Searches from the far end with distribution 1, lets the subclass record or remove the
        /// links, then clears the section flags and updates every found unit and finally this
        /// device.
        /// </summary>
        protected void PlugInDoIfDeviceStandardDevice(DragCableType cable, ref bool pluged, SubstanceType newSubstance, SectionType thisSection, ElecSubsUnitInOut.InOrOut direction, int fromSocketId, ElecSubsUnitInOut.InOrOut thisHubDirection)
        {
            List<ElecSubsUnitInOut> unitsConn = searchOneCable(cable, 1, direction, fromSocketId, newSubstance);

            this.PlugInDoIfDeviceConnecting(cable, ref pluged, thisSection, direction, thisHubDirection, fromSocketId, unitsConn, newSubstance);

            //artificial, for preventing problems by setting sections changed in GainCalculation hour, 
            //when section after disconnecting isnt destroyed first then it can cause problems because
            //this section is the only part in the network, and so the algorithm flood the section network
            //with groins and cause problems to the true sections on network
            for (int a = 0; a < unitsConn.Count; a++)
            {
                if (unitsConn[a].unit.unit.getSection() != null)
                {
                    unitsConn[a].unit.unit.getSection().wasInsectedInHour = false;
                }
            }

            if (thisSection != null)
            {
                thisSection.wasInsectedInHour = false;
            }

            for (int a = 0; a < unitsConn.Count; a++)
            {
                unitsConn[a].unit.unit.updateMethod(true);
            }

            this.currentDevice.updateMethod(true);
        }

        /// <summary>
        /// Subclass step that links or unlinks this device and the found units, using the
        /// directions and the socket id from PlugInDoIfDeviceInit.
        /// </summary>
        protected abstract void PlugInDoIfDeviceConnecting(DragCableType cable, ref bool pluged, SectionType thisSection, ElecSubsUnitInOut.InOrOut direction, ElecSubsUnitInOut.InOrOut thisHubDirection, int fromSocketId, List<ElecSubsUnitInOut> unitsConn, SubstanceType newSubstance);

        /// <summary>
        /// Default false. Called after PlugInDoIfDeviceInit has raised its event. The directions
        /// are passed by ref, so an override that returns false can still change what the later
        /// wiring uses. Returning true skips all the wiring.
        /// </summary>
        protected virtual bool PlugInDoIfDeviceCheckComboHubCondition(DragCableType cable, ref bool pluged, ref ElecSubsUnitInOut.InOrOut direction, ref ElecSubsUnitInOut.InOrOut thisHubDirection, int fromSocketId)
        {
            return false;
        }

        /// <summary>
        /// Handler for hubs with AddToSectionHubType set. It mirrors
        /// PlugInDoIfDeviceAddToSectionHubType with the roles swapped: the far device is put into
        /// this device's section, and its rates are capped with this hub's GetTargetOutputValue.
        /// </summary>
        protected bool PlugInDoIfAddToSectionHubType(DragCableType cable, ref bool pluged, bool checkLoop, bool checkInToOut, Socket socket, SubstanceType newSubstance, bool setDevicesConnection = true)
        {
            if (cable.secondDragCable.connectedHub == null)
            {
                return true;
            }

            // Every far hub must allow section membership; otherwise the plug is refused.
            if (!cable.secondDragCable.connectedHub.CanBeAddedToSectionHubType)
            {
                pluged = false;
                return false;
            }

            if (!this.PlugInDoIfDeviceConnectingCondition(cable, ref pluged, checkLoop, checkInToOut))
            {
                return false;
            }

            if (setDevicesConnection)
            {
                SectionType thisSection;
                ElecSubsUnitInOut.InOrOut direction;
                ElecSubsUnitInOut.InOrOut thisHubDirection;
                int fromSocketId;

                this.PlugInDoIfDeviceInit(cable, socket, out thisSection, out direction, out thisHubDirection, out fromSocketId, pluged, newSubstance);

                if (this.PlugInDoIfDeviceCheckComboHubCondition(cable, ref pluged, ref direction, ref thisHubDirection, fromSocketId))
                {
                    return true;
                }

                if (pluged)
                {
                    // The cap uses this hub's target output. For example, a target of 4 with far
                    // initial day 6 and night 2 sets 4 and 2, and only while not loading and while
                    // the far store is not full.
                    if (!DataManager.isLoadData && (cable.secondDragCable.connectedHub.currentDevice as DeviceType).getActualStore() != (cable.secondDragCable.connectedHub.currentDevice as DeviceType).getMaxStore())
                    {
                        float maxValueTicking = this.GetTargetOutputValue();

                        (cable.secondDragCable.connectedHub.currentDevice as DeviceType).SetValuePerHourDay(Mathf.Min(maxValueTicking, (cable.secondDragCable.connectedHub.currentDevice as DeviceType).GetInitialValuePerHourDay()));

                        (cable.secondDragCable.connectedHub.currentDevice as DeviceType).SetValuePerHourNight(Mathf.Min(maxValueTicking, (cable.secondDragCable.connectedHub.currentDevice as DeviceType).GetInitialValuePerHourNight()));
                    }
                    // thisSection comes from PlugInDoIfDeviceInit, so this device's section is
                    // what the far device joins or leaves.
                    thisSection.AddToSection(cable.secondDragCable.connectedHub.currentDevice as DeviceType);
                }
                else
                {
                    thisSection.RemoveFromSection(cable.secondDragCable.connectedHub.currentDevice as DeviceType);
                    if ((cable.secondDragCable.connectedHub.currentDevice as DeviceType).getActualStore() != (cable.secondDragCable.connectedHub.currentDevice as DeviceType).getMaxStore())
                    {
                        (cable.secondDragCable.connectedHub.currentDevice as DeviceType).SetValuePerHourDay((cable.secondDragCable.connectedHub.currentDevice as DeviceType).GetInitialValuePerHourDay());

                        (cable.secondDragCable.connectedHub.currentDevice as DeviceType).SetValuePerHourNight((cable.secondDragCable.connectedHub.currentDevice as DeviceType).GetInitialValuePerHourNight());
                    }
                }

                thisSection.wasInsectedInHour = false;

                // This device is always updated, and the far device only on an unplug, which is
                // the reverse of PlugInDoIfDeviceAddToSectionHubType.
                this.currentDevice.updateMethod(true);

                if (!pluged)
                {
                    cable.secondDragCable.connectedHub.currentDevice.updateMethod(true);
                }

            }
            return true;
        }
        

        /// <param name="setDevicesConnection">Sets the devices (if .inHub = true this device is incondcting,
        /// otherwise it is outconducting) </param>
        public void PlugIn(Socket socket, Color lightColor, DragCableType cable, bool pluged, SubstanceType actualSubstance, bool setDevicesConnection = true, bool changeCableConnection = true)
        {
            // Entry point for plugging and unplugging. The chosen handler may clear pluged when it
            // refuses the connection, and the code after the handler works from that final value.
            bool addedNew = false;
            bool legalCable;
            if (pluged)
            {

                // The search runs before the table is changed, so the position is recorded only
                // when the hub had no cable yet. That position becomes the reference for the 0.3
                // move limit in Update.
                foreach (var dragCable in this.pluggedDragCable)
                {
                    if (dragCable != null)
                    {
                        addedNew = true;
                        break;
                    }
                }
                if (!addedNew)
                {
                    this.lastTransform = this.transform.position;
                }
            }
            
            // With changeCableConnection false, the socket table, tag and light are left untouched
            // and only the network handlers run. Otherwise the slot is written, and the socket is
            // tagged DragableObject.disabledTag when occupied or enabledTag when free.
            if (changeCableConnection)
            {
                this.ChangePlugTab(socket, cable, pluged);

                socket.tag = pluged ? DragableObject.disabledTag : DragableObject.enabledTag;

                // The light is the BasePlugSocket found under the socket's parent, not the entry
                // of plugs at the same index.
                socket.transform.parent.GetComponentInChildren<BasePlugSocket>().changeEmission(lightColor, pluged);
            }

            // Handlers are tried in this order: AddToSectionHubType first, then ordinary devices,
            // then switches. Only the switch path passes checkLoop and calculateGain as true.
            if (this.AddToSectionHubType)
            {
                legalCable = this.PlugInDoIfAddToSectionHubType(cable, ref pluged, false, true, socket, actualSubstance, setDevicesConnection);
            }
            else if (!this.currentDevice.isSwitch())
            {
                legalCable = this.PlugInDoIfDevice(cable, ref pluged, false, true, socket, actualSubstance, setDevicesConnection);
            }
            else
            {
                legalCable = this.PlugInDoIfSwitch(cable, ref pluged, true, true, socket, true, actualSubstance, setDevicesConnection);
            }

            // Runs for a normal unplug and also for a refused plug, whose pluged was cleared. A
            // refused plug writes the slot, clears it again, turns the light red and plays the
            // particle.
            if (!pluged & changeCableConnection)
            {
                socket.tag = "Plugable";
                BasePlugSocket plugSocket = socket.transform.parent.GetComponentInChildren<BasePlugSocket>();
                // Only a refused cable is cleared here; a normal unplug already cleared its slot
                // through the ChangePlugTab call above.
                if (!legalCable)
                {
                    ChangePlugTab(socket, cable, pluged);

                    plugSocket.changeEmission(Color.red, pluged);
                }
                PlayParticleOnUnplugPlugIn(plugSocket, cable);
            }

            // A refused cable is told to disconnect itself. The plug sound plays in every case.
            if (!legalCable)
            {
                cable.disconnectAutomaticallyOnPlugIn();
            }

            this.PlayPlugInSound();
        }

        /// <summary>
        /// Subclass sound played at the end of every PlugIn call.
        /// </summary>
        public abstract void PlayPlugInSound();

        /// <summary>
        /// Empty virtual hook that PlugIn calls after an unplug or a refused plug.
        /// </summary>
        public virtual void PlayParticleOnUnplugPlugIn(BasePlugSocket plugSocket, DragCableType cable)
        {
        }

        /// <summary>
        /// Depth-first walk from pwContFrom along the given side. For each cable on that side's hub
        /// whose far end is plugged, it recurses on the far device. It returns false as soon as
        /// pwContTo is reached and true when every path ends. For example, with A.outHub wired to B
        /// and B.outHub to C, checkIfNoLoop(A, C, Out) recurses to B and then to C, where from
        /// equals to, so false comes back up.
        /// </summary>
        public virtual bool checkIfNoLoop(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> pwContFrom, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> pwContTo, ElecSubsUnitInOut.InOrOut direction)
        {
            if (pwContFrom == pwContTo)
            {
                return false;
            }
            HubType hubPlacement;
            if (direction == ElecSubsUnitInOut.InOrOut.In)
            {
                hubPlacement = pwContFrom.inHub;
            }
            else
            {
                hubPlacement = pwContFrom.outHub;
            }

            // A device with no hub on the searched side ends this path without finding pwContTo.
            if (hubPlacement == null)
            {
                return true;
            }

            foreach (DragCableType cable in hubPlacement.pluggedDragCable)
            {
                if (cable != null && cable.secondDragCable.connectedHub != null)
                {
                    if (!this.checkIfNoLoop(cable.secondDragCable.connectedHub.currentDevice, pwContTo, direction))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Each AddOrRemove helper only dispatches on pluged. The remove path builds a
        /// ConnectingWith from the same arguments as the matching add path.
        /// </summary>
        protected void AddOrRemoveConnectingDeviceToCalculate(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> firstDevice, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> secondDevice, float distrubution, int socketID, bool pluged)
        {
            if (pluged)
            {
                this.AddConnectingDeviceToCalculate(firstDevice, secondDevice, distrubution, socketID);
            }
            else
            {
                this.RemoveConnectingDeviceToCalculate(firstDevice, secondDevice, distrubution, socketID);
            }
        }

        /// <summary>
        /// These calculate records are one-sided: only firstDevice gets an entry, and its direction
        /// is always ToCalcInput.
        /// </summary>
        protected void AddConnectingDeviceToCalculate(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> firstDevice, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> secondDevice, float distrubution, int socketID)
        {
            firstDevice.AddConnectingWith(new ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith(secondDevice, distrubution, ElecSubsUnitInOut.InOrOut.ToCalcInput, socketID));
        }

        protected void RemoveConnectingDeviceToCalculate(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> firstDevice, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> secondDevice, float distrubution, int socketID)
        {
            firstDevice.removeConnectingWith(new ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith(secondDevice, distrubution, ElecSubsUnitInOut.InOrOut.ToCalcInput, socketID));
        }

        protected void AddOrRemoveConnectingSectionToCalculate(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> firstDevice, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> secondDevice, float distrubution, int socketID, bool pluged)
        {
            if (pluged)
            {
                this.AddConnectingSectionToCalculate(firstDevice, secondDevice, distrubution, socketID);
            }
            else
            {
                this.RemoveConnectingSectionToCalculate(firstDevice, secondDevice, distrubution, socketID);
            }
        }

        /// <summary>
        /// Same as AddConnectingDeviceToCalculate, but the record goes into firstDevice's section
        /// links.
        /// </summary>
        protected void AddConnectingSectionToCalculate(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> firstDevice, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> secondDevice, float distrubution, int socketID)
        {
            firstDevice.AddConnectingWithSection(new ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith(secondDevice, distrubution, ElecSubsUnitInOut.InOrOut.ToCalcInput, socketID));
        }

        protected void RemoveConnectingSectionToCalculate(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> firstDevice, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> secondDevice, float distrubution, int socketID)
        {
            firstDevice.RemoveConnectingWithSection(new ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith(secondDevice, distrubution, ElecSubsUnitInOut.InOrOut.ToCalcInput, socketID));
        }

        protected void AddOrRemoveConnectingDeviceToDevice(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> firstDevice, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> secondDevice, float distrubution, ElecSubsUnitInOut.InOrOut firstDeviceDirection, int firstDeviceSocketID, ElecSubsUnitInOut.InOrOut secondDeviceDirection, int secondDeviceSocketID, bool pluged)
        {
            if (pluged)
            {
                this.AddConnectingDeviceToDevice(firstDevice, secondDevice, distrubution, firstDeviceDirection, firstDeviceSocketID, secondDeviceDirection, secondDeviceSocketID);
            }
            else
            {
                RemoveConnectingDeviceToDevice(firstDevice, secondDevice, distrubution, firstDeviceDirection, firstDeviceSocketID, secondDeviceDirection, secondDeviceSocketID);
            }
        }

        /// <summary>
        /// Device-to-device links are stored on both devices. Each record points at the other
        /// device, with its own direction and socket id and the same distribution.
        /// </summary>
        protected void AddConnectingDeviceToDevice(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> firstDevice, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> secondDevice, float distrubution, ElecSubsUnitInOut.InOrOut firstDeviceDirection, int firstDeviceSocketID, ElecSubsUnitInOut.InOrOut secondDeviceDirection, int secondDeviceSocketID)
        {
            firstDevice.AddConnectingWith(new ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith(secondDevice, distrubution, firstDeviceDirection, firstDeviceSocketID));

            secondDevice.AddConnectingWith(new ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith(firstDevice, distrubution, secondDeviceDirection, secondDeviceSocketID));
        }

        protected void RemoveConnectingDeviceToDevice(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> firstDevice, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> secondDevice, float distrubution, ElecSubsUnitInOut.InOrOut firstDeviceDirection, int firstDeviceSocketID, ElecSubsUnitInOut.InOrOut secondDeviceDirection, int secondDeviceSocketID)
        {
            firstDevice.removeConnectingWith(new ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith(secondDevice, distrubution, firstDeviceDirection, firstDeviceSocketID));

            secondDevice.removeConnectingWith(new ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith(firstDevice, distrubution, secondDeviceDirection, secondDeviceSocketID));
        }

        protected void AddOrRemoveConnectingDeviceToSection(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> firstDevice, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> secondSection, float distrubution, ElecSubsUnitInOut.InOrOut firstDeviceDirection, int firstDeviceSocketID, ElecSubsUnitInOut.InOrOut secondSectionDirection, int secondSectionSocketID, bool pluged)
        {
            if (pluged)
            {
                this.AddConnectingDeviceToSection(firstDevice, secondSection, distrubution, firstDeviceDirection, firstDeviceSocketID, secondSectionDirection, secondSectionSocketID);
            }
            else
            {
                this.RemoveConnectingDeviceToSection(firstDevice, secondSection, distrubution, firstDeviceDirection, firstDeviceSocketID, secondSectionDirection, secondSectionSocketID);
            }
        }

        /// <summary>
        /// The device side stores the link among its section links. The section side is reached
        /// through secondSection.getSection(), which also receives the unit itself.
        /// </summary>
        protected void AddConnectingDeviceToSection(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> firstDevice, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> secondSection, float distrubution, ElecSubsUnitInOut.InOrOut firstDeviceDirection, int firstDeviceSocketID, ElecSubsUnitInOut.InOrOut secondSectionDirection, int secondSectionSocketID)
        {
            firstDevice.AddConnectingWithSection(new ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith(secondSection, distrubution, firstDeviceDirection, firstDeviceSocketID));

            secondSection.getSection().AddConnectingWith(new ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith(firstDevice, distrubution, secondSectionDirection, secondSectionSocketID), secondSection);
        }

        protected void RemoveConnectingDeviceToSection(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> firstDevice, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> secondSection, float distrubution, ElecSubsUnitInOut.InOrOut firstDeviceDirection, int firstDeviceSocketID, ElecSubsUnitInOut.InOrOut secondSectionDirection, int secondSectionSocketID)
        {
            firstDevice.RemoveConnectingWithSection(new ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith(secondSection, distrubution, firstDeviceDirection, firstDeviceSocketID));

            secondSection.getSection().RemoveConnectingWith(new ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith(firstDevice, distrubution, secondSectionDirection, secondSectionSocketID), secondSection);
        }

        protected void AddOrRemoveConnectingSectionToSection(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> firstSection, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> secondSection, float distrubution, ElecSubsUnitInOut.InOrOut firstSectionDirection, int firstSectionSocketID, ElecSubsUnitInOut.InOrOut secondSectionDirection, int secondSectionSocketID, bool pluged)
        {
            if (pluged)
            {
                this.AddConnectingSectionToSection(firstSection, secondSection, distrubution, firstSectionDirection, firstSectionSocketID, secondSectionDirection, secondSectionSocketID);
            }
            else
            {
                RemoveConnectingSectionToSection(firstSection, secondSection, distrubution, firstSectionDirection, firstSectionSocketID, secondSectionDirection, secondSectionSocketID);
            }
        }

        /// <summary>
        /// Both ends are sections. Each side's getSection() stores a section link pointing at the
        /// other unit, and passes its own unit along.
        /// </summary>
        protected void AddConnectingSectionToSection(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> firstSection, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> secondSection, float distrubution, ElecSubsUnitInOut.InOrOut firstSectionDirection, int firstSectionSocketID, ElecSubsUnitInOut.InOrOut secondSectionDirection, int secondSectionSocketID)
        {
            firstSection.getSection().AddConnectingWithSection(new ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith(secondSection, distrubution, firstSectionDirection, firstSectionSocketID), firstSection);

            secondSection.getSection().AddConnectingWithSection(new ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith(firstSection, distrubution, secondSectionDirection, secondSectionSocketID), secondSection);
        }

        protected void RemoveConnectingSectionToSection(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> firstSection, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> secondSection, float distrubution, ElecSubsUnitInOut.InOrOut firstSectionDirection, int firstSectionSocketID, ElecSubsUnitInOut.InOrOut secondSectionDirection, int secondSectionSocketID)
        {
            firstSection.getSection().RemoveConnectingWithSection(new ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith(secondSection, distrubution, firstSectionDirection, firstSectionSocketID), firstSection);

            secondSection.getSection().RemoveConnectingWithSection(new ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith(firstSection, distrubution, secondSectionDirection, secondSectionSocketID), secondSection);
        }

        /// <summary>
        /// Collects the units reachable through every plugged socket whose plug allows a
        /// connection. Going In, each socket's result is scaled by the device's distribution for
        /// that socket: distribution 1 with getDistrubution(0) = 0.5 hands 0.5 to the cable in
        /// socket 0. Going Out, the value passes unchanged. fromSocketId is forwarded as given, so
        /// every result keeps the socket where the search started.
        /// </summary>
        public virtual List<ElecSubsUnitInOut> searchInHub(float distribution, ElecSubsUnitInOut.InOrOut direction, int fromSocketId, SubstanceType actualSubstance = SubstanceType.Undef)
        {
            List<ElecSubsUnitInOut> res = new List<ElecSubsUnitInOut>();

            if (direction == ElecSubsUnitInOut.InOrOut.In) // direction IN
            {
                for (int a = 0; a < this.pluggedDragCable.Count; a++)
                {
                    if (this.pluggedDragCable[a] != null && plugs[a].CanDeviceConnect())
                    {
                        res.AddRange(this.searchOneCable(this.pluggedDragCable[a], distribution * this.currentDevice.getDistrubution(a), direction, fromSocketId, SubstanceType.Undef));
                    }
                }
            }
            else
            {
                
                for (int a = 0; a < this.pluggedDragCable.Count; a++)
                {
                    if (this.pluggedDragCable[a] != null && plugs[a].CanDeviceConnect())
                    {
                        res.AddRange(this.searchOneCable(this.pluggedDragCable[a], distribution, direction, fromSocketId, SubstanceType.Undef));
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Same walk, but each result is tagged with the index a of the socket it was found
        /// through, instead of an id chosen by the caller.
        /// </summary>
        public virtual List<ElecSubsUnitInOut> searchInHub(float distribution, ElecSubsUnitInOut.InOrOut direction, SubstanceType actualSubstance = SubstanceType.Undef)
        {
            List<ElecSubsUnitInOut> res = new List<ElecSubsUnitInOut>();

            if (direction == ElecSubsUnitInOut.InOrOut.In) // direction IN
            {
                for (int a = 0; a < this.pluggedDragCable.Count; a++)
                {
                    if (this.pluggedDragCable[a] != null && plugs[a].CanDeviceConnect())
                    {
                        res.AddRange(this.searchOneCable(this.pluggedDragCable[a], distribution * this.currentDevice.getDistrubution(a), direction, a, SubstanceType.Undef));
                    }
                }
            }
            else
            {

                for (int a = 0; a < this.pluggedDragCable.Count; a++)
                {
                    if (this.pluggedDragCable[a] != null && plugs[a].CanDeviceConnect())
                    {
                        res.AddRange(this.searchOneCable(this.pluggedDragCable[a], distribution, direction, a, SubstanceType.Undef));
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Looks at the far end of cable. A missing far hub, or a far plug that refuses the
        /// connection, yields an empty list. A far device that belongs to a section ends the search
        /// as a single entry. A device without a section may be added itself (shouldBeAdd), and is
        /// then walked through to its opposite hub, unless it is a BatteryContainer.
        /// </summary>
        public virtual List<ElecSubsUnitInOut> searchOneCable(DragCableType cable, float distribution, ElecSubsUnitInOut.InOrOut direction, int fromSocketId, SubstanceType actualSubstance = SubstanceType.Undef)
        {
            DragCableType secondCable = cable.secondDragCable;
            List<ElecSubsUnitInOut> thisResult = new List<ElecSubsUnitInOut>();

            HubType theirHub = secondCable.connectedHub;
            if (theirHub && theirHub.plugs[theirHub.pluggedDragCable.IndexOf(secondCable)].CanDeviceConnect())
            {
                if (theirHub.currentDevice.getSection() == null)
                {
                    // cableId is the far socket index. It is stored as it is for In and negated
                    // for Out in toSocketId.
                    int cableId = secondCable.connectedHub.pluggedDragCable.IndexOf(secondCable);
                    if (theirHub.currentDevice.shouldBeAdd())
                    {
                        if (direction == ElecSubsUnitInOut.InOrOut.In)
                        {
                            thisResult.Add(new ElecSubsUnitInOut(new ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith(theirHub.currentDevice, distribution, ElecSubsUnitInOut.InOrOut.None, 0), direction, cableId, fromSocketId));
                        }
                        else
                        {
                            thisResult.Add(new ElecSubsUnitInOut(new ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith(theirHub.currentDevice, distribution, ElecSubsUnitInOut.InOrOut.None, 0), direction, -cableId, fromSocketId));
                        }
                    }
                    if (!(theirHub.currentDevice is BatteryContainer))
                    {
                        // Going In, the search continues through the device's outHub with the same
                        // distribution. Going Out, it continues through its inHub, scaled by the
                        // device's share for the far socket: 0.5 times a share of 0.4 passes 0.2.
                        if (direction == ElecSubsUnitInOut.InOrOut.In)
                        {
                            if (theirHub.currentDevice.outHub)
                            {
                                thisResult.AddRange(theirHub.currentDevice.outHub.searchInHub(distribution, direction, fromSocketId));
                            }
                        }
                        else
                        {
                            if (theirHub.currentDevice.inHub)
                            {
                                thisResult.AddRange(theirHub.currentDevice.inHub.searchInHub(distribution * theirHub.currentDevice.getDistrubution(cableId), direction, fromSocketId));
                            }
                        }
                    }
                }
                else
                {
                    // A device in a section gives one entry and no further walk. For Out, its
                    // distribution is scaled by the far socket's share, as in the section-less
                    // case.
                    int cableId = secondCable.connectedHub.pluggedDragCable.IndexOf(secondCable);
                    if (direction == ElecSubsUnitInOut.InOrOut.In)
                    {
                        thisResult.Add(new ElecSubsUnitInOut(new ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith(theirHub.currentDevice, distribution, ElecSubsUnitInOut.InOrOut.None, 0), direction, cableId, fromSocketId));
                    }
                    else
                    {
                        thisResult.Add(new ElecSubsUnitInOut(new ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith(theirHub.currentDevice, distribution * theirHub.currentDevice.getDistrubution(cableId), ElecSubsUnitInOut.InOrOut.None, 0), direction, -cableId, fromSocketId));
                    }
                }
            }

            return thisResult;
        }

        /// <summary>
        /// Search step for the switch handler. unitsConn is what lies beyond the cable, and
        /// unitsConnHub is what lies on the switch's other hub. Out (cable in the input hub)
        /// searches the outHub In with distribution 1 and raises IN events. In searches the inHub
        /// Out, starting from the switch's share for the plugged socket, and raises OUT events.
        /// </summary>
        public virtual void PlugInDoIfSwitchSearch(out List<ElecSubsUnitInOut> unitsConn, out List<ElecSubsUnitInOut> unitsConnHub, ElecSubsUnitInOut.InOrOut direction, DragCableType cable, Socket socket, bool pluged, SubstanceType actualSubstance = SubstanceType.Undef)
        {
            // socketid is the socket's index in the cable's connected hub. The logged name is that
            // of the switch device.
            int socketid = cable.connectedHub.sockets.IndexOf(socket);
            unitsConn = searchOneCable(cable, 1, direction, socketid, actualSubstance);
            Debug.Log(string.Format("Connecting cable {0} to socket {1}", currentDevice.name, socketid));

            unitsConnHub = new List<ElecSubsUnitInOut>();

            if (direction == ElecSubsUnitInOut.InOrOut.Out)
            {
                ElecSubsUnitInOut.InOrOut inDir = ElecSubsUnitInOut.InOrOut.In;
                // outHub is dereferenced without a check, so a switch reached on this path must
                // have an output hub.
                unitsConnHub.AddRange(this.currentDevice.outHub.searchInHub(1, inDir, actualSubstance));

                if (!DataManager.isLoadData)
                {
                    BuildingPiece parentPiece = this.currentDevice.GetComponent<BuildingPiece>();

                    if (parentPiece == null)
                    {
                        parentPiece = this.currentDevice.GetComponentInParent<BuildingPiece>();
                    }

                    if (parentPiece)
                    {
                        if (pluged)
                        {
                            MonoSingleton<GameEvents>.Instance.CallOnConnectedIN(parentPiece, actualSubstance);
                        }
                        else
                        {
                            MonoSingleton<GameEvents>.Instance.CallOnDisconnectedIN(parentPiece, actualSubstance);
                        }
                    }
                }
            }
            else
            {
                ElecSubsUnitInOut.InOrOut outDir = ElecSubsUnitInOut.InOrOut.Out;
                // The starting distribution is the switch's own share for the plugged socket. For
                // example, a share of 0.25 makes every unit found through the inHub start from
                // 0.25.
                unitsConnHub.AddRange(this.currentDevice.inHub.searchInHub(this.currentDevice.getDistrubution(socketid), outDir, actualSubstance));


                if (!DataManager.isLoadData)
                {
                    BuildingPiece parentPiece = this.currentDevice.GetComponent<BuildingPiece>();
                    if (parentPiece == null)
                    {
                        parentPiece = this.currentDevice.GetComponentInParent<BuildingPiece>();
                    }

                    if (parentPiece)
                    {
                        if (pluged)
                        {
                            MonoSingleton<GameEvents>.Instance.CallOnConnectedOUT(parentPiece, actualSubstance);
                        }
                        else
                        {
                            MonoSingleton<GameEvents>.Instance.CallOnDisconnectedOUT(parentPiece, actualSubstance);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Search result: the unit reached together with its accumulated distribution (inside
        /// unit), the search direction, the far socket index (negated for Out by searchOneCable)
        /// and the socket where the search began.
        /// </summary>
        public class ElecSubsUnitInOut
        {
            public ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith unit;
            public InOrOut inOrOut;

            public int toSocketId;

            public int fromSocketId;

            public ElecSubsUnitInOut(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith unit, InOrOut inOrOut, int toSocketId, int fromSocketId)
            {
                this.unit = unit;
                this.inOrOut = inOrOut;
                this.toSocketId = toSocketId;
                this.fromSocketId = fromSocketId;
            }

            /// <summary>
            /// Swaps In and Out and returns every other value unchanged. Because the aliases share
            /// In's value, GetReverseDirection(ToConsumer) gives Out.
            /// </summary>
            public static InOrOut GetReverseDirection(InOrOut direction)
            {
                switch (direction)
                {
                    case InOrOut.In:
                        return InOrOut.Out;
                    case InOrOut.Out:
                        return InOrOut.In;
                    default:
                        return direction;
                }
            }

            /// <summary>
            /// ToConsumer, ToInSwitch, PlugIn and connectSelf are aliases with the same value as
            /// In, so comparisons and switch cases on In match them too.
            /// </summary>
            public enum InOrOut
            {
                In,
                Out,
                None,
                ToCalcInput,
                ToCalcOutput,
                ToConsumer = In,
                ToInSwitch = In,
                PlugIn = In,
                connectSelf = In
            }
        }
    }
}
