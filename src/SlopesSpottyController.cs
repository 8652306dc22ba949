using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps Spotty's body tilted to the ground under it. Each frame a ray is cast down; while it
/// hits, Spotty is grounded and the body turns towards the ground's normal.
/// </summary>
public class SlopesSpottyController : MonoBehaviour
{
    [SerializeField] private Transform body;
    [SerializeField] private float groundCheckDistance = 0.6f;
    [SerializeField] private LayerMask groundMask = -1;

    [Tooltip("How fast the body follows the slope.")]
    [SerializeField] private float alignSpeed = 5f;

    [Tooltip("Spotty's feet, in leg order; each one reports when it touches the ground.")]
    [SerializeField] private List<Transform> legs = new List<Transform>();
    private readonly List<bool> legGrounded = new List<bool>();

    public bool IsGrounded { get; private set; }
    /// <summary>Degrees between the ground under Spotty and level ground (0 while in the air).</summary>
    public float AngleMagnitude { get; private set; }
    public List<Transform> Legs => legs;
    /// <summary>Sent with the leg that has just touched the ground.</summary>
    public event Action<Transform> OnLegIsGroundedSoundAction;

    private void Update()
    {
        Transform target = body != null ? body : transform;
        Vector3 origin = transform.position + Vector3.up * 0.1f;
        if (Physics.Raycast(origin, Vector3.down, out RaycastHit hit, groundCheckDistance + 0.1f, groundMask, QueryTriggerInteraction.Ignore))
        {
            IsGrounded = true;
            AngleMagnitude = Vector3.Angle(hit.normal, Vector3.up);
            Quaternion slope = Quaternion.FromToRotation(target.up, hit.normal) * target.rotation;
            target.rotation = Quaternion.Slerp(target.rotation, slope, alignSpeed * Time.deltaTime);
        }
        else
        {
            IsGrounded = false;
            AngleMagnitude = 0f;
        }
        UpdateLegs();
    }

    private void UpdateLegs()
    {
        while (legGrounded.Count < legs.Count) legGrounded.Add(true);
        for (int i = 0; i < legs.Count; i++)
        {
            if (legs[i] == null) continue;
            bool grounded = Physics.Raycast(legs[i].position + Vector3.up * 0.1f, Vector3.down, groundCheckDistance, groundMask, QueryTriggerInteraction.Ignore);
            if (grounded && !legGrounded[i]) OnLegIsGroundedSoundAction?.Invoke(legs[i]);
            legGrounded[i] = grounded;
        }
    }

    private void OnDisable()
    {
        IsGrounded = false;
    }
}
