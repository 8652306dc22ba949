/*
 * A power socket gated by a single fuse. The first fuse in its box must be undamaged, seated and
 * switched on before a device may connect, and that state is passed along whenever a cable is
 * plugged. Init registers a fuse-change callback and a listener on the device's available power. A
 * change to that fuse re-plugs the existing cable in the parent hub with the new state. A change
 * in available power recolors the indicator lights red, orange or green. Fuse actions and
 * initialization refresh the save unless data is being loaded.
 */
using UnityEngine;
using Evlemex.OccupyMars.FuseManagement;
using System.Collections.Generic;
using UltimateSurvival;
using System;

namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity
{
    public class PowerPlugSocketWithFuse : PowerPlugSocket, IFusePanel
    {
        [SerializeField] private FusePanel fusePanel;

        [SerializeField] private List<MeshRenderer> lightMeshRenderer = new List<MeshRenderer>();

        public FusePanel FusePanel => fusePanel;
        UnitVitals unitVitals;

        /// <summary>
        /// Vitals are stored first because OnFuseChange and UpdateLightColor read them.
        /// </summary>
        public override void Init(UnitVitals vitals)
        {
            unitVitals = vitals;
            base.Init(vitals);
            List<PowerDirection> directions = new List<PowerDirection> { PowerDirection.Global };
            // The fuse panel serves a single Global direction, and the fuse count is taken from
            // its fuse box.
            fusePanel.InitFuse(directions, OnFuseChange, false, fusePanel.FuseBox.fuses.Length);
            if (!DataManager.isLoadData)
            {
                vitals.refreshSave();
            }

            // Light color follows changes in how much power the device can get. Init itself does
            // not set an initial color.
            unitVitals.powerDevice.HowManyValueCanGet.AddChangeListener(UpdateLightColor);
        }

        /// <summary>
        /// Only fuse 0 is checked: it must be undamaged, in its slot and switched on.
        /// </summary>
        protected bool CheckFuseCondition()
        {
            if (fusePanel.FuseBox.fuses[0].damaged || !fusePanel.FuseBox.fuses[0].IsInSlot() || !fusePanel.FuseBox.fuses[0].fuseSwitch.IsOn)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// When anyAction is true it only refreshes the save (outside loading) and returns.
        /// Otherwise only a change to fuse 0 re-plugs the cable.
        /// </summary>
        protected void OnFuseChange(FuseBox fuseBox, Fuse fuse, bool anyAction)
        {
            if (!DataManager.isLoadData & anyAction)
            {
                unitVitals.refreshSave();
            }
            if (anyAction)
                return;
            if (fuse != fusePanel.FuseBox.fuses[0])
                return;

            var parg = GetComponentInParent<PowerHubManager>();
            if (parg == null)
                return;
            // pluggedDragCable is read at the same index as this socket in the hub's plugs list.
            int plugInd = parg.plugs.IndexOf(this);
            if (parg.pluggedDragCable[plugInd] != null)
            {
                // The existing cable is plugged in again, and the fourth and last arguments carry
                // the current fuse state.
                if (CheckFuseCondition())
                {
                    parg.PlugIn(socket, Color.green, parg.pluggedDragCable[plugInd], true, SubstanceType, true, true);
                }
                else
                {
                    parg.PlugIn(socket, Color.green, parg.pluggedDragCable[plugInd], false, SubstanceType, true, false);
                }

            }
        }

        /// <summary>
        /// Same as the base version, except that the third argument to FoundPowerPlug follows the
        /// fuse state.
        /// </summary>
        protected override void OnConnect(IDragCable connectingDragCable)
        {
            if (CheckFuseCondition())
            {
                if (connectingDragCable.FoundPowerPlug(Socket, true, true)) //sets foundCableKey
                {
                    if (connectingDragCable.GetOppositeCable().ReadyToPickUp)
                    {
                        connectingDragCable.GetOppositeCable().ReadyToPickUp = false;
                        connectingDragCable.GetOppositeCable().OnInteract(GameController.LocalPlayer);
                    }
                }
            }
            else
            {
                if (connectingDragCable.FoundPowerPlug(Socket, true, false)) //sets foundCableKey
                {
                    if (connectingDragCable.GetOppositeCable().ReadyToPickUp)
                    {
                        connectingDragCable.GetOppositeCable().ReadyToPickUp = false;
                        connectingDragCable.GetOppositeCable().OnInteract(GameController.LocalPlayer);
                    }
                }

            }
        }

        public override bool CanDeviceConnect()
        {
            return CheckFuseCondition();
        }

        /// <summary>
        /// hasPower is true when getHowManyCanGet is above zero; hasEnoughtPower comes from
        /// isEnoughValue.
        /// </summary>
        protected void UpdateLightColor()
        {
            float hasPower = unitVitals.powerDevice.getHowManyCanGet();
            bool hasEnoughtPower =  unitVitals.powerDevice.isEnoughValue();
            UpdateLightColor(hasPower > 0 ? true : false, unitVitals.powerDevice.isEnoughValue());
        }
        /// <summary>
        /// Red means no power, orange means some power but not enough, green means enough. The
        /// first renderer's materials array is copied, slot 1 is replaced, and the result is
        /// assigned to every renderer, so all lights take the first renderer's material set.
        /// </summary>
        protected void UpdateLightColor(bool hasPower, bool hasEnoughtPower)
        {

            // Logs an error and stops if there is no first renderer.
            if (lightMeshRenderer.Count < 1 || lightMeshRenderer[0] == null)
            {
                Debug.LogError($"LightMeshRenderer missing in {gameObject}!");
                return;
            }

            if (!hasPower)
            {
                var materials = lightMeshRenderer[0].materials;
                materials[1] = dataStorage.externalPowerBoxLightRed;
                foreach (var meshRenderer in lightMeshRenderer)
                {
                    meshRenderer.materials = materials;
                }
            }
            else
            {
                if (!hasEnoughtPower)
                {
                    var materials = lightMeshRenderer[0].materials;
                    materials[1] = dataStorage.externalPowerBoxLightOrange;
                    foreach (var meshRenderer in lightMeshRenderer)
                    {
                        meshRenderer.materials = materials;
                    }

                } else
                {
                    var materials = lightMeshRenderer[0].materials;
                    materials[1] = dataStorage.externalPowerBoxLightGreen;
                    foreach (var meshRenderer in lightMeshRenderer)
                    {
                        meshRenderer.materials = materials;
                    }

                }
            }
        }
        /// <summary>
        /// Forwards an outside fuse switch request to the fuse panel.
        /// </summary>
        public void SwitchFuseAction(int fuseId)
        {
            fusePanel.FuseSwitchActionByOutside(fuseId);
        }
    }
}
