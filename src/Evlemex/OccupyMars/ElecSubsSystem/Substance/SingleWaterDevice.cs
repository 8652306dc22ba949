/*
 * Models one device in a pipe network that carries water, oxygen or methane. The device keeps its
 * own store in storeValue, but while it belongs to a WaterSectionManager section it reads and
 * writes the section's store and hands update work to the section. Within a tick, doBeforeUpdate
 * snapshots the store into currentStoreValueBeforeUpdate, which the rate getters read.
 * updateMethod then pulls from sections and units on the PlugIn side, serves this device's own
 * demand, stores what fits and returns any overflow to the sources in proportion to what each
 * gave, and doAfterUpdate trims producers and refreshes the snapshot. Around that cycle, a
 * substance change spreads along the cable chain, coroutines move store to or from neighbours, and
 * ES2 save and load use a key built from the device's ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.Minimap;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

using HubDir = Evlemex.OccupyMars.ElecSubsSystem.BaseHubManager<Evlemex.OccupyMars.ElecSubsSystem.Substance.WaterDragCable, Evlemex.OccupyMars.ElecSubsSystem.Substance.SingleWaterDevice, Evlemex.OccupyMars.ElecSubsSystem.Substance.WaterSectionManager, Evlemex.OccupyMars.ElecSubsSystem.Substance.WaterHubManager, Evlemex.OccupyMars.ElecSubsSystem.Substance.WaterContainer>.ElecSubsUnitInOut.InOrOut;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.ElecSubsSystem.Substance
{
    /// <summary>
    /// Urzadzenie wody
    /// </summary>
    public class SingleWaterDevice : BaseSingleDevice<SingleWaterDevice, WaterSectionManager, WaterDragCable, WaterHubManager, WaterContainer>
    {
        /// <summary>
        /// Returned by isComboHub. The manager registration in AddToManger and RemoveFromManager
        /// does not read this flag; it checks whether both inHub and outHub are set.
        /// </summary>
        public bool comboHub;

        /// <summary>
        /// Czy urzadzenie produkuje
        /// </summary>
        public bool isProduce;

        /// <summary>
        /// nieskonczony tlen
        /// </summary>
        [SerializeField]
        private bool infiniteOxygen;

        /// <summary>
        /// Read-only access to the serialized infiniteOxygen flag, which is edited in the
        /// Inspector.
        /// </summary>
        public bool InfiniteOxygen => infiniteOxygen;

        /// <summary>
        /// Czy from store substance
        /// </summary>
        public bool isStore;

        /// <summary>
        /// Aktualna ilosc wody do pobrania zanim update jest odpalony
        /// </summary>
        public float currentStoreValueBeforeUpdate;

        /// <summary>
        /// ostatnia ilosc wody przechowana w zbiorniku
        /// </summary>
        public float lastStoredValue;

        /// <summary>
        /// Read by getSubstance and written by setSubstance, either directly or from a loaded save.
        /// When this is Undef, updateMethod zeroes the device's values for the tick and
        /// startChargingSuit refuses to charge.
        /// </summary>
        [Header("Przy WaterDevice nie moze byc Undef")]
        public SubstanceType substanceType = SubstanceType.Water;

        /// <summary>
        /// When false, canSwapSubstance and canSwapSubstanceToUndef always answer false, so the
        /// substance of this device cannot be swapped and the check along the chain stops here.
        /// </summary>
        public bool canChangeSubstance;
        public bool canChangeExplosionEff;
        /// <summary>
        /// Gates the material swap and the crack refresh in setSubstance. When it is true,
        /// sicsToClearAfterSwap must be assigned, because setSubstance reads its Length.
        /// </summary>
        public bool changeMeterialWhenChangeSubstance;
        /// <summary>
        /// Materials applied to every renderer in objsToChangeMat, one per substance. Undef uses
        /// neutralMat.
        /// </summary>
        public Material waterMat, oxygenMat, methaneMat, neutralMat;

        /// <summary>
        /// Own capacity. It caps the own store in updateMethod and updateWaterDeleteTooMuch, and
        /// getMaxStoreFromSection falls back to it when there is no section. The empty coroutine
        /// fills each section peer only up to that peer's maxStoreValue.
        /// </summary>
        public float maxStoreValue = 1000f;
        /// <summary>
        /// Used only while the device has no section. getActualStore and setActualStore route to
        /// the section store otherwise, so this value then sits unused and unchanged.
        /// </summary>
        public Value<float> storeValue = new Value<float>(0f);
        /// <summary>
        /// Largest amount that one iteration of the fill or empty coroutine moves. The coroutine
        /// waits 0.33 s between iterations.
        /// </summary>
        public float waterTransicionPerIteraction = 1000f;

        public List<MeshRenderer> objsToChangeMat = new List<MeshRenderer>();

        /// <summary>
        /// Each non-null entry gets clearAndRefresh after the materials are swapped in
        /// setSubstance. Null entries are skipped.
        /// </summary>
        public CracksShaderDetector[] sicsToClearAfterSwap;

        /// <summary>
        /// Mirror of the base connectedSections list, kept so the fill and empty coroutines can
        /// walk the sections this device's pipes join.
        /// </summary>
        public List<ConnectingWith> otherConnectedSections = new List<ConnectingWith>();

        /// <summary>
        /// Mirror of the base connectedUnits list. The coroutines take only the entries whose unit
        /// can store.
        /// </summary>
        public List<ConnectingWith> otherConnectedUnits = new List<ConnectingWith>();

        /// <summary>
        /// Handle of the running fill or empty coroutine, or null when neither runs. Starting
        /// either one first stops the current one, so at most one runs at a time.
        /// </summary>
        public Value<Coroutine> doFillEmptyCor = new Value<Coroutine>(null);

        // The sections and units this device's pipes join are also kept for fill/empty transfers.
        public override void AddConnectingWithSection(ConnectingWith newConnectingWith) { base.AddConnectingWithSection(newConnectingWith); otherConnectedSections.Add(newConnectingWith); }
        public override void AddConnectingWith(ConnectingWith newConnectingWith) { base.AddConnectingWith(newConnectingWith); otherConnectedUnits.Add(newConnectingWith); }
        /// <summary>
        /// After the base removes the link, every mirrored entry that is no longer in the base list
        /// is dropped. The mirror is pruned by membership rather than by matching the argument, so
        /// it cannot keep entries the base has lost; removeConnectingWith below prunes the unit
        /// mirror the same way.
        /// </summary>
        public override void RemoveConnectingWithSection(ConnectingWith newConnectingWith) { base.RemoveConnectingWithSection(newConnectingWith); otherConnectedSections.RemoveAll(c => !connectedSections.Contains(c)); }
        public override void removeConnectingWith(ConnectingWith newConnectingWith) { base.removeConnectingWith(newConnectingWith); otherConnectedUnits.RemoveAll(c => !connectedUnits.Contains(c)); }

        public override SubstanceType getSubstance()
        {
            return substanceType;
        }

        /// <summary>
        /// The BuildStepByStep component is looked up on this object first and then on its parents.
        /// AddConsumeProductionToStatistics is hooked to its build-complete event, so the daily
        /// figures count the device only once it is built.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            BSBS = GetComponent<BuildStepByStep>();
            if (BSBS == null) BSBS = GetComponentInParent<BuildStepByStep>();

            if (BSBS)
            {
                BSBS.OnBuildComplete += AddConsumeProductionToStatistics;
            }
        }

        /// <summary>
        /// The handler unsubscribes itself first, so it runs once per build. The addedToMaxProduce
        /// and addedToMaxConsume flags stop a second call from counting the same rates twice. Day
        /// and night rates go to the water manager separately, under the substanceType current at
        /// that moment.
        /// </summary>
        protected override void AddConsumeProductionToStatistics()
        {
            BSBS.OnBuildComplete -= AddConsumeProductionToStatistics;
            if (isProduce && !addedToMaxProduce)
            {
                MainTimeControler.waterManager.AddProduceSubstanceDay(this.substanceType, valuePerHour);
                MainTimeControler.waterManager.AddProduceSubstanceNight(this.substanceType, valuePerHourNight);

                addedToMaxProduce = true;
            }

            if (isConsume && !addedToMaxConsume)
            {
                MainTimeControler.waterManager.AddConsumeSubstanceDay(this.substanceType, valuePerHour);
                MainTimeControler.waterManager.AddConsumeSubstanceNight(this.substanceType, valuePerHourNight);

                addedToMaxConsume = true;
            }
        }

        /// <summary>
        /// Takes back the day and night rates that AddConsumeProductionToStatistics added, for the
        /// roles whose flags are set. It is called from OnDestroy. It uses the rate fields as they
        /// stand now, so the figures stay balanced only if every rate change was reported through
        /// the Update methods below.
        /// </summary>
        protected override void RemoveConsumeProductionToStatistics()
        {
            if (addedToMaxProduce)
            {
                MainTimeControler.waterManager.RemoveProduceSubstanceDay(this.substanceType, valuePerHour);
                MainTimeControler.waterManager.RemoveProduceSubstanceNight(this.substanceType, valuePerHourNight);
            }

            if (addedToMaxConsume)
            {
                MainTimeControler.waterManager.RemoveConsumeSubstanceDay(this.substanceType, valuePerHour);
                MainTimeControler.waterManager.RemoveConsumeSubstanceNight(this.substanceType, valuePerHourNight);
            }
        }

        /// <summary>
        /// Reports a change of the day rate as a difference, so the manager's total moves from the
        /// old rate to the new one. For example, going from 10 to 15 adds 5. The difference is only
        /// right while valuePerHour still holds the old rate, and nothing is reported unless the
        /// device was already counted.
        /// </summary>
        protected override void UpdateConsumeProductionToStatisticsDay(float value)
        {
            if (isProduce && addedToMaxProduce)
            {
                MainTimeControler.waterManager.AddProduceSubstanceDay(this.substanceType, value - valuePerHour);
            }

            if (isConsume && addedToMaxConsume)
            {
                MainTimeControler.waterManager.AddConsumeSubstanceDay(this.substanceType, value - valuePerHour);
            }
        }

        /// <summary>
        /// Same difference logic for the night rate: the new value minus valuePerHourNight is added
        /// for each role already counted.
        /// </summary>
        protected override void UpdateConsumeProductionToStatisticsNight(float value)
        {
            if (isProduce && addedToMaxProduce)
            {
                MainTimeControler.waterManager.AddProduceSubstanceNight(this.substanceType,
                    value - valuePerHourNight);
            }

            if (isConsume && addedToMaxConsume)
            {
                MainTimeControler.waterManager.AddConsumeSubstanceNight(this.substanceType,
                    value - valuePerHourNight);
            }
        }

        /// <summary>
        /// Sets the substance here, then follows the chain away from the hub it was reached
        /// through: onward through outHub when reached by inHub, otherwise onward through inHub.
        /// Each step writes the substance to both halves of the first cable pair and recurses into
        /// the device at the far end, passing the hub it enters by. The walk stops at the end of
        /// the chain or at a switch, where only the one plug joined to this cable changes.
        /// </summary>
        public override void setSubstanceRecursively(SubstanceType value, WaterHubManager hub)
        {
            setSubstance(value);
            // The hub argument says which side the call came from. Continuing on the other side
            // keeps the walk from bouncing straight back along the cable it arrived by.
            if (inHub == hub)
            {
                if (outHub != null && outHub.pluggedDragCable[0] != null)
                {
                    // A cable exists as two linked halves, one at each hub, and both are set so
                    // either end reports the same substance.
                    outHub.pluggedDragCable[0].SubstanceType = value;
                    outHub.pluggedDragCable[0].secondDragCable.SubstanceType = value;

                    if (outHub.pluggedDragCable[0].secondDragCable.connectedHub != null)
                    {
                        // A switch has several plugs that may carry different substances, so only
                        // the one plug joined to this cable is changed. The switch's own hubs do
                        // not go through setSubstanceRecursively.
                        if (outHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDevice.isSwitch())
                        {
                            var tempUnit = outHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDevice;
                            // Finds which plug of the switch hub holds the far half of the cable.
                            // That index picks the plug, the socket and the panel button below.
                            // For example, if the cable sits in the third plugged slot, plugIndex
                            // is 2.
                            var plugIndex = outHub.pluggedDragCable[0].secondDragCable.connectedHub.pluggedDragCable
                                .IndexOf(outHub.pluggedDragCable[0].secondDragCable);

                            // PlugInDoIfSwitch is called on the switch's inHub at plugIndex twice,
                            // first with canUpdate false and, after the plug and panel are
                            // changed, with canUpdate true. Both calls pass the substance
                            // currently on that hub's cable.
                            var canUpdate = false;
                            tempUnit.inHub.PlugInDoIfSwitch(tempUnit.inHub.pluggedDragCable[plugIndex],
                                ref canUpdate,
                                false, false, tempUnit.inHub.sockets[plugIndex], true,
                                tempUnit.inHub.pluggedDragCable[plugIndex].SubstanceType, true);

                            outHub.pluggedDragCable[0].secondDragCable.connectedHub.plugs[plugIndex].SubstanceType =
                                value;

                            // Which panel button is forced depends on whether the cable enters the
                            // switch at its outHub or at its inHub. Only the Out variant takes the
                            // extra true argument.
                            if (outHub.pluggedDragCable[0].secondDragCable.connectedHub ==
                                outHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDevice.outHub)
                            {
                                outHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDevice.getPanel()
                                    .forceChangeSubstanceButtonOut(plugIndex, value, true);
                            }
                            else
                            {
                                outHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDevice.getPanel()
                                    .forceChangeSubstanceButtonIn(plugIndex, value);
                            }

                            canUpdate = true;
                            tempUnit.inHub.PlugInDoIfSwitch(tempUnit.inHub.pluggedDragCable[plugIndex],
                                ref canUpdate,
                                false, false, tempUnit.inHub.sockets[plugIndex], true,
                                tempUnit.inHub.pluggedDragCable[plugIndex].SubstanceType, true);
                            // Returning here means a change never spreads beyond a switch. Devices
                            // behind the switch keep their own substance.
                            return;
                        }

                        // The far device receives the hub the walk enters by, so it keeps moving
                        // in the same direction on its own side.
                        outHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDevice.setSubstanceRecursively(
                            value, outHub.pluggedDragCable[0].secondDragCable.connectedHub);
                    }

                    return;
                }
            }
            else if (inHub != null && inHub.pluggedDragCable[0] != null)
            {
                inHub.pluggedDragCable[0].SubstanceType = value;
                inHub.pluggedDragCable[0].secondDragCable.SubstanceType = value;

                if (inHub.pluggedDragCable[0].secondDragCable.connectedHub != null)
                {
                    if (inHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDevice.isSwitch())
                    {
                        var tempUnit = inHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDevice;
                            var plugIndex = inHub.pluggedDragCable[0].secondDragCable.connectedHub.pluggedDragCable
                                .IndexOf(inHub.pluggedDragCable[0].secondDragCable);

                            var canUpdate = false;
                            tempUnit.outHub.PlugInDoIfSwitch(tempUnit.outHub.pluggedDragCable[plugIndex],
                                ref canUpdate,
                                false, false, tempUnit.outHub.sockets[plugIndex], true,
                                tempUnit.outHub.pluggedDragCable[plugIndex].SubstanceType, true);

                            // Only the switch plug at plugIndex is given the new substance. Its
                            // other plugs are untouched.
                            inHub.pluggedDragCable[0].secondDragCable.connectedHub.plugs[plugIndex]
                                .SubstanceType = value;

                            if (inHub.pluggedDragCable[0].secondDragCable.connectedHub ==
                                inHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDevice.outHub)
                            {
                                inHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDevice.getPanel()
                                    .forceChangeSubstanceButtonOut(plugIndex, value, true);
                            }
                            else
                            {
                                inHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDevice.getPanel()
                                    .forceChangeSubstanceButtonIn(plugIndex, value);
                            }

                            canUpdate = true;
                            tempUnit.outHub.PlugInDoIfSwitch(tempUnit.outHub.pluggedDragCable[plugIndex],
                                ref canUpdate,
                                false, false, tempUnit.outHub.sockets[plugIndex], true,
                                tempUnit.outHub.pluggedDragCable[plugIndex].SubstanceType, true);
                        return;
                    }

                    inHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDevice.setSubstanceRecursively(value,
                        inHub.pluggedDragCable[0].secondDragCable.connectedHub);
                }
            }
        }

        /// <summary>
        /// Stores the new substance and, if enabled, swaps the materials. A substance value other
        /// than the four listed leaves the materials as they are. Plug 0 of each existing hub is
        /// then updated in every case, so the device's connection point shows the same substance as
        /// the device.
        /// </summary>
        public override void setSubstance(SubstanceType value)
        {
            substanceType = value;
            if (changeMeterialWhenChangeSubstance)
            {
                switch (value)
                {
                    case SubstanceType.Water:
                        foreach (var t in objsToChangeMat)
                            t.material = waterMat;
                        break;
                    case SubstanceType.Oxygen:

                        foreach (var t in objsToChangeMat)
                            t.material = oxygenMat;
                        break;
                    case SubstanceType.Methane:
                        foreach (var t in objsToChangeMat)
                            t.material = methaneMat;
                        break;
                    case SubstanceType.Undef:
                        foreach (var t in objsToChangeMat)
                            t.material = neutralMat;
                        break;
                }

                // After a material swap, each crack detector listed is refreshed.
                for (var i = 0; i < sicsToClearAfterSwap.Length; i++)
                {
                    if (sicsToClearAfterSwap[i] != null)
                    {
                        sicsToClearAfterSwap[i].clearAndRefresh();
                    }
                }
            }

            // A single device uses only the first plug of each hub. Index 0 is the only one
            // written here.
            if (inHub)
            {
                inHub.plugs[0].SubstanceType = substanceType;
            }

            if (outHub)
            {
                outHub.plugs[0].SubstanceType = substanceType;
            }
        }

        /// <summary>
        /// Refuses when the store is at or above the change threshold, or when swapping is
        /// disabled. Otherwise it asks the next device in the same direction that
        /// setSubstanceRecursively walks, so the answer is true only if every device up to the end
        /// of the chain, or up to a switch, agrees. A switch neighbour or a missing cable ends the
        /// walk with true.
        /// </summary>
        public override bool canSwapSubstance(WaterHubManager hub)
        {
            if (getActualStore() >= Values.ElecSubsValue.MAX_STORE_VALUE_TO_CHANGE_SUBSTANCE || canChangeSubstance == false) return false;

            if (inHub == hub)
            {
                // A switch is not asked. The walk stops before it, matching
                // setSubstanceRecursively, which does not pass through a switch.
                if (outHub != null && outHub.pluggedDragCable[0] != null &&
                    outHub.pluggedDragCable[0].secondDragCable.connectedHub != null &&
                    outHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDevice.isSwitch() == false)
                {
                    return outHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDevice.canSwapSubstance(outHub.pluggedDragCable[0].secondDragCable.connectedHub);
                }
            }
            else if (inHub != null && inHub.pluggedDragCable[0] != null &&
                     inHub.pluggedDragCable[0].secondDragCable.connectedHub != null &&
                     inHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDevice.isSwitch() == false)
            {
                return inHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDevice.canSwapSubstance(inHub.pluggedDragCable[0].secondDragCable.connectedHub);
            }

            return true;
        }

        /// <summary>
        /// Same walk as canSwapSubstance, except that a switch as the next device makes the answer
        /// false instead of ending with true. Devices further along are checked with
        /// canSwapSubstance, not with this method.
        /// </summary>
        public override bool canSwapSubstanceToUndef(WaterHubManager hub)
        {
            if (getActualStore() >= Values.ElecSubsValue.MAX_STORE_VALUE_TO_CHANGE_SUBSTANCE || canChangeSubstance == false) return false;

            if (inHub == hub)
            {
                if (outHub != null && outHub.pluggedDragCable[0] != null &&
                    outHub.pluggedDragCable[0].secondDragCable.connectedHub != null)
                {
                    return outHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDevice.isSwitch() == false && outHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDevice.canSwapSubstance(outHub.pluggedDragCable[0].secondDragCable.connectedHub);
                }
            }
            else if (inHub != null && inHub.pluggedDragCable[0] != null &&
                     inHub.pluggedDragCable[0].secondDragCable.connectedHub != null)
            {
                return inHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDevice.isSwitch() == false && inHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDevice.canSwapSubstance(inHub.pluggedDragCable[0].secondDragCable.connectedHub);
            }

            return true;
        }

        /// <summary>
        /// Takes as much as the store allows and lowers the request by the amount taken. For
        /// example, with a store of 300 and a request of 500, the store drops to 0 and the request
        /// to 200. With a store of 800 and the same request, the store drops to 300 and the request
        /// to 0. VerifyValues runs first, so a NaN store counts as 0.
        /// </summary>
        public void ConsumeSomeSubstance(ref float howManyWaterWant)
        {
            VerifyValues();
            if (getActualStore() >= howManyWaterWant)
            {
                setActualStore(getActualStore() - howManyWaterWant);

                howManyWaterWant = 0;
            }
            else
            {
                howManyWaterWant -= getActualStore();
                setActualStore(0);
            }
        }

        /// <summary>
        /// Removes up to howManyToRemove and leaves in it what could not be found. A device in a
        /// section lets the section handle everything. Otherwise it takes from its own store first,
        /// then from producing or storing sections on the PlugIn side, then from storing units on
        /// the PlugIn side, stopping once the request reaches exactly 0. The subsType argument is
        /// not read.
        /// </summary>
        public override void RemoveStoreFromConnected(ref float howManyToRemove, SubstanceType subsType)
        {
            VerifyValues();
            if (getSection())
            {
                getSection().removeStoreFromConnected(ref howManyToRemove);
            }
            else
            {
                ConsumeSomeSubstance(ref howManyToRemove);

                if (howManyToRemove > 0)
                {
                    var connectedSections = getConnectedWithSections();
                    if (connectedSections != null)
                    {
                        for (var i = 0; i < connectedSections.Count; i++)
                        {
                            if (howManyToRemove == 0) break;
                            // Only PlugIn links are sources. Links in the other direction point at
                            // devices this one feeds.
                            if (connectedSections[i].hubDir == HubDir.PlugIn)
                            {
                                if (connectedSections[i].unit.canProducing() ||
                                    connectedSections[i].unit.canStoring())
                                {
                                    connectedSections[i].unit.getSection()
                                        .consumeSomeWater(ref howManyToRemove);
                                }
                            }
                        }
                    }

                    if (howManyToRemove > 0)
                    {
                        var connectedUnits = getConnectedWith();
                        if (connectedUnits != null)
                        {
                            for (var i = 0; i < connectedUnits.Count; i++)
                            {
                                if (howManyToRemove == 0) break;
                                if (connectedUnits[i].hubDir == HubDir.PlugIn && connectedUnits[i].unit.canStoring())
                                {
                                    // The comparison is strict: a unit holding exactly the
                                    // remaining amount goes to the else branch, which empties it
                                    // and also brings the remainder to 0.
                                    if (connectedUnits[i].unit.getActualStore() > howManyToRemove)
                                    {
                                        connectedUnits[i].unit.setActualStore(
                                            connectedUnits[i].unit.getActualStore() - howManyToRemove);
                                        howManyToRemove = 0;
                                    }
                                    else
                                    {
                                        howManyToRemove -= connectedUnits[i].unit.getActualStore();
                                        connectedUnits[i].unit.setActualStore(0);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Runs the base step, then starts the suit charging coroutine for this device's substance
        /// with this device as the source, and returns whatever that call returns.
        /// </summary>
        public override bool forceStartChargingSuit()
        {
            base.forceStartChargingSuit();
            return PlayerAndSuitParams.Instance
                .StartChargingFromElecSubsSocketCoroutine<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer>(getSubstance(), this);
        }

        public override void startChargingSuit()
        {
            // A device with no substance shows a low-priority console message and charges nothing.
            if (substanceType == SubstanceType.Undef)
            {
                NotificationController.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoSubstance), Values.NotificationValue.LOW_PRIORITY, true);
                return;
            }

            // While the jetpack is in use, any current charge is stopped first. Then only oxygen
            // and methane start a jetpack charge, so for water the call just stops charging.
            if (Jetpack.Instance != null && Jetpack.Instance.use)
            {
                stopChargingSuit();
                switch (substanceType)
                {
                    case SubstanceType.Water:
                        break;
                    case SubstanceType.Oxygen:
                        Jetpack.Instance.StartChargingFromElecSubsSocketCoroutine<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer>(
                            substanceType, this);
                        break;
                    case SubstanceType.Methane:
                        Jetpack.Instance.StartChargingFromElecSubsSocketCoroutine<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer>(
                            substanceType, this);
                        break;
                }
            }
            else
            {
                // Without the jetpack in use, the suit is charged for any substance other than
                // Undef.
                forceStartChargingSuit();
            }
        }

        /// <summary>
        /// Stops the running fill or empty coroutine, if any, and clears the handle so the next
        /// start sees nothing running.
        /// </summary>
        public void stopDoFillEmptyStore()
        {
            if (doFillEmptyCor.Get() != null)
            {
                StopCoroutine(doFillEmptyCor.Get());
                doFillEmptyCor.Set(null);
            }
        }

        /// <summary>
        /// Any running fill or empty is stopped before the new fill starts, so only the latest
        /// target is pursued.
        /// </summary>
        public void doFillStore(float expectedVolume)
        {
            if (doFillEmptyCor.Get() != null)
            {
                stopDoFillEmptyStore();
            }

            doFillEmptyCor.Set(StartCoroutine(doFillEnumerator(expectedVolume)));
        }

        /// <summary>
        /// Same replacement rule as doFillStore, starting the empty coroutine instead.
        /// </summary>
        public void doEmptyStore(float expectedVolume)
        {
            if (doFillEmptyCor.Get() != null)
            {
                stopDoFillEmptyStore();
            }

            doFillEmptyCor.Set(StartCoroutine(doEmptyEnumerator(expectedVolume)));
        }

        /// <summary>
        /// Moves the store toward expectedVolume by at most waterTransicionPerIteraction every 0.33
        /// s, taking from other storing devices listed in the same section, then from the sections
        /// and storing units its pipes join. Only the size of the
        /// gap is used, so this always adds. For example, from 0 to 2500 with a step of 1000, it
        /// moves 1000, 1000 and then 500.
        /// </summary>
        System.Collections.IEnumerator doFillEnumerator(float expectedVolume)
        {
            // Cleared when the sources could not cover a full step. The loop also ends early on a
            // zero step or on a step that changed nothing.
            var canDo = true;

            yield return new WaitForSeconds(0.33f);
            while (canDo)
            {
                // The step is the gap to the target, capped at waterTransicionPerIteraction. For
                // example, a gap of 400 with a cap of 1000 gives a step of 400.
                var howManyShouldBeTransited = Mathf.Abs(getActualStore() - expectedVolume) >=
                                               waterTransicionPerIteraction
                    ? waterTransicionPerIteraction
                    : Mathf.Abs(getActualStore() - expectedVolume);

                // The full step is kept so that the amount actually taken can be worked out later
                // as beforeRemove minus what is still uncovered.
                float beforeRemove = howManyShouldBeTransited;
                // An exact zero gap means the target is reached. The loop ends without a final
                // wait.
                if (howManyShouldBeTransited == 0) break;

                if (section)
                {
                    foreach (var dev in section.deviceInSection)
                    {
                        if (dev == this) continue;
                        if (dev.isStore)
                        {
                            // A peer that can cover the whole remainder pays it and the search
                            // stops. Otherwise the peer is emptied and the remainder shrinks by
                            // what it held. For example, a remainder of 1000 with peers holding
                            // 300 and then 900 leaves the first at 0 and the second at 200.
                            if (dev.getActualStore() - howManyShouldBeTransited >= 0)
                            {
                                dev.setActualStore(dev.getActualStore() - howManyShouldBeTransited);
                                howManyShouldBeTransited = 0; // sztuka zatkana
                                break;
                            }
                            else
                            {
                                howManyShouldBeTransited -= dev.getActualStore();
                                dev.setActualStore(0);
                            }
                        }
                    }
                }

                // Then from the sections and storing units its pipes join.
                foreach (var other in otherConnectedSections.Concat(otherConnectedUnits.Where(u => u.unit.canStoring())))
                {
                    // Each source gives at most what it holds. Entries are still visited after the
                    // remainder reaches 0, but they then move nothing.
                    float moved = Mathf.Min(other.unit.getActualStore(), howManyShouldBeTransited);
                    other.unit.setActualStore(other.unit.getActualStore() - moved);
                    howManyShouldBeTransited -= moved;
                }

                // Only what was actually taken from the others is added: the step size minus the
                // part left uncovered. A step that changes nothing (the others share this store) ends the fill.
                float before = getActualStore();
                setActualStore(getActualStore() + (beforeRemove - howManyShouldBeTransited));
                if (Mathf.Approximately(getActualStore(), before)) break;

                yield return new WaitForSeconds(0.33f);
                // The check runs after the wait. A remainder above zero means the sources ran
                // short this step, so no further step is tried.
                if (howManyShouldBeTransited > 0)
                {
                    canDo = false;
                }
            }

            // Clearing the handle on a normal finish lets the next doFillStore or doEmptyStore
            // start without calling StopCoroutine on a finished coroutine.
            doFillEmptyCor.Set(null);
        }

        /// <summary>
        /// Counterpart of doFillEnumerator. This device gives to other storing devices in the
        /// section and to those its pipes join, filling each up to its maxStoreValue, and only the amount they accepted leaves
        /// this store.
        /// </summary>
        System.Collections.IEnumerator doEmptyEnumerator(float expectedVolume)
        {
            // Cleared when the receivers could not take a full step. The loop also ends early on a
            // zero step or on a step that changed nothing.
            var canDo = true;

            yield return new WaitForSeconds(0.33f);
            while (canDo)
            {
                // The step is computed as in doFillEnumerator: the gap to the target, capped at
                // waterTransicionPerIteraction. Only the gap's size matters, so this loop always
                // removes from this device.
                var howManyShouldBeTransited = Mathf.Abs(getActualStore() - expectedVolume) >=
                                               waterTransicionPerIteraction
                    ? waterTransicionPerIteraction
                    : Mathf.Abs(getActualStore() - expectedVolume);

                float beforeRemove = howManyShouldBeTransited;
                if (howManyShouldBeTransited == 0) break;

                if (section)
                {
                    foreach (var dev in section.deviceInSection)
                    {
                        if (dev == this) continue;
                        if (dev.isStore)
                        {
                            // A peer with room for the whole remainder takes it and the search
                            // stops. Otherwise it is filled to its maxStoreValue and the remainder
                            // shrinks by the room it had. For example, a remainder of 1000 and a
                            // peer at 600 of 1000 leave the peer full and 600 still to place.
                            if (dev.getActualStore() + howManyShouldBeTransited <= dev.maxStoreValue)
                            {
                                dev.setActualStore(dev.getActualStore() + howManyShouldBeTransited);
                                howManyShouldBeTransited = 0; // sztuka zatkana
                                break;
                            }
                            else
                            {
                                howManyShouldBeTransited -= dev.maxStoreValue - dev.getActualStore();
                                dev.setActualStore(dev.maxStoreValue);
                            }
                        }
                    }
                }

                foreach (var other in otherConnectedSections.Concat(otherConnectedUnits.Where(u => u.unit.canStoring())))
                {
                    // Room is measured against getMaxStoreFromSection, which is the section's
                    // capacity when the unit has a section and its own maxStoreValue otherwise.
                    float moved = Mathf.Min(other.unit.getMaxStoreFromSection() - other.unit.getActualStore(), howManyShouldBeTransited);
                    other.unit.setActualStore(other.unit.getActualStore() + moved);
                    howManyShouldBeTransited -= moved;
                }

                float before = getActualStore();
                // Only what the receivers accepted leaves this store. If nothing was accepted, the
                // store is unchanged and the loop ends on the check below.
                setActualStore(getActualStore() - (beforeRemove - howManyShouldBeTransited));
                if (Mathf.Approximately(getActualStore(), before)) break;

                yield return new WaitForSeconds(0.33f);
                // A remainder above zero after the wait means the receivers were full this step,
                // so the emptying stops.
                if (howManyShouldBeTransited > 0)
                {
                    canDo = false;
                }
            }

            // Clears the handle when the coroutine ends by itself, as in the fill counterpart.
            doFillEmptyCor.Set(null);
        }

        public override float GetValuePer10MinNow()
        {
            // A consumer offers its hourly rate divided by six, one sixth per 10 minutes. For
            // example, a valuePerHour of 60 gives 10. A non-consumer offers what it held at the
            // last snapshot, capped by the 10-minute limit constant.
            if (canConsuming())
                return GetValuePerHourNow() /
                       6;
            // Jeżeli producent nie wystawia magazynu to minimal consume wynosi 1000l żeby animacje się odpalały prawidłowo i hub nie psuł się przy unplugowaniu kabli
            return Mathf.Min(getActualStoreBeforeUpdate(), Values.ElecSubsValue.MAX_SPEED_PER_10MIN_WATER_DEVICE);
        }

        public override float GetValuePer10MinDay()
        {
            // Same rule as GetValuePer10MinNow, with the consumer side based on
            // GetValuePerHourDay, which also returns valuePerHour.
            if (canConsuming())
                return GetValuePerHourDay() /
                       6;
            // Jeżeli producent nie wystawia magazynu to minimal consume wynosi 1000l żeby animacje się odpalały prawidłowo i hub nie psuł się przy unplugowaniu kabli
            return Mathf.Min(getActualStoreBeforeUpdate(), Values.ElecSubsValue.MAX_SPEED_PER_10MIN_WATER_DEVICE);
        }

        public override float GetValuePer10MinNight()
        {
            // Same rule with the night rate, so a consumer offers valuePerHourNight divided by
            // six.
            if (canConsuming())
                return GetValuePerHourNight() /
                       6;
            // Jeżeli producent nie wystawia magazynu to minimal consume wynosi 1000l żeby animacje się odpalały prawidłowo i hub nie psuł się przy unplugowaniu kabli
            return Mathf.Min(getActualStoreBeforeUpdate(), Values.ElecSubsValue.MAX_SPEED_PER_10MIN_WATER_DEVICE);
        }

        public override float GetValuePerHourNow()
        {
            if (canConsuming())
                return valuePerHour;
            // For a non-consumer the hourly figure uses the same snapshot as the 10-minute one,
            // but with the hourly limit constant.
            return Mathf.Min(getActualStoreBeforeUpdate(), Values.ElecSubsValue.MAX_SPEED_PER_HOUR_WATER_DEVICE);
        }

        public override float GetValuePerHourDay()
        {
            if (canConsuming())
                return valuePerHour;
            // The day variant equals the Now variant: consumers return valuePerHour and others
            // return the capped snapshot.
            return Mathf.Min(getActualStoreBeforeUpdate(), Values.ElecSubsValue.MAX_SPEED_PER_HOUR_WATER_DEVICE);
        }

        public override float GetValuePerHourNight()
        {
            // Only consumers differ at night, returning valuePerHourNight. Non-consumers use the
            // same capped snapshot.
            if (canConsuming())
                return valuePerHourNight;
            return Mathf.Min(getActualStoreBeforeUpdate(), Values.ElecSubsValue.MAX_SPEED_PER_HOUR_WATER_DEVICE);
        }

        public override bool isComboHub()
        {
            return comboHub;
        }

        /// <summary>
        /// These role flags are independent, so a device can produce, consume and store at once.
        /// The network reads them through canProducing, canConsuming and canStoring.
        /// </summary>
        public override bool canProducing()
        {
            return isProduce;
        }

        public override bool canConsuming()
        {
            return isConsume;
        }

        public override bool canStoring()
        {
            return isStore;
        }

        /// <summary>
        /// Set from the store in doBeforeUpdate and again in doAfterUpdate. For a device in a
        /// section, those two methods run on the section and leave this field untouched.
        /// </summary>
        public override float getActualStoreBeforeUpdate()
        {
            return currentStoreValueBeforeUpdate;
        }

        /// <summary>
        /// A section's store takes precedence. While a section is assigned, the own storeValue is
        /// ignored.
        /// </summary>
        public override float getActualStore()
        {
            if (section)
            {
                return section.getActualStore();
            }

            return storeValue.Get();
        }

        public override float getMaxStore()
        {
            return maxStoreValue;
        }

        /// <summary>
        /// Capacity shown and used for room: the section's total when there is one, otherwise
        /// maxStoreValue. The sprite ratios and the empty coroutine rely on it.
        /// </summary>
        public override float getMaxStoreFromSection()
        {
            if (getSection())
            {
                return getSection().getMaxStore();
            }

            return maxStoreValue;
        }

        public override void OnEnable()
        {
            AddToManger();
        }

        /// <summary>
        /// The gained value is zeroed before unregistering, so a disabled device reports no flow.
        /// </summary>
        public override void OnDisable()
        {
            setValueGained(0);
            RemoveFromManager();
        }

        /// <summary>
        /// Must mirror AddToManger. Consumers and storers that have both hubs sit in
        /// comboConectedDevices, while others go through the current-device list. A producer is
        /// also removed as a source, so a device with several roles can leave both lists.
        /// </summary>
        public override void RemoveFromManager()
        {
            if (isConsume || isStore)
            {
                //comboHub
                if (inHub && outHub)
                {
                    MainTimeControler.waterManager.comboConectedDevices.Remove(this);
                }
                else
                {
                    MainTimeControler.waterManager.RemoveCurrentConnectedDevice(this);
                }
            }

            if (isProduce)
            {
                MainTimeControler.waterManager.RemoveCurrentConnectedSource(this);
            }

            setValueGained(0);
        }

        /// <summary>
        /// Consumers and storers with both an inHub and an outHub go into comboConectedDevices; the
        /// rest go through AddCurrentConnectedDevice. Producers are added as sources as well, so
        /// one device may be registered twice under different roles.
        /// </summary>
        public override void AddToManger()
        {
            if (isConsume || isStore)
            {
                //comboHub
                if (inHub && outHub)
                {
                    MainTimeControler.waterManager.comboConectedDevices.Add(this);
                }
                else
                {
                    MainTimeControler.waterManager.AddCurrentConnectedDevice(this);
                }
            }

            if (isProduce)
            {
                MainTimeControler.waterManager.AddCurrentConnectedSource(this);
            }
        }

        /// <summary>
        /// Runs one tick for this device. With onlyCalculate true it still works out and records
        /// the gained value and the supply flag, but it leaves every store as it is and adds
        /// nothing to storeDevices. Every withdrawal from a source is appended to storeDevices, and
        /// any overflow is later paid back in proportion to those amounts. An exception is logged
        /// and swallowed, and changes made before it stay applied.
        /// </summary>
        public override void updateMethod(ref List<BaseElecSubsManager<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer>.StoreDevices> storeDevices, bool onlyCalculate)
        {
            try
            {
                float gainedValue = 0;

                // A device in a section lets the section run the whole tick and accumulate into
                // the same storeDevices and gainedValue.
                WaterSectionManager WSM = getSection();
                if (WSM)
                {
                    WSM.updateMethod(ref storeDevices, ref gainedValue, onlyCalculate);
                }
                else
                {
                    // Without a substance, the device can get nothing and has gained nothing this
                    // tick.
                    if (substanceType == SubstanceType.Undef)
                    {
                        setHowManyCanGet(0);
                        setValueGained(0);
                        return;
                    }

                    var connectedSections = getConnectedWithSections();
                    if (connectedSections != null)
                    {
                        for (var i = 0; i < connectedSections.Count; i++)
                        {
                            if (connectedSections[i].hubDir == HubDir.PlugIn)
                            {
                                // Whether a section qualifies as a source is decided by the roles
                                // of its first device alone.
                                if (connectedSections[i].unit.getSection().deviceInSection[0].canStoring() ||
                                    connectedSections[i].unit.getSection().deviceInSection[0].canProducing())
                                {
                                    // A section's 10-minute offer is split equally among its
                                    // unique connections and then scaled by this link's
                                    // distribution. For example, an offer of 600, 3 unique
                                    // connections and a distribution of 0.5 give 1/3 × 600 × 0.5 =
                                    // 100.
                                    var sectionCount = 1f / connectedSections[i].unit.getSection().uniqueConn.Count;
                                    var howMuchWillbeRemoved = sectionCount *
                                                               connectedSections[i].unit.getSection()
                                                                   .GetValuePer10MinNow() *
                                                               connectedSections[i].distribution;

                                    gainedValue += howMuchWillbeRemoved;

                                    if (onlyCalculate == false)
                                    {
                                        // The amount is taken from the source immediately. Any
                                        // part this device cannot use is returned in the overflow
                                        // step below.
                                        connectedSections[i].unit.getSection()
                                            .setActualStore(connectedSections[i].unit.getSection()
                                                .getActualStore() - howMuchWillbeRemoved);

                                        //dodaje do listy
                                        storeDevices.Add(new BaseElecSubsManager<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer>.StoreDevices(connectedSections[i].unit,
                                            howMuchWillbeRemoved));
                                    }
                                }
                            }
                        }
                    }

                    var connectedUnits = getConnectedWith();
                    if (connectedUnits != null)
                    {
                        for (var i = 0; i < connectedUnits.Count; i++)
                        {
                            if (connectedUnits[i].hubDir == HubDir.PlugIn)
                            {
                                if (connectedUnits[i].unit.canStoring() || connectedUnits[i].unit.canProducing())
                                {
                                    // A unit source is not split by connection count. Only this
                                    // link's distribution scales its 10-minute offer.
                                    var howMuchWillbeRemoved = connectedUnits[i].distribution *
                                                               connectedUnits[i].unit.GetValuePer10MinNow();

                                    gainedValue += howMuchWillbeRemoved;

                                    if (onlyCalculate == false)
                                    {
                                        connectedUnits[i].unit
                                            .setActualStore(connectedUnits[i].unit.getActualStore() -
                                                            howMuchWillbeRemoved);

                                        //dodaje do listy
                                        storeDevices.Add(new BaseElecSubsManager<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer>.StoreDevices(connectedUnits[i].unit,
                                            howMuchWillbeRemoved));
                                    }
                                }
                            }
                        }
                    }

                    // What the device could have this tick: everything pulled in plus its store
                    // before its own demand is taken.
                    setHowManyCanGet(gainedValue + getActualStore());

                    // consuming vs getting
                    var actualHowManyCanCalXD = GetValuePer10MinNow();
                    // actualHowManyCanCalXD starts as this device's own 10-minute rate, which for
                    // a consumer is its demand. actualHowManyCanGet is the inflow still
                    // unassigned, and currentStored tracks the store during a calculate-only pass.
                    var actualHowManyCanGet = gainedValue;
                    var currentStored = getActualStore();


                    //jezeli ma jeszcze zostac cos co mozemy wyslac
                    if (canConsuming())
                    {
                        // Demand is met from the inflow first. For example, a demand of 10 and an
                        // inflow of 25 leave 15 of inflow. A demand of 30 against 25 leaves 5 of
                        // demand for the store to cover.
                        if (actualHowManyCanCalXD <= actualHowManyCanGet)
                        {
                            actualHowManyCanGet -= actualHowManyCanCalXD;
                            actualHowManyCanCalXD = 0;
                        }
                        else
                        {
                            actualHowManyCanCalXD -= actualHowManyCanGet;
                            actualHowManyCanGet = 0;
                            if (canStoring())
                            {
                                if (getActualStore() >= actualHowManyCanCalXD)
                                {
                                    // A calculate-only pass keeps the lowered store in
                                    // currentStored instead of writing it, so the storing step
                                    // below starts from the same figure.
                                    if (onlyCalculate == false)
                                    {
                                        setActualStore(getActualStore() - actualHowManyCanCalXD);
                                    }
                                    else
                                    {
                                        currentStored = getActualStore() - actualHowManyCanCalXD;
                                    }

                                    actualHowManyCanCalXD = 0;
                                }
                                else
                                {
                                    // The store cannot cover the rest: it is emptied and the
                                    // demand still left over is dropped for this tick.
                                    actualHowManyCanCalXD -= getActualStore();
                                    if (onlyCalculate == false)
                                    {
                                        setActualStore(0);
                                    }
                                    else
                                    {
                                        currentStored = 0;
                                    }
                                }
                            }
                        }
                    }

                    //jezeli device moze magazynowac
                    if (canStoring())
                    {
                        if (onlyCalculate == false)
                        {
                            //dodaje value do store
                            var newValue = getActualStore() + actualHowManyCanGet;
                            // Leftover inflow is added to the store up to getMaxStore, which is
                            // the device's own maxStoreValue. fitted is the part that really went
                            // in. The gained value counts the inflow used for demand plus fitted.
                            // For example, an inflow of 25, a demand of 10 and a store at 990 of
                            // 1000 give fitted 10 and a gained value of 20, leaving 5 of overflow.
                            if (newValue > getMaxStore())
                            {
                                newValue = getMaxStore();
                            }

                            var fitted = newValue - getActualStore();

                            setValueGained(gainedValue - actualHowManyCanGet + fitted);

                            // The supply check runs before the new store is written, so its store
                            // test sees the value from before this tick's addition.
                            callSupplyEvent();
                            setActualStore(newValue);
                            var overProd = actualHowManyCanGet - fitted;

                            // Overflow goes back to the sources listed in storeDevices, each
                            // getting a share proportional to what it gave. For example, sources
                            // that gave 30 and 10 share an overflow of 8 as 6 and 2.
                            var overAllUniqueStore = 0f;
                            if (storeDevices.Count > 0)
                            {
                                if (overProd > 0)
                                {
                                    foreach (var sd in storeDevices)
                                    {
                                        overAllUniqueStore += sd.value;
                                    }

                                    // A zero total would make the shares divide by zero, so
                                    // nothing is returned in that case.
                                    if (overAllUniqueStore != 0f)
                                    {
                                        foreach (var sd in storeDevices)
                                        {
                                            var overToWhichDevicesHubOrSections =
                                                sd.value / overAllUniqueStore * overProd;
                                            
                                            // A source in a section gets its share in the section
                                            // store. Otherwise its own store receives it.
                                            if (sd.unit.getSection() == null)
                                            {
                                                sd.unit.setActualStore(sd.unit.getActualStore() +
                                                                       overToWhichDevicesHubOrSections);
                                            }
                                            else
                                            {
                                                sd.unit.getSection().setActualStore(sd.unit.getSection().getActualStore() +
                                                                                    overToWhichDevicesHubOrSections);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            // Calculate-only mirror of the storing step. It uses currentStored,
                            // writes no store and returns no overflow, but it still sets the
                            // gained value and the supply flag.
                            var newValue = currentStored + actualHowManyCanGet;

                            if (newValue > getMaxStore())
                            {
                                newValue = getMaxStore();
                            }

                            var fitted = newValue - currentStored;
                            setValueGained(gainedValue - actualHowManyCanGet + fitted);

                            callSupplyEvent();
                        }
                    }
                    else
                    {
                        //dodaj value do powiazanych devicow, sekcji
                        UpdateMethodNotStoreDeviceSetValuePart(ref storeDevices, ref gainedValue, onlyCalculate);
                    }

                    // Guards against a NaN store or lastStoredValue left by the arithmetic above.
                    VerifyValues();
                }
            }
            catch (Exception exception)
            {
                Debug.LogError($"Exception caught: {exception.Message}");
                Debug.LogError($"Stack Trace: {exception.StackTrace}");
            }
        }

        protected override void UpdateMethodNotStoreDeviceSetValuePart(ref List<BaseElecSubsManager<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer>.StoreDevices> storeDevices, ref float gainedValue, bool onlyCalculate)
        {
            // A non-storing device can only use up to its own 10-minute rate. For example, an
            // inflow of 25 against a rate of 10 records 10 as gained and leaves 15 to return to
            // the sources. A negative inflow is recorded as 0.
            var value = Mathf.Clamp(gainedValue, 0, GetValuePer10MinNow());

            setValueGained(value);

            callSupplyEvent();
            if (onlyCalculate == false)
            {
                // The excess is shared back across storeDevices in proportion to each withdrawal,
                // exactly as in the storing branch of updateMethod. A calculate-only pass returns
                // nothing.
                var overProd = (gainedValue - value);
                var overAllUniqueStore = 0f;
                if (storeDevices.Count > 0)
                {
                    if (overProd != 0f)
                    {
                        foreach (var sd in storeDevices)
                        {
                            overAllUniqueStore += sd.value;
                        }

                        if (overAllUniqueStore != 0f)
                        {
                            foreach (var sd in storeDevices)
                            {
                                var overToWhichDevicesHubOrSections =
                                    sd.value / overAllUniqueStore * overProd;
                                
                                if (sd.unit.getSection() == null)
                                {
                                    sd.unit.setActualStore(sd.unit.getActualStore() +
                                                           overToWhichDevicesHubOrSections);
                                }
                                else
                                {
                                    sd.unit.getSection().setActualStore(sd.unit.getSection().getActualStore() +
                                                                        overToWhichDevicesHubOrSections);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clamps the store to the device's own maxStoreValue. doAfterUpdate applies it to
        /// producers without a section.
        /// </summary>
        public void updateWaterDeleteTooMuch()
        {
            if (getActualStore() > maxStoreValue)
            {
                setActualStore(maxStoreValue);
            }
        }

        /// <summary>
        /// Devices with a custom save id subscribe OnSave here. Devices using the default save are
        /// left to SubscribeSaveActions. Every device loads after the buildings load.
        /// </summary>
        public void Start()
        {
            if (useDefaultSave == false)
            {
                DataManager.OnSaveData += OnSave;
            }

            DataManager.OnLoadDataAfterBuildings += OnLoad;
        }

        /// <summary>
        /// Rebuilds state from a saved record if one exists under this device's key. The key ends
        /// with the default ID or the custom save id, matching OnSave. A missing record leaves the
        /// device unchanged, and errors are logged and swallowed.
        /// </summary>
        public void OnLoad()
        {
            try
            {
                string beginningPath;
                if (useDefaultSave)
                    beginningPath = ID.ToString();
                else
                    beginningPath = getNotDefualtSaveId();

                if (ES2.Exists("BuildingSpecificData?tag=" + beginningPath + "SWDPar"))
                {
                    SingleWaterDeviceES2 loadER = ES2.Load<SingleWaterDeviceES2>("BuildingSpecificData?tag=" +
                                                                                 beginningPath + "SWDPar");

                    // A NaN saved store is loaded as 0. setActualStore writes into the section
                    // store if a section is already assigned.
                    setActualStore(float.IsNaN(loadER.storeValue) ? 0f : loadER.storeValue);
                    // setSubstance is used rather than a plain field write, so the materials and
                    // plug substances follow the loaded value.
                    setSubstance((SubstanceType)loadER.substance);

                    SetValuePerHourDay(loadER.valuePerHour);
                    SetValuePerHourNight(loadER.valuePerHourNight);

                    // A device with a custom save id registers one of its hubs under that id,
                    // inHub when present and outHub otherwise. An existing entry for the id is
                    // overwritten rather than duplicated.
                    if (useDefaultSave == false)
                    {
                        //notDefaultSaveHubs
                        if (inHub)
                        {
                            if (MainTimeControler.waterManager.notDefaultSaveHubs.ContainsKey(getNotDefualtSaveId()))
                            {
                                MainTimeControler.waterManager.notDefaultSaveHubs[getNotDefualtSaveId()] = inHub;
                            }
                            else
                            {
                                MainTimeControler.waterManager.notDefaultSaveHubs.Add(getNotDefualtSaveId(), inHub);
                            }
                        }
                        else if (outHub)
                        {
                            if (MainTimeControler.waterManager.notDefaultSaveHubs.ContainsKey(getNotDefualtSaveId()))
                            {
                                MainTimeControler.waterManager.notDefaultSaveHubs[getNotDefualtSaveId()] = outHub;
                            }
                            else
                            {
                                MainTimeControler.waterManager.notDefaultSaveHubs.Add(getNotDefualtSaveId(), outHub);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Debug.LogError($"Exception caught: {exception.Message}");
                Debug.LogError($"Stack Trace: {exception.StackTrace}");
            }
        }

        /// <summary>
        /// Writes a SingleWaterDeviceES2 built from this device under the same key that OnLoad
        /// reads. Errors are logged and swallowed.
        /// </summary>
        public void OnSave()
        {
            try
            {
                string beginningPath;
                if (useDefaultSave)
                    beginningPath = ID.ToString();
                else
                    beginningPath = getNotDefualtSaveId();

                ES2.Save(new SingleWaterDeviceES2(this), "BuildingSpecificData?tag=" + beginningPath + "SWDPar");
            }
            catch (Exception exception)
            {
                Debug.LogError($"Exception caught: {exception.Message}");
                Debug.LogError($"Stack Trace: {exception.StackTrace}");
            }
        }

        /// <summary>
        /// Both handlers are removed whichever way this device subscribed, since removing a handler
        /// that was never added has no effect on a C# event. The statistics rates are taken back as
        /// well.
        /// </summary>
        private void OnDestroy()
        {
            DataManager.OnLoadDataAfterBuildings -= OnLoad;
            DataManager.OnSaveData -= OnSave;
            RemoveConsumeProductionToStatistics();
        }

        #region waterSaving

        /// <summary>
        /// Taken before updateMethod, this snapshot is what the non-consumer rate getters offer
        /// during the tick. That makes the offer independent of changes other devices make to this
        /// store mid-tick.
        /// </summary>
        public override void doBeforeUpdate(bool onlyCalculate = false)
        {
            if (getSection())
            {
                getSection().doBeforeUpdate();
            }
            else
            {
                // lastStoredValue keeps the same starting figure. It is not reset afterwards.
                currentStoreValueBeforeUpdate = getActualStore();
                lastStoredValue = getActualStore();
            }
        }

        public override void doAfterUpdate(bool onlyCalculate = false)
        {

            if (getSection())
            {
                getSection().doAfterUpdate();
            }
            else
            {
                // Only producers are trimmed here, since a producer's store is not capped in
                // updateMethod when it is not storing.
                if (canProducing())
                {
                    updateWaterDeleteTooMuch();
                }

                // Refreshing the snapshot after the tick makes the next offer reflect the store as
                // it ended up.
                currentStoreValueBeforeUpdate = getActualStore();
            }
        }

        #endregion

        /// <summary>
        /// Performs no clamping. Callers enforce capacity themselves, for example in updateMethod
        /// and updateWaterDeleteTooMuch.
        /// </summary>
        public override void setActualStore(float value)
        {
            if (getSection())
            {
                getSection().setActualStore(value);
                return;
            }

            storeValue.Set(value);
        }

        /// <summary>
        /// Producers always count as supplied. Otherwise the flag changes only when the gained
        /// value crosses zero. When GetLastValue is zero and Get is not, the supply event fires
        /// with the substance and supply turns on. When Get falls to zero from a non-zero last
        /// value, supply stays on only if the device stores and still holds something.
        /// </summary>
        public override void callSupplyEvent()
        {
            /*
             * Supply jest to informacja dla UI czy urzadenie ma cos w sobie miedzy 0 a 1
             */

            if (canProducing())
            {
                setSupply(true);
                return;
            }

            if (valueGainedPer10Min.GetLastValue() == 0f && valueGainedPer10Min.Get() != 0f)
            {
                OnSupplyEvent?.Invoke(getSubstance());
                setSupply(true);
                return;
            }

            if (valueGainedPer10Min.GetLastValue() != 0f && valueGainedPer10Min.Get() == 0f)
            {
                if (canStoring() && getActualStore() > 0f)
                {
                    setSupply(true);
                    return;
                }

                setSupply(false);
            }
        }

        /// <summary>
        /// Sums the hourly inflow shown on the map from PlugIn links. The result is an estimate
        /// from the sources' current rates, not from the withdrawals made in updateMethod.
        /// </summary>
        public float GetInputValueToShowOnMap()
        {
            var value = 0f;

            var connectedSections = getConnectedWithSections();
            if (connectedSections != null)
            {
                for (var i = 0; i < connectedSections.Count; i++)
                {
                    if (connectedSections[i].hubDir == HubDir.PlugIn)
                    {
                        if (connectedSections[i].unit.canProducing() || connectedSections[i].unit.canStoring())
                        {
                            // dzielenie przez ilosc conf -
                            var howManyConfigs = 1;
                            // Counts how many producing or storing PlugIn links lead into the same
                            // section, starting at 1 for this link. Each link then gets an equal
                            // share. For example, two links into one section give each a split of
                            // 1/2.
                            for (int j = 0; j < connectedSections.Count; j++)
                            {
                                if (j != i)
                                {
                                    if (connectedSections[j].hubDir == HubDir.PlugIn)
                                    {
                                        if (connectedSections[j].unit.canProducing() ||
                                            connectedSections[j].unit.canStoring())
                                        {
                                            if (connectedSections[i].unit.getSection() ==
                                                connectedSections[j].unit.getSection())
                                            {
                                                howManyConfigs++;
                                            }
                                        }
                                    }
                                }
                            }

                            var splitValue = 1f;
                            if (howManyConfigs > 0)
                            {
                                splitValue = 1f / howManyConfigs;
                            }

                            // A section source contributes its hourly rate, scaled by the split
                            // and this link's distribution.
                            value += splitValue * connectedSections[i].unit.getSection()
                                .GetValuePerHourNow() *
                                     connectedSections[i].distribution;

                            if (connectedSections[i].unit.canProducing())
                            {
                                // A producing source also adds its well's last production times 6,
                                // scaled the same way. This expects a Well component on the source
                                // or one of its parents.
                                value += splitValue * connectedSections[i].unit
                                              .GetComponentInParent<Evlemex.OccupyMars.WaterSpotSytem.Well>()
                                              .GetLastProduction(connectedSections[i].unit.getSubstance()) * 6 *
                                         connectedSections[i].distribution;
                            }
                        }
                    }
                }
            }

            var connectedUnits = getConnectedWith();
            if (connectedUnits != null)
            {
                for (var i = 0; i < connectedUnits.Count; i++)
                {
                    if (connectedUnits[i].hubDir == HubDir.PlugIn)
                    {
                        // Links repeated to the same unit share its value equally, in the same way
                        // that section links share a section.
                        var howManyConfigs = 1;
                        for (int j = 0; j < connectedUnits.Count; j++)
                        {
                            if (j != i)
                            {
                                if (connectedUnits[j].hubDir == HubDir.PlugIn)
                                {
                                    if (connectedUnits[j].unit.canProducing() || connectedUnits[j].unit.canStoring())
                                    {
                                        if (connectedUnits[i].unit == connectedUnits[j].unit)
                                        {
                                            howManyConfigs++;
                                        }
                                    }
                                }
                            }
                        }

                        var splitValue = 1f;
                        if (howManyConfigs > 0)
                        {
                            splitValue = 1f / howManyConfigs;
                        }

                        // Producing and storing units contribute the same way, using their hourly
                        // rate. A unit with neither role adds nothing.
                        if (connectedUnits[i].unit.canProducing())
                        {
                            value += splitValue * connectedUnits[i].unit.GetValuePerHourNow() *
                                     connectedUnits[i].distribution;
                        }
                        else if (connectedUnits[i].unit.canStoring())
                        {
                            value += splitValue * connectedUnits[i].unit.GetValuePerHourNow() *
                                     connectedUnits[i].distribution;
                        }
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Fills the building info panel with substance lines only. Producers hide all flow lines
        /// and show just the storage line of their own substance, as store and capacity with two
        /// decimals, when they can store. Other devices also show the flow line for their substance
        /// from GetInputValueToShowOnMap. A substance that is neither water nor oxygen, Undef
        /// included, falls into the methane branch.
        /// </summary>
        public void setMapDetailedInfoOnlySubstance(PieceVitals vitals, BasePanel basePanel)
        {
            if (canProducing())
            {
                basePanel.BuildingInfoPanel.SetValueWaterText(false, "");
                basePanel.BuildingInfoPanel.SetValueOxygenText(false, "");
                basePanel.BuildingInfoPanel.SetValueMethaneText(false, "");


                if (getSubstance() == SubstanceType.Water)
                {
                    basePanel.BuildingInfoPanel.SetValueMagazineOxygenText(false, "");
                    if (canStoring())
                    {
                        basePanel.BuildingInfoPanel.SetValueMagazineWaterText(true,
                            getActualStore().ToString("F2") + " / " + getMaxStoreFromSection().ToString("F2"));
                    }
                    else
                    {
                        basePanel.BuildingInfoPanel.SetValueMagazineWaterText(false, "");
                    }

                    basePanel.BuildingInfoPanel.SetValueMagazineMethaneText(false, "");
                }
                else if (getSubstance() == SubstanceType.Oxygen)
                {
                    if (canStoring())
                    {
                        basePanel.BuildingInfoPanel.SetValueMagazineOxygenText(true,
                            getActualStore().ToString("F2") + " / " + getMaxStoreFromSection().ToString("F2"));
                    }
                    else
                    {
                        basePanel.BuildingInfoPanel.SetValueMagazineOxygenText(false, "");
                    }

                    basePanel.BuildingInfoPanel.SetValueMagazineWaterText(false, "");
                    basePanel.BuildingInfoPanel.SetValueMagazineMethaneText(false, "");
                }
                else
                {
                    basePanel.BuildingInfoPanel.SetValueMagazineOxygenText(false, "");
                    basePanel.BuildingInfoPanel.SetValueMagazineWaterText(false, "");
                    if (canStoring())
                    {
                        basePanel.BuildingInfoPanel.SetValueMagazineMethaneText(true,
                            getActualStore().ToString("F2") + " / " + getMaxStoreFromSection().ToString("F2"));
                    }
                    else
                    {
                        basePanel.BuildingInfoPanel.SetValueMagazineMethaneText(false, "");
                    }
                }
            }
            else
            {
                if (getSubstance() == SubstanceType.Water)
                {
                    basePanel.BuildingInfoPanel.SetValueWaterText(true,
                        GetInputValueToShowOnMap().ToString("F2"));
                    basePanel.BuildingInfoPanel.SetValueOxygenText(false, "");
                    basePanel.BuildingInfoPanel.SetValueMethaneText(false, "");

                    basePanel.BuildingInfoPanel.SetValueMagazineOxygenText(false, "");
                    if (canStoring())
                    {
                        basePanel.BuildingInfoPanel.SetValueMagazineWaterText(true,
                            getActualStore().ToString("F2") + " / " + getMaxStoreFromSection().ToString("F2"));
                    }
                    else
                    {
                        basePanel.BuildingInfoPanel.SetValueMagazineWaterText(false, "");
                    }

                    basePanel.BuildingInfoPanel.SetValueMagazineMethaneText(false, "");
                }
                else if (getSubstance() == SubstanceType.Oxygen)
                {
                    basePanel.BuildingInfoPanel.SetValueWaterText(false, "");
                    basePanel.BuildingInfoPanel.SetValueOxygenText(true,
                        GetInputValueToShowOnMap().ToString("F2"));
                    basePanel.BuildingInfoPanel.SetValueMethaneText(false, "");

                    if (canStoring())
                    {
                        basePanel.BuildingInfoPanel.SetValueMagazineOxygenText(true,
                            getActualStore().ToString("F2") + " / " + getMaxStoreFromSection().ToString("F2"));
                    }
                    else
                    {
                        basePanel.BuildingInfoPanel.SetValueMagazineOxygenText(false, "");
                    }

                    basePanel.BuildingInfoPanel.SetValueMagazineWaterText(false, "");
                    basePanel.BuildingInfoPanel.SetValueMagazineMethaneText(false, "");
                }
                else
                {
                    basePanel.BuildingInfoPanel.SetValueWaterText(false, "");
                    basePanel.BuildingInfoPanel.SetValueOxygenText(false, "");

                    basePanel.BuildingInfoPanel.SetValueMethaneText(true,
                        GetInputValueToShowOnMap().ToString("F2"));

                    basePanel.BuildingInfoPanel.SetValueMagazineOxygenText(false, "");
                    basePanel.BuildingInfoPanel.SetValueMagazineWaterText(false, "");
                    if (canStoring())
                    {
                        basePanel.BuildingInfoPanel.SetValueMagazineMethaneText(true,
                            getActualStore().ToString("F2") + " / " + getMaxStoreFromSection().ToString("F2"));
                    }
                    else
                    {
                        basePanel.BuildingInfoPanel.SetValueMagazineMethaneText(false, "");
                    }
                }
            }
        }

        /// <summary>
        /// Power lines are always hidden for this device, and then the substance lines are filled.
        /// </summary>
        public override void setMapDetailedInfo(PieceVitals vitals, BasePanel basePanel)
        {
            basePanel.BuildingInfoPanel.SetValuePowerText(false, "");
            basePanel.BuildingInfoPanel.SetValueMagazinePowerText(false, "");
            setMapDetailedInfoOnlySubstance(vitals, basePanel);
        }

        /// <summary>
        /// This device has no energy value, so its energy sprite is left uncoloured.
        /// </summary>
        public override void spriteEnergy(PieceVitals vitals)
        {
            vitals.spriteNoColor();
        }

        /// <summary>
        /// The colour follows the fill ratio against the section-wide capacity. For example, 250 of
        /// 1000 gives 0.25. A device holding another substance stays uncoloured.
        /// </summary>
        public override void spriteOxygen(PieceVitals vitals)
        {
            if (getSubstance() == SubstanceType.Oxygen)
            {
                vitals.spriteColorFromParameter((getActualStore() / getMaxStoreFromSection()));
            }
            else
            {
                vitals.spriteNoColor();
            }
        }

        /// <summary>
        /// Same fill-ratio colouring as spriteOxygen, applied only when the device holds water.
        /// </summary>
        public override void spriteWater(PieceVitals vitals)
        {
            if (getSubstance() == SubstanceType.Water)
            {
                vitals.spriteColorFromParameter(getActualStore() / getMaxStoreFromSection());
            }
            else
            {
                vitals.spriteNoColor();
            }
        }

        /// <summary>
        /// The returned id comes from the save id manager for this object. The overload below
        /// assigns ID first and still returns the manager's id.
        /// </summary>
        public override int SetId()
        {
            return GameControllerSecond.Instance.SaveIDManager.GetID(this);
        }

        public override int SetId(int id)
        {
            ID = id;
            return GameControllerSecond.Instance.SaveIDManager.GetID(this);
        }

        /// <summary>
        /// Subscribes OnSave for devices that rely on the default save, which Start does not
        /// subscribe.
        /// </summary>
        public override void SubscribeSaveActions()
        {
            DataManager.OnSaveData += OnSave;
        }

        /// <summary>
        /// Fills productionValue and storeValue with estimates from PlugIn sources, split among
        /// links to the same section or unit as in GetInputValueToShowOnMap. Inside this method
        /// storeValue is the out parameter, not the field of the same name. The return value is the
        /// stored HowManyValueCanGet that updateMethod last set, not a sum computed here.
        /// </summary>
        public override float getHowManyCanGet(out float productionValue, out float storeValue)
        {
            productionValue = 0;
            storeValue = 0;

            var connectedSections = getConnectedWithSections();
            if (connectedSections != null)
            {
                for (var i = 0; i < connectedSections.Count; i++)
                {
                    if (connectedSections[i].hubDir == HubDir.PlugIn)
                    {
                        if (connectedSections[i].unit.canProducing() || connectedSections[i].unit.canStoring())
                        {
                            // dzielenie przez ilosc conf
                            var howManyConfigs = 1;
                            for (int j = 0; j < connectedSections.Count; j++)
                            {
                                if (j != i)
                                {
                                    if (connectedSections[j].hubDir == HubDir.PlugIn)
                                    {
                                        if (connectedSections[j].unit.canProducing() ||
                                            connectedSections[j].unit.canStoring())
                                        {
                                            if (connectedSections[i].unit.getSection() ==
                                                connectedSections[j].unit.getSection())
                                            {
                                                howManyConfigs++;
                                            }
                                        }
                                    }
                                }
                            }

                            var splitValue = 1f;
                            if (howManyConfigs > 0)
                            {
                                splitValue = 1f / howManyConfigs;
                            }

                            // Production from a section source is its well's last production times
                            // 6, scaled by the split and the distribution.
                            if (connectedSections[i].unit.canProducing())
                            {
                                productionValue += splitValue * connectedSections[i].unit
                                                       .GetComponentInParent<Evlemex.OccupyMars.WaterSpotSytem.Well
                                                       >().GetLastProduction(
                                                           connectedSections[i].unit.getSubstance()) * 6 *
                                                   connectedSections[i].distribution;
                            }

                            // Every qualifying section source adds a split of its section's whole
                            // store, without applying the link's distribution.
                            storeValue += splitValue * connectedSections[i].unit.getSection()
                                              .getActualStore();
                        }
                    }
                }
            }

            var connectedUnits = getConnectedWith();
            if (connectedUnits != null)
            {
                for (var i = 0; i < connectedUnits.Count; i++)
                {
                    if (connectedUnits[i].hubDir == HubDir.PlugIn)
                    {
                        var howManyConfigs = 1;
                        for (int j = 0; j < connectedUnits.Count; j++)
                        {
                            if (j != i)
                            {
                                if (connectedUnits[j].hubDir == HubDir.PlugIn)
                                {
                                    if (connectedUnits[j].unit.canProducing() || connectedUnits[j].unit.canStoring())
                                    {
                                        if (connectedUnits[i].unit == connectedUnits[j].unit)
                                        {
                                            howManyConfigs++;
                                        }
                                    }
                                }
                            }
                        }

                        var splitValue = 1f;
                        if (howManyConfigs > 0)
                        {
                            splitValue = 1f / howManyConfigs;
                        }

                        // A storing unit adds a split of its store, again without applying the
                        // distribution.
                        if (connectedUnits[i].unit.canStoring())
                        {
                            storeValue +=
                                splitValue * connectedUnits[i].unit.getActualStore();
                        }

                        // A unit with an inHub is asked for its own estimate, and a split of its
                        // production is added. The estimate therefore reaches back through chains
                        // of units, while the stores of those units are ignored.
                        if (connectedUnits[i].unit.inHub)
                        {
                            float productionNow;
                            float storeNow;
                            connectedUnits[i].unit.getHowManyCanGet(out productionNow, out storeNow);
                            productionValue += splitValue *
                                               productionNow;
                        }
                    }
                }
            }

            VerifyValues();

            return HowManyValueCanGet.Get();
        }

        /// <summary>
        /// Resets NaN to 0 for the own storeValue field and for lastStoredValue. A section's store
        /// is not checked here.
        /// </summary>
        private void VerifyValues()
        {
            if (float.IsNaN(storeValue.Get()))
            {
                storeValue.Set(0);
            }

            if (float.IsNaN(lastStoredValue))
            {
                lastStoredValue = 0;
            }
        }

        /// <summary>
        /// Inspector context-menu helpers for testing. The log lines use short prefixes, and the
        /// setters go through setActualStore, so they change the section store when the device has
        /// a section.
        /// </summary>
        [ContextMenu("waterGained")]
        public void showWaterGained()
        {
            Debug.Log("ww " + getValueGained().ToString());
        }

        [ContextMenu("actualWater")]
        public void showWaterActual()
        {
            Debug.Log("aw " + getActualStore().ToString());
        }

        [ContextMenu("removeWater")]
        public void removeWater()
        {
            setActualStore(0);
        }

        [ContextMenu("set1Water")]
        public void set1Water()
        {
            setActualStore(1);
        }

        [ContextMenu("AddSubstance")]
        public void addSubstanceToMax()
        {
            // Fills to the device's own maxStoreValue, even when a section with a different
            // capacity is assigned.
            setActualStore(maxStoreValue);
        }

        [ContextMenu("AddSubstance10000")]
        public void addSubstanceToMax10000()
        {
            setActualStore(10000);
        }

        [ContextMenu("ShowConnected")]
        public override void showConnectingWith()
        {
            base.showConnectingWith();
        }

        [ContextMenu("ShowConnectedWithSections")]
        public override void showConnectingWithSections()
        {
            base.showConnectingWithSections();
        }

        /// <summary>
        /// Logs the HowManyValueCanGet figure that updateMethod last stored.
        /// </summary>
        [ContextMenu("waterCanGet")]
        public void showHowManyEnergyCanGt()
        {
            Debug.Log(HowManyValueCanGet.Get());
        }
    }
}
