using UnityEngine;

public static class Vector2Extensions
{
    /// <summary>The vector with the given components replaced.</summary>
    public static Vector2 Set(this Vector2 vector, float? x = null, float? y = null)
    {
        return new Vector2(x ?? vector.x, y ?? vector.y);
    }
}
