/*
 * Lets the player drag a pickable item, snap it into a socket of a drag builder, and take it back
 * out. While the part is dragged, trigger contacts with open sockets that support it are counted
 * per socket, and the socket entered most recently becomes the snap target. An interact press then
 * runs onSnap, which places the part by the socket's piece offset, parents it to the builder,
 * removes its Rigidbody and tells the builder through OnSocketBuild. Picking the part up calls
 * RemovePartFromBuilder first, which reverses that, and then moves the item into the hotbar once
 * the pickup animation starts. Static events report each build and each removal.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.DragBuilder
{
    public class DragBuilderPart : UltimateSurvival.ItemPickup
    {

        /// <summary>
        /// Socket the part currently sits in, or null while it is loose or dragged. onSnap sets it
        /// and RemovePartFromBuilder clears it, and much of the logic below branches on it.
        /// </summary>
        [HideInInspector] public UltimateSurvival.Building.Socket socket;
        private bool stopByNotFreeSocket = false;

        /// <summary>
        /// mass keeps the Rigidbody mass that onSnap copies just before it destroys that Rigidbody.
        /// </summary>
        [Space(20)]
        [Header("Drag Builder Parts Section")]

        public float mass = 2f;

        /// <summary>
        /// Child colliders that are not on the explosion-effect layer, as collected by
        /// searchNotExpColliders.
        /// </summary>
        public List<Collider> disableOnDragCollider = new List<Collider>();
  
        /// <summary>
        /// Colliders on the explosion-effect layer. They are disabled while the part is built into
        /// a socket and enabled again when it is removed.
        /// </summary>
        public List<Collider> expCollider             = new List<Collider>();

        /// <summary>
        /// Counts trigger entries per socket while dragging, because several colliders of the part
        /// can enter the same socket. A socket leaves the map only when its count drops back to
        /// zero.
        /// </summary>
        private Dictionary<UltimateSurvival.Building.Socket, int> collisionSocket = new Dictionary<UltimateSurvival.Building.Socket, int>();

        /// <summary>
        /// Snap target used by onSnap. It is the socket entered most recently, or another socket
        /// still overlapped after that one is left. CreateItemOnSocket sets it directly through the
        /// property.
        /// </summary>
        private UltimateSurvival.Building.Socket lastCollisionSocket;
        public UltimateSurvival.Building.Socket LastCollisionSocket
        {
            get { return lastCollisionSocket; }
            set { lastCollisionSocket = value; }
        }
        /// <summary>
        /// Raised after a part is placed in a socket and after it leaves one. The removal passes
        /// the socket the part has just left.
        /// </summary>
        public static event Action<IDragBuilder, UltimateSurvival.Building.Socket, DragBuilderPart> OnPartBuilt;
        public static event Action<IDragBuilder, UltimateSurvival.Building.Socket, DragBuilderPart> OnPartRemoved;


        [ContextMenu("searchExpColliders")]
        public void searchExpColliders()
        {
            // Inactive children are included, and matching colliders are appended to the list
            // without clearing it first.
            Collider[] temp = GetComponentsInChildren<Collider>(true);
            foreach (Collider col in temp)
            {

                if (col.gameObject.layer == Values.LayerValue.EXPLOSION_EFFECT)
                {
                    expCollider.Add(col);
                }

            }
        }
        [ContextMenu("searchNotExpColliders")]
        public void searchNotExpColliders()
        {
            // Collects the complement of searchExpColliders: every child collider, inactive ones
            // included, that is not on the explosion-effect layer.
            Collider[] temp = GetComponentsInChildren<Collider>(true);
            foreach (Collider col in temp)
            {

                if (col.gameObject.layer != Values.LayerValue.EXPLOSION_EFFECT)
                {
                    disableOnDragCollider.Add(col);
                }

            }
        }

        public override void OnRaycastStart(UltimateSurvival.PlayerEventHandler player, bool allowInteraction)
        {
            // The object size is set on every raycast start, before any of the early returns
            // below.
            SetObjectSize();
            // No prompt is shown while the player already drags a builder part or holds a
            // buildable.
            if (GameController.DragableController.CurrentDragBuilderPart != null || GameController.LocalPlayer.SelectedBuildable.Get() != null)
                return;
            
            if (MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.PlayerState1 == UltimateSurvivalMod.GameControllerSecond.PlayerState.Vehicle)
                return;
            
            // Display "open" message when pickable items are raycasted.
            GameController.Crossair.listOfMessages[0].Toggle (true, allowInteraction);

            if (ItemToAdd)
            {
                // The stack count is appended only above one. A stack of 3 reads "<name> x 3", and
                // a single item reads just the name.
                GameController.Crossair.listOfMessages[0].SetText(ItemToAdd.TranslationName + (ItemToAdd.CurrentInStack > 1 ? " x " + ItemToAdd.CurrentInStack : ""));
            }

            // When this part is already built in and the player is dragging another builder part,
            // the sockets of this builder that accept the dragged piece are outlined.
            if (socket != null && GameController.LocalPlayer.SelectedDragableObject.Get() != null)
            {
                DragBuilderPart DBPTarder = GameController.LocalPlayer
                    .SelectedDragableObject.Get().GetComponent<DragBuilderPart>();
                if (DBPTarder != null)
                {
                    DragBuilderSocket.OutlineSockets(GetComponentInParent<IDragBuilder>().GetSockets(),
                        DBPTarder);
                }
              
            }

        }


        public override void OnRaycastUpdate(UltimateSurvival.PlayerEventHandler player, bool allowInteraction)
        {
			
			// Unity reports a destroyed object as equal to null, so a callback that arrives after
			// Destroy does nothing.
			if (this == null)
				return;

            base.OnRaycastUpdate(player,allowInteraction);

            GameController.Crossair.listOfMessages[0].UpdateTextColor (allowInteraction);
        }

        public override void OnRaycastEnd (UltimateSurvival.PlayerEventHandler player)
        {
			
			if (this == null)
				return;

        // Hide the message when raycast stops hitting this pickup.
            base.OnRaycastEnd (player);
            
            if (socket != null)
            {
                // Hides every socket outline of the builder, whichever part caused them.
                DragBuilderSocket.UnOutlineSockets(GetComponentInParent<IDragBuilder>().GetSockets());

            }
            
        }

        public override void OnInteract (UltimateSurvival.PlayerEventHandler player)
        {
			if (this == null)
				return;

            if ((MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.PlayerState1 ==
                 UltimateSurvivalMod.GameControllerSecond.PlayerState.Vehicle))
                return;
            
            // The parent is detached and the item saver updated before the part leaves its
            // builder. A cable being dragged ends its own drag before the builder removal runs.
            DetachParent();
            ItemParentSaverOnInteract();
            stopByNotFreeSocket = false;

            if (PlayerAnimatorController.Instance.IsRepicking)
            {
                PlayerAnimatorController.Instance.TriggerRepick();
            }

            if(GameController.LocalPlayer.SelectedDragableObject.Get() is IDragCable) 
                GameController.LocalPlayer.SelectedDragableObject.Get().EndDragFunctionWrap();

            onInteractEndMain();

            // Cancelling the previous token drops any pickup still pending from an earlier
            // interaction. The new token is the one the next OnInteract will cancel.
            DragableObject.dragCancellationToken?.Cancel();
            DragableObject.dragCancellationToken = new CancellationTokenSource();
            
            // Waits until the pickup animation is active, then hands TakeToHands to
            // HoldObjectState, with both steps bound to the current token.
            ExecuteAfter.Condition(() => PlayerAnimatorController.Instance.IsPickupAnimationActive, ()=>
            {
                ExecuteAfter.HoldObjectState(()=>TakeToHands(player), 
                    DragableObject.dragCancellationToken.Token);
            }, DragableObject.dragCancellationToken.Token);
        }

        /// <summary>
        /// Quick pick-up: the part leaves its builder first, as in OnInteract.
        /// </summary>
        public override bool doOnTimeEnd(UltimateSurvival.PlayerEventHandler player)
        {
            onInteractEndMain();
            return base.doOnTimeEnd(player);
        }

        private void TakeToHands(UltimateSurvival.PlayerEventHandler player)
        {
            // The destroyed and in-vehicle checks are repeated because this runs later than
            // OnInteract.
            if (this == null)
                return;
            
            if (MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.PlayerState1 ==
                UltimateSurvivalMod.GameControllerSecond.PlayerState.Vehicle)
                return;
            
            bool added = false;

            // First tries to store the item in the hotbar as a non-stackable entry. A non-null
            // result is the stored item.
            SavableItem myCurrentItemToAddRef = UltimateSurvivalMod.GameControllerSecond.hotbar
                .m_HotbarContainer.TryAddNonStackableItemItemAndGetRefToHim(ItemToAdd);


            bool EquipedSuccesfull = false;

            if (myCurrentItemToAddRef != null)
            {

                // Finds the slot that holds the stored item, selects it and raises DragStart.
                for (int i = 0; i < UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.DragElements.Count; i++)
                {
                    if (UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.DragElements[i]
                            .CurrentItem == myCurrentItemToAddRef)
                    {
                        EquipedSuccesfull = true;
                        UltimateSurvivalMod.GameControllerSecond.hotbar.TrySelectSlot(i);
                        DragStart?.Invoke();
                        break;
                    }
                }
                
                added = true;
            }
            
            // Fallback: hotbar slot 5 is freed by moving its item into the main inventory, then
            // this item goes there and slot 5 is selected. If the inventory can't take the item,
            // the drag animation is reset, the full message is shown and the part stays in the
            // world.
            if (!EquipedSuccesfull)
            {

                ItemContainer inventory = MonoSingleton<InventoryController>.Instance.mainInventory;
                ItemContainer hotbar = MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer;

                SavableItem removedItem = hotbar.DragElements[5].CurrentItem;
                if (inventory.TryAddItem(removedItem))
                {
                    EquipedSuccesfull = true;
                    hotbar.TryRemoveItem(removedItem);
                    hotbar.TryAddItem(ItemToAdd);
                    UltimateSurvivalMod.GameControllerSecond.hotbar.TrySelectSlot(5);
                    added = true;
                }
                else
                {
                    PlayerAnimatorController.Instance.SetDragType(-1);
                    // Item can't be added, display message.
                    ShowFullInventoryMessage ();
                    return;
                }

            }
            
            // The world object is destroyed only after the item was placed. Its pickup save entry
            // is dropped first so no loose copy is saved.
            if (added)
            {
                deinitSave();
                Destroy (destroingObjAfterPickUp ? destroingObjAfterPickUp : this.gameObject);
            }
        }


        public override void OnExplosion(Explosions.ExplosionEffect exp, Collider hit)
        {
            // Parts sitting in a socket are left untouched. Loose parts get their rigidbody
            // enabled and are pushed.
            if (this.socket == null)
            {
                enableRigid();
                if (exp.byAngle)
                {

                    // The direction from the explosion to the part is flattened onto the XZ plane.
                    // Its signed angle to the explosion's forward around the up axis, from -180 to
                    // 180, chooses which ranges apply. A part can match both an explosion range
                    // and an implosion range, and then it receives both forces.
                    Vector3 directionExpVector = GetComponent<Transform>().position - exp.transform.position;
                    directionExpVector = new Vector3(directionExpVector.x, 0, directionExpVector.z);
                    Vector3 directionForwardExp = exp.transform.forward;
                    float directionAngle = Vector3.SignedAngle(directionExpVector, directionForwardExp, Vector3.up);
                    foreach (var minMax in exp.explosionMinMax)
                    {
                        if (directionAngle <= minMax.max && directionAngle >= minMax.min)
                        {
                            // The force is radius × 600 × forceModifier, with falloff over
                            // exp.radius. For example, radius 5 and modifier 1 give 3000.
                            rigid.AddExplosionForce(exp.radius * 600f * exp.forceModifier,
                            exp.transform.position, exp.radius);
                            break;
                        }
                    }

                    foreach (var minMax in exp.implosionMinMax)
                    {
                        if (directionAngle <= minMax.max && directionAngle >= minMax.min)
                        {
                            // Mirrors the explosion point through the part. An explosion at
                            // (0,0,0) and a part at (3,0,0) give (6,0,0), so the push points back
                            // toward the explosion with the same distance and falloff.
                            Vector3 implosionVector = exp.transform.position + 2.0f * (rigid.transform.position - exp.transform.position);
                            rigid.AddExplosionForce(exp.radius * 600f * exp.forceModifier,
                                implosionVector, exp.radius);
                            break;
                        }
                    }

                }
                else
                {
                    
                    // Without angle ranges, the implode flag alone chooses between the mirrored
                    // pull point and a plain push.
                    if (exp.implode)
                    {
                        Vector3 implosionVector = exp.transform.position + 2.0f * (rigid.transform.position - exp.transform.position);
                        rigid.AddExplosionForce(exp.radius * 600f * exp.forceModifier,
                            implosionVector, exp.radius);
                    }
                    else
                    {
                        rigid.AddExplosionForce(exp.radius * 600f * exp.forceModifier,
                            exp.transform.position, exp.radius);
                    }
                }
            }
        }
        /// <summary>
        /// OnSocketBuild calls this, and OnSocketRemove calls enableExpCollider to undo it.
        /// </summary>
        public void disableExpCollider()
        {
            foreach (Collider col in expCollider)
            {
                col.enabled = false;
            }
        }
        public void enableExpCollider()
        {
            foreach (Collider col in expCollider)
            {
                col.enabled = true;
            }
        }

    public void onInteractEndMain()
        {

            // For a loose part this does nothing, since RemovePartFromBuilder acts only when
            // socket is set.
            RemovePartFromBuilder();
        }

        public void onSnap()
        {
            // Does nothing unless a supporting socket is still overlapped. This runs from the
            // InteractOnce listener and from CreateItemOnSocket during loading.
            if (lastCollisionSocket == null)
                return;

            socket = lastCollisionSocket;
            UltimateSurvival.Building.Socket.PieceOffset pieceOffset;
            // The offset is looked up by the BuildingPiece name. The position uses
            // TransformVector, so the offset follows the socket's rotation and scale.
            socket.GetPieceOffsetByName(this.gameObject.GetComponent<UltimateSurvival.Building.BuildingPiece>().Name, out pieceOffset);


            base.transform.position = socket.transform.TransformVector(pieceOffset.PositionOffset) + socket.transform.position;
            base.transform.rotation = pieceOffset.RotationOffset * socket.transform.rotation;
            // A zero ScaleOffset means unit scale. Any other value multiplies the socket's local
            // scale: socket scale (2,2,2) with offset (0.5,1,1) gives (1,2,2).
            if (pieceOffset.ScaleOffset != Vector3.zero)
            {
                base.transform.localScale = Vector3.Scale(socket.transform.localScale, pieceOffset.ScaleOffset);
            }

            if (base.transform.localScale != Vector3.one && pieceOffset.ScaleOffset == Vector3.zero)
            {
                base.transform.localScale = Vector3.one;
            }
            
            // Set before OnSocketBuild, which sets it again and removes the part's own save entry.
            // From then on the builder saves the part.
            notInitSave = true;
            IDragBuilder builder = socket.GetComponentInParent<IDragBuilder>();
            
            base.transform.parent = builder.GetTransform();
            builder.OnSocketBuild(socket, this, pieceOffset);

            // The mass is kept in the field before the Rigidbody is destroyed, so a built part has
            // no physics body of its own.
            Rigidbody myRigid = this.gameObject.GetComponent<Rigidbody>();
            this.mass = myRigid.mass;
            Destroy(myRigid);
            endRigidCor();

            // This will stop the drag so that it can't be moved when placed.
            GameController.LocalPlayer.DragObject.TryStop ();

            // Snap tracking is reset and the listener removed, so one press snaps only once and a
            // later drag starts clean.
            lastCollisionSocket = null;
            collisionSocket = new Dictionary<UltimateSurvival.Building.Socket, int>();

            GameController.LocalPlayer.InteractOnce.RemoveListener(onSnap);

            var raycastManager = MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.RaycastManager;
            // Clears only the outline-only layer bit from the raycast mask and leaves the other
            // layers as they were.
            raycastManager.LayerMask &= ~(1 << Values.LayerValue.ONLY_RAYCAST_OUTLINE);
            
            // Restores the layers cached earlier for the object and its children.
            Extensions.LoadCacheLayers(gameObject,cachedLayers, children);
            OnPartBuilt?.Invoke(builder, socket, this);
        }

        public void RemovePartFromBuilder()
        {
            if (socket != null)
            {
                IDragBuilder builder = socket.GetComponentInParent<IDragBuilder>();
                DragBuilderSocket DBS = DragBuilderSocket.SearchDBS(builder.GetSockets(), socket);
                // The builder is told first. Then the dependent sockets listed in EnableOnPlace
                // are closed again, the outline colliders are shown, and this part's own socket is
                // reopened by clearing notSnap.
                builder.TryToRemovePart();
                builder.OnSocketRemove(socket, this);

                DBS.SetDBSNotSnap(builder.GetSockets(), true);
                DBS.Socket.notSnap = false;
                socket = null;
                // The frame's save entry is rewritten now that the socket reads empty, and the
                // part is saved as a loose one again (the reverse of OnSocketBuild's deinitSave).
                (builder as DragBuilder)?.initSave();
                initSave();
                
                // The event receives DBS.Socket because socket is already null at this point.
                OnPartRemoved?.Invoke(builder, DBS.Socket, this);
            }
        }

        /// <summary>
        /// Lets other code forward a trigger contact into the same snap tracking.
        /// </summary>
        public void OnTriggerEnterWrap(Collider other)
        {
            OnTriggerEnter(other);
        }

        void OnTriggerEnter(Collider other)
        {
            // A contact counts only while this part is the one being dragged and is not yet in a
            // socket, and only for sockets that support its piece and aren't marked notSnap.
            if (other.GetComponent<UltimateSurvival.Building.Socket>() != null && GameController.LocalPlayer.SelectedDragableObject.Get()==this && socket == null)
            {
                UltimateSurvival.Building.Socket s = other.gameObject.GetComponent<UltimateSurvival.Building.Socket>();
                if (s.SupportsPiece(this.gameObject.GetComponent<UltimateSurvival.Building.BuildingPiece>()) && !s.notSnap)
                {
                    // The onSnap listener is registered once, when the first socket is entered.
                    if (collisionSocket.Count == 0)
                    {
                        GameController.LocalPlayer.InteractOnce.AddListener(onSnap);
                    }
                    
                    if (collisionSocket.ContainsKey(s))
                    {
                        collisionSocket[s]++;
                    }
                    else
                    {
                        collisionSocket.Add(s, 1);
                    }
                    
                    lastCollisionSocket = s;
                    s.InvokPlacingPartEvent();
                }
            }
        }

        void OnTriggerExit(Collider other)
        {
            UltimateSurvival.Building.Socket s = other.gameObject.GetComponent<UltimateSurvival.Building.Socket>();
            // Example: entering A twice and then B gives A:2 and B:1, with B as target. Leaving B
            // makes A the target. A is dropped, together with the listener, only after both of its
            // contacts leave.
            if (s != null && collisionSocket.ContainsKey(s))
            {
                if (collisionSocket[s] == 1)
                {
                    collisionSocket.Remove(s);
                    if (lastCollisionSocket == s)
                    {
                        if (collisionSocket.Count == 0)
                        {
                            GameController.LocalPlayer.InteractOnce.RemoveListener(onSnap);
                            lastCollisionSocket = null;
                        }
                        else
                        {
                            // When the target is left but other sockets remain, the first key in
                            // dictionary order becomes the target, which is not necessarily the
                            // socket entered most recently.
                            var firstobj = collisionSocket.Keys.GetEnumerator();
                            firstobj.MoveNext();
                            lastCollisionSocket = firstobj.Current;
                        }
                    }
                }
                else
                {
                    collisionSocket[s]--;
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            // Listener removal is skipped during scene unloading or when no local player exists.
            if (!DataManager.Instance.DuringSceneUnloading && GameController.LocalPlayer)
            {
                GameController.LocalPlayer.InteractOnce.RemoveListener(onSnap);
            }
        }

        protected override bool endDragFunc()
        {
            // Returns false only for a destroyed part, which leaves the drag unfinished.
            if (this == null)
                return false;
            
            ItemParentSaverOnInteract();
            // A part released outside any socket goes back into the hotbar and its world object is
            // destroyed, while a built part stays where it is. In both cases the drag state below
            // is cleared.
            if (socket == null)
            {
                deinitSave();
                MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.TryAddItem(ItemToAdd);
                Destroy (destroingObjAfterPickUp ? destroingObjAfterPickUp : this.gameObject);       
            }
            MonoSingleton<InventoryController>.Instance.hotbar.resetSelectedSlot();
            colliderToPickup();
            PlayerAnimatorController.Instance.SetDragType(-1);


            var raycastManager = MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.RaycastManager;
            raycastManager.LayerMask &= ~(1 << Values.LayerValue.ONLY_RAYCAST_OUTLINE);

            GameController.DragableController.CurrentDragBuilderPart = null;

            GameController.LocalPlayer.SelectedDragableObject.Set(null);
            GameController.LocalPlayer.SelectedPickable.Set(null);

            DragStop?.Invoke();
            return true;
        }

        public override void initSave()
        {
            // Removing before adding keeps the part registered only once, even if it was already
            // listed. When useItemPickupSave is off, nothing happens.
            if (useItemPickupSave)
            {
                PickableItemsManager.Remove (this);
                PickableItemsManager.Add (this);
            }
        }

        public override void deinitSave()
        {

            PickableItemsManager.Remove(this);

        }


    }
}
