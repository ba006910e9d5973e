/*
 * Scales a transform by the ratio of the weapon's current value to its base value in weapon data:
 * radius for Primary, secondary radius for Secondary, tertiary duration for Tertiary. The weapon
 * is found in a parent on Awake and can be replaced through the IHaveWeapon setter before Start
 * runs, as WeaponVisualsSpawnerAddon does right after instantiating. Start records the untouched
 * scale, applies the ratio and subscribes to level-ups. Level-ups rescale only when
 * _isAutoChangeOnLevelUp is set.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace CalveDex.Weapons
{
    public class WeaponScalingByRadiusAddon : MonoBehaviour, IHaveWeapon
    {
        [Header("Local Dependencies")]
        [SerializeField] private Transform _toScaleTransform;

        [Header("Settings")]
        [SerializeField] private WeaponType _weaponType;
        [SerializeField] private bool _isAutoChangeOnLevelUp;
        
        public Weapon Weapon { private get; set; }

        /// <summary>
        /// Captured in Start, so each update scales from the prefab's scale instead of compounding
        /// earlier results.
        /// </summary>
        private Vector3 _originalScale = Vector3.one;
        
        private void Awake()
        {
            Weapon = GetComponentInParent<Weapon>();
        }

        private void OnLeveledUp(int currentLevel)
        {
            if (!_isAutoChangeOnLevelUp)
            {
                return;
            }
            
            UpdateLocalScale();
        }

        private void Start()
        {
            _originalScale = _toScaleTransform.localScale;
            
            if (Weapon == null)
            {
                return;
            }
            
            UpdateLocalScale();
            Weapon.Data.LeveledUp += OnLeveledUp;
        }

        public void RefreshVisuals()
        {
            UpdateLocalScale();
        }
        
        private void UpdateLocalScale()
        {
            // Example: a base radius of 2 and a current radius of 3 give 1.5, so a scale of
            // (1,1,1) becomes (1.5,1.5,1.5). An unhandled type makes both methods return -1,
            // giving a ratio of 1.
            float weaponRadius = GetRealRadius() / GetOriginalRadius();

            _toScaleTransform.localScale = (_originalScale * weaponRadius);
        }

        private float GetOriginalRadius()
        {
            switch (_weaponType)
            {
                case WeaponType.Primary:    return Weapon.Data.Radius;
                case WeaponType.Secondary:  return Weapon.Data.RadiusSecondary;
                case WeaponType.Tertiary:   return Weapon.Data.DurationTertiary;
                default:                    return -1f;
            }
        }
        
        private float GetRealRadius()
        {
            switch (_weaponType)
            {
                case WeaponType.Primary:    return Weapon.Radius;
                case WeaponType.Secondary:  return Weapon.RadiusSecondary;
                case WeaponType.Tertiary:   return Weapon.DurationTertiary;
                default:                    return -1f;
            }
        }
        
        private void OnDestroy()
        {
            if (Weapon == null)
            {
                return;
            }

            Weapon.Data.LeveledUp -= OnLeveledUp;
        }
    }
}
