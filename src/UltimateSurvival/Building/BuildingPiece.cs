/*
 * Runs one buildable piece through its life: inspector settings for placement, grid, stability and
 * terrain protection, then preview, placement, construction and destruction. Init runs once and
 * caches the child renderers with their original materials, the non-ignored colliders and the
 * active sockets. SetState reads those caches to swap materials, toggle colliders and sockets,
 * write BuildingData records, raise GameEvents and hand the piece to the local player's
 * PlayerBuilder. Init must run before SetState, so SetState calls Start itself when needed. Death
 * handling spreads to finished child pieces and deletes their save records, and
 * v26AssignPiecestoSockets re-links loaded child pieces to this piece's sockets by matching their
 * pose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using Evlemex.OccupyMars.Building;
using Evlemex.OccupyMars.EnvironmentBlending;
using UltimateSurvivalMod;
using UltimateSurvival.OStuff;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.QuestSystem;
using Evlemex.OccupyMars.Tabletmanaging;
using Evlemex.OccupyMars.RemoteControlling;
using UnityEngine;
using UnityEngine.Events;
using Evlemex.OccupyMars.SaveSystem;
using Evlemex.OccupyMars.Utils.Keys;

namespace UltimateSurvival.Building
{
    public class BuildingPiece : MonoBehaviour, IObjectInterior
    {
        /// <summary>
        /// Whether to adjust the piece position when building.
        /// </summary>
        [SerializeField] public bool buildOnGrid;

        /// <summary>
        /// If this gameobject was a manager with sizes option.
        /// </summary>
        [SerializeField] protected GridSizes gridSizes;

        /// <summary>
        /// IF all options are GRID setup
        /// </summary>
        [SerializeField] public bool buildOnGridIfOptionAllGridEnabled;

        /// <summary>
        /// Turn off automaticli after build
        /// </summary>
        [SerializeField] public bool disableBuildModeAfterBuild;

        [SerializeField] public bool buildAlwaysInside;

        [SerializeField] public bool buildAlwaysOutside;

        /// <summary>
        /// Read only in the Placed branch of SetState: when there is no BuildStepByStep, a true
        /// value makes the piece go to PlayerBuilder right away and jump straight to Builded.
        /// </summary>
        [SerializeField] public bool createBuildingObj = true;

        /// <summary>
        /// The name of the piece (Wall, Floor, Stairs etc.)
        /// </summary>
        [SerializeField] public string m_PieceName;

        /// <summary>
        /// The pieces rotation axis.
        /// </summary>
        [SerializeField] protected Vector3 m_RotationAxis = Vector3.forward;

        /// <summary>
        /// Should invoke destroy building event
        /// </summary>
        [SerializeField] private bool shouldInvokeDestroyEvent = true;

        /// <summary>
        /// Passed to SaveIDManager.GetID in InitID unless save data is loading. Its string form
        /// seeds every IdDependable, and it keys the BuildingData records written on placement and
        /// deleted on death.
        /// </summary>
        [SerializeField] public int ID;

        /// <summary>
        /// Stored in the BuildingData record that SetState creates when the piece is placed, inside
        /// or outside.
        /// </summary>
        [SerializeField] public Color buildingColor;

        /// <summary>
        /// The required items to construct this piece.
        /// </summary>
        [SerializeField]
        protected RequiredItem[] m_RequiredItems;

        [SerializeField] protected int m_PieceBuildRange;

        /// <summary>
        /// Setup
        /// </summary>
        [Tooltip("Granice budynku")]
        [Header("Setup")]
        [SerializeField] private bool showBounds = false;
        /// <summary>
        /// Local-space box. GetBounds moves its center into world space but keeps its size as
        /// authored, so the result stays axis-aligned whatever the rotation.
        /// </summary>
        [SerializeField] private Bounds m_Bounds;

        [SerializeField] private bool showMultipleBounds = false;
        /// <summary>
        /// Extra local boxes read through getMultipleBounds. They are drawn in magenta only while
        /// showBounds is also on.
        /// </summary>
        [SerializeField] private List<Bounds> m_MultipleBoundsList = new List<Bounds>();

        /// <summary>
        /// The mesh that will be used when aligning this piece to others. 
        /// If null, it will try and find it in the children object of this piece.
        /// It will also set this prop at start if left empty.
        /// </summary>
        [Tooltip("If left empty, it will automatically get populated with the first MeshFilter found.")]
        [SerializeField] public MeshFilter m_MainMesh;

        /// <summary>
        /// The renderers on this piece. Will be used when showing previews
        /// etc.
        /// </summary>
        [SerializeField] protected List<Renderer> m_IgnoredRenderers;

        /// <summary>
        /// When true, Init skips making this piece's own colliders ignore each other.
        /// </summary>
        public bool isDragBuilder;

        [SerializeField] protected List<Collider> m_IgnoredColliders;
        /// <summary>
        /// Every collider under these objects, not only the listed objects themselves, is dropped
        /// from m_Colliders in Init. HasColliderInCollidersHierachy tests against the same
        /// hierarchies.
        /// </summary>
        [SerializeField] protected List<GameObject> m_IgnoredCollidersWithChildrens;

        /// <summary>
        /// Each entry gets an id derived from this piece's ID when CreateIDsForDependables runs.
        /// </summary>
        [SerializeField] private List<IdDependable> idDependables = new List<IdDependable>();

        /// <summary>
        /// Filled once in Init from sharedMaterials, before any preview material is applied.
        /// setDragBuilder uses it to put the original look back.
        /// </summary>
        protected Dictionary<Renderer, Material[]> m_InitialMaterials = new Dictionary<Renderer, Material[]>();

        /// <summary>
        /// Filled from the active child sockets at the end of Init. removeSocket can shrink it
        /// later.
        /// </summary>
        protected List<Socket> m_Sockets = new List<Socket>();
        /// <summary>
        /// The children's colliders minus the ignored ones. SetState toggles these, and HasCollider
        /// and HasSupport use them to tell this piece's own colliders from others.
        /// </summary>
        protected List<Collider> m_Colliders = new List<Collider>();
        /// <summary>
        /// The children's renderers minus m_IgnoredRenderers. Both SetMaterials overloads only
        /// touch these.
        /// </summary>
        protected List<Renderer> m_Renderers = new List<Renderer>();

        /// <summary>
        /// The initial PieceState. When set, the active materials
        /// will change.
        /// </summary>
        protected PieceState m_State;
        /// <summary>
        /// Set by SetState. In the Placed branch without a BuildStepByStep, it jumps straight to
        /// Builded when createBuildingObj is set.
        /// </summary>
        public PieceState State => m_State;

        /// <summary>
        /// The piece this one sits on. v26AssignPiecestoSockets sets it, DoAfterBuild and OnDestroy
        /// use it for interior registration, and SetState passes it when recording an inside
        /// placement.
        /// </summary>
        public BuildingPiece AttachedOn { get; set; }
        public string Name => m_PieceName;
        public RequiredItem[] RequiredItems => m_RequiredItems;
        public int BuildingRange => m_PieceBuildRange;
        public Vector3 RotationAxis => m_RotationAxis;

        /// <summary>
        /// Placing
        /// </summary>
        [Header("Placing")]
        [SerializeField] protected BuildingSpace m_NeededSpace;
        /// <summary>
        /// Returns wheither this piece can be placed on solid ground or if it can go under terrain.
        /// </summary>
        public bool placeOnlyOnTerrain = true;
        public bool placeOnlyWhenHit = true;
        [SerializeField] protected BuildingSpace[] m_SpacesToOccupy;
        [SerializeField] protected bool m_RequiresSockets;
        [SerializeField] protected bool checkPositionInsteadOfAngleFromSocket;
        [SerializeField] protected float m_OutOfGroundHeight;

        [SerializeField] protected float m_MaxOutOfGroundHeight;
        [SerializeField] protected Vector3 m_PivotDifference = new Vector3(0, 0, 0);

        [SerializeField] protected Vector2 m_MaxOutOfGroundHeightXZTransition = new Vector2(0, 0);
        [SerializeField] protected float m_MaxOutOfGroundHeightYTransition;
        [SerializeField] protected List<OutOfGroundMax> outOfGroundMaxList = new List<OutOfGroundMax>();
        [SerializeField] protected bool m_AllowUnderTerrainMovement;
        [Tooltip("Objects that are turned on only during placement and then removed")]
        [SerializeField] protected List<GameObject> AditionalPlacingObjects;
        [Tooltip("Objects that are turned off during placement and then enabled")]
        [SerializeField] protected List<GameObject> EnableafterBuildedObjects;

        public float OutOfGroundHeight => m_OutOfGroundHeight;

        public float MaxOutOfGroundHeight => m_MaxOutOfGroundHeight;
        public Vector3 PivotDifference => m_PivotDifference;
        public Vector2 MaxOutOfGroundHeightXZTransition => m_MaxOutOfGroundHeightXZTransition;
        public float MaxOutOfGroundHeightYTransition => m_MaxOutOfGroundHeightYTransition;
        public List<OutOfGroundMax> OutOfGroundMaxList => outOfGroundMaxList;
        public BuildingSpace NeededSpace => m_NeededSpace;
        public BuildingSpace[] SpacesToOccupy => m_SpacesToOccupy;
        public bool AllowUnderTerrainMovement => m_AllowUnderTerrainMovement;
        public bool RequiresSockets => m_RequiresSockets;
        public bool CheckPositionInsteadOfAngleFromSocket => checkPositionInsteadOfAngleFromSocket;

        /// <summary>
        /// Stability
        /// </summary>
        [Header("Stability")]
        [SerializeField] protected bool m_CheckStability = true;
        [Space]
        [SerializeField] protected LayerMask m_StabilityCheckMask;
        [SerializeField] protected bool m_ShowStabilityBox = false;
        /// <summary>
        /// Local box that HasSupport overlaps, drawn red in the editor when m_ShowStabilityBox is
        /// on.
        /// </summary>
        [SerializeField] protected Bounds m_StabilityBox;

        /// <summary>
        /// Terrain Protection
        /// </summary>
        [Header("Terrain Protection")]
        [SerializeField] protected bool m_EnableTP;
        /// <summary>
        /// Terrain Protection
        /// </summary>
        [Tooltip("przy kontakcie z terenem niżej nie zejdzie")]
        [SerializeField] private bool showTP = false;
        /// <summary>
        /// Local box tested against the MAPMAGIC layer by IsBlockedByTerrain, and only when
        /// m_EnableTP is set. It is drawn yellow.
        /// </summary>
        [SerializeField] private Bounds m_TPBox;

        [SerializeField] private bool showMultipleTP = false;
        /// <summary>
        /// Extra terrain-protection boxes. Any one of them overlapping terrain is enough to block
        /// the piece.
        /// </summary>
        [SerializeField] private List<Bounds> multipleTPList = new List<Bounds>();

        /// <summary>
        /// Sound And Effects
        /// </summary>
        [Header("Sound And Effects")]
        [SerializeField] protected SoundPlayer m_BuildAudio;
        [SerializeField] protected GameObject m_PlacementFX;
        /// <summary>
        /// Optional. Every use is guarded by a null check except in DoAfterBuild and OnDestroy,
        /// where AttachedOn's parameters are used directly.
        /// </summary>
        [SerializeField] public PieceParameters pieceParameters;

        public SoundPlayer BuildAudio => m_BuildAudio;
        public GameObject PlacementFX => m_PlacementFX;

        /// <summary>
        /// Preview
        /// </summary>
        [Header("Preview")]
        [SerializeField] protected Material m_PreviewMat;

        /// <summary>
        /// Example: position (5,0,0), center (0,1,2), a 90° turn about Y and unit scale.
        /// TransformVector gives (2,1,0), so the world center is (7,1,0) and the size stays as
        /// authored.
        /// </summary>
        public Bounds GetBounds()
        {
            return new Bounds(transform.position + transform.TransformVector(m_Bounds.center), m_Bounds.size);
        }

        /// <summary>
        /// The index must be valid for m_MultipleBoundsList, otherwise the list indexer throws.
        /// </summary>
        public Bounds getMultipleBounds(int index)
        {
            return new Bounds(transform.position + transform.TransformVector(m_MultipleBoundsList[index].center), m_MultipleBoundsList[index].size);
        }

        public List<Bounds> MultipleBoundsList => m_MultipleBoundsList;
        public List<Renderer> Renderers => m_Renderers;
        public MeshFilter MainMesh => m_MainMesh;
        public List<Socket> Sockets => m_Sockets;

        /// <summary>
        /// Guards Init so the caches are built once. Dictionary.Add in Init would throw if it ran
        /// twice.
        /// </summary>
        protected bool m_Initialized = false;
        public bool Initialized => m_Initialized;
        public GameObject prefabToSwapBuild;

        /// <summary>
        /// Looks only at the first room of the room handler. Returns null when there are no
        /// pieceParameters or that first slot is null.
        /// </summary>
        public BuildingHolder GetBuilding()
        {
            if (pieceParameters && pieceParameters.RoomHandler.Rooms[0] != null)
            {
                return pieceParameters.RoomHandler.Rooms[0].Building;
            }

            return null;
        }

        public delegate void BuildingEvent(float Time, Transform building);
        /// <summary>
        /// Static, so one subscriber hears about every piece. onPieceDeathBase raises it with 5f
        /// and the dying piece's transform.
        /// </summary>
        public static event BuildingEvent OnBuildingDestroy;

        /// <summary>
        /// Serializable UnityEvent subclass so the handler can be wired in the inspector with a
        /// BuildingPiece argument.
        /// </summary>
        [System.Serializable]
        public class OnInsideDeathEvent : UnityEvent<BuildingPiece>
        {

        }

        /// <summary>
        /// Invoked on a parent piece by onPieceDeath when one of its direct child pieces dies.
        /// </summary>
        [SerializeField]
        public OnInsideDeathEvent DoOnInsideDeath;

        /// <summary>
        /// When true, SetState skips the GameEvents statistics calls. In the Builded path it
        /// instead notifies the active Build missions directly, if checkConstructionMission is also
        /// true.
        /// </summary>
        [HideInInspector]
        public bool notAddToStatisctics = false;

        [SerializeField]
        protected RemoteRangeBuilding remoteRangeBuilding;

        /// <summary>
        /// Only matters together with notAddToStatisctics. Clearing it stops the direct mission
        /// notification in SetState.
        /// </summary>
        private bool checkConstructionMission = true;

        public bool CheckConstructionMission { get { return checkConstructionMission; } set { checkConstructionMission = value; } }

        public RemoteRangeBuilding RemoteRangeBuilding
        {
            get
            {
                return remoteRangeBuilding;
            }
        }

        public GridSizes GridSizes { get => gridSizes; private set => gridSizes = value; }

        /// <summary>
        /// When true and AttachedOn is set, DoAfterBuild registers this piece as an interior object
        /// of AttachedOn's pieceParameters, and OnDestroy unregisters it.
        /// </summary>
        [SerializeField]
        private bool interiorBuilding = false;
        [HideInInspector]
        public bool setNewObjectNotDestroyable = false;

        /// <summary>
        /// Set through AssignInteriorsToChange. OnDestroy takes this piece out of its
        /// InteriorsTaken collection.
        /// </summary>
        protected InteriorsToChange interiorsToChange;

        [Header("Airlock")]
        public AirlockBase airlock;

        /// <summary>
        /// Only shrinks the cached list. The socket object itself is untouched.
        /// </summary>
        public void removeSocket(Socket toRemove)
        {
            m_Sockets.Remove(toRemove);
        }

        /// <summary>
        /// This and printSocket are inspector context-menu helpers that only write to the log.
        /// </summary>
        [ContextMenu("attached")]
        public void checkAttach()
        {
            Debug.Log(AttachedOn);
        }

        [ContextMenu("socked")]
        public void printSocket()
        {
            for (int i = 0; i < Sockets.Count; i++)
            {
                Debug.Log(Sockets[i].name);
            }
        }


        /// <summary>
        /// Runs before Start, so the death and build-complete handlers are in place before any
        /// SetState call. The death listener is a lambda, so RemoveListener(onPieceDeath) would not
        /// detach it.
        /// </summary>
        private void Awake()
        {
            var eventHandler = GetComponent<EntityEventHandler>();
            if (eventHandler)
            {
                eventHandler.Death.AddListener(
                    () => onPieceDeath()
                );
            }

            BuildStepByStep buildStep;
            if (TryGetComponent(out buildStep))
            {
                // A step-by-step build ends in DoAfterBuild, which finishes the state change begun
                // by ObjectWasPlaced in SetState.
                buildStep.OnBuildComplete += DoAfterBuild;
            }
        }

        /// <summary>
        /// Same main-mesh fallback as Init, usable without running the rest of Init.
        /// </summary>
        public void Recap()
        {
            if (m_MainMesh == null)
            {
                m_MainMesh = GetComponentInChildren<MeshFilter>();
            }
        }

        /// <summary>
        /// SetState(Builded) comes first. Outside loading it marks the piece built, raises the
        /// finish events and calls BuildPiece, and only then are the placement helpers hidden and
        /// the post-build objects shown.
        /// </summary>
        public void DoAfterBuild()
        {
            SetState(PieceState.Builded);
            if (pieceParameters)
            {
                pieceParameters.RoomHandler.disableLockEnd();
            }

            foreach (GameObject go in AditionalPlacingObjects)
            {
                go.gameObject.SetActive(false);
            }

            foreach (GameObject go in EnableafterBuildedObjects)
            {
                go.gameObject.SetActive(true);
            }

            // AttachedOn.pieceParameters is used without a null check, so pieces hosting interior
            // objects need pieceParameters.
            if (AttachedOn != null && interiorBuilding)
            {
                AttachedOn.pieceParameters.AddInteriorObject(this);
            }
            if (pieceParameters)
            {
                pieceParameters.doAfterBuild();
            }
        }

        /// <summary>
        /// Safe to call more than once, because Init returns early once m_Initialized is set.
        /// </summary>
        public virtual void Start()
        {
            Init();
        }

        /// <summary>
        /// No new ID is requested while save data is loading, and nothing happens without a
        /// GameControllerSecond instance. Dependables get their IDs only after GetID has run.
        /// </summary>
        protected virtual void InitID()
        {
            if (DataManager.isLoadData) return;
            if (GameControllerSecond.Instance)
            {
                var controller = GameControllerSecond.Instance;
                controller.SaveIDManager.GetID(this);
                CreateIDsForDependables();
            }
        }

        protected virtual void Init()
        {
            if (m_Initialized) return; // Prevent duplicates

            // Runs before the caches are built, so ID is settled first.
            InitID();
            // Assing main mesh if empty
            if (m_MainMesh == null)
            {
                m_MainMesh = GetComponentInChildren<MeshFilter>();
            }

            // Populate renderers list based on the ones we don't ignore
            GetComponentsInChildren(m_Renderers);
            m_Renderers.RemoveAll(r => m_IgnoredRenderers.Contains(r));

            // Cache their materials
            for (int i = 0; i < m_Renderers.Count; i++)
            {
                // Captures the shared materials, not per-renderer instances, so the originals stay
                // as they are when previews swap in instanced materials.
                m_InitialMaterials.Add(m_Renderers[i], m_Renderers[i].sharedMaterials);
            }

            // Grab colliders while excluding ignored colliders, affected by layermask
            GetComponentsInChildren<Collider>(false, m_Colliders);
            m_Colliders.RemoveAll(col => m_IgnoredColliders.Contains(col));
            // For each remaining collider this rebuilds the collider list of every ignored
            // hierarchy, so the cost grows with colliders times hierarchies times their children.
            m_Colliders.RemoveAll(col =>
            {
                for (int i = 0; i < m_IgnoredCollidersWithChildrens.Count; i++)
                {
                    List<Collider> cols = new List<Collider>();
                    cols.AddRange(m_IgnoredCollidersWithChildrens[i].GetComponentsInChildren<Collider>());
                    if (cols.Contains(col)) return true;
                }
                return false;
            });
            // Each ordered pair of distinct colliders in the piece is passed to IgnoreCollision.
            // With 3 colliders that is 6 calls, every pair twice, so the piece's own colliders
            // never collide with each other.
            if (!isDragBuilder)
            {
                // Ignore the collision between the player and the pieces
                for (int i = 0; i < m_Colliders.Count; i++)
                {
                    for (int j = 0; j < m_Colliders.Count; j++)
                    {
                        if (m_Colliders[i] != m_Colliders[j])
                        {
                            Physics.IgnoreCollision(m_Colliders[i], m_Colliders[j]);
                        }
                    }
                }
            }

            // Get sockets
            m_Sockets.AddRange(GetComponentsInChildren<Socket>(false));

            // Set only after every cache is filled. SetState checks this flag to decide whether to
            // run Start first.
            m_Initialized = true;
        }

        /// <summary>
        /// Reads ID as it stands, so call it only after ID has been assigned.
        /// </summary>
        public void CreateIDsForDependables()
        {
            foreach (var dependable in idDependables)
            {
                dependable.CreateIdFromExisted(ID.ToString());
            }
        }

        /// <summary>
        /// Turns the piece back into loose parts: restores the original materials, re-enables
        /// colliders, sockets and placement objects, hides the post-build objects, frees the
        /// children as physics objects, then destroys the piece itself.
        /// </summary>
        public void setDragBuilder()
        {
            SetMaterials(m_InitialMaterials);

            foreach (var col in m_Colliders)
            {
                col.enabled = true;
            }

            foreach (var socket in m_Sockets)
            {
                socket.gameObject.SetActive(true);
            }

            foreach (GameObject go in AditionalPlacingObjects)
            {
                go.gameObject.SetActive(true);
            }

            foreach (GameObject go in EnableafterBuildedObjects)
            {
                go.gameObject.SetActive(false);
            }

            // Goes backwards because setting parent to null removes the child from transform's
            // list. A forward index would skip every other child.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                var child = transform.GetChild(i);
                Rigidbody body = child.GetComponent<Rigidbody>();

                if (body)
                {
                    body.isKinematic = false;
                }

                DragableObject drag = child.GetComponent<DragableObject>();
                if (drag)
                {
                    // Dragable children restart their rigidbody handling and saving once they are
                    // detached.
                    drag.startRigidCor();
                    drag.initSave();
                }

                child.parent = null;
            }

            // Unity destroys the object at the end of the frame, after the children above have
            // already been unparented.
            Destroy(gameObject);
            return;
        }

		/// <summary>
		/// Sets the PieceState of this piece and changes its materials accordingly.
		/// </summary>
		/// <param name="state"></param>
		public virtual void SetState(PieceState state, bool buildedInside = false, bool fromTutorial = false)
        {
            // Covers calls that arrive before Start, so the renderer, collider and socket caches
            // exist.
            if (!m_Initialized) Start();
            // Preview hides the piece's physical presence: preview material, colliders and sockets
            // off, placement helpers on.
            if (state == PieceState.Preview)
            {
                SetMaterials(m_PreviewMat);
                foreach (Collider col in m_Colliders)
                {
                    // A destroyed collider left in the cache is logged, not dereferenced.
                    if (col)
                        col.enabled = false;
                    else
                        Debug.LogError("A collider was found null in the collider list!", this);
                }

                foreach (Socket socket in m_Sockets)
                {
                    socket.gameObject.SetActive(false);
                }

                foreach (GameObject go in AditionalPlacingObjects)
                {
                    go.gameObject.SetActive(true);
                }

            }
            else if (state == PieceState.Placed)
            {
                // Chooses between an outdoor BuildingData record and one tied to AttachedOn as the
                // host.
                if (!buildedInside)
                {
                    BuildingData.CreateData(ID, transform, buildingColor);
                }
                else
                {
                    BuildingData.CreateDataInside(ID, transform, AttachedOn, buildingColor);
                }

                foreach (Collider col in m_Colliders)
                {
                    if (col)
                        col.enabled = true;
                }

                foreach (Socket socket in m_Sockets)
                {
                    socket.gameObject.SetActive(true);
                }

                // The construction-start statistic is skipped while save data is loading, so
                // loaded pieces are not counted again.
                if (!DataManager.isLoadData)
                {
                    if (!notAddToStatisctics)
                    {
                        MonoSingleton<GameEvents>.Instance.CallOnBuildingStartConstructing(Name);
                    }
                }

                foreach (GameObject go in AditionalPlacingObjects)
                {
                    go.gameObject.SetActive(false);
                }
                BuildStepByStep buildStep;
                // With a BuildStepByStep, placing only starts construction and the state ends as
                // Placed. Completion later arrives through DoAfterBuild.
                if (TryGetComponent(out buildStep))
                {
                    buildStep.ObjectWasPlaced();
                }
                else if(createBuildingObj)
                {
                    //saving process
                    if (!DataManager.isLoadData)
                    {
                        // Assumes a local player with a PlayerBuilder. BuildPiece is skipped
                        // during loading, but the state still becomes Builded.
                        var localPlayer = GameController.LocalPlayer;
                        var playerBuildier = localPlayer.GetComponent<PlayerBuilder>();
                        playerBuildier.m_BuildingHelpers.BuildPiece(this) ;
                    }
                    m_State = PieceState.Builded;
                    return;
                }
            }
            else
            {
                // Reached for any state other than Preview or Placed. While loading, or when
                // fromTutorial is set, it just records the state at the end of the method.
                if (!DataManager.isLoadData && !fromTutorial)
                {
                    // Set before the events fire, so listeners already see the piece as built.
                    m_State = PieceState.Builded;

                    if (this.notAddToStatisctics && this.checkConstructionMission)
                    {
                        var questManager = QuestController.Instance;
                        if (questManager)
                        {
                            // Iterates over a copied array, so the loop still works if mission
                            // handlers change activeMissions.
                            Mission[] missions = new List<Mission>(questManager.activeMissions).ToArray();
                            foreach (Mission miss in missions)
                            {
                                if (miss.completionType == WayOfCompletion.Build)
                                {
                                    miss.OnBuildingFinish(this.Name);
                                }
                            }
                        }
                    }

                    if (!notAddToStatisctics)
                    {
                        MonoSingleton<GameEvents>.Instance.CallOnBuildingFinished(Name);

                        // Socket-mounted pieces report the host they were built inside. The
                        // parent's own BuildingPiece is tried first, then the nearest one further
                        // up.
                        if (RequiresSockets && transform.parent)
                        {
                            var building = transform.parent.GetComponent<BuildingPiece>();
                            if (building == null)
                            {
                                building = transform.parent.GetComponentInParent<BuildingPiece>();
                            }

                            if (building)
                            {
                                MonoSingleton<GameEvents>.Instance.CallOnBuildedInside(building.Name, Name);
                            }
                        }

                        // An extra rover statistic is raised when the crane manipulation reports
                        // it can be used at the moment the piece finishes.
                        if (CrainManipulation.Instance.CanUse)
                        {
                            MonoSingleton<GameEvents>.Instance.CallOnBuildingFinishedByRover(Name);
                        }
                    }

                    var localPlayer = GameController.LocalPlayer;

                    var playerBuildier = localPlayer.GetComponent<PlayerBuilder>();
                    playerBuildier.m_BuildingHelpers.BuildPiece(this);
                    // Returns before the final assignment, which would otherwise overwrite the
                    // Builded state set above.
                    return;
                }
            }

            // Reached for Preview, for Placed with a BuildStepByStep or with createBuildingObj
            // off, and for other states during loading or from the tutorial.
            m_State = state;
        }


        /// <summary>
        /// Kills this piece by sending a negative-infinity health change through its
        /// EntityEventHandler. OnDestroy removes it as a listener from AttachedOn's death event.
        /// </summary>
        protected void On_SocketDeath()
        {
            if (gameObject != null)
            {
                var eventHandler = GetComponent<EntityEventHandler>();
                eventHandler.ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(float.NegativeInfinity, null, Vector3.zero, Vector3.zero, 0f),
                    eventHandler.damageType, true
                );
            }
        }

        /// <summary>
        /// Undoes the registrations made elsewhere: interiors bookkeeping, interior-object
        /// registration on the host, and the socket-death listener on AttachedOn.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (interiorsToChange)
            {
                interiorsToChange.InteriorsTaken.Remove(this);
            }

            if (AttachedOn != null)
            {
                if (interiorBuilding)
                {
                    AttachedOn.pieceParameters.RemoveInteriorObject(this);
                }
                AttachedOn.GetComponent<EntityEventHandler>().Death.RemoveListener(On_SocketDeath);
            }
        }

        /// <summary>
        /// Sets all materials on this piece to the specified one.
        /// </summary>
        /// <param name="material"></param>
        protected void SetMaterials(Material material)
        {
            // Reading materials returns per-renderer instances. The whole array is assigned back,
            // because editing the returned copy alone has no effect.
            for (int i = 0; i < m_Renderers.Count; i++)
            {
                Material[] mats = m_Renderers[i].materials;

                for (int j = 0; j < mats.Length; j++)
                {
                    mats[j] = material;
                }

                m_Renderers[i].materials = mats;
            }
        }

        /// <summary>
        /// Each renderer must be a key in the dictionary, and its cached array must be at least as
        /// long as its current array, or the lookup throws.
        /// </summary>
        protected void SetMaterials(Dictionary<Renderer, Material[]> materials)
        {
            for (int i = 0; i < m_Renderers.Count; i++)
            {
                Material[] mats = m_Renderers[i].materials;

                for (int j = 0; j < mats.Length; j++)
                {
                    mats[j] = materials[m_Renderers[i]][j];
                }

                m_Renderers[i].materials = mats;
            }
        }

        /// <summary>
        /// Checks if any collider intersects the one on this BuildingPiece.
        /// </summary>
        /// <returns></returns>
        public bool IsBlockedByTerrain()
        {
            // With terrain protection off, the piece is never reported as blocked.
            if (!m_EnableTP)
                return false;

            if (IsBlockedByTerrain(m_TPBox))
            {
                return true;
            }

            for (int i = 0; i < multipleTPList.Count; i++)
            {
                if (IsBlockedByTerrain(multipleTPList[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses extents, meaning half-size, as OverlapBox expects, and tests only the MAPMAGIC
        /// layer while ignoring triggers. Hits go into the shared OverlapCast buffer, so the count
        /// is capped by that buffer's length.
        /// </summary>
        protected bool IsBlockedByTerrain(Bounds bound)
        {
            if (Physics.OverlapBoxNonAlloc(transform.position + transform.TransformVector(bound.center), bound.extents, GameControllerSecond.MemoryBuffer.OverlapCast, transform.rotation, 1 << Values.LayerValue.MAPMAGIC, QueryTriggerInteraction.Ignore) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares references against the cached colliders only, so ignored colliders return
        /// false.
        /// </summary>
        public bool HasCollider(Collider col)
        {
            for (int i = 0; i < m_Colliders.Count; i++)
            {
                if (m_Colliders[i] == col)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// IsChildOf is also true for the hierarchy root itself. A null collider returns false.
        /// </summary>
        public bool HasColliderInCollidersHierachy(Collider col)
        {
            for (int i = 0; i < m_IgnoredCollidersWithChildrens.Count; i++)
            {
                if (col != null && col.transform.IsChildOf(m_IgnoredCollidersWithChildrens[i].transform))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Succeeds on the first non-trigger hit in the stability box that is not one of this
        /// piece's own colliders, and returns that hit. It reads the shared OverlapCast buffer, so
        /// consume the result before the next overlap query.
        /// </summary>
        public bool HasSupport(out Collider collider)
        {
            int count = Physics.OverlapBoxNonAlloc(
                transform.position + transform.TransformVector(m_StabilityBox.center), m_StabilityBox.extents, GameControllerSecond.MemoryBuffer.OverlapCast,
                        transform.rotation, m_StabilityCheckMask
                    );
            for (int i = 0; i < count; i++)
            {
                if (!GameControllerSecond.MemoryBuffer.OverlapCast[i].isTrigger && !HasCollider(GameControllerSecond.MemoryBuffer.OverlapCast[i]))
                {
                    collider = GameControllerSecond.MemoryBuffer.OverlapCast[i];
                    return true;
                }
            }
            collider = null;
            return false;
        }

        /// <summary>
        /// Each box is drawn as a unit cube scaled and rotated by the matrix. The matrix is
        /// restored at the end so later gizmo code is unaffected.
        /// </summary>
        protected void OnDrawGizmosSelected()
        {
            Matrix4x4 oldMatrix = Gizmos.matrix;

            Gizmos.color = Color.blue;
            if (showBounds)
            {
                Gizmos.matrix = Matrix4x4.TRS(transform.position + transform.TransformVector(m_Bounds.center), transform.rotation, m_Bounds.size);
                Gizmos.DrawWireCube(Vector3.zero, Vector3.one);

                Gizmos.color = Color.magenta;
                if (showMultipleBounds)
                {
                    for (int i = 0; i < m_MultipleBoundsList.Count; i++)
                    {
                        Gizmos.matrix = Matrix4x4.TRS(transform.position + transform.TransformVector(m_MultipleBoundsList[i].center), transform.rotation, m_MultipleBoundsList[i].size);
                        Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
                    }
                }

            }

            Gizmos.color = Color.yellow;
            if (showTP)
            {
                Gizmos.matrix = Matrix4x4.TRS(transform.position + transform.TransformVector(m_TPBox.center), transform.rotation, m_TPBox.size);
                Gizmos.DrawWireCube(Vector3.zero, Vector3.one);

                // Orange, for the additional terrain-protection boxes.
                Gizmos.color = new Color(1.0f, 0.64f, 0.0f);
                if (showMultipleTP)
                {
                    for (int i = 0; i < multipleTPList.Count; i++)
                    {
                        Gizmos.matrix = Matrix4x4.TRS(transform.position + transform.TransformVector(multipleTPList[i].center), transform.rotation, multipleTPList[i].size);
                        Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
                    }
                }

            }


            Gizmos.color = Color.red;
            if (m_ShowStabilityBox)
            {
                Gizmos.matrix = Matrix4x4.TRS(transform.position + transform.TransformVector(m_StabilityBox.center), transform.rotation, m_StabilityBox.size);
                Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
            }

            Gizmos.matrix = oldMatrix;
        }

        /// <summary>
        /// Raises this piece's destroy events, then treats every descendant piece, including
        /// inactive ones. Fully built ones that still have health inherit this piece's damage type
        /// and last explosion, drop to zero health without an update, and fire their own death.
        /// Every descendant that is not a BuildingPanel has its inside record deleted. Finally the
        /// piece's own record is removed, as an inside record when the direct parent is a piece,
        /// and as a top-level record otherwise.
        /// </summary>
        public void onPieceDeath()
        {
            onPieceDeathBase();
            BuildingPiece[] allPiecesNotParent = GetComponentsInChildren<BuildingPiece>(true);

            foreach (var piece in allPiecesNotParent)
            {
                if (piece != this)
                {
                    var constr = piece.GetComponent<BuildStepByStep>() ;
                    // Only descendants whose progress has reached the maximum are killed here.
                    // Unfinished ones only lose their record below.
                    if (constr && constr.Progres>=constr.CompletMax)
                    {
                        var vital = constr.GetComponent<UnitVitals>();
                        if (vital.Entity.Health.Get() != 0)
                        {
                            var vitals = GetComponent<UnitVitals>();
                            vital.Entity.damageType = vitals.Entity.damageType;
                            vital.Entity.Health.SetAndDontUpdate(0);
                            vital.lastExplosion = vitals.lastExplosion;
                            constr.GetComponent<BuildingPiece>().onPieceDeathBase();
                            constr.GetComponent<EntityDeathHandler>().DoOnDeath.Invoke();
                        }
                    }

                    var panel = piece.GetComponent<BuildingPanel>() ;
                    if (!panel)
                    {
                        BuildingData.DeleteDataInside(piece.ID, piece.transform, gameObject);

                    }
                }
            }

            // Only the immediate parent is checked. A piece nested deeper under a non-piece parent
            // is recorded as a top-level deletion.
            if (transform.parent != null)
            {
                var building = transform.parent.GetComponent<BuildingPiece>();
                if (building)
                {
                    BuildingData.DeleteDataInside(ID, transform, building.gameObject);
                    building.DoOnInsideDeath.Invoke(this);
                    return;
                }
            }

            BuildingData.DeleteData(ID, transform);
        }

        /// <summary>
        /// Fires the static destroy event and the destroyed statistic, unless
        /// shouldInvokeDestroyEvent is off.
        /// </summary>
        public void onPieceDeathBase()
        {
            if (shouldInvokeDestroyEvent)
            {
                OnBuildingDestroy?.Invoke(5f, transform);
                MonoSingleton<GameEvents>.Instance.CallOnBuildingDestroyed(Name);
            }
        }


        /// <summary>
        /// Enables or disables object
        /// </summary>
        /// <param name="activeState"></param>
        public void ChangeObjectState(bool activeState)
        {
            // Unity's null check returns early once the object has been destroyed.
            if (!gameObject) return;
            gameObject.SetActive(activeState);
        }

        public void AssignInteriorsToChange(InteriorsToChange interiorsToChange)
        {
            this.interiorsToChange = interiorsToChange;
        }

        /// <summary>
        /// Set before any work is done, so every call after the first does nothing.
        /// </summary>
        public bool v26AssignedPiecesToSockets { get; private set; }

        /// <summary>
        /// Two passes over this piece's save-system sockets. First, descendant pieces whose
        /// position and yaw match a socket's offset exactly are attached. Then each leftover piece
        /// goes to the nearest still-unclaimed socket that supports it.
        /// </summary>
        public void v26AssignPiecestoSockets()
        {
            if (v26AssignedPiecesToSockets) return;
            v26AssignedPiecesToSockets = true;
            BuildingPiece[] allPiecesNotParent = GetComponentsInChildren<BuildingPiece>();
            List<Socket> socketsInPiece = GetComponentsInChildren<Socket>().Where(x => x.UseSaveSystem).ToList();
            // Sockets not claimed in the first pass. Only these are offered to the second pass.
            List<Socket> socketsInPieceCopy = new List<Socket>(socketsInPiece);
            // Starts with every piece, this one included. Matched pieces are removed, and this
            // piece is skipped later.
            List<BuildingPiece> aloneBuildingPieces = allPiecesNotParent.ToList();
            foreach (var buildingPiece in allPiecesNotParent)
            {
                if (buildingPiece != this)
                {
                    foreach (var socket in socketsInPiece)
                    {
                        if (socket.GetPieceOffsetByName(buildingPiece.Name, out var offsets))
                        {
                            // Convert the euler angles to a 0-360 range that expresses every angle without
                            // repetitions
                            Vector3 socketAngles = socket.transform.eulerAngles + offsets.RotationOffsetEuler;
                            // The remainder keeps the sign of its input, so a negative offset can
                            // still give a negative angle here.
                            socketAngles = new Vector3(socketAngles.x % 360.0f, socketAngles.y % 360.0f, socketAngles.z % 360.0f);
                            float diff = Mathf.Abs(socketAngles.y - buildingPiece.transform.eulerAngles.y);
                            // Accepts a yaw difference within 5° either side, counting
                            // wrap-around. Socket 358 against piece 2 gives 356, which is
                            // accepted, while 10 against 20 gives 10 and is skipped.
                            if (diff > 5 && diff < 355) continue;
                            // The position must match the socket's offset point to within 0.01
                            // units.
                            if (Vector3.Distance(buildingPiece.transform.position, socket.transform.position + socket.transform.TransformVector(offsets.PositionOffset)) < 0.01f)
                            {
                                // We found the socket this piece was placed on
                                socket.howManyPieceIsPlaced++;
                                buildingPiece.AttachedOn = this;
                                socket.InvokeBuildingEvent(buildingPiece);
                                socketsInPieceCopy.Remove(socket);
                                aloneBuildingPieces.Remove(buildingPiece);
                                // Each piece takes at most one socket. The outer list is never
                                // pruned, so one socket can match several pieces and its count
                                // rises for each.
                                break;
                            }
                        }
                    }
                }
            }
            // Leftover pieces are matched by distance from their main mesh's world-space bounds
            // center to each free socket.
            foreach (var buildingPiece in aloneBuildingPieces)
            {
                if (buildingPiece != this)
                {
                    Socket closestSocketToAdd = null;
                    float minDistance = float.MaxValue;
                    foreach (var socket in socketsInPieceCopy)
                    {
                        // Pieces without a main mesh cannot be measured and are never attached in
                        // this pass.
                        if (buildingPiece.m_MainMesh == null)
                        {
                            continue;
                        }
                        var dist = Vector3.Distance(buildingPiece.m_MainMesh.transform.TransformPoint(buildingPiece.m_MainMesh.sharedMesh.bounds.center), socket.transform.position);
                        if (dist < minDistance && socket.SupportsPiece(buildingPiece))
                        {
                            closestSocketToAdd = socket;
                            minDistance = dist;
                        }
                    }

                    // A claimed socket leaves the free list, so each one takes at most one
                    // leftover piece. With no supporting socket, the piece stays unattached.
                    if (closestSocketToAdd != null)
                    {
                        closestSocketToAdd.howManyPieceIsPlaced++;
                        buildingPiece.AttachedOn = this;
                        closestSocketToAdd.InvokeBuildingEvent(buildingPiece);
                        socketsInPieceCopy.Remove(closestSocketToAdd);
                    }
                }
            }
        }

        /// <summary>
        /// Empty IObjectInterior members, so tablet show and hide have no effect on a piece.
        /// </summary>
        public void ManageOnTabletShow(Monitor2 monitor2)
        {

        }
        public void ManageOnTabletHide()
        {

        }

        #region OutOfGroundMax
        /// <summary>
        /// Serializable entry pairing a height with XZ and Y transition values. This class only
        /// exposes the entries through OutOfGroundMaxList.
        /// </summary>
        [Serializable]
        public class OutOfGroundMax
        {
            public float height;
            public Vector2 transitionXZ;
            public float transitionY;
        }
        #endregion
    }
}
