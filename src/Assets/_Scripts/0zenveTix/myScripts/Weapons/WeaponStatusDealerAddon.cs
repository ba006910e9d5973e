/*
 * Applies configured statuses to an enemy around each hit of the PlayerWeapon, using one list
 * before the damage event and one after it. Handlers are attached in OnEnable and detached in
 * OnDisable, so a disabled component applies nothing. Each entry's status is applied only when all
 * of its conditions are fulfilled for the weapon. An entry with an empty condition list always
 * applies, and entries run in array order, so a status listed twice is applied twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Weapons.ScriptableConditions;
using UnityEngine;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class WeaponStatusDealerAddon : MonoBehaviour
    {
        [Header("Local Dependencies")]
        [SerializeField] private Weapon _weapon;
        [SerializeField] private PlayerWeapon _playerWeapon;

        [Header("Settings")]
        [SerializeField] private DealStatusInfo[] _beforeEnemyDamagedStatusesToApply;
        [SerializeField] private DealStatusInfo[] _afterEnemyDamagedStatusesToApply;
        
        private void OnEnable()
        {
            _playerWeapon.BeforeEnemyDamaged += OnBeforeEnemyDamaged;
            _playerWeapon.AfterEnemyDamaged += OnAfterEnemyDamaged;
        }
        
        private void OnDisable()
        {
            _playerWeapon.BeforeEnemyDamaged -= OnBeforeEnemyDamaged;
            _playerWeapon.AfterEnemyDamaged -= OnAfterEnemyDamaged;
        }
        
        private void OnBeforeEnemyDamaged(Enemy enemy)
        {
            foreach (DealStatusInfo statusInfo in _beforeEnemyDamagedStatusesToApply)
            {
                if (statusInfo.ApplyConditions.All(condition => condition.IsFulfilled(_weapon)))
                {
                    enemy.ApplyStatus(statusInfo.StatusType);
                }
            }
        }

        private void OnAfterEnemyDamaged(Enemy enemy)
        {
            foreach (DealStatusInfo statusInfo in _afterEnemyDamagedStatusesToApply)
            {
                if (statusInfo.ApplyConditions.All(condition => condition.IsFulfilled(_weapon)))
                {
                    enemy.ApplyStatus(statusInfo.StatusType);
                }
            }
        }

        /// <summary>
        /// Runs in the editor and fills missing references from the same GameObject, so the event
        /// wiring in OnEnable has a PlayerWeapon to use.
        /// </summary>
        private void OnValidate()
        {
            if (_weapon == null)
            {
                _weapon = GetComponent<Weapon>();
            }

            if (_playerWeapon == null)
            {
                _playerWeapon = GetComponent<PlayerWeapon>();
            }
        }

        /// <summary>
        /// Serializable so entries can be edited in the inspector; the conditions are exposed
        /// read-only.
        /// </summary>
        [Serializable]
        private struct DealStatusInfo
        {
            [field: SerializeField] public StatusType StatusType { get; private set; }
            public IReadOnlyList<WeaponScriptableCondition> ApplyConditions => _applyConditions;
            
            [SerializeField] private List<WeaponScriptableCondition> _applyConditions;
        }
    }
}
