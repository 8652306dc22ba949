/*
 * Power-specific cable end built on the generic drag cable. It attaches to a PowerHubManager
 * socket, asks that hub to plug in (green) or unplug (red), and recolors its own renderers and the
 * paired end's renderers depending on whether it sits on the device's in-hub or out-hub. On
 * disconnect both ends go neutral unless the other end is still plugged, in which case that end
 * re-applies its own connected look. For the minimap it picks a power or neutral color from the
 * device on an out-hub end, its supply and the distribution on this cable's plug index. Ends with
 * isEnd set join a minimap list in Start and leave it in OnDestroy.
 */
using UnityEngine;
using UltimateSurvival.Building;
using UltimateSurvival;

namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity
{
    public class PowerDragCable : DragCable<PowerDragCable, PowerHubManager, SinglePowerDevice, SingleSectionManager, PowerContainer>
    {
        /// <summary>
        /// Played by PowerHubManager.PlayParticleOnUnplugPlugIn together with the socket's own
        /// spark effect.
        /// </summary>
        public ParticleSystem sparkParticle;
        /// <summary>
        /// Plug meshes whose material switches between the in, out and neutral power materials; the
        /// paired end's array is recolored alongside this one.
        /// </summary>
        public MeshRenderer[] renderers;

        public override SubstanceType SubstanceType { get { return SubstanceType.Power; } }

        /// <summary>
        /// Does nothing when no socket is held. Otherwise it calls PlugIn with pluged false so the
        /// hub drops this cable, then afterDisconnect restores materials on both ends.
        /// </summary>
        public override void ForceDisconnect()
        {
            if (socket != null)
            {
                connectedHub.PlugIn(socket, Color.red, this, false, SubstanceType.Power, true, true);
                afterDisconnect();
            }
        }

        /// <summary>
        /// Only on base success does the hub get resolved from the socket's parents. connectedHub
        /// must be assigned before AfterConnect, because AfterConnect reads
        /// connectedHub.currentDevice; the index passed is the socket's position in the hub's
        /// sockets list.
        /// </summary>
        public override bool FoundPlugWithoutPlayerDragCondition(Socket socket, bool addNode = true, bool setDevicesConnection = true)
        {
            if (base.FoundPlugWithoutPlayerDragCondition(socket, addNode, setDevicesConnection))
            {
                this.connectedHub = socket.GetComponentInParent<PowerHubManager>();
                AfterConnect(connectedHub.sockets.IndexOf(socket));
                connectedHub.PlugIn(socket, Color.green, this, true, SubstanceType.Power, setDevicesConnection, true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Replays the load-time interaction on the plugId-th BasePlugSocket under the hub as the
        /// local player, then reconnects through FoundPowerPlug. plugId must index into that
        /// component array, and the result reports whether the reconnection succeeded.
        /// </summary>
        protected override bool onLoadSub(int plugId, Socket tempSocket, PowerHubManager tempHub)
        {
            tempHub.GetComponentsInChildren<BasePlugSocket>()[plugId].OnInteractLoad(GameController.LocalPlayer);
            if (!FoundPowerPlug(tempSocket, false, true))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Looks the key up in the power manager's notDefaultSaveHubs dictionary; an unknown key
        /// yields null instead of throwing.
        /// </summary>
        protected override PowerHubManager getNotDefaultSaveHub(string hubKey)
        {
            if (MainTimeControler.powerManager.notDefaultSaveHubs.ContainsKey(hubKey))
            {
                return MainTimeControler.powerManager.notDefaultSaveHubs[hubKey];
            }

            return null;
        }

        /// <summary>
        /// Plays interface clip 22 before the generic automatic disconnect runs.
        /// </summary>
        public override void disconnectAutomaticallyOnPlugIn()
        {
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 22, false);
            base.disconnectAutomaticallyOnPlugIn();
        }

        /// <summary>
        /// An end on the device's in-hub gets the plug-in material and its paired end the plug-out
        /// material; any other hub reverses the pair. The panel sprite and name follow the same
        /// split. secondDragCable must be set, since its renderers are always recolored.
        /// </summary>
        public override void AfterConnect(int id)
        {
            if (connectedHub.currentDevice.inHub == connectedHub)
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].material = elecSubsDataStorage.powerPlugInMat;
                }

                for (int j = 0; j < secondDragCable.renderers.Length; j++)
                {
                    secondDragCable.renderers[j].material = elecSubsDataStorage.powerPlugOutMat;
                }

                AfterConnectInSetPanelSpriteAndName(id);
            }
            else
            {
                for (int j = 0; j < renderers.Length; j++)
                {
                    renderers[j].material = elecSubsDataStorage.powerPlugOutMat;
                }

                for (int j = 0; j < secondDragCable.renderers.Length; j++)
                {
                    secondDragCable.renderers[j].material = elecSubsDataStorage.powerPlugInMat;
                }

                AfterConnectOutSetPanelSpriteAndName(id);
            }
        }

        /// <summary>
        /// The tablet icon is cleared before the base disconnect runs. If the paired end is also
        /// unplugged, both go neutral. Otherwise the paired end works out its own plug index and
        /// reruns AfterConnect, so its colors reflect its own hub rather than this one; the plug
        /// count it returns is not used.
        /// </summary>
        public override void afterDisconnect()
        {
            afterDisconnectTabletIcon();

            base.afterDisconnect();

            if (secondDragCable.socket == null)
            {
                for (int j = 0; j < renderers.Length; j++)
                {
                    renderers[j].material = elecSubsDataStorage.powerPlugNeutralMat;
                }

                for (int j = 0; j < secondDragCable.renderers.Length; j++)
                {
                    secondDragCable.renderers[j].material = elecSubsDataStorage.powerPlugNeutralMat;
                }
            }
            else
            {
                int plugsCount = 0;

                int id = secondDragCable.getIdInPlugs(ref plugsCount);
                secondDragCable.AfterConnect(id);
            }
        }

        /// <summary>
        /// Nothing is shown while a building part is being dragged or a buildable is selected. When
        /// the hub holds several cables the text is prefixed with a 1-based position: the cable at
        /// list index 2 shows "3" on a line above the label.
        /// </summary>
        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {
            base.OnRaycastStart(player, allowInteraction);

            if (GameController.DragableController.CurrentDragBuilderPart != null || GameController.LocalPlayer.SelectedBuildable.Get() != null) { return; }

            GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);

            if (connectedHub == null)
            {
                GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.DragCable));
            }
            else
            {
                if(connectedHub.pluggedDragCable.Count > 1)
                {
                    int id = connectedHub.pluggedDragCable.IndexOf(this) + 1;
                    GameController.Crossair.listOfMessages[0].SetText(id.ToString() + "\n" + Language.Get(KeyTranslation.DragCable));
                }
                else
                {
                    GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.DragCable));
                }
            }

        }

        /// <summary>
        /// Only the message color follows allowInteraction here; the text set in OnRaycastStart
        /// stays, and the same drag/selection guard applies.
        /// </summary>
        public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
        {
            base.OnRaycastUpdate(player, allowInteraction);

            if (GameController.DragableController.CurrentDragBuilderPart != null || GameController.LocalPlayer.SelectedBuildable.Get() != null) { return; }

            GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
        }

        /// <summary>
        /// Only ends with isEnd set are added, so each cable appears once in the minimap list.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            if (isEnd)
            {
                MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.powerCablesToMinimap.Add(this);
            }
        }

        /// <summary>
        /// The singleton is tested before removal so teardown does not fail when the controller is
        /// already absent or destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (isEnd)
            {
                if (MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance)
                {
                    MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.powerCablesToMinimap.Remove(this);
                }
            }
        }

        /// <summary>
        /// Any non-switch device with supply colors the cable as powered. A battery counts as
        /// powered when its distributions at indexes 0 and 2 sum above zero. For a PowerSwitch, the
        /// cable's plug index on that switch selects the valueDistribution entry: with values [0,
        /// 5] and this cable at index 1, the cable shows the power color.
        /// </summary>
        protected void showOnMiniMapSubHaveSupply(ElecSubsUnit<PowerDragCable, SinglePowerDevice, SingleSectionManager, PowerHubManager, PowerContainer> device)
        {
            if (device.isSwitch())
            {
                if(device is BatteryContainer)
                {
                    if (((object)device as BatteryContainer).getDistrubution(0) + ((object)device as BatteryContainer).getDistrubution(2) > 0)
                    {
                        (Cable as CableSystemFreezeTube).showOnMiniMap(elecSubsDataStorage.cableMinimapColorPower);
                    }
                    else
                    {
                        (Cable as CableSystemFreezeTube).showOnMiniMap(elecSubsDataStorage.cableMinimapColorNeutral);
                    }
                }
                else
                {
                    int plugsCount = 0;
                    // The index is taken from whichever end is attached to this switch, since the
                    // switch may sit at the other end of the cable.
                    int id = getIdInPlugCorrectEnd(ref plugsCount, (object)device as PowerSwitch);

                    if (((object)device as PowerSwitch).valueDistribution[id] > 0)
                    {
                        (Cable as CableSystemFreezeTube).showOnMiniMap(elecSubsDataStorage.cableMinimapColorPower);
                    }
                    else
                    {
                        (Cable as CableSystemFreezeTube).showOnMiniMap(elecSubsDataStorage.cableMinimapColorNeutral);
                    }
                }

            }
            else
            {
                (Cable as CableSystemFreezeTube).showOnMiniMap(elecSubsDataStorage.cableMinimapColorPower);
            }
        }

        /// <summary>
        /// When this end is plugged and sits on its device's out-hub, that device decides the
        /// color. When it sits elsewhere, the paired end's device is used. When this end is
        /// unplugged, the paired end is used only if it sits on its device's out-hub. Every
        /// remaining case is neutral.
        /// </summary>
        public override void showOnMiniMap(params SubstanceType[] substancesMiniMap)
        {
            if(connectedHub != null)
            {
                if(connectedHub == connectedHub.currentDevice.outHub)
                {
                    if (connectedHub.currentDevice.haveSupply())
                    {
                        showOnMiniMapSubHaveSupply(connectedHub.currentDevice);
                    }
                    else
                    {
                        (Cable as CableSystemFreezeTube).showOnMiniMap(elecSubsDataStorage.cableMinimapColorNeutral);
                    }
                }
                else
                {

                    if(secondDragCable.connectedHub != null)
                    {
                        if (secondDragCable.connectedHub.currentDevice.haveSupply())
                        {
                            showOnMiniMapSubHaveSupply(secondDragCable.connectedHub.currentDevice);
                        }
                        else
                        {
                            (Cable as CableSystemFreezeTube).showOnMiniMap(elecSubsDataStorage.cableMinimapColorNeutral);
                        }
                    }
                    else
                    {
                        (Cable as CableSystemFreezeTube).showOnMiniMap(elecSubsDataStorage.cableMinimapColorNeutral);
                    }

                }
            }
            else
            {
                if (secondDragCable.connectedHub != null)
                {
                    if (secondDragCable.connectedHub == secondDragCable.connectedHub.currentDevice.outHub)
                    {
                        if (secondDragCable.connectedHub.currentDevice.haveSupply())
                        {
                            showOnMiniMapSubHaveSupply(secondDragCable.connectedHub.currentDevice);
                        }
                        else
                        {
                            (Cable as CableSystemFreezeTube).showOnMiniMap(elecSubsDataStorage.cableMinimapColorNeutral);
                        }
                    }
                    else
                    {
                        (Cable as CableSystemFreezeTube).showOnMiniMap(elecSubsDataStorage.cableMinimapColorNeutral);
                    }
                }
                else
                {
                    (Cable as CableSystemFreezeTube).showOnMiniMap(elecSubsDataStorage.cableMinimapColorNeutral);
                }
            }
        }
        public override void hideOnMiniMap()
        {
            (Cable as CableSystemFreezeTube).hideOnMiniMap();
        }

        /// <summary>
        /// An unplugged end reports index 0 out of a count of 1, as if it were the only plug. A
        /// plugged end reports its position among the hub's plugged cables and the hub's cable
        /// count.
        /// </summary>
        public override int getIdInPlugs(ref int plugsCount)
        {
            if (connectedHub == null)
            {
                plugsCount = 1;
                return 0;
            }

            plugsCount = connectedHub.pluggedDragCable.Count;
            return connectedHub.pluggedDragCable.IndexOf(this);
        }

        /// <summary>
        /// Returns the index from whichever end's hub belongs to powerSwitch, checking this end
        /// first. If neither end matches, it falls back to this end's index.
        /// </summary>
        public int getIdInPlugCorrectEnd(ref int plugsCount, PowerSwitch powerSwitch)
        {
            if (connectedHub && powerSwitch == connectedHub.currentDevice)
            {
                return getIdInPlugs(ref plugsCount);
            }

            if (secondDragCable.connectedHub && powerSwitch == secondDragCable.connectedHub.currentDevice)
            {
                return secondDragCable.getIdInPlugs(ref plugsCount);
            }

            return getIdInPlugs(ref plugsCount);
        }

        /// <summary>
        /// The material is replaced only when the tube's current material differs from the power
        /// cable material, using the no-refresh setter.
        /// </summary>
        public override void backToNormalMaterial()
        {
            if ((cable as CableSystemFreezeTube).tubeRenderer.material != elecSubsDataStorage.substanceCablePowerMat)
            {
                (cable as CableSystemFreezeTube).tubeRenderer.changeMaterialWithoutRefresh(elecSubsDataStorage.substanceCablePowerMat);
            }
        }
    }
}
