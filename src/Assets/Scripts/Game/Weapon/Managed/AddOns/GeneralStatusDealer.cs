/*
 * Applies status effects to enemies around the hits reported by a GeneralDamageDealer on the same
 * object. Two lists of entries are kept, one checked just before the damage and one just after.
 * Each entry names a status and a list of conditions, and the status is applied only when every
 * condition passes. Handlers are subscribed while the component is enabled and removed when it is
 * disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[DisallowMultipleComponent]
public class GeneralStatusDealer : MonoBehaviour
{
    [Header("Local Dependencies")]

    [SerializeField] private GeneralDamageDealer _damageDealer;

    [Header("Settings")]

    [SerializeField] private DealStatusInfo[] _beforeEnemyDamagedStatusesToApply;
    [SerializeField] private DealStatusInfo[] _afterEnemyDamagedStatusesToApply;

    private void OnEnable()
    {
        _damageDealer.BeforeEnemyDamaged += OnBeforeEnemyDamaged;
        _damageDealer.AfterEnemyDamaged += OnAfterEnemyDamaged;
    }

    private void OnDisable()
    {
        _damageDealer.BeforeEnemyDamaged -= OnBeforeEnemyDamaged;
        _damageDealer.AfterEnemyDamaged -= OnAfterEnemyDamaged;
    }

    private void OnBeforeEnemyDamaged(Enemy enemy)
    {
        // All stops at the first false condition, so later ones such as a random roll are not
        // evaluated; an empty condition list counts as fulfilled, so that status is always
        // applied.
        foreach (DealStatusInfo statusInfo in _beforeEnemyDamagedStatusesToApply)
        {
            bool doesMeetConditionsToDealStatus =
                statusInfo.ApplyConditions.All(condition => condition.IsFulfilled());

            if (doesMeetConditionsToDealStatus)
            {
                enemy.ApplyStatus(statusInfo.StatusType);
            }
        }
    }

    private void OnAfterEnemyDamaged(Enemy enemy)
    {
        // Same rule as the pre-damage list, but here the enemy has already taken the hit.
        foreach (DealStatusInfo statusInfo in _afterEnemyDamagedStatusesToApply)
        {
            bool doesMeetConditionsToDealStatus =
                statusInfo.ApplyConditions.All(condition => condition.IsFulfilled());

            if (doesMeetConditionsToDealStatus)
            {
                enemy.ApplyStatus(statusInfo.StatusType);
            }
        }
    }

    private void OnValidate()
    {
        if (_damageDealer == null)
        {
            _damageDealer = GetComponent<GeneralDamageDealer>();
        }

        // Lets each condition run its own editor-time checks against this component; null entries
        // are skipped here.
        foreach (DealStatusInfo statusInfo in _beforeEnemyDamagedStatusesToApply)
        {
            foreach (GeneralScriptableCondition condition in statusInfo.ApplyConditions)
            {
                condition?.OnValidate(this);
            }
        }

        foreach (DealStatusInfo statusInfo in _afterEnemyDamagedStatusesToApply)
        {
            foreach (GeneralScriptableCondition condition in statusInfo.ApplyConditions)
            {
                condition?.OnValidate(this);
            }
        }
    }

    [Serializable]
    private struct DealStatusInfo
    {
        [SerializeField]
        private StatusType _statusType;

        /// <summary>
        /// SerializeReference stores the concrete condition subclasses in the list rather than only
        /// the abstract base type.
        /// </summary>
        [SubclassSelector]
        [SerializeReference]
        private List<GeneralScriptableCondition> _applyConditions;

        public StatusType StatusType
        {
            readonly get => _statusType;
            private set => _statusType = value;
        }

        public IReadOnlyList<GeneralScriptableCondition> ApplyConditions
        {
            get => _applyConditions;
        }
    }
}
