/*
 * Pushes enemies away from an origin transform just before one of the listed PlayerWeapons damages
 * them. Each hit rolls against KnockbackChance, and the force comes from the weapon's data as
 * picked by _weaponType. The origin defaults to this transform; it can follow the weapon's owner
 * when that changes, or be set through SetKnockbackOrigin.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    public class WeaponKnockbackAddon : MonoBehaviour
    {
        [Header("Local Dependencies")]
        [SerializeField]
        private Weapon _weapon;
        [SerializeField]
        private Transform _knockbackOriginTransform;
        [SerializeField]
        private PlayerWeapon[] _playerWeapons;
        
        [Header("Settings")]
        [SerializeField]
        private bool _isAutoSetKnockbackOriginOnOwnerChanged = true;
        [SerializeField]
        private WeaponType _weaponType;

        private void OnEnable()
        {
            // Subscribing in OnEnable means only an enabled addon reacts to hits and owner
            // changes.
            _weapon.WeaponOwnerChanged += OnWeaponOwnerChanged;

            foreach (PlayerWeapon playerWeapon in _playerWeapons)
            {
                playerWeapon.BeforeEnemyDamaged += OnBeforeEnemyDamaged;
            }
        }

        public void SetKnockbackOrigin(Transform knockbackOriginTransform)
        {
            _knockbackOriginTransform = knockbackOriginTransform;
        }

        private void OnWeaponOwnerChanged(Weapon owner)
        {
            if (!_isAutoSetKnockbackOriginOnOwnerChanged)
            {
                return;
            }

            SetKnockbackOrigin(owner.transform);
        }

        private void OnBeforeEnemyDamaged(Enemy enemy)
        {
            float chance = Random.value;
            if (_knockbackOriginTransform == null || _weapon == null)
            {
                // Without an origin or a weapon, the whole GameObject is destroyed when the next
                // hit arrives, and no knockback is applied.
                Destroy(gameObject);
                return;
            }
            // Random.value lies in 0..1. A KnockbackChance of 0.25 pushes on rolls up to 0.25 and
            // skips on a roll such as 0.3; a chance of 1 always pushes.
            if (chance > _weapon.KnockbackChance)
            {
                return;
            }

            // The direction runs from the origin to the enemy's center and is normalized, so only
            // GetKnockbackForce sets the strength. An enemy exactly at the origin gets a zero
            // vector and no push.
            Vector2 force = ((Vector2)(enemy.CenterPosition - _knockbackOriginTransform.position)).normalized * GetKnockbackForce();
            enemy.Knockback(force, _weapon.KnockbackDuration);
        }

        private float GetKnockbackForce()
        {
            // A _weaponType outside the three handled cases gives zero force.
            return _weaponType switch
            {
                WeaponType.Primary => _weapon.KnockbackForce,
                WeaponType.Secondary => _weapon.KnockbackForceSecondary,
                WeaponType.Tertiary => _weapon.KnockbackForceTertiary,
                _ => 0
            };
        }

        private void OnDisable()
        {
            foreach (PlayerWeapon playerWeapon in _playerWeapons)
            {
                playerWeapon.BeforeEnemyDamaged -= OnBeforeEnemyDamaged;
            }
        }
        
        private void OnValidate()
        {
            if (_weapon == null)
            {
                _weapon = GetComponent<Weapon>();
            }

            if (_knockbackOriginTransform == null)
            {
                _knockbackOriginTransform = transform;
            }

            // Editor defaults: the weapon and PlayerWeapons on this object, and this transform as
            // the origin, each filled only when empty.
            if (_playerWeapons == null || _playerWeapons.Length == 0)
            {
                _playerWeapons = GetComponents<PlayerWeapon>();
            }
        }
    }
}
