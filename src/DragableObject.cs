/*
 * Lets the local player pick up, carry and drop a physics item, then settles it on the ground and,
 * once it stops moving, links it to the building piece above it. OnInteract calls
 * baseMethodsOnIteract to prepare the player's drag state, the drag controller parameters and the
 * rigidbody, then waits for the pickup animation before StartDrag parents the object to the hand
 * anchor that SetObjectSize chose. Stopping the drag runs endDragFunc, which is registered as the
 * drag's stop callback. It calls Drop to restore physics, layers and player collisions, snap to
 * the ground when a snap mode is on, and restart the settle check. Many entry points act only when
 * the object is an ItemPickup or IDragCable, and the static cancellation token is shared by every
 * instance, so a new pickup cancels any pending one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.Tools.Detonating;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Events;
using Evlemex.OccupyMars.Utils.Keys;

public class DragableObject : InteractableObject, IObjectInterior
{
    /// <summary>
    /// Size class that picks the hand anchor and the drag animation. GetDragId returns its integer
    /// value (Small 1, Large 2) or -1 for NonSupported, and SetObjectSize can overwrite it from the
    /// collider.
    /// </summary>
    public enum AnimationSupport
    {
        NonSupported,
        Small,
        Large
    }

    public enum InteractionType
    {
        Pickable,
        DragBuilder,
        Tools,
        Cables
    }
    
    /// <summary>
    /// Read from DataManager.Instance.PickupsSnapMode. Off leaves a dropped item to physics,
    /// UnderPlayer snaps it below the player, and InFrontOfPlayer snaps it ahead when the path is
    /// clear.
    /// </summary>
    public enum SnapMode
    {
        Off, UnderPlayer, InFrontOfPlayer
    }
    /// <summary>
    /// Seconds Drop waits before restoring the cached child layers; until then the item sits on the
    /// Ignore Raycast layer.
    /// </summary>
    protected float delayBeforeLoadingLayer = 0.3f;
    
    
    /// <summary>
    /// These ranges and heights, with their FPP variants, are passed unchanged to
    /// DragableController.setParameters when a pickup starts.
    /// </summary>
    [Header("Dragable Object Section")]
    [Tooltip("Jak daleko od pozycji gracza w kierunku wzroku niesiony obiekt")]
    [SerializeField] public float dragRange = 0.95f;
    [SerializeField]
    [Tooltip("Na jakiej maksymalnej wysokości w osi Y może znajdować się obiekt")]
    public float liftHeight = 1.2f;
    [SerializeField]
    [Tooltip("Jak daleko od pozycji gracza w kierunku wzroku niesiony obiekt")]
    public float dragRangeFPP = 0.95f;
    [SerializeField]
    [Tooltip("Na jakiej maksymalnej wysokości w osi Y może znajdować się obiekt")]
    public float liftHeightFPP = 1.2f;
    [SerializeField] public bool autoRotate = true;
    /// <summary>
    /// When false, disableRigid and enableRigid leave isKinematic untouched. DisablePhysics clears
    /// it for snapped items.
    /// </summary>
    public bool rigidbodyPlay = true;
    [Tooltip("Jak sie odznaczy to gracz nie będzie mógl kopać itemu")]
    public bool collisionWithPlayer = true;
    /// <summary>
    /// Settle check timing in seconds. waitForChecking first waits beforeCheckingTime, then samples
    /// every checkingWaitingDuration until the item moves no more than minimumDifference between
    /// samples, and gives up after maxCheckingTime of sampling.
    /// </summary>
    float beforeCheckingTime = 5f;
    float checkingWaitingDuration = 1f;
    float minimumDifference = 0.5f;
    float maxCheckingTime = 20f;

    /// <summary>
    /// Colliders on active objects, collected once in Awake. Used to toggle them and to ignore
    /// player collisions when snapping.
    /// </summary>
    protected Collider[] colliders;

    [SerializeField] public float dragRangeOnX;
    [SerializeField] public float dragRangeOnXFPP;
    
    public int ID = 0;
    /// <summary>
    /// Both values are recorded in OnInteract at the moment the player starts the interaction.
    /// </summary>
    protected Vector3 playerPositionOnStartInteract;
    protected float startingTimeInteract;
    [Tooltip("IS NOT FIXED Y (False means Fixed)")]
    public bool fixedY;
    [Tooltip("DISABLE mouse holding to pick. Default: false; ")]
    public bool forceDisablePickable;
    public bool useFixedUpdate;
    /// <summary>
    /// When true, or when forceDisablePickable is set, Drop and disableRigid skip the initSave
    /// hook.
    /// </summary>
    public bool notInitSave;
    /// <summary>
    /// Found on this object or a parent in Awake. It may be null, so uses check it first.
    /// </summary>
    public Rigidbody rigid;
    public MeshFilter meshToDrag;
    public virtual void SetStartInteractionTimeAsCurrent()
    {
        startingTimeInteract = Time.time;
    }

    /// <summary>
    /// Set when a moving item touches MAPMAGIC terrain and a delayed disableRigid is pending.
    /// enableRigid clears it.
    /// </summary>
    protected bool disableByTerrain;

    /// <summary>
    /// -1 means the item is not attached to a building piece. Otherwise it holds the
    /// BuildingPiece.ID stored by AttachParent.
    /// </summary>
    int buildingConnectedId = -1;
    public int BuildingConnectedId
    {
        get => buildingConnectedId;
        set => buildingConnectedId = value;
    }

    [SerializeField] [Tooltip("Jeśli zaznaczone to po upuszczeniu przedmiot wisi w powietrzu")]
    bool disablePhysicsWhenDrop;
    [Tooltip("If true, object won't be dropped when building is destroyed")]
    public bool destroyWithBuilding;

    public UnityEvent DragStart;
    public UnityEvent DragStop;
    public UnityEvent OnDestroyed;

    /// <summary>
    /// Piece this item is parented to. DetachParent uses it to remove the item from that piece's
    /// interior list.
    /// </summary>
    private PieceParameters lastBuildingConnected;
    [SerializeField] private bool isAttachableToBuilding = true;
    public bool IsAttachableToBuilding => isAttachableToBuilding;

    /// <summary>
    /// Local position under the hand anchor, applied by MoveObjectForDrag together with
    /// dragRotation. SetObjectSize may compute both from the collider.
    /// </summary>
    [SerializeField] protected Vector3 dragPosition = Vector3.zero;
    [SerializeField] Vector3 dragRotation = Vector3.zero;
    /// <summary>
    /// Running settle-check coroutine, kept so WaitForCheckingOfMovement can restart it instead of
    /// running two.
    /// </summary>
    private Coroutine isChecking;
    protected InteriorsToChange interiorsToChange;

    public bool IsPicked { get; protected set; }
    /// <summary>
    /// True from the start of an animated pickup until Drop. It blocks a second animated pickup,
    /// keeps the settle check from giving up or attaching, and makes Drop take the animated restore
    /// path.
    /// </summary>
    public bool dragAnimationActive;
    /// <summary>
    /// Shared by all instances. Each OnInteract cancels the previous token, so only the latest
    /// pending drag start can fire.
    /// </summary>
    public static CancellationTokenSource dragCancellationToken;
    
    /// <summary>
    /// When set, or once parametersSet is true, SetObjectSize keeps the serialized size class, drag
    /// position and rotation instead of deriving them.
    /// </summary>
    [SerializeField] bool useCustomDragParameters;
    bool parametersSet;
    [SerializeField] AnimationSupport animationSupportType;
    [SerializeField] InteractionType interactionType;
    
    public bool IsLarge => animationSupportType == AnimationSupport.Large;
    /// <summary>
    /// Hand anchor from PlayerAnimatorController, chosen by SetObjectSize. Once it is set,
    /// SetObjectSize returns at once, and StartDrag parents the item to it.
    /// </summary>
    private Transform transformParent;
    public Vector3 DragPosition => dragPosition;
    public Vector3 DragRotation => dragRotation;
    public Collider DragCollider;

    public AnimationSupport AnimationSupportType => animationSupportType;

    public bool SupportsAnimation => animationSupportType != AnimationSupport.NonSupported;

    private int oldLayer;

    protected Rigidbody cachedRigidbody;
    /// <summary>
    /// Layer per child, captured by CacheLayers at pickup and reapplied by LoadCacheLayers after a
    /// drop.
    /// </summary>
    protected Dictionary<int, int> cachedLayers;
    protected Transform[] children;

    public static string enabledTag = "Plugable";
    public static string disabledTag = "Untagged";
    /// <summary>
    /// Shows the Grab prompt in crosshair message slot 0 for pickups and cables only. It shows
    /// nothing while a drag-builder part or a buildable is selected.
    /// </summary>
    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
    {
        if (this is ItemPickup || this is IDragCable)
        {
            if(GameController.DragableController.CurrentDragBuilderPart != null || GameController.LocalPlayer.SelectedBuildable.Get() != null)
                return;
            base.OnRaycastStart(player, true);
            GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
            GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Grab));
        }
    }

    /// <summary>
    /// Keeps the prompt colour in step with allowInteraction, under the same conditions as
    /// OnRaycastStart.
    /// </summary>
    public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
    {
        if (this is ItemPickup || this is IDragCable)
        {
            if(GameController.DragableController.CurrentDragBuilderPart != null || GameController.LocalPlayer.SelectedBuildable.Get() != null)
                return;
            base.OnRaycastUpdate(player, allowInteraction);
            GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
        }
    }

    /// <summary>
    /// Clears the prompt without the building check, so it is hidden even if building began while
    /// the item was targeted.
    /// </summary>
    public override void OnRaycastEnd(PlayerEventHandler player)
    {
        if (this is ItemPickup || this is IDragCable)
        {
            base.OnRaycastEnd(player);
            GameController.Crossair.listOfMessages[0].Toggle(false, false);
            GameController.Crossair.listOfMessages[0].SetText("");
        }
    }

    /// <summary>
    /// Null entries, which include destroyed colliders, are skipped.
    /// </summary>
    public void ToggleColliders(bool active)
    {
        foreach (var col in colliders)
        {
            if (col)
                col.enabled = active;
        }
    }
    
    /// <summary>
    /// Dynamite is never snapped. In either snap mode the rigidbody is made kinematic first. The
    /// return value tells whether the downward ray found ground.
    /// </summary>
    public bool SnapToTheGroundFromPlayerDrop()
    {
        if (TryGetComponent(out Dynamite dynamite)) return false;
        
        if (DataManager.Instance.PickupsSnapMode == SnapMode.UnderPlayer)
        {
            DisablePhysics();
            return SnapToTheGroundUnderPlayer();
        }

        if (DataManager.Instance.PickupsSnapMode == SnapMode.InFrontOfPlayer)
        {
            DisablePhysics();
            return SnapToGroundInFrontOfPlayer();
        }
        return false;
    }
    
    /// <summary>
    /// Ignores collisions between the player and each collider first, then snaps the item at the
    /// player's position.
    /// </summary>
    public bool SnapToTheGroundUnderPlayer(float xOffset = 0, float yOffset = 0, float zOffset = 0)
    {
        for (int i = 0; i < colliders.Length; i++)
        {
            if(colliders[i])
                Physics.IgnoreCollision(GameController.LocalPlayer.GetComponent<Collider>(), colliders[i]);
        }
        Vector3 position = GameController.LocalPlayer.transform.position;
        return SnapToGroundOnPosition(position, Vector3.zero, xOffset, yOffset, zOffset);
    }

    /// <summary>
    /// Casts from 0.2 m above the player's position along the player's forward for 0.7 m plus the
    /// controller radius; a radius of 0.5 gives a 1.2 m ray. Returns true only when nothing on the
    /// listed layers is hit.
    /// </summary>
    public static bool IsPossibleToSnapInFrontOfPlayer()
    {
        CharacterController characterController = GameController.LocalPlayer.transform.GetComponent<CharacterController>();
        var layerMask = new LayerMask ();
        Vector3 rayOrigin = characterController.transform.position + new Vector3 (0, 0.2f, 0);
        layerMask |= (1 << Values.LayerValue.DEFAULT);
        layerMask |= (1 << Values.LayerValue.SKALY);
        layerMask |= (1 << Values.LayerValue.BUILDINGS_OUTSIDES);
        layerMask |= (1 << Values.LayerValue.BUILDINGS_INTSIDES);
        layerMask |= (1 << Values.LayerValue.WHEELS_COLIDER_IGNORE);
        Physics.Raycast (rayOrigin, 
            characterController.transform.forward, 
            out RaycastHit hitInFront, 
            0.7f + characterController.radius,
            layerMask);
        return hitInFront.collider == null;
    }
    /// <summary>
    /// When the way ahead is blocked, the item snaps at the player's own position, with the ray
    /// origin shifted 0.5 along world Z and the zOffset argument dropped. Otherwise it snaps
    /// distanceFromPlayer ahead along the player's facing.
    /// </summary>
    public bool SnapToGroundInFrontOfPlayer(float distanceFromPlayer = 1f, float xOffset = 0, float yOffset = 0, float zOffset = 0)
    {
        var player = GameController.LocalPlayer.transform;
        if (!IsPossibleToSnapInFrontOfPlayer())
        {
            var position = player.position;
            return SnapToGroundOnPosition(position, Vector3.zero, xOffset, yOffset, 0.5f);
        }
        
        {
            var position = player.position + player.forward * distanceFromPlayer;
            return SnapToGroundOnPosition(position, Vector3.zero, xOffset, yOffset, zOffset);
        }
    }
            
    /// <summary>
    /// Type-specific tweaks run first. Plants lie at 90° on X and are raised by their box
    /// collider's world Z size, rocks start the ray one metre higher and 0.5 further on Z, and
    /// boards are raised 1 cm. The offsets move only the ray origin, never the final position
    /// directly.
    /// </summary>
    public bool SnapToGroundOnPosition(Vector3? newPosition = null, Vector3? newRotation = null, float xOffset = 0, float yOffset = 0, float zOffset = 0)
    {
        var player = GameController.LocalPlayer.transform;
        var heightOffset = 0f;

        if (this is PlantItemPickup)
        {
            newRotation = new Vector3(90,0,0);
            if(TryGetComponent(out BoxCollider boxCollider))
            {
                heightOffset = boxCollider.bounds.size.z;
            }
        }
        else if (this is PickableRock)
        {
            yOffset++;
            zOffset += 0.5f;
        }
        else if (this is ItemPickup itemPickup && itemPickup.ItemName.Contains("Board"))
        {
            heightOffset = 0.01f;
        }
        
        // With no newRotation the rotation is reset to identity.
        transform.rotation = Quaternion.Euler(newRotation ?? Vector3.zero);
    
        var terrainHit = false;

        LayerMask layerMask = new LayerMask();
        layerMask |= (1 << Values.LayerValue.DEFAULT);
        layerMask |= (1 << Values.LayerValue.BUILDINGS_OUTSIDES);
        layerMask |= (1 << Values.LayerValue.BUILDINGS_INTSIDES);
        layerMask |= 1 << Values.LayerValue.SKALY;
        layerMask |= 1 << Values.LayerValue.MAPMAGIC;
        layerMask |= 1 << Values.LayerValue.WHEELS_COLIDER_IGNORE;
        // The item is moved to the target first so the ray starts above that spot. The origin is
        // the position plus the offsets plus 1 m up, and the ray is cast 100 m down.
        if (newPosition != null)
            transform.position = newPosition.Value;
        Vector3 rayOrigin = transform.position + new Vector3 (xOffset, yOffset + 1, zOffset);
        if (Physics.Raycast (rayOrigin, Vector3.down, out RaycastHit hit, 100, layerMask)) {
            Vector3 newSetPosition = hit.point;
            // Hits on IgnoreSnapping objects, or ground more than 0.3 m above or below the player,
            // fall back to the player's position. For example, player y 10 and hit y 10.5 differ
            // by 0.5, so the item goes to the player's feet; heightOffset is still added.
            if (hit.collider.gameObject.TryGetComponent(out IgnoreSnapping _) || Math.Abs(newSetPosition.y - player.position.y) > 0.3f)
            {
                newSetPosition = player.transform.position;
            }
            newSetPosition.y += heightOffset;

            transform.position = newSetPosition;
            terrainHit = true;
        }
    
        if (!terrainHit)
            Debug.Log($"Couldn't snap {gameObject.name}");

        return terrainHit;
    }
    
    /// <summary>
    /// Applies the snap modes' physics state without moving the item. Off mode changes nothing;
    /// both other modes make the body kinematic, and UnderPlayer also ignores player collisions.
    /// </summary>
    public void ApplySnapPhysicsSettings()
    {
        if (DataManager.Instance.PickupsSnapMode == SnapMode.Off) return;
        DisablePhysics();
        if (DataManager.Instance.PickupsSnapMode == SnapMode.UnderPlayer)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i])
                    Physics.IgnoreCollision(GameController.LocalPlayer.GetComponent<Collider>(), colliders[i]);
            }
        }
    }

    /// <summary>
    /// Besides making the body kinematic, clearing rigidbodyPlay stops later enableRigid calls from
    /// switching it back to dynamic.
    /// </summary>
    public void DisablePhysics()
    {
        if (rigid != null)
        {
            rigid.isKinematic = true;
        }

        rigidbodyPlay = false;
        collisionWithPlayer = false;
    }

    /// <summary>
    /// While the animator is repicking, the drag animation is forced for this item if none is set
    /// (a pickup type below zero), and a repick is triggered. Interaction input stays blocked until
    /// StartDrag lifts the block 0.1 s after the drag starts.
    /// </summary>
    public override void OnInteract(PlayerEventHandler player)
    {
        if (this is ItemPickup || this is IDragCable)
        {
            baseMethodsOnIteract();
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 5, false);

            if (PlayerAnimatorController.Instance.IsRepicking)
            {
                if(PlayerAnimatorController.Instance.CurrentAnimatorPickupType < 0)
                    PlayerAnimatorController.Instance.ForceSetDragAnimationFor(this);
                PlayerAnimatorController.Instance.TriggerRepick();
            }

            startingTimeInteract = Time.time;
            playerPositionOnStartInteract = GameController.LocalPlayer.transform.position;
            if (!forceDisablePickable)
            {
                GameController.LocalPlayer.SelectedDragableObject.Set(this);
                if (this is IPickable pickable)
                {
                    GameController.LocalPlayer.SelectedPickable.Set(pickable);
                }
            }

            // Cancels any drag start still waiting from an earlier pickup. It then waits until the
            // pickup animation is active and this item is still the player's selection before
            // passing StartDrag to ExecuteAfter.HoldObjectState. The new token aborts both waits
            // if another pickup follows.
            dragCancellationToken?.Cancel();
            dragCancellationToken = new CancellationTokenSource();
            PlayerInputHandler.BlockInteraction = true;
            ExecuteAfter.Condition(()=>PlayerAnimatorController.Instance.IsPickupAnimationActive && this == player.SelectedDragableObject.Get(),
                ()=>ExecuteAfter.HoldObjectState(()=>StartDrag(), dragCancellationToken.Token), dragCancellationToken.Token);
        }
    }

    public override void OnInteractEnd(PlayerEventHandler player)
    {
    }

    /// <summary>
    /// rigid is searched from this object upward. children includes inactive transforms and this
    /// transform itself, while colliders covers only active objects at this point.
    /// </summary>
    public virtual void Awake()
    {
        this.rigid = base.GetComponentInParent<Rigidbody>();
        this.children = base.GetComponentsInChildren<Transform>(true);
        this.cachedLayers = new Dictionary<int, int>();
        colliders = GetComponentsInChildren<Collider>();
        
    }

    /// <summary>
    /// Items that begin mid-animation skip the settle check. All others start it, so they freeze
    /// and can attach to a building once they stop.
    /// </summary>
    protected virtual void Start()
    {
        if (!dragAnimationActive)
            WaitForCheckingOfMovement();
    }

    /// <summary>
    /// Default hook that always reports success; CheckIfPossibleDoOnTimeEnd below does the same.
    /// </summary>
    public virtual bool doOnTimeEnd(PlayerEventHandler player)
    {
        return true;
    }

    public virtual bool CheckIfPossibleDoOnTimeEnd(PlayerEventHandler player)
    {
        return true;
    }

    /// <summary>
    /// A null parent means a drop. Rocks are first pushed 2 units along Z in their carrying
    /// parent's local space, then unparented. A non-null parent gets the stored drag position and
    /// rotation, followed by the Rescale hook.
    /// </summary>
    protected void MoveObjectForDrag(Transform parent)
    {
        if (parent == null && this is PickableRock)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z + 2);
        }
        transform.parent = parent;
        if (parent == null)
            print($"dropped : {gameObject.name} + {Time.frameCount}");
        else
        {
            print($"picked up: {gameObject.name}  to: {parent.gameObject.name} + {Time.frameCount}");
            transform.localPosition = this.dragPosition;
            transform.localRotation = Quaternion.Euler(this.dragRotation);
            Rescale();
        }   
    }
    protected virtual void Rescale(){}

    /// <summary>
    /// Returns false for other types, when the current drag refuses to stop, when an item is
    /// equipped, or when an animated pickup of this item is already in progress. Exceptions are
    /// logged, and ForceStopDrag resets the player's drag state.
    /// </summary>
    public virtual bool baseMethodsOnIteract()
    {
        try
        {
            if (this is not ItemPickup && this is not IDragCable) return false;

            if (GameController.LocalPlayer.SelectedDragableObject.Get() != null)
            {
                if (!GameController.LocalPlayer.DragObject.TryStop())
                    return false;
            }

            if (GameController.LocalPlayer.EquippedItem.Get() != null) return false;

            bool useAnimation = false;
            // Animated items leave their building and cache their layers here, and the drag itself
            // starts later in StartDrag. Items without animation start dragging at once and are
            // selected here.
            if (SupportsAnimation)
            {
                if(dragAnimationActive) return false;

                dragAnimationActive = true;

                DetachParent();

                useAnimation = true;

                if (this is DragBuilderPart part)
                {
                    GameController.DragableController.CurrentDragBuilderPart = part;
                    GameController.LocalPlayer.SelectedPickable.Set(part);
                }

                cachedLayers = children.CacheLayers();
            }
            else
            {
                GameController.LocalPlayer.DragObject.TryStart();
                gameObject.SetActive(true);
                
                GameController.LocalPlayer.SelectedDragableObject.Set(this);
                if (this is IPickable pickable)
                {
                    GameController.LocalPlayer.SelectedPickable.Set(pickable);
                }
            }

            GameController.DragableController.setParameters(
                dragRange:dragRange,                
                dragRangeOnX:dragRangeOnX,
                liftHeight:liftHeight,
                dragRangeFPP:dragRangeFPP,
                dragRangeOnXFPP:dragRangeOnXFPP,
                liftHeightFPP:liftHeightFPP,
                dragTransform: this.transform,                
                isAnimationDrag: useAnimation,
                dragRigid: rigid,
                dragMesh:meshToDrag
            );
            // Removes earlier stop callbacks, so stopping this drag runs only endDragFunc.
            GameController.LocalPlayer.DragObject.RemoveStopTryerAll();
            GameController.LocalPlayer.DragObject.AddStopTryer(endDragFunc);

            // Player collisions are ignored during the carry. Drop turns them back on once the
            // item is clear of the player.
            Collider playerColid = GameController.LocalPlayer.GetComponent<Collider>();

            var colliders = GetComponentsInChildren<Collider>();
            foreach (var collider in colliders)
            {
                Physics.IgnoreCollision(playerColid, collider, true);
            }

            // Animated carries store the rigidbody in cachedRigidbody for Drop to restore from and
            // freeze the body. Unanimated carries keep it dynamic, without gravity, with
            // interpolation and continuous collision detection.
            if (useAnimation)
            {
                CacheRigidbody();
                this.disableRigid();
            }
            else
            {
                enableRigid();
                if (rigid != null)
                {
                    rigid.useGravity = false;
                    rigid.interpolation = RigidbodyInterpolation.Interpolate;
                    rigid.collisionDetectionMode = CollisionDetectionMode.Continuous;
                }
            }

            IsPicked = true;

            foreach (var outline in Outlines)
            {
                if(outline)
                    outline.enabled = false;
            }

            return true;
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
            ForceStopDrag();
            return false;
        }
    }

    /// <summary>
    /// Large gives 2, Small gives 1, NonSupported gives -1.
    /// </summary>
    public int GetDragId()
    {
        if (!SupportsAnimation) return -1;
        return (int) animationSupportType;
    }

    public void CacheLayersOutside()
    {
        cachedLayers = children.CacheLayers();
    }
    
    /// <summary>
    /// Animated items only. Forces the drag animation and starts the drag at once, without
    /// OnInteract's wait for the pickup animation. StartDrag parents to transformParent as set by
    /// SetObjectSize; while that is null, MoveObjectForDrag takes the drop branch.
    /// </summary>
    public void TakeObjectFromHotbar()
    {
        if (this is not ItemPickup && this is not IDragCable) return;
        if (SupportsAnimation)
        {
            dragAnimationActive = true;
            PlayerAnimatorController.Instance.ForceSetDragAnimationFor(this);
            
            GameController.LocalPlayer.SelectedDragableObject.Set(this);
            if (this is IPickable pickable)
            {
                GameController.LocalPlayer.SelectedPickable.Set(pickable);
            }
            
            StartDrag();
            
            if(this is DragBuilderPart part) {
                GameController.DragableController.CurrentDragBuilderPart = part;
            }
        }
    }

    public void CacheRigidbody()
    {
        cachedRigidbody = rigid;
    }
    /// <summary>
    /// After transformParent is set, later calls return at once. Unless custom parameters are used,
    /// the drag collider is taken from this object, or else from a child named COLLIDER. If none is
    /// found, the method returns before choosing an anchor and leaves parametersSet false.
    /// </summary>
    public void SetObjectSize()
    {
        if (transformParent != null) return;
        
        if (!useCustomDragParameters && !parametersSet)
        {
            if (DragCollider == null)
            {
                if (!TryGetComponent(out Collider collider))
                {
                    foreach (var child in children)
                    {
                        if (child != null && child.name == "COLLIDER" &&
                            child.TryGetComponent(out Collider colliderChild))
                        {
                            DragCollider = colliderChild;
                            break;
                        }
                    }
                }
                else
                {
                    DragCollider = collider;
                }
            }

            if (DragCollider == null) return;

            // The size class comes from the collider's world size, with 0.2 as the limit for
            // Small.
            switch (DragCollider)
            {
                case BoxCollider boxCollider:
                {
                    Vector3 dragRotation = Vector3.zero;
                    
                    var lodGroup = GetComponentInChildren<LODGroup>();
                    
                    // Tilts the carried item 40° on X. If the LOD child is turned by Y degrees, it
                    // counter-rotates by Y and tilts 40° on Z instead.
                    if (lodGroup != null && lodGroup.transform.parent != null)
                    {
                        dragRotation = lodGroup.transform.localRotation.eulerAngles.y == 0
                            ? new Vector3(40, 0, 0)
                            : new Vector3(0, -lodGroup.transform.localRotation.eulerAngles.y, 40);
                    }
                    
                    // A box of size (0.5, 0.1, 0.1) at scale 1 has X 0.5, which is not below 0.2,
                    // but Z 0.1 is. So it is Small and gets a further 90° on X.
                    var sizeInWorld = Vector3.Scale(boxCollider.size, boxCollider.transform.lossyScale);
                    if (sizeInWorld.x < 0.2f)
                    {
                        animationSupportType = AnimationSupport.Small;
                    }
                    else if (sizeInWorld.z < 0.2f)
                    {
                        animationSupportType = AnimationSupport.Small;
                        dragRotation.x += 90f;
                    }
                    else
                    {
                        animationSupportType = AnimationSupport.Large;
                    }

                    switch (animationSupportType)
                    {
                        case AnimationSupport.Large:
                            // Large items sit lower by 0.25 of the Y scale and forward by half the
                            // depth; a unit box at scale 1 gives (0, -0.25, 0.5). Small items keep
                            // their serialized position.
                            dragPosition = new Vector3(0f, -0.25f * boxCollider.transform.localScale.y,
                                boxCollider.size.z / 2f * boxCollider.transform.localScale.z);
                            break;
                    }

                    this.dragRotation = dragRotation;
                    break;
                }
                case CapsuleCollider capsuleCollider:
                {
                    // Here dragRotation is the field, so the Small tilt of -45° on Z is added to
                    // the serialized rotation.
                    float collRadius = capsuleCollider.radius * capsuleCollider.transform.lossyScale.y;
                    animationSupportType = collRadius < 0.2f ? AnimationSupport.Small : AnimationSupport.Large;
                    
                    switch (animationSupportType)
                    {
                        case AnimationSupport.Large:
                            dragPosition = new Vector3(0f, -0.25f * capsuleCollider.transform.localScale.y,
                                capsuleCollider.radius / 2f * capsuleCollider.transform.localScale.z);
                            break;
                        case AnimationSupport.Small:
                            dragRotation.z -= 45;
                            break;
                    }

                    break;
                }
                // Mesh colliders get no animation, but the small anchor is still chosen below.
                case MeshCollider _:
                {
                    animationSupportType = AnimationSupport.NonSupported;
                    break;
                }
                case SphereCollider _:
                {
                    SphereCollider sphereCollider = (SphereCollider) DragCollider;
                    float sphereRadius = sphereCollider.radius * sphereCollider.transform.lossyScale.y;

                    animationSupportType = sphereRadius < 0.2f ? AnimationSupport.Small : AnimationSupport.Large;

                    switch (animationSupportType)
                    {
                        case AnimationSupport.Large:
                            dragPosition = new Vector3(0f, -0.25f * sphereCollider.transform.localScale.y,
                                sphereCollider.radius / 2f * sphereCollider.transform.localScale.z);
                            break;
                    }

                    break;
                }
            }

            parametersSet = true;
        }

        // Only Large uses the large anchor. Small and NonSupported both use the small one.
        transformParent = animationSupportType == AnimationSupport.Large ? PlayerAnimatorController.Instance.largeDragObjectParent : PlayerAnimatorController.Instance.smallDragObjectParent;
    }

    /// <summary>
    /// The this == null test uses Unity's destroyed-object check: a destroyed item cancels pending
    /// drag starts and resets the player's drag state. The raycast manager is turned off while the
    /// prompt is cleared. The body is frozen and stops detecting collisions before it is parented
    /// to the hand anchor and moved to the first-person layer.
    /// </summary>
    private void StartDrag()
    {
        if (this == null)
        {
            dragCancellationToken?.Cancel();
            ForceStopDrag();
            return;
        }

        if (gameObject == null) return;
        if (this is not ItemPickup && this is not IDragCable)
            return;
        
        MonoSingleton<GameControllerSecond>.Instance.RaycastManager.enabled = false;
        OnRaycastEnd(GameController.LocalPlayer);
        DragStart?.Invoke();
        
        if(rigid != null)
        {
            rigid.isKinematic = true;
            rigid.detectCollisions = false;
        }

        gameObject.SetActive(true);
        MonoSingleton<GameControllerSecond>.Instance.RaycastManager.enabled = true;

        GameController.LocalPlayer.DragObject.TryStart();

        MoveObjectForDrag(transformParent);
        SetFPPLayer();
        
        // Lifts the interaction block set in OnInteract.
        ExecuteAfter.Delay(delay: 0.1f, action:()=> { PlayerInputHandler.BlockInteraction = false; });
    }

    public void ForceMoveObjectForDrag()
    {
        MoveObjectForDrag(transformParent);
    }
    
    /// <summary>
    /// Clears the selection without Drop, so the item keeps its current parent and physics. The
    /// drag is force-stopped only when not repicking.
    /// </summary>
    public virtual void EndDragFunctionWrapWithoutDrop()
    {
        if (this is not ItemPickup && this is not IDragCable) return;
        
        if (!PlayerAnimatorController.Instance.IsRepicking)
        {
            GameController.LocalPlayer.DragObject.RemoveStopTryerAll();
            GameController.LocalPlayer.DragObject.ForceStop();
        }

        GameController.LocalPlayer.SelectedDragableObject.Set(null);
        GameController.LocalPlayer.SelectedPickable.Set(null);
        
    }

    public virtual void EndDragFunctionWrap()
    {
        endDragFunc();
    }
    
    /// <summary>
    /// During a repick the stop callbacks and the drag type are kept. Outlines come back only when
    /// the HUD interactables setting is 0.
    /// </summary>
    protected virtual bool endDragFunc()
    {
        if (this is not ItemPickup && this is not IDragCable) return false;

        if (!PlayerAnimatorController.Instance.IsRepicking)
        {
            GameController.LocalPlayer.DragObject.RemoveStopTryerAll();
            PlayerAnimatorController.Instance.SetDragType(-1);
        }
        
        foreach (var outline in Outlines)
        {
            if(outline)
                outline.enabled = Evlemex.OccupyMars.GameSettings.Values.Interface.ENABLE_HUD_INTERACTABLES == 0;
        }

        GameController.LocalPlayer.SelectedDragableObject.Set(null);
        GameController.LocalPlayer.SelectedPickable.Set(null);

        Drop();

        return true;
    }

    /// <summary>
    /// Restarts the settle coroutine instead of stacking a second one.
    /// </summary>
    public void WaitForCheckingOfMovement()
    {
        if (isChecking != null) StopCoroutine(isChecking);
        isChecking = StartCoroutine(waitForChecking());
    }

    /// <summary>
    /// After a 5 s wait, samples the position every second until movement between samples is at
    /// most 0.5 m, then freezes the body and attaches it to the piece above. With the defaults it
    /// gives up after 20 samples (25 s in all) and freezes without attaching. It gives up only
    /// while no drag animation is active; otherwise it keeps sampling.
    /// </summary>
    private IEnumerator waitForChecking()
    {
        yield return new WaitForSeconds(beforeCheckingTime);
        float maxTime = maxCheckingTime;
        Vector3 lastPosition;
        do
        {
            lastPosition = transform.position;
            yield return new WaitForSeconds(checkingWaitingDuration);
            maxTime -= checkingWaitingDuration;
            if (maxTime <= 0 && !dragAnimationActive)
            {
                if (rigid) rigid.isKinematic = true;
                isChecking = null;
                yield break;
            }
        } while (Vector3.Distance(lastPosition, transform.position) > minimumDifference);

        isChecking = null;
        if (rigid) rigid.isKinematic = true;

        var piece = GetRaycastedPiece();
        // No attach happens when nothing is above, when the piece already lists this item, or when
        // a drag has begun in the meantime.
        if (piece == null || piece.ContainsInteriorObject(this) || dragAnimationActive) yield break;
        AttachParent(piece);
    }

    /// <summary>
    /// Casts straight up 50 m on layer 8, ignoring triggers, into the shared hit buffer. Returns
    /// the first hit whose parents carry PieceParameters; RaycastNonAlloc does not sort hits by
    /// distance.
    /// </summary>
    PieceParameters GetRaycastedPiece()
    {
        var numberOfHits = Physics.RaycastNonAlloc(
            transform.position,
            Vector3.up,
            GameControllerSecond.MemoryBuffer.RaycastHit,
            50,
            1 << 8,
            QueryTriggerInteraction.Ignore)
            ;

        for (int i = 0; i < numberOfHits; i++)
        {
            var piece = GameControllerSecond.MemoryBuffer.RaycastHit[i].collider.GetComponentInParent<PieceParameters>();
            if (piece != null) return piece;
        }

        return null;
    }

    public void EnableGravity()
    {
        if (rigid == null) return;
        rigid.isKinematic = false;
        rigid.useGravity = true;
    }

    /// <summary>
    /// Vector3.zero.normalized is zero, so this waits for the body to stop. It is false when there
    /// is no rigidbody.
    /// </summary>
    protected virtual bool CanResetParameters => rigid != null && rigid.velocity == Vector3.zero.normalized;

    /// <summary>
    /// disablePhysicsWhenDrop leaves the item hanging in the air; otherwise gravity returns.
    /// Animated carries are frozen first and then re-enabled below. Their cached rigidbody settings
    /// are restored once the body has stopped, checked from 0.4 s later.
    /// </summary>
    protected void Drop()
    {
        try
        {
            if (this is not ItemPickup && this is not IDragCable) return;
        
            if (disablePhysicsWhenDrop)
                disableRigid();
            else
                EnableGravity();
            
            if (dragAnimationActive)
                disableRigid();
            WaitForCheckingOfMovement();
            if (rigid != null)
            {
                rigid.detectCollisions = true;
                rigid.interpolation = RigidbodyInterpolation.None;
                rigid.collisionDetectionMode = CollisionDetectionMode.Continuous;
                rigid.velocity = new Vector3(0, 0, 0);
                rigid.angularVelocity = new Vector3(0, 0, 0);
                if (dragAnimationActive)
                {
                    enableRigid();
                    ExecuteAfter.Delay(0.4f, ()=>
                    {
                        ExecuteAfter.Condition(() => CanResetParameters, () =>
                        {
                            rigid.SetParameters(cachedRigidbody);
                        });
                    });
                }
            }

            // The animation flag is cleared before unparenting and before the restarted settle
            // check reads it.
            dragAnimationActive = false;
            MoveObjectForDrag(null);
            PlayerInputHandler.OnCancel -= PlayerInputHandler.onDragCancelFunc;
            Collider playerColid = GameController.LocalPlayer.GetComponent<Collider>();
            // Player collisions stay ignored until the body has stopped. In the snap modes they
            // also stay ignored until the item's horizontal distance from the player exceeds the
            // controller radius.
            ExecuteAfter.Condition(() => DataManager.Instance.PickupsSnapMode == SnapMode.Off
                ? CanResetParameters
                : CanResetParameters && Vector3.Distance(FlatVector.Get(transform.position),
                    FlatVector.Get(GameController.LocalPlayer.transform.position)) >
                GameController.LocalPlayer.GetComponent<CharacterController>().radius, () =>
            {
                if (rigid) rigid.SetParameters(cachedRigidbody);

                var colliders = GetComponentsInChildren<Collider>();
                foreach (var collider in colliders)
                {
                    Physics.IgnoreCollision(playerColid, collider, false);
                }
            });

            // Off mode saves now. The delayed step below snaps the item (snap modes only) and
            // saves again after 0.01 s.
            if (DataManager.Instance.PickupsSnapMode == SnapMode.Off && !notInitSave && !forceDisablePickable)
                initSave();
            
            IsPicked = false;
            DragStop?.Invoke();
            // The item stays on Ignore Raycast until the cached layers return after
            // delayBeforeLoadingLayer.
            SetIgnoreRaycastLayer();

            ExecuteAfter.Delay(delayBeforeLoadingLayer, () => gameObject.LoadCacheLayers(cachedLayers, children));
            ExecuteAfter.Delay(0.01f, () =>
            {
                SnapToTheGroundFromPlayerDrop();
                if (!notInitSave && !forceDisablePickable) initSave();
            });
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    /// <summary>
    /// Sets up the state an animated pickup would have left behind, so Drop takes its animated
    /// path: freeze, re-enable, then restore the rigidbody settings once the body stops.
    /// </summary>
    public void DropPickupFromBuilding()
    {
        cachedLayers = children.CacheLayers();
        CacheRigidbody();
        dragAnimationActive = true;
        Drop();
    }

    private void SetIgnoreRaycastLayer()
    {
        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        foreach (var child in children)
        {
            if (child)
                child.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        }
    }

    /// <summary>
    /// Resets the player's drag state and IsPicked without touching the object's physics or parent.
    /// </summary>
    private void ForceStopDrag()
    {
        PlayerInputHandler.BlockInteraction = false;
        GameController.LocalPlayer.DragObject.RemoveStopTryerAll();
        PlayerAnimatorController.Instance.SetDragType(-1);
        GameController.LocalPlayer.SelectedDragableObject.Set(null);
        GameController.LocalPlayer.SelectedPickable.Set(null);
        GameController.LocalPlayer.DragObject.ForceStop();
        IsPicked = false;
    }

    /// <summary>
    /// Objects tagged MapPin keep their layer.
    /// </summary>
    private void SetFPPLayer()
    {
        for (int i = 0; i < children.Length; i++)
        {
            if (children[i] == null || children[i].gameObject.CompareTag("MapPin")) continue;
            children[i].gameObject.layer = Values.LayerValue.FIRST_PERSON;
        }
    }

    /// <summary>
    /// Freezes the body 8 s later unless endRigidCor cancels it.
    /// </summary>
    public void startRigidCor()
    {
        Invoke(nameof(disableRigid), 8f);
    }
    public void endRigidCor()
    {
        CancelInvoke(nameof(disableRigid));
    }

    /// <summary>
    /// A freely moving body that hits MAPMAGIC terrain while the local player is not carrying it
    /// restarts the 8 s freeze timer. It is also marked as stopped by terrain and detached from its
    /// building.
    /// </summary>
    protected virtual void OnCollisionEnter(Collision collision)
    {
        if (rigid != null && !rigid.isKinematic && collision.collider.gameObject.layer == Values.LayerValue.MAPMAGIC && GameController.LocalPlayer != null && GameController.LocalPlayer.SelectedDragableObject.Get() != this)
        {
            endRigidCor();
            startRigidCor();
            disableByTerrain = true;
            DetachParent();
        }
    }
    /// <summary>
    /// Freezes only when rigidbodyPlay allows it. The save hook runs either way unless saving is
    /// disabled.
    /// </summary>
    public virtual void disableRigid()
    {
        if (rigidbodyPlay && rigid)
        {
            rigid.isKinematic = true;
        }
        if (!notInitSave && !forceDisablePickable)
            initSave();
    }
    /// <summary>
    /// Cancels a pending terrain freeze and restarts the settle check, which freezes the body again
    /// once it stops.
    /// </summary>
    public virtual void enableRigid()
    {
        endRigidCor();
        disableByTerrain = false;
        if(rigidbodyPlay && rigid)
        {
            rigid.isKinematic = false;
        }
        WaitForCheckingOfMovement();
    }
    /// <summary>
    /// Wakes the body but keeps the terrain flag. If the flag was set, the body is frozen again
    /// after 6 s instead of the cancelled 8 s timer.
    /// </summary>
    public virtual void enableRigidOnTouch()
    {
        if(rigid != null)
        {
            bool saveBool = disableByTerrain;
            enableRigid();
            disableByTerrain = saveBool;
            if(disableByTerrain)
            {
                Invoke(nameof(disableRigid), 6f);
            }
        }
    }
    /// <summary>
    /// Empty save hooks; GetES2Object returns a plain DragableObjectES2 unless overridden.
    /// </summary>
    public virtual void initSave()
    {

    }
    public virtual void deinitSave()
    {
        
    }
    public virtual DragableObjectES2 GetES2Object()
    {
        return new DragableObjectES2();
    }

    /// <summary>
    /// Toggles both the GameObject and this component.
    /// </summary>
    public void ChangeObjectState(bool activeState)
    {
        gameObject.SetActive(activeState);
        enabled = activeState;
    }

    /// <summary>
    /// Does nothing unless the item is attached. Unparents it to the scene root and resets the id
    /// to -1 before saving.
    /// </summary>
    public void DetachParent()
    {
        if(lastBuildingConnected == null)
            return;
        
        if (lastBuildingConnected.ContainsInteriorObject(this))
            lastBuildingConnected.RemoveInteriorObject(this);
        
        buildingConnectedId = -1;
        lastBuildingConnected = null;
        transform.SetParent(null);
        initSave();
    }
    
    /// <summary>
    /// Non-attachable items ignore the call. The piece's BuildingPiece.ID is stored in
    /// BuildingConnectedId, the item becomes a child of the piece and is listed as its interior,
    /// then the save hook runs.
    /// </summary>
    public void AttachParent(PieceParameters newPiece)
    {
        if (!IsAttachableToBuilding) return;
        lastBuildingConnected = newPiece;
        buildingConnectedId = newPiece.BuildingPiece.ID;
        transform.SetParent(lastBuildingConnected.transform);
        lastBuildingConnected.AddInteriorObject(this);
        initSave();
    }

    /// <summary>
    /// Removes the item from the InteriorsToChange list assigned by AssignInteriorsToChange, if
    /// any, before raising OnDestroyed.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if(interiorsToChange) interiorsToChange.InteriorsTaken.Remove(this);
        OnDestroyed?.Invoke();
    }

    public void AssignInteriorsToChange(InteriorsToChange interiorsToChange)
    {
        this.interiorsToChange = interiorsToChange;
    }

    /// <summary>
    /// The tablet show and hide callbacks do nothing for this type.
    /// </summary>
    public void ManageOnTabletShow(Monitor2 monitor2){}
    public void ManageOnTabletHide(){}
}
