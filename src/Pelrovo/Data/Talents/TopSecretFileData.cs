/*
 * Decides whether the Top Secret File is unlocked from its unlock conditions and keeps that result
 * once it is true. PermanentlyUnlocked is raised when a refresh first finds every condition
 * fulfilled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The unlock of the Top Secret File: unlocked by an unlock item found in a level.
/// </summary>
[CreateAssetMenu(fileName = "New Top Secret File Data", menuName = "Top Secret File")]
public class TopSecretFileData : ScriptableObject
{
    [SerializeField] private List<ScriptableCondition> _unlockConditions;

    public event Action<TopSecretFileData> PermanentlyUnlocked;

    private bool _isUnlocked;

    public void RefreshIsUnlocked()
    {
        if (_isUnlocked)
        {
            return;
        }

        _isUnlocked = EvaluateUnlockConditions();

        if (_isUnlocked)
        {
            PermanentlyUnlocked?.Invoke(this);
        }
    }

    /// <summary>
    /// Sets the flag without raising PermanentlyUnlocked, so a file that is already unlocked here
    /// never fires the event later.
    /// </summary>
    public void Initialize()
    {
        _isUnlocked = EvaluateUnlockConditions();
    }

    private bool EvaluateUnlockConditions()
    {
        // All returns true for an empty list, so a file with no conditions counts as unlocked.
        return _unlockConditions.All(condition => condition.IsFulfilled());
    }

    public bool TryFindUnlockItem(out TopSecretFileUnlockItemInfo topSecretFileUnlockItemInfo)
    {
        // Only the first condition of the item-acquired type is read; any later one of that type
        // is ignored.
        ScriptableCondition_IsAcquiredTopSecretFileUnlockItem scriptableCondition = _unlockConditions.FirstOrDefault(uc => uc is ScriptableCondition_IsAcquiredTopSecretFileUnlockItem) as ScriptableCondition_IsAcquiredTopSecretFileUnlockItem;
        if (scriptableCondition == null)
        {
            topSecretFileUnlockItemInfo = default;
            return false;
        }

        topSecretFileUnlockItemInfo = scriptableCondition.TopSecretFileUnlockItem;
        return true;
    }
}
