/*
 * Strikes a spot after a delay. Initialize moves the projectile to the enemy's position once and
 * doesn't follow it afterwards. Start waits Duration seconds, hits everything the RadiusSecondary
 * circle search finds, then raises OnAttackOver so SolarStormWeapon can count the strike as
 * finished.
 */
using System;
using System.Collections;
using UnityEngine;

namespace CalveDex.Weapons
{
    public class SolarStormProjectile : Weapon
    {
        public event Action OnAttackOver;
        
        [Header("Local Dependencies")]
        [SerializeField] private PlayerWeapon _playerWeapon;
        public void Initialize(Enemy enemy)
        {
            transform.position = enemy.transform.position;
        }

        private IEnumerator Start()
        {            
            var duration = Duration;
            // A Duration at or below float.Epsilon skips the wait, so the strike lands on the
            // first frame.
            if (duration > float.Epsilon)
            {
                yield return new WaitForSeconds(duration);
            }

            var catDamageables = DamageableHelper.FindAllDamageablesInCircle(transform.position, RadiusSecondary);
            foreach (var damageable in catDamageables)
            {
                _playerWeapon.HitDamageable(damageable);
            }
            OnAttackOver?.Invoke();
        }

        private void OnDrawGizmosSelected()
        {
            if (_data == null)
                return;
            Gizmos.DrawWireSphere(transform.position, Radius);
        }

        private void OnValidate()
        {
            if (_playerWeapon == null)
                _playerWeapon = GetComponent<PlayerWeapon>();
        }
    }
}
