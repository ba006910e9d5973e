/*
 * Every _rifleButtInterval seconds of Playing state, orders one CorruptSwat enemy to rifle-butt
 * the player. It tracks live CorruptSwat enemies through the EnemyManager spawn and despawn
 * events. When the timer expires it arms a flag and retries each frame until a suitable enemy is
 * found.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalveDex.Managers
{
    public class CorruptSwatEnemyOrchestrator : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private float _rifleButtInterval = 12f;
        private readonly HashSet<CorruptSwatEnemy> _aliveCorruptSwatEnemies = new();

        private EnemyManager _enemyManager;

        private bool _willRifleButtPlayer;
        private float _rifleButtTimer;
        private int _environmentLayer;

        /// <summary>
        /// Requires an EnemyManager on the same GameObject, since OnEnable subscribes to its
        /// events.
        /// </summary>
        private void Awake()
        {
            _enemyManager = GetComponent<EnemyManager>();
        }

        private void OnEnable()
        {
            _enemyManager.OnEnemySpawn.AddListener(OnEnemySpawned);
            _enemyManager.OnEnemyDespawn.AddListener(OnEnemyDespawned);

            // Combined bitmask of the Environment and Gate layers, used for the line-of-sight
            // test.
            _environmentLayer = LayerMask.GetMask("Environment") | LayerMask.GetMask("Gate");
        }

        private void OnDisable()
        {
            _enemyManager.OnEnemySpawn.RemoveListener(OnEnemySpawned);
            _enemyManager.OnEnemyDespawn.RemoveListener(OnEnemyDespawned);
        }

        private void OnEnemySpawned(Enemy enemy)
        {
            if (enemy is CorruptSwatEnemy cse)
            {
                _aliveCorruptSwatEnemies.Add(cse);
            }
        }

        private void OnEnemyDespawned(Enemy enemy)
        {
            if (enemy is CorruptSwatEnemy cse)
            {
                _aliveCorruptSwatEnemies.Remove(cse);
            }
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing) 
                return;
            
            UpdateRifleButtTime();

            if (_willRifleButtPlayer)
            {
                // If no enemy qualifies, the flag stays set and the search repeats next frame.
                if (!TryFindClosestCorruptSwapEnemy(out var enemy)) return;
                _willRifleButtPlayer = false;
                enemy.Attack_RifleButt();
            }
        }

        /// <summary>
        /// The timer pauses while an attack is pending, and subtracting the interval keeps the
        /// overshoot. Example: with an interval of 12, a timer of 11.99 plus 0.02 arms the attack
        /// and leaves 0.01.
        /// </summary>
        private void UpdateRifleButtTime()
        {
            if (_willRifleButtPlayer) return;

            _rifleButtTimer += Time.deltaTime;
            if (_rifleButtTimer >= _rifleButtInterval)
            {
                _rifleButtTimer -= _rifleButtInterval;
                _willRifleButtPlayer = true;
            }
        }

        /// <summary>
        /// Picks the nearest enemy that is neither rifle-butting nor firing and has a clear line to
        /// the player's center. closestDistSq holds the plain distance of the current best
        /// candidate, and once a candidate exists, enemies under 1 unit away are skipped.
        /// </summary>
        private bool TryFindClosestCorruptSwapEnemy(out CorruptSwatEnemy closestEnemy)
        {
            closestEnemy = null;

            // Early exit if no CorruptSwatEnemies are alive
            if (_aliveCorruptSwatEnemies.Count == 0)
                return false;

            Vector3 playerPos = CharacterController.Services.CenterTransform.position;
            float closestDistSq = float.MaxValue;

            // Iterate over the enemies directly (no need to copy to a list)
            foreach (var enemy in _aliveCorruptSwatEnemies)
            {
                if (enemy.IsRifleButting || enemy.IsFiringRifle) continue;

                Vector2 diff = playerPos - enemy.CenterPosition;
                Vector2 direction = diff.normalized;
                float dist = diff.magnitude;
                if (dist >= closestDistSq) 
                    continue;
            
                if (closestEnemy != null &&
                    closestEnemy != null &&
                    dist < 1f)
                    continue;
            
                // A hit on Environment or Gate between the enemy and the player rejects this
                // enemy.
                if (Physics2D.Raycast(enemy.CenterPosition, direction, dist, _environmentLayer).collider != null)
                    continue;
            
                closestEnemy = enemy;
                closestDistSq = dist;
            }

            return closestEnemy != null;
        }
    }
}
