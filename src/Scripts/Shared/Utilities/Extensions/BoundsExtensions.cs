/*
 * Each method builds a corner from the bounds' min or max on x and y, and keeps z at the center
 * rather than at a face.
 */
using UnityEngine;

/// <summary>The corners of a bounds' x/y face, at its center depth.</summary>
public static class BoundsExtensions
{
    public static Vector3 GetTopRight(this Bounds bounds)
    {
        // Example: center (0,0,5) and size (2,4,6) give a top right of (1,2,5).
        return new Vector3(bounds.max.x, bounds.max.y, bounds.center.z);
    }

    public static Vector3 GetTopLeft(this Bounds bounds)
    {
        return new Vector3(bounds.min.x, bounds.max.y, bounds.center.z);
    }

    public static Vector3 GetBottomLeft(this Bounds bounds)
    {
        return new Vector3(bounds.min.x, bounds.min.y, bounds.center.z);
    }

    public static Vector3 GetBottomRight(this Bounds bounds)
    {
        return new Vector3(bounds.max.x, bounds.min.y, bounds.center.z);
    }
}
