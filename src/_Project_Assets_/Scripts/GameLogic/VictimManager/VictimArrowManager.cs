/*
 * Keeps one edge-tracker arrow per victim in two parallel lists, the trackers and their Victim
 * targets. SpawnVictimArrowConnector fills both lists and the Remove methods empty them. Each
 * FixedUpdate either updates every tracker or, with arrowNearestToPlayer set, shows and updates
 * only the tracker whose target is closest to the player and hides the rest.
 */
using System.Collections.Generic;
using Pathfinding.RVO;
using UnityEngine;

public class VictimArrowManager : MonoBehaviour
{
    public VictimEdgeTracker victimArrowConnector;
    public List<VictimEdgeTracker> _activeVictimArrowConnector;

    public List<Victim> targets;
    public bool arrowNearestToPlayer { get; set; }

    public void SpawnVictimArrowConnector(Transform target)
    {
        VictimEdgeTracker tracker = Instantiate(victimArrowConnector);
        _activeVictimArrowConnector.Add(tracker);
        tracker.SetTrackerPosition(target);
        targets.Add(target.GetComponent<Victim>());
    }

    public void RemoveVictimArrowConnector(VictimEdgeTracker victimEdgeTracker)
    {
        targets.Remove(victimEdgeTracker.target.GetComponent<Victim>());
        Destroy(victimEdgeTracker.gameObject);
        _activeVictimArrowConnector.Remove(victimEdgeTracker);
    }
    public void RemoveAllVictimArrowConnector()
    {
        foreach (var victim in _activeVictimArrowConnector)
        {
            Destroy(victim.gameObject);
        }
        // The trackers' game objects are destroyed first, then both lists are emptied together so
        // they stay the same length.
        _activeVictimArrowConnector.Clear();
        targets.Clear();
    }

    public void FixedUpdate()
    {
        if (arrowNearestToPlayer)
        {
            for (int i = 0; i < _activeVictimArrowConnector.Count; i++)
            {
                var closestVictim = FindClosestVictimInCircle(CharacterController.Services.GetPlayerPosition());

                if (closestVictim == _activeVictimArrowConnector[i].target.GetComponent<Enemy>())
                {
                    _activeVictimArrowConnector[i].ShowTracker();
                    _activeVictimArrowConnector[i].OnUpdate();
                }
                else
                {
                    _activeVictimArrowConnector[i].HideTracker();
                }
            }
        }
        else
        {
            foreach (var tracker in _activeVictimArrowConnector)
            {
                tracker.OnUpdate();
            }
        }
    }

    /// <summary>
    /// Compares squared distances, which keeps the same order without a square root: from (0,0),
    /// victims at (3,4) and (1,1) give 25 and 2, so the second wins. Returns null when targets is
    /// empty, and keeps the first of equal distances.
    /// </summary>
    public Victim FindClosestVictimInCircle(Vector2 position)
    {
        Victim closestObj = null;
        float closestDistance = float.MaxValue;
        foreach (var victim in targets)
        {
            float distance = ((Vector2)victim.CenterPosition - position).sqrMagnitude;
            if (distance < closestDistance)
            {
                closestObj = victim;
                closestDistance = distance;
            }
        }
        return closestObj;
    }

}
