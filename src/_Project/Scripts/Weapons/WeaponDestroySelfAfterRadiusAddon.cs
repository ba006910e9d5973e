/*
 * Destroys its GameObject once it has moved a set distance from where it started. A spawner can
 * call Initialize with an explicit start and range; otherwise Start uses the current position and
 * the weapon radius picked by _weaponType. Either way only the first setup counts, and Update
 * compares squared distances to avoid a square root.
 */
using System;
using UnityEngine;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class WeaponDestroySelfAfterRadiusAddon : MonoBehaviour
    {
        [Header("Fallback Initialization Settings")]
        [SerializeField]
        private Weapon _weapon;
        [SerializeField]
        private WeaponType _weaponType;
        
        private Vector2 _startingPosition;
        private float _rangeSquared;
        private bool _isInitialized;

        public void Initialize(in Vector2 startingPosition, float range)
        {
            if (_isInitialized)
            {
                return;
            }
            
            _startingPosition = startingPosition;
            // For example, a range of 5 is stored as 25, and the object is destroyed once its
            // squared offset reaches 25, a distance of 5. A range of 0 destroys it on the first
            // Update.
            _rangeSquared = range * range;
            
            _isInitialized = true;
        }

        /// <summary>
        /// Skipped when Initialize has already run, as happens when the spawner calls it right
        /// after Instantiate, before Start.
        /// </summary>
        private void Start()
        {
            if (_isInitialized)
            {
                return;
            }

            _startingPosition = transform.position;
            _rangeSquared = GetWeaponRadiusSquared();
            
            _isInitialized = true;
        }

        private void Update()
        {
            if (((Vector2)transform.position - _startingPosition).sqrMagnitude >= _rangeSquared)
            {
                Destroy(gameObject);
            }
        }

        private float GetWeaponRadiusSquared()
        {
            // A _weaponType outside the three cases throws ArgumentOutOfRangeException during
            // Start.
            float weaponRadius = _weaponType switch
            {
                WeaponType.Primary => _weapon.Radius,
                WeaponType.Secondary => _weapon.RadiusSecondary,
                WeaponType.Tertiary => _weapon.RadiusTertiary,
                _ => throw new ArgumentOutOfRangeException()
            };
            return weaponRadius * weaponRadius;
        }
        
        private void OnValidate()
        {
            if (_weapon == null)
            {
                _weapon = GetComponent<Weapon>();
            }
        }
    }
}
