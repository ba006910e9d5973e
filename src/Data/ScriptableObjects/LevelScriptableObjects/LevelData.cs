/*
 * Defines a playable stage as an inspector asset: room counts, timers, bosses, victim, scene,
 * display text, challenge room data and balance config, plus shop and unlock data. Its unlock
 * state comes from a list of ScriptableCondition objects; the result is cached and, once true,
 * stays true, with PermanentlyUnlocked raised on the first transition seen by RefreshIsUnlocked.
 * As a shop item it is shown only when it has unlock conditions, counts as bought from the
 * persistent stage unlock record, and gets dearer as more stages are bought.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using Tymski;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "New Level Data", menuName = "Levels/Level Data")]
public class LevelData : ScriptableObject, IShopItemUnlockable, IShopItem
{
    [field: SerializeField]
    [field: Header("Challenge Room Settings")]
    public StageChallengeRoomDataContainer StageChallengeRoomDataContainer { get; private set; }
    [field: SerializeField] public ChallengeRoomModifierContainer ChallengeRoomModifierContainer { get; private set; }
    [field: SerializeField] public ChallengeRoomRewardContainer ChallengeRoomRewardContainer { get; private set; }

    [SerializeField]
    private LevelId levelId;

    /// <summary>
    /// FormerlySerializedAs lets assets saved under the old field name still load into it; only
    /// GetRandomWaveFromCollection and WaveCollectionCount read it.
    /// </summary>
    [FormerlySerializedAs("_waveCollections")]
    [Header("Enemy Wave Settings")]
    [SerializeField]
    private EnemyWaveCollection[] _deprecated_waveCollections;

    [Header("Level Settings")]
    [SerializeField]
    [FormerlySerializedAs("_extractionRoomCount")]
    private int _extractionRoomRequirement = 5;

    [SerializeField] private int _killRouteRoomRequirement = 2;
    [SerializeField] private int _saveRouteRoomRequirement = 3;
    [SerializeField] private float _extractionTime = 180f;
    [SerializeField] private float _bossFightTime = 135f;
    /// <summary>
    /// Min(2) keeps the inspector value at 2 or more.
    /// </summary>
    [field: Min(2)][field: SerializeField] public int WavesToClearBeforeBossEncounter { get; private set; } = 7;
    
    [SerializeField]
    private LevelRoomBalanceConfig _balanceConfig;
    [field: SerializeField]
    [field: Header("Endless Settings")]
    public bool IsEndless { get; private set; }
    
    [Header("Shop Specific")]
    [SerializeField]
    private float basePrice = 1500.0f;

    [Header("Character Settings")]
    [SerializeField]
    private Enemy _boss;
    [field: SerializeField]
    public List<Enemy> BossList { get; private set; }
    
    [SerializeField]
    private Enemy _rareSkeletonBug;
    [SerializeField]
    private VictimData _victim;
    public SpawnVictimInfo victimInfo;

    public int InitialBossArrowCount = 1;
    
    // References
    [SerializeField]
    private Tymski.SceneReference _levelScene;
    [SerializeField]
    [FormerlySerializedAs("_levelLocked")]
    private bool _forceLevelLocked;
    
    [SerializeField]
    private string _levelName;
    [SerializeField][TextArea]
    private string _levelDescription;

    [SerializeField]
    private Sprite levelSelectImage;
    
    [Header("Audio")]
    [SerializeField]
    private string _levelMusicName;
    
    [Header("Unlock Condition")]
    [SerializeField]
    private List<ScriptableCondition> _unlockConditions;
    /// <summary>
    /// Not serialized; only Initialize can set it back to false.
    /// </summary>
    private bool _isUnlocked;
    [SerializeField] [TextArea(2, 4)] 
    [FormerlySerializedAs("_compendiumDescription")]
    public string _compendiumDescriptionText;

    [field: SerializeField] public ShopPurchaseFeedbackManager.PURCHASE_EFFECT PurchaseEffect { get; private set; }
    
    public LevelId LevelId => levelId;
    
    public Enemy Boss => _boss;
    public VictimData Victim => _victim;
    public Enemy RareSkeletonBug => _rareSkeletonBug;

    public int WaveCollectionCount => _deprecated_waveCollections.Length;
    public int ExtractionRoomRequirement => _extractionRoomRequirement;
    public int KillRouteRoomRequirement => _killRouteRoomRequirement;
    public int SaveRouteRoomRequirement => _saveRouteRoomRequirement;
    public float ExtractionTime => _extractionTime;
    public float BossFightTime => _bossFightTime;
    public SceneReference LevelScene => _levelScene;
    public bool ForceLevelLocked => _forceLevelLocked;
    public string LevelName => _levelName;
    public string LevelDescription => _levelDescription;
    public Sprite LevelSelectImage => levelSelectImage;
    public float BasePrice => basePrice;
    public string LevelMusicName => _levelMusicName;

    public event Action<LevelData> PermanentlyUnlocked;

    #region IShopItem

    public bool IsShowInShop => IsUnlockable;
    public bool IsBought => GameplayManager.GetPlayerPersistenceStats().GetStageUnlockStage(levelId);
    public string ShopName => _levelName;
    public string ShopDescription => _compendiumDescriptionText;
    /// <summary>
    /// Each stage bought beyond the first adds 1.15 × basePrice: with 1500 and three stages bought,
    /// 1500 + 1500 × 1.15 × 2 = 4950; with zero or one bought the price is 1500. This stage counts
    /// toward the total once bought.
    /// </summary>
    public int ShopPrice => Mathf.RoundToInt(basePrice + basePrice * 1.15f * Mathf.Max(LevelDataContainer.GetAllLevelsBoughtCount() - 1, 0));
    public Sprite ShopIcon => levelSelectImage;
    /// <summary>
    /// Ownership is reported as level 0 or 1 against a limit of 1.
    /// </summary>
    public int CurrentLevel => IsBought ? 1 : 0;
    public int LevelLimit => 1;
    
    #endregion

    public bool IsUnlockable => _unlockConditions.Count > 0;

    /// <summary>
    /// Only the first condition is described; an empty list gives an empty string.
    /// </summary>
    public string UnlockConditionDescription => _unlockConditions.Count <= 0 ? string.Empty : _unlockConditions[0].GetDescription();
    IReadOnlyList<ScriptableCondition> IShopItemUnlockable.UnlockConditions => _unlockConditions;
    public bool IsUnlocked
    {
        get
        {
            // Once cached as unlocked, the conditions are not checked again.
            if (_isUnlocked) return true;
            
            RefreshIsUnlocked();
            return _isUnlocked;
        } 
    }

    /// <summary>
    /// Reads the first condition directly, so these two need a non-empty list.
    /// </summary>
    public int CurrentProgressAsInteger => _unlockConditions[0].GetProgressAsInteger();
    
    public int RequirementAsInteger => _unlockConditions[0].GetRequirementAsInteger();
    
    public void RefreshIsUnlocked()
    {
        if (_isUnlocked) return;

        // All returns true for an empty list, so a stage without conditions evaluates as unlocked.
        _isUnlocked = EvaluateUnlockConditions();
        if (_isUnlocked)
        {
            PermanentlyUnlocked?.Invoke(this);
        }
    }

    public bool IsDisplayAsUnlockedEvenWhenNotBought => false;

    #region Unlock logic

    public LevelRoomBalanceConfig BalanceConfig => _balanceConfig;

    public EnemyWaveData GetRandomWaveFromCollection()
    {
        // Only the first collection is ever drawn from; with none, the result is null.
        if(_deprecated_waveCollections.Length > 0)
            return _deprecated_waveCollections[0].GetRandomWave();
        
        return null;
    }

    public void Initialize()
    {
        // Sets the cache without raising PermanentlyUnlocked, so stages already unlocked at start
        // never raise it.
        _isUnlocked = EvaluateUnlockConditions();
    }

    private bool EvaluateUnlockConditions()
    {
        return _unlockConditions.All(condition => condition.IsFulfilled());
    }

    public void ForceUnlocked() 
    {
        // Marks progress only; _isUnlocked changes on the next IsUnlocked read or
        // RefreshIsUnlocked, which then raises the event.
        foreach (ScriptableCondition scriptableCondition in _unlockConditions)
        {
            scriptableCondition.Debug_SetProgressToFulfilled();
        }
    }

    public bool TryFindUnlockItem(out LevelUnlockItemInfo levelUnlockItemInfo)
    {
        // Takes the first condition of that type and ignores the rest; on a miss the out value is
        // the default struct.
        ScriptableCondition_IsAcquiredLevelUnlockItem scriptableCondition = _unlockConditions.FirstOrDefault(uc => uc is ScriptableCondition_IsAcquiredLevelUnlockItem) as ScriptableCondition_IsAcquiredLevelUnlockItem;
        if (scriptableCondition == null)
        {
            levelUnlockItemInfo = default;
            return false; 
        }
        
        levelUnlockItemInfo = scriptableCondition.LevelUnlockItemInfo;
        return true;
    }
    #endregion
}
