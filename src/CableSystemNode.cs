/*
 * A cable node backed by physics. Awake makes sure it has a SphereCollider and a Rigidbody, and a
 * Rigidbody it has to add gets its rotation frozen. Attach pins the node by making the body
 * kinematic, and Free hands it back to physics. GoToTarget pulls the node toward TargetPosition by
 * blending its velocity on each call.
 */
using UnityEngine;
using Mirror;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using DG.Tweening;

public class CableSystemNode : MonoBehaviour
{
    #region Components
    [Header("Last position")]
    [SerializeField] private Vector3 oldPosition;

    [Header("Is this node free?")]
    [Tooltip("Is atached or not")]
    [SerializeField] protected bool isFree;

    [SerializeField] protected SphereCollider sphereCollider;

    [SerializeField] protected Rigidbody m_Rigidbody;
    #endregion Components

    #region Internal variables
    protected Vector3 targetPosition;
    /// <summary>
    /// Holds the collision mode saved by Attach. When this is null, Free has no mode to restore,
    /// for example after AttachWithoutIsKinematic or a second Free.
    /// </summary>
    protected CollisionDetectionMode? prekinematicCollisionDetectionMode;
    #endregion Internal variables

    #region Built in methods

    protected void Awake()
    {
        if (sphereCollider == null)
        {
            sphereCollider = GetComponent<SphereCollider>();
            if (sphereCollider == null)
            {
                sphereCollider = gameObject.AddComponent<SphereCollider>();
            }
        }

        // The Rigidbody property returns m_Rigidbody, so this null check tests the field.
        if (Rigidbody == null)
        {
            m_Rigidbody = GetComponent<Rigidbody>();
            if (Rigidbody == null)
            {
                m_Rigidbody = gameObject.AddComponent<Rigidbody>();
                // Rotation is frozen only on a body added here, and an existing Rigidbody keeps
                // its own constraints.
                Rigidbody.constraints =
                    RigidbodyConstraints.FreezeRotationX |
                    RigidbodyConstraints.FreezeRotationY |
                    RigidbodyConstraints.FreezeRotationZ;
            }
        }
    }
    #endregion Built in methods

    #region Methods
    public void Attach()
    {
        IsFree = false;
        prekinematicCollisionDetectionMode = Rigidbody.collisionDetectionMode;
        // The mode is switched to speculative continuous detection before the body becomes
        // kinematic, because that is the continuous mode Unity supports on kinematic bodies.
        Rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
        Rigidbody.isKinematic = true;
    }
    
    /// <summary>
    /// Marks the node as taken while the body stays dynamic, and saves no collision mode.
    /// </summary>
    public void AttachWithoutIsKinematic()
    {
        IsFree = false;
    }
    
    public void Free()
    {
        IsFree = true;
        if (prekinematicCollisionDetectionMode.HasValue)
        {
            Rigidbody.collisionDetectionMode = prekinematicCollisionDetectionMode.Value;
            prekinematicCollisionDetectionMode = null;
        }
        // Physics is turned back on even when no collision mode was saved.
        Rigidbody.isKinematic = false;
    }
    #endregion Methods

    #region Encapsulated fields
    public Vector3 LocalPosition
    {
        set
        {
            transform.localPosition = value;
        }

        get
        {
            return transform.localPosition;
        }
    }
    
    public Vector3 Position
    {
        set
        {
            transform.position = value;
        }

        get
        {
            return transform.position;
        }
    }

    public SphereCollider SphereCollider
    {
        get
        {
            return sphereCollider;
        }
    }
    
    public Rigidbody Rigidbody
    {
        get
        {
            return m_Rigidbody;
        }
    }

    public Vector3 TargetPosition
    {
        set
        {
            targetPosition = value;
        }
        get
        {
            return targetPosition;
        }
    }
    
    public bool IsFree
    {
        set
        {
            isFree = value;
        }
        get
        {
            return isFree;
        }
    }
    
    public Vector3 OldPosition
    {
        set
        {
            oldPosition = value;
        }
        get
        {
            return oldPosition;
        }
    }

    #endregion Encapsulated fields

    #region Other
    /// <summary>
    /// Makes the node's current world position its target, so GoToTarget then holds the node where
    /// it is.
    /// </summary>
    public void SetTargetPositionOnStart()
    {
        TargetPosition = transform.position;
    }
    
    public void GoToTarget()
    {
        // If the target is 0.5 units above the node, the desired velocity is 5 upward. Blending by
        // 0.35 from rest gives 1.75.
        Vector3 vel = (TargetPosition - transform.position) * 10;
        vel = Vector3.Lerp(Rigidbody.velocity, vel, 0.35f);
        // A NaN result is never written into the Rigidbody, and the node keeps its current
        // velocity instead.
        if (float.IsNaN(vel.x) || float.IsNaN(vel.y) || float.IsNaN(vel.z))
        {
            return;
        }
        Rigidbody.velocity = vel;
    }
    #endregion Other
}
