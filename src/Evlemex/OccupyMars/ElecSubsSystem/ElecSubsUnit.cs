/*
 * Base node of an electricity or substance network. Each unit holds lists of links to units and
 * sections, plus virtual capability and value methods whose defaults describe an inert unit. On
 * each tick, updateMethod gathers what the unit can receive. A unit inside a section hands the
 * whole step to its section. Otherwise the unit sums its shares of producing sections on
 * ToInSwitch links and of producing or storing units on ToConsumer links. Energy drawn from stores
 * is recorded in a StoreDevices list, and whatever this unit cannot absorb goes back to those
 * stores in proportion.
 */
using UltimateSurvival;
using System.Collections.Generic;
using UnityEngine;
using System;
using Evlemex.OccupyMars.Minimap;

namespace Evlemex.OccupyMars.ElecSubsSystem
{
    [Serializable]
    public class ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> : MonoBehaviour
        where DragCableType : DragCable<DragCableType, HubType, DeviceType, SectionType, ContainerType>
        where DeviceType : BaseSingleDevice<DeviceType, SectionType, DragCableType, HubType, ContainerType>
        where SectionType : BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType>
        where HubType : BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>
        where ContainerType : BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType>
    {
        /// <summary>
        /// One link from this unit: the other unit, the share of that unit's value carried over the
        /// link, the socket, and the hub direction, which decides how updateMethod counts the link.
        /// </summary>
        [Serializable]
        public class ConnectingWith
        {
            public ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> unit;
            public float distribution;
            public int socketId = 0;
            public BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ElecSubsUnitInOut.InOrOut hubDir = BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ElecSubsUnitInOut.InOrOut.None;

            /// <summary>
            /// When omitted, hubDir defaults to None and socketId to 0.
            /// </summary>
            public ConnectingWith(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> unit, float distribution, BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ElecSubsUnitInOut.InOrOut hubDir = BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ElecSubsUnitInOut.InOrOut.None, int socketId = 0)
            {
                this.unit = unit;
                this.distribution = distribution;
                this.hubDir = hubDir;
                this.socketId = socketId;
            }

            public void show()
            {
                Debug.Log(unit + " PD " + distribution.ToString() + " S " + socketId.ToString() + " D " + hubDir.ToString());
            }

        }


        /// <summary>
        /// connectedSections is read only for ToInSwitch links; connectedUnits holds direct links
        /// and is read only for ToConsumer links.
        /// </summary>
        public List<ConnectingWith> connectedSections = new List<ConnectingWith>();
        public List<ConnectingWith> connectedUnits = new List<ConnectingWith>();

        /// <summary>
        /// Supply state behind haveSupply and setSupply.
        /// </summary>
        public Value<bool> isSupplied = new Value<bool>(false);


        public HubType inHub;
        public HubType outHub;
        /// <summary>
        /// With no section returned, updateMethod takes the per-unit path.
        /// </summary>
        public virtual SectionType getSection()
        {
            
            return default;
        }

        public virtual void setSection(SectionType newSection)
        {
        }


        /// <summary>
        /// These defaults describe an inert unit: default save, undefined substance, a full share
        /// of 1, no producing, consuming or storing, and zero values.
        /// </summary>
        public virtual bool IsUsingDefaultSave()
        {
            return true;
        }

        public virtual bool IsHubWaitingForBuildingIDType()
        {
            return false;
        }

        public virtual string getNotDefualtSaveId()
        {
            return "-1";
        }

        public virtual SubstanceType getSubstance()
        {
            return SubstanceType.Undef;
        }

        public virtual void setSubstanceRecursively(SubstanceType value, HubType hub)
        {
            return;
        }

        public virtual void setSubstance(SubstanceType value)
        {
            return;
        }

        public virtual bool shouldBeAdd()
        {
            return true;
        }

        public virtual float getDistrubution(int id)
        {
            return 1f;
        }


        public virtual bool canSwapSubstance(HubType hub)
        {
            return true;
        }

        public virtual bool canSwapSubstanceToUndef(HubType hub)
        {
            return true;
        }

        public virtual bool isSwitch()
        {
            return false;
        }


        public virtual bool canProducing()
        {
            return false;
        }

        public virtual bool canConsuming()
        {
            return false;
        }

        public virtual bool canStoring()
        {
            return false;
        }

        /*
         Get and Sets power for device AT NOW or if is night/day AT NOW at night/day
         */
        public virtual float GetValuePer10MinNow()
        {
            return 0f;
        }
        /// <summary>
        /// Day and night values fall back to the current value unless a derived unit overrides
        /// them.
        /// </summary>
        public virtual float GetValuePer10MinDay()
        {
            return GetValuePer10MinNow();
        }
        public virtual float GetValuePer10MinNight()
        {
            return GetValuePer10MinNow();
        }

        /// <summary>
        /// Values come as two rates, per 10 minutes and per hour; updateMethod reads only the
        /// per-10-minute ones.
        /// </summary>
        public virtual float GetValuePerHourNow()
        {
            return 0f;
        }
        public virtual float GetValuePerHourDay()
        {
            return GetValuePerHourNow();
        }

        public virtual float GetValuePerHourNight()
        {
            return GetValuePerHourNow();
        }
        public virtual float GetInitialValuePerHourDay()
        {
            return 0;
        }
        public virtual float GetInitialValuePerHourNight()
        {
            return 0;
        }

        public virtual void SetValuePerHourDay(float value)
        {

        }

        public virtual void SetValuePerHourNight(float value)
        {

        }

        /// <summary>
        /// This is a read-modify-write through the virtual getter and setter; with the base setter
        /// empty, nothing changes until a derived unit keeps the value.
        /// </summary>
        public virtual void AddValuePerHourDay(float value)
        {
            SetValuePerHourDay(GetValuePerHourDay() + value);
        }

        public virtual void AddValuePerHourNight(float value)
        {
            SetValuePerHourNight(GetValuePerHourNight() + value);
        }

        /*
         Event for UI Manager to set value
         */
        public virtual void callSupplyEvent()
        {

        }

        /// <summary>
        /// Adds the link and raises the device-connected game event with this unit's substance and
        /// both ends; AddConnectingWithSection does the same for section links.
        /// </summary>
        public virtual void AddConnectingWith(ConnectingWith newConnectingWith)
        {
            connectedUnits.Add(newConnectingWith);
            MonoSingleton<GameEvents>.Instance.CallOnElecSubsDeviceConnected(this.getSubstance(), this, newConnectingWith.unit);
        }


        public virtual void AddConnectingWithSection(ConnectingWith newConnectingWith)
        {
            connectedSections.Add(newConnectingWith);
            MonoSingleton<GameEvents>.Instance.CallOnElecSubsDeviceConnected(this.getSubstance(), this, newConnectingWith.unit);
        }

        /// <summary>
        /// Removes only the first link that matches unit, socket and direction, with distribution
        /// equal within Mathf.Approximately. A duplicate stays, a missing match is ignored, and no
        /// event is raised.
        /// </summary>
        public virtual void removeConnectingWith(ConnectingWith newConnectingWith)
        {
            for(int i = 0; i < connectedUnits.Count; i++)
            {
                if (connectedUnits[i].unit == newConnectingWith.unit && Mathf.Approximately(connectedUnits[i].distribution, newConnectingWith.distribution) && connectedUnits[i].socketId == newConnectingWith.socketId && connectedUnits[i].hubDir == newConnectingWith.hubDir)
                {
                    connectedUnits.RemoveAt(i);
                    return;
                }
            }
        }
        
        public virtual void RemoveConnectingWithSection(ConnectingWith newConnectingWith)
        {
            for (int i = 0; i < connectedSections.Count; i++)
            {
                if (connectedSections[i].unit == newConnectingWith.unit && Mathf.Approximately(connectedSections[i].distribution, newConnectingWith.distribution) && connectedSections[i].socketId == newConnectingWith.socketId && connectedSections[i].hubDir == newConnectingWith.hubDir)
                {
                    connectedSections.RemoveAt(i);
                    return;
                }
            }
        }

        /*
         Getter on who is it connected with
         */
        public virtual List<ConnectingWith> getConnectedWith()
        {
            return connectedUnits;
        }

        public virtual List<ConnectingWith> getConnectedWithSections()
        {
            return connectedSections;
        }

        public virtual float getHowManyCanGet()
        {
            return 0f;
        }
        /*
         Combo pump need this for differentiating sources
         */
        public virtual float getHowManyCanGet(out float productionValue, out float storeValue) 
        {
            productionValue = 0f;
            storeValue = 0f;
            return 0f;
        }

        /*
         Reservation for UpdateMethod
         */
        public virtual void setHowManyCanGet(float value)
        {

        }

        /*
         Set value that gained this update, debug..
         */
        public virtual void setValueGained(float value)
        {

        }

        /*
         Get value that gained this update, debug...
         */
        public virtual float getValueGained()
        {
            return 0f;
        }

        public virtual void RemoveStoreFromConnected(ref float howManyToRemove, SubstanceType subsType)
        {

        }

        /*
         Debug method for printing all things
         */
        [ContextMenu("ShowConnected")]
        public virtual void showConnectingWith()
        {
            return;
        }
        public virtual void showConnectingWithSections()
        {
            return;
        }
        public virtual float getMaxStore()
        {
            return 0f;
        }

        /// <summary>
        /// The display variants default to the plain values.
        /// </summary>
        public virtual float getMaxStoreToShow()
        {
            return getMaxStore();
        }

        public virtual float getMaxStoreFromSection()
        {
            return 0f;
        }

        public virtual float getActualStoreBeforeUpdate()
        {
            return 0f;
        }

        public virtual float getActualStore()
        {
            return 0f;
        }
        public virtual float getActualStoreToShow()
        {
            return getActualStore();
        }

        public virtual void setActualStore(float value)
        {

        }

        public virtual void doBeforeUpdate(bool onlyCalculate = false)
        {

        }

        public virtual void doAfterUpdate(bool onlyCalculate = false)
        {

        }

        /// <summary>
        /// Reused store list, so a tick does not allocate a new one; updateMethod(bool) clears it
        /// before each pass.
        /// </summary>
        private List<BaseElecSubsManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.StoreDevices> storeDevicesCacheForCalculating = new List<BaseElecSubsManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.StoreDevices>();

        public virtual ElecSubsPanel<DeviceType, SectionType, DragCableType, HubType, ContainerType> getPanel()
        {

            return null;
        }

        public virtual bool isComboHub()
        {

            return false;
        }

        /// <summary>
        /// Entry point for one update: clears the shared cache and runs the full pass with it.
        /// </summary>
        public void updateMethod(bool onlyCalculate)
        {
            storeDevicesCacheForCalculating.Clear();
            updateMethod(ref storeDevicesCacheForCalculating, onlyCalculate);
        }

        /*
         Main update method for Electricity system
         every x seconds the Manager ask how many you can give and is set it on every elecSubsUnt
         Now there is some appends to this method, the more used will be when you are overprodusing
         and you have some Storages or SubSwitch with storage, the value will be now set to Battery
         the problem is when you have value set in battery but you dont have anything connected to it 
         it will just stay there as these resources never gone...
         */
        public virtual void updateMethod(ref List<BaseElecSubsManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.StoreDevices> storeDevices, bool onlyCalculate)
        {
            float gainedValue = 0f;
            SectionType section = getSection();

            //////// OF SECTION 
            if (section)
            {
                // A unit in a section lets the section do the whole update, with gainedValue
                // starting at 0, and skips everything below.
                section.updateMethod(ref storeDevices, ref gainedValue, onlyCalculate);
                return;
            }


            System.Collections.Generic.List<ConnectingWith> getConnStuff = getConnectedWithSections();

            if (getConnStuff != null)
            {
                for (int i = 0; i < getConnStuff.Count; i++)
                {
                    //Only when from SUB to IN
                    if (getConnStuff[i].hubDir == BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ElecSubsUnitInOut.InOrOut.ToInSwitch)
                    {
                        // Whether the section produces is judged by its first device only.
                        var deviceInSection = getConnStuff[i].unit.getSection().deviceInSection[0];
                        if (deviceInSection.canProducing())
                        {
                            // The section's output is split evenly over its unique connections and
                            // then scaled by this link's share. A section giving 30 per 10 minutes
                            // with 3 unique connections and a link share of 0.5 adds 1/3 * 0.5 *
                            // 30 = 5.
                            float distributionPerSwitch = 1f / getConnStuff[i].unit.getSection().uniqueConn.Count;
                            gainedValue += distributionPerSwitch * getConnStuff[i].distribution * getConnStuff[i].unit.getSection().GetValuePer10MinNow();
                        }
                    }
                }
            }

            System.Collections.Generic.List<ConnectingWith> deviceConnect = getConnectedWith();
            if (deviceConnect != null)
            {
                for (int i = 0; i < deviceConnect.Count; i++)
                {
                    if (deviceConnect[i].hubDir == BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ElecSubsUnitInOut.InOrOut.ToConsumer)
                    {
                        // Storing is checked before producing, so a unit that can do both is drawn
                        // on as a store.
                        if (deviceConnect[i].unit.canStoring())
                        {

                            // The drawn amount leaves the store at once and is recorded with its
                            // source, so any part this unit cannot use can be returned later.
                            float hold = deviceConnect[i].distribution * deviceConnect[i].unit.GetValuePer10MinNow();
                            gainedValue += hold;
                            if (!onlyCalculate)
                            {
                                deviceConnect[i].unit.setActualStore(deviceConnect[i].unit.getActualStore() - hold);
                                storeDevices.Add(new BaseElecSubsManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.StoreDevices(deviceConnect[i].unit, hold));
                            }
                        }
                        else
                        {
                            if (deviceConnect[i].unit.canProducing())
                            {
                                gainedValue += deviceConnect[i].distribution * deviceConnect[i].unit.GetValuePer10MinNow();
                            }
                        }

                    }
                }
            }


            // Reports the full gathered amount, before any cap from storage size or demand.
            setHowManyCanGet(gainedValue);

            if (canStoring())
            {
                // A storing unit fills up to getMaxStore; rearValue is the part that actually
                // fits.
                float willStore = getActualStore() + gainedValue;
                if (willStore > getMaxStore())
                {
                    willStore = getMaxStore();
                }
                float rearValue = willStore - getActualStore();
                setValueGained(rearValue);
                callSupplyEvent();
                // With onlyCalculate set, the shown value and the supply event are still updated,
                // but no store changes.
                if (!onlyCalculate)
                {
                    setActualStore(willStore);
                    // The overflow returns to the stores drawn from, in proportion to what each
                    // gave. A store at 95 of 100 that gained 10, with battery A giving 6 and B
                    // giving 2, has 5 left over; A gets back 6/8 * 5 = 3.75 and B gets 1.25.
                    float helpValueForStoreDevice = gainedValue - rearValue;
                    float sumOfValue = 0f;
                    for (int j = 0; j < storeDevices.Count; j++)
                    {
                        sumOfValue += storeDevices[j].value;
                    }
                    // Skipped when nothing was drawn from stores or nothing is left over, which
                    // also avoids dividing by zero.
                    if (sumOfValue != 0f && helpValueForStoreDevice != 0f)
                    {
                        for (int i = 0; i < storeDevices.Count; i++)
                        {
                            float dv = (((storeDevices[i].value / sumOfValue)) * helpValueForStoreDevice);
                            storeDevices[i].unit.setActualStore(storeDevices[i].unit.getActualStore() + dv);
                        }
                    }
                }
            }
            else
            {
                UpdateMethodNotStoreDeviceSetValuePart(ref storeDevices, ref gainedValue, onlyCalculate);
            }
        }

        protected virtual void UpdateMethodNotStoreDeviceSetValuePart(ref List<BaseElecSubsManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.StoreDevices> storeDevices, ref float gainedValue, bool onlyCalculate)
        {
            // A non-storing unit counts at most its own demand, so a unit needing 10 that gathers
            // 14 records 10 as gained.
            float newGainedValue = Mathf.Clamp(gainedValue, 0f, GetValuePer10MinNow());

            setValueGained(newGainedValue);

            callSupplyEvent();
            if (!onlyCalculate)
            {
                // Partial supply is not consumed. Below full demand the used amount becomes 0, so
                // 8 gathered from battery A against a need of 10 all goes back to A.
                if (newGainedValue < GetValuePer10MinNow())
                {
                    newGainedValue = 0f;
                }

                // The amount returned is what was gathered minus what was used; with a need of 10
                // and 14 gathered, 6 of it from battery A, A gets back 4.
                float helpValueForStoreDevice = (gainedValue - newGainedValue);

                float sumOfValue = 0f;
                for (int j = 0; j < storeDevices.Count; j++)
                {
                    sumOfValue += storeDevices[j].value;
                }
                // Uses the same proportional return and zero guard as the storing path.
                if (sumOfValue != 0f && helpValueForStoreDevice != 0f)
                {
                    for (int i = 0; i < storeDevices.Count; i++)
                    {
                        float dv = (((storeDevices[i].value / sumOfValue)) * helpValueForStoreDevice);
                        storeDevices[i].unit.setActualStore(storeDevices[i].unit.getActualStore() + dv);
                    }
                }
            }
        }

        public virtual bool isEnoughValue()
        {
            return true;
        }

        /*
         Get state of supply
         */
        public virtual bool haveSupply()
        {
            return isSupplied.Get();
        }

        /*
         Set state of supply
         */
        public virtual void setSupply(bool value)
        {
            isSupplied.Set(value);
        }

        /*
         Update minimap building info panel, Debug Panel.
         */
        public virtual void setMapDetailedInfo(PieceVitals vitals, BasePanel basePanel)
        {

        }

        /*
         MiniMap Sprites
         */
        public virtual void spriteOxygen(PieceVitals vitals)
        {

        }
        public virtual void spriteEnergy(PieceVitals vitals)
        {

        }
        public virtual void spriteWater(PieceVitals vitals)
        {

        }



        /// <summary>
        /// Tells each hub that is assigned that the unit was destroyed by hand; Unity's null check
        /// skips hubs that are unset or already destroyed.
        /// </summary>
        public virtual void onManualDestroy()
        {
            if(inHub)
                inHub.OnManualDestroyHub();
            if (outHub)
                outHub.OnManualDestroyHub();
        }
    }

}
