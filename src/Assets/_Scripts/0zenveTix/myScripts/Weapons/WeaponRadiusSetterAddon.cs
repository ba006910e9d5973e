/*
 * Holds serialized references to a weapon and a circle collider, along with a weapon type
 * (Secondary by default) and a multiplier (1 by default). Update and OnValidate do nothing, and
 * GetRadius returns 0.
 */
using CalveDex.Weapons.ScriptableConditions;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalveDex.Weapons
{
    [ExecuteAlways]
    [DisallowMultipleComponent]
    public class WeaponRadiusSetterAddon : MonoBehaviour
    {
        [Header("Local Dependencies")]
        [SerializeField] private Weapon _weapon;
        [SerializeField] private CircleCollider2D _circleCollider2D;
        
        [Header("Settings")]
        [SerializeField] private WeaponType _weaponType = WeaponType.Secondary;
        [SerializeField] private float _customMultiplierValue = 1f;
        
        private void Update()
        {
        }

        private float GetRadius()
        {
            return 0f;
        }

        private void OnValidate()
        {
        }
    }
}
