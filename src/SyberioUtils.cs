using UnityEngine;

/// <summary>
/// Small maths and hierarchy helpers.
/// </summary>
public static class SyberioUtils
{
    /// <summary>
    /// Signed angle between a and b in the ground plane (y ignored), positive when a lies to the
    /// right of b seen from above.
    /// </summary>
    public static float PlanarAngleBetweenVectorsRad(Vector3 a, Vector3 b)
    {
        return Mathf.Atan2(a.x * b.z - a.z * b.x, a.x * b.x + a.z * b.z);
    }

    public static float PlanarAngleBetweenVectorsDeg(Vector3 a, Vector3 b)
    {
        return PlanarAngleBetweenVectorsRad(a, b) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Maps value from inMin..inMax onto outMin..outMax, clamped to the output range.
    /// </summary>
    public static float LerpMinMax(float value, float inMin, float inMax, float outMin, float outMax)
    {
        float t = Mathf.Clamp01((value - inMin) / (inMax - inMin));
        return outMin + (outMax - outMin) * t;
    }

    public static void SinCos(float angle, out float sin, out float cos)
    {
        sin = Mathf.Sin(angle);
        cos = Mathf.Cos(angle);
    }

    /// <summary>
    /// The rising half of a cosine bell: 0 at t = 0, 1 at t = 1, flat at both ends.
    /// </summary>
    public static float HalfBellCurveInterpolate(float t)
    {
        return 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI);
    }

    /// <summary>
    /// The first T on the transform's object or on one of its ancestors, or null.
    /// </summary>
    public static T GetComponentFromAncestor<T>(Transform t) where T : Component
    {
        while (null != t)
        {
            T component = t.GetComponent<T>();
            if (null != component)
            {
                return component;
            }

            t = t.parent;
        }

        return null;
    }
}
