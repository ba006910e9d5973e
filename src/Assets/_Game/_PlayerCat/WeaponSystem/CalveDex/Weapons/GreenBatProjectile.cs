/*
 * Sends a projectile to an enemy's centre, or to a point offset from its spawn, hopping in an arc
 * on the way. It then spawns an explosion and a directional cone and destroys itself.
 * GreenBatWeapon calls one of the Initialize overloads, then Shoot. On destruction the projectile
 * tells its weapon, so the weapon stops tracking it.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace CalveDex.Weapons
{
    public class GreenBatProjectile : Weapon
    {
        [Header("Settings")]
        [SerializeField] private float _tweenBounceHeight = 1f;
        [SerializeField] private float _tweenDuration = 1f;
        [SerializeField] private Ease _tweenEase = Ease.InOutQuart;

        [Header("Assets")]
        [SerializeField] private GreenBatProjectileExplosion _greenBatProjectileExplosionPrefab;
        [SerializeField] private GreenBatProjectileCone _greenBatProjectileConePrefab;

        [Header("Local Objects")]
        [SerializeField] private Transform _visualsTransform;

        private GreenBatWeapon _greenBatWeapon;
        private IDamageable _targetDamageable;
        private Vector2 _targetPosition;

        public void Initialize(GreenBatWeapon greenBatWeapon, IDamageable targetDamageable)
        {
            _greenBatWeapon = greenBatWeapon;
            _targetDamageable = targetDamageable;
        }

        /// <summary>
        /// targetPosition is an offset from the current position, not a world point; Shoot adds it
        /// to transform.position.
        /// </summary>
        public void Initialize(GreenBatWeapon greenBatWeapon, in Vector2 targetPosition)
        {
            _greenBatWeapon = greenBatWeapon;
            _targetPosition = targetPosition;
        }

        public void Shoot()
        {
            if (_targetDamageable != null)
            {
                StartCoroutine(BounceTowardsEnemyCoroutine(_targetDamageable.CenterPosition));
            }
            else
            {
                StartCoroutine(BounceTowardsEnemyCoroutine(transform.position + (Vector3) _targetPosition));
            }
        }

        private IEnumerator BounceTowardsEnemyCoroutine(Vector3 targetPosition)
        {
            // Captured at launch and reused for the cone, so the cone points along the flight
            // direction even if the enemy has moved.
            Vector3 dirToTarget = (targetPosition - transform.position).normalized;

            if (dirToTarget.x < 0f)
            {
                // Mirrors the visuals horizontally when the flight heads left.
                _visualsTransform.localScale = new Vector3(-1f, 1f, 1f);
            }
            // Move to target
            transform.DOMove(targetPosition, _tweenDuration).SetEase(_tweenEase);

            // Make visuals bounce
            _visualsTransform.DOLocalJump(_visualsTransform.localPosition, _tweenBounceHeight, 1, _tweenDuration).SetEase(_tweenEase);
            // The jump ends at the visuals' starting local position, so it only adds a vertical
            // arc over the same duration as the move; waiting that duration means the projectile
            // has arrived.
            yield return new WaitForSeconds(_tweenDuration);

            // Instantiate explosion and shoot cone
            GreenBatProjectileExplosion greenBatProjectileExplosion = Instantiate(_greenBatProjectileExplosionPrefab, transform.position, Quaternion.identity);
            // Owner is read only here, after the wait, so the weapon setting Owner right after
            // Shoot is early enough.
            greenBatProjectileExplosion.Owner = Owner;

            GreenBatProjectileCone greenBatProjectileCone = Instantiate(_greenBatProjectileConePrefab, transform.position, Quaternion.identity);
            greenBatProjectileCone.Initialize(dirToTarget);
            greenBatProjectileCone.Owner = Owner;

            // Destroy self at the end
            Destroy(gameObject);
        }


        private void OnDestroy()
        {
            _greenBatWeapon.OnProjectileDestroyed(this);
        }
    }
}
