/*
 * Flies a projectile either toward a chosen damageable or straight along a direction. At its final
 * position it spawns an explosion and a cloud, hands them its Owner, and destroys itself. The
 * spawning weapon calls one of the two Initialize overloads right after Instantiate; Start runs
 * later, so by then the projectile knows whether it has a target. Travel time is distance divided
 * by ProjectileSpeed, with the weapon's Radius as the distance when there is no target.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class ABlackerDeathProjectile : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField]
        private ABlackerDeathProjectileExplosion _plagueRatProjectileExplosionPrefab;
        [SerializeField]
        private ABlackerDeathProjectileCloud _plagueRatProjectileCloudPrefab;

        private IDamageable _damageable;
        private SpriteRenderer _plagueRatSr;
        private bool _isFacingLeft;
        private Vector2 _direction;
        private bool _defaultFacingDirectionRight;

        private void Awake()
        {
            _plagueRatSr = GetComponent<SpriteRenderer>();
            // The sprite's flipX as authored in the prefab is remembered, so the no-target case
            // can face the opposite way from it.
            _defaultFacingDirectionRight = _plagueRatSr.flipX;
        }

        public void Initialize(IDamageable damageable)
        {
            _damageable = damageable;
        }
        
        public void Initialize(Vector2 direction, bool value)
        {
            _direction = direction;
            _isFacingLeft = value;
        }

        private IEnumerator Start()
        {
            if (_damageable != null)
            {
                DetectEnemyDirection();
            }
            else
            {
                // With no target, the sprite is flipped relative to the prefab's own flipX, not
                // from the facing value passed to Initialize.
                _plagueRatSr.flipX = !_defaultFacingDirectionRight;
            }
            
            yield return StartCoroutine(MoveToEnemyCoroutine());
            
            // Spawn explosion prefab and set up on spawn
            Vector3 prefabPos = transform.position;
            Instantiate(_plagueRatProjectileExplosionPrefab, prefabPos, Quaternion.identity).Owner = Owner;
            Instantiate(_plagueRatProjectileCloudPrefab, prefabPos, Quaternion.identity).Owner = Owner;
            
            Destroy(gameObject);
        }
        
        private IEnumerator MoveToEnemyCoroutine()
        {
            Vector2 startPos = transform.position;
            float timer = 0f;
            float radius = Radius;
            // For example, a target 6 units away with ProjectileSpeed 3 gives a 2 second flight.
            // Without a target, a Radius of 4 at speed 2 also gives 2 seconds.
            float distance = _damageable != null ? ((Vector2)_damageable.CenterPosition - startPos).magnitude : radius;
            float travelDuration = distance / ProjectileSpeed;
            
            while (timer < travelDuration)
            {
                float progress = timer / travelDuration;
                // The target's center is read again each frame, so a moving target is followed
                // while progress still rises linearly with time.
                Vector2 newPos = _damageable != null ? // Actively Locking Enemy
                    Vector2.Lerp(startPos, _damageable.CenterPosition, progress) :
                    // No Enemy Found - Shoot along the given direction
                    Vector2.Lerp(startPos, startPos + _direction * radius, progress);
                // Only x and y change; the current z is kept.
                transform.position = new Vector3(newPos.x, newPos.y, transform.position.z);
            
                yield return null;
                // Time is added after the yield, so the first frame sits at progress 0. The loop
                // exits once timer reaches travelDuration, without ever drawing progress 1.
                timer += Time.deltaTime;
            }
        }

        private void DetectEnemyDirection()
        {
            Vector3 direction = _damageable.CenterPosition - transform.position;
            // flipX is set when the target is at or to the right of the projectile.
            _plagueRatSr.flipX = direction.x >= 0;
        }
    }
}
