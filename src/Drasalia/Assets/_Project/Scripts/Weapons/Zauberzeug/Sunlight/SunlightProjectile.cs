/*
 * Strikes every damageable within Radius of its position once, after an optional delay, through
 * the PlayerWeapon on the same object. The owner calls Initialize right after Instantiate to move
 * it onto the target enemy. Start runs later as a coroutine, so the hit uses that moved position.
 */
using System.Collections;
using UnityEngine;

namespace CalveDex.Weapons
{
    public class SunlightProjectile : Weapon
    {
        [SerializeField, Tooltip("Time in seconds until it damages, in case of animation.")]
        [Header("Settings")]
        private float _delayUntilHitEnemy = 0.25f;
        
        private PlayerWeapon _playerWeapon;

        private void Awake()
        {
            _playerWeapon = GetComponent<PlayerWeapon>();
        }

        public void Initialize(Enemy enemy)
        {
            transform.position = enemy.transform.position;
        }

        private IEnumerator Start()
        {
            // For a zero or negative delay the wait is skipped, so the hit lands in Start's first
            // run instead of after a yield.
            if (_delayUntilHitEnemy > float.Epsilon)
            {
                yield return new WaitForSeconds(_delayUntilHitEnemy);
            }
            
            var enemies = DamageableHelper.FindAllDamageablesInCircle(transform.position, Radius);

            foreach (var enemy in enemies)
            {
                _playerWeapon.HitDamageable(
                    enemy,
                    0,
                    1);
            }
        }

        private void OnDrawGizmosSelected()
        {
            // Returns before Radius is read while _data is unset.
            if (_data == null)
            {
                return;
            }
            
            Gizmos.DrawWireSphere(transform.position, Radius);
        }
    }
}
