/*
 * Keeps a draggable frame whose child sockets take parts. Each part placed through OnSocketBuild
 * raises progress, and when progress equals the number of distinct sockets the completion events
 * fire and the frame becomes a free physics body carrying the summed part mass. Parts can also be
 * spawned directly: all at once, a random share for a wreck, one by index, or from saved data.
 * Each of these uses the same socket-offset placement and reparents the piece one frame later.
 * While notEnd is set during bulk spawns, OnSocketBuild skips the completion check, and
 * interaction overrides turn socket colliders off while dragging and back on at release.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;
using UltimateSurvival.Building;
using Evlemex.OccupyMars.Explosions;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Events;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.DragBuilder
{
    public class DragBuilder : global::UltimateSurvival.ItemPickup, IDragBuilder
    {
        /// <summary>
        /// Seconds that disconnectAll waits before afterDisconnectAll reopens the first socket.
        /// </summary>
        private const float DISCONNECT_ALL_DELAY = 3f;
        /// <summary>
        /// Scales radius times forceModifier into an AddExplosionForce strength; radius 5 and
        /// modifier 1 give 3000.
        /// </summary>
        private const float FORCE_MULTIPLIER = 600f;
        /// <summary>
        /// Mass the empty frame gets once standardBuildCompleteReverseMethod has detached its
        /// parts.
        /// </summary>
        private const float STANDARD_MASS = 2f;
        /// <summary>
        /// Raised at the end of every OnSocketBuild call, including calls made from createAll.
        /// </summary>
        public event Action SpottyPartCoverInsertAction;
        /// <summary>
        /// Raised by SpawnNewAfterFinish, and only when it actually spawns a prefab.
        /// </summary>
        public event Action SpottyCompletelyAssembled;
        /// <summary>
        /// Stack count written into the pickup that createItemPickup spawns.
        /// </summary>
        public int numberOfItemPickupCreated = 1;

        //Logic
        [Space(20), Header("Drag Builder Section"), SerializeField]
        DragBuilderSocket[] sockets;
        /// <summary>
        /// Invoked once progress reaches the distinct socket count outside a bulk spawn.
        /// </summary>
        [Space(20), SerializeField]
        OnBuildComplete onBuildComplete;

        /// <summary>
        /// When true, completion also runs standardBuildCompleteMethod, and TryToRemovePart is
        /// allowed to reverse it.
        /// </summary>
        public bool standardBuildComplete = true;
        /// <summary>
        /// Activated on completion and deactivated when the build is reversed; may be left null.
        /// </summary>
        public GameObject colliderObjOnBuildComplete;

        /// <summary>
        /// Turned off while dragging and back on at release; Start adds the socket colliders, and
        /// placed parts add or remove their own.
        /// </summary>
        public List<Collider> collidersToDisableOnDrag = new List<Collider>();
        /// <summary>
        /// Count of attached parts: raised per placed or loaded part, lowered in OnSocketRemove,
        /// reset to 0 by disconnectAll.
        /// </summary>
        public int progress = 0;

        //ItemPickup
        public GameObject itemPickupCreate;
        /// <summary>
        /// Its layer switches to IGNORE_RAYCAST while dragging and back to PICKUP at release.
        /// </summary>
        public GameObject mainCollider;

        private Transform ownTransform;
        /// <summary>
        /// Set when a hold is refused because parts are attached; cleared again by OnInteract,
        /// OnInteractEnd and ForceOnInteractEnd.
        /// </summary>
        bool stopByProgress= false;
        private Rigidbody ownBody;
        /// <summary>
        /// True only while createAll, createPart or OnLoad runs; OnSocketBuild reads it to skip the
        /// completion check.
        /// </summary>
        private bool notEnd;

        public DragBuilderSocket[] GetSockets()
        {
            return sockets;
        }

        /// <summary>
        /// Caches the transform on first call and returns the cached value afterwards.
        /// </summary>
        public Transform GetTransform()
        {
            if (ownTransform == null)
            {
                ownTransform = transform;
            }

            return ownTransform;
        }
        /// <summary>
        /// Gates the raycast and interaction handlers below so they do nothing while the player
        /// drives.
        /// </summary>
        public bool IsPlayerInVehicle => MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle;

        /// <summary>
        /// Looked up once with GetComponent and cached for later calls.
        /// </summary>
        public Rigidbody Rigidbody
        {
            get
            {
                if (ownBody == null)
                {
                    ownBody = GetComponent<Rigidbody>();
                }

                return ownBody;
            }
        }

        /// <summary>
        /// No interaction animation is played while interaction is blocked.
        /// </summary>
        public override bool PlayAnimation => !blockInteraction;
        [SerializeField]
        protected bool blockInteraction = false;
        public override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            // The true argument includes inactive sockets; a socket without a Collider adds null,
            // which the enable and disable loops skip.
            foreach (Socket socket in GetComponentsInChildren<Socket>(true))
            {
                collidersToDisableOnDrag.Add(socket.GetComponent<Collider>());
            }
        }

        /// <summary>
        /// Runs at drag release and undoes baseMethodsOnIteract: it re-enables the stored
        /// colliders, restores the pickup layer and tells each child part to do the same.
        /// </summary>
        protected override bool endDragFunc()
        {
            ItemParentSaverOnInteract();
            base.endDragFunc();
            foreach (Collider item in collidersToDisableOnDrag)
            {
                if (item != null)
                {
                    item.enabled = true;
                }
            }
            mainCollider.layer = Values.LayerValue.PICKUP;
            foreach (DragBuilderPart dbp in GetComponentsInChildren<DragBuilderPart>())
            {
                dbp.colliderToPickup();
            }
            return true;
        }

        [ContextMenu("CreateAll")]
        public void createAll()
        {
            notEnd = true;
            Rigidbody.isKinematic = true;
            foreach (DragBuilderSocket item in sockets)
            {
                // The first piece offset supplies the prefab; the offset used for placement is
                // then looked up by the spawned piece's Name.
                BuildingPiece BP = Instantiate(item.Socket.PieceOffsets[0].Piece);
                DragBuilderPart DBP = BP.GetComponent<DragBuilderPart>();
                Transform socketTransform = item.Socket.transform;
                Transform pieceTransform = BP.transform;
                DBP.socket = item.Socket;

                Socket.PieceOffset PO;
                item.Socket.GetPieceOffsetByName(BP.Name, out PO);

                // The offset is taken in socket space (rotated and scaled by TransformVector); an
                // offset (0,1,0) on an unrotated socket of scale 2 lands 2 units above it.
                pieceTransform.position = socketTransform.TransformVector(PO.PositionOffset) + socketTransform.position;
                pieceTransform.rotation = PO.RotationOffset * socketTransform.rotation;

                // A zero ScaleOffset means the prefab keeps its own scale.
                if (PO.ScaleOffset != Vector3.zero)
                {
                    pieceTransform.localScale = Vector3.Scale(socketTransform.localScale, PO.ScaleOffset);
                }

                // When this frame is not at unit scale and no ScaleOffset is given, the piece is
                // reset to scale one.
                if (GetTransform().localScale != Vector3.one && PO.ScaleOffset == Vector3.zero)
                {
                    pieceTransform.localScale = Vector3.one;
                }

                OnSocketBuild(item.Socket, DBP, PO);

                // Drops the piece's own Rigidbody so that, once parented, only the frame's body
                // moves it.
                Destroy(BP.GetComponent<Rigidbody>());

                // The reparent waits one frame in loadEnumerator.
                StartCoroutine(loadEnumerator(pieceTransform));
            }
            // Started after every piece's reparent coroutine, so the frame turns non-kinematic in
            // the same later frame.
            StartCoroutine(loadEndEnumerator());
            notEnd = false;
        }

        [ContextMenu("CreatePart")]
        public void createPart(float param, ExplosionEffect exp = null)
        {
            int partCount = (int)(param * sockets.Length);

            notEnd = true;

            List<DragBuilderSocket> availableSockets = new List<DragBuilderSocket>();
            List<DragBuilderSocket> nonAvailableSockets = new List<DragBuilderSocket>();

            // Starts with every socket; each picked one is removed, leaving the sockets that stay
            // empty.
            nonAvailableSockets.AddRange(sockets);
            foreach (DragBuilderSocket item in sockets)
            {
                if (!item.Socket.notSnap)
                {
                    availableSockets.Add(item);
                }
            }

            Rigidbody.isKinematic = true;

            for (int i = 0; i < partCount; ++i)
            {               
                int rand = UnityEngine.Random.Range(0, availableSockets.Count);
                DragBuilderSocket item = availableSockets[rand];

                BuildingPiece BP = Instantiate(item.Socket.PieceOffsets[0].Piece);
                DragBuilderPart DBP = BP.GetComponent<DragBuilderPart>();
                Transform socketTransform = item.Socket.transform;
                Transform pieceTransform = BP.transform;
                DBP.socket = item.Socket;

                Socket.PieceOffset PO;
                item.Socket.GetPieceOffsetByName(BP.Name, out PO);

                pieceTransform.position = socketTransform.TransformVector(PO.PositionOffset) + socketTransform.position;
                pieceTransform.rotation = PO.RotationOffset * socketTransform.rotation;

                if (PO.ScaleOffset != Vector3.zero)
                {
                    pieceTransform.localScale = Vector3.Scale(socketTransform.localScale, PO.ScaleOffset);
                }

                if (GetTransform().localScale != Vector3.one && PO.ScaleOffset == Vector3.zero)
                {
                    pieceTransform.localScale = Vector3.one;
                }

                // Unlike OnSocketBuild, this skips the completion check and save updates, and adds
                // the socket's EnableOnPlace entries to the random pool.
                onSocketBuildByPart(item.Socket, DBP, availableSockets);

                Destroy(BP.GetComponent<Rigidbody>());

                StartCoroutine(loadEnumerator(pieceTransform));

                // Drops one occurrence of the used entry from both lists.
                availableSockets.Remove(item);
                nonAvailableSockets.Remove(item);
            }

            StartCoroutine(loadEndEnumerator());

            // Remaining sockets get a piece that keeps its Rigidbody and is never given a socket
            // or parent, so it falls free.
            foreach (DragBuilderSocket item in nonAvailableSockets)
            {
                BuildingPiece BP = Instantiate(item.Socket.PieceOffsets[0].Piece);
                DragBuilderPart DBP = BP.GetComponent<DragBuilderPart>();
                Transform socketTransform = item.Socket.transform;
                Transform pieceTransform = BP.transform;

                Socket.PieceOffset PO;
                item.Socket.GetPieceOffsetByName(BP.Name, out PO);

                pieceTransform.position = socketTransform.TransformVector(PO.PositionOffset) + socketTransform.position;
                pieceTransform.rotation = PO.RotationOffset * socketTransform.rotation;

                if (PO.ScaleOffset != Vector3.zero)
                {
                    pieceTransform.localScale = Vector3.Scale(socketTransform.localScale, PO.ScaleOffset);
                }

                if (GetTransform().localScale != Vector3.one && PO.ScaleOffset == Vector3.zero)
                {
                    pieceTransform.localScale = Vector3.one;
                }

                ItemPickup IP = DBP.GetComponent<ItemPickup>();
                if (IP == null)
                {
                    IP = DBP.GetComponentInChildren<ItemPickup>();
                }

                if (IP != null)
                {
                    IP.DoAfterDrop?.Invoke();
                }

                // The force follows the OnExplosion formula and is centred on the piece itself.
                if (exp)
                {
                    IP.rigid.AddExplosionForce(exp.radius * FORCE_MULTIPLIER * exp.forceModifier, IP.transform.position, exp.radius);
                }
                item.Socket.notSnap = true;          
            }

            // The first loop set these sockets to notSnap; this loop leaves every one of them open
            // again.
            foreach (DragBuilderSocket item in nonAvailableSockets)
            {
                item.Socket.notSnap = false;
            }

            // Re-registers the frame for saving with its new parts.
            initSave();
            notEnd = false;
        }

        public void CreateTargetPart(int index)
        {
            DragBuilderSocket item = sockets[index];

            BuildingPiece BP = Instantiate(item.Socket.PieceOffsets[0].Piece);
            DragBuilderPart DBP = BP.GetComponent<DragBuilderPart>();
            Transform socketTransform = item.Socket.transform;
            Transform pieceTransform = BP.transform;
            DBP.socket = item.Socket;

            Socket.PieceOffset PO;
            item.Socket.GetPieceOffsetByName(BP.Name, out PO);

            pieceTransform.position = socketTransform.TransformVector(PO.PositionOffset) + socketTransform.position;
            pieceTransform.rotation = PO.RotationOffset * socketTransform.rotation;

            if (PO.ScaleOffset != Vector3.zero)
            {
                pieceTransform.localScale = Vector3.Scale(socketTransform.localScale, PO.ScaleOffset);
            }

            if (GetTransform().localScale != Vector3.one && PO.ScaleOffset == Vector3.zero)
            {
                pieceTransform.localScale = Vector3.one;
            }

            onSocketBuildByPart(item.Socket, DBP, null);
            Destroy(BP.GetComponent<Rigidbody>());
            StartCoroutine(loadEnumerator(pieceTransform));
        }

        public void disconnectAll()
        {
            progress = 0;
            standardBuildCompleteReverseMethod();
            for (int i = 0; i < sockets.Length; i++)
            {
                sockets[i].Socket.notSnap = true;
            }
            Invoke("afterDisconnectAll", DISCONNECT_ALL_DELAY);
            startRigidCor();
        }

        /// <summary>
        /// Replaces this frame with the itemPickupCreate prefab at the same position and angles,
        /// passing on the stack count. If no prefab is set it returns and keeps the frame.
        /// </summary>
        public void createItemPickup()
        {
            if (itemPickupCreate == null)
            {
                return;
            }

            GameObject ItemPickupObj = Instantiate(itemPickupCreate);

            Transform ItemPickUptransform = ItemPickupObj.transform;
            
            Extensions.SetNullParent(ItemPickUptransform);
            ItemPickUptransform.position = GetTransform().position;
            ItemPickUptransform.localEulerAngles = GetTransform().localEulerAngles;

            ItemPickup ipScript = ItemPickupObj.GetComponent<ItemPickup>();
            if (ipScript == null)
            {
                ipScript = ItemPickupObj.GetComponentInChildren<ItemPickup>();
            }

            if (ipScript != null)
            {
                ipScript.ItemToAdd.CurrentInStack = numberOfItemPickupCreated;
                ipScript.DoAfterDrop?.Invoke();
            }

            if (ItemPickupObj.GetComponent<Rigidbody>() != null)
            {
                // Collision with the local player is ignored only when the spawned object has a
                // Rigidbody and either has no ItemPickup or asks for it.
                if (ipScript == null || ipScript.disableCollisionWithPlayerWhenDropped)
                {
                    Collider item = ItemPickupObj.GetComponent<Collider>();
                    if (item == null)
                    {
                        item = ItemPickupObj.GetComponentInChildren<Collider>();
                    }

                    if (item != null)
                    {
                        Physics.IgnoreCollision(GameController.LocalPlayer.GetComponent<Collider>(), item);
                    }
                }
            }

            // Unregisters from saving before Destroy so the saved list does not keep the destroyed
            // frame.
            deinitSave();
            Destroy(gameObject);
        }

        public void afterDisconnectAll()
        {
            sockets[0].Socket.notSnap = false;
        }

        #region SnappingTools
        /// <summary>
        /// Mass is the sum of the mass values of the active DragBuilderParts currently under this
        /// transform; three parts of 1.5 give 4.5. The frame is then released to move and rotate
        /// freely.
        /// </summary>
        public void standardBuildCompleteMethod()
        {
            if (colliderObjOnBuildComplete != null)
            {
                colliderObjOnBuildComplete.SetActive(true);
            }
            float mass = GetComponentsInChildren<DragBuilderPart>().Sum(item => item.mass);
            Rigidbody.constraints = RigidbodyConstraints.None;
            Rigidbody.isKinematic = false;
            Rigidbody.mass = mass;
        }

        public void onSocketBuild(BuildingPiece BP)
        {

        }

        /// <summary>
        /// Gives every child part its own Rigidbody (its mass, drag 1.8, angular drag 2), unparents
        /// it and clears its socket. The emptied frame then gets frozen rotation and STANDARD_MASS.
        /// </summary>
        public void standardBuildCompleteReverseMethod()
        {
            if (colliderObjOnBuildComplete != null)
            {
                colliderObjOnBuildComplete.SetActive(false);
            }
            foreach (DragBuilderPart dbp in GetComponentsInChildren<DragBuilderPart>())
            {   
                Rigidbody newRig = dbp.gameObject.AddComponent<Rigidbody>();              
                newRig.mass = dbp.mass;
                newRig.angularDrag = 2;
                newRig.drag = 1.8f;
                Extensions.SetNullParent(dbp.transform);
                dbp.socket = null;
                dbp.startRigidCor();
            }
            
            Rigidbody.constraints = RigidbodyConstraints.FreezeRotation;

            Rigidbody.mass = STANDARD_MASS;

            Rigidbody.isKinematic = false;
        }

        /// <summary>
        /// Counts distinct Socket references, so 5 entries sharing 4 sockets give 4; the parameter
        /// shadows the sockets field.
        /// </summary>
        public int GetSocketsLength(DragBuilderSocket[] sockets)
        {
            return sockets.Select(dbs => dbs.Socket).Distinct().Count();
        }

        public void ForceOnInteractEnd(PlayerEventHandler player)
        {
            stopByProgress = false;
            OnInteractEnd(player);
        }

        /// <summary>
        /// Unregisters from saving, spawns the prefab (if given) at this position with
        /// localRotation, then destroys this frame in either case.
        /// </summary>
        public void SpawnNewAfterFinish(GameObject prefabToSpawn)
        {
            deinitSave();
            if (prefabToSpawn)
            {
                Instantiate(prefabToSpawn, GetTransform().position, GetTransform().localRotation);
                SpottyCompletelyAssembled?.Invoke();
            }

            Destroy(gameObject);
        }

        public void addPartToNotDragCollider(DragBuilderPart DBP)
        {
            collidersToDisableOnDrag.AddRange(DBP.disableOnDragCollider);
        }

        /// <summary>
        /// Undoes OnSocketBuild's bookkeeping for one part: progress drops by one and the part's
        /// colliders leave the drag list.
        /// </summary>
        public void OnSocketRemove(Socket sock, DragBuilderPart DBP)
        {
            progress--;
            DBP.enableExpCollider();
            removePartFromNotDragCollider(DBP);
        }

        public void removePartFromNotDragCollider(DragBuilderPart DBP)
        {
            foreach (Collider item in DBP.disableOnDragCollider)
            {
                collidersToDisableOnDrag.Remove(item);
            }
        }

        /// <summary>
        /// Registers a part snapped into sock. The socket is locked and progress rises, the part's
        /// own save entry is dropped and the frame's re-registered. With 4 distinct sockets, the
        /// fourth call brings progress to 4, which fires the finish event, onBuildComplete and the
        /// standard completion, unless notEnd is set.
        /// </summary>
        public void OnSocketBuild(Socket sock, DragBuilderPart DBP, Socket.PieceOffset pieceOffset)
        {
            DBP.notInitSave = true;
            if (!notEnd)
            {
                // Outside bulk spawns, the matching entry's SetDBSNotSnap is applied to the socket
                // array.
                DragBuilderSocket DBS = DragBuilderSocket.SearchDBS(sockets, sock);
                DBS.SetDBSNotSnap(sockets, false);
            }
            sock.notSnap = true;
            progress++;
            DragBuilderSocket.UnOutlineSockets(GetSockets());
            DBP.deinitSave();
            DBP.disableExpCollider();
            addPartToNotDragCollider(DBP);
            initSave();

            if (progress == GetSocketsLength(sockets) && !notEnd)
            {
                MonoSingleton<GameEvents>.Instance.CallOnDragBuilderFinish(gameObject.name);
                onBuildComplete.Invoke();
                if (standardBuildComplete)
                {
                    standardBuildCompleteMethod();
                }
            }

            SpottyPartCoverInsertAction?.Invoke();
        }

        /// <summary>
        /// Bookkeeping used by createPart and CreateTargetPart, with no completion check.
        /// EnableOnPlace holds indices into sockets whose entries are appended to the caller's pool
        /// when one is passed.
        /// </summary>
        public void onSocketBuildByPart(Socket sock, DragBuilderPart DBP, List<DragBuilderSocket> availableSockets)
        {
            DBP.notInitSave = true;
            DragBuilderSocket DBS = DragBuilderSocket.SearchDBS(sockets, sock);
            DBS.SetDBSNotSnap(sockets, false);
            DBP.disableExpCollider();
            addPartToNotDragCollider(DBP);
            if (availableSockets != null)
            {
                for (int i = 0; i < DBS.EnableOnPlace.Length; i++)
                {
                    availableSockets.Add(sockets[DBS.EnableOnPlace[i]]);
                }
            }
            sock.notSnap = true;

            progress++;
        }

        /// <summary>
        /// Reverses the build only when it is full and the standard completion applies; progress
        /// itself is left unchanged.
        /// </summary>
        public void TryToRemovePart()
        {
            if (progress == GetSocketsLength(GetSockets()) && standardBuildComplete == true)
            {
                standardBuildCompleteReverseMethod();
            }
        }

        /// <summary>
        /// Hides each entry's OutlineObject; other handlers clear outlines through
        /// DragBuilderSocket.UnOutlineSockets instead.
        /// </summary>
        public void unOutlineSockets()
        {
            foreach (DragBuilderSocket item in sockets)
            {
                if (item.OutlineObject)
                {
                    item.OutlineObject.SetActive(false);
                }
            }
        }
        #endregion SnappingTools

        #region ItemPickup

        /// <summary>
        /// Left empty; this frame's own layer is handled in endDragFunc instead.
        /// </summary>
        public override void colliderToPickup()
        {

        }

        /// <summary>
        /// Runs when the drag starts; if the base refuses, nothing is changed. Otherwise the stored
        /// colliders go off and the frame and its parts move to ignore-raycast, which endDragFunc
        /// reverses.
        /// </summary>
        public override bool baseMethodsOnIteract()
        {
            if (base.baseMethodsOnIteract() == false)
            {
                return false;
            }

            foreach (Collider item in collidersToDisableOnDrag)
            {
                if (item != null)
                {
                    item.enabled = false;
                }
            }
            mainCollider.layer = Values.LayerValue.IGNORE_RAYCAST;
            foreach (DragBuilderPart dbp in GetComponentsInChildren<DragBuilderPart>())
            {
                dbp.colliderToRaycastIgnore();
            }

            return true;
        }

        public DragBuilder()
        {
        }

        public override void colliderToRaycastIgnore()
        {
        }

        public override DragableObjectES2 GetES2Object()
        {
            return PickableItemsManager.GetES2Object(this);
        }

        /// <summary>
        /// Force is radius * 600 * forceModifier. Implode mirrors the origin through the body:
        /// explosion at 0 and body at 3 put the origin at 6, pushing the body toward 0. With
        /// byAngle, force applies only when the horizontal signed angle fits a range.
        /// </summary>
        public override void OnExplosion(ExplosionEffect exp, Collider hit)
        {
            enableRigid();
            float force = exp.radius * FORCE_MULTIPLIER * exp.forceModifier;

            Transform expTrans = exp.transform;
            if (!exp.byAngle)
            {
                rigid.AddExplosionForce(force, exp.implode ? expTrans.position + (rigid.transform.position - expTrans.position) * 2 : expTrans.position, exp.radius);
                return;
            }

            Vector3 itemPosition =  GetTransform().position;
            Vector3 explosionPosition = expTrans.position;
            Vector3 targetDir = itemPosition - explosionPosition;
            targetDir.y = 0f;
            Vector3 forward = expTrans.forward;
            // Signed angle around world up from the flattened explosion-to-body direction to the
            // explosion's forward, in -180..180.
            float angle = Vector3.SignedAngle(targetDir, forward, Vector3.up);
            ExplosionEffect.MinMax[] explosionMinMax = exp.explosionMinMax.ToArray();
            // Only the first matching explosion range pushes outward; an implosion range can still
            // apply after it.
            for (int i = 0; i < explosionMinMax.Length; i++)
            {
                ExplosionEffect.MinMax item = explosionMinMax[i];
                if (angle <= item.max && angle >= item.min)
                {
                    rigid.AddExplosionForce(force, expTrans.position, exp.radius);
                    break;
                }
            }

            ExplosionEffect.MinMax[] implosionMinMax = exp.implosionMinMax.ToArray();
            for (int i = 0; i < implosionMinMax.Length; i++)
            {
                ExplosionEffect.MinMax implosionItem = implosionMinMax[i];
                if (angle <= implosionItem.max && angle >= implosionItem.min)
                {
                    Vector3 animPos = expTrans.position + (rigid.transform.position - expTrans.position) * 2;
                    rigid.AddExplosionForce(force, animPos, exp.radius);
                    return;
                }
            }
        }

        IEnumerator loadEndEnumerator()
        {
            yield return null;
            Rigidbody.isKinematic = false;
        }
              
        /// <summary>
        /// Parents the piece one frame after it was spawned.
        /// </summary>
        IEnumerator loadEnumerator(Transform spawned)
        {
            yield return null;
            spawned.parent = GetTransform();
        }

        /// <summary>
        /// Does nothing unless useItemPickupSave is set; it removes before adding so each call
        /// re-registers this frame.
        /// </summary>
        public override void initSave()
        {
            if (!useItemPickupSave)
            {
                return;
            }
            PickableItemsManager.Remove(this);
            PickableItemsManager.Add(this);
        }

        public override void deinitSave()
        {
            if (useItemPickupSave)
            {
                PickableItemsManager.Remove(this);
            }
        }

        /// <summary>
        /// Restores parts from saved data. addedParts and socketNotSnap are read by socket index,
        /// so they must be at least sockets.Length long. Filled sockets get the placement and
        /// bookkeeping of OnSocketBuild without its events or completion. notSnap and the quest
        /// flag are restored too.
        /// </summary>
        public void OnLoad(DragBuilderES2_V20 DBES2)
        {
            notEnd = true;
            rigid.isKinematic = true;
            for (int i = 0; i < sockets.Length; i++)
            {
                DragBuilderSocket item = sockets[i];
                item.AddedPart = DBES2.addedParts[i];
                if (!item.AddedPart)
                {
                    item.Socket.notSnap = DBES2.socketNotSnap[i];
                    continue;
                }

                BuildingPiece BP = Instantiate(item.Socket.PieceOffsets[0].Piece);
                DragBuilderPart DBP = BP.GetComponent<DragBuilderPart>();
                Transform socketTransform = item.Socket.transform;
                Transform pieceTransform = BP.transform;
                DBP.socket = item.Socket;

                Socket.PieceOffset PO;
                item.Socket.GetPieceOffsetByName(BP.Name, out PO);

                pieceTransform.position = socketTransform.TransformVector(PO.PositionOffset) + socketTransform.position;
                pieceTransform.rotation = PO.RotationOffset * socketTransform.rotation;

                if (PO.ScaleOffset != Vector3.zero)
                {
                    pieceTransform.localScale = Vector3.Scale(socketTransform.localScale, PO.ScaleOffset);
                }

                if (GetTransform().localScale != Vector3.one && PO.ScaleOffset == Vector3.zero)
                {
                    pieceTransform.localScale = Vector3.one;
                }

                DBP.notInitSave = true;

                Destroy(BP.GetComponent<Rigidbody>());

                StartCoroutine(loadEnumerator(pieceTransform));
                progress++;
                DBP.deinitSave();
                DBP.disableExpCollider();
                addPartToNotDragCollider(DBP);
                // Hides the snap outline colliders of each restored socket.
                for (int j = 0; j < item.OutlineColliderOnSnap.Length; j++)
                {
                    item.OutlineColliderOnSnap[j].SetActive(false);
                }
                item.Socket.notSnap = DBES2.socketNotSnap[i];
            }

            StartCoroutine(loadEndEnumerator());

            ItemToAdd.QuestItem = DBES2.questItem;

            notEnd = false;
        }

        public override void OnRaycastEnd(PlayerEventHandler player)
        {
            base.OnRaycastEnd(player);
            DragBuilderSocket.UnOutlineSockets(GetSockets());
        }

        /// <summary>
        /// Sets the object size even in a vehicle and does not call the base method. Sockets are
        /// outlined when the held object is a DragBuilderPart. The crosshair shows the name, with "
        /// x 3" appended for a stack of 3.
        /// </summary>
        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {
            SetObjectSize();
            if (IsPlayerInVehicle)
            {
                return;
            }

            DragableObject dm = GameController.LocalPlayer.SelectedDragableObject.Get();
            if (dm != null)
            {
                DragBuilderPart dbp = dm.GetComponent<DragBuilderPart>();
                if (dbp != null)
                {
                    DragBuilderSocket.OutlineSockets(GetSockets(), dbp);
                }
            }

            GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
            GameController.Crossair.listOfMessages[0].SetText(ItemToAdd.TranslationName + (ItemToAdd.CurrentInStack > 1 ? " x " + ItemToAdd.CurrentInStack.ToString() : ""));
        }

        public override void OnRaycastUpdate(UltimateSurvival.PlayerEventHandler player, bool allowInteraction)
        {
            base.OnRaycastUpdate(player, allowInteraction);

            GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
        }

        /// <summary>
        /// Picks up the frame only when nothing is held, so pressing while carrying a part leaves
        /// the frame in place.
        /// </summary>
        public override void OnInteract(UltimateSurvival.PlayerEventHandler player)
        {
            if (IsPlayerInVehicle || blockInteraction)
            {
                return;
            }

            stopByProgress = false;

            ItemParentSaverOnInteract();

            if (GameController.LocalPlayer.SelectedDragableObject.Get() == null)
            {
                base.OnInteract(player);
            }
        }

        public override void OnInteractEnd(PlayerEventHandler player)
        {
            // Runs before the vehicle and block gate, so it happens on every release.
            ItemParentSaverOnInteract();

            if (IsPlayerInVehicle || blockInteraction)
            {
                return;
            }
            if (stopByProgress == true)
            {
                stopByProgress = false;
            }
            base.OnInteractEnd(player);
        }

        public override void OnInteractHold(PlayerEventHandler player)
        {
            if (IsPlayerInVehicle || blockInteraction)
            {
                return;
            }

            // Any attached part stops the hold from reaching the base and hides the progress
            // panel.
            if (progress > 0)
            {
                stopByProgress = true;
                MonoSingleton<ProgressPanel>.Instance.hide();
                return;
            }

            base.OnInteractHold(player);
        }

        #endregion ItemPickup

        /// <summary>
        /// Serializable so the completion event can be wired in the inspector.
        /// </summary>
        [Serializable]
        public class OnBuildComplete : UnityEvent
        {
        }
    }
}
