/*
 * Lobs one projectile to a point and bursts it there. The weapon calls an Initialize overload and
 * then Shoot, which fixes the target point, moves the root with a DOTween move and makes the
 * visuals child jump once. After the tween time it spawns an explosion ring and
 * ProjectileBounceCount sub-projectiles at random points within RadiusSecondary, all carrying this
 * projectile's Owner, and then destroys itself. OnDestroy reports back to _weapon, so Initialize
 * must run before the object can be destroyed.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace CalveDex.Weapons {
    public class MutagenicMenaceProjectile : Weapon {
        [Header("Settings")]
        [SerializeField] private float _tweenBounceHeight = 1f;
        [SerializeField] private float _tweenDuration = 1f;
        [SerializeField] private Ease _tweenEase = Ease.InOutQuart;

        [Header("Assets")]
        [SerializeField] private MutagenicMenaceProjectileExplosion _projectileExplosionPrefab;
        [SerializeField] private MutagenicMenaceProjectileSub _projectileSubPrefab;

        [Header("Local Objects")]
        [SerializeField] private Transform _visualsTransform;

        private MutagenicMenaceWeapon _weapon;
        private IDamageable _targetDamageable;
        private Vector2 _targetPosition;

        public void Initialize(MutagenicMenaceWeapon weapon, IDamageable targetDamageable) {
            _weapon = weapon;
            _targetDamageable = targetDamageable;
        }

        public void Initialize(MutagenicMenaceWeapon weapon, in Vector2 targetPosition) {
            _weapon = weapon;
            _targetPosition = targetPosition;
        }

        public void Shoot() {
            if (_targetDamageable != null) {
                // The target point is read once here, so an enemy that moves is not followed
                // during the flight.
                StartCoroutine(BounceTowardsEnemyCoroutine(_targetDamageable.CenterPosition));
            } else {
                // For the Vector2 overload the stored value is an offset from the current
                // position, not a world point.
                StartCoroutine(BounceTowardsEnemyCoroutine(transform.position + (Vector3)_targetPosition));
            }
        }

        private IEnumerator BounceTowardsEnemyCoroutine(Vector3 targetPosition) {
            var direction = (targetPosition - transform.position).normalized;
            if (direction.x < 0) {
                _visualsTransform.localScale = new Vector3(-1f, 1f, 1f);
            }

            transform.DOMove(targetPosition, _tweenDuration).SetEase(_tweenEase);
            // Jumping to its own current local position leaves the visuals where they started
            // relative to the root while they arc up by _tweenBounceHeight, on top of the root's
            // straight move.
            _visualsTransform.DOLocalJump(_visualsTransform.localPosition, _tweenBounceHeight, 1, _tweenDuration).SetEase(_tweenEase);

            yield return new WaitForSeconds(_tweenDuration);

            // Spawn ring
            var ring = Instantiate(_projectileExplosionPrefab, transform.position, Quaternion.identity);
            ring.Owner = Owner;

            // Spawn bullets in a circle
            var bulletCount = ProjectileBounceCount;
            var randomRadius = RadiusSecondary;
            for (var i = 0; i < bulletCount; i++) {
                Vector2 randomPoint = Random.insideUnitCircle * randomRadius;
                Vector3 spawnPos = transform.position + (Vector3)randomPoint;
                var sub = Instantiate(_projectileSubPrefab, spawnPos, Quaternion.identity);
                sub.Owner = Owner;
            }

            Destroy(gameObject);
        }

        private void OnDestroy() {
            _weapon.OnProjectileDestroyed(this);
        }
    }
}
