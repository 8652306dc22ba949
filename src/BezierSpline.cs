using UnityEngine;

/// <summary>
/// A path of cubic Bezier curves through local-space points: points 0-3 make the first curve,
/// 3-6 the next and so on (a point count that is not 3n + 1 uses the whole curves it holds; fewer
/// than four points make straight lines). t runs over the whole path from 0 to 1.
/// </summary>
public class BezierSpline : MonoBehaviour
{
    public Vector3[] points = new Vector3[]
    {
        new Vector3(1f, 0f, 0f),
        new Vector3(2f, 0f, 0f),
        new Vector3(3f, 0f, 0f),
        new Vector3(4f, 0f, 0f)
    };

    public int CurveCount => points == null || points.Length < 4 ? 0 : (points.Length - 1) / 3;

    /// <summary>The world position at t.</summary>
    public Vector3 GetPoint(float t)
    {
        if (points == null || points.Length == 0)
            return transform.position;
        if (CurveCount == 0)
            return transform.TransformPoint(GetLinearPoint(t));

        int i = GetCurveStart(ref t);
        return transform.TransformPoint(Bezier(points[i], points[i + 1], points[i + 2], points[i + 3], t));
    }

    /// <summary>The world-space unit direction of travel at t.</summary>
    public Vector3 GetDirection(float t)
    {
        return GetVelocity(t).normalized;
    }

    public Vector3 GetVelocity(float t)
    {
        if (points == null || points.Length < 2)
            return Vector3.zero;
        if (CurveCount == 0)
        {
            int segment = Mathf.Min(Mathf.FloorToInt(Mathf.Clamp01(t) * (points.Length - 1)), points.Length - 2);
            return transform.TransformDirection(points[segment + 1] - points[segment]);
        }

        int i = GetCurveStart(ref t);
        Vector3 velocity = BezierDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t);
        return transform.TransformPoint(velocity) - transform.position;
    }

    /// <summary>Picks the curve t falls in and turns t into that curve's own 0..1.</summary>
    private int GetCurveStart(ref float t)
    {
        t = Mathf.Clamp01(t);
        int curves = CurveCount;
        if (t >= 1f)
        {
            t = 1f;
            return (curves - 1) * 3;
        }
        t *= curves;
        int curve = (int)t;
        t -= curve;
        return curve * 3;
    }

    private Vector3 GetLinearPoint(float t)
    {
        if (points.Length == 1)
            return points[0];
        float scaled = Mathf.Clamp01(t) * (points.Length - 1);
        int segment = Mathf.Min((int)scaled, points.Length - 2);
        return Vector3.Lerp(points[segment], points[segment + 1], scaled - segment);
    }

    private static Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float u = 1f - t;
        return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
    }

    private static Vector3 BezierDerivative(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float u = 1f - t;
        return 3f * u * u * (p1 - p0) + 6f * u * t * (p2 - p1) + 3f * t * t * (p3 - p2);
    }
}
