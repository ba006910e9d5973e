/*
 * Keeps whether the Compendium is unlocked, judged from its unlock conditions. Once true the flag
 * stays true, and the first refresh that finds every condition fulfilled raises
 * PermanentlyUnlocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The unlock of the Compendium: its button stays hidden until the unlock conditions are fulfilled.
/// </summary>
[CreateAssetMenu(fileName = "New Compendium Data", menuName = "Compendium")]
public class CompendiumData : ScriptableObject
{
    [SerializeField] private List<ScriptableCondition> _unlockConditions;

    public event Action<CompendiumData> PermanentlyUnlocked;

    private bool _isUnlocked;

    /// <summary>
    /// Reading this while locked re-evaluates the conditions, so a read can itself raise
    /// PermanentlyUnlocked.
    /// </summary>
    public bool IsUnlocked
    {
        get
        {
            if (_isUnlocked)
            {
                return true;
            }

            RefreshIsUnlocked();
            return _isUnlocked;
        }
    }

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
    /// Sets the flag without the event, so an unlock that is already fulfilled here is never
    /// announced.
    /// </summary>
    public void Initialize()
    {
        _isUnlocked = EvaluateUnlockConditions();
    }

    private bool EvaluateUnlockConditions()
    {
        return _unlockConditions.All(condition => condition.IsFulfilled());
    }
}
