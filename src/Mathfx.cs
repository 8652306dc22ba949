using UnityEngine;

/// <summary>
/// Eased interpolation between two values. t runs from 0 (start) to 1 (end) and is clamped.
/// Sinerp eases out (fast start, slow end), Coserp eases in (slow start, fast end), Berp
/// overshoots the end and settles back onto it, Lerp is linear.
/// </summary>
public static class Mathfx
{
    public static float Lerp(float start, float end, float t)
    {
        t = Mathf.Clamp01(t);
        return start + (end - start) * t;
    }

    public static float Sinerp(float start, float end, float t)
    {
        return Lerp(start, end, Mathf.Sin(Mathf.Clamp01(t) * Mathf.PI * 0.5f));
    }

    public static Vector2 Sinerp(Vector2 start, Vector2 end, float t)
    {
        return Vector2.LerpUnclamped(start, end, Mathf.Sin(Mathf.Clamp01(t) * Mathf.PI * 0.5f));
    }

    public static Vector3 Sinerp(Vector3 start, Vector3 end, float t)
    {
        return Vector3.LerpUnclamped(start, end, Mathf.Sin(Mathf.Clamp01(t) * Mathf.PI * 0.5f));
    }

    public static float Coserp(float start, float end, float t)
    {
        return Lerp(start, end, 1f - Mathf.Cos(Mathf.Clamp01(t) * Mathf.PI * 0.5f));
    }

    public static Vector2 Coserp(Vector2 start, Vector2 end, float t)
    {
        return Vector2.LerpUnclamped(start, end, 1f - Mathf.Cos(Mathf.Clamp01(t) * Mathf.PI * 0.5f));
    }

    public static Vector3 Coserp(Vector3 start, Vector3 end, float t)
    {
        return Vector3.LerpUnclamped(start, end, 1f - Mathf.Cos(Mathf.Clamp01(t) * Mathf.PI * 0.5f));
    }

    /// <summary>
    /// Springy ease: passes the end value, swings back and settles on it at t = 1
    /// (a damped oscillation 1 - cos(2.5 pi t) (1 - t)^2).
    /// </summary>
    public static float Berp(float start, float end, float t)
    {
        t = Mathf.Clamp01(t);
        float eased = 1f - Mathf.Cos(t * Mathf.PI * 2.5f) * (1f - t) * (1f - t);
        return start + (end - start) * eased;
    }
}
