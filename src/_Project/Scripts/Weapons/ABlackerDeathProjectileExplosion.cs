/*
 * Deals one hit, through the PlayerWeapon on the same object, to every damageable inside
 * RadiusSecondary at the moment it starts, then raises _onStart for effects. Damageables that
 * enter the circle afterwards are not hit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class ABlackerDeathProjectileExplosion : Weapon
    {
        [Header("Events")]
        [SerializeField]
        private UnityEvent _onStart;
        
        private PlayerWeapon _playerWeapon;

        private void Awake()
        {
            _playerWeapon = GetComponent<PlayerWeapon>();
        }

        private void Start()
        {
            IEnumerable<IDamageable> damageablesInCircle = DamageableHelper.FindAllDamageablesInCircle(transform.position, RadiusSecondary);
            foreach (IDamageable damageable in damageablesInCircle)
            {
                _playerWeapon.HitDamageable(damageable);
            }
            
            _onStart?.Invoke();
        }
        
        /// <summary>
        /// Draws the hit radius in the scene view, only while the object is selected and _data is
        /// set.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            if (_data == null)
            {
                return;
            }
            
            Gizmos.DrawWireSphere(transform.position, RadiusSecondary);
        }
    }
}
