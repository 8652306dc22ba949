/*
 * Runs a storage battery in the power network that can be lengthened with outdoor upgrade
 * segments. Capacity is a basic value, plus a fixed amount for each built segment, times the
 * battery bonus multiplier. It is recomputed whenever a segment is built, restored on load or
 * destroyed. onLoad walks the child pieces socket by socket to rebuild the chain and then restores
 * the saved charge, while onUpgradeDeath removes every segment from the destroyed one to the end.
 * While enabled, the battery is registered with the power manager as both a device and a source,
 * and its output rates are capped by a charge snapshot taken around each update.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using Evlemex.OccupyMars.Minimap;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity {
    public class BatteryContainer : PowerContainer {
        public float currentAcumulatedPower = 0f;
        /// <summary>
        /// Copy of the charge taken in doBeforeUpdate and doAfterUpdate; GetValuePerHourNow and
        /// GetValuePer10MinNow cap their results by this copy, not by the live value.
        /// </summary>
        public float currentAcumulatedPowerBeforeUpdate = 0;
        /// <summary>
        /// Effective capacity, rebuilt as maxAcumulatedPowerBasic times the multiplier; onLoad can
        /// raise it to a larger saved value.
        /// </summary>
        public float maxAcumulatedPower = 500;
        /// <summary>
        /// Hourly output setting; the 10-minute rate uses a sixth of it, and onSave stores it while
        /// the board is working.
        /// </summary>
        public float valuePowerOut = 0f;
        public Value<float> valueGainedPerHour = new Value<float>(0f);
        /// <summary>
        /// Capacity without the bonus multiplier; Start seeds it from the inspector value, and each
        /// built segment adds BATTERY_OUTDOOR_UPGRADE_CAPACITY to it.
        /// </summary>
        private float maxAcumulatedPowerBasic = 500;
        /// <summary>
        /// Set when onLoad finds child segments; onUpgradeDeath only checks for reversed child
        /// order when this is true.
        /// </summary>
        private bool isAfterLoad = false;
        private FeatureElectricity featureElectricity;

        protected override void Start() {
            // Taken before any multiplier is applied, so the bonus always scales the unmultiplied
            // capacity.
            maxAcumulatedPowerBasic = maxAcumulatedPower;
            base.Start();
            featureElectricity = MonoSingleton<GameControllerSecond>.Instance.featureElectricity;
            featureElectricity.OnBatteryBonusUnlock += onUnlockBatteryBonus;

            // Covers a bonus that was unlocked before this battery started; the event handles
            // later unlocks.
            if (featureElectricity.batteryBonus) {
                onUnlockBatteryBonus();
            }
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            // Unsubscribes only while the controller still exists, so teardown order cannot cause
            // a null access here.
            if (MonoSingleton<GameControllerSecond>.Instance) {
                MonoSingleton<GameControllerSecond>.Instance.featureElectricity.OnBatteryBonusUnlock -= onUnlockBatteryBonus;
            }
        }

        private void onUnlockBatteryBonus() {
            // Recomputed from the basic value, so repeated calls never compound; for example, a
            // basic of 500 with a multiplier of 1.5 gives 750.
            maxAcumulatedPower = maxAcumulatedPowerBasic * featureElectricity.BatteryStorageMultiplayer;
        }

        public override void startChargingSuitPlug() {
            panelSwitch.updateAllPanel();

            // Suit charging starts if there is either incoming power or stored charge. Any running
            // suit charge is stopped before the coroutine starts with this battery; with neither,
            // a no-power notice is shown.
            if (allValueInput > 0 || currentAcumulatedPower > 0) {
                stopChargingSuit();
                MonoSingleton<PlayerAndSuitParams>.Instance.StartChargingFromElecSubsSocketCoroutine(getSubstance(), this);
            } else {
                MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoPower), Values.NotificationValue.LOW_PRIORITY, false, default, 16, InfoPanelManager.MType.Info);
            }
        }

        public override bool shouldBeAdd() {
            return true;
        }

        public override float getDistrubution(int id) {
            // The same share is returned for every id.
            return 1;
        }

        [ContextMenu("ShowConnected")]
        public override void showConnectingWith() {
            for (int a = 0; a < connectedUnits.Count; a++) {
                connectedUnits[a].show();
            }
        }
        [ContextMenu("ShowConnectedSection")]
        public override void showConnectingWithSections() {
            for (int a = 0; a < connectedSections.Count; a++) {
                connectedSections[a].show();
            }
        }

        public override float getMaxStore() {
            return maxAcumulatedPower;
        }

        public override float getActualStoreBeforeUpdate() {
            return currentAcumulatedPowerBeforeUpdate;
        }
        public override float getActualStore() {
            return currentAcumulatedPower;
        }
        public override bool canStoring() {
            return true;
        }
        public override float GetValuePer10MinNow() {
            // Example: a snapshot of 100 and valuePowerOut of 300 give min(100, min(cap, 50)),
            // which is 50 when the 10-minute cap is at least 50.
            return Mathf.Min(currentAcumulatedPowerBeforeUpdate, Mathf.Min(Values.ElecSubsValue.MAX_SPEED_PER_10MIN_BATTERY, valuePowerOut / 6f));
        }
        public override float GetValuePerHourNow() {
            // Same rule per hour: with the numbers above, the result is min(100, min(cap, 300)),
            // so the stored snapshot of 100 limits it unless the hourly cap is lower.
            return Mathf.Min(currentAcumulatedPowerBeforeUpdate, Mathf.Min(Values.ElecSubsValue.MAX_SPEED_PER_HOUR_BATTERY, valuePowerOut));
        }
        public override void setActualStore(float value) {
            currentAcumulatedPower = value;
        }

        private void OnEnable() {
            // Registered both as a device and as a source, so the manager sees it on both sides;
            // OnDisable removes both entries.
            AddToManger();
        }

        public virtual void OnDisable() {
            RemoveFromManager();
        }

        public void RemoveFromManager() {
            MainTimeControler.powerManager.RemoveCurrentConnectedDevice(this);
            MainTimeControler.powerManager.RemoveCurrentConnectedSource(this);
        }
        public void AddToManger() {
            MainTimeControler.powerManager.AddCurrentConnectedDevice(this);
            MainTimeControler.powerManager.AddCurrentConnectedSource(this);
        }

        public override void onBuildComplete() {
            // Runs when the pending upgrade segment finishes building; the capacity grows first,
            // then the multiplier is reapplied.
            maxAcumulatedPowerBasic += Values.ElecSubsValue.BATTERY_OUTDOOR_UPGRADE_CAPACITY;
            maxAcumulatedPower = maxAcumulatedPowerBasic * MonoSingleton<GameControllerSecond>.Instance.featureElectricity.BatteryStorageMultiplayer;
            panelSwitch.setTextOnPanel();
            BuildingPiece BP = GetComponent<BuildingPiece>();
            // upgradesCount is only incremented further down, hence the +1. With a limit of 3 and
            // a count of 1, 2 < 3, so the new segment's socket becomes a further attachment point.
            if (upgradesCount + 1 < upgradesLimit) {
                Socket newSocket = temporaryUpgradeBuildingPiece.transform.Find("Socket").GetComponent<Socket>();
                BP.Sockets.Add(newSocket);
                newSocket.DoAfterBuilding.AddListener(onUpgrade);
                newSocket.Piece = BP;
            }
            BoxCollider bc = GetComponent<BoxCollider>();
            // Center −1 with size +2 keeps the +z face in place and stretches the collider by 2
            // toward −z to cover the new segment.
            bc.center = new Vector3(bc.center.x, bc.center.y, bc.center.z - 1.0f);
            bc.size = new Vector3(bc.size.x, bc.size.y, bc.size.z + 2.0f);
            // Unsubscribed so this handler runs once per segment.
            temporaryUpgradeBuildingPiece.GetComponent<BuildStepByStep>().OnBuildComplete -= onBuildComplete;

            upgradesCount++;
            // Registering the segment's vitals lets checkAllToCalcInput push the supply status to
            // it.
            upgradeBuildingPieceVitals[temporaryUpgradeBuildingPiece] = temporaryUpgradeBuildingPiece.GetComponent<UnitVitals>();
            SetParentContainerToUpgrades();
        }

        public override bool canProducing() {
            return true;
        }

        public override bool canConsuming() {
            return true;
        }

        public override void distributionChanged(int index, float newValue) {
            // With no cable in either hub, only the value is stored. Otherwise both cables are
            // passed through PlugInDoIfSwitch with the flag false, the value is changed, and they
            // are passed through again with the flag true.
            if (outHub.pluggedDragCable[0] == null && inHub.pluggedDragCable[0] == null) {
                valueDistribution[index] = newValue;
                return;
            }
            PowerDragCable cablePlugOut = null;
            bool plugUpdatable = false;
            if (outHub.pluggedDragCable[0] != null) {
                outHub.PlugInDoIfSwitch(outHub.pluggedDragCable[0], ref plugUpdatable, false, false, outHub.sockets[0], false, SubstanceType.Power, true);
                cablePlugOut = outHub.pluggedDragCable[0];
                // The out-hub slot is cleared while the value changes and refilled from
                // cablePlugOut afterwards.
                outHub.pluggedDragCable[0] = null;
            }

            if (inHub.pluggedDragCable[0] != null) {
                inHub.PlugInDoIfSwitch(inHub.pluggedDragCable[0], ref plugUpdatable, false, false, inHub.sockets[0], false, SubstanceType.Power, true);
            }
            valueDistribution[index] = newValue;

            // Forced to true for the re-plug calls, whatever the earlier calls left in it.
            plugUpdatable = true;
            if (inHub.pluggedDragCable[0] != null) {
                inHub.PlugInDoIfSwitch(inHub.pluggedDragCable[0], ref plugUpdatable, false, false, inHub.sockets[0], true, SubstanceType.Power, true);
            }
            if (cablePlugOut != null) {
                outHub.pluggedDragCable[0] = cablePlugOut;
                outHub.PlugInDoIfSwitch(outHub.pluggedDragCable[0], ref plugUpdatable, false, false, outHub.sockets[0], true, SubstanceType.Power, true);
            }
        }

        public override void onSave() {
            // A broken or uninstalled board saves its RealValueDistribution[0] in place of
            // valuePowerOut. Both branches use the same key, built from the piece ID.
            if (boardController.isBroken || !boardController.isInstalled) {
                ES2.Save(new PowerContainerES2(valueDistribution.ToArray(), maxAcumulatedPower, currentAcumulatedPower, boardController.RealValueDistribution[0]), "BuildingSpecificData?tag=ElecSubsContainer" + vitals.BuildingPiece.ID);
            } else {
                ES2.Save(new PowerContainerES2(valueDistribution.ToArray(), maxAcumulatedPower, currentAcumulatedPower, valuePowerOut), "BuildingSpecificData?tag=ElecSubsContainer" + vitals.BuildingPiece.ID);
            }
        }

        public override void onLoad() {
            List<BuildingPiece> allBP = new List<BuildingPiece>(GetComponentsInChildren<BuildingPiece>());
            // GetComponentsInChildren includes the battery's own piece, so it is removed to leave
            // only the segments.
            allBP.Remove(GetComponent<BuildingPiece>());
            upgradesCount = 0;
            if (allBP.Count != 0) {
                isAfterLoad = true;
                Socket temporarySocket = GetComponent<BuildingPiece>().transform.Find("Socket").GetComponent<Socket>();
                // The outer loop runs once per child. Each pass searches for the child that sits
                // at the current socket's offset within PositionOffsetError, attaches it, then
                // moves on to that child's socket. The chain is therefore followed outward from
                // the battery whatever the child order; a pass with no match changes nothing.
                for (int i = allBP.Count, j = 0; j < i; j++) {
                    for (int k = 0; k < allBP.Count; k++) {
                        if (temporarySocket.GetPieceOffsetByName(allBP[k].Name, out Socket.PieceOffset pieceOffSet) && Vector3.Distance(allBP[k].transform.position, temporarySocket.transform.position + temporarySocket.transform.TransformVector(pieceOffSet.PositionOffset)) < PositionOffsetError) {
                            temporarySocket.howManyPieceIsPlaced++;
                            allBP[k].AttachedOn = GetComponent<BuildingPiece>();
                            Socket newSocket = allBP[k].transform.Find("Socket").GetComponent<Socket>();
                            // An unfinished segment becomes the pending upgrade and waits for
                            // onBuildComplete. A built one gets the same capacity, socket and
                            // collider growth as onBuildComplete.
                            if (allBP[k].State != PieceState.Builded) {
                                allBP[k].GetComponent<BuildStepByStep>().OnBuildComplete += onBuildComplete;
                                temporaryUpgradeBuildingPiece = allBP[k];
                            } else {
                                //additional power 
                                maxAcumulatedPowerBasic += Values.ElecSubsValue.BATTERY_OUTDOOR_UPGRADE_CAPACITY;
                                maxAcumulatedPower = maxAcumulatedPowerBasic * MonoSingleton<GameControllerSecond>.Instance.featureElectricity.BatteryStorageMultiplayer;
                                panelSwitch.setTextOnPanel();

                                upgradesCount++;
                                // Here the count has already been incremented, so it is compared
                                // without the +1 used in onBuildComplete.
                                if (upgradesCount < upgradesLimit) {
                                    GetComponent<BuildingPiece>().Sockets.Add(newSocket);
                                    newSocket.DoAfterBuilding.AddListener(onUpgrade);
                                    newSocket.Piece = GetComponent<BuildingPiece>();
                                }
                                BoxCollider bc = GetComponent<BoxCollider>();
                                bc.center = new Vector3(bc.center.x, bc.center.y, bc.center.z - 1.0f);
                                bc.size = new Vector3(bc.size.x, bc.size.y, bc.size.z + 2.0f);
                            }
                            // The segment's socket is removed from the segment and becomes the
                            // next search point of the chain.
                            allBP[k].removeSocket(newSocket);
                            temporarySocket = newSocket;
                            break;
                        }
                    }
                }
            }

            // Every child gets its vitals registered and parented, whether or not the socket walk
            // matched it.
            foreach (BuildingPiece BP in allBP) {
                if (BP.TryGetComponent(out UnitVitals cu)) {
                    upgradeBuildingPieceVitals.Add(BP, cu);
                    cu.ParentVitals = vitals;
                }
            }
            if (ES2.Exists("BuildingSpecificData?tag=ElecSubsContainer" + vitals.BuildingPiece.ID)) {
                PowerContainerES2 es2Data = ES2.Load<PowerContainerES2>("BuildingSpecificData?tag=ElecSubsContainer" + vitals.BuildingPiece.ID);
                // The saved maximum can only raise capacity: a computed 1000 with a saved 750
                // stays 1000, while a saved 1200 is adopted.
                if(maxAcumulatedPower <= es2Data.maxPower) {
                    maxAcumulatedPower = es2Data.maxPower;
                }
                currentAcumulatedPower = es2Data.currPower;
                if (panelSwitch != null) {
                    panelSwitch.onLoad(es2Data);
                }
            }
        }

        private bool CheckOrderHaveToBeReverese(List<BuildingPiece> BP) {
            // The list still holds the battery's own piece at index 0, so index 1 is the first
            // segment; order is reversed when its ID exceeds the last segment's ID.
            return BP.Count > 1 && BP[1].ID > BP[BP.Count - 1].ID;
        }

        public override void onUpgradeDeath(BuildingPiece UBP) {
            List<BuildingPiece> allBP = new List<BuildingPiece>(GetComponentsInChildren<BuildingPiece>());
            if (isAfterLoad && CheckOrderHaveToBeReverese(allBP)) {
                allBP.Reverse();
            }
            allBP.Remove(GetComponent<BuildingPiece>());
            int indexStart = allBP.IndexOf(UBP);
            // Everything from the destroyed segment to the end goes: with 4 segments and the one
            // at index 1 destroyed, 3 are removed.
            int powerContainerSize = allBP.Count - indexStart;
            EntityEventHandler.DamageType damageType = UBP.GetComponent<EntityEventHandler>().damageType;
            // The socket just before the cut is reset, either the battery's own or the previous
            // segment's.
            if (indexStart == 0) {
                GetComponentInChildren<Socket>().howManyPieceIsPlaced = 0;
            } else {
                allBP[indexStart - 1].GetComponentInChildren<Socket>().howManyPieceIsPlaced = 0;
            }

            // Segments are removed from the far end back toward UBP, and each one lowers
            // upgradesCount. Finished segments return all materials on intentional damage or drop
            // them on natural damage; unfinished ones return or drop only the current materials.
            for (int i = 0; i < powerContainerSize; i++) {
                upgradesCount--;
                BuildStepByStep BSBS = allBP[allBP.Count - i - 1].GetComponent<BuildStepByStep>();
                BuildingPiece BP = allBP[allBP.Count - i - 1].GetComponent<BuildingPiece>();
                if (BSBS) {
                    if (BSBS.Progres >= BSBS.CompletMax) {
                        if (damageType == EntityEventHandler.DamageType.Intentional) {
                            BSBS.addAllToInventory();
                        } else if (damageType == EntityEventHandler.DamageType.Natural) {
                            BSBS.dropAllItems();
                        }
                    } else {
                        if (damageType == EntityEventHandler.DamageType.Intentional) {
                            BSBS.addCurrentToInventory();
                        } else if (damageType == EntityEventHandler.DamageType.Natural) {
                            BSBS.dropCurrentItems();
                        }
                    }
                }
                BuildingData.DeleteDataInside(allBP[allBP.Count - i - 1].ID, allBP[allBP.Count - i - 1].transform, gameObject);
                upgradeBuildingPieceVitals.Remove(allBP[allBP.Count - i - 1]);
                Destroy(allBP[allBP.Count - i - 1].gameObject);
                // Destroy takes effect at the end of the frame, so State can still be read here;
                // only built segments had added capacity, so only they take it away.
                if (BP.State == PieceState.Builded) {
                    FindAccumulatedPower();
                }
            }

            BoxCollider bc = GetComponent<BoxCollider>();
            // Undoes 2 units of size and 1 unit of centre shift per removed built segment, the reverse
            // of the growth on build.
            int grownSize = powerContainerSize - (allBP[allBP.Count - 1].State != PieceState.Builded ? 1 : 0);
            bc.center = new Vector3(bc.center.x, bc.center.y, bc.center.z + grownSize);
            bc.size = new Vector3(bc.size.x, bc.size.y, bc.size.z - 2 * grownSize);
            panelSwitch.setTextOnPanel();
        }

        private void FindAccumulatedPower() {
            // Exact inverse of the growth in onBuildComplete and onLoad, with the multiplier
            // reapplied.
            maxAcumulatedPowerBasic -= Values.ElecSubsValue.BATTERY_OUTDOOR_UPGRADE_CAPACITY;
            maxAcumulatedPower = maxAcumulatedPowerBasic * MonoSingleton<GameControllerSecond>.Instance.featureElectricity.BatteryStorageMultiplayer;
        }

        public override void doBeforeUpdate(bool onlyCalculate = false) {
            currentAcumulatedPowerBeforeUpdate = currentAcumulatedPower;
        }

        public override void doAfterUpdate(bool onlyCalculate = false) {
            currentAcumulatedPowerBeforeUpdate = currentAcumulatedPower;
        }

        public override void checkAllToCalcInput() {
            bool isHaveInput = false;
            checkAllToCalcInputSub(ref isHaveInput);
            // Supply is turned off only when there is no input, no hourly gain and no stored
            // charge; any one of these keeps the battery supplied.
            if (!isHaveInput && valueGainedPerHour.Get() == 0 && currentAcumulatedPower == 0) {
                setSupply(false);
            } else {
                setSupply(true);
            }

            foreach (KeyValuePair<BuildingPiece, UnitVitals> pair in upgradeBuildingPieceVitals) {
                // Every upgrade segment is forced to show the battery's supply state.
                pair.Value.SetPlugStatusBySupplyForce(isSupplied.Get());
            }
        }

        public override void callSupplyEvent() {
            // Fires only when the gain changes from zero to a non-zero value, not on every update
            // with power.
            if (valueGainedPerHour.GetLastValue() == 0 && valueGainedPerHour.Get() != 0) {
                MonoSingleton<GameEvents>.Instance.CallOnBuildingSubstanceSupply(GetComponent<BuildingPiece>(), global::SubstanceType.Power);
            }
        }

        public override void setMapDetailedInfo(PieceVitals vitals, BasePanel basePanel) {
            updateValueInput();
            float valueInOneHour = 0f;
            // The inputs are summed into the hourly value shown on the map, formatted to two
            // decimals beside the stored/maximum charge.
            for (int i = 0; i < valueInput.Count; i++) {
                valueInOneHour += valueInput[i];
            }
            basePanel.BuildingInfoPanel.SetValuePowerText(true, valueInOneHour.ToString("F2"));
            basePanel.BuildingInfoPanel.SetValueWaterText(false, "");
            basePanel.BuildingInfoPanel.SetValueOxygenText(false, "");
            basePanel.BuildingInfoPanel.SetValueMethaneText(false, "");
            basePanel.BuildingInfoPanel.SetValueMagazineOxygenText(false, "");
            basePanel.BuildingInfoPanel.SetValueMagazineWaterText(false, "");
            basePanel.BuildingInfoPanel.SetValueMagazinePowerText(true, getActualStore().ToString("F2") + " / " + getMaxStore().ToString("F2"));
            basePanel.BuildingInfoPanel.SetValueMagazineMethaneText(false, "");
        }

        public override void spriteEnergy(PieceVitals vitals) {
            // Colour follows the fill ratio: 250 of 500 gives 0.5.
            vitals.spriteColorFromParameter(getActualStore() / getMaxStore());
        }
    }
}
