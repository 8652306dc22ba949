using UnityEngine;

/// <summary>
/// One crushing roller of a shredder; it turns about its local axis while enableRotation is set
/// (the shredder has power).
/// </summary>
public class ShredderRoller : MonoBehaviour
{
    public bool enableRotation;

    [SerializeField] private Vector3 axis = Vector3.right;

    [Tooltip("Degrees per second.")]
    [SerializeField] private float speed = 180f;

    private void Update()
    {
        if (enableRotation)
        {
            transform.Rotate(axis, speed * Time.deltaTime, Space.Self);
        }
    }
}
