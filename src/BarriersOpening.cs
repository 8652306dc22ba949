/*
 * Rotates the barrier transform for a chosen floor about its Y axis, opening or closing it a
 * little each frame in a coroutine. OpenBarrier stores its floor in lastFloor, and the opening
 * coroutine always turns Barriers[lastFloor], while closing turns the floor passed in. The Opening
 * and Closing flags and the two coroutine handles are shared by the public methods and the
 * coroutine, which clears its own handle when it ends. A request that arrives during the opposite
 * motion stops that motion and starts the requested one instead, and a request for a motion
 * already running starts nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BarriersOpening : MonoBehaviour
{
    [SerializeField]
    private float animationSpeed;
    [SerializeField]
    private List<Transform> Barriers = new List<Transform>();
    [SerializeField]
    private bool haveBarriers;
    public bool HaveBarriers { get { return haveBarriers; } }

    private int lastFloor;
    
    /// <summary>
    /// These are the target Y Euler angles in degrees: the opening loop runs while Y is above 20
    /// and the closing loop runs while Y is below 90.
    /// </summary>
    private float finalOpenRotation = 20;
    private float finalCloseRotation = 90;
    public bool Opening { get; private set; }
    public bool Closing { get; private set; }

    public int LastFloor { get => lastFloor; set => lastFloor = value;}

    private Coroutine openRotation;
    private Coroutine closeRotation;


    public void OpenBarrier(int floor)
    {
        // lastFloor is set before the null check, so a call that returns early still changes which
        // barrier a later open will turn.
        lastFloor = floor;

        if(Barriers[lastFloor] == null)
            return;

        // While closing, StopClosing starts the open coroutine itself; otherwise the open starts
        // only when no open is already tracked, so repeated calls don't stack coroutines.
        if (Closing)
            StopClosing();
        else
        {
            if (openRotation == null)
                openRotation = StartCoroutine(BarrierInteraction(true));
        }
    }

    public void CloseBarrier(int floor)
    {
        // floor must be a valid index into Barriers; a null entry makes the call do nothing.
        if (Barriers[floor] == null)
            return;

        // This mirrors OpenBarrier: an open in progress is reversed through StopOpening, and a new
        // close starts only when none is tracked.
        if (Opening)
            StopOpening(floor);
        else
        {
            if (closeRotation == null)
                closeRotation = StartCoroutine(BarrierInteraction(false, floor));
        }
    }

    public void StopOpening(int floor)
    {
        // The flag and handle are cleared before the close starts, so the coroutine's own
        // end-of-open cleanup can't run for the stopped motion.
        Opening = false;

        if (openRotation != null)
            StopCoroutine(openRotation);

        openRotation = null;

        if (closeRotation == null)
            closeRotation = StartCoroutine(BarrierInteraction(false, floor));
    }

    public void StopClosing()
    {
        Closing = false;

        if (closeRotation != null)
            StopCoroutine(closeRotation);

        closeRotation = null;

        if (openRotation == null)
            openRotation = StartCoroutine(BarrierInteraction(true));
    }

    /// <summary>
    /// floor is read only by the closing branch; the opening branch uses lastFloor, so the default
    /// 0 matters only when closing is started without a floor.
    /// </summary>
    private IEnumerator BarrierInteraction(bool open, int floor = 0)
    {
        if (open)
        {
            Opening = true;

            while (Barriers[lastFloor].transform.rotation.eulerAngles.y > finalOpenRotation)
            {
                // The step is animationSpeed * deltaTime degrees per frame, so at speed 60 and 60
                // fps each frame turns about 1 degree.
                Barriers[lastFloor].Rotate(new Vector3(0, 1, 0) * Time.deltaTime * animationSpeed);
                yield return null;
            }

            // After the loop, Y is snapped exactly to the target while the current X and Z are
            // kept, because the last frame's step can overshoot.
            Barriers[lastFloor].transform.rotation = Quaternion.Euler(Barriers[lastFloor].rotation.eulerAngles.x, finalOpenRotation, Barriers[lastFloor].rotation.eulerAngles.z);
            Opening = false;
            openRotation = null;
        }
        else
        {
            Closing = true;

            while (Barriers[floor].transform.rotation.eulerAngles.y < finalCloseRotation)
            {
                Barriers[floor].Rotate(new Vector3(0, -1, 0) * Time.deltaTime * animationSpeed);
                yield return null;
            }

            Barriers[floor].transform.rotation = Quaternion.Euler(Barriers[floor].rotation.eulerAngles.x, finalCloseRotation, Barriers[floor].rotation.eulerAngles.z);
            Closing = false;

            closeRotation = null;
        }
    }
}
