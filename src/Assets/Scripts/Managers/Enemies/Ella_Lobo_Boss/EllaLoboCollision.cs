/*
 * Pushes ordinary enemies out of the boss's circular trigger while the boss has any active
 * bodyguard. Colliders without an Enemy, and bodyguards, are ignored. Any other enemy is moved to
 * a random spawn point that lies outside the collider's radius.
 */
using UnityEngine;
using CalveDex.Managers;

public class EllaLoboCollision : MonoBehaviour
{
    [SerializeField] private EllaLoboBoss _ellaLoboBoss;
    private CircleCollider2D _collider2D;

    private void Awake()
    {
        _collider2D = GetComponent<CircleCollider2D>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.TryGetComponent(out Enemy enemy))
        {
            return;
        }

        if (enemy.GetComponent<LoboBodyguard>())
        {
            return;
        }

        if (_ellaLoboBoss.GetActiveBodyGuardCount() <= 0)
        {
            return;
        }

        TransferEnemyToAnotherLocation(enemy);
    }

    public void TransferEnemyToAnotherLocation(Enemy enemy)
    {
        Vector3 spawnPoint = Vector3.zero;
        Vector2 distance;
        // Draws spawn points until one lies farther than the radius, so at least one spawn point
        // must lie outside it.
        do
        {
            EnemyManager.Services.TryGetRandomSpawnPoint(out spawnPoint, true);
            distance = transform.position - spawnPoint;
        } while (distance.magnitude <= _collider2D.radius);

        enemy.transform.position = spawnPoint;
    }
}
