using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A* on the grid of whole-unit cells (EnemyPathfinding asks it for a path from its own cell to the player's): a cell is
/// blocked when an obstacle's collider covers its centre; steps go to the four neighbours. The search keeps to the box of
/// the two cells widened by a margin.
/// </summary>
public class AStarPathfinding : MonoBehaviour
{
    [SerializeField]
    [Header("Settings")]
    private LayerMask _obstacleLayers;
    [SerializeField] private int _searchMargin = 10;

    private static readonly Vector2Int[] Neighbours = { Vector2Int.up, Vector2Int.down, Vector2Int.left, Vector2Int.right };

    /// <summary>The cells from start to end, both included; empty when no path goes there.</summary>
    public List<Vector2Int> FindPath(Vector2Int start, Vector2Int end)
    {
        var min = Vector2Int.Min(start, end) - Vector2Int.one * _searchMargin;
        var max = Vector2Int.Max(start, end) + Vector2Int.one * _searchMargin;

        var open = new List<Vector2Int> { start };
        var cameFrom = new Dictionary<Vector2Int, Vector2Int>();
        var costFromStart = new Dictionary<Vector2Int, int> { [start] = 0 };
        var closed = new HashSet<Vector2Int>();

        while (open.Count > 0)
        {
            var current = open[0];
            foreach (var cell in open)
            {
                if (costFromStart[cell] + Distance(cell, end) < costFromStart[current] + Distance(current, end))
                {
                    current = cell;
                }
            }

            if (current == end)
            {
                return Path(cameFrom, end);
            }

            open.Remove(current);
            closed.Add(current);

            foreach (var step in Neighbours)
            {
                var next = current + step;
                if (closed.Contains(next) || next.x < min.x || next.y < min.y || next.x > max.x || next.y > max.y || IsBlocked(next))
                {
                    continue;
                }

                int cost = costFromStart[current] + 1;
                if (costFromStart.TryGetValue(next, out int known) && known <= cost)
                {
                    continue;
                }

                costFromStart[next] = cost;
                cameFrom[next] = current;
                if (!open.Contains(next))
                {
                    open.Add(next);
                }
            }
        }

        return new List<Vector2Int>();
    }

    private bool IsBlocked(Vector2Int cell)
    {
        return Physics2D.OverlapPoint(cell, _obstacleLayers) != null;
    }

    private static int Distance(Vector2Int a, Vector2Int b)
    {
        return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
    }

    private static List<Vector2Int> Path(Dictionary<Vector2Int, Vector2Int> cameFrom, Vector2Int end)
    {
        var path = new List<Vector2Int> { end };
        var cell = end;
        while (cameFrom.TryGetValue(cell, out cell))
        {
            path.Insert(0, cell);
        }
        return path;
    }
}
