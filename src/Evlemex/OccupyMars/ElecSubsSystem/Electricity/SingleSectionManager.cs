/*
 * Groups power devices and building pieces into one section and keeps the section's summed day and
 * night rates in step with its members. It sums what the inbound connected units can deliver,
 * merges sections, and removes pieces when they are destroyed. The last computed availability is
 * kept in a value that remembers its previous state, so a change can trigger light regeneration in
 * the building.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.SceneManagement;
using Evlemex.OccupyMars.BuildingRoomSystem;
using UltimateSurvivalMod;

using HubDir = Evlemex.OccupyMars.ElecSubsSystem.BaseHubManager<Evlemex.OccupyMars.ElecSubsSystem.Electricity.PowerDragCable, Evlemex.OccupyMars.ElecSubsSystem.Electricity.SinglePowerDevice, Evlemex.OccupyMars.ElecSubsSystem.Electricity.SingleSectionManager, Evlemex.OccupyMars.ElecSubsSystem.Electricity.PowerHubManager, Evlemex.OccupyMars.ElecSubsSystem.Electricity.PowerContainer>.ElecSubsUnitInOut.InOrOut;

namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity
{
    public class SingleSectionManager : BaseSectionManager<SingleSectionManager, SinglePowerDevice, PowerDragCable, PowerHubManager, PowerContainer>
    {
        /// <summary>
        /// Starts at -1 before anything has been computed. Because the previous value is kept,
        /// SetHowManyValueCanGet can detect a change.
        /// </summary>
        public Value<float> howManyValueCanGet = new Value<float>(-1f);

        #region Overrides of BaseSectionManager<SingleSectionManager,SinglePowerDevice,PowerDragCable,PowerHubManager,PowerContainer>

        /// <summary>
        /// A device already in the section is not added again, since the list accepts duplicates
        /// and its rates would be summed twice.
        /// </summary>
        public override void AddToSection(SinglePowerDevice device)
        {
            if (deviceInSection.Contains(device)) return;
            deviceInSection.Add(device);
            device.setSection(this);
            AddToValuePerHourDay(device.GetValuePerHourDay());
            AddToValuePerHourNight(device.GetValuePerHourNight());
        }

        /// <summary>
        /// Totals are only adjusted when the device was actually a member, so removing a non-member
        /// or removing one twice subtracts nothing.
        /// </summary>
        public override void RemoveFromSection(SinglePowerDevice device)
        {
            if (deviceInSection.Remove(device))
            {
                device.setSection(null);
                AddToValuePerHourDay(-(device.GetValuePerHourDay()));
                AddToValuePerHourNight(-(device.GetValuePerHourNight()));
            }
        }

        /// <summary>
        /// A section with no devices contributes nothing. Otherwise its stored totals are added as
        /// they are rather than summed again device by device, and its devices are pointed at this
        /// section.
        /// </summary>
        public override void AddAnotherSectionTothisSection(SingleSectionManager anotherSection)
        {
            if (anotherSection.deviceInSection.Count > 0)
            {
                connectedSections.AddRange(anotherSection.connectedSections);
                connectedUnits.AddRange(anotherSection.connectedUnits);
                AddToValuePerHourDay(anotherSection.GetValuePerHourDay());
                AddToValuePerHourNight(anotherSection.GetValuePerHourNight());
                for (int i = 0; i < anotherSection.deviceInSection.Count; i++)
                {
                    anotherSection.deviceInSection[i].setSection(this);
                }
                deviceInSection.AddRange(anotherSection.deviceInSection);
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
        #endregion

        #region Overrides of BaseSectionManager<SingleSectionManager,SinglePowerDevice,PowerDragCable,PowerHubManager,PowerContainer>
        /// <summary>
        /// Only connections whose hub direction is In count. Each storing or producing unit adds
        /// its day rate times the connection's distribution, so a rate of 10 at 0.5 adds 5. Storing
        /// units also add their current store to storeValue, and productionValue always stays 0.
        /// </summary>
        public override float GeHowManyCanGetPerHourDay(out float productionValue, out float storeValue)
        {
            float result = 0f;
            productionValue = 0f;
            storeValue = 0f;
            List<SectionConnectingWith> MyConnectedWith = getConnectedWith();
            if (MyConnectedWith != null)
            {
                for (int i = 0; i < MyConnectedWith.Count; i++)
                {
                    if (MyConnectedWith[i].connected.hubDir == HubDir.In)
                    {
                        if (MyConnectedWith[i].connected.unit.canStoring())
                        {
                            storeValue += MyConnectedWith[i].connected.unit.getActualStore();
                            result += MyConnectedWith[i].connected.unit.GetValuePerHourDay() * MyConnectedWith[i].connected.distribution;
                        }
                        else if (MyConnectedWith[i].connected.unit.canProducing())
                        {
                            result += MyConnectedWith[i].connected.unit.GetValuePerHourDay() * MyConnectedWith[i].connected.distribution;
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Same inbound sum as the daytime version, using each unit's night rate.
        /// </summary>
        public override float GeHowManyCanGetPerHourNight(out float productionValue, out float storeValue)
        {
            float result = 0f;
            productionValue = 0f;
            storeValue = 0f;
            List<SectionConnectingWith> MyConnectedWith = getConnectedWith();
            if (MyConnectedWith != null)
            {
                for (int i = 0; i < MyConnectedWith.Count; i++)
                {
                    if (MyConnectedWith[i].connected.hubDir == HubDir.In)
                    {
                        if (MyConnectedWith[i].connected.unit.canStoring())
                        {
                            storeValue += MyConnectedWith[i].connected.unit.getActualStore();
                            result += MyConnectedWith[i].connected.unit.GetValuePerHourNight() * MyConnectedWith[i].connected.distribution;
                        }
                        else if (MyConnectedWith[i].connected.unit.canProducing())
                        {
                            result += MyConnectedWith[i].connected.unit.GetValuePerHourNight() * MyConnectedWith[i].connected.distribution;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same inbound sum, using each unit's rate for the current period, which the unit picks
        /// from the power manager's production flag.
        /// </summary>
        public override float GeHowManyCanGetPerHourNow(out float productionValue, out float storeValue)
        {
            float result = 0f;
            productionValue = 0f;
            storeValue = 0f;
            List<SectionConnectingWith> MyConnectedWith = getConnectedWith();
            if (MyConnectedWith != null)
            {
                for (int i = 0; i < MyConnectedWith.Count; i++)
                {
                    if (MyConnectedWith[i].connected.hubDir == HubDir.In)
                    {
                        if (MyConnectedWith[i].connected.unit.canStoring())
                        {
                            storeValue += MyConnectedWith[i].connected.unit.getActualStore();
                            result += MyConnectedWith[i].connected.unit.GetValuePerHourNow() * MyConnectedWith[i].connected.distribution;
                        }
                        else if (MyConnectedWith[i].connected.unit.canProducing())
                        {
                            result += MyConnectedWith[i].connected.unit.GetValuePerHourNow() * MyConnectedWith[i].connected.distribution;
                        }
                    }
                }
            }
            return result;
        }
        #endregion

        #region Overrides of BaseSectionManager<SingleSectionManager,SinglePowerDevice,PowerDragCable,PowerHubManager,PowerContainer>

        /// <summary>
        /// Besides the piece's own device, this pulls in the device at the far end of every live
        /// cable on its out hub. Death-action slot 0 is pointed at OnPieceDeath so that destroying
        /// the piece updates this section.
        /// </summary>
        public override void AddPieceToSection(PieceParameters piece)
        {
            base.AddPieceToSection(piece);
            piece.PowerSection = this;
            if (piece.powerDevice)
            {
                AddToSection(piece.powerDevice);
                if (piece.powerDevice.outHub)
                {
                    for (int i = 0; i < piece.powerDevice.outHub.pluggedDragCable.Count; i++)
                    {
                        if (piece.powerDevice.outHub.pluggedDragCable[i] && piece.powerDevice.outHub.pluggedDragCable[i].secondDragCable.connectedHub)
                        {
                            AddToSection(piece.powerDevice.outHub.pluggedDragCable[i].secondDragCable.connectedHub.currentDevice as SinglePowerDevice);
                        }
                    }
                }
            }
            System.Action action = () =>
            {
                OnPieceDeath(piece);
            };
            piece.BuildingDeathActions.ElecSubSectionDeathAction[0] = action;
        }
        /// <summary>
        /// Mirrors AddPieceToSection by removing the piece's device and the devices reached through
        /// its out hub. The death action is cleared separately by RemoveDeathAction.
        /// </summary>
        public override void RemovePieceFromSection(PieceParameters piece)
        {
            base.RemovePieceFromSection(piece);
            piece.PowerSection = null;
            if (piece.powerDevice)
            {
                RemoveFromSection(piece.powerDevice);
                if (piece.powerDevice.outHub)
                {
                    for (int i = 0; i < piece.powerDevice.outHub.pluggedDragCable.Count; i++)
                    {
                        if (piece.powerDevice.outHub.pluggedDragCable[i] && piece.powerDevice.outHub.pluggedDragCable[i].secondDragCable.connectedHub)
                        {
                            RemoveFromSection(piece.powerDevice.outHub.pluggedDragCable[i].secondDragCable.connectedHub.currentDevice as SinglePowerDevice);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Uses the first piece to detach the merged section from its building, so that section
        /// must hold at least one piece. Pieces are moved from the end, which keeps the remaining
        /// indices valid if each removal shrinks the list.
        /// </summary>
        public override void MergePieceParametersSection(SingleSectionManager sectionToMerge)
        {
            sectionToMerge.Pieces[0].BuildingPiece.GetBuilding().RemovePowerSection(sectionToMerge);
            foreach (var item in sectionToMerge.connectedUnits)
            {
                addConnectingWith(item);
            }
            foreach (var item in sectionToMerge.connectedSections)
            {
                addConnectingWithSection(item);
            }
            for (int i = sectionToMerge.Pieces.Count - 1; i >= 0; i--)
            {
                var piece = sectionToMerge.Pieces[i];
                sectionToMerge.RemovePieceFromSection(piece);
                AddPieceToSection(piece);
            }
        }

        /// <summary>
        /// After the destroyed piece is removed, an empty section unregisters from its building and
        /// destroys itself. Otherwise it is recorded in the destroy handler, and the flag is set so
        /// the handler checks this section's power connections after the removal.
        /// </summary>
        protected override void OnPieceDeath(PieceParameters piece)
        {
            base.OnPieceDeath(piece);
            if (piece.powerDevice)
            {
                piece.powerDevice.onManualDestroy();
            }
            RemovePieceFromSection(piece);
            if (Pieces.Count == 0)
            {
                MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler.CheckPowerSectionConnectionAfterPieceRemove = false;
                if (gameObject != null)
                {
                    if(piece.BuildingPiece.GetBuilding()) piece.BuildingPiece.GetBuilding().RemovePowerSection(this);
                    Destroy(gameObject);
                }
            }
            else
            {
                MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler.SectionsBeforeRemove.Add(gameObject);
                MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler.CheckPowerSectionConnectionAfterPieceRemove = true;
            }
        }

        /// <summary>
        /// Clearing slot 0 means a later death of the piece no longer calls back into this section.
        /// </summary>
        protected override void RemoveDeathAction(PieceParameters piece)
        {
            base.RemoveDeathAction(piece);
            piece.BuildingDeathActions.ElecSubSectionDeathAction[0] = null;
        }
        #endregion

        #region Overrides of BaseSectionManager<SingleSectionManager,SinglePowerDevice,PowerDragCable,PowerHubManager,PowerContainer>

        /// <summary>
        /// The value is set first and then compared with its previous value. Approximately ignores
        /// float noise, so lights are regenerated only on a real change.
        /// </summary>
        protected override void SetHowManyValueCanGet(float value)
        {
            howManyValueCanGet.Set(value);
            if (!Mathf.Approximately(howManyValueCanGet.GetLastValue(), howManyValueCanGet.Get()))
            {
                MonoSingleton<PlayerBuildingLightEnabler>.Instance.RegenerateLightAfterPowerSectionUpdate(this);
            }
        }

        #endregion

        public float GetHowManyValueCanGet() { return howManyValueCanGet.Get(); }
    }
}
