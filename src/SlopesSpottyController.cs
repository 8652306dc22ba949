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

    public bool IsGrounded { get; private set; }

    private void Update()
    {
        Transform target = body != null ? body : transform;
        Vector3 origin = transform.position + Vector3.up * 0.1f;
        if (Physics.Raycast(origin, Vector3.down, out RaycastHit hit, groundCheckDistance + 0.1f, groundMask, QueryTriggerInteraction.Ignore))
        {
            IsGrounded = true;
            Quaternion slope = Quaternion.FromToRotation(target.up, hit.normal) * target.rotation;
            target.rotation = Quaternion.Slerp(target.rotation, slope, alignSpeed * Time.deltaTime);
        }
        else
        {
            IsGrounded = false;
        }
    }

    private void OnDisable()
    {
        IsGrounded = false;
    }
}
