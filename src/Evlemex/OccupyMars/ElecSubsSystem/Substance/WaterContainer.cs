/*
 * Runs a pipe container building that has an input hub and an output hub of sockets, and grows by
 * stacking upgrade segments onto it. Each built segment appends its sockets, plugs, cable slots
 * and per-socket values to lists that stay in step with one another. This happens either in
 * onLoad, which rebuilds the chain, or through onUpgrade and then onBuildComplete, which share
 * temporaryUpgradeBuildingPiece. onUpgradeDeath trims those same lists from their ends.
 * updateValueInput fills valueInput from the connected sections and units, and
 * startChargingSuitPlug and setMapDetailedInfo read those values. Save and load use one ES2 key
 * built from the building piece ID.
 */
using UnityEngine;
using System.Collections.Generic;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.Player;
using Evlemex.OccupyMars.UI;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.WaterSpotSytem;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;

using ElecSubsUnitInOut = Evlemex.OccupyMars.ElecSubsSystem.BaseHubManager<Evlemex.OccupyMars.ElecSubsSystem.Substance.WaterDragCable, Evlemex.OccupyMars.ElecSubsSystem.Substance.SingleWaterDevice, Evlemex.OccupyMars.ElecSubsSystem.Substance.WaterSectionManager, Evlemex.OccupyMars.ElecSubsSystem.Substance.WaterHubManager, Evlemex.OccupyMars.ElecSubsSystem.Substance.WaterContainer>.ElecSubsUnitInOut;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.ElecSubsSystem.Substance
{
	/// <summary>
	/// The two tolerance properties satisfy IErrorOffsetSnapper. The rest of the behaviour comes
	/// from overriding hooks of the generic switch base.
	/// </summary>
	public class WaterContainer : BaseElecSubsSwitch<SingleWaterDevice, WaterSectionManager, WaterDragCable, WaterHubManager, WaterContainer>, IErrorOffsetSnapper {
		[SerializeField]
		private float positionOffsetError = 0.01f;
		[SerializeField]
		private float rotationOffsetError = 0.01f;
		[SerializeField]
		private InteractableObject chargeObj;
		/// <summary>
		/// Maps each upgrade segment to its UnitVitals so its parent vitals and plug status can
		/// follow the container. onLoad and onBuildComplete fill it, and onUpgradeDeath removes
		/// entries.
		/// </summary>
		protected Dictionary<BuildingPiece, UnitVitals> upgradeBuildingPieceVitals = new Dictionary<BuildingPiece, UnitVitals>();
		#region private
		public float PositionOffsetError
		{
			get { return positionOffsetError; }
			set { positionOffsetError = value; }
		}

		public float RotationOffsetError
		{
			get { return rotationOffsetError; }
			set { rotationOffsetError = value; }
		}
		/// <summary>
		/// Only the plugs already in the hubs when Start runs receive the achievement handler.
		/// Plugs appended later by segments are not subscribed here.
		/// </summary>
		protected override void Start() {
			base.Start();
			foreach (var plug in inHub.plugs)
			{
				plug.actionAfterConnetCable += CheckPlumberAchievement;
			}
			foreach (var plug in outHub.plugs)
			{
				plug.actionAfterConnetCable += CheckPlumberAchievement;
			}
		}
		/// <summary>
		/// Unsubscribes the handler from the same hub plugs before the base teardown runs.
		/// </summary>
		protected override void OnDestroy() {
			foreach (var plug in inHub.plugs)
			{
				plug.actionAfterConnetCable -= CheckPlumberAchievement;
			}
			foreach (var plug in outHub.plugs)
			{
				plug.actionAfterConnetCable -= CheckPlumberAchievement;
			}
			base.OnDestroy();
		}
		/// <summary>
		/// Counts the connected plugs across both hubs and unlocks the achievement at six or more.
		/// For example, 3 connected inputs and 3 connected outputs give 6. The check runs after
		/// every cable connection, so the unlock call can repeat.
		/// </summary>
		private void CheckPlumberAchievement() {
			int counter = 0;
			foreach (var plug in inHub.plugs)
			{
				if (plug.Connected) {
					counter += 1;
				}
			}
			foreach (var plug in outHub.plugs)
			{
				if (plug.Connected) {
					counter += 1;
				}
			}
			if (counter >= 6)
			{
				GameControllerSecond.Achievements.UnlockAchievement(Achievement.NEW_ACHIEVEMENT_PLUMBER);
			}
		}
		public override void distributionChanged(int index, float newValue) {
			// An empty output socket only needs the stored value. A plugged socket is passed
			// through PlugInDoIfSwitch before and after the value changes, first with the sixth
			// argument false and then true, so the cable is reprocessed around the new
			// distribution.
			if (outHub.pluggedDragCable[index] == null) {
				valueDistribution[index] = newValue;
			}
			else {
				bool isMetRequirements = false;
				outHub.PlugInDoIfSwitch(outHub.pluggedDragCable[index], ref isMetRequirements, false, false, outHub.sockets[index], false, outHub.pluggedDragCable[index].SubstanceType, true);
				valueDistribution[index] = newValue;
				isMetRequirements = true;
				outHub.PlugInDoIfSwitch(outHub.pluggedDragCable[index], ref isMetRequirements, false, false, outHub.sockets[index], true, outHub.pluggedDragCable[index].SubstanceType, true);
			}
		}

		/// <summary>
		/// Drains howManyToRemove in two stages. Input-side sections that produce or store the
		/// matching substance are drained first, through consumeSomeWater, which lowers the ref
		/// value. Directly connected storing units are drained next. Example: 5 are needed and a
		/// unit holds 3, so that unit drops to 0 and 2 remain; a next unit holding 10 drops to 8
		/// and the remainder reaches 0.
		/// </summary>
		public override void RemoveStoreFromConnected(ref float howManyToRemove, SubstanceType subsType) {
			if (howManyToRemove > 0) {
				var list = getConnectedWithSections();
				if (list != null) {
					for (int i = 0; i < list.Count; i++) {
						// The loop stops early only when the remainder is exactly zero; any
						// positive remainder moves on to the next section.
						if (howManyToRemove == 0)
							break;
						if (list[i].hubDir == ElecSubsUnitInOut.InOrOut.ToCalcInput) {
							if ((list[i].unit.canProducing() || list[i].unit.canStoring()) && list[i].unit.getSubstance() == subsType) {
								list[i].unit.getSection().consumeSomeWater(ref howManyToRemove);
							}
						}
					}
				}
				// Direct units are used only when the sections did not cover the whole amount.
				if (howManyToRemove > 0) {
					var listConected = getConnectedWith();
					if (listConected != null) {
						for (int i = 0; i < listConected.Count; i++) {
							if (howManyToRemove == 0)
								break;
							if (listConected[i].hubDir == ElecSubsUnitInOut.InOrOut.ToCalcInput) {
								if (listConected[i].unit.getSubstance() == subsType && listConected[i].unit.canStoring()) {
									// The comparison is strict, so a store exactly equal to the
									// remainder goes to the else branch and both values end at 0.
									if (listConected[i].unit.getActualStore() > howManyToRemove) {
										listConected[i].unit.setActualStore(listConected[i].unit.getActualStore() - howManyToRemove);
										howManyToRemove = 0;
									}
									else {
										howManyToRemove -= listConected[i].unit.getActualStore();
										listConected[i].unit.setActualStore(0);
									}
								}
							}
						}
					}
				}
			}
		}
		#endregion
		#region powerPlug
		public override void startChargingSuit() {
			base.startChargingSuit();
		}
		/// <summary>
		/// Refreshes the panel, then finds the output plug under the player's raycast. It adds up
		/// valueInput over every output plug index whose substance matches that plug. A positive
		/// sum stops any current charging and starts a new one; a zero or negative sum gives an
		/// alert instead.
		/// </summary>
		public override void startChargingSuitPlug() {
			panelSwitch.updateAllPanel();
			var interactableObject = GameController.LocalPlayer.RaycastData.Get().InteractableObject;
			if (!interactableObject)
				return;
			// IndexOf gives -1 when the looked-at object is not one of this container's output
			// plugs, and the method then returns with nothing charged.
			int howManyPiece = outHub.plugs.IndexOf(interactableObject.GetComponent<BasePlugSocket>());
			if (howManyPiece < 0)
				return;
			var actualType = outHub.plugs[howManyPiece].SubstanceType;
			float passThroug = 0f;
			for (int i = 0; i < outHub.plugs.Count; i++) {
				if (outHub.plugs[i].SubstanceType == actualType) {
					passThroug += valueInput[i];
				}
			}
			if (passThroug > 0) {
				stopChargingSuit();
				// When the jetpack is in use, only oxygen or methane starts jetpack charging. The
				// return that follows means the suit coroutine never starts in that case, even for
				// water.
				if (Jetpack.Instance != null && Jetpack.Instance.use) {
					switch (actualType) {
						case SubstanceType.Oxygen:
							Jetpack.Instance.StartChargingFromElecSubsSocketCoroutine<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer>(actualType, this);
							break;
						case SubstanceType.Methane:
							Jetpack.Instance.StartChargingFromElecSubsSocketCoroutine<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer>(actualType, this);
							break;
					}
					return;
				}
				MonoSingleton<PlayerAndSuitParams>.Instance.StartChargingFromElecSubsSocketCoroutine<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer>(actualType, this);
			}
			else {
				// Plays an alert clip, then pushes a low-priority console message that names the
				// missing substance. Any other substance gets the clip without a message.
				MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[89], 0);
				switch (actualType)
				{
					case SubstanceType.Water:
						MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoWater), Values.NotificationValue.LOW_PRIORITY, true, new Color());
						break;
					case SubstanceType.Oxygen:
						MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoOxygen), Values.NotificationValue.LOW_PRIORITY, true, new Color());
						break;
					case SubstanceType.Methane:
						MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoMethane), Values.NotificationValue.LOW_PRIORITY, true, new Color());
						break;
				}
			}
		}
		#endregion
		#region saveLoad
		public override void onSave() {
			// A broken or uninstalled board saves the board's RealValueDistribution instead of the
			// live valueDistribution. The key matches the one onLoad reads.
			if (boardController.isBroken || !boardController.isInstalled) {
				ES2.Save<WaterContainerES2>(new WaterContainerES2(boardController.RealValueDistribution.ToArray(), inHub, outHub), "BuildingSpecificData?tag=ElecSubsContainer" + vitals.BuildingPiece.ID);
			} else {
				ES2.Save<WaterContainerES2>(new WaterContainerES2(valueDistribution.ToArray(), inHub, outHub), "BuildingSpecificData?tag=ElecSubsContainer" + vitals.BuildingPiece.ID);
			}
		}
		public override void onLoad() {
            // Every child BuildingPiece except the container's own piece is a candidate segment.
            // The list is a copy, so changes to the hierarchy later do not alter it.
            List<BuildingPiece> pieces = new List<BuildingPiece>(GetComponentsInChildren<BuildingPiece>());
            pieces.Remove(GetComponent<BuildingPiece>());
            upgradesCount = 0;
            // Applies to saves older than version 45 in which the container itself is not fully
            // built. Each segment takes damage equal to its max health, the panel state still
            // loads, and the method returns before any chain rebuild or vitals registration. A
            // null SaveVersion goes to the else branch.
            if (DataManager.Instance.SaveFileManager.SaveVersion != null && (DataManager.Instance.SaveFileManager.SaveVersion < 45 && vitals.BuildStepByStepBase.Progres < vitals.BuildStepByStepBase.CompletMax)) {
                for (int i = pieces.Count - 1; i >= 0; i--) {
                    pieces[i].GetComponent<GenericVitals>().Try_ChangeHealth(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-pieces[i].GetComponent<GenericVitals>().m_MaxHealth), EntityEventHandler.DamageType.Intentional, true);
                }
                if (ES2.Exists("BuildingSpecificData?tag=ElecSubsContainer" + vitals.BuildingPiece.ID)) {
                    WaterContainerES2 loadContainer = ES2.Load<WaterContainerES2>("BuildingSpecificData?tag=ElecSubsContainer" + vitals.BuildingPiece.ID);
                    panelSwitch.onLoad(loadContainer);
                }
                return;
            } else {
                // Walks the chain outward. It starts from the container's own Socket, and each
                // outer pass looks for the piece that sits at that socket plus its named offset.
                // When one matches, the walk continues from that piece's Socket. The outer loop
                // runs at most once per candidate.
                if (pieces.Count > 0) {
                    panelSwitch.enablePageManager();
                    Socket previousPieceSocket = GetComponent<BuildingPiece>().transform.Find("Socket").GetComponent<Socket>();
                    int pieceCount = pieces.Count;
                    for (int i = 0; i < pieceCount; i++) {
                        for (int j = 0; j < pieces.Count; j++) {
                            Vector3 socketPos = previousPieceSocket.transform.position;
                            Quaternion socketRot = previousPieceSocket.transform.rotation;
                            Socket.PieceOffset pieceOffset;
                            // A piece whose name has no offset on the current socket cannot attach
                            // there and is skipped.
                            if (!previousPieceSocket.GetPieceOffsetByName(pieces[j].Name, out pieceOffset))
                            {
                                continue;
                            }
                            // TransformVector applies the socket's rotation and scale to the
                            // offset but does not add its position. Example: offset (0,0,2) on a
                            // socket turned 90° about y at unit scale becomes (2,0,0) in world
                            // space.
                            if (Vector3.Distance(pieces[j].transform.position, previousPieceSocket.transform.position + previousPieceSocket.transform.TransformVector(pieceOffset.PositionOffset)) < PositionOffsetError)
                            {
                                previousPieceSocket.howManyPieceIsPlaced = previousPieceSocket.howManyPieceIsPlaced + 1;
                                pieces[j].AttachedOn = GetComponent<BuildingPiece>();
                                // Moving each matched piece to the end of its siblings keeps the
                                // hierarchy order in line with the chain order. onUpgradeDeath's
                                // index arithmetic relies on that order.
                                pieces[j].transform.SetAsLastSibling();
                                Socket newPreviousPieceSocket = pieces[j].transform.Find("Socket").GetComponent<Socket>();
                                // A built segment joins the hubs now. An unbuilt one becomes the
                                // single pending temporaryUpgradeBuildingPiece and joins later
                                // through onBuildComplete.
                                if (pieces[j].State == PieceState.Builded) {
                                    Transform inT = pieces[j].transform.Find("BuildTarget/In");
                                    var socketList = inT.GetComponentsInChildren<Socket>();
                                    inHub.sockets.AddRange(socketList);
                                    inHub.plugs.AddRange(inT.GetComponentsInChildren<BasePlugSocket>());
                                    // Each input socket adds one entry to pluggedDragCable,
                                    // valueGained, both sprite lists, InDeviceNames and
                                    // valueInput. This keeps every list the same length as
                                    // inHub.sockets, which onUpgradeDeath's tail trimming
                                    // requires.
                                    for (int k = 0; k < socketList.Length; k++) {
                                        inHub.pluggedDragCable.Add(null);
                                        valueGained.Add(0);
                                        panelSwitch.InputSprites.Add(dataStorage.substanceDefaultTabletIcon);
                                        panelSwitch.OutputSprites.Add(dataStorage.substanceDefaultTabletIcon);

                                        panelSwitch.InDeviceNames.Add(dataStorage.getDefaultInputDeviceName());
                                        valueInput.Add(0);
                                    }
                                    inT.parent = inHub.transform;
                                    Transform outT = pieces[j].transform.Find("BuildTarget/Out");
                                    var outSocketList = outT.GetComponentsInChildren<Socket>();
                                    outHub.sockets.AddRange(outSocketList);
                                    outHub.plugs.AddRange(outT.GetComponentsInChildren<BasePlugSocket>());
                                    // Each output socket adds one cable slot and one distribution
                                    // value, so valueDistribution stays aligned with
                                    // outHub.sockets.
                                    for (int k = 0; k < outSocketList.Length; k++) {
                                        outHub.pluggedDragCable.Add(null);
                                        valueDistribution.Add(0);
                                    }

                                    BasePlugSocket[] bpsTab = outT.GetComponentsInChildren<BasePlugSocket>();
                                    foreach (BasePlugSocket item in bpsTab)
                                    {
                                        item.InteractableUse = chargeObj;
                                    }

                                    outT.parent = outHub.transform;
                                    // upgradesCount counts attached built segments. While it is
                                    // below upgradesLimit, the new end socket is registered on the
                                    // container piece so that another segment can be placed and
                                    // onUpgrade runs once that segment is built.
                                    upgradesCount++;
                                    if (upgradesCount < upgradesLimit) {
                                        GetComponent<BuildingPiece>().Sockets.Add(newPreviousPieceSocket);
                                        newPreviousPieceSocket.DoAfterBuilding.AddListener(onUpgrade);
                                        newPreviousPieceSocket.Piece = GetComponent<BuildingPiece>();
                                    }
                                    // Each built segment lengthens the collider by 2 along z and
                                    // moves its centre by -1, so it grows only on the negative
                                    // side. Example: centre 0 and size 4 (-2..2) become centre -1
                                    // and size 6 (-4..2).
                                    BoxCollider bC = GetComponent<BoxCollider>();
                                    bC.center = new Vector3(bC.center.x, bC.center.y, bC.center.z - 1);
                                    bC.size = new Vector3(bC.size.x, bC.size.y, bC.size.z + 2);
                                }
                                else {
                                    temporaryUpgradeBuildingPiece = pieces[j];
                                    pieces[j].GetComponent<BuildStepByStep>().OnBuildComplete += onBuildComplete;
                                }
                                // The matched piece's socket is taken off the piece and becomes
                                // the anchor for the next pass. The break then restarts the inner
                                // scan.
                                pieces[j].removeSocket(newPreviousPieceSocket);
                                previousPieceSocket = newPreviousPieceSocket;
                                break;
                            }
                        }
                    }
                }
            }

            // Registers every candidate piece that has UnitVitals, matched or not, and points its
            // parent vitals at the container.
            foreach (var piece in pieces) {
                UnitVitals pieceVital;
    			if (piece.TryGetComponent(out pieceVital)) {
    				upgradeBuildingPieceVitals.Add(piece, pieceVital);
    				pieceVital.ParentVitals = vitals;
    			}
    		}
			// Panel state loads last, after the hubs have reached their final socket counts.
			if (ES2.Exists("BuildingSpecificData?tag=ElecSubsContainer" + vitals.BuildingPiece.ID))
			{
				WaterContainerES2 loadContainer = ES2.Load<WaterContainerES2>("BuildingSpecificData?tag=ElecSubsContainer" + vitals.BuildingPiece.ID);
				panelSwitch.onLoad(loadContainer);
			}
		}
		#endregion
		#region contextMenu
		[ContextMenu("ShowConnected")]
		public override void showConnectingWith() {
			for (int i = 0; i < connectedUnits.Count; i++) {
				connectedUnits[i].show();
			}
		}
		[ContextMenu("ShowConnectedSection")]
		public override void showConnectingWithSections() {
			for (int i = 0; i < connectedSections.Count; i++) {
				connectedSections[i].show();
			}
		}
		#endregion
		#region map
		public override bool shouldBeAdd() {
			// The container is always added to the map.
			return true;
		}
		/// <summary>
		/// Refreshes valueInput, then sums it per substance by each input button's actualSubs. Any
		/// substance that is neither water nor methane counts as oxygen. Totals are shown with one
		/// decimal, so 12.345 shows as "12.3". The power and storage fields are hidden.
		/// </summary>
		public override void setMapDetailedInfo(PieceVitals vitals, Evlemex.OccupyMars.Minimap.BasePanel basePanel) {
			updateValueInput();
			float waterPS = 0;
			float methanePS = 0;
			float oxygenPS = 0;
			for (int i = 0; i < valueDistribution.Count; i++) {
				if ((panelSwitch as WaterPumpStationPanel).inButtons[i].actualSubs == SubstanceType.Water) {
					waterPS += valueInput[i];
				}
				else if ((panelSwitch as WaterPumpStationPanel).inButtons[i].actualSubs == SubstanceType.Methane) {
					methanePS += valueInput[i];
				}
				else {
					oxygenPS += valueInput[i];
				}
			}
			basePanel.BuildingInfoPanel.SetValuePowerText(false, "");
			basePanel.BuildingInfoPanel.SetValueWaterText(true, waterPS.ToString("F1"));
			basePanel.BuildingInfoPanel.SetValueOxygenText(true, oxygenPS.ToString("F1"));
			basePanel.BuildingInfoPanel.SetValueMethaneText(true, methanePS.ToString("F1"));
			basePanel.BuildingInfoPanel.SetValueMagazineOxygenText(false, "");
			basePanel.BuildingInfoPanel.SetValueMagazineWaterText(false, "");
			basePanel.BuildingInfoPanel.SetValueMagazinePowerText(false, "");
			basePanel.BuildingInfoPanel.SetValueMagazineMethaneText(false, "");
		}
		#endregion

		#region substance
		public override void spriteEnergy(PieceVitals vitals) {
			// The energy sprite is never coloured for this building.
			vitals.spriteNoColor();
		}

		public override void spriteOxygen(PieceVitals vitals) {
			// The sprite gets colour parameter 1 when any input-side unit or section supplies
			// oxygen, and 0 otherwise.
			if (haveSupplySubstance(SubstanceType.Oxygen)) {
				vitals.spriteColorFromParameter(1);
			}
			else {
				vitals.spriteColorFromParameter(0);
			}
		}

		/// <summary>
		/// Checks the input-direction units first and then the sections. It returns at the first
		/// one that has supply of the requested substance, and returns false when both lists are
		/// empty or none matches.
		/// </summary>
		public bool haveSupplySubstance(SubstanceType whichSubstance) {
			for (int i = 0; i < connectedUnits.Count; i++) {
				if (connectedUnits[i].hubDir == ElecSubsUnitInOut.InOrOut.ToCalcInput) {
					if (connectedUnits[i].unit.haveSupply() && connectedUnits[i].unit.getSubstance() == whichSubstance) {
						return true;
					}
				}
			}
			for (int i = 0; i < connectedSections.Count; i++) {
				if (connectedSections[i].hubDir == ElecSubsUnitInOut.InOrOut.ToCalcInput) {
					if (connectedSections[i].unit.haveSupply() && connectedSections[i].unit.getSubstance() == whichSubstance) {
						return true;
					}
				}
			}
			return false;
		}

		public override void spriteWater(PieceVitals vitals) {
			if (haveSupplySubstance(SubstanceType.Water)) {
				vitals.spriteColorFromParameter(1);
			}
			else {
				vitals.spriteColorFromParameter(0);
			}
		}
		/// <summary>
		/// Zeroes every valueInput entry and then adds into it by socketId. A section's hourly
		/// value is split among the input entries that share that section, counting the entry
		/// itself. Example: two entries on one section at 10 per hour with distribution 0.5 each
		/// add 0.5 × 10 × 0.5 = 2.5. A producing entry also adds its parent Well's last production,
		/// scaled the same way and multiplied by 6.
		/// </summary>
		public override void updateValueInput() {
			for (int i = 0; i < valueInput.Count; i++) {
				valueInput[i] = 0;
			}
			var list = getConnectedWithSections();
			if (list != null) {
				for (int i = 0; i < list.Count; i++) {
					if (list[i].hubDir == ElecSubsUnitInOut.InOrOut.ToCalcInput) {
						if (list[i].unit.canProducing() || list[i].unit.canStoring()) {
							int howMany = 1;
							for (int j = 0; j < list.Count; j++) {
								if (j == i)
									continue;
								if (list[j].hubDir == ElecSubsUnitInOut.InOrOut.ToCalcInput) {
									if (list[j].unit.canProducing() || list[j].unit.canStoring()) {
										if (list[i].unit.getSection() == list[j].unit.getSection()) {
											howMany += 1;
										}
									}
								}
							}
							float share = 1f;
							if (howMany > 0)
								share = 1f / howMany;
							valueInput[list[i].socketId] += (share * list[i].unit.getSection().GetValuePerHourNow() * list[i].distribution);
							if (list[i].unit.canProducing()) {
								valueInput[list[i].socketId] += (share * list[i].unit.GetComponentInParent<Well>().GetLastProduction(list[i].unit.getSubstance()) * 6 * list[i].distribution);
							}
						}
					}
				}
			}
			// For a direct unit, howMany counts itself plus any output-direction entries for the
			// same unit that can produce or store. A unit that can neither produce nor store adds
			// nothing.
			var listConected = getConnectedWith();
			if (listConected != null) {
				for (int j = 0; j < listConected.Count; j++) {
					if (listConected[j].hubDir == ElecSubsUnitInOut.InOrOut.ToCalcInput) {
						int howMany = 1;
						for (int k = 0; k < listConected.Count; k++) {
							if (k == j)
								continue;
							if (listConected[k].hubDir == ElecSubsUnitInOut.InOrOut.ToCalcOutput) {
								if (listConected[k].unit.canProducing() || listConected[k].unit.canStoring()) {
									if (listConected[j].unit == listConected[k].unit)
										howMany += 1;
								}
							}
						}
						float share = 1f;
						if (howMany > 0)
							share = 1f / howMany;
						if (listConected[j].unit.canProducing()) {
							valueInput[listConected[j].socketId] += (share * listConected[j].unit.GetValuePerHourNow() * listConected[j].distribution);
						}
						else if (listConected[j].unit.canStoring()) {
							valueInput[listConected[j].socketId] += (share * listConected[j].unit.GetValuePerHourNow() * listConected[j].distribution);
						}
					}
				}
			}
		}
		#endregion
		#region customBuilding
		/// <summary>
		/// Runs from a segment socket's DoAfterBuilding. It marks the new piece as pending, hooks
		/// its build completion, and takes the socket off the piece. onBuildComplete may later
		/// register that socket on the container.
		/// </summary>
		public void onUpgrade(BuildingPiece piece) {
			piece.GetComponent<BuildStepByStep>().OnBuildComplete += onBuildComplete;
			temporaryUpgradeBuildingPiece = piece;
			Socket pieceSocket = piece.transform.Find("Socket").GetComponent<Socket>();
			piece.removeSocket(pieceSocket);
		}
		/// <summary>
		/// Does the same as onLoad's built branch, but for the pending piece. The limit check adds
		/// 1 because upgradesCount is only increased at the end. Example: with a limit of 3 and a
		/// count of 1, 2 &lt; 3 registers the next socket, and the count then becomes 2.
		/// </summary>
		public virtual void onBuildComplete() {
          panelSwitch.enablePageManager();
            Transform inT = temporaryUpgradeBuildingPiece.transform.Find("BuildTarget/In");
            var sockets = inT.GetComponentsInChildren<Socket>();
            inHub.sockets.AddRange(sockets);
            inHub.plugs.AddRange(inT.GetComponentsInChildren<BasePlugSocket>());
            for (int k = 0; k < sockets.Length; k++) {
                inHub.pluggedDragCable.Add(null);
                panelSwitch.InputSprites.Add(dataStorage.substanceDefaultTabletIcon);
                panelSwitch.OutputSprites.Add(dataStorage.substanceDefaultTabletIcon);

                panelSwitch.InDeviceNames.Add(dataStorage.getDefaultInputDeviceName());

                valueGained.Add(0);
                valueInput.Add(0);
            }
            inT.parent = inHub.transform;
            Transform outT = temporaryUpgradeBuildingPiece.transform.Find("BuildTarget/Out");
            var outSockets = outT.GetComponentsInChildren<Socket>();
            outHub.sockets.AddRange(outSockets);
            outHub.plugs.AddRange(outT.GetComponentsInChildren<BasePlugSocket>());
            for (int k = 0; k < outSockets.Length; k++) {
                outHub.pluggedDragCable.Add(null);
                valueDistribution.Add(0);
            }
            BasePlugSocket[] bpsTab = outT.GetComponentsInChildren<BasePlugSocket>();
			foreach (BasePlugSocket item in bpsTab)
			{
				item.InteractableUse = chargeObj;
			}
            outT.parent = outHub.transform;
            if (upgradesCount + 1 < upgradesLimit) {
                Socket newSocket = temporaryUpgradeBuildingPiece.transform.Find("Socket").GetComponent<Socket>();
                GetComponent<BuildingPiece>().Sockets.Add(newSocket);
                newSocket.DoAfterBuilding.AddListener(onUpgrade);
                newSocket.Piece = GetComponent<BuildingPiece>();
            }
            BoxCollider bC = GetComponent<BoxCollider>();
            bC.center = new Vector3(bC.center.x, bC.center.y, bC.center.z - 1);
            bC.size = new Vector3(bC.size.x, bC.size.y, bC.size.z + 2);
            // Unhooking keeps a second completion event from appending the same sockets again.
            temporaryUpgradeBuildingPiece.GetComponent<BuildStepByStep>().OnBuildComplete -= onBuildComplete;
            upgradesCount++;
    		// The entry is replaced if this piece is already a key.
    		upgradeBuildingPieceVitals[temporaryUpgradeBuildingPiece] = temporaryUpgradeBuildingPiece.GetComponent<UnitVitals>();
    		// Points the vitals of every recorded segment, including the new one, back at the
    		// container.
    		SetParentContainerToUpgrades();
		}
		/// <summary>
        /// Set up connections between upgrades and pipe
        /// </summary>
		protected void SetParentContainerToUpgrades() {
			foreach (BuildingPiece piece in upgradeBuildingPieceVitals.Keys) {
				UnitVitals pieceVital;
				// The null check catches destroyed pieces that are still keys in the map, so they
				// are skipped.
				if (piece != null && piece.TryGetComponent(out pieceVital)) {
					pieceVital.ParentVitals = vitals;
				}
			}
		}
		/// <summary>
		/// After the base recalculates supply, pushes the container's supplied state onto each
		/// segment's plug status.
		/// </summary>
		public override void checkAllToCalcInput() {
			base.checkAllToCalcInput();
			foreach (var upgradePair in upgradeBuildingPieceVitals) {
				if (upgradePair.Value == null) {
					continue;
				}
				upgradePair.Value.SetPlugStatusBySupplyForce(isSupplied.Get());
			}
		}
		/// <summary>
		/// Losing one segment also removes every segment after it, because each segment hangs on
		/// the previous one's socket. lostIndex is the lost piece's index among the segments, and
		/// lostCount counts it plus all later ones. For example, with 4 segments where index 2 dies,
		/// lostCount is 2.
		/// </summary>
		public virtual void onUpgradeDeath(BuildingPiece UBP) {
            List<BuildingPiece> pieces = new List<BuildingPiece>(GetComponentsInChildren<BuildingPiece>());
            pieces.Remove(GetComponent<BuildingPiece>());
            // Indices come from the same child-order list that onLoad arranged, so lostIndex marks
            // the lost segment's position in the chain.
            int lostIndex = pieces.IndexOf(UBP);
            int lostCount = pieces.Count - lostIndex;
            EntityEventHandler.DamageType damageType = UBP.GetComponent<EntityEventHandler>().damageType;
            Transform tIn = transform.Find("BuildTarget/In");
            Transform tOut = transform.Find("BuildTarget/Out");
            // Losing the first segment resets the container's own socket and disables page
            // switching. Losing a later one resets the socket of the segment before it, so
            // placement can resume there.
            if (lostIndex == 0) {
                GetComponentInChildren<Socket>().howManyPieceIsPlaced = 0;
                panelSwitch.disablePageManager();
            }
            else {
                pieces[lostIndex - 1].GetComponentInChildren<Socket>().howManyPieceIsPlaced = 0;
            }
            bool lastOne = false;
            // An unbuilt last segment never added sockets, so it is left out of the iteration
            // count and the collider shrink. Example: with 4 segments, the last unbuilt and index
            // 2 lost, the loop runs 4 - 2 - 1 = 1 time.
            if (pieces[pieces.Count - 1].State != PieceState.Builded) {
                lastOne = true;
            }
            for (int i = 0; i < pieces.Count - lostIndex - (lastOne ? 1 : 0); i++) {
                upgradesCount--;
                // Removes segments from the tail. Iteration i takes the i-th-from-last In block
                // and trims that many entries from the end of each parallel list, keeping them
                // aligned with the hubs.
                Transform localIn = tIn.GetChild(tIn.childCount - 1 - i);
                var sockets = localIn.GetComponentsInChildren<Socket>();
                // Disconnects cables on the tail slots before the lists are trimmed. The same
                // indices are used for both hubs.
                for (int j = inHub.pluggedDragCable.Count - 1; j >= inHub.pluggedDragCable.Count - sockets.Length; j--) {
                    if (inHub.pluggedDragCable[j] != null) {
                        inHub.pluggedDragCable[j].disconnectAutomatically();
                    }
                    if (outHub.pluggedDragCable[j] != null) {
                        outHub.pluggedDragCable[j].disconnectAutomatically();
                    }
                }

                panelSwitch.InputSprites.RemoveRange(inHub.sockets.Count - sockets.Length, sockets.Length);
                panelSwitch.OutputSprites.RemoveRange(inHub.sockets.Count - sockets.Length, sockets.Length);
                panelSwitch.InDeviceNames.RemoveRange(inHub.sockets.Count - sockets.Length, sockets.Length);

                inHub.sockets.RemoveRange(inHub.sockets.Count - sockets.Length, sockets.Length);
                inHub.pluggedDragCable.RemoveRange(inHub.pluggedDragCable.Count - sockets.Length, sockets.Length);
                inHub.plugs.RemoveRange(inHub.plugs.Count - sockets.Length, sockets.Length);
                valueGained.RemoveRange(valueGained.Count - sockets.Length, sockets.Length);
                valueInput.RemoveRange(valueInput.Count - sockets.Length, sockets.Length);
                Destroy(localIn.gameObject);
                // Output-side sockets, cable slots, plugs and distribution values are trimmed by
                // the Out block's own socket count.
                Transform localOut = tOut.GetChild(tOut.childCount - 1 - i);
                var outSockets = localOut.GetComponentsInChildren<Socket>();
                outHub.sockets.RemoveRange(outHub.sockets.Count - outSockets.Length, outSockets.Length);
                outHub.pluggedDragCable.RemoveRange(outHub.pluggedDragCable.Count - outSockets.Length, outSockets.Length);
                outHub.plugs.RemoveRange(outHub.plugs.Count - outSockets.Length, outSockets.Length);
                valueDistribution.RemoveRange(valueDistribution.Count - outSockets.Length, outSockets.Length);
                Destroy(localOut.gameObject);
                // The dying piece is not refunded or destroyed here. Each other lost piece refunds
                // all of its items if fully built, or only its current items if not. Intentional
                // damage sends the items to the inventory, accidental damage drops them, and any
                // other damage type does neither.
                if (pieces[pieces.Count - i - 1] != UBP) {
                    BuildStepByStep bP = pieces[pieces.Count - i - 1].GetComponent<BuildStepByStep>();
                    if (bP) {
                        if (bP.Progres >= bP.CompletMax) {
                            if (damageType == EntityEventHandler.DamageType.Intentional) {
                                bP.addAllToInventory();
                            } else if (damageType == EntityEventHandler.DamageType.Accidental) {
                                bP.dropAllItems();
                            }
                        } else {
                            if (damageType == EntityEventHandler.DamageType.Intentional) {
                                bP.addCurrentToInventory();
                            } else if (damageType == EntityEventHandler.DamageType.Accidental) {
                                bP.dropCurrentItems();
                            }
                        }
                    }
                    // Clears the piece's saved data and its map entry before destroying the piece,
                    // so the map does not keep a stale key.
                    BuildingData.DeleteDataInside(pieces[pieces.Count - i - 1].ID, pieces[pieces.Count - i - 1].transform, gameObject);
                    upgradeBuildingPieceVitals.Remove(pieces[pieces.Count - i - 1]);

                    Destroy(pieces[pieces.Count - i - 1].gameObject);
                }
            }
            BoxCollider bC = GetComponent<BoxCollider>();
            // This undoes the growth added per built segment; an unbuilt last segment added none.
            // With lostCount = 2, all built, the centre moves +2 and the size shrinks by 4 along z.
            bC.center = new Vector3(bC.center.x, bC.center.y, bC.center.z + (lostCount - (lastOne ? 1 : 0)));
            bC.size = new Vector3(bC.size.x, bC.size.y, bC.size.z - 2 * (lostCount - (lastOne ? 1 : 0)));
            // Clamps both page managers to the remaining segment count. Example: a panel on page 3
            // when upgradesCount falls to 1 moves to page 1.
            if (getPanel().inPageManager.actualPage > upgradesCount) {
				getPanel().inPageManager.actualPage = upgradesCount;
			}
            if (getPanel().outPageManager.actualPage > upgradesCount) {
				getPanel().outPageManager.actualPage = upgradesCount;
			}
		}
		#endregion
	}
}
