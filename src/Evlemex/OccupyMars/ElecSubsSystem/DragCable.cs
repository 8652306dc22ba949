using Evlemex.OccupyMars.ElecSubsSystem.UI;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Animations;

namespace Evlemex.OccupyMars.ElecSubsSystem
{
    /// <summary>
    /// One end (plug) of a cable or pipe. The two ends of one cable point at each other through
    /// secondDragCable. An end is dragged by the player (or Spotty) and plugged into a Socket of a
    /// device's hub; the hub then wires the devices at both ends (BaseHubManager.PlugIn). Plugging
    /// and unplugging go through the hub with pluged true/false, then AfterConnect/afterDisconnect
    /// update the looks and the tablet panels. The connection is saved with the cable building and
    /// restored on load, waiting for the device's building to be loaded if needed.
    /// </summary>
    public abstract class DragCable<DragCableType, HubType, DeviceType, SectionType, ContainerType> : DragableObject, IDragCable
        where DragCableType : DragCable<DragCableType, HubType, DeviceType, SectionType, ContainerType>
        where HubType : BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>
        where DeviceType : BaseSingleDevice<DeviceType, SectionType, DragCableType, HubType, ContainerType>
        where SectionType : BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType>
        where ContainerType : BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType>
    {
        /// <summary>How many cable items a rolled-up cable gives back (what laying one takes).</summary>
        public const int CABLE_ITEM_COUNT = 15;

        /// <summary>The hub this end is plugged into; null while free.</summary>
        public HubType connectedHub;

        /// <summary>The other end of the same cable.</summary>
        public DragCableType secondDragCable;

        /// <summary>The socket this end sits in; null while free.</summary>
        public Socket socket;

        /// <summary>True for the end at the cable's last node, false for the one at its first.</summary>
        public bool isEnd;

        /// <summary>The cable node this end is bound to; a plugged end freezes the tube's rotation at its orientation.</summary>
        public CableSystemNode plug;

        /// <summary>Set when the cable was laid from a script or a save rather than dragged by the player.</summary>
        public bool IsLoaded;

        /// <summary>How far this end reaches: the length of the cable's free (unfrozen) part plus strech.</summary>
        public float maxLength;

        /// <summary>Extra reach the cable gives beyond its laid length.</summary>
        public float strech;

        /// <summary>Scales the mirrored neighbour node when the start end is snapped.</summary>
        public float plugDistanceModifier = 1f;

        [SerializeField] protected ElecSubsDataStorage elecSubsDataStorage;

        protected CableSystemFreeze cable;
        protected BuildingCable cableBuildingPiece;
        protected SubstanceType substanceType = SubstanceType.Undef;

        protected ParentConstraint constraint;
        protected ParentConstraint secondConstraint;
        protected ParentConstraint oppositeConstraint;
        protected ParentConstraint oppositeSecondConstraint;

        protected bool draggedBySpotty;
        private bool rolledUp;

        public virtual SubstanceType SubstanceType
        {
            get { return substanceType; }
            set { substanceType = value; }
        }

        public CableSystemFreeze Cable
        {
            get
            {
                FindCable();
                return cable;
            }
            set { cable = value; }
        }

        public Socket Socket => socket;

        /// <summary>The cable building this end belongs to.</summary>
        public BuildingCable CableBuildingPiece
        {
            get
            {
                FindCable();
                return cableBuildingPiece;
            }
        }

        public bool ReadyToPickUp { get; set; }

        public bool IsWaitingForBuildingID { get; set; }

        /// <summary>True while the local player holds this end.</summary>
        public bool IsConnectedToPlayer => GameController.LocalPlayer != null && GameController.LocalPlayer.SelectedDragableObject.Get() == this;

        public IDragCable GetOppositeCable()
        {
            return secondDragCable;
        }

        public bool GetIsEnd()
        {
            return isEnd;
        }

        protected override void Start()
        {
            base.Start();
            FindCable();
        }

        /// <summary>Finds the cable building this end belongs to and the cable's other end.</summary>
        protected void FindCable()
        {
            if (cableBuildingPiece == null)
            {
                cableBuildingPiece = transform.root.GetComponent<BuildingCable>();
            }
            if (cable == null)
            {
                cable = cableBuildingPiece != null ? cableBuildingPiece.Cable as CableSystemFreeze : GetComponentInParent<CableSystemFreeze>();
            }
            if (secondDragCable == null)
            {
                foreach (DragCableType other in transform.root.GetComponentsInChildren<DragCableType>(true))
                {
                    if (other != this)
                    {
                        secondDragCable = other;
                        break;
                    }
                }
            }
        }

        #region Constraints

        public void AttachConstraints(ParentConstraint _constraint, ParentConstraint _secondConstraint)
        {
            constraint = _constraint;
            secondConstraint = _secondConstraint;
        }

        public void AttachOppositeConstraints(ParentConstraint _constraint, ParentConstraint _secondConstraint)
        {
            oppositeConstraint = _constraint;
            oppositeSecondConstraint = _secondConstraint;
        }

        public void DisableOppositeConstraints()
        {
            if (oppositeConstraint != null)
                oppositeConstraint.constraintActive = false;
            if (oppositeSecondConstraint != null)
                oppositeSecondConstraint.constraintActive = false;
        }

        /// <summary>The plug's colliders do not collide with the cable's own nodes.</summary>
        public void IgnoreCollisionWithPlug()
        {
            FindCable();
            if (cable == null || cable.CableNodes == null)
                return;

            foreach (Collider plugCollider in GetComponentsInChildren<Collider>())
            {
                foreach (CableSystemNode node in cable.CableNodes)
                {
                    if (node == null)
                        continue;
                    foreach (Collider nodeCollider in node.GetComponentsInChildren<Collider>())
                    {
                        Physics.IgnoreCollision(plugCollider, nodeCollider, true);
                    }
                }
            }
        }

        /// <summary>Wakes the plug's body so physics moves it again.</summary>
        public void WakeUp()
        {
            if (rigid != null)
            {
                rigid.WakeUp();
            }
        }

        #endregion

        #region Interaction

        /// <summary>Picking up a plugged end pulls it out of its socket first.</summary>
        public override void OnInteract(PlayerEventHandler player)
        {
            if (socket != null)
            {
                ForceDisconnect();
            }
            if (player.SelectedDragableObject.Get() != null && !IsConnectedToPlayer)
                PlayerAnimatorController.Instance.IsRepicking = true;
            SetObjectSize();
            base.OnInteract(player);
        }

        /// <summary>The hold type is worked out when the end is first looked at, so the press already reads it.</summary>
        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {
            SetObjectSize();
            base.OnRaycastStart(player, allowInteraction);
        }

        /// <summary>Hands this end to the player to drag (a freshly laid cable).</summary>
        public void OnInteractEndIDragCable(PlayerEventHandler player)
        {
            player.ChangeEquippedItem.Try(null, true);
            SetObjectSize();
            PlayerAnimatorController.Instance.SetDragType(GetDragId());
            OnInteract(player);
        }

        public void OnStartSpottyDragCable()
        {
            if (socket != null)
            {
                ForceDisconnect();
            }
            draggedBySpotty = true;
        }

        public void OnEndSpottyDragCable()
        {
            draggedBySpotty = false;
        }

        #endregion

        #region Plugging

        /// <summary>
        /// The player plugs the held end into socket: the end is plugged first, then let go, back on its
        /// own layers. Refused, the end stays carried, when the end is already plugged, the socket holds
        /// this cable's other end or the socket doesn't take it.
        /// </summary>
        public bool FoundPowerPlug(Socket socket, bool addNode = true, bool setDevicesConnection = true)
        {
            if (socket == null || this.socket != null)
                return false;
            if (secondDragCable != null && secondDragCable.socket == socket)
                return false;

            if (!FoundPlugWithoutPlayerDragCondition(socket, addNode, setDevicesConnection))
                return false;
            if (IsConnectedToPlayer)
            {
                EndDragFunctionWrapWithoutDrop();
                dragAnimationActive = false;
                PlayerAnimatorController.Instance.SetDragType(-1);
                gameObject.LoadCacheLayers(cachedLayers, children);
            }
            return true;
        }

        /// <summary>
        /// Seats this end in socket (subclasses then tell the hub). Refused when the end is already
        /// plugged, the socket holds this cable's other end or the socket is not on a hub of this end's kind.
        /// </summary>
        public virtual bool FoundPlugWithoutPlayerDragCondition(Socket socket, bool addNode = true, bool setDevicesConnection = true)
        {
            if (socket == null || this.socket != null || socket.GetComponentInParent<HubType>() == null)
                return false;
            if (secondDragCable != null && secondDragCable.socket == socket)
                return false;

            this.socket = socket;
            IsWaitingForBuildingID = false;
            SeatInSocket();
            return true;
        }

        /// <summary>Moves the plug and its cable node onto the socket and freezes the tube end there.</summary>
        protected void SeatInSocket()
        {
            FindCable();
            if (rigid != null)
            {
                rigid.isKinematic = true;
            }

            Socket.PieceOffset offset;
            Vector3 position = socket.transform.position;
            Quaternion rotation = socket.transform.rotation;
            if (cableBuildingPiece != null && socket.GetPieceOffsetByName(cableBuildingPiece.Name, out offset))
            {
                position += socket.transform.TransformVector(offset.PositionOffset);
                rotation *= offset.RotationOffset;
            }

            if (cable != null && cable.CableNodes != null && cable.CableNodes.Count > 0)
            {
                CableSystemNode node = isEnd ? cable.GetEndNode() : cable.GetStartNode();
                plug = node;
                node.transform.position = position;
                node.transform.rotation = rotation;
                transform.SetParent(node.transform);
                transform.localPosition = Vector3.zero;

                Quaternion plugRotation = plug.transform.rotation;
                if (isEnd)
                {
                    cable.freezeRotationEnd = true;
                    cable.freezeRotationEndValue = plugRotation;
                }
                else
                {
                    cable.freezeRotationStart = true;
                    cable.freezeRotationStartValue = plugRotation;
                }
            }
            else
            {
                transform.position = position;
                transform.rotation = rotation;
            }
        }

        /// <summary>Pulls this end out of its socket through the hub, as the player would.</summary>
        public virtual void ForceDisconnect()
        {
            if (socket != null)
            {
                connectedHub.PlugIn(socket, Color.red, (DragCableType)this, false, SubstanceType, true);
                afterDisconnect();
            }
        }

        /// <summary>The hub is removed or moved: the end is pulled out.</summary>
        public void disconnectAutomatically()
        {
            if (socket != null && connectedHub != null)
            {
                ForceDisconnect();
            }
            WakeUp();
        }

        /// <summary>The hub refused this end (the hub has already freed the slot).</summary>
        public virtual void disconnectAutomaticallyOnPlugIn()
        {
            afterDisconnect();
            WakeUp();
        }

        /// <summary>Clears the socket and hub and lets the tube end move freely again.</summary>
        public virtual void afterDisconnect()
        {
            socket = null;
            connectedHub = null;

            if (rigid != null)
            {
                rigid.isKinematic = false;
            }
            if (cable != null)
            {
                if (isEnd)
                    cable.freezeRotationEnd = false;
                else
                    cable.freezeRotationStart = false;
            }
        }

        /// <summary>
        /// Both ends are pulled out, an end the player carries is let go as the cancel key does, the
        /// cable building and both ends (wherever they lie, a let-go end is not under the cable) are
        /// removed and its cable items are dropped where this end lies. Done once per cable.
        /// </summary>
        public void rollCableAndCreatePickup()
        {
            if (rolledUp)
                return;
            rolledUp = true;
            if (IsConnectedToPlayer || (secondDragCable != null && secondDragCable.IsConnectedToPlayer))
                GameController.LocalPlayer.DragObject.TryStop();
            if (secondDragCable != null)
            {
                secondDragCable.rolledUp = true;
                secondDragCable.disconnectAutomatically();
            }
            disconnectAutomatically();

            FindCable();
            if (cableBuildingPiece != null && !string.IsNullOrEmpty(cableBuildingPiece.itemName)
                && InventoryController.Instance.Database.FindItemByName(cableBuildingPiece.itemName, out ItemData itemData))
            {
                SavableItem item = new SavableItem(itemData, CABLE_ITEM_COUNT);
                MonoSingleton<InventoryController>.Instance.DropItemInWorldOriginalSavable(transform.position, ref item);
            }

            if (cableBuildingPiece != null)
            {
                cableBuildingPiece.DelData();
                Destroy(cableBuildingPiece.gameObject);
            }
            if (secondDragCable != null)
                Destroy(secondDragCable.gameObject);
            Destroy(gameObject);
        }

        public abstract void AfterConnect(int id);

        public abstract int getIdInPlugs(ref int plugsCount);

        #endregion

        #region Tablet panel

        public virtual Sprite GetDefaultTabletIcon()
        {
            return elecSubsDataStorage.powerDefaultTabletIcon;
        }

        /// <summary>The name of the device at the other end, or "device not detected".</summary>
        protected string GetOppositeDeviceName()
        {
            if (secondDragCable != null && secondDragCable.connectedHub != null && secondDragCable.connectedHub.currentDevice != null)
            {
                BuildingPiece piece = secondDragCable.connectedHub.currentDevice.GetComponentInParent<BuildingPiece>();
                if (piece != null && !string.IsNullOrEmpty(piece.Name))
                {
                    return piece.Name;
                }
            }
            return elecSubsDataStorage.getDefaultInputDeviceName();
        }

        /// <summary>This end feeds the hub's input slot id: the panel shows the supplying device.</summary>
        protected void AfterConnectInSetPanelSpriteAndName(int id)
        {
            IElecSubsConnectionInfoPanel panel = connectedHub != null ? connectedHub.ConnectionInfoPanel : null;
            if (panel == null || id < 0)
                return;

            if (id < panel.InputSprites.Count)
                panel.InputSprites[id] = GetDefaultTabletIcon();
            if (id < panel.InDeviceNames.Count)
                panel.InDeviceNames[id] = GetOppositeDeviceName();
        }

        protected void AfterConnectOutSetPanelSpriteAndName(int id)
        {
            IElecSubsConnectionInfoPanel panel = connectedHub != null ? connectedHub.ConnectionInfoPanel : null;
            if (panel == null || id < 0)
                return;

            if (id < panel.OutputSprites.Count)
                panel.OutputSprites[id] = GetDefaultTabletIcon();
        }

        protected void AfterDisconnectTabletIconIN(int id)
        {
            IElecSubsConnectionInfoPanel panel = connectedHub != null ? connectedHub.ConnectionInfoPanel : null;
            if (panel == null || id < 0)
                return;

            if (id < panel.InputSprites.Count)
                panel.InputSprites[id] = GetDefaultTabletIcon();
            if (id < panel.InDeviceNames.Count)
                panel.InDeviceNames[id] = elecSubsDataStorage.getDefaultInputDeviceName();
        }

        protected void AfterDisconnectTabletIconOUT(int id)
        {
            IElecSubsConnectionInfoPanel panel = connectedHub != null ? connectedHub.ConnectionInfoPanel : null;
            if (panel == null || id < 0)
                return;

            if (id < panel.OutputSprites.Count)
                panel.OutputSprites[id] = GetDefaultTabletIcon();
        }

        /// <summary>Resets the panel slot of this end before it is unplugged.</summary>
        public virtual void afterDisconnectTabletIcon()
        {
            if (socket != null && connectedHub != null && connectedHub.ConnectionInfoPanel != null)
            {
                int id = connectedHub.sockets.IndexOf(socket);
                if (connectedHub.currentDevice.inHub == connectedHub)
                {
                    AfterDisconnectTabletIconIN(id);
                }
                else
                {
                    AfterDisconnectTabletIconOUT(id);
                }
            }
        }

        #endregion

        #region Minimap and looks

        public abstract void showOnMiniMap(params SubstanceType[] substancesMiniMap);

        public abstract void hideOnMiniMap();

        public abstract void backToNormalMaterial();

        #endregion

        #region Save and load

        private string SaveKey(string what)
        {
            FindCable();
            int cableId = cableBuildingPiece != null ? cableBuildingPiece.ID : 0;
            return "BuildingSpecificData?tag=DragCable" + cableId + (isEnd ? "End" : "Start") + what;
        }

        /// <summary>
        /// Saves where this end is plugged: the device's building id, which of its hubs and which
        /// socket, or the device's own save key for devices that do not use the default save.
        /// A free end saves socket -1.
        /// </summary>
        public void OnSave()
        {
            if (socket == null || connectedHub == null)
            {
                ES2.Save(-1, SaveKey("Socket"));
                return;
            }

            ES2.Save(connectedHub.sockets.IndexOf(socket), SaveKey("Socket"));
            ES2.Save((int)SubstanceType, SaveKey("Substance"));

            if (connectedHub.currentDevice.IsUsingDefaultSave())
            {
                BuildingPiece piece = connectedHub.GetComponentInParent<BuildingPiece>();
                int buildingId = piece != null ? MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.GetID(piece) : 0;
                int hubIndex = piece != null ? System.Array.IndexOf(piece.GetComponentsInChildren<HubType>(true), connectedHub) : -1;
                ES2.Save(buildingId, SaveKey("Building"));
                ES2.Save(hubIndex, SaveKey("Hub"));
                ES2.Save("", SaveKey("HubKey"));
            }
            else
            {
                ES2.Save(connectedHub.currentDevice.getNotDefualtSaveId(), SaveKey("HubKey"));
            }
        }

        /// <summary>
        /// Plugs this end back where it was saved. False when that cannot be done; then
        /// waitingForBuildingID tells whether the device's building is simply not loaded yet (the
        /// end is then registered to be loaded again once it is).
        /// </summary>
        public bool OnLoad(out bool waitingForBuildingID)
        {
            waitingForBuildingID = false;
            IsWaitingForBuildingID = false;

            string socketKey = SaveKey("Socket");
            if (!ES2.Exists(socketKey))
                return true;
            int plugId = ES2.Load<int>(socketKey);
            if (plugId < 0)
                return true;

            if (ES2.Exists(SaveKey("Substance")))
            {
                SubstanceType = (SubstanceType)ES2.Load<int>(SaveKey("Substance"));
            }

            HubType hub = null;
            string hubKey = ES2.Exists(SaveKey("HubKey")) ? ES2.Load<string>(SaveKey("HubKey")) : "";
            if (!string.IsNullOrEmpty(hubKey))
            {
                hub = getNotDefaultSaveHub(hubKey);
            }
            else if (ES2.Exists(SaveKey("Building")))
            {
                int buildingId = ES2.Load<int>(SaveKey("Building"));
                int hubIndex = ES2.Exists(SaveKey("Hub")) ? ES2.Load<int>(SaveKey("Hub")) : 0;
                BuildingPiece piece = MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.TryGetBuildingOfID(buildingId);
                if (piece == null)
                {
                    waitingForBuildingID = true;
                    IsWaitingForBuildingID = true;
                    MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.AddCablesWaintingForBuildingID(buildingId,
                        new SaveIDManager.CableWaitingForBuildingID(cableBuildingPiece != null ? cableBuildingPiece.ID : 0, isEnd));
                    return false;
                }
                HubType[] hubs = piece.GetComponentsInChildren<HubType>(true);
                if (hubIndex >= 0 && hubIndex < hubs.Length)
                {
                    hub = hubs[hubIndex];
                }
            }

            if (hub == null || plugId >= hub.sockets.Count)
                return false;

            return onLoadSub(plugId, hub.sockets[plugId], hub);
        }

        /// <summary>Plugs this end into tempSocket of tempHub while loading.</summary>
        protected abstract bool onLoadSub(int plugId, Socket tempSocket, HubType tempHub);

        /// <summary>The hub of a device saved under its own key, or null.</summary>
        protected abstract HubType getNotDefaultSaveHub(string hubKey);

        #endregion
    }
}
