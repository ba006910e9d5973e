/*
 * Spawns one edge tracker per boss target and keeps the tracker list and a matching list of target
 * enemies in step as trackers are added and removed. Each physics step either updates every
 * tracker, or, when arrowNearestToPlayer is set, shows and updates only the trackers whose target
 * is the enemy closest to the player and hides the rest. The closest enemy is found by squared
 * distance over the targets list.
 */
using CalveDex.Managers;
using System.Collections.Generic;
using UnityEngine;

public class BossArrowManager : MonoBehaviour
{
    public BossEdgeTracker bossArrowConnector;

    public List<BossEdgeTracker> _activeBossArrowConnector;
    public List<Enemy> targets;

    public bool arrowNearestToPlayer { get; set; }

    public void SpawnBossArrowConnector(Transform target)
    {
        BossEdgeTracker bossArrowConnector = Instantiate(this.bossArrowConnector);
        _activeBossArrowConnector.Add(bossArrowConnector);
        bossArrowConnector.SetTrackerPosition(target);
        targets.Add(target.GetComponent<Enemy>());
    }

    public void RemoveBossArrowConnector(BossEdgeTracker bossEdgeTracker)
    {
        targets.Remove(bossEdgeTracker.target.GetComponent<Enemy>());
        Destroy(bossEdgeTracker.gameObject);
        _activeBossArrowConnector.Remove(bossEdgeTracker);
    }

    public void RemoveAllBossArrowConnector()
    {
        foreach (var bossConnecter in _activeBossArrowConnector)
        {
            Destroy(bossConnecter.gameObject);
        }
        _activeBossArrowConnector.Clear();
        targets.Clear();
    }

    public void FixedUpdate()
    {
        if (arrowNearestToPlayer)
        {
            for (int i = 0; i < _activeBossArrowConnector.Count; i++)
            {
                // The closest enemy is recomputed for every tracker in the loop; two trackers
                // aimed at the same closest enemy are both shown.
                if (FindClosestEnemyInCircle(CharacterController.Services.GetPlayerPosition()) == _activeBossArrowConnector[i].target.GetComponent<Enemy>())
                {
                    _activeBossArrowConnector[i].ShowTracker();
                    _activeBossArrowConnector[i].OnUpdate();
                    continue;
                }
                else
                {
                    _activeBossArrowConnector[i].HideTracker();
                    continue;
                }
            }
        }
        else
        {
            foreach (var bossConnector in _activeBossArrowConnector)
            {
                bossConnector.OnUpdate();
            }
        }
        
    }

    public Enemy FindClosestEnemyInCircle(Vector2 position)
    {
        Enemy closestEnemy = null;
        float minDistance = float.MaxValue;

        foreach (var enemy in targets)
        {
            // Squared distance keeps the same ordering as real distance without a square root;
            // with an empty targets list the method returns null, so no tracker matches and all
            // are hidden.
            float distance = ((Vector2)enemy.CenterPosition - position).sqrMagnitude;
            if (distance < minDistance)
            {
                closestEnemy = enemy;
                minDistance = distance;
            }
        }

        return closestEnemy;
    }
}
