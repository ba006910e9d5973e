/*
 * Applies repeated damage through the PlayerWeapon on the same object. Each successful hit puts
 * the target on a HitTimer cooldown and adds bonus damage based on how many damageables
 * DamageableToCooldown holds.
 */
using System.Linq;
using UnityEngine;

namespace CalveDex.Weapons
{
    public class WeaponAutoDamageOverTimeAddon : DamageOverTimeAddon, IDamageableHandler
    {
        [Header("Settings")]
        [SerializeField]
        private bool _stopDamagingEnemiesAfterPierce;
        
        private Weapon _weapon;
        private PlayerWeapon _playerWeapon;

        private int _uniqueEnemiesDamagedCount;

        private void Awake()
        {
            _weapon = GetComponent<Weapon>();
            _playerWeapon = GetComponent<PlayerWeapon>();
        }

        protected override HitDamageableInfo HitDamageable_Internal(IDamageable damageable)
        {
            // With the flag on, once the count of distinct enemies reaches Pierce, every hit
            // fails, including hits on enemies already damaged. For example, with Pierce 3, all
            // damage stops after the third new enemy.
            if (_stopDamagingEnemiesAfterPierce &&  _uniqueEnemiesDamagedCount >= _weapon.Pierce)
            {
                return new HitDamageableInfo
                {
                    IsHitSuccessful = false
                };
            }
            
            float bonusDamage = _weapon.GetBonusDamageFromEnemiesDamagedCount(DamageableToCooldown.Count);
            _playerWeapon.HitDamageable(damageable, bonusDamage);
            // An enemy counts as new only when DamageableToCooldown has no entry for it at the
            // time this hit runs.
            if (damageable is Enemy && !DamageableToCooldown.ContainsKey(damageable))
            {
                _uniqueEnemiesDamagedCount++;
            }
            
            return new HitDamageableInfo
            {
                IsHitSuccessful = true,
                CooldownDuration = _weapon.HitTimer
            };
        }
    }
}
