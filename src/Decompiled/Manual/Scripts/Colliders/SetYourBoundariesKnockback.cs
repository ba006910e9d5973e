/*
 * Pushes enemies away from the player on demand. Trigger enter and exit add and remove enemies in
 * EnemyManager.Services.enemyEnter, a collection shared through the manager. PushEnemies knocks
 * each listed enemy away from the player's position with a fixed force.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;

public class SetYourBoundariesKnockback : MonoBehaviour
{
    public float _knockbackForce;
    private CircleCollider2D _collider;

    public CircleCollider2D Collider => _collider;

    private void Awake()
    {
        _collider = GetComponent<CircleCollider2D>();
    }
    
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.TryGetComponent(out Enemy enemy))
        {
            EnemyManager.Services.enemyEnter.Add(enemy);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.TryGetComponent(out Enemy enemy))
        {
            EnemyManager.Services.enemyEnter.Remove(enemy);
        }
    }

    public void PushEnemies()
    {
        foreach (Enemy enemy in EnemyManager.Services.enemyEnter)
        {
            // The direction runs from the player to the enemy's centre. An enemy offset by (3, 4)
            // with force 10 gets (6, 8), while an enemy exactly at the player's position gets a
            // zero vector.
            Vector2 knockback =
                ((Vector2)(enemy.CenterPosition - CharacterController.Services.transform.position)).normalized *
                _knockbackForce;
            enemy.Knockback(knockback, 1);
        }
    }

    private void OnDrawGizmos()
    {
        if (_collider != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position + (Vector3)_collider.offset, _collider.radius);
        }
    }
}
