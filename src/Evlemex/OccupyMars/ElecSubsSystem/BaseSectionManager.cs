/*
 * Generic base for a section, a group of devices sharing one substance network. It keeps the
 * section's per-hour day and night totals, its building pieces, and two connection lists:
 * connectedSections for other sections and connectedUnits for single units. uniqueConn counts the
 * connections through each unit across both lists, and the connected event fires only when a new
 * through unit appears. updateMethod runs once until wasInsectedInHour is reset. It adds up supply
 * from producing sections and from storing or producing units, clamps that to this section's need,
 * takes from stores and returns any surplus to them in proportion, then splits the gain among
 * devices by their demand. Recalculate resets the guard and runs the same pass without touching
 * stores. Many virtual members are empty or zero hooks for subclasses.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;

using UltimateSurvival.Building;

namespace Evlemex.OccupyMars.ElecSubsSystem
{
	//object that content grow of devices consuming and producing substance 
	//BaseSectionManager childs is BaseSingleDevice childs memnbers
	public class BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType> :
		MonoBehaviour
		where SectionType : BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType>
		where DeviceType : BaseSingleDevice<DeviceType, SectionType, DragCableType, HubType, ContainerType>
		where DragCableType : DragCable<DragCableType, HubType, DeviceType, SectionType, ContainerType>
		where HubType : BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>
		where ContainerType : BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType>
	{
		/// <summary>
		/// updateMethod returns at once when this is empty. For each connected section, element 0
		/// of its list decides whether that section counts as producing.
		/// </summary>
		public List<DeviceType> deviceInSection = new List<DeviceType>();
		/// <summary>
		/// Gain from the last update, clamped to between 0 and GetValuePer10MinNow.
		/// </summary>
		public Value<float> valueGained = new Value<float>(0f);
		/// <summary>
		/// Guard that lets updateMethod run its body only once until it is reset to false;
		/// Recalculate does that reset.
		/// </summary>
		public bool wasInsectedInHour=false;
		protected List<PieceParameters> pieces = new List<PieceParameters>();
		public List<PieceParameters> Pieces => pieces;
		protected List<SectionConnectingWith> connectedSections = new List<SectionConnectingWith>();
		protected List<SectionConnectingWith> connectedUnits = new List<SectionConnectingWith>();
		/// <summary>
		/// Reference count of connections per through unit across both lists; a key is removed when
		/// its count falls to 0. In updateMethod, a producing section's Count divides its output
		/// among the units it supplies through.
		/// </summary>
		public Dictionary<ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>, int>
			uniqueConn = new Dictionary<ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>, int>();

		protected BuildingHolder building;
		/// <summary>
		/// Shortfall from the last update: this section's 10-minute need minus the clamped gain.
		/// </summary>
		public Value<float> valueMoreNeedPer10Min = new Value<float>(0f);
		public BuildingHolder Building { get => building; set => building = value; }

		/// <summary>
		/// Running totals changed only by the AddTo methods, which devices call with the difference
		/// between their old and new rates.
		/// </summary>
		[SerializeField]
		protected float allValuePerHourDay;
		[SerializeField]
		protected float allValuePerHourNight;
		
		/// <summary>
		/// A 10-minute value is the per-hour value divided by 6; for example, 30 per hour gives 5.
		/// </summary>
		public virtual float GetValuePer10MinDay()
		{
			return allValuePerHourDay / 6.0f;
		}
		public virtual float GetValuePer10MinNight()
		{
			return allValuePerHourNight / 6.0f;
		}
		public virtual float GetValuePer10MinNow()
		{
			// Day or night is decided by whether the power manager can currently produce energy.
			if (MainTimeControler.powerManager.canProduceEnergy)
				return allValuePerHourDay / 6.0f;
			else
				return allValuePerHourNight / 6.0f;
		}
		public virtual float GetValuePerHourDay()
		{
			return allValuePerHourDay;
		}
		public virtual float GetValuePerHourNight()
		{
			return allValuePerHourNight;
		}
		public virtual float GetValuePerHourNow()
		{
			if (MainTimeControler.powerManager.canProduceEnergy)
				return allValuePerHourDay;
			else
				return allValuePerHourNight;
		}

		public virtual void AddToValuePerHourDay(float value)
		{
			allValuePerHourDay += value;
		}
		public virtual void AddToValuePerHourNight(float value)
		{
			allValuePerHourNight += value;
		}

		/// <summary>
		/// List reused by Recalculate so it allocates nothing. It stays empty there, because
		/// calculate-only mode records no stores.
		/// </summary>
		private List<BaseElecSubsManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.StoreDevices> storeDevicesCacheForCalculating = new List<BaseElecSubsManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.StoreDevices>();
		/// <summary>
		/// Pairs a connection with the unit it passes through; that unit is the key into
		/// uniqueConn.
		/// </summary>
		public class SectionConnectingWith
        {
			public ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith connected;
			public ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> through;
			public SectionConnectingWith()
			{
				this.connected = null;
				this.through = null;
            }
			public SectionConnectingWith( ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith connected, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> through)
			{
				this.connected = connected;
				this.through = through;
            }
        }
		public virtual void AddToSection(DeviceType device)
		{
		}
		public virtual void RemoveFromSection(DeviceType baseSingleDevice)
		{
		}

		public virtual void AddAnotherSectionTothisSection(SectionType anotherSection)
		{
		}

		public virtual void AddPieceToSection(PieceParameters piece)
		{
			pieces.Add(piece);
		}
		public virtual void RemovePieceFromSection(PieceParameters piece)
		{
			pieces.Remove(piece);
			RemoveDeathAction(piece);
		}
		protected virtual void RemoveDeathAction(PieceParameters piece)
		{
		}

		public virtual bool CanSwapSubstance()
		{
			return true;
		}
		public virtual void RemoveConnectingWith(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith newConnectingWith,
			ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> through)
		{
			// An entry matches on unit, distribution (compared approximately, as a float), socket
			// id and hub direction. Only the first match is removed. With no match nothing
			// changes; with a match, through must be a key in uniqueConn.
			for (int i = 0; i < connectedUnits.Count; i++)
			{
				if (connectedUnits[i].connected.unit == newConnectingWith.unit &&
					Mathf.Approximately( connectedUnits[i].connected.distribution , newConnectingWith.distribution )&&
					connectedUnits[i].connected.socketId==newConnectingWith.socketId &&
					connectedUnits[i].connected.hubDir==newConnectingWith.hubDir)
				{
					uniqueConn[through]--;
					if (uniqueConn[through] == 0)
						uniqueConn.Remove(through);
					connectedUnits.RemoveAt(i);
					return;
				}
			}
		}
		public virtual void RemoveConnectingWithSection(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith newConnectingWith,
			ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> through)
		{
			// Same matching and reference counting as RemoveConnectingWith, applied to the list of
			// connected sections.
			for (int i = 0; i < connectedSections.Count; i++)
			{
				if (connectedSections[i].connected.unit == newConnectingWith.unit &&
					Mathf.Approximately(connectedSections[i].connected.distribution, newConnectingWith.distribution) &&
					connectedSections[i].connected.socketId == newConnectingWith.socketId &&
					connectedSections[i].connected.hubDir == newConnectingWith.hubDir)
				{
					uniqueConn[through]--;
					if (uniqueConn[through] == 0)
						uniqueConn.Remove(through);
					connectedSections.RemoveAt(i);
					return;
				}
			}
		}
		public virtual void AddConnectingWith(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith newConnectingWith,
			ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> through)
		{
			connectedUnits.Add(new SectionConnectingWith(newConnectingWith, through));
			// Only the first connection through a given unit raises the section-connected event;
			// later ones just raise the count.
			if (uniqueConn.ContainsKey(through))
				uniqueConn[through]++;
			else
			{
				uniqueConn.Add(through, 1);
				MonoSingleton<GameEvents>.Instance.CallOnElecSubsSectionConnected(getSubstance(), this,newConnectingWith.unit);
			}
		}
		public virtual void AddConnectingWithSection(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith newConnectingWith,
			ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> through)
		{
			connectedSections.Add(new SectionConnectingWith(newConnectingWith, through));
			if (uniqueConn.ContainsKey(through))
				uniqueConn[through]++;
			else
			{
				uniqueConn.Add(through, 1);
				MonoSingleton<GameEvents>.Instance.CallOnElecSubsSectionConnected(getSubstance(), this, newConnectingWith.unit);
			}
		}
		public virtual void addConnectingWith(SectionConnectingWith connectingWith)
		{
			// Unlike AddConnectingWith, these variants take a prebuilt entry and never raise the
			// connected event.
			connectedUnits.Add(connectingWith);
			if (uniqueConn.ContainsKey(connectingWith.through))
				uniqueConn[connectingWith.through]++;
			else
				uniqueConn.Add(connectingWith.through, 1);
		}
		public virtual void addConnectingWithSection(SectionConnectingWith connectingWith)
		{
			connectedSections.Add(connectingWith);
			if (uniqueConn.ContainsKey(connectingWith.through))
				uniqueConn[connectingWith.through]++;
			else
				uniqueConn.Add(connectingWith.through, 1);
		}
		public void Recalculate()
		{
			// Runs updateMethod with onlyCalculate set to true. Stores are not charged or
			// refunded, but valueGained, valueMoreNeedPer10Min and the devices' values are still
			// updated.
			storeDevicesCacheForCalculating.Clear();
			float gainedValue = 0;
			wasInsectedInHour = false;
			updateMethod(ref storeDevicesCacheForCalculating, ref gainedValue,true);
		}

		public virtual void updateMethod(ref List<BaseElecSubsManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.StoreDevices> storeDevices,
			ref float gainedValue, bool onlyCalculate)
		{
			if (deviceInSection.Count == 0) return;
			if (!wasInsectedInHour)
			{
				wasInsectedInHour = true;
				// A connected section adds 1/uniqueConn.Count × distribution × its 10-minute
				// value. Example: output 12, distribution 0.5 and 3 unique connections give 1/3 ×
				// 0.5 × 12 = 2.
				for (int i = 0; i < connectedSections.Count; i++)
				{
					if (connectedSections[i].connected.unit.getSection().deviceInSection[0].canProducing())
					{
						float div = 1f / connectedSections[i].connected.unit.getSection().uniqueConn.Count;
						gainedValue += div
							* connectedSections[i].connected.distribution
							* connectedSections[i].connected.unit.getSection().GetValuePer10MinNow();
					}
				}
				for (int i = 0; i < connectedUnits.Count; i++)
				{
					// Storing is checked first, so a unit that can both store and produce counts
					// as a store. Outside calculate-only mode, its share is taken from its store
					// at once and recorded for a possible refund.
					if (connectedUnits[i].connected.unit.canStoring())
					{
						float storeShare = connectedUnits[i].connected.distribution
							* connectedUnits[i].connected.unit.GetValuePer10MinNow();
						gainedValue += storeShare;
						if (!onlyCalculate)
						{
							connectedUnits[i].connected.unit.setActualStore
								(connectedUnits[i].connected.unit.getActualStore() - storeShare);
							storeDevices.Add(new BaseElecSubsManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.StoreDevices(
								connectedUnits[i].connected.unit, storeShare));
						}
					}
					else if (connectedUnits[i].connected.unit.canProducing())
					{
						gainedValue += connectedUnits[i].connected.distribution
							* connectedUnits[i].connected.unit.GetValuePer10MinNow();
					}
				}
				// Example: need 5 and gain 8 give a clamped gain of 5, a shortfall of 0 and a
				// surplus of 3. A negative gain clamps to 0.
				float clampedGain = Mathf.Clamp(gainedValue, 0f, GetValuePer10MinNow());
				valueGained.Set(clampedGain);
				valueMoreNeedPer10Min.Set(GetValuePer10MinNow() - clampedGain);
				// Supply left over beyond this section's need.
				float gainedValueFinal = gainedValue - clampedGain;
				if (!onlyCalculate)
				{
					float sum = 0;
					for (int i = 0; i < storeDevices.Count; i++)
						sum += storeDevices[i].value;
					// The surplus goes back to stores in proportion to what each gave. Stores that
					// gave 2 and 6 (sum 8) with a surplus of 3 get 0.75 and 2.25. This is skipped
					// when nothing was drawn or there is no surplus, so the sum is never used as a
					// divisor at 0.
					if (sum != 0 && gainedValueFinal != 0)
					{
						for (int i = 0; i < storeDevices.Count; i++)
						{
							float returnedShare = (storeDevices[i].value / sum)
								* gainedValueFinal;
							storeDevices[i].unit.setActualStore(
								storeDevices[i].unit.getActualStore() + returnedShare);
						}
					}
				}
				// With zero demand no proportion can be computed: every device gains 0, and its
				// can-get value is the whole surplus.
				if (GetValuePer10MinNow() == 0)
				{
					for (int i = 0; i < deviceInSection.Count; i++)
					{
						deviceInSection[i].setValueGained(0f);
						deviceInSection[i].setHowManyCanGet(0f + gainedValueFinal);
						deviceInSection[i].callSupplyEvent();
					}
					SetHowManyValueCanGet(gainedValueFinal);
				}
				else
				{
					float howManySet = 0;
					for (int i = 0; i < deviceInSection.Count; i++)
					{
						// Each device gets a share in proportion to its own demand: section need
						// 5, device need 2 and clamped gain 4 give 1.6. Each device's can-get
						// value adds the full surplus on top. callSupplyEvent comes after
						// setValueGained so the device sees the new value.
						float value = clampedGain * (deviceInSection[i].GetValuePer10MinNow() / GetValuePer10MinNow());
						deviceInSection[i].setValueGained(value);
						deviceInSection[i].setHowManyCanGet(value + gainedValueFinal);
						howManySet += value;
						deviceInSection[i].callSupplyEvent();
					}
					SetHowManyValueCanGet(howManySet + gainedValueFinal);
				}
			}
		}

		/// <summary>
		/// Store members are neutral defaults here: zero capacity, zero store, and a no-op setter.
		/// </summary>
		public virtual float getMaxStore()
		{
			return 0;
		}

		//for consumers
		public virtual float getActualStoreBeforeUpdate()
		{
			return 0;
		}
		//for producers
		public virtual float getActualStore()
		{
			return 0;
		}

		public virtual void setActualStore(float value)
		{
		}
		//used in getActualStore for producer and getActualStoreBeforeUpdate for consumer
		public virtual void doBeforeUpdate()
		{
		}

		public virtual void doAfterUpdate()
		{
		}

		//used in updateMethod to calculating gainedValue for producer
		//and get connected producers
		public virtual List<SectionConnectingWith> getConnectedWith()
		{
			return connectedUnits;
		}
		public virtual List<SectionConnectingWith> getConnectedWithSections()
		{
			return connectedSections;
		}

		/// <summary>
		/// Used by the connected event; the default substance is Power.
		/// </summary>
		public virtual SubstanceType getSubstance()
		{
			return SubstanceType.Power;
		}

		public virtual float getHowManyValueMoreNeedPer10Min()
		{
			return valueMoreNeedPer10Min.Get();
		}

		public virtual void removeStoreFromConnected(ref float howManyToRemove)
		{
		}
		//return how many he can get
		public virtual float GeHowManyCanGetPerHourDay(out float productionValue, out float storeValue)
		{
			productionValue = 0f;
			storeValue = 0f;
			return 0f;
		}
		public virtual float GeHowManyCanGetPerHourNight(out float productionValue, out float storeValue)
		{
			productionValue = 0f;
			storeValue = 0f;
			return 0f;
		}
		public virtual float GeHowManyCanGetPerHourNow(out float productionValue, out float storeValue)
		{
			productionValue = 0f;
			storeValue = 0f;
			return 0f;
		}

		public virtual float getValueGained()
		{
			return valueGained.Get();
		}

		/// <summary>
		/// Empty hooks for subclasses, like OnPieceDeath and SetHowManyValueCanGet below;
		/// updateMethod passes the final can-get total to SetHowManyValueCanGet.
		/// </summary>
		public virtual void MergePieceParametersSection(SectionType sectionToMerge)
		{
		}


		protected virtual void OnPieceDeath(PieceParameters piece)
		{
		}

		protected virtual void SetHowManyValueCanGet(float value)
		{
		}


	}
}
