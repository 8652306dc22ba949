/*
 * Drives one end of a draggable substance pipe that joins hubs of water-system devices, and keeps
 * the pipe's substance type, its visuals and the connected devices in agreement. Each instance is
 * paired with secondDragCable, the other end of the same pipe. Most methods read or change both
 * ends together, so a substance change made through either end reaches both. On plugging,
 * FoundPlugSwapSubstanceMethod first settles which side's substance wins; only then does the base
 * connect run, followed by AfterConnect and the hub's PlugIn. On unplugging or ending a drag, the
 * pipe and any device that allows it fall back to Undef, and the remaining members drive crosshair
 * text, minimap colors, socket snapping and tube materials from the current substance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;
using UltimateSurvival.Building;
using static UltimateSurvival.GameController;
using UltimateSurvivalMod;
using UnityEngine;
using Zenject;

namespace Evlemex.OccupyMars.ElecSubsSystem.Substance
{
    /// <summary>
    /// Component for one pipe end. The generic arguments bind the base DragCable to the water hub,
    /// device, section and container types used below.
    /// </summary>
    public class WaterDragCable : DragCable<WaterDragCable, WaterHubManager, SingleWaterDevice, WaterSectionManager, WaterContainer>
    {
        /// <summary>
        /// Paired by index with renderers. SetAsConnectedIN and SetAsConnectedOUT show one array's
        /// element and hide the other's at the same index, so both arrays need the same length.
        /// </summary>
        public MeshRenderer[] renderersBack;
        /// <summary>
        /// Tinted with the substance color by the SubstanceType setter, together with
        /// renderersBack.
        /// </summary>
        public MeshRenderer[] renderers;

        /// <summary>
        /// The setter stores the value and then repaints. It swaps the tube material only when it
        /// differs from the target, then sets the _ColorSpecial2 shader color on every renderer in
        /// both arrays.
        /// </summary>
        public override SubstanceType SubstanceType
        {
            get
            {
                return substanceType;
            }
            set
            {
                substanceType = value;
                if (substanceType == SubstanceType.Undef)
                {
                    // Undef uses changeMaterialWithoutRefresh, while the three substance branches
                    // call changeMaterial.
                    if ((cable as CableSystemFreezeTube).tubeRenderer.material != elecSubsDataStorage.substanceCableSubsUndef)
                    {
                        (cable as CableSystemFreezeTube).tubeRenderer.changeMaterialWithoutRefresh(elecSubsDataStorage.substanceCableSubsUndef);
                    }

                    for (int i = 0; i < renderersBack.Length; i++)
                    {
                        renderersBack[i].material.SetColor("_ColorSpecial2", elecSubsDataStorage.pipeColorNeutral);
                    }
                    for (int i = 0; i < renderers.Length; i++)
                    {
                        renderers[i].material.SetColor("_ColorSpecial2", elecSubsDataStorage.pipeColorNeutral);
                    }
                }
                else if (substanceType == SubstanceType.Water)
                {
                    if ((cable as CableSystemFreezeTube).tubeRenderer.material != elecSubsDataStorage.substanceCableSubsWater)
                    {
                        (cable as CableSystemFreezeTube).tubeRenderer.changeMaterial(elecSubsDataStorage.substanceCableSubsWater);
                    }

                    for (int i = 0; i < renderersBack.Length; i++)
                    {
                        renderersBack[i].material.SetColor("_ColorSpecial2", elecSubsDataStorage.pipeColorH2O);
                    }
                    for (int i = 0; i < renderers.Length; i++)
                    {
                        renderers[i].material.SetColor("_ColorSpecial2", elecSubsDataStorage.pipeColorH2O);
                    }
                }
                else if (substanceType == SubstanceType.Methane)
                {
                    if ((cable as CableSystemFreezeTube).tubeRenderer.material != elecSubsDataStorage.substanceCableSubsMethane)
                    {
                        (cable as CableSystemFreezeTube).tubeRenderer.changeMaterial(elecSubsDataStorage.substanceCableSubsMethane);
                    }

                    for (int i = 0; i < renderersBack.Length; i++)
                    {
                        renderersBack[i].material.SetColor("_ColorSpecial2", elecSubsDataStorage.pipeColorCH4);
                    }
                    for (int i = 0; i < renderers.Length; i++)
                    {
                        renderers[i].material.SetColor("_ColorSpecial2", elecSubsDataStorage.pipeColorCH4);
                    }
                }
                else
                {
                    // Catch-all branch: Oxygen, and any type not listed above, gets the oxygen
                    // material and color.
                    if ((cable as CableSystemFreezeTube).tubeRenderer.material != elecSubsDataStorage.substanceCableSubsOxygen)
                    {
                        (cable as CableSystemFreezeTube).tubeRenderer.changeMaterial(elecSubsDataStorage.substanceCableSubsOxygen);
                    }

                    for (int i = 0; i < renderersBack.Length; i++)
                    {
                        renderersBack[i].material.SetColor("_ColorSpecial2", elecSubsDataStorage.pipeColorO2);
                    }
                    for (int i = 0; i < renderers.Length; i++)
                    {
                        renderers[i].material.SetColor("_ColorSpecial2", elecSubsDataStorage.pipeColorO2);
                    }
                }
            }
        }

        /// <summary>
        /// Substance reconciliation runs before the base connect, so a refused swap returns false
        /// without the base connect running. On success the hub is stored, the IN/OUT visuals are
        /// set from the socket index, and the hub is told of the plug with green and the
        /// now-settled SubstanceType.
        /// </summary>
        public override bool FoundPlugWithoutPlayerDragCondition(Socket socket, bool addNode = true, bool setDevicesConnection = true)
        {
            WaterHubManager tempHub;
            if (!FoundPlugSwapSubstanceMethod(socket,out tempHub))
            {
                return false;
            }

            if (base.FoundPlugWithoutPlayerDragCondition(socket, addNode,setDevicesConnection))
            {
                // connectedHub must be set before AfterConnect, because AfterConnect reads it.
                connectedHub = tempHub;
                AfterConnect(connectedHub.sockets.IndexOf(socket));
                connectedHub.PlugIn(socket, Color.green, this, true, this.SubstanceType, setDevicesConnection);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false when the socket has no WaterHubManager parent, or when no side can adopt
        /// the other's substance. When the plug and the pipe already match, nothing changes.
        /// Otherwise branches are tried in order: an Undef pipe, a switch target, a switch at the
        /// far end, a swappable new device, and finally a swappable far device.
        /// </summary>
        protected bool FoundPlugSwapSubstanceMethod(Socket socket, out WaterHubManager newHub)
        {
            newHub = socket.GetComponentInParent<WaterHubManager>();
            if (!newHub)
            {
                return false;
            }

            //ustawianie substancji
            int tempPlugId = newHub.sockets.IndexOf(socket);
            // The plug index is the socket index, because the hub's plugs and sockets lists are
            // read in parallel.
            if (newHub.plugs[tempPlugId].SubstanceType != this.SubstanceType)
            {
                // An Undef pipe adopts the plug's type on both ends, and a plugged far end retypes
                // its device recursively. Example: an Undef pipe meeting a Water plug gives a
                // Water pipe and a Water far device.
                if (this.SubstanceType == SubstanceType.Undef)//tabletowy podpięty do beczki
                {
                    this.SubstanceType = newHub.plugs[tempPlugId].SubstanceType;
                    secondDragCable.SubstanceType = newHub.plugs[tempPlugId].SubstanceType;
                    if (secondDragCable.connectedHub)
                    {
                        secondDragCable.connectedHub.currentDevice.setSubstanceRecursively(newHub.plugs[tempPlugId].SubstanceType, secondDragCable.connectedHub);
                    }
                }
                else if (newHub.currentDevice.isSwitch())//switch do którego starasz się wsadzić druga rękę
                {
                    newHub.plugs[tempPlugId].SubstanceType = this.SubstanceType;
                    if(newHub == newHub.currentDevice.outHub)
                    {
                        newHub.currentDevice.getPanel(). forceChangeSubstanceButtonOut(tempPlugId, this.SubstanceType);
                    }
                    else
                    {
                        newHub.currentDevice.getPanel().forceChangeSubstanceButtonIn(tempPlugId, this.SubstanceType);
                    }
                }
                else if (secondDragCable.connectedHub.currentDevice.isSwitch())//switch w drugiej ręce
                {
                    // A device without a section is retyped if it allows it; a device in a section
                    // always keeps its type.
                    if (!newHub.currentDevice.getSection())
                    {
                        if (newHub.currentDevice.canSwapSubstance(newHub))
                        {
                            newHub.currentDevice.setSubstanceRecursively(this.SubstanceType, newHub);
                        }
                        else
                        {
                            // id is this pipe's slot on the far switch hub, used to retype that
                            // plug and its panel button.
                            int id = secondDragCable.connectedHub.pluggedDragCable.IndexOf(secondDragCable);
                            this.SubstanceType = newHub.plugs[tempPlugId].SubstanceType;
                            secondDragCable.SubstanceType = newHub.plugs[tempPlugId].SubstanceType;
                            secondDragCable.connectedHub.plugs[id].SubstanceType = newHub.plugs[tempPlugId].SubstanceType;
                            if(secondDragCable.connectedHub == secondDragCable.connectedHub.currentDevice.outHub)
                            {
                                secondDragCable.connectedHub.currentDevice.getPanel().forceChangeSubstanceButtonOut(id, this.SubstanceType);
                            }
                            else
                            {
                                secondDragCable.connectedHub.currentDevice.getPanel().forceChangeSubstanceButtonIn(id, this.SubstanceType);
                            }
                        }
                    }
                    else //W sekcji
                    {
                        int id = secondDragCable.connectedHub.pluggedDragCable.IndexOf(secondDragCable);
                        this.SubstanceType = newHub.plugs[tempPlugId].SubstanceType;
                        secondDragCable.SubstanceType = newHub.plugs[tempPlugId].SubstanceType;
                        secondDragCable.connectedHub.plugs[secondDragCable.connectedHub.pluggedDragCable.IndexOf(secondDragCable)].SubstanceType = newHub.plugs[tempPlugId].SubstanceType;
                        if (secondDragCable.connectedHub == secondDragCable.connectedHub.currentDevice.outHub)
                        {
                            secondDragCable.connectedHub.currentDevice.getPanel().forceChangeSubstanceButtonOut(id, this.SubstanceType);
                        }
                        else
                        {
                            secondDragCable.connectedHub.currentDevice.getPanel().forceChangeSubstanceButtonIn(id, this.SubstanceType);
                        }
                    }
                }
                else if (newHub.currentDevice.canSwapSubstance(newHub))//nie swith, input() lub output()
                {
                    newHub.currentDevice.setSubstanceRecursively(this.SubstanceType, newHub);
                }
                else if (secondDragCable.connectedHub.currentDevice.canSwapSubstance(secondDragCable.connectedHub))
                {
                    int id = secondDragCable.connectedHub.pluggedDragCable.IndexOf(secondDragCable);
                    this.SubstanceType = newHub.plugs[tempPlugId].SubstanceType;
                    secondDragCable.SubstanceType = newHub.plugs[tempPlugId].SubstanceType;
                    secondDragCable.connectedHub.currentDevice.setSubstanceRecursively(newHub.plugs[tempPlugId].SubstanceType, secondDragCable.connectedHub);
                }
                else
                {
                    // No side can change, so the plug is refused.
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Acts only while plugged. It reports the unplug to the hub with red and the current type,
        /// then runs afterDisconnect to reset types and visuals.
        /// </summary>
        public override void ForceDisconnect()
        {
            if (this.socket != null)
            {
                connectedHub.PlugIn(socket, Color.red, this, false, substanceType, true);
                afterDisconnect();
            }
        }

        protected override bool onLoadSub(int plugId, Socket tempSocket, WaterHubManager tempHub)
        {
            // Reconnects a loaded pipe through FoundPowerPlug with addNode false and
            // setDevicesConnection true.
            if (!FoundPowerPlug(tempSocket,false,true))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Looks up a hub saved under hubKey in the water manager's notDefaultSaveHubs. Returns
        /// null when the key is absent instead of throwing.
        /// </summary>
        protected override WaterHubManager getNotDefaultSaveHub(string hubKey)
        {
            if (MainTimeControler.waterManager.notDefaultSaveHubs.ContainsKey(hubKey))
            {
                return MainTimeControler.waterManager.notDefaultSaveHubs[hubKey];
            }
            return null;
        }

        /// <summary>
        /// Applies when a drag ends with this end unplugged. If the other end is also free, both
        /// ends go to Undef. If the other end sits on a non-switch device that permits it, that
        /// device is reset as well. A switch at the far end keeps both its own type and the pipe's
        /// type.
        /// </summary>
        public override void OnInteractEnd(PlayerEventHandler player)
        {
            base.OnInteractEnd(player);

            if (!socket)
            {
                if (!secondDragCable.socket)
                {
                    SubstanceType = SubstanceType.Undef;
                    secondDragCable.SubstanceType = SubstanceType.Undef;
                }
                else if (!secondDragCable.connectedHub.currentDevice.isSwitch() && secondDragCable.connectedHub.currentDevice.canSwapSubstanceToUndef(secondDragCable.connectedHub))
                {
                    SubstanceType = SubstanceType.Undef;
                    secondDragCable.SubstanceType = SubstanceType.Undef;
                    secondDragCable.connectedHub.currentDevice.setSubstanceRecursively(SubstanceType.Undef, secondDragCable.connectedHub);
                }
            }
        }

        public override Sprite GetDefaultTabletIcon()
        {
            return elecSubsDataStorage.substanceDefaultTabletIcon;
        }

        #region ConnectionInfoPanel
        /// <summary>
        /// Chooses IN or OUT visuals for this end. On a combo hub the role is the opposite of the
        /// far end's: a far end on its device's inHub makes this end OUT, and a free far end
        /// defaults to IN. On other devices, sitting on the device's inHub means IN, and any other
        /// hub means OUT.
        /// </summary>
        public override void AfterConnect(int id)
        {
            if (this.connectedHub.currentDevice.isComboHub())
            {
                if (secondDragCable.connectedHub != null)
                {
                    if (secondDragCable.connectedHub.currentDevice.inHub == secondDragCable.connectedHub)
                    {
                        SetAsConnectedOUT(id);
                    }
                    else
                    {
                        SetAsConnectedIN(id);
                    }
                }
                else
                {
                    SetAsConnectedIN(id);
                }
            }
            else
            {
                if (this.connectedHub.currentDevice.inHub == this.connectedHub)
                {
                    SetAsConnectedIN(id);
                }
                else
                {
                    SetAsConnectedOUT(id);
                }
            }
        }

        /// <summary>
        /// Hides this end's renderers and shows its renderersBack, does the reverse on the second
        /// end, then fills the info panel slot id as an input. SetAsConnectedOUT mirrors this.
        /// </summary>
        protected void SetAsConnectedIN(int id)
        {
            //RENDEROWANIE CZĘŚCI IN, powinna być black
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].gameObject.SetActive(false);
                renderersBack[i].gameObject.SetActive(true);
            }

            //RENDEROWANIE CZĘŚCI OUT, powinna być red
            for (int i = 0; i < secondDragCable.renderers.Length; i++)
            {
                secondDragCable.renderers[i].gameObject.SetActive(true);
                secondDragCable.renderersBack[i].gameObject.SetActive(false);
            }


            AfterConnectInSetPanelSpriteAndName(id);
        }

        protected void SetAsConnectedOUT(int id)
        {
            //RENDEROWANIE CZĘŚCI IN, powinna być red
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].gameObject.SetActive(true);
                renderersBack[i].gameObject.SetActive(false);
            }

            //RENDEROWANIE CZĘŚCI OUT, powinna być black
            for (int i = 0; i < secondDragCable.renderers.Length; i++)
            {
                secondDragCable.renderers[i].gameObject.SetActive(false);
                secondDragCable.renderersBack[i].gameObject.SetActive(true);
            }


            AfterConnectOutSetPanelSpriteAndName(id);
        }

        /// <summary>
        /// Order matters. The tablet icon is updated first, while this end still reads its socket
        /// and hub. Substance types are reset next, then base.afterDisconnect runs. Last, a
        /// still-plugged second end recomputes its IN/OUT visuals from its slot index.
        /// </summary>
        public override void afterDisconnect()
        {
            afterDisconnectTabletIcon();

            if(connectedHub != null)
            {
                // The device this end leaves drops to Undef only if it is not a switch and allows
                // it.
                if(!connectedHub.currentDevice.isSwitch() && connectedHub.currentDevice.canSwapSubstanceToUndef(connectedHub))
                {
                    connectedHub.currentDevice.setSubstanceRecursively(SubstanceType.Undef, connectedHub);
                }
            }

            // Same rule for the second end as in OnInteractEnd.
            if (!secondDragCable.socket)
            {
                SubstanceType = SubstanceType.Undef;
                secondDragCable.SubstanceType = SubstanceType.Undef;
            }
            else if (!secondDragCable.connectedHub.currentDevice.isSwitch() && secondDragCable.connectedHub.currentDevice.canSwapSubstanceToUndef(secondDragCable.connectedHub))
            {
                SubstanceType = SubstanceType.Undef;
                secondDragCable.SubstanceType = SubstanceType.Undef;
                secondDragCable.connectedHub.currentDevice.setSubstanceRecursively(SubstanceType.Undef, secondDragCable.connectedHub);
            }

            base.afterDisconnect();

            if (secondDragCable.socket)
            {
                int tempN = 0;
                // tempN only receives the plug count, which this call does not use.
                int tempId = secondDragCable.getIdInPlugs(ref tempN);
                secondDragCable.AfterConnect(tempId);
            }
        }

        public override void afterDisconnectTabletIcon()//wywouływana przy rozłączaniu, ktore ma na celu tylko zaktualizowanie icony i nazwy na tablet info panelu
        {
            // Uses the same IN/OUT choice as AfterConnect, so the panel slot reset here is the one
            // AfterConnect filled. Does nothing when unplugged or when the hub has no
            // ConnectionInfoPanel.
            if (this.socket != null && this.connectedHub.ConnectionInfoPanel != null)
            {
                int id = connectedHub.sockets.IndexOf(socket);

                if (this.connectedHub.currentDevice.isComboHub())
                {
                    if (secondDragCable.connectedHub != null)
                    {
                        if (secondDragCable.connectedHub.currentDevice.inHub == secondDragCable.connectedHub)
                        {
                            AfterDisconnectTabletIconOUT(id);
                        }
                        else
                        {
                            AfterDisconnectTabletIconIN(id);
                        }
                    }
                    else
                    {
                        AfterDisconnectTabletIconIN(id);
                    }
                }
                else
                {
                    if (this.connectedHub.currentDevice.inHub == this.connectedHub)
                    {
                        AfterDisconnectTabletIconIN(id);
                    }
                    else
                    {
                        AfterDisconnectTabletIconOUT(id);
                    }
                }
            }
        }

        #endregion

        #region InteractionInfoPanel

        /// <summary>
        /// Skipped while a building part is dragged or a buildable is held. An unplugged pipe shows
        /// only the pipe label. A plugged pipe shows the substance name, prefixed by a 1-based slot
        /// number when its hub has several pipes; for example, the second of three pipes shows 2.
        /// An Undef pipe on a hub sets no text.
        /// </summary>
        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {
            base.OnRaycastStart(player, allowInteraction);

            if(GameController.DragableController.CurrentDragBuilderPart != null || GameController.LocalPlayer.SelectedBuildable.Get() != null)
            {
                return;
            }

            GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);

            if (connectedHub == null)
            {
                GameController.Crossair.listOfMessages[0].SetText(
                    Language.Get(KeyTranslation.DragPipe)); 
                return;
            }

            if (connectedHub.pluggedDragCable.Count > 1)
            {
                int tempId = connectedHub.pluggedDragCable.IndexOf(this) + 1;

                if (SubstanceType == SubstanceType.Oxygen)
                {
                    GameController.Crossair.listOfMessages[0].SetText(
                    tempId.ToString() + "\n" + 
                    Language.Get(KeyTranslation.Oxygen) + "\n" +
                    Language.Get(KeyTranslation.DragPipe));
                }
                else if (SubstanceType == SubstanceType.Water)
                {
                    GameController.Crossair.listOfMessages[0].SetText(
                    tempId.ToString() + "\n" +
                    Language.Get(KeyTranslation.Water) + "\n" +
                    Language.Get(KeyTranslation.DragPipe));
                }
                else if (SubstanceType == SubstanceType.Methane)
                {
                    GameController.Crossair.listOfMessages[0].SetText(
                    tempId.ToString() + "\n" +
                    Language.Get(KeyTranslation.Methane) + "\n" +
                    Language.Get(KeyTranslation.DragPipe));
                }
            }
            else
            {
                if (SubstanceType == SubstanceType.Oxygen)
                {
                    GameController.Crossair.listOfMessages[0].SetText(
                    Language.Get(KeyTranslation.Oxygen) + "\n" + 
                    Language.Get(KeyTranslation.DragPipe));
                }
                else if (SubstanceType == SubstanceType.Water)
                {
                    GameController.Crossair.listOfMessages[0].SetText(
                    Language.Get(KeyTranslation.Water) + "\n" +
                    Language.Get(KeyTranslation.DragPipe));
                }
                else if (SubstanceType == SubstanceType.Methane)
                {
                    GameController.Crossair.listOfMessages[0].SetText(
                    Language.Get(KeyTranslation.Methane) + "\n" +
                    Language.Get(KeyTranslation.DragPipe));
                }
            }
        }

        /// <summary>
        /// Only recolors the message to reflect allowInteraction, under the same skip rule as
        /// OnRaycastStart.
        /// </summary>
        public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
        {
            base.OnRaycastUpdate(player, allowInteraction);
            if (GameController.DragableController.CurrentDragBuilderPart != null || GameController.LocalPlayer.SelectedBuildable.Get() != null)
            {
                return;
            }
            GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
        }

        #endregion

        #region Minimap
        protected override void Start()
        {
            base.Start();

            // Only an end with isEnd set registers in the minimap list, and OnDestroy removes that
            // same end.
            if (isEnd)
            {
                MonoSingleton<GameControllerSecond>.Instance.substanceCablesToMinimap.Add(this);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The instance check avoids touching the singleton once it is already gone.
            if (this.isEnd && MonoSingleton<GameControllerSecond>.Instance)
            {
                MonoSingleton<GameControllerSecond>.Instance.substanceCablesToMinimap.Remove(this);
            }
        }

        /// <summary>
        /// For a switch, full color shows only when the pipe's slot has distribution above zero and
        /// the container holds this substance. The slot comes from this end if it sits on the
        /// device's outHub, and from the second end otherwise. Non-switch devices always get the
        /// given color.
        /// </summary>
        protected void showOnMiniMapSubHaveSupply(ElecSubsUnit<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer> device, Color whichColor)
        {
            if (device.isSwitch())
            {
                int tempPlugsCount = 0;
                int tempId = (this.connectedHub != null && this.connectedHub == device.outHub) ? getIdInPlugs(ref tempPlugsCount) : secondDragCable.getIdInPlugs(ref tempPlugsCount);
                if ((device as WaterContainer).getDistrubution(tempId) > 0 && (device as WaterContainer).haveSupplySubstance(this.substanceType))
                {
                    (this.Cable as CableSystemFreezeTube).showOnMiniMap(whichColor);
                }
                else
                {
                    (this.Cable as CableSystemFreezeTube).showOnMiniMap(elecSubsDataStorage.cableMinimapColorNeutral);
                }
            }
            else
            {
                (this.Cable as CableSystemFreezeTube).showOnMiniMap(whichColor);
            }

        }

        /// <summary>
        /// Hidden when the type is Undef or not in the requested list. Otherwise color depends on a
        /// supplied device feeding the pipe. That holds when this end sits on its device's outHub,
        /// or when this end is unplugged and the second end sits on its outHub. If this end is on
        /// an in hub, the second end's device supply is checked without requiring outHub. Every
        /// other case draws the neutral color.
        /// </summary>
        public override void showOnMiniMap(params SubstanceType[] substanceMiniMap)
        {
            Color tempCableColor;

            if (substanceMiniMap.Contains(substanceType))
            {
                if (this.substanceType == SubstanceType.Oxygen)
                {
                    tempCableColor = elecSubsDataStorage.cableMinimapColorO2;
                }
                else if (this.substanceType == SubstanceType.Water)
                {
                    tempCableColor = elecSubsDataStorage.cableMinimapColorH2O;
                }
                else if (this.substanceType == SubstanceType.Methane)
                {
                    tempCableColor = elecSubsDataStorage.cableMinimapColorCH4;
                }
                else
                {
                    (this.Cable as CableSystemFreezeTube).hideOnMiniMap();
                    return;
                }
            }
            else
            {
                (this.Cable as CableSystemFreezeTube).hideOnMiniMap();
                return;
            }


            if (this.connectedHub != null)
            {
                if (this.connectedHub == this.connectedHub.currentDevice.outHub)
                {
                    if (this.connectedHub.currentDevice.haveSupply())
                    {
                        showOnMiniMapSubHaveSupply(connectedHub.currentDevice, tempCableColor);
                    }
                    else
                    {
                        (this.Cable as CableSystemFreezeTube).showOnMiniMap(elecSubsDataStorage.cableMinimapColorNeutral);
                    }
                }
                else
                {
                    if(this.secondDragCable.connectedHub != null)
                    {
                        if (this.secondDragCable.connectedHub.currentDevice.haveSupply())
                        {
                            showOnMiniMapSubHaveSupply(secondDragCable.connectedHub.currentDevice, tempCableColor);
                        }
                        else
                        {
                            (this.Cable as CableSystemFreezeTube).showOnMiniMap(elecSubsDataStorage.cableMinimapColorNeutral);
                        }
                    }
                    else
                    {
                        (this.Cable as CableSystemFreezeTube).showOnMiniMap(elecSubsDataStorage.cableMinimapColorNeutral);
                    }
                }
            }
            else
            {
                if (this.secondDragCable.connectedHub != null)
                {
                    if (this.secondDragCable.connectedHub == this.secondDragCable.connectedHub.currentDevice.outHub)
                    {
                        if (this.secondDragCable.connectedHub.currentDevice.haveSupply())
                        {
                            showOnMiniMapSubHaveSupply(secondDragCable.connectedHub.currentDevice, tempCableColor);
                        }
                        else
                        {
                            (this.Cable as CableSystemFreezeTube).showOnMiniMap(elecSubsDataStorage.cableMinimapColorNeutral);
                        }
                    }
                    else
                    {
                        (this.Cable as CableSystemFreezeTube).showOnMiniMap(elecSubsDataStorage.cableMinimapColorNeutral);
                    }
                }
                else
                {
                    (this.Cable as CableSystemFreezeTube).showOnMiniMap(elecSubsDataStorage.cableMinimapColorNeutral);
                }
            }
        }
        #endregion

        public void SnapToSocket()
        {
            // Moves this end's cable node onto the socket, using the piece offset for the cable's
            // building piece. It then freezes that node's rotation to the plug's and reinitialises
            // the tube. Does nothing without a socket or a cable.
            if (this.socket == null || this.cable == null)
            {
                return;
            }

            CableSystemNode node;
            if (!isEnd)
            {
                node = this.cable.GetStartNode();
            }
            else
            {
                node = this.cable.GetEndNode();
            }

            Socket.PieceOffset offset;
            socket.GetPieceOffsetByName(cableBuildingPiece.Name, out offset);

            // The offset is in socket space, so TransformVector turns it into world space before
            // it is added.
            node.transform.position = this.socket.transform.position + this.socket.transform.TransformVector(offset.PositionOffset);
            node.transform.rotation = this.socket.transform.rotation * offset.RotationOffset;

            if (isEnd)
            {
                this.cable.freezeRotationEnd = true;
                this.cable.freezeRotationEndValue = this.plug.transform.rotation;
            }
            else
            {
                this.cable.freezeRotationStart = true;
                this.cable.freezeRotationStartValue = this.plug.transform.rotation;
            }

            (this.cable as CableSystemFreezeTube)?.setPositionsFromScriptOnEnd(this.cable.DoInit);
        }

        public override void hideOnMiniMap()
        {
            (this.Cable as CableSystemFreezeTube).hideOnMiniMap();
        }

        /// <summary>
        /// An unplugged end reports slot 0 of 1. Otherwise it returns its index in the hub's
        /// pluggedDragCable list and that list's count, and IndexOf gives -1 if this pipe is
        /// absent.
        /// </summary>
        public override int getIdInPlugs(ref int plugsCount)
        {
            if (this.connectedHub == null)
            {
                plugsCount = 1;
                return 0;
            }

            plugsCount = connectedHub.pluggedDragCable.Count;
            return connectedHub.pluggedDragCable.IndexOf(this);
        }

        /// <summary>
        /// Restores the material matching the substance without refresh, and only when the material
        /// differs. Unlike the setter, it leaves renderer colors untouched and sends any unlisted
        /// type to Undef.
        /// </summary>
        public override void backToNormalMaterial()
        {
            if (substanceType == SubstanceType.Water)
            {
                if ((cable as CableSystemFreezeTube).tubeRenderer.material != elecSubsDataStorage.substanceCableSubsWater)
                {
                    (cable as CableSystemFreezeTube).tubeRenderer.changeMaterialWithoutRefresh(elecSubsDataStorage.substanceCableSubsWater);
                }
            }
            else if (substanceType == SubstanceType.Oxygen)
            {
                if ((cable as CableSystemFreezeTube).tubeRenderer.material != elecSubsDataStorage.substanceCableSubsOxygen)
                {
                    (cable as CableSystemFreezeTube).tubeRenderer.changeMaterialWithoutRefresh(elecSubsDataStorage.substanceCableSubsOxygen);
                }
            }
            else if (substanceType == SubstanceType.Methane)
            {
                if ((cable as CableSystemFreezeTube).tubeRenderer.material != elecSubsDataStorage.substanceCableSubsMethane)
                {
                    (cable as CableSystemFreezeTube).tubeRenderer.changeMaterialWithoutRefresh(elecSubsDataStorage.substanceCableSubsMethane);
                }
            }
            else
            {
                if ((cable as CableSystemFreezeTube).tubeRenderer.material != elecSubsDataStorage.substanceCableSubsUndef)
                {
                    (cable as CableSystemFreezeTube).tubeRenderer.changeMaterialWithoutRefresh(elecSubsDataStorage.substanceCableSubsUndef);
                }
            }
        }

    }
}
