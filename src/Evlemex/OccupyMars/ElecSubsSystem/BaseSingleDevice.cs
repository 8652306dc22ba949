/*
 * Abstract generic base for a single device inside a section. It holds per-hour day and night
 * rates, observable gained and can-get values written by the section's updateMethod, save-identity
 * settings, and suit-charging hooks. isConsume alone decides whether the device consumes or
 * produces. SetValuePerHourDay and SetValuePerHourNight pass the change to the owning section's
 * totals before storing the new rate, so the section's sums stay equal to its devices' rates.
 * callSupplyEvent compares the previous and current gained values to report when supply starts and
 * stops.
 */
using UnityEngine;
using UltimateSurvival;

namespace Evlemex.OccupyMars.ElecSubsSystem
{
	public abstract class BaseSingleDevice<DeviceType, SectionType, DragCableType, HubType, ContainerType> : 
		ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>
		where DeviceType : BaseSingleDevice<DeviceType, SectionType, DragCableType, HubType, ContainerType>
		where SectionType : BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType>
		where DragCableType: DragCable<DragCableType, HubType, DeviceType, SectionType, ContainerType>
		where HubType : BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>
		where ContainerType: BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType>
	{
		/// <summary>
		/// Day rate. GetValuePer10MinNow and GetValuePerHourNow both read this field, whatever the
		/// time of day.
		/// </summary>
		public float valuePerHour = 5f;
		/// <summary>
		/// Copied from valuePerHour in Awake when valuePerHourNightDefaultInit is set.
		/// </summary>
		public float valuePerHourNight;
		/// <summary>
		/// Both values are written with SetAndForceUpdate. callSupplyEvent reads the previous and
		/// current gained values.
		/// </summary>
		public Value<float> valueGainedPer10Min = new Value<float>(0f);
		public Value<float> HowManyValueCanGet = new Value<float>(0f);
		public bool useDefaultSave = true;
		/// <summary>
		/// Returned as text by getNotDefualtSaveId unless UseStringSave is set, in which case
		/// savingString is returned instead.
		/// </summary>
		public int notDefualtSaveId = -1;
		public abstract int SetId();
		public abstract int SetId(int id);
		public override bool IsUsingDefaultSave()
        {
			return useDefaultSave;
        }

		public abstract void SubscribeSaveActions();

		private int iD;
		public int ID { get => iD; set => iD = value; }
		[SerializeField]
		private bool useStringSave = false;
		public bool UseStringSave { get => useStringSave; set => useStringSave = value; }
		[SerializeField]
		private string savingString;
		public string SavingString { get => savingString; set => savingString = value; }

		[SerializeField]
		private bool useAdditionalPositionSaveId = false;

		/// <summary>
		/// Position-based save string when useAdditionalPositionSaveId is set, otherwise an empty
		/// string.
		/// </summary>
		protected string AdditionalPositionSaveId
		{
			get
            {
				if(useAdditionalPositionSaveId)
					return StandardCords.GetSaveString(transform.position, false);
				return "";
            }
        }

		//for deserialize device from eS2
		//when device has notdefualt save id from the box
		//waiting until hub will catch box placing and get box id type
		[SerializeField]
		protected bool waitingForBuildingIDHubType = false;
		
		protected BuildStepByStep BSBS;
		public SectionType section;
		/// <summary>
		/// When true the device consumes; when false it produces.
		/// </summary>
		public bool isConsume;
		protected bool addedToMaxProduce = false;
		protected bool addedToMaxConsume = false;

		[SerializeField]
		protected bool valuePerHourNightDefaultInit = true;
		protected virtual void Awake()
		{
			if(valuePerHourNightDefaultInit)
				valuePerHourNight = valuePerHour;
		}

		protected virtual void AddConsumeProductionToStatistics()
        {
        }
		protected virtual void RemoveConsumeProductionToStatistics()
		{
		}
		protected virtual void UpdateConsumeProductionToStatisticsDay(float value)
		{
		}
		protected virtual void UpdateConsumeProductionToStatisticsNight(float value)
		{
		}

		public override bool IsHubWaitingForBuildingIDType()
		{
			return waitingForBuildingIDHubType;
		}

        public override string getNotDefualtSaveId()
        {
			if (UseStringSave)
				return savingString;
			else
				return notDefualtSaveId.ToString();
        }


		public UnityEngine.Events.UnityAction<SubstanceType> OnSupplyEvent;


		/// <summary>
		/// Stops charging from an elec-subs socket in the suit parameters, and in the jetpack when
		/// an instance exists.
		/// </summary>
		public void stopChargingSuit()
        {
			if (Jetpack.Instance != null)
				Jetpack.Instance.StopChargingFromElecSubsSocketCoroutine();
			MonoSingleton<PlayerAndSuitParams>.Instance.StopChargingFromElecSubsSocketCoroutine();
		}

		/// <summary>
		/// The base version only stops any charging in progress and reports success.
		/// </summary>
		public virtual bool forceStartChargingSuit()
        {
			stopChargingSuit();
			return true;
        }
		public virtual void startChargingSuit()
		{
		}

        public override float GetValuePer10MinNow()
        {
            return valuePerHour / 6;
        }
        public override SectionType getSection()
        {
            return section;
        }
        public override void setSection(SectionType newSection)
        {
            section = newSection;
        }
        public override bool canConsuming()
        {
            return isConsume;
        }
        public override bool canProducing()
        {
            return !isConsume;
        }
        public override float GetValuePerHourNow()
        {
            return valuePerHour;
        }

        public override float getHowManyCanGet()
        {
            return HowManyValueCanGet.Get();
        }

		public override float getHowManyCanGet(out float productionValue, out float storeValue)
		{
			productionValue = 0f;
			storeValue = 0f;
			return HowManyValueCanGet.Get();
		}

		public override void setHowManyCanGet(float value)
        {
            HowManyValueCanGet.SetAndForceUpdate(value);
        }

        public override float getValueGained()
        {
            return valueGainedPer10Min.Get();
        }

        public override void setValueGained(float value)
        {
            valueGainedPer10Min.SetAndForceUpdate(value);
        }

		public virtual void RemoveFromManager()
        {
		}
		public virtual void AddToManger()
		{
		}

		[ContextMenu("ShowConnected")]
		public override void showConnectingWith()
        {
            for (int i = 0; i < connectedUnits.Count; i++)
            {
                connectedUnits[i].show();
            }
        }
		[ContextMenu("ShowConnectedSection")]
		public override void showConnectingWithSections()
		{
			for (int i = 0; i < connectedSections.Count; i++)
			{
				connectedSections[i].show();
			}
		}
		/// <summary>
		/// Allows a tolerance of 0.001: a need of 5 with 4.9995 gained still counts as enough.
		/// </summary>
		public override bool isEnoughValue()
        {
            if (GetValuePer10MinNow() <= getValueGained()+0.001f)
                return true;
            else
                return false;
        }

		public virtual void OnDisable()
		{
			
		}
		public virtual void OnEnable()
		{
		}

        public override void SetValuePerHourDay(float value)
        {
			// The section takes the difference before the field is overwritten, because the
			// difference uses the old rate: going from 5 to 8 adds 3 to the day total. Without a
			// section only the local rate changes.
			if (getSection())
				getSection().AddToValuePerHourDay(value - valuePerHour);
			UpdateConsumeProductionToStatisticsDay(value);
			valuePerHour = value;
        }

        public override void SetValuePerHourNight(float value)
        {
			// Same as the day setter: the section's night total is changed by new minus old before
			// the field is overwritten.
			if (getSection())
				getSection().AddToValuePerHourNight(value - valuePerHourNight);
			UpdateConsumeProductionToStatisticsNight(value);
			valuePerHourNight = value;
		}






		//use OnSupplyEvent but need little change
		//because in ElecSubsUnit connection change after on update section is executed
		//so need callSupplyEvent() method in ElecSubsUnit
		//i need it to get know in object if fuse is supplying


		public override void callSupplyEvent()
		{
			// A change from 0 to nonzero fires OnSupplyEvent and setSupply(true); a change from
			// nonzero to 0 only calls setSupply(false). Other changes do nothing, so the caller
			// must set the gained value first.
			if (valueGainedPer10Min.GetLastValue() == 0 && valueGainedPer10Min.Get() != 0)
			{
				OnSupplyEvent?.Invoke(getSubstance());
				setSupply(true);
			}
			else if (valueGainedPer10Min.GetLastValue() != 0 && valueGainedPer10Min.Get() == 0)
			{
				setSupply(false);
			}
		}
	}

	//for eS2
	public class BaseSingleDeviceES2
	{
		/// <summary>
		/// Plain pair of day and night rates; the constructor without parameters allows creation
		/// without arguments when loading.
		/// </summary>
		public float valuePerHour;
		public float valuePerHourNight;
		public BaseSingleDeviceES2()
        {
        }
		public BaseSingleDeviceES2(float valuePerHour, float valuePerHourNight)
        {
			this.valuePerHour = valuePerHour;
			this.valuePerHourNight = valuePerHourNight;
        }
	}
}
