using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine.AddressableAssets;

/// <summary>
/// Holds global values regarding the game's current Rare Bug status
/// </summary>
public class RareBug
{
    private const string UNLOCKCONDITION_LABEL = "rarebug_unlock";
    
    /// <summary>
    /// Replaced by Initialize. Until then this instance has no condition list, so Initialize must
    /// run before conditions, the description or IsUnlocked are read.
    /// </summary>
    private static RareBug _instance = new();
    private List<ScriptableCondition> _unlockConditions;

    /// <summary>
    /// Invoked only when IsUnlocked becomes true for the first time.
    /// </summary>
    public event Action<RareBug> PermanentlyUnlocked;

    /// <summary>
    /// Get the Unlock Conditions of the Rare Bug
    /// </summary>
    public IReadOnlyList<ScriptableCondition> UnlockConditions => _unlockConditions;

    /// <summary>
    /// Get the Condition Description of this unlockable
    /// </summary>
    public string UnlockConditionDescription
    {
        get
        {
            if (_unlockConditions.Count > 0)
                return _unlockConditions[0].GetDescription();
            
            return string.Empty;
        }
    }

    /// <summary>
    /// Check if the unlocks conditions are fulfilled and the rare bug is unlocked.
    /// </summary>
    public bool IsUnlocked
    {
        get
        {
            // Once the persistent flag is true, the conditions are never evaluated again.
            if (IsUnlockedPersistent)
                return true;
            
            RefreshIsUnlocked();
            return IsUnlockedPersistent;
        }
    }
    
    public bool showNotification = false;

    /// <summary>
    /// Initialize the Rare Bug data with the saved values
    /// </summary>
    public static void Initialize()
    {
        // A fresh instance is swapped in, so handlers subscribed to PermanentlyUnlocked on the
        // previous instance do not carry over.
        var instance = new RareBug();
        // WaitForCompletion blocks the calling thread until every asset with this label has
        // loaded.
        var list = Addressables.LoadAssetsAsync<ScriptableCondition>(UNLOCKCONDITION_LABEL, null).WaitForCompletion();

        // Falls back to an empty list if the result is not a List. With no conditions, All returns
        // true, so the rare bug then counts as unlocked.
        instance._unlockConditions = list as List<ScriptableCondition> ?? new List<ScriptableCondition>();
        
        _instance = instance;
    }

    /// <summary>
    /// Check whether this Rare Bug is unlocked.
    /// </summary>
    /// <remarks>
    /// This value is persistently saved in PlayerPersistence;
    /// </remarks>
    public bool IsUnlockedPersistent
    {
        get => GameplayManager.GetPlayerPersistenceStats().isRareBugsUnlocked;
        set => GameplayManager.GetPlayerPersistenceStats().isRareBugsUnlocked = value;
    }

    /// <summary>
    /// Attempt to unlock the rare bug if it's not yet unlocked and the conditions are all fulfilled.
    /// </summary>
    /// <remarks>
    /// This method is mostly redundant. Using the IsUnlocked property is sufficient
    /// except in a few situations where we want to listen to a specific event
    /// that happens only when the rare bug is unlocked.
    ///
    /// If you just need to check whether the rare bug is unlocked, use IsUnlocked.
    ///
    /// Note: This method doesn't invoke the event if the rare bug is *already* unlocked.
    /// </remarks>
    public void RefreshIsUnlocked()
    {
        if (IsUnlockedPersistent)
            return;
        
        // The result is written to persistent stats even when it is false.
        IsUnlockedPersistent = EvaluateUnlockConditions();
        
        if (IsUnlockedPersistent)
        {
            // showNotification is held per instance and not saved, so this only stops a second
            // tutorial entry from this same instance.
            if (!showNotification)
            {
                UtilityManager.Services.unlocksTutorial.Add("Rarebug");
                showNotification = true;
            }
            // Raised after the persistent flag is set, so handlers reading IsUnlocked see true.
            PermanentlyUnlocked?.Invoke(this);
        }
    }

    /// <summary>
    /// Check if all the unlocks conditions is fulfilled and return the result.
    /// </summary>
    private bool EvaluateUnlockConditions() => _unlockConditions.All(condition => condition.IsFulfilled());

    public static RareBug Get() => _instance;
}
