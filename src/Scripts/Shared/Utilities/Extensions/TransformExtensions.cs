using System.Collections.Generic;
using UnityEngine;

public static class TransformExtensions
{
    /// <summary>The direct children, in order (a copy: the hierarchy may change while it is walked).</summary>
    public static List<Transform> GetChildren(this Transform transform)
    {
        var children = new List<Transform>(transform.childCount);
        foreach (Transform child in transform)
        {
            children.Add(child);
        }

        return children;
    }

    public static void SetActive(this Transform transform, bool value)
    {
        transform.gameObject.SetActive(value);
    }
}
