using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class GameObjectExtensions
{
    public static List<Transform> GetChildren(this GameObject gameObject)
    {
        return gameObject.transform.GetChildren();
    }

    public static bool TryGetComponentInChildren<T>(this GameObject gameObject, out T component)
    {
        component = gameObject.GetComponentInChildren<T>();
        return component != null;
    }

    /// <summary>
    /// Rebuilds at once every layout group under the object (the object included), the innermost first, so that each
    /// group lays out children whose sizes are already up to date.
    /// </summary>
    public static void RefreshLayoutGroupsImmediateAndRecursive(this GameObject root)
    {
        LayoutGroup[] layoutGroups = root.GetComponentsInChildren<LayoutGroup>();

        for (int i = layoutGroups.Length - 1; i >= 0; i--)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroups[i].GetComponent<RectTransform>());
        }
    }
}
