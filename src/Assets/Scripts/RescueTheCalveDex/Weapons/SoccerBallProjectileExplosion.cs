/*
 * Deals one burst of area damage where a soccer ball lands: Shoot passes everything the
 * RadiusTertiary circle search finds to the PlayerWeapon fetched in Awake, scaled by the given
 * multiplier, then raises _onStart.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class SoccerBallProjectileExplosion : Weapon
    {
        [Header("Events")]
        [SerializeField] private UnityEvent _onStart;

        private PlayerWeapon _playerWeapon;

        private void Awake()
        {
            _playerWeapon = GetComponent<PlayerWeapon>();
        }

        public void Shoot(float damageMultiplier)
        {
            var catDamageables = DamageableHelper.FindAllDamageablesInCircle(transform.position, RadiusTertiary);
            foreach (var damageable in catDamageables)
            {
                _playerWeapon.HitDamageable(damageable, 0, damageMultiplier);
            }
            _onStart?.Invoke();
        }

        /// <summary>
        /// Shows the damage radius in the editor once weapon data is assigned.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            if (_data == null)
                return;
            Gizmos.DrawWireSphere(transform.position, RadiusTertiary);
        }
    }
}
