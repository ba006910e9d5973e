/*
 * Holds the global nightmare-mode data: unlock conditions and settings assets loaded synchronously
 * from Addressables labels, plus an unlock flag stored in the player persistence stats. Initialize
 * must run before use, since the default instance leaves both lists null. While the persisted flag
 * is false, IsUnlocked re-evaluates every condition, then saves and announces the unlock the first
 * time they all pass. Settings entries are bound by reflection to members of
 * CurrentRunNightmareModeData named in their data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AddressableAssets;

public class NightmareModeData
{
    private const string UNLOCKCONDITION_LABEL = "nightmaremode_unlock";
    private const string SETTINGS_LABEL = "nightmaremode_settings";
    
    static NightmareModeData _instance = new NightmareModeData();
    
    private List<NightmareModeSettingsData> _allSettingsData;
    private List<ScriptableCondition> _unlockConditions;

    public event Action<NightmareModeData> PermanentlyUnlocked;
    
    public bool IsUnlocked
    {
        get
        {
            if (IsUnlockedPersistent)
                return true;
            
            RefreshIsUnlocked();
            return IsUnlockedPersistent;
        }
    }

    public bool IsUnlockedPersistent
    {
        get => CalveDex.Managers.GameplayManager.GetPlayerPersistenceStats().isNightmareModeUnlocked;
        set => CalveDex.Managers.GameplayManager.GetPlayerPersistenceStats().isNightmareModeUnlocked = value;
    }
    
    public IReadOnlyList<NightmareModeSettingsData> AllSettingsData => _allSettingsData;

    public IReadOnlyList<ScriptableCondition> UnlockConditions => _unlockConditions;

    public string UnlockConditionDescription
    {
        get
        {
            if (_unlockConditions.Count == 0)
                return string.Empty;
            
            return _unlockConditions[0].GetDescription();
        }
    }
    
    public static void Initialize()
    {
        // A fresh instance replaces the static one, so PermanentlyUnlocked handlers attached to
        // the earlier instance stay on that object.
        NightmareModeData instance = new NightmareModeData();
        
        var unlockConditionHandle = Addressables.LoadAssetsAsync<ScriptableCondition>(UNLOCKCONDITION_LABEL, null);
        // If the loaded result is not a List, the as cast gives null and an empty list is used
        // instead.
        instance._unlockConditions = unlockConditionHandle.WaitForCompletion() as List<ScriptableCondition> ?? new List<ScriptableCondition>();
        
        _instance = instance;

        // Must come after the assignment above, since it writes through Get().
        InitializeSettingsData();
    }

    private static void InitializeSettingsData()
    {
        var settingsDataHandle = Addressables.LoadAssetsAsync<NightmareModeSettingsData>(SETTINGS_LABEL, null);
        Get()._allSettingsData = settingsDataHandle.WaitForCompletion().OrderBy(data => data.NightmareModeSettingsId).ToList();

        if (Get()._allSettingsData == null)
            return;

        foreach (var data in Get()._allSettingsData)
        {
            // FirstOrDefault leaves the field or property null when no public member has the given
            // name.
            data.NightmareModeSettingsField = typeof(CurrentRunNightmareModeData).GetFields().FirstOrDefault(f => f.Name == data.NightmareModeSettingsFieldName);
            data.NightmareModeSettingsRankModifierProperty = typeof(CurrentRunNightmareModeData).GetProperties().FirstOrDefault(p => p.Name == data.NightmareModeSettingsRankModifierPropertyName);
        }
    }

    public static NightmareModeData Get()
    {
        return _instance;
    }

    public NightmareModeSettingsData FindSettingsData(NightmareModeSettingsId id)
    {
        // First throws if no entry has the id.
        return _instance._allSettingsData.First(data => data.NightmareModeSettingsId == id);
    }

    public int GetTotalRank()
    {
        return _allSettingsData.Sum(data => data.GetRank());
    }
    
    public void RefreshIsUnlocked()
    {
        if (IsUnlockedPersistent)
            return;

        // All() is true for an empty list, so with no conditions loaded the mode unlocks on the
        // first check; the event fires only on the change from locked to unlocked.
        IsUnlockedPersistent = EvaluateUnlockConditions();
        if (IsUnlockedPersistent)
        {
            PermanentlyUnlocked?.Invoke(this);
        }
    }
    
    private bool EvaluateUnlockConditions()
    {
        return _unlockConditions.All(condition => condition.IsFulfilled());
    }
}
