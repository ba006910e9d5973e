/*
 * Applies the damage of one Ruby Dashstorm impact to a list of damageables handed in by the
 * projectile, using the PlayerWeapon on the same GameObject. Awake fetches that component during
 * Instantiate, so Shoot can be called right after spawning.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class RubyDashstormExplosion : Weapon
    {
        [Header("Events")]
        [SerializeField]
        private UnityEvent _onStart;

        private PlayerWeapon _playerWeapon;

        #region Unity

        private void Awake()
        {
            _playerWeapon = GetComponent<PlayerWeapon>();
        }

        private void OnDrawGizmosSelected()
        {
            if (_data == null)
            {
                return;
            }

            // The gizmo shows RadiusSecondary, the distance a projectile travels on its random
            // final dash.
            Gizmos.DrawWireSphere(transform.position, RadiusSecondary);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Only two kinds of entry are hit: the target enemy, scaled by damageMultiplier, and
        /// DestructibleObject instances at normal damage. Any other enemy in the list is skipped,
        /// and a null targetEnemy leaves only destructibles.
        /// </summary>
        public void Shoot(
            float damageMultiplier,
            Enemy targetEnemy,
            List<IDamageable> _damageables)
        {
            for (var i = 0; i < _damageables.Count; i++)
            {
                IDamageable damageable = _damageables[i];
                DestructibleObject interactive = damageable as DestructibleObject;
                if (damageable == targetEnemy)
                {
                    _playerWeapon.HitDamageable(targetEnemy, customDamageMultiplier: damageMultiplier);
                }
                else if (interactive != null)
                {
                    _playerWeapon.HitDamageable(damageable);
                }
            }
            _onStart?.Invoke();
        }
        #endregion
    }
}
