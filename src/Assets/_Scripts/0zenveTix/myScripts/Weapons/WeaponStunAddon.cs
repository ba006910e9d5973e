/*
 * Subscribes on Awake to the PlayerWeapon's before-damage event and stuns the enemy when a random
 * value from 0 to 1 is at most StunChance. StunChance 0.25 stuns about a quarter of hits.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    public class WeaponStunAddon : MonoBehaviour
    {
        private Weapon _weapon;
        private PlayerWeapon _playerWeapon;
        
        private void Awake()
        {
            _weapon = GetComponent<Weapon>();
            _playerWeapon = GetComponent<PlayerWeapon>();
            
            _playerWeapon.BeforeEnemyDamaged += OnBeforeEnemyDamaged;
        }

        private void OnBeforeEnemyDamaged(Enemy enemy)
        {
            if (Random.value > _weapon.StunChance)
            {
                return;
            }

            enemy.ApplyStatus(StatusType.Stun);
        }
    }
}
