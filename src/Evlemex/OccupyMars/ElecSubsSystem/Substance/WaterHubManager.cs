/*
 * Manages one hub of a water device: it finds which devices, sections and switches a plugged cable
 * reaches, and vets each new cable connection. searchInHub and searchOneCable walk outward from
 * this hub. Each step crosses a plugged cable to its paired end, records the device found there as
 * an ElecSubsUnitInOut, and multiplies the flow share by switch ratios on the way. The base class
 * calls the PlugInDoIf overrides while plugging. They reject joins between two in-hubs or two
 * out-hubs, reject loops found by checkIfNoLoop, and settle directions for combo hubs. They then
 * pass every resulting pair to the AddOrRemoveConnecting helpers together with the same pluged
 * value. pluggedDragCable and plugs are read with the same index, so a cable slot and its plug
 * slot belong together.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.ElecSubsSystem.Substance
{
	public class WaterHubManager : BaseHubManager<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer>
	{
		/// <summary>
		/// Concrete serializable subclass of the generic UnityEvent&lt;bool&gt;, so Unity can
		/// serialize it and show the event in the inspector.
		/// </summary>
		[System.Serializable]
		public class OnPlugedEvent : UnityEvent<bool> { } // <bool IsThisPlugInto>

		[SerializeField]
		public OnPlugedEvent onPlugedEvent;

		/// <summary>
		/// Raises the inspector event with the plug result; the null check covers a field that was
		/// never assigned.
		/// </summary>
		protected override void CallOnPlugedEvent(bool value)
		{
			if (onPlugedEvent != null)
			{
				onPlugedEvent.Invoke(value);
			}
		}

		/// <summary>
		/// Returns false when pwContTo can be reached from pwContFrom through the hub on the given
		/// side, and true otherwise. It recurses from each cable's far device until it hits a combo
		/// hub, a missing hub or pwContTo itself. Example: A's out-hub is cabled to B and B's
		/// out-hub to C; checkIfNoLoop(A, C, Out) moves from A to B, then from B to C, where from
		/// == to, so the result is false.
		/// </summary>
		public override bool checkIfNoLoop(ElecSubsUnit<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer> pwContFrom, ElecSubsUnit<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer> pwContTo, ElecSubsUnitInOut.InOrOut direction)
		{
			if (pwContFrom == pwContTo)
			{
				return false;
			}
			// A combo hub ends the walk along this branch and is counted as no loop.
			if (pwContFrom.isComboHub())
			{
				return true;
			}
			WaterHubManager inOrOutHub;
			if (direction == ElecSubsUnitInOut.InOrOut.In)
			{
				inOrOutHub = pwContFrom.inHub;
			}
			else
			{
				inOrOutHub = pwContFrom.outHub;
			}
			// The device has no hub on this side, so nothing can be reached through it.
			if (inOrOutHub == null)
			{
				return true;
			}
			foreach(WaterDragCable currentDragCable in inOrOutHub.pluggedDragCable)
			{
				// Empty slots and cables whose other end is not plugged into a hub are skipped.
				if (currentDragCable != null && currentDragCable.secondDragCable.connectedHub != null)
				{
					// One path that reaches the target is enough to report a loop, so the search
					// stops early.
					if (!checkIfNoLoop(currentDragCable.secondDragCable.connectedHub.currentDevice, pwContTo, direction))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Only a switch device fans out; for any other device the list comes back empty. A socket
		/// is searched only if its plug allows connection and its SubstanceType equals
		/// actualSubstance, so the default Undef matches only Undef plugs. The socket index becomes
		/// fromSocketId for everything found through that cable.
		/// </summary>
		public override List<ElecSubsUnitInOut> searchInHub(float distribution, ElecSubsUnitInOut.InOrOut direction, SubstanceType actualSubstance = SubstanceType.Undef)
		{
			List<ElecSubsUnitInOut> analyzedUnit = new List<ElecSubsUnitInOut>();
			if (currentDevice.isSwitch())
			{
				// Going In, each cable gets the switch's own share for that socket. Example:
				// distribution 1.0 and getDistrubution(2) = 0.25 give 0.25 for the cable in slot
				// 2. Going Out, the share is passed on unchanged.
				if (direction == ElecSubsUnitInOut.InOrOut.In)
				{
					for (int index = 0; index < pluggedDragCable.Count; index++)
					{
						if (pluggedDragCable[index] != null && plugs[index].CanDeviceConnect() && plugs[index].SubstanceType == actualSubstance)
						{
							analyzedUnit.AddRange(searchOneCable(pluggedDragCable[index], distribution * currentDevice.getDistrubution(index), direction, index, actualSubstance));
						}
					}
				}
				else
				{
					for (int index = 0; index < pluggedDragCable.Count; index++)
					{
						if (pluggedDragCable[index] != null && plugs[index].CanDeviceConnect() && plugs[index].SubstanceType == actualSubstance)
						{
							analyzedUnit.AddRange(searchOneCable(pluggedDragCable[index], distribution, direction, index, actualSubstance));
						}
					}
				}
			}
			return analyzedUnit;
		}

		/// <summary>
		/// Same walk as the overload above, except that every result keeps the caller's
		/// fromSocketId rather than the local socket index. This keeps the original socket across
		/// several hops through switches.
		/// </summary>
		public override List<ElecSubsUnitInOut> searchInHub(float distribution, ElecSubsUnitInOut.InOrOut direction, int fromSocketId, SubstanceType actualSubstance = SubstanceType.Undef)
		{
			List<ElecSubsUnitInOut> analyzedUnit = new List<ElecSubsUnitInOut>();
			if (currentDevice.isSwitch())
			{
				if (direction == ElecSubsUnitInOut.InOrOut.In)
				{
					for (int index = 0; index < pluggedDragCable.Count; index++)
					{
						if (pluggedDragCable[index] != null && plugs[index].CanDeviceConnect() && plugs[index].SubstanceType == actualSubstance)
						{
							analyzedUnit.AddRange(searchOneCable(pluggedDragCable[index], distribution * currentDevice.getDistrubution(index), direction, fromSocketId, actualSubstance));
						}
					}
				}
				else
				{
					for (int index = 0; index < pluggedDragCable.Count; index++)
					{
						if (pluggedDragCable[index] != null && plugs[index].CanDeviceConnect() && plugs[index].SubstanceType == actualSubstance)
						{
							analyzedUnit.AddRange(searchOneCable(pluggedDragCable[index], distribution, direction, fromSocketId, actualSubstance));
						}
					}
				}
			}
			return analyzedUnit;
		}

		/// <summary>
		/// Crosses one cable to its paired end and inspects the hub that end is plugged into. The
		/// far socket index is the position of the paired cable in that hub's pluggedDragCable.
		/// Going Out, the far device's share at that socket is applied and the socket is stored as
		/// -index. Going In, the share is kept and the socket is stored as index.
		/// </summary>
		public override List<ElecSubsUnitInOut> searchOneCable(WaterDragCable cable, float distribution, ElecSubsUnitInOut.InOrOut direction, int fromSocketId, SubstanceType actualSubstance = SubstanceType.Undef)
		{
			WaterDragCable secondCable = cable.secondDragCable;
			List<ElecSubsUnitInOut> analyzedUnit = new List<ElecSubsUnitInOut>();
			WaterHubManager connectedHub = secondCable.connectedHub;
			// The far plug must allow connection, otherwise the result is empty. The hub check
			// relies on Unity's object truthiness.
			if (connectedHub && connectedHub.plugs[connectedHub.pluggedDragCable.IndexOf(secondCable)].CanDeviceConnect())
			{
				// A device with no section is recorded only if shouldBeAdd() is true. It is also
				// passed through when it is a switch that is not a combo hub.
				if (connectedHub.currentDevice.getSection() == null)
				{
					int index = secondCable.connectedHub.pluggedDragCable.IndexOf(secondCable);
					if (connectedHub.currentDevice.shouldBeAdd())
					{
						if (direction == ElecSubsUnitInOut.InOrOut.In)
						{
							analyzedUnit.Add(new ElecSubsUnitInOut(new ElecSubsUnit<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer>.ConnectingWith(connectedHub.currentDevice, distribution, ElecSubsUnitInOut.InOrOut.None, 0), direction, index, fromSocketId));
						}
						else
						{
							analyzedUnit.Add(new ElecSubsUnitInOut(new ElecSubsUnit<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer>.ConnectingWith(connectedHub.currentDevice, distribution * connectedHub.currentDevice.getDistrubution(index), ElecSubsUnitInOut.InOrOut.None, 0), direction, -index, fromSocketId));
						}
					}
					// Entering a switch In, the search continues from its out-hub. Going Out, it
					// continues from its in-hub, already scaled by the switch's share at the
					// socket where the search entered.
					if (!connectedHub.currentDevice.isComboHub() && connectedHub.currentDevice.isSwitch()) // search In and Out devices to switch
					{
						if (direction == ElecSubsUnitInOut.InOrOut.In)
						{
							if (connectedHub.currentDevice.outHub)
							{
								analyzedUnit.AddRange(connectedHub.currentDevice.outHub.searchInHub(distribution, direction, fromSocketId, actualSubstance));
							}
						}
						else
						{
							if (connectedHub.currentDevice.inHub)
							{
								analyzedUnit.AddRange(connectedHub.currentDevice.inHub.searchInHub(distribution * connectedHub.currentDevice.getDistrubution(index), direction, fromSocketId, actualSubstance));
							}
						}
					}
				}
				else
				{
					// A device that belongs to a section is always recorded and the search stops
					// there; shouldBeAdd() is not consulted.
					int index = secondCable.connectedHub.pluggedDragCable.IndexOf(secondCable);
					if (direction == ElecSubsUnitInOut.InOrOut.In)
					{
						analyzedUnit.Add(new ElecSubsUnitInOut(new ElecSubsUnit<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer>.ConnectingWith(connectedHub.currentDevice, distribution, ElecSubsUnitInOut.InOrOut.None, 0), direction, index, fromSocketId));
					}
					else
					{
						analyzedUnit.Add(new ElecSubsUnitInOut(new ElecSubsUnit<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer>.ConnectingWith(connectedHub.currentDevice, distribution * connectedHub.currentDevice.getDistrubution(index), ElecSubsUnitInOut.InOrOut.None, 0), direction, -index, fromSocketId));
					}
				}
			}
			return analyzedUnit;
		}

		/// <summary>
		/// Vetoes a cable between two in-hubs or two out-hubs by setting pluged to false and
		/// returning false. Example: the far hub is its device's inHub and this hub is
		/// currentDevice.inHub, so the cable is rejected. The check is skipped when checkInToOut is
		/// false, when the far end has no hub, or when either device is a combo hub.
		/// </summary>
		protected override bool PlugInDoIfDeviceCheckInToOutCondition(WaterDragCable secondDragCable, ref bool pluged, bool checkInToOut)
		{
			if (checkInToOut && secondDragCable.connectedHub && !secondDragCable.connectedHub.currentDevice.isComboHub() && !currentDevice.isComboHub())
			{
				if (secondDragCable.connectedHub.currentDevice.inHub == secondDragCable.connectedHub)
				{
					if (currentDevice.inHub == this)
					{
						pluged = false;
						return false;
					}
				}
				else if (currentDevice.outHub == this)
				{
					pluged = false;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns true only when both ends are combo hubs. In that case they are linked directly
		/// with share 1.0 and no direction, and the caller need do nothing more. If only this
		/// device is a combo hub, the directions are set to the opposite of the far hub's side and
		/// the result is false. If this device is not a combo hub, the refs are left unchanged.
		/// </summary>
		protected override bool PlugInDoIfDeviceCheckComboHubCondition(WaterDragCable cable, ref bool pluged, ref ElecSubsUnitInOut.InOrOut direction, ref ElecSubsUnitInOut.InOrOut thisHubDirection, int fromSocketId)
		{
			if (currentDevice.isComboHub())
			{
				if (cable.secondDragCable.connectedHub.currentDevice.isComboHub())
				{
					AddOrRemoveConnectingDeviceToDevice(currentDevice, cable.secondDragCable.connectedHub.currentDevice, 1.0f, ElecSubsUnitInOut.InOrOut.None, fromSocketId, ElecSubsUnitInOut.InOrOut.None, cable.secondDragCable.connectedHub.pluggedDragCable.IndexOf(cable.secondDragCable), pluged);
					return true;
				}
				else
				{
					if (cable.secondDragCable.connectedHub == cable.secondDragCable.connectedHub.currentDevice.inHub)
					{
						direction = ElecSubsUnitInOut.InOrOut.In;
						thisHubDirection = ElecSubsUnitInOut.InOrOut.Out;
					}
					else
					{
						direction = ElecSubsUnitInOut.InOrOut.Out;
						thisHubDirection = ElecSubsUnitInOut.InOrOut.In;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Links the current device to each unit found beyond the cable. The helper is chosen by
		/// whether the current device has a section and whether the unit has a section, is a
		/// switch, or is a plain device. A switch unit is registered only when direction is In, and
		/// then the switch is the first argument.
		/// </summary>
		protected override void PlugInDoIfDeviceConnecting(WaterDragCable cable, ref bool pluged, WaterSectionManager thisSection, ElecSubsUnitInOut.InOrOut direction, ElecSubsUnitInOut.InOrOut thisHubDirection, int fromSocketId, List<ElecSubsUnitInOut> unitsConn, SubstanceType newSubstance)
		{
			if (thisSection == null)
			{
				foreach (ElecSubsUnitInOut unit in unitsConn)
				{
					if (unit.unit.unit.getSection())
					{
						// unit.unit.unit reaches the device inside ConnectingWith inside
						// ElecSubsUnitInOut; unit.unit.distribution is the share found by the
						// search.
						AddOrRemoveConnectingDeviceToSection(currentDevice, unit.unit.unit, unit.unit.distribution, thisHubDirection, fromSocketId, unit.inOrOut, unit.toSocketId, pluged);
					}
					else if (unit.unit.unit.isSwitch())
					{
						if (direction == ElecSubsUnitInOut.InOrOut.In)
						{
							AddOrRemoveConnectingDeviceToCalculate(unit.unit.unit, currentDevice, unit.unit.distribution, unit.toSocketId, pluged);
						}
					}
					else
					{
						AddOrRemoveConnectingDeviceToDevice(currentDevice, unit.unit.unit, unit.unit.distribution, thisHubDirection, fromSocketId, unit.inOrOut, unit.toSocketId, pluged);
					}
				}
			}
			else
			{
				foreach (ElecSubsUnitInOut unit in unitsConn)
				{
					if (unit.unit.unit.getSection())
					{
						AddOrRemoveConnectingSectionToSection(currentDevice, unit.unit.unit, unit.unit.distribution, thisHubDirection, fromSocketId, unit.inOrOut, unit.toSocketId, pluged);
					}
					else if (unit.unit.unit.isSwitch())
					{
						if (direction == ElecSubsUnitInOut.InOrOut.In)
						{
							AddOrRemoveConnectingSectionToCalculate(unit.unit.unit, currentDevice, unit.unit.distribution, unit.toSocketId, pluged);
						}
					}
					else
					{
						// Here the plain device comes first and the sectioned current device
						// second, so the socket and direction arguments swap places to match.
						AddOrRemoveConnectingDeviceToSection(unit.unit.unit, currentDevice, unit.unit.distribution, unit.inOrOut, unit.toSocketId, thisHubDirection, fromSocketId, pluged);
					}
				}
			}
		}

		/// <summary>
		/// Same same-side veto as the device version above, except that only the far device is
		/// checked for being a combo hub.
		/// </summary>
		protected override bool PlugInDoIfSwitchCheckInToOutCondition(WaterDragCable secondDragCable, ref bool pluged, bool checkLoop, bool checkInToOut, ElecSubsUnitInOut.InOrOut direction)
		{
			if (checkInToOut && secondDragCable.connectedHub && !secondDragCable.connectedHub.currentDevice.isComboHub())
			{
				if (secondDragCable.connectedHub.currentDevice.inHub == secondDragCable.connectedHub)
				{
					if (currentDevice.inHub == this)
					{
						pluged = false;
						return false;
					}
				}
				else if (currentDevice.outHub == this)
				{
					pluged = false;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Rejects the cable when the far device can already be reached from the current device in
		/// this direction, by setting pluged to false and returning false.
		/// </summary>
		protected override bool PlugInDoIfSwitchCheckLoopCondition(WaterDragCable secondDragCable, ref bool pluged, bool checkLoop, bool checkInToOut, ElecSubsUnitInOut.InOrOut direction)
		{
			if (checkLoop && secondDragCable.connectedHub && !secondDragCable.connectedHub.currentDevice.isComboHub())
			{
				if (!checkIfNoLoop(currentDevice, secondDragCable.connectedHub.currentDevice, direction))
				{
					pluged = false;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Links the two sets of units that this switch now joins. First, if the switch itself
		/// should be added and direction is Out, it is registered for calculation with each
		/// non-switch unit in unitsConn. Then every pair from unitsConn and unitsConnHub is linked
		/// with the product of their shares. Example: shares 0.5 and 0.4 give 0.2.
		/// </summary>
		protected override void PlugInDoIfSwitchConnecting(WaterDragCable cable, ref bool pluged, ElecSubsUnitInOut.InOrOut direction, List<ElecSubsUnitInOut> unitsConn, List<ElecSubsUnitInOut> unitsConnHub)
		{
			if (currentDevice.shouldBeAdd())
			{
				for (int index = 0; index < unitsConn.Count; index++)
				{
					if (unitsConn[index].unit.unit.getSection())
					{
						if (direction == ElecSubsUnitInOut.InOrOut.Out)
						{
							AddOrRemoveConnectingSectionToCalculate(currentDevice, unitsConn[index].unit.unit, unitsConn[index].unit.distribution, unitsConn[index].fromSocketId, pluged);
						}
					}
					else
					{
						if (direction == ElecSubsUnitInOut.InOrOut.Out && !unitsConn[index].unit.unit.isSwitch())
						{
							AddOrRemoveConnectingDeviceToCalculate(currentDevice, unitsConn[index].unit.unit, unitsConn[index].unit.distribution, unitsConn[index].fromSocketId, pluged);
						}
					}
				}
			}
			// Pairs are sorted by section and switch status. A switch member is registered for
			// calculation only when its own record is In, and a pair of two switches is never
			// linked.
			for (int indexConn = 0; indexConn < unitsConn.Count; indexConn++)
			{
				if (unitsConn[indexConn].unit.unit.getSection())
				{
					for (int index = 0; index < unitsConnHub.Count; index++)
					{
						if (unitsConnHub[index].unit.unit.getSection())
						{
							AddOrRemoveConnectingSectionToSection(unitsConn[indexConn].unit.unit, unitsConnHub[index].unit.unit, unitsConnHub[index].unit.distribution * unitsConn[indexConn].unit.distribution, unitsConn[indexConn].inOrOut, unitsConnHub[index].toSocketId, unitsConnHub[index].inOrOut, unitsConn[indexConn].toSocketId, pluged);
						}
						else
						{
							if (!unitsConnHub[index].unit.unit.isSwitch())
							{
								AddOrRemoveConnectingDeviceToSection(unitsConnHub[index].unit.unit, unitsConn[indexConn].unit.unit, unitsConn[indexConn].unit.distribution * unitsConnHub[index].unit.distribution, unitsConnHub[index].inOrOut, unitsConn[indexConn].toSocketId, unitsConn[indexConn].inOrOut, unitsConnHub[index].toSocketId, pluged);
							}
							// A switch on the unitsConnHub side that faces In is registered for
							// calculation against the section.
							if (unitsConnHub[index].inOrOut == ElecSubsUnitInOut.InOrOut.In && unitsConnHub[index].unit.unit.isSwitch())
							{
								AddOrRemoveConnectingSectionToCalculate(unitsConnHub[index].unit.unit, unitsConn[indexConn].unit.unit, unitsConnHub[index].unit.distribution * unitsConn[indexConn].unit.distribution, unitsConnHub[index].toSocketId, pluged);
							}
						}
					}
				}
				else
				{
					for (int index = 0; index < unitsConnHub.Count; index++)
					{
						if (unitsConnHub[index].unit.unit.getSection())
						{
							if (!unitsConn[indexConn].unit.unit.isSwitch())
							{
								AddOrRemoveConnectingDeviceToSection(unitsConn[indexConn].unit.unit, unitsConnHub[index].unit.unit, unitsConnHub[index].unit.distribution * unitsConn[indexConn].unit.distribution, unitsConn[indexConn].inOrOut, unitsConnHub[index].toSocketId, unitsConnHub[index].inOrOut, unitsConn[indexConn].toSocketId, pluged);
							}
							if (unitsConn[indexConn].inOrOut == ElecSubsUnitInOut.InOrOut.In && unitsConn[indexConn].unit.unit.isSwitch())
							{
								AddOrRemoveConnectingSectionToCalculate(unitsConn[indexConn].unit.unit, unitsConnHub[index].unit.unit, unitsConn[indexConn].unit.distribution * unitsConnHub[index].unit.distribution, unitsConn[indexConn].toSocketId, pluged);
							}
						}
						else
						{
							// Two plain devices are linked directly; a pair containing one switch
							// goes to the calculation helpers below instead.
							if (!unitsConn[indexConn].unit.unit.isSwitch() && !unitsConnHub[index].unit.unit.isSwitch())
							{
								AddOrRemoveConnectingDeviceToDevice(unitsConn[indexConn].unit.unit, unitsConnHub[index].unit.unit, unitsConnHub[index].unit.distribution * unitsConn[indexConn].unit.distribution, unitsConn[indexConn].inOrOut, unitsConnHub[index].toSocketId, unitsConnHub[index].inOrOut, unitsConn[indexConn].toSocketId, pluged);
							}
							if (unitsConn[indexConn].inOrOut == ElecSubsUnitInOut.InOrOut.In && unitsConn[indexConn].unit.unit.isSwitch() && !unitsConnHub[index].unit.unit.isSwitch())
							{
								AddOrRemoveConnectingDeviceToCalculate(unitsConn[indexConn].unit.unit, unitsConnHub[index].unit.unit, unitsConn[indexConn].unit.distribution * unitsConnHub[index].unit.distribution, unitsConn[indexConn].toSocketId, pluged);
							}
							if (unitsConnHub[index].inOrOut == ElecSubsUnitInOut.InOrOut.In && unitsConnHub[index].unit.unit.isSwitch() && !unitsConn[indexConn].unit.unit.isSwitch())
							{
								AddOrRemoveConnectingDeviceToCalculate(unitsConnHub[index].unit.unit, unitsConn[indexConn].unit.unit, unitsConn[indexConn].unit.distribution * unitsConnHub[index].unit.distribution, unitsConnHub[index].toSocketId, pluged);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Plays the fixed clip index 11 from the SoundManager singleton's environment clips.
		/// </summary>
		public override void PlayPlugInSound()
		{
			UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayClip(UltimateSurvival.MonoSingleton<SoundManager>.Instance.envSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.envClips, 11, false);
		}
	}
}
