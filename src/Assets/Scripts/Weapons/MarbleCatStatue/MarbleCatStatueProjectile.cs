/*
 * Performs a strike that hits at once, spawned by MarbleCatStatueWeapon directly at its target.
 * One of the two Initialize overloads sets either an enemy or a destructible target, plus the
 * knockback origin, and Attack then hits that target through one PlayerWeapon. From Level 10,
 * Attack also hits every damageable within RadiusSecondary through a second PlayerWeapon.
 */
using DG.Tweening;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class MarbleCatStatueProjectile : Weapon
    {
        [Header("Local Dependencies")]
        [SerializeField]
        private PlayerWeapon _playerWeaponForTarget;

        /// <summary>
        /// A separate PlayerWeapon for the area hits, so they can be configured apart from the main
        /// hit.
        /// </summary>
        [SerializeField] private PlayerWeapon _playerWeaponForOthers;

        [SerializeField]
        private WeaponKnockbackAddon _weaponKnockbackAddon;

        private Enemy _targetEnemy;
        private DestructibleObject _destructibleObject;
        
        public void Initialize(MarbleCatStatueWeapon marbleCatStatueWeapon, Enemy targetEnemy)
        {
            _targetEnemy = targetEnemy;
            _weaponKnockbackAddon.SetKnockbackOrigin(marbleCatStatueWeapon.transform);
        }

        public void Initialize(MarbleCatStatueWeapon marbleCatStatueWeapon, DestructibleObject destructibleObject)
        {
            _destructibleObject = destructibleObject;
            _weaponKnockbackAddon.SetKnockbackOrigin(marbleCatStatueWeapon.transform);
        }

        public void Attack()
        {
            // The enemy target is checked first, then the destructible one; with neither set, only
            // the area check runs.
            if (_targetEnemy != null)
            {
                // The second argument is 0f for every hit this class makes.
                _playerWeaponForTarget.HitDamageable(_targetEnemy, 0f);
            }
            else if (_destructibleObject != null)
            {
                _playerWeaponForTarget.HitDamageable(_destructibleObject, 0f);
            }
            TryDamageOtherEnemies();
        }

        private void TryDamageOtherEnemies()
        {
            // Below level 10 only the single target is struck.
            if (Level >= 10)
            {
                DamageOtherEnemies();
            }
        }
        
        private void DamageOtherEnemies()
        {
            // The circle is centred on this projectile, which the weapon spawns at the target's
            // centre.
            var overlapCircle = DamageableHelper.FindAllDamageablesInCircle(transform.position, RadiusSecondary);
            foreach (var potentialTarget in overlapCircle)
            {
                _playerWeaponForOthers.HitDamageable(potentialTarget, 0f);
            }
        }
        
        private void OnDrawGizmosSelected()
        {
            if (Data == null)
            {
                return;
            }
            // Shows the area radius in the scene view when the object is selected, as long as
            // weapon data is assigned.
            Gizmos.DrawWireSphere(transform.position, Data.RadiusSecondary);
        }
        
        private void OnValidate()
        {
            // In the editor, fills the knockback addon from this GameObject when the field is left
            // empty.
            if (_weaponKnockbackAddon == null)
            {
                _weaponKnockbackAddon = GetComponent<WeaponKnockbackAddon>();
            }
        }
    }
}
