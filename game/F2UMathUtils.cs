using UnityEngine;

public static class F2UMathUtils
{
    /// <summary>
    /// The value between start and end at t (0 gives start, 1 gives end).
    /// </summary>
    public static float LinearBezier(float start, float end, float t)
    {
        return start + (end - start) * t;
    }

    /// <summary>
    /// The t at which LinearBezier(start, end, t) gives value.
    /// </summary>
    public static float InverseLinearBezier(float value, float start, float end)
    {
        return (value - start) / (end - start);
    }

    /// <summary>
    /// Angle in degrees of point around pivot, measured counter-clockwise from the x axis.
    /// </summary>
    public static float GetAngleFromPivot(Vector3 pivot, Vector2 point)
    {
        return (float)(System.Math.Atan2(point.y - pivot.y, point.x - pivot.x) * 180.0 / System.Math.PI);
    }
}
