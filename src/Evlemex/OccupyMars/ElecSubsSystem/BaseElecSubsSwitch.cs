/*
 * Models a switch node in the network: it reports itself as a switch, keeps per-socket
 * distribution and input values, and tracks whether it is supplied. Supply is recomputed whenever
 * a ToCalcInput connection is added or removed, and whenever the isSupplied value of a connected
 * input changes. That works because a change listener is attached when such an input is connected
 * and detached when it is removed. Awake wires the build-complete callback and initialises the
 * panel. Start subscribes the save/load hooks and OnDestroy unsubscribes them.
 */
using System.Collections.Generic;
using LeTai.Asset.TranslucentImage.Demo;
using Evlemex.OccupyMars.CircuitBoardController;
using Evlemex.OpenCoop.HUD;
using Evlemex.OpenCoop.NetObj;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;

namespace Evlemex.OccupyMars.ElecSubsSystem
{
    public class BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType> :
        ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>
        where DeviceType : BaseSingleDevice<DeviceType, SectionType, DragCableType, HubType, ContainerType>
        where SectionType : BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType>
        where DragCableType : DragCable<DragCableType, HubType, DeviceType, SectionType, ContainerType>
        where HubType : BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>
        where ContainerType : BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType>
    {
        /// <summary>
        /// Receives a string describing the unit that was connected.
        /// </summary>
        public delegate void HandlerEventSubstanceSwitch(string newDivace);

        /// <summary>
        /// Invoked from AddConnectingWith, and only for ToCalcInput connections, with the connected
        /// unit's ToString() text.
        /// </summary>
        public HandlerEventSubstanceSwitch OnCreateConnection;

        /// <summary>
        /// Indexed by plug index. getDistrubution reads it directly, so an id outside the list's
        /// range throws ArgumentOutOfRangeException.
        /// </summary>
        public List<float> valueDistribution = new List<float>();
        /// <summary>
        /// Indexed by socketId. updateValueInput zeroes the existing entries but never adds
        /// entries, so the list must already have one for every socketId that a connection uses.
        /// </summary>
        public List<float> valueInput = new List<float>();
        public List<float> valueGained = new List<float>();

        public ElecSubsDataStorage dataStorage;

        public ElecSubsPanel<DeviceType, SectionType, DragCableType, HubType, ContainerType> panelSwitch;
        public GameObject panelObj;

        /// <summary>
        /// Serialized, so the default of 5 can be overridden per object in the Inspector.
        /// </summary>
        [SerializeField]
        protected int upgradesLimit = 5;
        public float allValueInput;
        protected BuildingPiece temporaryUpgradeBuildingPiece;
        public int upgradesCount;
        [SerializeField]
        protected PieceVitals vitals;
        [SerializeField]
        protected ElecSubsSwitchBoardController boardController;

        public override float getDistrubution(int id)
        {
            return valueDistribution[id];
        }

        public override bool isSwitch()
        {
            return true;
        }

        public override bool shouldBeAdd()
        {
            return false;
        }

        public override ElecSubsPanel<DeviceType, SectionType, DragCableType, HubType, ContainerType> getPanel()
        {
            return panelSwitch;
        }

        /// <summary>
        /// Jetpack.Instance is null-checked before use, but the PlayerAndSuitParams singleton is
        /// called without a check.
        /// </summary>
        public void stopChargingSuit()
        {
            if(Jetpack.Instance != null)
            {
                Jetpack.Instance.StopChargingFromElecSubsSocketCoroutine();
            }

            MonoSingleton<PlayerAndSuitParams>.Instance.StopChargingFromElecSubsSocketCoroutine();
        }

        /// <summary>
        /// The base version only stops any charging that is already running; it starts nothing
        /// itself.
        /// </summary>
        public virtual void startChargingSuit()
        {
            stopChargingSuit();

        }

        public virtual void startChargingSuitPlug()
        {

        }

        /// <summary>
        /// Needs a BuildStepByStep component on the same object and an ElecSubsPanel on panelObj;
        /// if either is missing, a NullReferenceException is thrown here. The panel receives this
        /// switch through init.
        /// </summary>
        protected virtual void Awake()
        {
            GetComponent<BuildStepByStep>().OnBuildComplete += onBuildCompleteMain;
            panelSwitch = panelObj.GetComponent<ElecSubsPanel<DeviceType, SectionType, DragCableType, HubType, ContainerType>>();
            panelSwitch.init(this);

        }

        protected virtual void onBuildCompleteMain()
        {
            // Passing true includes inactive children in the search for the Socket.
            GetComponentInChildren<Socket>(true).notSnap = false;
        }

        /// <summary>
        /// The new value is stored only when no cable is plugged at that index. When a cable is
        /// present, the base method leaves valueDistribution unchanged.
        /// </summary>
        public virtual void distributionChanged(int index, float newValue)
        {
            if(outHub.pluggedDragCable[index] == null)
            {
                valueDistribution[index] = newValue;
                return;
            }

            
        }

        /// <summary>
        /// Rebuilds each socket's input from scratch. Entries are zeroed first; then sections are
        /// added as a share of their hourly value, and then direct units at their full hourly
        /// value. In both passes only ToCalcInput connections whose unit can produce or store are
        /// counted, and each is scaled by its distribution.
        /// </summary>
        public virtual void updateValueInput()
        {
            for (int i = 0; i < valueInput.Count; i++)
            {
                valueInput[i] = 0;
            }
            List<ConnectingWith> clist = getConnectedWithSections();
            if (clist != null)
            {
                for (int i = 0; i < clist.Count; i++)
                {
                    if (clist[i].hubDir == BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ElecSubsUnitInOut.InOrOut.ToCalcInput)
                    {
                        if (clist[i].unit.canProducing() || clist[i].unit.canStoring())
                        {
                            float localRatio = 1f;
                            // The count check avoids a division by zero. Example: a section giving
                            // 12 per hour with 3 uniqueConn entries and distribution 0.5 adds 12 ×
                            // 1/3 × 0.5 = 2 to its socket. With 0 entries the ratio stays 1 and it
                            // adds 6.
                            if (clist[i].unit.getSection().uniqueConn.Count > 0)
                            {
                                localRatio = 1f / clist[i].unit.getSection().uniqueConn.Count;
                            }
                            valueInput[clist[i].socketId] += localRatio * clist[i].unit.getSection().GetValuePerHourNow() * clist[i].distribution;
                        }
                    }
                }
            }
            // Direct unit connections are not split across uniqueConn: a unit giving 4 per hour
            // with distribution 0.5 adds 2.
            clist = getConnectedWith();
            if (clist != null)
            {
                for (int i = 0; i < clist.Count; i++)
                {
                    if (clist[i].hubDir == BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ElecSubsUnitInOut.InOrOut.ToCalcInput)
                    {
                        if (clist[i].unit.canProducing() || clist[i].unit.canStoring())
                        {
                            valueInput[clist[i].socketId] += clist[i].unit.GetValuePerHourNow() * clist[i].distribution;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Paired with OnDestroy, so the DataManager events stop calling onLoad/onSave on a
        /// destroyed switch.
        /// </summary>
        protected virtual void Start()
        {
            DataManager.OnLoadDataAfterBuildings += onLoad;
            DataManager.OnSaveData += onSave;
        }

        protected virtual void OnDestroy()
        {
            DataManager.OnLoadDataAfterBuildings -= onLoad;
            DataManager.OnSaveData -= onSave;
        }

        /// <summary>
        /// Only ever sets the flag to true and never clears it, so callers must pass false to get a
        /// meaningful answer. Unit connections are checked first; sections are scanned only when no
        /// unit supplied. Each loop stops at the first supplied input.
        /// </summary>
        public virtual void checkAllToCalcInputSub(ref bool haveSupplyTemp)
        {
            for (int i = 0; i < connectedUnits.Count; i++)
            {
                if (connectedUnits[i].hubDir == BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ElecSubsUnitInOut.InOrOut.ToCalcInput)
                {
                    if (connectedUnits[i].unit.haveSupply())
                    {
                        haveSupplyTemp = true;
                        break;
                    }
                }
            }
            if (!haveSupplyTemp)
            {
                for (int i = 0; i < connectedSections.Count; i++)
                {
                    if (connectedSections[i].hubDir == BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ElecSubsUnitInOut.InOrOut.ToCalcInput)
                    {
                        if (connectedSections[i].unit.haveSupply())
                        {
                            haveSupplyTemp = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The switch counts as supplied if at least one ToCalcInput unit or section reports
        /// haveSupply.
        /// </summary>
        public virtual void checkAllToCalcInput()
        {
            bool haveSupplyTemp = false;
            checkAllToCalcInputSub(ref haveSupplyTemp);
            setSupply(haveSupplyTemp);
        }

        /// <summary>
        /// The base call runs first. For ToCalcInput links, the listener makes later supply changes
        /// on that unit trigger a recheck. The recheck at the end runs for every direction.
        /// </summary>
        public override void AddConnectingWith(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith newConnectingWith)
        {
            base.AddConnectingWith(newConnectingWith);

            if(newConnectingWith.hubDir == BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ElecSubsUnitInOut.InOrOut.ToCalcInput)
            {
                newConnectingWith.unit.isSupplied.AddChangeListener(checkAllToCalcInput);
                OnCreateConnection?.Invoke(newConnectingWith.unit.ToString());
            }

            checkAllToCalcInput();
        }

        /// <summary>
        /// Same as AddConnectingWith but for sections, and OnCreateConnection is not raised.
        /// </summary>
        public override void AddConnectingWithSection(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith newConnectingWith)
        {
            base.AddConnectingWithSection(newConnectingWith);

            if (newConnectingWith.hubDir == BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ElecSubsUnitInOut.InOrOut.ToCalcInput)
            {
                newConnectingWith.unit.isSupplied.AddChangeListener(checkAllToCalcInput);
            }

            checkAllToCalcInput();
        }

        /// <summary>
        /// Removes the same method group that AddConnectingWith added, so the listener is detached.
        /// The recheck can drop supply to false if this link was the only supplied input.
        /// </summary>
        public override void removeConnectingWith(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith newConnectingWith)
        {
            base.removeConnectingWith(newConnectingWith);

            if (newConnectingWith.hubDir == BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ElecSubsUnitInOut.InOrOut.ToCalcInput)
            {
                newConnectingWith.unit.isSupplied.RemoveChangeListener(checkAllToCalcInput);
            }

            checkAllToCalcInput();
        }

        public override void RemoveConnectingWithSection(ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ConnectingWith newConnectingWith)
        {
            base.RemoveConnectingWithSection(newConnectingWith);

            if (newConnectingWith.hubDir == BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>.ElecSubsUnitInOut.InOrOut.ToCalcInput)
            {
                newConnectingWith.unit.isSupplied.RemoveChangeListener(checkAllToCalcInput);
            }

            checkAllToCalcInput();
        }

        /// <summary>
        /// Empty hooks, reached through the DataManager save and after-buildings load events that
        /// Start subscribes.
        /// </summary>
        public virtual void onSave()
        {

        }

        public virtual void onLoad()
        {

        }
    }
}
