/*
 * Area blast left by a tome projectile at each stop. Shoot fires _onStart, then deals damage
 * through the PlayerWeapon on the same object to every damageable within RadiusTertiary, scaled by
 * the given multiplier.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class DevouringTomeProjectileExplosion : Weapon
    {
        [Header("Events")]
        [SerializeField]
        private UnityEvent _onStart;
        private PlayerWeapon _playerWeapon;

        private void Awake()
        {
            // Unity runs Awake during Instantiate for an active object, so this is set before the
            // projectile calls Shoot.
            _playerWeapon = GetComponent<PlayerWeapon>();
        }
        public void Shoot(float damageMultiplier)
        {
            _onStart?.Invoke();
            var damageableEnemies = DamageableHelper.FindAllDamageablesInCircle(transform.position, RadiusTertiary);
            foreach (var enemy in damageableEnemies)
            {
                _playerWeapon.HitDamageable(enemy, 0, damageMultiplier);
            }
        }

        private void OnDrawGizmosSelected()
        {
            if (_data == null) { return; }
            Gizmos.DrawWireSphere(transform.position, RadiusTertiary);
        }
    }
}
