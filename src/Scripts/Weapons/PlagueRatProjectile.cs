/*
 * Carries one projectile to a spot and bursts it there. Initialize supplies either an enemy to
 * home on or a direction and facing for an aimless throw. Start sets the sprite flip and runs
 * MoveToEnemyCoroutine. It then spawns an explosion and a cloud at the end point, both carrying
 * this projectile's Owner, and destroys itself.
 */
using System.Collections;
using UnityEngine;

namespace CalveDex.Weapons {
    public class PlagueRatProjectile : Weapon {
        [Header("Asset Dependencies")]
        [SerializeField] private PlagueRatProjectileExplosion _plagueRatProjectileExplosionPrefab;
        [SerializeField] private PlagueRatProjectileCloud _plagueRatProjectileCloudPrefab;

        private IDamageable _damageable;
        private SpriteRenderer _plagueRatSr;
        private bool _isFacingLeft;

        private Vector2 _direction;

        private void Awake() {
            _plagueRatSr = GetComponent<SpriteRenderer>();
        }

        public void Initialize(IDamageable damageable) {
            _damageable = damageable;
        }

        public void Initialize(Vector2 direction, bool value) {
            _direction = direction;
            _isFacingLeft = value;
        }

        private IEnumerator Start() {
            if (_damageable != null) {
                DetectEnemyDirection();
            }
            else {
                _plagueRatSr.flipX = _isFacingLeft;
            }

            yield return StartCoroutine(MoveToEnemyCoroutine());

            var pos = transform.position;
            var explosion = Instantiate(_plagueRatProjectileExplosionPrefab, pos, Quaternion.identity);
            explosion.Owner = Owner;
            var cloud = Instantiate(_plagueRatProjectileCloudPrefab, pos, Quaternion.identity);
            cloud.Owner = Owner;
            Destroy(gameObject);
        }

        private IEnumerator MoveToEnemyCoroutine() {
            var startPos = (Vector2)transform.position;
            var timer = 0f;
            var radius = Radius;

            // Travel time is fixed at the start as distance / ProjectileSpeed, so 6 units at speed
            // 3 take 2 seconds. An aimless throw always covers Radius.
            var distance = _damageable != null ? (((Vector2)_damageable.CenterPosition - startPos)).magnitude : radius;
            var travelDuration = distance / ProjectileSpeed;
            while (timer < travelDuration) {
                var progress = timer / travelDuration;

                // A homing shot lerps toward the enemy's current center on every frame, so it
                // follows movement but still arrives in the precomputed time.
                var pos = _damageable != null ? 
                    Vector2.Lerp(startPos, _damageable.CenterPosition, progress) : 
                    Vector2.Lerp(startPos, (startPos + _direction * radius), progress);
                
                transform.position = new Vector3(pos.x, pos.y, transform.position.z);
                // Yielding before advancing the timer keeps the first frame at progress 0. The
                // loop exits before progress reaches 1, so the burst happens at the last lerped
                // point.
                yield return null;
                timer += Time.deltaTime;
            }
        }

        private void DetectEnemyDirection() {
            var dir = (_damageable.CenterPosition - transform.position);
            // The sprite is flipped when the enemy is at the same x or to the right.
            _plagueRatSr.flipX = dir.x >= 0f;
        }
    }
}
