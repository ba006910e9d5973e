/*
 * Holds the partner system's shared state as a replaceable singleton. Initialize synchronously
 * loads the unlock conditions and partner assets through Addressables labels. IsUnlocked reads a
 * persisted flag and evaluates the conditions only until they first pass, at which point the flag
 * is saved and PermanentlyUnlocked fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

using CalveDex.Managers;


public class PartnerSystemData
{
    private const string UNLOCKCONDITION_LABEL = "partnersystem_unlock";
    private const string SETTINGS_LABEL = "partner";

    public event Action<PartnerSystemData> PermanentlyUnlocked;
    
    
    private List<PartnerData> _allSettingsData = new List<PartnerData>();
    private List<ScriptableCondition> _unlockConditions = new List<ScriptableCondition>();

    /// <summary>
    /// Starts as an empty instance, so Get works before Initialize but returns no partners or
    /// conditions.
    /// </summary>
    private static PartnerSystemData _instance = new PartnerSystemData();

    public static PartnerSystemData Get()
    {
        return _instance;
    }

    public bool IsUnlocked
    {
        get
        {
            if (IsUnlockedPersistent)
            {
                return true;
            }

            RefreshIsUnlocked();
            return IsUnlockedPersistent;
        }
    }

    public bool IsUnlockedPersistent
    {
        get => GameplayManager.GetPlayerPersistenceStats().isPartnerSystemUnlocked;
        set => GameplayManager.GetPlayerPersistenceStats().isPartnerSystemUnlocked = value;
    }
    
    public IReadOnlyList<PartnerData> AllSettingsData => _allSettingsData;
    public IReadOnlyList<ScriptableCondition> UnlockConditions => _unlockConditions;

    public string UnlockConditionDescription =>
        _unlockConditions.Count > 0
            ? _unlockConditions[0].GetDescription()
            : string.Empty;

    public static void Initialize()
    {
        PartnerSystemData instance = new PartnerSystemData();
        AsyncOperationHandle<IList<ScriptableCondition>> op = Addressables.LoadAssetsAsync<ScriptableCondition>(UNLOCKCONDITION_LABEL, null);
        // Blocks until loading finishes; a result that is not a List falls back to an empty list.
        instance._unlockConditions = op.WaitForCompletion() as List<ScriptableCondition> ?? new List<ScriptableCondition>();
        
        // The new instance must be published before InitializeSettingsData runs, because that
        // method writes the partner list through Get().
        _instance = instance;
        InitializeSettingsData();
    }

    public static void InitializePartnerScreenUnlockables()
    {
        foreach (PartnerData partnerData in PartnerSystemData.Get().AllSettingsData)
        {
            EndScreenUnlockable unlockable = new EndScreenUnlockable
            {
                icon = partnerData.Icon,
                iconName = $"Partner: {partnerData.PartnerName}"
            };
            
            UtilityManager.Services.endScreenUnlockables.Add(unlockable);
        }
    }

    private static void InitializeSettingsData()
    {
        AsyncOperationHandle<IList<PartnerData>> allSettingsDataOp = Addressables.LoadAssetsAsync<PartnerData>(SETTINGS_LABEL, null);
        
        // Partners are sorted by PartnerName, which sets the row order of the partner screen.
        Get()._allSettingsData = allSettingsDataOp.WaitForCompletion()
            .OrderBy(data => data.PartnerName)
            .ToList();
    }
    
    public void RefreshIsUnlocked()
    {
        // Conditions are not re-evaluated once the persisted flag is set, and the event fires only
        // on the call that flips the flag.
        if (IsUnlockedPersistent) return;
        
        IsUnlockedPersistent = EvaluateUnlockConditions();
        
        if (IsUnlockedPersistent)
        {
            PermanentlyUnlocked?.Invoke(this);
        }
    }

    private bool EvaluateUnlockConditions()
    {
        // All returns true for an empty list, so with no conditions loaded the system counts as
        // unlocked.
        return _unlockConditions.All(condition => condition.IsFulfilled());
    }
}
