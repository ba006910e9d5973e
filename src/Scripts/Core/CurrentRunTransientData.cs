/*
 * Collects one run's statistics in memory and, when the run ends, merges them into the persistent
 * player progression stats and saves them. Gameplay code reaches the shared instance through Get()
 * and calls the On, Add, Increase and Set methods as things happen; listeners subscribe to the C#
 * events and UnityEvents those methods raise. ApplyRunTransientsToPersistentData folds each
 * counter into the persistent record, refreshes unlocks and title-screen notifications, then calls
 * SaveSystem.SaveProgression. ClearRunTransientData swaps in a fresh instance so the next run
 * starts from empty collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex;
using CalveDex.Managers;
using CalveDex.Pawns;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A plain class, not a MonoBehaviour. Events raised on one instance reach only handlers subscribed
/// to that instance, so listeners must subscribe again after ClearRunTransientData replaces it.
/// </summary>
public class CurrentRunTransientData
{
    public bool hasUsedMovementControlsThisRun;
    /// <summary>
    /// HP at the end of each room, appended by AddRoomToHpFinished; at apply time only the entries
    /// at or below 20 are counted.
    /// </summary>
    public readonly List<float> hpFinishedInRooms = new List<float>();
    public event Action HighestRoomsClearedConsecutivelyWithoutDamageChanged;
    public event Action HpFinishedInRoomsChanged;

    /// <summary>
    /// Observable counters are read and written through .Value; the plain int and float fields
    /// beside them raise no change notification.
    /// </summary>
    public Observable<int> firefliesConsumed;
    public Observable<int> eggheadsConsumed;
    public float expGained;
    public Observable<int> bigExpBugsEaten;
    public Observable<int> bugsEaten;
    /// <summary>
    /// Passed to the persistent AddCoins when the run is applied.
    /// </summary>
    public int coinsEarned;
    public int coinsEarnedWithoutNightmareBonus;
    public Observable<int> moneyBagsCollected;
    public Observable<int> familiarSummoned;
    public int levelReached;
    /// <summary>
    /// Added to totalRoomsCleared for stage levels and to totalWaveCleared for endless levels when
    /// the run is applied.
    /// </summary>
    public int roomsCleared;
    public Observable<int> challengeRoomsCompleted;
    public Observable<int> enemiesDefeatedBySpecialAttack;
    public Observable<float> damageDealtUsingSpecialAttack;
    /// <summary>
    /// Keyed by the defeated enemy's Data.UniqueId and filled by OnEnemyDefeated.
    /// </summary>
    public readonly Dictionary<string, int> enemiesKilledCount = new Dictionary<string, int>();
    public readonly Dictionary<FamiliarId, int> foundFamiliars = new Dictionary<FamiliarId, int>();
    /// <summary>
    /// Filled by OnEnemyDefeatedWithCharacter. At apply time every entry is credited to
    /// currentlyUsedCharacter as it is at that moment.
    /// </summary>
    public readonly Dictionary<string, int> enemiesKilledWithCharacterCount = new Dictionary<string, int>();
    /// <summary>
    /// These per-character totals are keyed by currentlyUsedCharacter at the moment each Increase
    /// method runs, so switching characters mid-run splits the totals between them.
    /// </summary>
    public readonly Dictionary<PlayableCharacter, float> damageTaken = new();
    public readonly Dictionary<PlayableCharacter, float> weaponDamageDealt = new();
    public readonly Dictionary<PlayableCharacter, float> specialAttackDamageDealt = new();
    /// <summary>
    /// Float counts of defeats, filled by IncreaseWeaponDefeated and IncreaseSpecialDefeated and
    /// summed per character on apply.
    /// </summary>
    public readonly Dictionary<PlayableCharacter, float> enemiesKilledViaWeapon = new();
    public readonly Dictionary<PlayableCharacter, float> enemiesKilledViaSpecial = new();
    public event Action HighestOwnedWeaponLevelChanged;
    public event Action HighestOwnedTalentLevelChanged;
    public event Action UniquePowerUpPickedUp;
    public event Action PowerUpPickedUp;
    /// <summary>
    /// Current no-damage streak, set back to 0 by
    /// ClearRoomsClearedConsecutivelyWithoutDamageChanged; the highest field keeps the run's best
    /// streak, and only the best is merged.
    /// </summary>
    public int currentRoomsClearedConsecutivelyWithoutDamage;
    public int highestRoomsClearedConsecutivelyWithoutDamage;
    public Observable<float> damageDealt;
    public Observable<float> damageReceived;
    /// <summary>
    /// Running count of endless waves cleared; highestEndlessModeWaveClearCount follows it upward
    /// and is the value merged into persistent stats.
    /// </summary>
    public int currentEndlessModeWaveClearCount;
    public int highestEndlessModeWaveClearCount;
    /// <summary>
    /// Key for the per-character dictionaries; set through SetCurrentlyCharacterUsed.
    /// </summary>
    public PlayableCharacter currentlyUsedCharacter;
    public Observable<int> artifactsCollected;
    /// <summary>
    /// Backing fields of RerollsRemaining and BanishRemaining; writing these fields directly skips
    /// onRerollsChanged and onBanishChanged.
    /// </summary>
    public int rerollsRemaining;
    public int banishRemaining;
    public float startTime;
    public float currentLevelTime;
    /// <summary>
    /// Of these flags, only hasSaveVictim, hasKillBoss and hasUsedCoffin are reset at the end of
    /// ApplyRunTransientsToPersistentData.
    /// </summary>
    public bool hasSaveVictim;
    public bool hasKillBoss;
    public bool isLiftBanishLimits;
    public bool hasUsedCoffin;
    /// <summary>
    /// When true at apply time, SetTopSecretFile is called on the persistent stats.
    /// </summary>
    public bool isTopSecretFileUnlockItemFound;

    public event Action EndlessModeWaveClearCountChange;

    public event Action EnemiesKilledCountChanged;
    public event Action FoundFamiliarsCountChanged;
    public event Action KillEnemyUsingCharacter;

    /// <summary>
    /// Crowns are kept as two running totals; the spendable amount is their difference.
    /// </summary>
    private int _crownsCollected;
    private int _crownsConsumed;
    /// <summary>
    /// Setting either total raises CurrentConsumableCrownsChanged with the new difference; for
    /// example, 5 collected and 2 consumed sends 3.
    /// </summary>
    public int CrownsCollected
    {
        get => _crownsCollected;
        set
        {
            _crownsCollected = value;
            CurrentConsumableCrownsChanged?.Invoke(CurrentConsumableCrowns);
        }
    }

    public int CrownsConsumed
    {
        get => _crownsConsumed;
        set
        {
            _crownsConsumed = value;
            CurrentConsumableCrownsChanged?.Invoke(CurrentConsumableCrowns);
        }
    }

    public event Action<int> CurrentConsumableCrownsChanged;

    /// <summary>
    /// Not clamped: 2 collected and 5 consumed gives -3.
    /// </summary>
    public int CurrentConsumableCrowns => _crownsCollected - _crownsConsumed;

    /// <summary>
    /// The single shared instance returned by Get(). The static initializer creates it, so Get()
    /// has a value before any run starts.
    /// </summary>
    private static CurrentRunTransientData currentRunData = new CurrentRunTransientData();

    public event Action CurrentlyUsedCharacterCountChanged;
    public event Action VictimsSavedChanged;
    public event Action VictimsDoomedChanged;

    /// <summary>
    /// Counts per victim id from OnSaveVictim; at apply time each entry is also credited to
    /// currentlyUsedCharacter and marks the current level.
    /// </summary>
    public Dictionary<string, int> victimsSaved = new Dictionary<string, int>();
    /// <summary>
    /// Raised once per AddActiveNightmareModeSettings call and summed into the persistent
    /// nightmarePlayAmount.
    /// </summary>
    public Dictionary<NightmareModeSettingsId, int> nightmareModePlayed =
        new Dictionary<NightmareModeSettingsId, int>();
    public Dictionary<string, int> victimsDoomed = new Dictionary<string, int>();

    /// <summary>
    /// Highest level seen per weapon this run. OnWeaponLevelChanged only raises it, and the merge
    /// into persistent stats keeps the larger value.
    /// </summary>
    public Dictionary<WeaponId, int> highestOwnedWeaponLevel = new Dictionary<WeaponId, int>();
    /// <summary>
    /// Only the keys matter here: the apply step and SetLevelClearedWithWeapons iterate the keys
    /// and ignore the bool values.
    /// </summary>
    public Dictionary<WeaponId, bool> weaponDiscover = new Dictionary<WeaponId, bool>();
    public Dictionary<TalentId, bool> talentDiscover = new Dictionary<TalentId, bool>();
    public Dictionary<string, bool> enemyDiscover = new Dictionary<string, bool>();
    public Dictionary<TalentId, int> highestOwnedTalentLevel = new Dictionary<TalentId, int>();
    public readonly Dictionary<string, int> powerUpsPickedUp = new Dictionary<string, int>();
    /// <summary>
    /// Holds the latest count given to SetLevelClearedWithNightmareModes for each level; the merge
    /// into persistent stats keeps the larger of stored and run value.
    /// </summary>
    public readonly Dictionary<LevelId, int> levelClearedWithNightmareModes = new Dictionary<LevelId, int>();
    public readonly Dictionary<PlayableCharacter, int> endlessModeHighestWave = new Dictionary<PlayableCharacter, int>();
    /// <summary>
    /// Fastest defeat time per boss id this run; AddBossLeastTimeDefeated only replaces a stored
    /// time with a smaller one.
    /// </summary>
    public readonly Dictionary<string, float> bossToLeastTimeDefeated = new();
    /// <summary>
    /// Boss id, then level, then defeat type, then a flag. SetBossDefeated only inserts true, and
    /// the apply step forwards only true entries.
    /// </summary>
    public readonly Dictionary<string, Dictionary<LevelId, Dictionary<BossDefeatedType, bool>>> bossesDefeated = new();
    /// <summary>
    /// Per-character count of level beats, raised by SetLevelHasBeatenWithCharacter and handed to
    /// the persistent setter on apply.
    /// </summary>
    public readonly Dictionary<PlayableCharacter, Dictionary<LevelId, int>> characterBeatLevel = new();
    public readonly Dictionary<PlayableCharacter, Dictionary<string, int>> characterBeatEnemy = new();
    /// <summary>
    /// Per-character special attack uses, summed into the persistent counter on apply.
    /// </summary>
    public readonly Dictionary<PlayableCharacter, int> characterSpecialAttackCounter = new();
    public readonly Dictionary<PlayableCharacter, Dictionary<string, int>> characterBeatBoss = new();
    /// <summary>
    /// These sets become persistent flags on apply; a HashSet ignores repeated finds within a run.
    /// </summary>
    public readonly HashSet<TalentId> talentUnlockItemsFound = new HashSet<TalentId>();
    public readonly HashSet<LevelId> levelUnlockItemsFound = new HashSet<LevelId>();
    public readonly HashSet<FamiliarId> familiarsDiscovered = new HashSet<FamiliarId>();
    public List<WinWeaponData> winWeponDatas = new();
    public int eliteEnemiesDefeated;
    
    /// <summary>
    /// Filtered against the exception list below before being handed to the title screen.
    /// </summary>
    public List<string> unlockedItems = new List<string>();
    /// <summary>
    /// Unlock names left out of the title-screen unlock list; Except compares them by exact string
    /// equality.
    /// </summary>
    private static readonly List<string> UNLOCKED_ITEMS_ON_TITLE_SCREEN_EXCEPTIONS = new()
    {
        "Compendium",
        "Top Secret File",
        "Nightmare Mode",
        "Rare Bugs",
        "Partner System"
    };

    /// <summary>
    /// Copied into UtilityManager's tutorial list when the run is applied.
    /// </summary>
    public List<string> unlockedTutorials = new List<string>();

    public event Action BossToTimeDefeatedChanged;
    public event Action EndlessModeHighestWaveChanged;

    public event Action LevelClearedWithNightmareMode;

    public event Action CharacterBeatLevel;

    public event Action CharacterBeatLevelUsingWeapon;
    public event Action BossesDefeated;

    /// <summary>
    /// Created eagerly so listeners can be added before the first change; raised only through the
    /// RerollsRemaining and BanishRemaining setters.
    /// </summary>
    public UnityEvent<int> onRerollsChanged = new UnityEvent<int>();
    public UnityEvent<int> onBanishChanged = new UnityEvent<int>();

    /// <summary>
    /// Every set raises onRerollsChanged with the new value, even when it equals the old one;
    /// BanishRemaining below behaves the same way with onBanishChanged.
    /// </summary>
    public int RerollsRemaining
    {
        get => rerollsRemaining; set
        {
            rerollsRemaining = value; onRerollsChanged?.Invoke(rerollsRemaining);
        }
    }
    public int BanishRemaining
    {
        get => banishRemaining; set
        {
            banishRemaining = value; onBanishChanged?.Invoke(banishRemaining);
        }
    }

    /// <summary>
    /// Returns the shared instance. A reference kept by a caller goes stale once
    /// ClearRunTransientData replaces the instance.
    /// </summary>
    public static CurrentRunTransientData Get()
    {
        return currentRunData;
    }

    /// <summary>
    /// Replaces the instance instead of resetting its fields, so the old run's counters,
    /// collections and event subscriptions are dropped together.
    /// </summary>
    public static void ClearRunTransientData()
    {
        currentRunData = new CurrentRunTransientData();
    }

    /// <summary>
    /// Merges the run into persistent stats. Plain counts are summed; records such as the no-damage
    /// streak, endless waves, eggheads, and weapon and talent levels keep the larger value;
    /// discovery and unlock sets become flags. It then recomputes unlocks, resets three per-run
    /// flags and saves, so every write above must come before SaveSystem.SaveProgression. Calling
    /// it twice for the same run adds the summed counts twice. levelData only decides whether
    /// roomsCleared counts as rooms or as waves.
    /// </summary>
    public void ApplyRunTransientsToPersistentData(LevelData levelData, bool isWin)
    {
        var persistenceStats = GameplayManager.GetPlayerPersistenceStats();
        var isCurrentLevelStageLevel = !levelData.IsEndless;

        persistenceStats.AddCoins(coinsEarned);
        persistenceStats.totalFirefliesConsumed += firefliesConsumed.Value;
        persistenceStats.totalEggheadsConsumed += eggheadsConsumed.Value;

        persistenceStats.eliteEnemiesDefeated += eliteEnemiesDefeated;
        persistenceStats.totalBugsEaten += bugsEaten.Value;
        persistenceStats.totalBigExpBugsCollected += bigExpBugsEaten.Value;
        persistenceStats.totalDamageDealt += damageDealt.Value;
        persistenceStats.totalDamageReceived += damageReceived.Value;
        persistenceStats.totalDamageDealtUsingSpecialAttack += damageDealtUsingSpecialAttack.Value;
        persistenceStats.totalArtifactsEverCollected += artifactsCollected.Value;
        persistenceStats.enemiesDefeatedBySpecialAttack += enemiesDefeatedBySpecialAttack.Value;
        persistenceStats.moneyBagsCollected += moneyBagsCollected.Value;
        // Not summed: the counter keeps the larger of this run's count and the stored one. For
        // example, HPs [15, 40, 20] give 2; a stored 3 stays 3, while a stored 1 becomes 2.
        var roomsFinishedUnder20HpCounter = Mathf.Max(hpFinishedInRooms.Count(hp => hp <= 20),
            persistenceStats.roomsFinishedUnder20HpCounter);
        persistenceStats.roomsFinishedUnder20HpCounter = roomsFinishedUnder20HpCounter;
        persistenceStats.totalFamiliarSummoned += familiarSummoned.Value;
        persistenceStats.totalChallengeRoomsCompleted += challengeRoomsCompleted.Value;

        // The best streak is a record, so it replaces the stored value only when it is larger.
        if (highestRoomsClearedConsecutivelyWithoutDamage > persistenceStats.highestRoomsClearedConsecutivelyWithoutDamage)
        {
            persistenceStats.highestRoomsClearedConsecutivelyWithoutDamage =
                highestRoomsClearedConsecutivelyWithoutDamage;
        }

        if (highestEndlessModeWaveClearCount > persistenceStats.highestEndlessModeWaveClearCount)
        {
            persistenceStats.highestEndlessModeWaveClearCount = highestEndlessModeWaveClearCount;
        }

        // This sum-merge pattern repeats for most dictionaries below. TryAdd inserts the run's
        // value for a new key; otherwise the run's value is added to the stored one. For example,
        // 4 stored kills of an enemy plus 3 this run gives 7.
        foreach (var enemiesKill in enemiesKilledCount)
        {
            if (!persistenceStats.enemiesKilledCount.TryAdd(enemiesKill.Key, enemiesKill.Value))
            {
                persistenceStats.enemiesKilledCount[enemiesKill.Key] += enemiesKill.Value;
            }
        }

        foreach (var damage in damageTaken)
        {
            if (!persistenceStats.totalCharacterDamageTaken.TryAdd(damage.Key, damage.Value))
            {
                persistenceStats.totalCharacterDamageTaken[damage.Key] += damage.Value;
            }
        }

        foreach (var damage in weaponDamageDealt)
        {
            if (!persistenceStats.characterTotalWeaponDamageDealt.TryAdd(damage.Key, damage.Value))
            {
                persistenceStats.characterTotalWeaponDamageDealt[damage.Key] += damage.Value;
            }
        }

        foreach (var damage in specialAttackDamageDealt)
        {
            if (!persistenceStats.characterTotalSpecialAttackDamageDealt.TryAdd(damage.Key, damage.Value))
            {
                persistenceStats.characterTotalSpecialAttackDamageDealt[damage.Key] += damage.Value;
            }
        }

        foreach (var enemyDefeat in enemiesKilledViaSpecial)
        {
            if (!persistenceStats.characterEnemyDefeatedBySpecial.TryAdd(enemyDefeat.Key, enemyDefeat.Value))
            {
                persistenceStats.characterEnemyDefeatedBySpecial[enemyDefeat.Key] += enemyDefeat.Value;
            }
        }

        foreach (var enemyDefeat in enemiesKilledViaWeapon)
        {
            if (!persistenceStats.characterTotalDefeatedByWeapons.TryAdd(enemyDefeat.Key, enemyDefeat.Value))
            {
                persistenceStats.characterTotalDefeatedByWeapons[enemyDefeat.Key] += enemyDefeat.Value;
            }
        }

        // Each kill recorded with a character is filed under the character in use at apply time.
        // The inner dictionary is created and registered on first use before counts are added to
        // it.
        foreach (var enemiesKill in enemiesKilledWithCharacterCount)
        {
            if (!persistenceStats.characterBeatEnemy.TryGetValue(currentlyUsedCharacter, out var killCount))
            {
                killCount = new Dictionary<string, int>();
                GameplayManager.GetPlayerPersistenceStats().characterBeatEnemy.Add(currentlyUsedCharacter, killCount);
            }

            if (!killCount.TryAdd(enemiesKill.Key, enemiesKill.Value))
            {
                persistenceStats.characterBeatEnemy[currentlyUsedCharacter][enemiesKill.Key] += enemiesKill.Value;
            }
        }

        // On first use, TryAdd stores 0 and the else branch sets it to 1; later runs add 1. The
        // value therefore counts the runs applied with that character.
        if (!persistenceStats.characterUsedCount.TryAdd(currentlyUsedCharacter, 0))
        {
            persistenceStats.characterUsedCount[currentlyUsedCharacter] += 1;
        }
        else
        {
            persistenceStats.characterUsedCount[currentlyUsedCharacter] = 1;
        }

        foreach (var foundFamiliar in foundFamiliars)
        {
            if (!persistenceStats.foundFamiliars.TryAdd(foundFamiliar.Key, foundFamiliar.Value))
            {
                persistenceStats.foundFamiliars[foundFamiliar.Key] += foundFamiliar.Value;
            }
        }

        foreach (var powerUpCounter in powerUpsPickedUp)
        {
            if (!persistenceStats.powerUpsObtainedCounter.TryAdd(powerUpCounter.Key, powerUpCounter.Value))
            {
                persistenceStats.powerUpsObtainedCounter[powerUpCounter.Key] += powerUpCounter.Value;
            }
        }

        // Each boss's least time is handed to the persistent AddBossLeastTimeDefeated, which does
        // the comparison with stored times.
        foreach (var (bossId, defeatedTimes) in bossToLeastTimeDefeated)
        {
            persistenceStats.AddBossLeastTimeDefeated(bossId, defeatedTimes);
        }

        // Only true flags are forwarded, and each one also fires a haptic pulse, so several boss
        // defeats recorded this run give several pulses in a row.
        foreach (var (enemyId, levelsDefeatType) in bossesDefeated)
        {
            foreach (var (levelId, bossDefeatedTypes) in levelsDefeatType)
            {
                foreach (var (defeatTypeId, hasDefeated) in bossDefeatedTypes)
                {
                    if (hasDefeated)
                    {
                        persistenceStats.SetBossDefeated(enemyId, levelId, defeatTypeId);
                        InputManager.Instance.TriggerHapticFeedback(0.5f, 0.5f, 0.5f);
                    }
                }
            }
        }

        // This run's per-character boss counts and level beat counts go to persistent setters,
        // which decide how they combine with stored values.
        foreach (var (characterId, bossBeatCount) in characterBeatBoss)
        {
            foreach (var (bossName, killCounter) in bossBeatCount)
            {
                persistenceStats.SetBossDefeatedWithCharacter(bossName, characterId, killCounter);
            }
        }

        foreach (var (characterId, levelBeats) in characterBeatLevel)
        {
            foreach (var (levelId, beatCount) in levelBeats)
            {
                persistenceStats.SetLevelHasBeatenWithCharacter(levelId, characterId, beatCount);
            }
        }

        // Max-merge: a new weapon is inserted as is, and an existing one is replaced only by a
        // higher level. For example, stored 3 and run 5 gives 5; stored 6 and run 5 keeps 6.
        // Talents below follow the same rule.
        foreach (var (weaponKey, weaponLevel) in highestOwnedWeaponLevel)
        {
            var weaponId = weaponKey;

            if (!persistenceStats.highestOwnedWeaponLevel.TryAdd(weaponId, weaponLevel))
            {
                var newLevel = weaponLevel;
                var currentStoreLevel = persistenceStats.highestOwnedWeaponLevel[weaponId];

                if (newLevel > currentStoreLevel)
                {
                    persistenceStats.highestOwnedWeaponLevel[weaponId] = newLevel;
                }
            }
        }

        //WeaponDiscover
        foreach (var (weaponKey, _) in weaponDiscover)
        {
            var weaponId = weaponKey;
            // The flag is set only when the persistent check reports the weapon undiscovered; the
            // talent loop below does the same.
            if (!persistenceStats.GetWeaponHasDiscover(weaponId))
            {
                persistenceStats.SetWeaponHasDiscover(weaponId);
            }
        }

        //TalentDiscover
        foreach (var (talentKey, _) in talentDiscover)
        {
            var talentId = talentKey;
            if (!persistenceStats.GetTalentHasDiscover(talentId))
            {
                persistenceStats.SetTalentHasDiscover(talentId);
            }
        }

        //EnemyDiscover
        foreach (var (enemyKey, _) in enemyDiscover)
        {
            string enemyId = enemyKey;
            // Enemies are recorded through SetEnemyEncounter when the persistent discovery check
            // returns false.
            if (!persistenceStats.GetEnemyHasDiscover(enemyId))
            {
                persistenceStats.SetEnemyEncounter(enemyId);
            }
        }

        foreach (var (talentKey, talentLevel) in highestOwnedTalentLevel)
        {
            var talentId = talentKey;

            if (!persistenceStats.highestOwnedTalentLevel.TryAdd(talentId, talentLevel))
            {
                var newLevel = talentLevel;
                var currentStoreLevel = persistenceStats.highestOwnedTalentLevel[talentId];

                if (newLevel > currentStoreLevel)
                {
                    persistenceStats.highestOwnedTalentLevel[talentId] = newLevel;
                }
            }
        }

        // Doomed victims are summed twice: into the global per-victim counter and into a
        // per-character map under currentlyUsedCharacter. When the character has no map yet,
        // TryAdd inserts one that already holds this victim's count, so the inner add is skipped.
        // Saved victims below follow the same steps.
        foreach (var victimData in victimsDoomed)
        {
            if (!persistenceStats.victimsDoomedCounter.TryAdd(victimData.Key, victimData.Value))
            {
                persistenceStats.victimsDoomedCounter[victimData.Key] += victimData.Value;
            }

            if (!persistenceStats.characterDoomVictimCount.TryAdd(currentlyUsedCharacter, new()
                {
                    { victimData.Key, victimData.Value }
                }))
            {
                if (!persistenceStats.characterDoomVictimCount[currentlyUsedCharacter].TryAdd(victimData.Key,
                        victimData.Value))
                {
                    persistenceStats.characterDoomVictimCount[currentlyUsedCharacter][victimData.Key] +=
                        victimData.Value;
                }
            }
        }

        foreach (var victimData in victimsSaved)
        {
            if (!persistenceStats.victimsSavedCounter.TryAdd(victimData.Key, victimData.Value))
            {
                persistenceStats.victimsSavedCounter[victimData.Key] += victimData.Value;
            }

            if (!persistenceStats.characterRescueVictimCount.TryAdd(currentlyUsedCharacter, new()
                {
                    { victimData.Key, victimData.Value }
                }))
            {
                if (!persistenceStats.characterRescueVictimCount[currentlyUsedCharacter].TryAdd(victimData.Key,
                        victimData.Value))
                {
                    persistenceStats.characterRescueVictimCount[currentlyUsedCharacter][victimData.Key] +=
                        victimData.Value;
                }
            }

            // Runs once per saved-victim entry and marks the level held by LevelManager, not
            // levelData; no level is marked when no victim was saved.
            persistenceStats.SetHasSaveVictimOnLevel(LevelManager.Services.Data.LevelId);
        }

        foreach (var nightmareModeSettingsBasedIdPlayed in nightmareModePlayed)
        {
            if (!persistenceStats.nightmarePlayAmount.TryAdd(
                    nightmareModeSettingsBasedIdPlayed
                        .Key,
                    nightmareModeSettingsBasedIdPlayed
                        .Value))
            {
                persistenceStats.nightmarePlayAmount[nightmareModeSettingsBasedIdPlayed.Key] +=
                    nightmareModeSettingsBasedIdPlayed.Value;
            }
        }

        // When no wave is stored for the character, the out value is 0 and a 0 entry is added
        // first, so the result is this run's wave. For example, stored 7 and run 5 keeps 7;
        // nothing stored and run 5 stores 5.
        foreach (var waveCount in endlessModeHighestWave)
        {
            if (!persistenceStats.endlessModeHighestWave.TryGetValue(waveCount.Key,
                    out var currentHighestEndlessModeHighestWave))
            {
                persistenceStats.endlessModeHighestWave.Add(waveCount.Key, 0);
            }

            persistenceStats.endlessModeHighestWave[waveCount.Key] =
                Mathf.Max(waveCount.Value, currentHighestEndlessModeHighestWave);
        }

        // Same max-merge as the endless waves: a level's stored nightmare count is replaced only
        // by a higher run value.
        foreach (var levelClear in levelClearedWithNightmareModes)
        {
            if (!persistenceStats.levelClearedWithNightmareModes.TryGetValue(levelClear.Key,
                    out var currentHighestWithNightmareMode))
            {
                persistenceStats.levelClearedWithNightmareModes.Add(levelClear.Key, 0);
            }

            persistenceStats.levelClearedWithNightmareModes[levelClear.Key] =
                Mathf.Max(levelClear.Value, currentHighestWithNightmareMode);
        }

        foreach (var counterInfo in characterSpecialAttackCounter)
        {
            if (!persistenceStats.characterSpecialAttackCounter.TryAdd(counterInfo.Key, counterInfo.Value))
            {
                persistenceStats.characterSpecialAttackCounter[counterInfo.Key] += counterInfo.Value;
            }
        }

        // A per-run record, not a total: the stored value is replaced only when this run ate more
        // eggheads.
        if (eggheadsConsumed.Value > persistenceStats.highestEggheadsConsumed)
        {
            persistenceStats.highestEggheadsConsumed = eggheadsConsumed.Value;
        }

        // Endless levels report cleared waves through the same roomsCleared field, so the level
        // type decides which persistent total the value feeds.
        if (isCurrentLevelStageLevel)
        {
            persistenceStats.totalRoomsCleared += roomsCleared;
        }
        else
        {
            persistenceStats.totalWaveCleared += roomsCleared;
        }

        // Each talent and level unlock item found this run becomes a persistent flag.
        foreach (var talentItemFound in talentUnlockItemsFound)
        {
            GameplayManager.GetPlayerPersistenceStats().SetHasAcquiredTalentUnlockItem(talentItemFound);
        }

        foreach (var levelItemFound in levelUnlockItemsFound)
        {
            GameplayManager.GetPlayerPersistenceStats().SetHasAcquiredLevelUnlockItem(levelItemFound);
        }

        // Each familiar discovered this run is marked as discovered in the persistent stats.
        foreach (var familiarDiscover in familiarsDiscovered)
        {
            GameplayManager.GetPlayerPersistenceStats().SetFamiliarHasDiscover(familiarDiscover);
        }

        foreach (var familiarDiscover in familiarsDiscovered)
        {
            GameplayManager.GetPlayerPersistenceStats().SetFamiliarHasDiscover(familiarDiscover);
        }

        if (isTopSecretFileUnlockItemFound)
        {
            GameplayManager.GetPlayerPersistenceStats().SetTopSecretFile();
        }

        // Runs after every stat is merged and before SaveProgression, so whatever
        // UnlockProgressions and the title-screen flags change is written in the same save.
        UpdateNewUnlockedItems(persistenceStats);

        // Only these three flags are reset here; all other run fields keep their values until
        // ClearRunTransientData replaces the instance.
        hasSaveVictim = false;
        hasKillBoss = false;
        hasUsedCoffin = false;
        SaveSystem.SaveProgression();
    }

    /// <summary>
    /// Progression unlocks run first; the two title-screen lists are then rebuilt from this run's
    /// unlockedItems and unlockedTutorials.
    /// </summary>
    private void UpdateNewUnlockedItems(PlayerPersistentProgressionStats persistenceStats)
    {
        ProgressionManager.Services.UnlockProgressions();
        UpdateNewUnlockItemsNotificationOnTitleScreen(persistenceStats);
        UpdateNewUnlockTutorialsNotificationOnTitleScreen(persistenceStats);
    }

    /// <summary>
    /// Drops the exception names and duplicates (Except uses set semantics) and hands the rest to
    /// the title screen. The first time any such unlock appears, the general unlock flag is raised
    /// and recorded persistently. On later runs, only the first Costume unlock raises its own flag.
    /// For example, ["Compendium", "Costume"] leaves ["Costume"]; if the general flag is already
    /// set and the costume flag is not, the costume flag is set.
    /// </summary>
    private void UpdateNewUnlockItemsNotificationOnTitleScreen(PlayerPersistentProgressionStats persistenceStats)
    {
        var unlocksToShowOnTitleScreen = unlockedItems.Except(UNLOCKED_ITEMS_ON_TITLE_SCREEN_EXCEPTIONS).ToList();
        if (unlocksToShowOnTitleScreen.Count > 0 && !persistenceStats.hasTitleScreenUnlockOnce)
        {
            persistenceStats.hasTitleScreenUnlockOnce = true;
            UtilityManager.Services.showUnlocksOnTitleScreen = true;
        }
        else if (unlocksToShowOnTitleScreen.Count > 0)
        {
            var containsCostumeUnlocks = unlocksToShowOnTitleScreen.Any(val => val == "Costume");
            if (containsCostumeUnlocks && !persistenceStats.hasTitleScreenUnlockCostumeOnce)
            {
                persistenceStats.hasTitleScreenUnlockCostumeOnce = true;
                UtilityManager.Services.showCostumeUnlocksOnTitleScreen = true;
            }
        }

        // Assigned even when the list is empty, so a run without unlocks replaces the previous
        // list.
        UtilityManager.Services.unlocksToShow = unlocksToShowOnTitleScreen;
    }

    private void UpdateNewUnlockTutorialsNotificationOnTitleScreen(PlayerPersistentProgressionStats persistenceStats)
    {
        // ToList hands over a copy, so later changes to unlockedTutorials do not alter the list
        // the title screen holds.
        var unlocksTutorialToShow = unlockedTutorials.ToList();
        UtilityManager.Services.unlocksTutorial = unlocksTutorialToShow;
    }

    /// <summary>
    /// Counts are keyed by defeatedEnemy.Data.UniqueId. The first defeat inserts 1, later ones add
    /// 1, and the event fires after the count is updated.
    /// </summary>
    public void OnEnemyDefeated(Enemy defeatedEnemy)
    {
        var uniqueId = defeatedEnemy.Data.UniqueId;
        if (!enemiesKilledCount.TryAdd(uniqueId, 1))
        {
            enemiesKilledCount[uniqueId]++;
        }

        EnemiesKilledCountChanged?.Invoke();
    }

    public void OnEnemyDefeatedWithCharacter(Enemy defeatedEnemy)
    {
        var uniqueId = defeatedEnemy.Data.UniqueId;
        if (!enemiesKilledWithCharacterCount.TryAdd(uniqueId, 1))
        {
            enemiesKilledWithCharacterCount[uniqueId]++;
        }

        KillEnemyUsingCharacter?.Invoke();
    }

    /// <summary>
    /// Keyed by FamiliarData.Id: the first find inserts 1, repeats add 1, and the event fires on
    /// every call.
    /// </summary>
    public void OnFoundFamiliars(Familiar foundFamiliar)
    {
        if (!foundFamiliars.TryAdd(foundFamiliar.FamiliarData.Id, 1))
        {
            foundFamiliars[foundFamiliar.FamiliarData.Id]++;
        }

        FoundFamiliarsCountChanged?.Invoke();
    }

    /// <summary>
    /// Only the character id is kept; later per-character increments and the apply step are keyed
    /// by it.
    /// </summary>
    public void SetCurrentlyCharacterUsed(CharacterData characterData)
    {
        this.currentlyUsedCharacter = characterData.CharacterID;
        CurrentlyUsedCharacterCountChanged?.Invoke();
    }

    /// <summary>
    /// Every pickup also counts as a bug eaten. UniquePowerUpPickedUp fires only on the first
    /// pickup of an id this run, and PowerUpPickedUp fires on every pickup after the counter
    /// update. Keys are the enum's ToString names.
    /// </summary>
    public void AddPowerUpPickedUp(PowerUpID powerUpId)
    {
        var powerUpIdStr = powerUpId.ToString();
        var tryAdd = powerUpsPickedUp.TryAdd(powerUpIdStr, 1);
        bugsEaten.Value++;
        if (tryAdd)
        {
            UniquePowerUpPickedUp?.Invoke();
        }
        else
        {
            powerUpsPickedUp[powerUpIdStr]++;
        }

        PowerUpPickedUp?.Invoke();
    }

    /// <summary>
    /// Returns 0 for unknown ids and for stored values at or below 0; otherwise it returns the
    /// count. Callers must pass the enum's string name to match the keys AddPowerUpPickedUp writes.
    /// </summary>
    public int GetCurrentPowerUpCounter(string powerupID)
    {
        if (powerUpsPickedUp != null && powerUpsPickedUp.ContainsKey(powerupID))
        {
            if (powerUpsPickedUp[powerupID] <= 0)
                return 0;
            return powerUpsPickedUp[powerupID];
        }

        return 0;
    }

    /// <summary>
    /// Every exp pickup counts toward bugsEaten, and big ones also count in bigExpBugsEaten.
    /// </summary>
    public void AddExpPickedUp(bool isBig)
    {
        bugsEaten.Value++;
        if (isBig)
        {
            bigExpBugsEaten.Value++;
        }
    }

    /// <summary>
    /// Raises the current streak and notifies only when it passes the run's best. With best 3 and
    /// current 3, the call makes current 4, best becomes 4 and the event fires. After a reset,
    /// calls that bring current to 1 through 4 change nothing and raise no event.
    /// </summary>
    public void IncrementRoomsClearedConsecutivelyWithoutDamageChanged()
    {
        currentRoomsClearedConsecutivelyWithoutDamage++;
        var updatedHighestRoomsCleared =
            Mathf.Max(highestRoomsClearedConsecutivelyWithoutDamage, currentRoomsClearedConsecutivelyWithoutDamage);

        if (updatedHighestRoomsCleared > highestRoomsClearedConsecutivelyWithoutDamage)
        {
            highestRoomsClearedConsecutivelyWithoutDamage = updatedHighestRoomsCleared;
            HighestRoomsClearedConsecutivelyWithoutDamageChanged?.Invoke();
        }
    }

    /// <summary>
    /// TryAdd seeds 0 for a character seen for the first time, so the += below has a key to update;
    /// the next four methods work the same way.
    /// </summary>
    public void IncreaseDamageTaken(float damageReceive)
    {
        damageTaken.TryAdd(currentlyUsedCharacter, 0);
        damageTaken[currentlyUsedCharacter] += damageReceive;
    }

    public void IncreaseWeaponDamageDealt(float damageReceive)
    {
        weaponDamageDealt.TryAdd(currentlyUsedCharacter, 0);
        weaponDamageDealt[currentlyUsedCharacter] += damageReceive;
    }

    public void IncreaseSpecialAttackDamageDealt(float damageReceive)
    {
        specialAttackDamageDealt.TryAdd(currentlyUsedCharacter, 0);
        specialAttackDamageDealt[currentlyUsedCharacter] += damageReceive;
    }
    /// <summary>
    /// To add on defeated enemies from weapon
    /// </summary>
    public void IncreaseWeaponDefeated(float damageReceive)
    {
        enemiesKilledViaWeapon.TryAdd(currentlyUsedCharacter, 0);
        enemiesKilledViaWeapon[currentlyUsedCharacter] += damageReceive;
    }
    /// <summary>
    /// To add on defeated enemies from special attack
    /// </summary>
    public void IncreaseSpecialDefeated(float damageReceive)
    {
        enemiesKilledViaSpecial.TryAdd(currentlyUsedCharacter, 0);
        enemiesKilledViaSpecial[currentlyUsedCharacter] += damageReceive;
    }

    /// <summary>
    /// Resets only the current streak; the highest streak already reached this run is kept.
    /// </summary>
    public void ClearRoomsClearedConsecutivelyWithoutDamageChanged()
    {
        currentRoomsClearedConsecutivelyWithoutDamage = 0;
    }

    /// <summary>
    /// Same pattern as the room streak: with highest 5 and current 5, the call makes both 6 and
    /// raises EndlessModeWaveClearCountChange; while current stays at or below highest, no event
    /// fires.
    /// </summary>
    public void IncrementEndlessModeWaveClearCount()
    {
        currentEndlessModeWaveClearCount++;
        var updatedHighestRoomsCleared =
            Mathf.Max(highestEndlessModeWaveClearCount,
                currentEndlessModeWaveClearCount);
        if (updatedHighestRoomsCleared > highestEndlessModeWaveClearCount)
        {
            highestEndlessModeWaveClearCount = updatedHighestRoomsCleared;
            EndlessModeWaveClearCountChange?.Invoke();
        }
    }

    /// <summary>
    /// The first save of a victim id inserts 1 and repeats add 1; VictimsSavedChanged fires on
    /// every call.
    /// </summary>
    public void OnSaveVictim(string victimId)
    {
        if (!victimsSaved.TryAdd(victimId, 1))
        {
            victimsSaved[victimId]++;
        }

        VictimsSavedChanged?.Invoke();
    }

    /// <summary>
    /// The indexer assignment means repeated discoveries leave a single true entry.
    /// </summary>
    public void OnWeaponDiscover(WeaponId weaponId)
    {
        weaponDiscover[weaponId] = true;
    }

    public void OnTalentDiscover(TalentId talentid)
    {
        talentDiscover[talentid] = true;
    }

    /// <summary>
    /// Whichever branch runs, the entry ends as true.
    /// </summary>
    public void OnEnemyDiscover(string enemyID)
    {
        if (!enemyDiscover.TryAdd(enemyID, true))
        {
            enemyDiscover[enemyID] = true;
        }

        enemyDiscover[enemyID] = true;
    }

    /// <summary>
    /// Keeps the maximum level per weapon, but the event fires on every call. For example, with 4
    /// stored, a call with 3 leaves 4 and still notifies.
    /// </summary>
    public void OnWeaponLevelChanged(WeaponId weaponId, int currentLevel)
    {
        if (highestOwnedWeaponLevel.TryGetValue(weaponId, out int currentLevelCache))
        {
            if (currentLevel > currentLevelCache)
            {
                highestOwnedWeaponLevel[weaponId] = currentLevel;
            }
        }
        else
        {
            highestOwnedWeaponLevel[weaponId] = currentLevel;
        }

        HighestOwnedWeaponLevelChanged?.Invoke();
    }

    /// <summary>
    /// Same maximum rule and unconditional notification as OnWeaponLevelChanged, applied to
    /// talents.
    /// </summary>
    public void OnTalentLevelChanged(TalentId talentId, int currentLevel)
    {
        if (highestOwnedTalentLevel.TryGetValue(talentId, out int currentLevelCache))
        {
            if (currentLevel > currentLevelCache)
            {
                highestOwnedTalentLevel[talentId] = currentLevel;
            }
        }
        else
        {
            highestOwnedTalentLevel[talentId] = currentLevel;
        }

        HighestOwnedTalentLevelChanged?.Invoke();
    }

    /// <summary>
    /// The first doom of a victim id inserts 1 and repeats add 1; VictimsDoomedChanged fires on
    /// every call.
    /// </summary>
    public void OnDoomVictim(string victimId)
    {
        if (!victimsDoomed.TryAdd(victimId, 1))
        {
            victimsDoomed[victimId]++;
        }

        VictimsDoomedChanged?.Invoke();
    }

    #region PersistenceDataManipulation

    /// <summary>
    /// Counts how many times each nightmare setting was reported active in this run.
    /// </summary>
    public void AddActiveNightmareModeSettings(NightmareModeSettingsId nightmareId)
    {
        if (!nightmareModePlayed.TryAdd(nightmareId, 1))
        {
            nightmareModePlayed[nightmareId]++;
        }
    }

    /// <summary>
    /// Values are kept in call order and are not removed here; the apply step uses only how many
    /// are at or below 20.
    /// </summary>
    public void AddRoomToHpFinished(float currentHp)
    {
        hpFinishedInRooms.Add(currentHp);
        HpFinishedInRoomsChanged?.Invoke();
    }

    /// <summary>
    /// Keeps the smallest time per boss. With 42.5 stored, a call with 50 keeps 42.5 and a call
    /// with 30 stores 30; the event fires either way.
    /// </summary>
    public void AddBossLeastTimeDefeated(string bossId, float time)
    {
        if (bossToLeastTimeDefeated.TryGetValue(bossId, out float bossTimeStored))
        {
            if (time < bossTimeStored)
            {
                bossToLeastTimeDefeated[bossId] = time;
            }
        }
        else
        {
            bossToLeastTimeDefeated.Add(bossId, time);
        }

        BossToTimeDefeatedChanged?.Invoke();
    }

    /// <summary>
    /// Adds one wave per call, starting from 0 for a new character, so three calls leave 3.
    /// </summary>
    public void AddEndlessModeWave(PlayableCharacter character)
    {
        if (!endlessModeHighestWave.TryGetValue(character, out int currentLevel))
        {
            currentLevel = 0;
            endlessModeHighestWave.Add(character, currentLevel);
        }

        endlessModeHighestWave[character] += 1;
        EndlessModeHighestWaveChanged?.Invoke();
    }

    /// <summary>
    /// The first call for a character inserts 1, and later calls add 1.
    /// </summary>
    public void AddCharacterSpecialAttackCounter(PlayableCharacter character)
    {
        if (!characterSpecialAttackCounter.TryAdd(character, 1))
        {
            characterSpecialAttackCounter[character]++;
        }
    }

    /// <summary>
    /// Builds the nested maps on demand. A repeated defeat of the same boss, level and type leaves
    /// the flag unchanged through TryAdd, but the per-character boss count under
    /// currentlyUsedCharacter rises on every call.
    /// </summary>
    public void SetBossDefeated(string enemyId, LevelId levelId, BossDefeatedType bossDefeatedType)
    {
        if (!bossesDefeated.TryGetValue(enemyId, out var levels))
        {
            levels = new Dictionary<LevelId, Dictionary<BossDefeatedType, bool>>();
            bossesDefeated.Add(enemyId, levels);
        }

        if (!levels.TryGetValue(levelId, out var levelDefeatTypes))
        {
            levelDefeatTypes = new Dictionary<BossDefeatedType, bool>();
            levels.Add(levelId, levelDefeatTypes);
        }

        levelDefeatTypes.TryAdd(bossDefeatedType, true);

        if (!characterBeatBoss.TryGetValue(currentlyUsedCharacter, out var characters))
        {
            characters = new Dictionary<string, int>();
            characterBeatBoss.Add(currentlyUsedCharacter, characters);
        }

        if (!characters.TryAdd(enemyId, 1))
        {
            characters[enemyId] += 1;
        }

        BossesDefeated?.Invoke();
    }

    /// <summary>
    /// Counts beats of a level for the given character, which may differ from
    /// currentlyUsedCharacter. The first beat inserts 1 and repeats add 1.
    /// </summary>
    public void SetLevelHasBeatenWithCharacter(LevelId levelId, PlayableCharacter playableCharacter)
    {
        if (!characterBeatLevel.TryGetValue(playableCharacter, out var characters))
        {
            characters = new Dictionary<LevelId, int>();
            characterBeatLevel.Add(playableCharacter, characters);
        }

        if (!characters.TryAdd(levelId, 1))
        {
            characters[levelId]++;
        }

        CharacterBeatLevel?.Invoke();
    }

    /// <summary>
    /// Overwrites the value rather than keeping the larger count; the maximum against stored runs
    /// is taken at apply time. For example, calls with 3 and then 1 leave 1 here.
    /// </summary>
    public void SetLevelClearedWithNightmareModes(LevelId levelId, int nightmareModeCount)
    {
        Debug.Log($"NIGHTMARE COUNT: {nightmareModeCount}");
        if (!levelClearedWithNightmareModes.TryGetValue(levelId, out _))
        {
            levelClearedWithNightmareModes.Add(levelId, 0);
        }

        levelClearedWithNightmareModes[levelId] = nightmareModeCount;
        LevelClearedWithNightmareMode?.Invoke();
    }

    /// <summary>
    /// Writes straight to persistent stats, passing 1 for every weapon key discovered this run
    /// whatever its bool value, and credits them to currentlyUsedCharacter.
    /// </summary>
    public void SetLevelClearedWithWeapons()
    {
        foreach (var (weaponId, isWeaponFoundZero) in weaponDiscover)
        {
            GameplayManager.GetPlayerPersistenceStats().SetCharacterBeatLevelUsingWeaponCount(currentlyUsedCharacter,
                weaponId, 1);
        }

        CharacterBeatLevelUsingWeapon?.Invoke();
    }

    /// <summary>
    /// Writes straight to persistent stats and keeps the larger of the stored and run talent level.
    /// For a new talent the out value is 0 after the Add, so the next check can only rewrite the
    /// same value. It raises CharacterBeatLevel, the same event SetLevelHasBeatenWithCharacter
    /// raises.
    /// </summary>
    public void SetLevelClearedWithTalents()
    {
        var persistenceStats = GameplayManager.GetPlayerPersistenceStats();
        foreach (var (talentId, levelCleared) in highestOwnedTalentLevel)
        {
            if (!persistenceStats.stageBeatenWithHighestOwnedTalentLevel.TryGetValue(
                    talentId,
                    out int levelClearedStored))
            {
                persistenceStats.stageBeatenWithHighestOwnedTalentLevel.Add(talentId, levelCleared);
            }

            if (levelCleared > levelClearedStored)
            {
                persistenceStats.stageBeatenWithHighestOwnedTalentLevel[talentId] = levelCleared;
            }
        }

        CharacterBeatLevel?.Invoke();
    }

    #endregion
}
