/*
 * Destroys its GameObject once the PlayerWeapon beside it has reported as many damaged enemies as
 * the weapon's Pierce, which is read at each hit. With Pierce 3 it goes on the third hit; with
 * Pierce 1 or less, on the first.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class WeaponPierceAddon : MonoBehaviour
    {
        private Weapon _weapon;
        private PlayerWeapon _playerWeapon;
        
        private int _enemiesDamagedCount;
        
        private void Awake()
        {
            _weapon = GetComponent<Weapon>();
            _playerWeapon = GetComponent<PlayerWeapon>();
            
            _playerWeapon.AfterEnemyDamaged += OnAfterEnemyDamaged;
        }

        private void Start()
        {
            _enemiesDamagedCount = 0;
        }
        
        private void OnAfterEnemyDamaged(Enemy enemy)
        {
            _enemiesDamagedCount++;

            if (_enemiesDamagedCount >= _weapon.Pierce)
            {
                Destroy(gameObject);
            }
        }
    }
}
