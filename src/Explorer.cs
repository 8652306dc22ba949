/*
 * Flies a probe from its slot on the launcher to a world target, then puts it back. StartFalcon
 * saves the slot pose, detaches the probe and enables it. FixedUpdate steps toward the target, and
 * DiscoverLand restores the slot and starts the launcher's restock wait.
 */
using Evlemex.OpenCoop.DebugCommands;
using Evlemex.OpenCoop.EntityObject;
using Evlemex.OpenCoop.Networking;
using UnityEngine;

public class Explorer : MonoBehaviour
{
    public float speed;
    private Vector3 target;
    private Vector3 startPos;
    private Quaternion startRot;
    private Transform _parent;
    private OrbitalProbe _orbitalProbe;
    public void StartFalcon(Vector3 _target, OrbitalProbe _probe)
    {
        _orbitalProbe = _probe;
        _parent = transform.parent;
        startPos = transform.localPosition;
        startRot = transform.localRotation;
        target = _target;
        transform.parent = null;
        enabled = true;
    }

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so speed is in units per
        // second: speed 10 at 0.02 s moves 0.2 units per step.
        float step = speed * Time.deltaTime; // calculate distance to move 
        transform.position = Vector3.MoveTowards(transform.position, target, step);

        if (Vector3.Distance(transform.position, target) < 0.25f)
        {
            DiscoverLand();
        }
    }

    private void DiscoverLand()
    {
        enabled = false;
        transform.parent = _parent;
        transform.localPosition = startPos;
        transform.localRotation = startRot;
        // The coroutine runs on this component, and disabling a component doesn't stop its
        // coroutines, so the wait still completes.
        StartCoroutine(_orbitalProbe.FinderReturn());
    }
}
