/*
 * Moves this object along a Bezier spline, taking duration seconds per pass, and can turn it to
 * face along the curve.
 */
using UnityEngine;

public class SplineWalker : MonoBehaviour
{
    public BezierSpline spline = default;

    public float duration = default;

    public bool lookForward = default;

    public SplineWalkerMode mode = default;

    private float progress = default;

    private bool goingForward = true;

    private void Update()
    {
        if (goingForward)
        {
            // Progress runs from 0 to 1. With duration 4 and a 0.02 s frame, it grows by 0.005 per
            // frame.
            progress += Time.deltaTime / duration;
            if (progress > 1f)
            {
                if (mode == SplineWalkerMode.Once)
                {
                    progress = 1f;
                }
                else if (mode == SplineWalkerMode.Loop)
                {
                    progress -= 1f;
                    transform.localScale = Vector3.one;
                }
                else
                {
                    // Ping-pong: the overshoot is reflected, so 1.1 becomes 0.9 and the walk turns
                    // back.
                    progress = 2f - progress;
                    goingForward = false;
                }
            }
        }
        else
        {
            progress -= Time.deltaTime / duration;
            if (progress < 0f)
            {
                // The undershoot is mirrored, so -0.05 becomes 0.05, and the walk goes forward
                // again.
                progress = -progress;
                goingForward = true;
            }
        }

        Vector3 position = spline.GetPoint(progress);
        transform.position = position;
        if (lookForward)
        {
            transform.LookAt(position + spline.GetDirection(progress));
        }
    }
}
