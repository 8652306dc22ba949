/*
 * Power hub: the socket group of one device, supplying the power-specific steps of the generic
 * plug-in procedure. For switch-type devices, PlugInDoIfSwitchSearch gathers the units reached
 * along the cable and the units on the device's opposite hub, and PlugInDoIfSwitchConnecting then
 * passes each pairing, with its distributions multiplied, to the AddOrRemove helpers together with
 * the pluged flag. PlugInDoIfDeviceConnecting does the equivalent for plain devices and sections.
 * The check methods reject a join by clearing pluged and returning false. The hub also plays
 * sparks and the plug sound, and for section-feeding hubs reports the section's spare capacity as
 * its target output.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival.Building;
using UltimateSurvival;

namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity
{
    public class PowerHubManager : BaseHubManager<PowerDragCable, SinglePowerDevice, SingleSectionManager, PowerHubManager, PowerContainer>
    {
        public ParticleSystem sparkParticle;

        /// <summary>
        /// Serialized UnityEvent raised with the plug state through CallOnPlugedEvent; it may be
        /// left unassigned, hence the null check there.
        /// </summary>
        [SerializeField] public OnPlugedEvent onPlugedEvent;

        [System.Serializable] public class OnPlugedEvent : UnityEngine.Events.UnityEvent<bool> { }

        protected override void CallOnPlugedEvent(bool value)
        {
            if (onPlugedEvent != null) { onPlugedEvent.Invoke(value); }
        }

        public override SubstanceType getSubstance()
        {
            return SubstanceType.Power;
        }

        /// <summary>
        /// toSocketId is the socket's position in the cable's own hub, and the cable search starts
        /// with distribution 1. For direction Out the device's out-hub is searched for In units,
        /// also starting at 1. For direction In the in-hub is searched for Out units, starting from
        /// the device's distribution for toSocketId. Connected/disconnected IN or OUT game events
        /// fire for the device's BuildingPiece (itself or a parent), but not while save data is
        /// loading.
        /// </summary>
        public override void PlugInDoIfSwitchSearch(out List<ElecSubsUnitInOut> unitsConn, out List<ElecSubsUnitInOut> unitsConnHub, ElecSubsUnitInOut.InOrOut direction, PowerDragCable cable, Socket socket, bool pluged, SubstanceType actualSubstance = SubstanceType.Undef)
        {
            int toSocketId = cable.connectedHub.sockets.IndexOf(socket);
            unitsConn = searchOneCable(cable, 1, direction, toSocketId, actualSubstance);

            unitsConnHub = new List<ElecSubsUnitInOut>();

            // Batteries skip the hub-side search, so unitsConnHub stays empty and the
            // cross-pairing loop in PlugInDoIfSwitchConnecting does nothing for them.
            if (!(currentDevice is BatteryContainer)) {

                if (direction == ElecSubsUnitInOut.InOrOut.Out)
                {
                    ElecSubsUnitInOut.InOrOut searchHubIn = ElecSubsUnitInOut.InOrOut.In;
                    unitsConnHub.AddRange(currentDevice.outHub.searchInHub(1, searchHubIn, actualSubstance));

                    if (!DataManager.isLoadData)
                    {
                        BuildingPiece thisBuildingPiece = currentDevice.GetComponent<BuildingPiece>();
                        if (thisBuildingPiece == null)
                        {
                            // The BuildingPiece may sit on a parent object rather than on the
                            // device itself; if neither has one, no event is raised.
                            thisBuildingPiece = currentDevice.GetComponentInParent<BuildingPiece>();
                        }

                        if (thisBuildingPiece)
                        {
                            if (pluged)
                            {
                                MonoSingleton<GameEvents>.Instance.CallOnConnectedIN(thisBuildingPiece, actualSubstance);
                            }
                            else
                            {
                                MonoSingleton<GameEvents>.Instance.CallOnDisconnectedIN(thisBuildingPiece, actualSubstance);
                            }
                        }
                    }
                }
                else
                {
                    ElecSubsUnitInOut.InOrOut searchHubIn = ElecSubsUnitInOut.InOrOut.Out;
                    // The device's distribution for the plugged socket becomes the starting factor
                    // for everything reached through the in-hub.
                    unitsConnHub.AddRange(currentDevice.inHub.searchInHub(currentDevice.getDistrubution(toSocketId), searchHubIn, actualSubstance));

                    if (!DataManager.isLoadData)
                    {
                        BuildingPiece thisBuildingPiece = currentDevice.GetComponent<BuildingPiece>();
                        if (thisBuildingPiece == null)
                        {
                            thisBuildingPiece = currentDevice.GetComponentInParent<BuildingPiece>();
                        }

                        if (thisBuildingPiece)
                        {
                            if (pluged)
                            {
                                MonoSingleton<GameEvents>.Instance.CallOnConnectedOUT(thisBuildingPiece, actualSubstance);
                            }
                            else
                            {
                                MonoSingleton<GameEvents>.Instance.CallOnDisconnectedOUT(thisBuildingPiece, actualSubstance);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each socket gets one spark effect, created on first use, parented to the socket at a
        /// small negative z offset and turned 180 degrees on y, then stored on the socket so later
        /// plugs reuse it. Both the socket's and the cable's particles are played.
        /// </summary>
        public override void PlayParticleOnUnplugPlugIn(BasePlugSocket plugSocket, PowerDragCable cable)
        {
            if (!plugSocket.SparkParticle)
            {
                ParticleSystem particle = Instantiate<ParticleSystem>(sparkParticle);
                particle.transform.parent = plugSocket.transform;
                plugSocket.SparkParticle = particle;
                particle.transform.localPosition = new Vector3(0, 0, -0.01f);
                particle.transform.localEulerAngles = new Vector3(0, 180, 0);
            }

            plugSocket.SparkParticle.Play();
            cable.sparkParticle.Play();
        }

        /// <summary>
        /// Plays environment clip 27 from the sound manager.
        /// </summary>
        public override void PlayPlugInSound()
        {
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.envSounds, MonoSingleton<SoundManager>.Instance.envClips, 27, false);
        }

        /// <summary>
        /// Blocks joining two hubs of the same side. If the paired end sits on its device's in-hub
        /// and this hub is this device's in-hub, the plug is refused; if the paired end sits on an
        /// out-hub and this is an out-hub, it is refused too. With checkInToOut false, or the
        /// paired end unplugged, the plug passes.
        /// </summary>
        protected override bool PlugInDoIfSwitchCheckInToOutCondition(PowerDragCable secondDragCable, ref bool pluged, bool checkLoop, bool checkInToOut, ElecSubsUnitInOut.InOrOut direction)
        {
            if (checkInToOut && secondDragCable.connectedHub)
            {
                if (secondDragCable.connectedHub.currentDevice.inHub == secondDragCable.connectedHub)
                {
                    if (currentDevice.inHub == this)
                    {
                        pluged = false;
                        return false;
                    }
                }
                else
                {
                    if (currentDevice.outHub == this)
                    {
                        pluged = false;
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Refuses the plug when checkIfNoLoop reports that linking this device to the paired end's
        /// device in this direction would form a loop; pluged is cleared so callers treat it as
        /// unplugged.
        /// </summary>
        protected override bool PlugInDoIfSwitchCheckLoopCondition(PowerDragCable secondDragCable, ref bool pluged, bool checkLoop, bool checkInToOut, ElecSubsUnitInOut.InOrOut direction)
        {
            if (checkLoop && secondDragCable.connectedHub && !checkIfNoLoop(currentDevice, secondDragCable.connectedHub.currentDevice, direction))
            {
                pluged = false;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Works in two phases. The first, run only when the device's shouldBeAdd is true, links
        /// the device with each unit found along the cable: batteries register a link in the
        /// reversed direction, and direction Out registers the device as a calculation source. The
        /// second pairs every cable-side unit with every hub-side unit, using the product of both
        /// distributions, for example 0.5 × 0.4 = 0.2.
        /// </summary>
        protected override void PlugInDoIfSwitchConnecting(PowerDragCable cable, ref bool pluged, ElecSubsUnitInOut.InOrOut direction,
            List<ElecSubsUnitInOut> unitsConn, List<ElecSubsUnitInOut> unitsConnHub)
        {
            if (currentDevice.shouldBeAdd())
            {
                for (int j = 0; j < unitsConn.Count; j++)
                {
                    if (unitsConn[j].unit.unit.getSection())
                    {
                        // Only a battery registers the link in the reversed direction, with the
                        // socket ids taken from the found unit.
                        if (currentDevice is BatteryContainer)
                        {
                            AddOrRemoveConnectingDeviceToSection(currentDevice, unitsConn[j].unit.unit,
                                unitsConn[j].unit.distribution, ElecSubsUnitInOut.GetReverseDirection(direction), unitsConn[j].fromSocketId,
                                unitsConn[j].inOrOut, unitsConn[j].toSocketId, pluged);
                        }

                        // Calculation entries are added only when the device is feeding outward
                        // along this cable.
                        if (direction == ElecSubsUnitInOut.InOrOut.Out)
                        {
                            AddOrRemoveConnectingSectionToCalculate(currentDevice, unitsConn[j].unit.unit,
                                unitsConn[j].unit.distribution, unitsConn[j].fromSocketId, pluged);
                        }
                    }
                    else
                    {
                        if (currentDevice is BatteryContainer)
                        {
                            // Plain devices and batteries get a device-to-device link; other
                            // switches are left to their own calculation entries.
                            if (!(unitsConn[j].unit.unit.isSwitch()) || unitsConn[j].unit.unit is BatteryContainer)
                            {
                                AddOrRemoveConnectingDeviceToDevice(unitsConn[j].unit.unit, currentDevice,
                                    unitsConn[j].unit.distribution, unitsConn[j].inOrOut, unitsConn[j].toSocketId,
                                    ElecSubsUnitInOut.GetReverseDirection(direction), unitsConn[j].fromSocketId, pluged);
                            }
                        }

                        if (direction == ElecSubsUnitInOut.InOrOut.Out)
                        {
                            if (!(unitsConn[j].unit.unit.isSwitch()) || unitsConn[j].unit.unit is BatteryContainer)
                            {
                                AddOrRemoveConnectingDeviceToCalculate(currentDevice, unitsConn[j].unit.unit,
                                    unitsConn[j].unit.distribution, unitsConn[j].fromSocketId, pluged);
                            }
                        }
                        else if (currentDevice is BatteryContainer && unitsConn[j].unit.unit.isSwitch())
                        {
                            AddOrRemoveConnectingDeviceToCalculate(unitsConn[j].unit.unit, currentDevice,
                                unitsConn[j].unit.distribution, unitsConn[j].toSocketId, pluged);
                        }
                    }
                }
            }

            // This cross-pairing runs whatever shouldBeAdd returned; with an empty unitsConnHub
            // (battery devices) it adds nothing.
            for (int i = 0; i < unitsConn.Count; i++)
            {
                if (unitsConn[i].unit.unit.getSection())
                {
                    for (int j = 0; j < unitsConnHub.Count; j++)
                    {
                        if (unitsConnHub[j].unit.unit.getSection())
                        {
                            // Section-to-section link; the direction and socket arguments are
                            // taken crosswise from the two units.
                            AddOrRemoveConnectingSectionToSection(unitsConn[i].unit.unit, unitsConnHub[j].unit.unit,
                                unitsConnHub[j].unit.distribution * unitsConn[i].unit.distribution, unitsConn[i].inOrOut, unitsConnHub[j].toSocketId,
                                unitsConnHub[j].inOrOut, unitsConn[i].toSocketId, pluged);
                        }
                        else
                        {
                            // A hub-side plain device or battery is linked to the cable-side
                            // section.
                            if (!(unitsConnHub[j].unit.unit.isSwitch()) || unitsConnHub[j].unit.unit is BatteryContainer)
                            {
                                AddOrRemoveConnectingDeviceToSection(unitsConnHub[j].unit.unit, unitsConn[i].unit.unit,
                                    unitsConn[i].unit.distribution * unitsConnHub[j].unit.distribution, unitsConnHub[j].inOrOut, unitsConn[i].toSocketId,
                                    unitsConn[i].inOrOut, unitsConnHub[j].toSocketId, pluged);
                            }


                            // A hub-side switch on the out side becomes the calculating source for
                            // the cable-side section.
                            if (unitsConnHub[j].inOrOut == ElecSubsUnitInOut.InOrOut.Out && unitsConnHub[j].unit.unit.isSwitch())
                            {
                                AddOrRemoveConnectingSectionToCalculate(unitsConnHub[j].unit.unit, unitsConn[i].unit.unit,
                                    unitsConnHub[j].unit.distribution * unitsConn[i].unit.distribution, unitsConnHub[j].toSocketId, pluged);
                            }
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < unitsConnHub.Count; j++)
                    {
                        if (unitsConnHub[j].unit.unit.getSection())
                        {
                            
                            // Mirror of the branch above, with the cable side holding the device
                            // and the hub side holding the section.
                            if (!(unitsConn[i].unit.unit.isSwitch()) || unitsConn[i].unit.unit is BatteryContainer)
                            {
                                AddOrRemoveConnectingDeviceToSection(unitsConn[i].unit.unit, unitsConnHub[j].unit.unit,
                                unitsConnHub[j].unit.distribution * unitsConn[i].unit.distribution, unitsConn[i].inOrOut, unitsConnHub[j].toSocketId,
                                unitsConnHub[j].inOrOut, unitsConn[i].toSocketId, pluged);
                            }

                            if (unitsConn[i].inOrOut == ElecSubsUnitInOut.InOrOut.Out && unitsConn[i].unit.unit.isSwitch())
                            {
                                AddOrRemoveConnectingSectionToCalculate(unitsConn[i].unit.unit, unitsConnHub[j].unit.unit,
                                    unitsConn[i].unit.distribution * unitsConnHub[j].unit.distribution, unitsConn[i].toSocketId, pluged);
                            }
                        }
                        else
                        {
                            // A device-to-device link needs both sides to be plain devices or
                            // batteries.
                            if (!(unitsConn[i].unit.unit.isSwitch()) || unitsConn[i].unit.unit is BatteryContainer)
                            {
                                if (!(unitsConnHub[j].unit.unit.isSwitch()) || unitsConnHub[j].unit.unit is BatteryContainer)
                                {
                                    AddOrRemoveConnectingDeviceToDevice(unitsConn[i].unit.unit, unitsConnHub[j].unit.unit,
                                        unitsConnHub[j].unit.distribution * unitsConn[i].unit.distribution, unitsConn[i].inOrOut, unitsConnHub[j].toSocketId,
                                        unitsConnHub[j].inOrOut, unitsConn[i].toSocketId, pluged);
                                }
                            }

                            // A cable-side switch on the out side calculates toward a hub-side
                            // plain device or battery, using the cable-side socket id.
                            if (unitsConn[i].inOrOut == ElecSubsUnitInOut.InOrOut.Out && unitsConn[i].unit.unit.isSwitch())
                            {
                                if (!(unitsConnHub[j].unit.unit.isSwitch()) || unitsConnHub[j].unit.unit is BatteryContainer)
                                {
                                    AddOrRemoveConnectingDeviceToCalculate(unitsConn[i].unit.unit, unitsConnHub[j].unit.unit,
                                        unitsConn[i].unit.distribution * unitsConnHub[j].unit.distribution, unitsConn[i].toSocketId, pluged);
                                }
                            }

                            // The reverse case: a hub-side out switch calculates toward a
                            // cable-side plain device or battery.
                            if (unitsConnHub[j].inOrOut == ElecSubsUnitInOut.InOrOut.Out && unitsConnHub[j].unit.unit.isSwitch())
                            {
                                if (!(unitsConn[i].unit.unit.isSwitch()) || unitsConn[i].unit.unit is BatteryContainer)
                                {
                                    AddOrRemoveConnectingDeviceToCalculate(unitsConnHub[j].unit.unit, unitsConn[i].unit.unit,
                                        unitsConn[i].unit.distribution * unitsConnHub[j].unit.distribution, unitsConnHub[j].toSocketId, pluged);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same same-side rejection as the switch variant: in-hub to in-hub and out-hub to out-hub
        /// are refused when checkInToOut is set and the paired end is plugged.
        /// </summary>
        protected override bool PlugInDoIfDeviceCheckInToOutCondition(PowerDragCable secondDragCable, ref bool pluged, bool checkInToOut)
        {
            if (checkInToOut && secondDragCable.connectedHub)
            {
                if (secondDragCable.connectedHub.currentDevice.inHub == secondDragCable.connectedHub)
                {
                    if (currentDevice.inHub == this)
                    {
                        pluged = false;
                        return false;
                    }
                }
                else
                {
                    if (currentDevice.outHub == this)
                    {
                        pluged = false;
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A null thisSection links the device itself with each found unit. Otherwise the device is
        /// linked at section level, and the found unit comes first in device-to-section calls. In
        /// both branches a found switch gets an extra link only if it is a battery, and becomes the
        /// calculating source toward this device only when direction is Out.
        /// </summary>
        protected override void PlugInDoIfDeviceConnecting(PowerDragCable cable, ref bool pluged, SingleSectionManager thisSection, ElecSubsUnitInOut.InOrOut direction,
            ElecSubsUnitInOut.InOrOut thisHubDirection, int fromSocketId, List<ElecSubsUnitInOut> unitsConn, SubstanceType newSubstance)
        {
            if (thisSection == null)
            {
                foreach (var item in unitsConn)
                {
                    if (item.unit.unit.getSection())
                    {
                        AddOrRemoveConnectingDeviceToSection(currentDevice, item.unit.unit,
                            item.unit.distribution, thisHubDirection, fromSocketId,
                            item.inOrOut, item.toSocketId, pluged);
                    }
                    else
                    {
                        if (item.unit.unit.isSwitch())
                        {
                            if (item.unit.unit is BatteryContainer)
                            {
                                AddOrRemoveConnectingDeviceToDevice(currentDevice, item.unit.unit,
                                    item.unit.distribution, thisHubDirection, fromSocketId,
                                    item.inOrOut, item.toSocketId, pluged);
                            }

                            if (direction == ElecSubsUnitInOut.InOrOut.Out)
                            {
                                AddOrRemoveConnectingDeviceToCalculate(item.unit.unit, currentDevice,
                                    item.unit.distribution, item.toSocketId, pluged);
                            }
                        }
                        else
                        {
                            AddOrRemoveConnectingDeviceToDevice(currentDevice, item.unit.unit,
                                    item.unit.distribution, thisHubDirection, fromSocketId,
                                    item.inOrOut, item.toSocketId, pluged);

                            
                        }
                    }
                }
            }
            else
            {
                foreach (var item in unitsConn)
                {
                    if (item.unit.unit.getSection())
                    {
                        AddOrRemoveConnectingSectionToSection(currentDevice, item.unit.unit,
                            item.unit.distribution, thisHubDirection, fromSocketId,
                            item.inOrOut, item.toSocketId, pluged);
                    }
                    else
                    {
                        if (item.unit.unit.isSwitch())
                        {
                            if (item.unit.unit is BatteryContainer)
                            {
                                AddOrRemoveConnectingDeviceToSection(item.unit.unit, currentDevice,
                                    item.unit.distribution, item.inOrOut, item.toSocketId,
                                    thisHubDirection, fromSocketId, pluged);
                            }

                            if (direction == ElecSubsUnitInOut.InOrOut.Out)
                            {
                                AddOrRemoveConnectingSectionToCalculate(item.unit.unit, currentDevice,
                                        item.unit.distribution, item.toSocketId, pluged);
                            }
                        }
                        else 
                        {
                            AddOrRemoveConnectingDeviceToSection(item.unit.unit, currentDevice,
                                    item.unit.distribution, item.inOrOut, item.toSocketId,
                                    thisHubDirection, fromSocketId, pluged);

                        }
                    }
                }
            }

            
        }

        /// <summary>
        /// For hubs flagged addToSectionHubType, the target is the section's current intake
        /// capacity minus what it takes now, floored at zero: capacity 12 and current 8 gives 4,
        /// capacity 5 and current 8 gives 0. The max and extra values from the query are ignored.
        /// Other hubs defer to the base.
        /// </summary>
        public override float GetTargetOutputValue()
        {
            if (addToSectionHubType)
            {
                float howManyMax;
                float howManyExtra;

                float howMany = currentDevice.getSection().GeHowManyCanGetPerHourNow(out howManyMax, out howManyExtra);

                if (howMany > currentDevice.getSection().GetValuePerHourNow())
                {
                    return (howMany - currentDevice.getSection().GetValuePerHourNow());
                }
                else
                {
                    return 0f;
                }
            }
            else
            {
                return base.GetTargetOutputValue();
            }
        }
    }
}
