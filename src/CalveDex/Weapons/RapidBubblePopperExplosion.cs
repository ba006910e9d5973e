/*
 * Deals a one-time area hit on its first frame. Start finds every damageable within
 * _radiusMultiplier of the position set by Initialize and hits each one through the PlayerWeapon
 * component. It skips targets that the owning weapon reports as hit too recently. Initialize must
 * run before Start, because Start reads the weapon reference.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class RapidBubblePopperExplosion : Weapon
    {
        [Header("Local Dependencies")]
        
        [SerializeField]
        private PlayerWeapon _playerWeapon;

        [SerializeField]
        private float _radiusMultiplier;

        private RapidBubblePopperWeapon _rapidBubblePopperWeapon;

        public void Initialize(in Vector3 position, RapidBubblePopperWeapon weapon)
        {
            transform.position = position;
            _rapidBubblePopperWeapon = weapon;
        }

        private void Start()
        {
            var damageablesInCircle = DamageableHelper.FindAllDamageablesInCircle(transform.position, _radiusMultiplier);

            foreach (var damageable in damageablesInCircle)
            {
                // This check also records the hit time, so a target is damaged again only after
                // the weapon's HitTimerSecondary has passed.
                if (_rapidBubblePopperWeapon.CheckIfAlreadyAffected(damageable))
                    continue;
                
                _playerWeapon.HitDamageable(damageable);
            }
        }

        private void OnValidate()
        {
            if (!_playerWeapon)
            {
                _playerWeapon = GetComponent<PlayerWeapon>();
            }
        }
    }
}
