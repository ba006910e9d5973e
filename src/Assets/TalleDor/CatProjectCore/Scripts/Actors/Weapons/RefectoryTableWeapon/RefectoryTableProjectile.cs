/*
 * Drops a projectile's visuals from a raised local offset onto its own position, then damages
 * every damageable inside Radius through the PlayerWeapon component and raises OnProjectileImpact
 * with the landing point. The whole sequence runs once, from Start.
 */
using System.Collections;
using DG.Tweening;
using CalveDex.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class RefectoryTableProjectile : Weapon
    {
        [Header("Settings")]
        [SerializeField]
        private Ease _projectileEasing = Ease.Linear;

        [Header("Local Dependencies")]
        [SerializeField]
        private PlayerWeapon _playerWeapon;

        [SerializeField]
        private Transform _projectileVisualsTransform;

        [Header("Events")]
        public UnityEvent<Vector3, Quaternion> OnProjectileImpact;

        #region Unity

        private IEnumerator Start()
        {
            // The duration is the fall height divided by speed, which keeps the fall speed
            // constant: a local y of 6 with ProjectileSpeed 3 lands in 2 seconds.
            float duration = _projectileVisualsTransform.localPosition.y / ProjectileSpeed;
            yield return _projectileVisualsTransform.DOLocalMove(Vector3.zero, duration)
                .SetEase(_projectileEasing)
                .WaitForCompletion();

            // Damage goes through _playerWeapon, which OnValidate fills from this GameObject when
            // it is unassigned.
            foreach (var enemy in DamageableHelper.FindAllDamageablesInCircle(transform.position, Radius))
            {
                _playerWeapon.HitDamageable(enemy);
            }
            OnProjectileImpact?.Invoke(transform.position, Quaternion.identity);
        }

        private void OnDrawGizmosSelected()
        {
            // When no weapon data is assigned, the gizmo is skipped, because the draw below reads
            // Data.Radius.
            if (_data == null)
            {
                return;
            }

            Gizmos.DrawWireSphere(transform.position, Data.Radius);
        }

        private void OnValidate()
        {
            if (_playerWeapon == null)
            {
                _playerWeapon = GetComponent<PlayerWeapon>();
            }
        }
        #endregion
    }
}
