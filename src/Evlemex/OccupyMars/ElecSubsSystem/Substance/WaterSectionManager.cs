/*
 * Pools the stored amount and capacity of a group of water-network devices, and once per update
 * tick moves substance from connected neighbours into the pool or to the group's consumers. The
 * update runs in order: doBeforeUpdate snapshots the store, updateMethod pulls from neighbours and
 * meets demand, then doAfterUpdate clamps overflow and refreshes the snapshot. Non-consuming
 * sections report their flow rate from that snapshot, capped by a fixed maximum. Demand is met
 * from neighbour flow before the section's own store, and any surplus that cannot be stored goes
 * back to its sources in proportion to what each gave. Building pieces join and leave a section
 * through AddPieceToSection and RemovePieceFromSection, and a death action is registered on each
 * piece.
 */
using System;
using System.Collections.Generic;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.Pieces;
using Evlemex.OccupyMars.WaterSpotSytem;
using UltimateSurvival;
using UnityEngine;
using StoreDevices = Evlemex.OccupyMars.ElecSubsSystem.BaseElecSubsManager<Evlemex.OccupyMars.ElecSubsSystem.Substance.WaterDragCable, Evlemex.OccupyMars.ElecSubsSystem.Substance.SingleWaterDevice, Evlemex.OccupyMars.ElecSubsSystem.Substance.WaterSectionManager, Evlemex.OccupyMars.ElecSubsSystem.Substance.WaterHubManager, Evlemex.OccupyMars.ElecSubsSystem.Substance.WaterContainer>.StoreDevices;
using HubDir = Evlemex.OccupyMars.ElecSubsSystem.BaseHubManager<Evlemex.OccupyMars.ElecSubsSystem.Substance.WaterDragCable, Evlemex.OccupyMars.ElecSubsSystem.Substance.SingleWaterDevice, Evlemex.OccupyMars.ElecSubsSystem.Substance.WaterSectionManager, Evlemex.OccupyMars.ElecSubsSystem.Substance.WaterHubManager, Evlemex.OccupyMars.ElecSubsSystem.Substance.WaterContainer>.ElecSubsUnitInOut.InOrOut;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.ElecSubsSystem.Substance
{
	public class WaterSectionManager : BaseSectionManager<WaterSectionManager, SingleWaterDevice, WaterDragCable, WaterHubManager, WaterContainer>
	{
		public SubstanceType substance;
		/// <summary>
		/// Total capacity, made up of the capacity of each added device plus, for oxygen, piece
		/// volume times OXYGEN_PER_1_VOLUME.
		/// </summary>
		public float maxStoreValue;
		/// <summary>
		/// Pooled amount for the whole section; devices hand their own store over to it when added.
		/// </summary>
		[SerializeField] private float actualStoreValue;
		/// <summary>
		/// Snapshot of actualStoreValue taken around each update; non-consuming rate getters read
		/// it so the flow reported during a tick does not shift while the store changes.
		/// </summary>
		[SerializeField] private float actualStoreValueBeforeUpdate;
		public float lastStoredValue;

		/// <summary>
		/// Adds produced substance, raises the produced event with the full amount, then clamps to
		/// capacity, so the event can report more than was actually kept.
		/// </summary>
		public void AddGeneratedToStore(float value)
		{
			actualStoreValue += value;
			MonoSingleton<GameEvents>.Instance.CallOnSubstanceProduced(substance, value);
			updateWaterDeleteTooMuch();
		}

		public override bool CanSwapSubstance()
		{
			return false;
		}

		/// <summary>
		/// Moves the device's own store into the pool and zeroes it on the device, so the amount is
		/// counted only once; the device's rates and capacity are added to the section totals.
		/// </summary>
		public override void AddToSection(SingleWaterDevice device)
		{
			//need add value to actualStoreValue and device maxStoreValue
			float value = device.getActualStore();
			device.setActualStore(0);
			actualStoreValue += value;
			deviceInSection.Add(device);
			device.setSection(this);
			AddToValuePerHourDay(device.GetValuePerHourDay());
			AddToValuePerHourNight(device.GetValuePerHourNight());
			maxStoreValue += device.getMaxStore();
		}

		/// <summary>
		/// Totals are only subtracted when the device was really in the list, so removing the same
		/// device twice does not subtract twice.
		/// </summary>
		public override void RemoveFromSection(SingleWaterDevice device)
		{
			if (deviceInSection.Remove(device))
			{
				AddToValuePerHourDay(-device.GetValuePerHourDay());
				AddToValuePerHourNight(-device.GetValuePerHourNight());
				actualStoreValue -= device.getActualStore();
				maxStoreValue -= device.getMaxStore();
			}
		}

		/// <summary>
		/// Unlike RemoveFromSection, this leaves rates, store and capacity unchanged and only
		/// unlinks the device.
		/// </summary>
		public void DestroyInSection(SingleWaterDevice device)
		{
			deviceInSection.Remove(device);
			device.section = null;
		}


		/// <summary>
		/// A merge happens only if the other section has devices. Its connections, rates, store and
		/// capacity are added, and each device is pointed at this section before the list is
		/// appended. Connections are appended as they are, without any check for duplicates.
		/// </summary>
		public override void AddAnotherSectionTothisSection(WaterSectionManager anotherSection)
		{
			if (anotherSection.deviceInSection.Count > 0)
			{
				connectedSections.AddRange(anotherSection.connectedSections);
				connectedUnits.AddRange(anotherSection.connectedUnits);
				AddToValuePerHourDay(anotherSection.GetValuePerHourDay());
				AddToValuePerHourNight(anotherSection.GetValuePerHourNight());
				actualStoreValue += anotherSection.getActualStore();
				maxStoreValue += anotherSection.getMaxStore();
				for (int i = 0; i < anotherSection.deviceInSection.Count; i++)
				{
					anotherSection.deviceInSection[i].setSection(this);
				}

				deviceInSection.AddRange(anotherSection.deviceInSection);
			}
		}

		/// <summary>
		/// Points serialized devices back to this section when it loads.
		/// </summary>
		private void Awake()
		{
			foreach (SingleWaterDevice wd in deviceInSection)
			{
				wd.section = this;
			}
		}

		/// <summary>
		/// Pulls substance from producing or storing neighbours into gainedValue, covers this
		/// section's demand from it and then from the store, and splits the result over the
		/// devices. With onlyCalculate set, neighbours and the real store are left untouched:
		/// nothing is removed from sources, nothing is added to storeDevices, and local copies hold
		/// the predicted store. Preview gives device predictions only.
		/// </summary>
		public override void updateMethod(ref List<StoreDevices> storeDevices, ref float gainedValue, bool onlyCalculate)
		{
			if (deviceInSection.Count == 0)
				return;
			// Set here and never cleared in this method, so while the flag stays true a repeated
			// call skips the transfer and only runs VerifyValues.
			if (!wasInsectedInHour)
			{
				wasInsectedInHour = true;
				for (int i = 0; i < connectedSections.Count; i++)
				{
					if (connectedSections[i].connected.hubDir == HubDir.connectSelf)
					{
						// The source section's first device decides whether the whole section can
						// supply.
						if (connectedSections[i].connected.unit.getSection().deviceInSection[0].canProducing() ||
						    connectedSections[i].connected.unit.getSection().deviceInSection[0].canStoring())
						{
							// The share is distribution × the source's 10-minute rate ÷ its
							// uniqueConn count, e.g. 0.5 × 8 ÷ 2 = 2. If the count is zero, an
							// error is logged and the share is not divided.
							float calcValue = 1f;
							if (connectedSections[i].connected.unit.getSection().uniqueConn.Count == 0)
							{
								Debug.LogError($"{gameObject.name} sections count was zero");
							}
							else
							{
								calcValue /= connectedSections[i].connected.unit.getSection().uniqueConn.Count;
							}

							calcValue *=
								(connectedSections[i].connected.distribution *
								 connectedSections[i].connected.unit.getSection().GetValuePer10MinNow());
							gainedValue += calcValue;
							if (!onlyCalculate)
							{
								connectedSections[i].connected.unit.getSection()
									.setActualStore(connectedSections[i].connected.unit.getSection().getActualStore() -
									                calcValue);
								// Records each source and the amount taken from it, so surplus can
								// be returned to it later in proportion.
								storeDevices.Add(new StoreDevices(connectedSections[i].connected.unit, calcValue));
							}
						}
					}
				}

				for (int i = 0; i < connectedUnits.Count; i++)
				{
					if (connectedUnits[i].connected.hubDir == HubDir.connectSelf)
					{
						if (connectedUnits[i].connected.unit.canStoring() || connectedUnits[i].connected.unit.canProducing())
						{
							// A directly connected unit gives distribution × its own 10-minute
							// rate, with no split between connections.
							float calcValue = connectedUnits[i].connected.distribution * connectedUnits[i].connected.unit.GetValuePer10MinNow();
							gainedValue += calcValue;
							if (!onlyCalculate)
							{
								connectedUnits[i].connected.unit.setActualStore(connectedUnits[i].connected.unit.getActualStore() -
								                                                calcValue);
								storeDevices.Add(new StoreDevices(connectedUnits[i].connected.unit, calcValue));
							}
						}
					}
				}

				//calculate values
				float valueOwned = GetValuePer10MinNow();
				// localGainedValue and localActualStore change during the demand step, while
				// gainedValue and actual keep the values from before it; the device shares below
				// use both.
				float localGainedValue = gainedValue;
				float localActualStore = getActualStore();
				float actual = getActualStore();
				float alreadyTookFromActualStore = 0f;
				// Demand comes from neighbour flow first, then from the store. E.g. demand 10,
				// gained 4, store 20: demand drops to 6, gained to 0, store to 14, and
				// alreadyTookFromActualStore becomes 6.
				if (deviceInSection[0].canConsuming())
				{
					if (valueOwned <= localGainedValue)
					{
						localGainedValue -= valueOwned;
						valueOwned = 0;
					}
					else
					{
						valueOwned -= localGainedValue;
						localGainedValue = 0;
						if (deviceInSection[0].canStoring())
						{
							if (actualStoreValue >= valueOwned)
							{
								if (!onlyCalculate)
								{
									setActualStore(actualStoreValue - valueOwned);
								}
								else
								{
									localActualStore = actualStoreValue - valueOwned;
								}

								alreadyTookFromActualStore = valueOwned;
								valueOwned = 0;
							}
							else
							{
								// The store cannot cover the rest, so it is emptied and the
								// remaining demand stays unmet.
								valueOwned -= actualStoreValue;
								alreadyTookFromActualStore = actualStoreValue;
								if (!onlyCalculate)
								{
									setActualStore(0);
								}
								else
								{
									localActualStore = 0;
								}
							}
						}
					}
				}

				// Holds the demand left uncovered. For a non-consuming section it keeps
				// GetValuePer10MinNow unchanged.
				valueMoreNeedPer10Min.Set(valueOwned);
				//end calculate values

				//set values to devivces
				if (deviceInSection[0].canStoring())
				{
					if (onlyCalculate)
					{
						// Preview branch, which caps the predicted store at capacity; toUsed is
						// the gained amount that does not fit.
						float willBeStoredAfterThisHour = localActualStore + localGainedValue;
						if (willBeStoredAfterThisHour > getMaxStore())
						{
							willBeStoredAfterThisHour = getMaxStore();
						}

						float valueWillBePut = willBeStoredAfterThisHour - localActualStore;
						float toUsed = localGainedValue - valueWillBePut;

						valueGained.Set(valueWillBePut);

						// A zero rate would make the demand ratio divide by zero, so each device
						// gets only its capacity share of what is stored.
						if (GetValuePer10MinNow() == 0f)
						{
							for (int j = 0; j < deviceInSection.Count; j++)
							{
								float how = valueWillBePut * (deviceInSection[j].getMaxStore() / maxStoreValue);
								deviceInSection[j].setValueGained(how);
								deviceInSection[j].setHowManyCanGet(how + toUsed + actual);
								deviceInSection[j].callSupplyEvent();
							}
						}
						else
						{
							for (int j = 0; j < deviceInSection.Count; j++)
							{
								// Each device's share is the amount used for demand (neighbour
								// part plus store part) split by its own rate, plus the stored
								// increase split by its capacity.
								float how = (gainedValue - localGainedValue + alreadyTookFromActualStore) *
								            ((deviceInSection[j].GetValuePer10MinNow()) / GetValuePer10MinNow()) +
								            valueWillBePut * (deviceInSection[j].getMaxStore() / maxStoreValue);
								deviceInSection[j].setValueGained(how);
								deviceInSection[j].setHowManyCanGet(how + toUsed + localActualStore);
								deviceInSection[j].callSupplyEvent();
							}
						}
					}
					else
					{
						// E.g. store 5, capacity 8, gained 6 from sources that gave 4 and 2: store
						// becomes 8, valueWillBePut is 3, toUsed is 3, and 2 and 1 go back to the
						// sources.
						float willBeStoredAfterThisHour = actualStoreValue + localGainedValue;
						if (willBeStoredAfterThisHour > getMaxStore())
						{
							willBeStoredAfterThisHour = getMaxStore();
						}

						float valueWillBePut = willBeStoredAfterThisHour - actualStoreValue;
						float toUsed = localGainedValue - valueWillBePut;

						valueGained.Set(valueWillBePut);

						if (GetValuePer10MinNow() == 0f)
						{
							for (int j = 0; j < deviceInSection.Count; j++)
							{
								float how = valueWillBePut * (deviceInSection[j].getMaxStore() / maxStoreValue);
								deviceInSection[j].setValueGained(how);
								deviceInSection[j].setHowManyCanGet(how + toUsed + actual);
								deviceInSection[j].callSupplyEvent();
							}
						}
						else
						{
							for (int j = 0; j < deviceInSection.Count; j++)
							{
								float how = (gainedValue - localGainedValue + alreadyTookFromActualStore) *
								            ((deviceInSection[j].GetValuePer10MinNow()) / GetValuePer10MinNow()) +
								            valueWillBePut * (deviceInSection[j].getMaxStore() / maxStoreValue);
								deviceInSection[j].setValueGained(how);
								deviceInSection[j].setHowManyCanGet(how + toUsed + getActualStore());
								deviceInSection[j].callSupplyEvent();
							}
						}

						// Commits the capped store only after the device shares have read
						// getActualStore above.
						setActualStore(willBeStoredAfterThisHour);

						float localSum = 0;
						for (int i = 0; i < storeDevices.Count; i++)
						{
							localSum += storeDevices[i].value;
						}

						// Returns surplus to each source in proportion to what it gave, going to
						// the source's section store when it has a section and to the unit itself
						// otherwise. A zero sum is skipped to avoid dividing by zero.
						if (localSum != 0)
						{
							if (toUsed != 0)
							{
								for (int i = 0; i < storeDevices.Count; i++)
								{
									float toG = (storeDevices[i].value / localSum) * toUsed;
									if (storeDevices[i].unit.getSection() == null)
									{
										storeDevices[i].unit.setActualStore(storeDevices[i].unit.getActualStore() + toG);
									}
									else
									{
										storeDevices[i].unit.getSection()
											.setActualStore(storeDevices[i].unit.getSection().getActualStore() + toG);
									}
								}
							}
						}
					}
				}
				else //no store
				{
					// With no storage, only demand can be met, e.g. gained 7 against demand 5
					// gives 5 used and toUsed 2.
					float valueWillBePut = Mathf.Clamp(gainedValue, 0, GetValuePer10MinNow());
					float toUsed = gainedValue - valueWillBePut;

					valueGained.Set(valueWillBePut);

					// With zero demand, devices get nothing and are only told how much they could
					// get; no supply event is raised here.
					if (GetValuePer10MinNow() == 0f)
					{
						for (int j = 0; j < deviceInSection.Count; j++)
						{
							deviceInSection[j].setValueGained(0);
							deviceInSection[j].setHowManyCanGet(toUsed);
						}
					}
					else
					{
						for (int j = 0; j < deviceInSection.Count; j++)
						{
							float how = valueWillBePut * ((deviceInSection[j].GetValuePer10MinNow()) / GetValuePer10MinNow());
							deviceInSection[j].setValueGained(how);
							deviceInSection[j].setHowManyCanGet(how + toUsed);
							deviceInSection[j].callSupplyEvent();
						}
					}

					// Surplus goes back to sources only in a real update, because storeDevices
					// stays empty during a preview.
					if (onlyCalculate == false)
					{
						float localSum = 0;
						for (int i = 0; i < storeDevices.Count; i++)
						{
							localSum += storeDevices[i].value;
						}

						if (localSum != 0)
						{
							if (toUsed != 0)
							{
								for (int i = 0; i < storeDevices.Count; i++)
								{
									float toG = (storeDevices[i].value / localSum) * toUsed;
									if (storeDevices[i].unit.getSection() == null)
									{
										storeDevices[i].unit.setActualStore(storeDevices[i].unit.getActualStore() + toG);
									}
									else
									{
										storeDevices[i].unit.getSection()
											.setActualStore(storeDevices[i].unit.getSection().getActualStore() + toG);
									}
								}
							}
						}
					}
				}

				//end set values to devices
			}

			// Runs on every call, including early returns from the transfer guard, but not when
			// the section is empty.
			VerifyValues();
		}

		/// <summary>
		/// Resets NaN store fields to 0 so they do not spread into later arithmetic.
		/// </summary>
		private void VerifyValues()
		{
			if (float.IsNaN(actualStoreValue))
			{
				actualStoreValue = 0f;
			}

			if (float.IsNaN(lastStoredValue))
			{
				lastStoredValue = 0f;
			}

			if (float.IsNaN(actualStoreValueBeforeUpdate))
			{
				actualStoreValueBeforeUpdate = 0f;
			}
		}

		/// <summary>
		/// Like the other rate getters, this reads deviceInSection[0], so the section must hold at
		/// least one device. A non-consuming section reports what it can supply: the snapshot
		/// store, capped by the per-10-minute maximum.
		/// </summary>
		public override float GetValuePer10MinDay()
		{
			if (deviceInSection[0].canConsuming())
			{
				return base.GetValuePer10MinDay();
			}
			else
			{
				return Mathf.Min(getActualStoreBeforeUpdate(), Values.ElecSubsValue.MAX_SPEED_PER_10MIN_WATER_DEVICE);
			}
		}

		public override float GetValuePer10MinNight()
		{
			if (deviceInSection[0].canConsuming())
			{
				return base.GetValuePer10MinNight();
			}
			else
			{
				return Mathf.Min(getActualStoreBeforeUpdate(), Values.ElecSubsValue.MAX_SPEED_PER_10MIN_WATER_DEVICE);
			}
		}

		public override float GetValuePer10MinNow()
		{
			if (deviceInSection[0].canConsuming())
			{
				return base.GetValuePer10MinNow();
			}
			else
			{
				return Mathf.Min(getActualStoreBeforeUpdate(), Values.ElecSubsValue.MAX_SPEED_PER_10MIN_WATER_DEVICE);
			}
		}

		/// <summary>
		/// Hourly figures cap at six times the 10-minute maximum.
		/// </summary>
		public override float GetValuePerHourDay()
		{
			if (deviceInSection[0].canConsuming())
			{
				return base.GetValuePerHourDay();
			}
			else
			{
				return Mathf.Min(getActualStoreBeforeUpdate(), Values.ElecSubsValue.MAX_SPEED_PER_10MIN_WATER_DEVICE * 6);
			}
		}

		public override float GetValuePerHourNight()
		{
			if (deviceInSection[0].canConsuming())
			{
				return base.GetValuePerHourNight();
			}
			else
			{
				return Mathf.Min(getActualStoreBeforeUpdate(), Values.ElecSubsValue.MAX_SPEED_PER_10MIN_WATER_DEVICE * 6);
			}
		}

		public override float GetValuePerHourNow()
		{
			if (deviceInSection[0].canConsuming())
			{
				return base.GetValuePerHourNow();
			}
			else
			{
				return Mathf.Min(getActualStoreBeforeUpdate(), Values.ElecSubsValue.MAX_SPEED_PER_10MIN_WATER_DEVICE * 6);
			}
		}

		/// <summary>
		/// Takes what it can from the pool and leaves the unmet rest in the ref argument, e.g.
		/// store 3 and want 5 gives store 0 and want 2.
		/// </summary>
		public void consumeSomeWater(ref float howManyWaterWant)
		{
			if (actualStoreValue >= howManyWaterWant)
			{
				actualStoreValue -= howManyWaterWant;
				howManyWaterWant = 0;
			}
			else
			{
				howManyWaterWant = (howManyWaterWant - actualStoreValue);
				actualStoreValue = 0;
			}
		}

		public override float getMaxStore()
		{
			return maxStoreValue;
		}

		public override float getActualStoreBeforeUpdate()
		{
			return actualStoreValueBeforeUpdate;
		}

		public override float getActualStore()
		{
			return actualStoreValue;
		}

		public override void setActualStore(float value)
		{
			actualStoreValue = value;
		}

		/// <summary>
		/// Sets all three store fields together, so the first update does not read a stale
		/// snapshot.
		/// </summary>
		public void InitializeStore(float value)
		{
			actualStoreValue = value;
			actualStoreValueBeforeUpdate = value;
			lastStoredValue = value;
		}

		/// <summary>
		/// Must run before updateMethod so the rate getters read this tick's starting store.
		/// </summary>
		public override void doBeforeUpdate()
		{
			actualStoreValueBeforeUpdate = actualStoreValue;
			lastStoredValue = actualStoreValue;
		}

		/// <summary>
		/// Only producing sections clamp overflow here; the snapshot is then refreshed for the next
		/// tick.
		/// </summary>
		public override void doAfterUpdate()
		{
			if (deviceInSection[0].canProducing())
			{
				updateWaterDeleteTooMuch();
			}

			actualStoreValueBeforeUpdate = actualStoreValue;
		}

		public void updateWaterDeleteTooMuch()
		{
			if (actualStoreValue > maxStoreValue)
			{
				actualStoreValue = maxStoreValue;
			}
		}

		[ContextMenu("ShowConnected")]
		public void showConnectingWith()
		{
			for (int i = 0; i < connectedUnits.Count; i++)
			{
				connectedUnits[i].connected.show();
			}
		}

		[ContextMenu("ShowConnectedSection")]
		public void showConnectingWithSections()
		{
			for (int i = 0; i < connectedSections.Count; i++)
			{
				connectedSections[i].connected.show();
			}
		}

		public override SubstanceType getSubstance()
		{
			return substance;
		}

		/// <summary>
		/// Drains the request from the section's own store first, then from supplying connected
		/// sections, then from connected storing units, and stops once nothing is left to remove.
		/// </summary>
		public override void removeStoreFromConnected(ref float howManyToRemove)
		{
			consumeSomeWater(ref howManyToRemove);

			if (howManyToRemove > 0)
			{
				List<SectionConnectingWith> sections = getConnectedWithSections();

				if (sections != null)
				{
					for (int i = 0; i < sections.Count; i++)
					{
						if (howManyToRemove == 0)
							break;
						if (sections[i].connected.hubDir == HubDir.connectSelf)
						{
							if (sections[i].connected.unit.canProducing() || sections[i].connected.unit.canStoring())
							{
								sections[i].connected.unit.getSection().consumeSomeWater(ref howManyToRemove);
							}
						}
					}
				}

				if (howManyToRemove > 0)
				{
					List<SectionConnectingWith> units = getConnectedWith();
					if (units != null)
					{
						for (int i = 0; i < units.Count; i++)
						{
							if (howManyToRemove == 0)
								break;
							if (units[i].connected.hubDir == HubDir.connectSelf && units[i].connected.unit.canStoring())
							{
								if (units[i].connected.unit.getActualStore() > howManyToRemove)
								{
									units[i].connected.unit.setActualStore(units[i].connected.unit.getActualStore() - howManyToRemove);
									howManyToRemove = 0;
								}
								else
								{
									howManyToRemove = (howManyToRemove - units[i].connected.unit.getActualStore());
									units[i].connected.unit.setActualStore(0);
								}
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// Estimates hourly supply from neighbours, their production and the reachable store.
		/// Several connections to the same source are counted together, and each gets an equal
		/// share so the source is not counted more than once, e.g. two links to one section add
		/// half of its rate each. Night and Now use this same figure.
		/// </summary>
		public override float GeHowManyCanGetPerHourDay(out float productionValue, out float storeValue)
		{
			float ret = 0;
			productionValue = 0;
			storeValue = 0;
			List<SectionConnectingWith> sections = getConnectedWithSections();
			
			if (sections != null)
			{
				for (int i = 0; i < sections.Count; i++)
				{
					if (sections[i].connected.hubDir == HubDir.connectSelf)
					{
						if (sections[i].connected.unit.canProducing() || sections[i].connected.unit.canStoring())
						{
							// The count starts at 1 for the connection itself, so the divisor
							// below is never zero.
							int howManyIsComplicated = 1;
							for (int j = 0; j < sections.Count; j++)
							{
								if (j!=i)
								{
									if (sections[j].connected.hubDir == HubDir.connectSelf)
									{
										if (sections[j].connected.unit.canProducing() || sections[j].connected.unit.canStoring())
										{
											if (sections[i].connected.unit.getSection() == sections[j].connected.unit.getSection())
											{
												howManyIsComplicated++;
											}
										}
									}
								}
							}

							float complic = 1;
							if (howManyIsComplicated > 0)
							{
								complic = 1 / (float)howManyIsComplicated;
							}
							
							ret += complic * sections[i].connected.unit.getSection().GetValuePerHourNow() *
								sections[i].connected.distribution;
							
							if (sections[i].connected.unit.canProducing())
							{
								// Production is read from the Well found in the unit's parents and
								// multiplied by 6 and the link's distribution.
								productionValue += complic * sections[i].connected.unit.GetComponentInParent<Well>().GetLastProduction(sections[i].connected.unit.getSubstance()) * 
								                   6 * sections[i].connected.distribution;
							}
							
							storeValue += complic *  sections[i].connected.unit.getSection().getActualStore();
						}
					}
				}
			}

			List<SectionConnectingWith> units = getConnectedWith();
			
			if (units != null)
			{
				for (int i = 0; i < units.Count; i++)
				{
					if (units[i].connected.hubDir == HubDir.connectSelf)
					{
						int howManyIsComplicated = 1;
						for (int j = 0; j < units.Count; j++)
						{
							if (j!=i)
							{
								if (units[j].connected.hubDir == HubDir.connectSelf)
								{
									if (units[j].connected.unit.canProducing() || units[j].connected.unit.canStoring())
									{
										if (units[i].connected.unit == units[j].connected.unit)
										{
											howManyIsComplicated++;
										}
									}
								}
							}
						}

						float complic = 1;
						if (howManyIsComplicated > 0)
						{
							complic = 1 / (float)howManyIsComplicated;
						}
						// Rate and store count only for storing units, while production counts for
						// any unit in a hub.
						if (units[i].connected.unit.canStoring())
						{
							ret += complic * units[i].connected.unit.GetValuePerHourNow() * units[i].connected.distribution;
							storeValue += complic *  units[i].connected.unit.getActualStore();
						}

						if (units[i].connected.unit.inHub)
						{
							float hv, sv;
							units[i].connected.unit.getHowManyCanGet(out hv, out sv);
							productionValue += complic * hv * units[i].connected.distribution;
						}
					}
				}
			}

			// The section's own store is added once, after every neighbour has been counted.
			storeValue += getActualStore();
			return ret;
		}

		public override float GeHowManyCanGetPerHourNight(out float productionValue, out float storeValue)
		{
			return GeHowManyCanGetPerHourDay(out productionValue, out storeValue);
		}

		public override float GeHowManyCanGetPerHourNow(out float productionValue, out float storeValue)
		{
			return GeHowManyCanGetPerHourDay(out productionValue, out storeValue);
		}

		/// <summary>
		/// Links the piece to this section according to substance and adds its device. Oxygen also
		/// adds capacity from the piece's volume. Water and oxygen register a death action, oxygen
		/// in slot 2 and water in slot 1; other substances only add the methane device.
		/// </summary>
		public override void AddPieceToSection(PieceParameters piece)
		{
			base.AddPieceToSection(piece);
			if (substance == SubstanceType.Oxygen)
			{
				piece.OxygenSection = this;
				if (piece.oxygenDevice)
				{
					AddToSection(piece.oxygenDevice);
					maxStoreValue += piece.Volume * Values.ElecSubsValue.OXYGEN_PER_1_VOLUME;
				}
				System.Action action = () => OnPieceDeath(piece);
				piece.BuildingDeathActions.ElecSubSectionDeathAction[2] = action;
			}
			else if (substance == SubstanceType.Water)
			{
				piece.WaterSection = this;
				if (piece.waterDevice)
				{
					AddToSection(piece.waterDevice);
				}
				System.Action action = () => OnPieceDeath(piece);
				piece.BuildingDeathActions.ElecSubSectionDeathAction[1] = action;
			}
			else
			{
				if (piece.methaneDevice)
				{
					AddToSection(piece.methaneDevice);
				}
			}
		}

		/// <summary>
		/// Reverses AddPieceToSection, including the oxygen capacity from volume. The death action
		/// is not cleared here.
		/// </summary>
		public override void RemovePieceFromSection(PieceParameters piece)
		{
			base.RemovePieceFromSection(piece);

			if (substance == SubstanceType.Oxygen)
			{
				piece.OxygenSection = null;
				if (piece.oxygenDevice)
				{
					RemoveFromSection(piece.oxygenDevice);
					maxStoreValue -= piece.Volume * Values.ElecSubsValue.OXYGEN_PER_1_VOLUME;
				}
			}
			else if (substance == SubstanceType.Water)
			{
				piece.WaterSection = null;
				if (piece.waterDevice)
				{
					RemoveFromSection(piece.waterDevice);
				}
			}
			else
			{
				if (piece.methaneDevice)
				{
					RemoveFromSection(piece.methaneDevice);
				}
			}
		}

		/// <summary>
		/// Unregisters the merged section from the building of its first piece, so it needs at
		/// least one piece. Its connections are copied, then each piece is moved over.
		/// </summary>
		public override void MergePieceParametersSection(WaterSectionManager sectionToMerge)
		{
			if (sectionToMerge.substance == SubstanceType.Water)
			{
				sectionToMerge.Pieces[0].BuildingPiece.GetBuilding().RemoveWaterSection(sectionToMerge);
			}
			else if (sectionToMerge.substance == SubstanceType.Oxygen)
			{
				sectionToMerge.Pieces[0].BuildingPiece.GetBuilding().RemoveOxygenSection(sectionToMerge);
			}

			foreach (SectionConnectingWith con in sectionToMerge.connectedUnits)
			{
				addConnectingWith(con);
			}
			foreach (SectionConnectingWith con in sectionToMerge.connectedSections)
			{
				addConnectingWithSection(con);
			}
			// Iterates from the end so index i stays valid if RemovePieceFromSection shrinks
			// Pieces.
			for (int i = sectionToMerge.Pieces.Count - 1; i >= 0; i--)
			{
				PieceParameters piece = sectionToMerge.Pieces[i];
				sectionToMerge.RemovePieceFromSection(piece);
				AddPieceToSection(piece);
			}
		}

		/// <summary>
		/// Destroys the piece's device and removes the piece. If that was the last piece, the
		/// section unregisters from its building and destroys its GameObject; otherwise the
		/// GameObject is queued in SectionsBeforeRemove.
		/// </summary>
		protected override void OnPieceDeath(PieceParameters piece)
		{
			base.OnPieceDeath(piece);

			if (substance == SubstanceType.Water && piece.waterDevice)
			{
				piece.waterDevice.onManualDestroy();
			}
			else if (substance == SubstanceType.Oxygen && piece.oxygenDevice)
			{
				piece.oxygenDevice.onManualDestroy();
			}

			RemovePieceFromSection(piece);
			if (Pieces.Count == 0)
			{
				if (gameObject != null)
				{
					if (piece.BuildingPiece.GetBuilding())
					{
						if (substance == SubstanceType.Water)
						{
							piece.BuildingPiece.GetBuilding().RemoveWaterSection(this);
						}
						else if (substance == SubstanceType.Oxygen)
						{
							piece.BuildingPiece.GetBuilding().RemoveOxygenSection(this);
						}
					}

					Destroy(gameObject);
				}
			}
			else
			{
				MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler.SectionsBeforeRemove.Add(gameObject);
			}
		}

		/// <summary>
		/// Clears the same slot AddPieceToSection used: 1 for water and 2 for oxygen.
		/// </summary>
		protected override void RemoveDeathAction(PieceParameters piece)
		{
			base.RemoveDeathAction(piece);

			if (substance == SubstanceType.Water)
			{
				piece.BuildingDeathActions.ElecSubSectionDeathAction[1] = null;
			}
			else if (substance == SubstanceType.Oxygen)
			{
				piece.BuildingDeathActions.ElecSubSectionDeathAction[2] = null;
			}
		}
	}
}
