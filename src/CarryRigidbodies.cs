/*
 * Carries loose physics objects along with a moving parent. A trigger collects root-level
 * rigidbodies into a dictionary keyed by GameObject, each paired with a RigidbodyConfiguration
 * snapshot. OnStartMoveTemp makes every snapshot destroy its Rigidbody and parent its object under
 * this transform. OnStopMove rebuilds each Rigidbody from its snapshot, detaches the object and
 * empties the dictionary. The oldIsKinematicState flag makes start and stop alternate and decides
 * whether OnSave writes the carried objects. OnLoad rebuilds the dictionary from saved pickups and
 * drag builders and starts carrying them at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using System.Linq;
using Random = UnityEngine.Random;
using Sirenix.Serialization;
using Evlemex.OccupyMars.Radiation;

public class CarryRigidbodies : MonoBehaviour, ILightVehicleReference
{
    [SerializeField] private LightVehicleReferencesHolder _lightVehicleReferenceHolder;
    public LightVehicleReferencesHolder LightVehicleReferenceHolder
    {
        get { return this._lightVehicleReferenceHolder; }
        set { this._lightVehicleReferenceHolder = value; }
    }

    [SerializeField]
    Rigidbody parentRb;
    /// <summary>
    /// True while nothing is carried: Awake and OnStopMove set it, and OnStartMoveTemp and OnSave
    /// clear it. Each of OnStartMoveTemp and OnStopMove returns at once unless the flag is in the
    /// state the other one leaves.
    /// </summary>
    bool oldIsKinematicState;
    [SerializeField]
    Collider trigger;
    /// <summary>
    /// Entries are compared with LayerMask.LayerToName of the body's layer. A null or empty list
    /// accepts every layer.
    /// </summary>
    [SerializeField]
    [Tooltip("If not empty, sets an additional constraint to react only to objects in chosen Layers.")]
    List<string> reactToObjectsWithChosenLayers;
    /// <summary>
    /// A key can become null when its object is destroyed, so the loops below check each key before
    /// reading its entry.
    /// </summary>
    Dictionary<GameObject, RigidbodyConfiguration> rigidbodies = new Dictionary<GameObject, RigidbodyConfiguration>();

    Coroutine stopStartCor;

    /// <summary>
    /// Snapshot of one Rigidbody's settings, taken at construction. The body can then be destroyed
    /// while carried and later recreated with the same mass, drag, kinematic flag, interpolation,
    /// collision mode and constraints.
    /// </summary>
    public class RigidbodyConfiguration
    {
        Rigidbody rb;
        Transform parentToCarryRigidbodies;
        Transform oldRigidbodyTransform;
        float mass;
        float drag;
        float angularDrag;
        bool isKinematic;
        RigidbodyInterpolation interpolate;
        CollisionDetectionMode collisionDetection;
        RigidbodyConstraints constraints;

        public RigidbodyConfiguration(Rigidbody rb, Transform parentToCarryRigidbodies)
        {
            this.rb = rb;
            this.parentToCarryRigidbodies = parentToCarryRigidbodies;
            // The transform is kept apart from rb because OnStartMove destroys rb. OnStopMove adds
            // the new body to this transform.
            this.oldRigidbodyTransform = rb.transform;
            this.mass = rb.mass;
            this.drag = rb.drag;
            this.angularDrag = rb.angularDrag;
            this.isKinematic = rb.isKinematic;
            this.interpolate = rb.interpolation;
            this.collisionDetection = rb.collisionDetectionMode;
            this.constraints = rb.constraints;
        }

        public Transform OldRigidbodyTransform
        {
            get { return oldRigidbodyTransform; }
            set { oldRigidbodyTransform = value; }
        }

        public Rigidbody Rb
        {
            get { return rb; }
            set { rb = value; }
        }

        /// <summary>
        /// Zeroes the velocity, destroys the Rigidbody and parents the object under the carrier, so
        /// it rides along as a plain child. A DragableObject on the object, or else the first one
        /// in its children, is given rb and has deinitSave called.
        /// </summary>
        public void OnStartMove()
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            Destroy(rb);
            oldRigidbodyTransform.parent = parentToCarryRigidbodies;

            DragableObject dragable;
            if (oldRigidbodyTransform.TryGetComponent<DragableObject>(out dragable))
            {
                OnStartMoveDragable(dragable);
            }
            else
            {
                dragable = oldRigidbodyTransform.GetComponentInChildren<DragableObject>();
                if (dragable != null) OnStartMoveDragable(dragable);
            }
        }

        private void OnStartMoveDragable(DragableObject dragable)
        {
            dragable.rigid = rb;
            dragable.deinitSave();
        }

        /// <summary>
        /// Detaches the object to the scene root and adds a fresh Rigidbody with the snapshot's
        /// settings and zero velocity. It then points the DragableObject at the new body and calls
        /// initSave. Afterwards Rb holds the new component.
        /// </summary>
        public void OnStopMove()
        {
            // OnTriggerEnter registers only objects that have no parent, so detaching to the root
            // puts them back where they were in the hierarchy.
            oldRigidbodyTransform.parent = null;
            rb = oldRigidbodyTransform.gameObject.AddComponent<Rigidbody>();
            rb.mass = mass;
            rb.drag = drag;
            rb.angularDrag = angularDrag;
            rb.isKinematic = isKinematic;
            rb.interpolation = interpolate;
            rb.collisionDetectionMode = collisionDetection;
            rb.constraints = constraints;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;

            DragableObject dragable;
            if (oldRigidbodyTransform.TryGetComponent<DragableObject>(out dragable))
            {
                OnStopMoveDragable(dragable);
            }
            else
            {
                dragable = oldRigidbodyTransform.GetComponentInChildren<DragableObject>();
                if (dragable != null) OnStopMoveDragable(dragable);
            }
        }

        private void OnStopMoveDragable(DragableObject dragable)
        {
            dragable.rigid = rb;
            dragable.initSave();
        }
    }

    private void Awake()
    {
        oldIsKinematicState = true;
    }

    #region Save Load

    /// <summary>
    /// Entries are serialized only while carrying, when the flag is false. Otherwise an empty save
    /// object is returned and nothing is restored on load.
    /// </summary>
    public CarryRigidbodiesES2_V20 OnSave()
    {
        if (!oldIsKinematicState)
            return new CarryRigidbodiesES2_V20(rigidbodies);
        else
            return new CarryRigidbodiesES2_V20();
    }

    /// <summary>
    /// Rebuilds the dictionary in three passes, one for each saved kind. Each restored object's
    /// Rigidbody comes from destroingObjAfterPickUp when that is set, otherwise from the object
    /// itself. A final pass drops destroyed keys and calls OnStartMove on each entry that still has
    /// a body. The flag is left false if at least one entry was started.
    /// </summary>
    public void OnLoad(CarryRigidbodiesES2_V20 fromES2)
    {
        ItemDatabase database = MonoSingleton<InventoryController>.Instance.Database;

        foreach (var drag in fromES2.rigidbodiesDragBuilder)
        {
            var castedDrag = PickableItemsManager.LoadDragBuilderES2(database, drag);
            Rigidbody rb;
            if (castedDrag.destroingObjAfterPickUp)
            {
                rb = castedDrag.destroingObjAfterPickUp.GetComponent<Rigidbody>();
            }
            else
            {
                rb = castedDrag.GetComponent<Rigidbody>();
            }
            rigidbodies.Add(rb.gameObject, new RigidbodyConfiguration(rb, this.transform));
        }

        foreach (var pickup in fromES2.rigidbodiesItemPickup)
        {
            ItemPickup loaded = PickableItemsManager.LoadItemPickupES2(database, pickup);
            if (loaded == null)
                continue;
            AddPickupToRigidbodiesFromLoad(loaded);
        }

        foreach (var roadSignPickup in fromES2.rigidbodiesItemPickupProperty)
        {
            ItemPickup loaded = PickableItemsManager.LoadItemPickupPropertyES2(database, roadSignPickup);
            AddPickupToRigidbodiesFromLoad(loaded);
        }

        // ToList copies the keys, so Remove can run inside the loop without changing the
        // collection being enumerated.
        foreach (var rb in rigidbodies.Keys.ToList())
        {
            if (rb == null)
            {
                rigidbodies.Remove(rb);
                continue;
            }
            RigidbodyConfiguration configuration = rigidbodies[rb];

            //если в обертке не null, дергаем метод
            if (configuration.Rb != null)
            {
                configuration.OnStartMove();
                oldIsKinematicState = false;
            }
        }

    }

    /// <summary>
    /// DoAfterDrop runs first. The snapshot is taken before isKinematic is set to true, so
    /// OnStopMove later restores the body's earlier kinematic value, not true.
    /// </summary>
    protected void AddPickupToRigidbodiesFromLoad(ItemPickup loaded)
    {
        if (loaded.DoAfterDrop != null)
        {
            loaded.DoAfterDrop.Invoke();
        }

        Rigidbody rb;
        if (loaded.destroingObjAfterPickUp)
        {
            rb = loaded.destroingObjAfterPickUp.GetComponent<Rigidbody>();
        }
        else
        {
            rb = loaded.GetComponent<Rigidbody>();
        }
        rigidbodies.Add(rb.gameObject, new RigidbodyConfiguration(rb, this.transform));
        rb.isKinematic = true;
    }

    #endregion
    [ContextMenu("show")]
    public void show()
    {
        foreach (var rbKey in rigidbodies)
        {
            Debug.Log(rbKey.Key);
        }
    }

    public void ToogleTrigger(bool value)
    {
        trigger.enabled = value;
    }

    /// <summary>
    /// Starts carrying, but only when the flag is true, so a second call before OnStopMove does
    /// nothing. Destroyed keys are removed, and each snapshot whose Rb is still set destroys its
    /// body and is parented here.
    /// </summary>
    public void OnStartMoveTemp()
    {
        //делаем что-то только если был единожды вызван ивент остановки
        if (!oldIsKinematicState)
            return;

        oldIsKinematicState = false;

        foreach (var rb in rigidbodies.Keys.ToList())
        {
            if (rb == null)
            {
                rigidbodies.Remove(rb);
                continue;
            }
            RigidbodyConfiguration configuration = rigidbodies[rb];

            //если в обертке не null, дергаем метод
            if (configuration.Rb != null)
                configuration.OnStartMove();
        }
    }

    /// <summary>
    /// Stops carrying. It disables the trigger and rebuilds bodies only for snapshots whose Rb
    /// compares null, as it does once OnStartMove has destroyed it. Then it clears the dictionary
    /// so the next trip starts empty. Within this class only ToogleTrigger turns the trigger back
    /// on.
    /// </summary>
    public void OnStopMove()
    {
        //делаем что-то только если был единожды вызван ивент остановки
        if (oldIsKinematicState)
            return;

        oldIsKinematicState = true;
        ToogleTrigger(false);

        foreach (var rb in rigidbodies.Keys.ToList())
        {
            if (rb == null)
                continue;
            RigidbodyConfiguration configuration = rigidbodies[rb];

            //если в обертке null, дергаем метод
            if (configuration.Rb == null)
                configuration.OnStopMove();
        }

        rigidbodies.Clear();
    }

    /// <summary>
    /// Registers a body only if all of these hold: it has no parent, so carried objects are not
    /// added twice; it is not already a key; it is neither the local player nor the rover enabler's
    /// tyl object; and the entering collider has no RadiationArea.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        Rigidbody localRb = other.attachedRigidbody;
        if (localRb != null && localRb.transform.parent == null)
            if (!rigidbodies.ContainsKey(localRb.gameObject) &&
                localRb.gameObject != GameController.LocalPlayer.gameObject &&
                localRb.gameObject != MonoSingleton<CrainManipulation>.Instance._roverEnabler.tyl &&
                other.GetComponent<RadiationArea>() == null)
            {
                GameObject rbObject = localRb.gameObject;
                RigidbodyConfiguration rbConfiguration = new RigidbodyConfiguration(localRb, this.transform);

                // With a layer list, the body is added only when its layer name matches an entry,
                // and the return prevents a second Add. Example: with a list holding "Items", a
                // body on layer Default is not added, and the branch below is skipped because the
                // list is not empty.
                if (reactToObjectsWithChosenLayers != null && reactToObjectsWithChosenLayers.Count > 0)
                    foreach (string s in reactToObjectsWithChosenLayers)
                        if (s.Equals(LayerMask.LayerToName(localRb.gameObject.layer)))
                        {
                            rigidbodies.Add(rbObject, rbConfiguration);
                            return;
                        }

                if (reactToObjectsWithChosenLayers == null || reactToObjectsWithChosenLayers.Count == 0)
                {
                    rigidbodies.Add(rbObject, rbConfiguration);
                }
            }
    }
}


/// <summary>
/// Older save layout. A constructor of CarryRigidbodiesES2_V20 converts it list by list.
/// </summary>
public class CarryRigidbodiesES2
{
    public List<ItemPickupES2> rigidbodiesItemPickup = new List<ItemPickupES2>();
    public List<ItemPickupPropertyES2> rigidbodiesItemPickupProperty = new List<ItemPickupPropertyES2>();
    public List<Evlemex.OccupyMars.DragBuilder.DragBuilderES2> rigidbodiesDragBuilder = new List<Evlemex.OccupyMars.DragBuilder.DragBuilderES2>();
}
[System.Serializable]
public class CarryRigidbodiesES2_V20
{
    public List<ItemPickupES2_V28> rigidbodiesItemPickup = new List<ItemPickupES2_V28>();
    public List<ItemPickupPropertyES2_V20> rigidbodiesItemPickupProperty = new List<ItemPickupPropertyES2_V20>();
    public List<Evlemex.OccupyMars.DragBuilder.DragBuilderES2_V20> rigidbodiesDragBuilder = new List<Evlemex.OccupyMars.DragBuilder.DragBuilderES2_V20>();

    public CarryRigidbodiesES2_V20()
    {

    }

    /// <summary>
    /// Конвертирует выученные данные из старого СохраняжкиСовместимой2 класса
    /// </summary>
    /// <param name="oldData"></param>
    public CarryRigidbodiesES2_V20(CarryRigidbodiesES2 oldData)
    {
        // Each old entry is wrapped by the newer type's converting constructor, and list order is
        // kept.
        for (int i = 0; i < oldData.rigidbodiesItemPickup.Count; i++)
        {
            rigidbodiesItemPickup.Add(new ItemPickupES2_V28(oldData.rigidbodiesItemPickup[i]));
        }

        for (int i = 0; i < oldData.rigidbodiesItemPickupProperty.Count; i++)
        {
            rigidbodiesItemPickupProperty.Add(new ItemPickupPropertyES2_V20(oldData.rigidbodiesItemPickupProperty[i]));
        }

        for (int i = 0; i < oldData.rigidbodiesDragBuilder.Count; i++)
        {
            rigidbodiesDragBuilder.Add(new Evlemex.OccupyMars.DragBuilder.DragBuilderES2_V20(oldData.rigidbodiesDragBuilder[i]));
        }
    }

    /// <summary>
    /// Builds the save from the live dictionary. Entries whose key, configuration or stored
    /// transform compare equal to null are logged and skipped. For the rest, the DragableObject is
    /// looked up on the object or else in its children, and objects without one are not saved.
    /// </summary>
    public CarryRigidbodiesES2_V20(Dictionary<GameObject, CarryRigidbodies.RigidbodyConfiguration> rigidbodies)
    {
        foreach (var kp in rigidbodies)
        {
            if (kp.Key.Equals(null) || kp.Value.Equals(null) || kp.Value.OldRigidbodyTransform.Equals(null))
            {
                Debug.LogError(string.Format("Somehow one of item in CarriedRigidboides is null! Ignoring...\n {0}", kp));
                continue;
            }
            DragableObject dragable;
            if (kp.Value.OldRigidbodyTransform.TryGetComponent<DragableObject>(out dragable))
            {
                GetPickupSave(dragable);
            }
            else
            {
                dragable = kp.Value.OldRigidbodyTransform.GetComponentInChildren<DragableObject>();
                if (dragable != null) GetPickupSave(dragable);
            }
        }
    }

    /// <summary>
    /// Sorts the save object into one of the three lists by its runtime type. A type that matches
    /// none of them is not stored.
    /// </summary>
    private void GetPickupSave(DragableObject dragable)
    {
        DragableObjectES2 es2 = dragable.GetES2Object();

        if (es2 is ItemPickupES2_V28)
            rigidbodiesItemPickup.Add(es2 as ItemPickupES2_V28);
        else if (es2 is ItemPickupPropertyES2_V20)
            rigidbodiesItemPickupProperty.Add(es2 as ItemPickupPropertyES2_V20);
        else if (es2 is Evlemex.OccupyMars.DragBuilder.DragBuilderES2_V20)
            rigidbodiesDragBuilder.Add(es2 as Evlemex.OccupyMars.DragBuilder.DragBuilderES2_V20);
    }
}
