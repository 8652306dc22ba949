/*
 * Keeps a list of connected source units and a list of connected device units, plus a name-keyed
 * dictionary of hubs, for one electrical or substance network. The lists change only through the
 * Add/Remove methods, and are read back through the two getters. The hourly update, panel update,
 * storage calculation and the day/night produce and consume hooks are empty virtual methods here.
 * Subclasses supply that behaviour and share the lists through the protected fields. The two
 * delegate fields take no arguments and are public, so any holder can assign or invoke them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using LeTai.Utility;
using Evlemex.OpenCoop.HUD;
using Evlemex.OpenCoop.NetObj;
using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.RecipeSystem;
using Evlemex.OccupyMars.Util;
using UltimateSurvival;
using UnityEngine;
using static Evlemex.OccupyMars.RecipeSystem.RecipeDataBase;

namespace Evlemex.OccupyMars.ElecSubsSystem
{
	/// <summary>
	/// Each type parameter is constrained to a base class that takes the same five parameters, so a
	/// concrete subclass fixes the whole family of cable, device, section, hub and container types
	/// at once.
	/// </summary>
	public class BaseElecSubsManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>
		where DragCableType : DragCable<DragCableType, HubType, DeviceType, SectionType, ContainerType>
		where DeviceType : BaseSingleDevice<DeviceType, SectionType, DragCableType, HubType, ContainerType>
		where SectionType : BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType>
		where HubType : BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>
		where ContainerType : BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType>
	{
		public delegate void UpdateEvent();

		/// <summary>
		/// A public delegate field rather than an event, so outside code can both replace it and
		/// invoke it.
		/// </summary>
		public BaseElecSubsManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.UpdateEvent updateEvent;
		public BaseElecSubsManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.UpdateEvent afterDevicesBeforeUpdateEvent;
		/// <summary>
		/// Add does no duplicate check, so the same unit can appear here more than once.
		/// </summary>
		protected List<ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>> conectedSources = new List<ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>>();
		protected List<ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>> conectedDevices = new List<ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>>();
		
		/// <summary>
		/// Non default made hub with some cable connected
		/// </summary>
		public Dictionary<string, HubType> notDefaultSaveHubs = new Dictionary<string, HubType>();

		/// <summary>
		/// Returns the live list, not a copy, so callers that modify it change this manager's state
		/// directly.
		/// </summary>
		public virtual List<ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>> GetCurrentConnectedSourcues
		{
			get
			{ 
				return conectedSources;
			}
		}

		public virtual List<ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>> GetCurrentConnectedDevices
		{
			get
			{
				return conectedDevices;
			}
		}

		/// <summary>
		/// Pairs one unit with a float value.
		/// </summary>
		public struct StoreDevices
		{
			public ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> unit;
			public float value;
			public StoreDevices(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> unit, float value)
			{
				this.unit = unit;
				this.value = value;
			}
		}

		//module stuff
		public virtual void AddCurrentConnectedSource(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> value)
		{
			// Adding a unit that is already present creates a second entry.
			conectedSources.Add(value);
		}

		public virtual void RemoveCurrentConnectedSource(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> value)
		{
			// List.Remove drops only the first match, so a unit added twice still has one entry
			// left after one call.
			if (conectedSources.Contains(value))
			{
				conectedSources.Remove(value);
			}
		}

		public virtual void AddCurrentConnectedDevice(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> value)
		{
			// Same rule as for sources: no duplicate check on add.
			conectedDevices.Add(value);
		}

		public virtual void RemoveCurrentConnectedDevice(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> value)
		{
			if (conectedDevices.Contains(value))
			{
				conectedDevices.Remove(value);
			}
		}

		/// <summary>
		/// Empty in the base class. onlyCalculate defaults to false when callers omit it.
		/// </summary>
		public virtual void HourUppdate(float value, bool onlyCalculate = false)
		{
		}

		public virtual void hourUpdatePanel(float value)
		{

		}

		public virtual void calculateMagazine()
		{

		}

        /// <summary>
        /// The day/night produce and consume hooks below are all empty here and take effect only
        /// when a subclass overrides them.
        /// </summary>
        public virtual void AddProduceSubstanceDay(SubstanceType subsType, float value)
        {

        }
        
        public virtual void RemoveProduceSubstanceDay(SubstanceType subsType, float value)
        {

        }

        public virtual void AddProduceSubstanceNight(SubstanceType subsType, float value)
        {

        }
        
        public virtual void RemoveProduceSubstanceNight(SubstanceType subsType, float value)
        {

        }

        public virtual void AddConsumeSubstanceDay(SubstanceType subsType, float value)
        {

        }
        
        public virtual void RemoveConsumeSubstanceDay(SubstanceType subsType, float value)
        {

        }

        public virtual void AddConsumeSubstanceNight(SubstanceType subsType, float value)
        {
            
        }
        
        public virtual void RemoveConsumeSubstanceNight(SubstanceType subsType, float value)
        {
            
        }
	}
}
