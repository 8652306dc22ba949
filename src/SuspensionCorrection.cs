/*
 * Keeps this transform at rootPosition every frame and rotates it so its forward points from
 * lookAtPosition toward rootPosition, with rotation components optionally zeroed.
 */
using DG.Tweening;
using UnityEngine;

public class SuspensionCorrection : MonoBehaviour
{
    [SerializeField] Transform rootPosition = default, lookAtPosition = default;
    [SerializeField] bool inverseRotation = false;
    [Range(0, 1)] public int yAxisMultiplier;
    [Range(0, 1)] public int zAxisMultiplier;

    private bool isActive;

    public Transform RootPosition { get { return rootPosition; } }
    public Transform LookAtPosition { get { return lookAtPosition; } }

    private void Start()
    {
        transform.position = rootPosition.position;
        isActive = true;

    }

    void Update()
    {
        if (isActive)
        {
            transform.position = rootPosition.position;
            Quaternion rot = Quaternion.LookRotation(rootPosition.position - lookAtPosition.position);
            // The multipliers act on raw quaternion components: 0 zeroes the y or z component and
            // 1 keeps it.
            rot.y = rot.y * yAxisMultiplier;
            rot.z = rot.z * zAxisMultiplier;
            transform.localRotation = rot;
        }
    }
}
