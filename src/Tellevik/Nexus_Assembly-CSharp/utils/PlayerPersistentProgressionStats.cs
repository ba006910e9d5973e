/*
 * Holds the player's lifetime progression as public fields and dictionaries: counters, best times,
 * unlock and discovery flags, per-character tallies and achievement state. The constructor seeds a
 * new profile with starting values such as 500 coins, the first level, one character and one
 * talent unlocked, and a small default weapon set. Callers change it through small Set, Add,
 * Unlock and Remove methods and read it through getters, and several of those getters insert a
 * missing key with a default, so reading can change the stored data. Coin methods take float
 * amounts and floor them before touching the integer balance. ValidateStats migrates the data the
 * object already holds: it renames legacy progression keys, back-fills tutorial flags, then copies
 * achievement progress out of PlayerPrefs once, guarded by hasCopiedAchievementPlayerPrefs. Two
 * events report changes to the death counter and to the no-power-up level record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utilities.Extensions;
using GlobalKeys = CalveDex.Utilities.GlobalKeys;
using CalveDex.Managers;
using CalveDex.Pawns;

/// <summary>
/// This class contains all the stat tracking information. I.E. the number of times the player did something.
/// This information is stored in a save file for persistent upgrades.
/// </summary>
public class PlayerPersistentProgressionStats
{
    #region fields

    /// <summary>
    /// Float-typed, so the migration raises it through the float overload of
    /// CopyAchievementPlayerPrefs to at least the stored ANTIQUARIAN progress.
    /// </summary>
    public float totalArtifactsEverCollected;
    public int totalFirefliesConsumed;
    public int totalEggheadsConsumed;
    /// <summary>
    /// Best egghead count, kept apart from the running total above; the migration lifts it to at
    /// least the stored TORMENTEDGENIUS progress.
    /// </summary>
    public float highestEggheadsConsumed;
    [Obsolete] public bool maxConsumedEggheadReached;

    /// <summary>
    /// Spendable balance, 500 on a new profile; SpendCoins subtracts and AddCoins adds floored
    /// amounts.
    /// </summary>
    public int coinsTotal;
    public int moneyBagsCollected;
    public int coffinsTotal;
    public int eliteEnemiesDefeated;
    public int enemiesDefeatedBySpecialAttack;

    [Obsolete] public int victimsSaved;
    [Obsolete]public int victimsDoomed;
    /// <summary>
    /// IncrementDeathCounter raises it and fires DeathCounterChanged; the migration may lift it to
    /// the stored progress value without firing the event.
    /// </summary>
    public int deathCounter;
    public int totalBugsEaten;
    public int totalBigExpBugsCollected;
    public int totalRoomsCleared;
    public int totalWaveCleared;
    public float totalDamageReceived;
    public float totalDamageDealt;
    public float totalDamageDealtUsingSpecialAttack;
    public int totalRunsCompleted;
    public int totalCoinsSpent;
    public int totalFamiliarSummoned;
    public int totalChallengeRoomsCompleted;
    public int roomsFinishedUnder20HpCounter;
    public int highestRoomsClearedConsecutivelyWithoutDamage;
    public int highestEndlessModeWaveClearCount;
    /// <summary>
    /// Counts every no-power-up finish, repeats included, while hasFinishedLevelWithoutPowerup
    /// records each level once; ConvertOldSaveData keeps this counter at least as large as that
    /// map's entry count.
    /// </summary>
    public int finishedLevelsWithoutPowerupCounter;
    /// <summary>
    /// Boss id to fastest defeat time; AddBossLeastTimeDefeated stores the first time and
    /// afterwards only lowers it.
    /// </summary>
    public Dictionary<string, float> bossToLeastTimeDefeated = new();
    /// <summary>
    /// Power-up id to times obtained; the migration can add entries named PlayerPrefs_0,
    /// PlayerPrefs_1 and so on, carrying legacy progress in the key count or in a value.
    /// </summary>
    public Dictionary<string, int> powerUpsObtainedCounter = new();
    /// <summary>
    /// Keyed by strings; the VictimId overload of GetVictimSavedCounter looks up
    /// VictimId.ToString(), so it only finds entries whose key is the enum name.
    /// </summary>
    public Dictionary<string, int> victimsSavedCounter = new();
    public Dictionary<string, int> victimsDoomedCounter = new();
    public Dictionary<string, int> achievementProgress = new();
    /// <summary>
    /// Keys are achievement ids; the migration writes the id followed by 1, 2 or 3 for the bronze,
    /// silver and gold tiers.
    /// </summary>
    public Dictionary<string, bool> achievementsAcquired = new();
    /// <summary>
    /// Enemy id to kill count; the migration may put legacy progress under the key PlayerPrefs_0.
    /// </summary>
    public Dictionary<string, int> enemiesKilledCount = new();
    public Dictionary<PlayableCharacter, int> characterUsedCount = new();
    /// <summary>
    /// Stat to purchased upgrade level; GetRareBugUnlockCondition and GetRareBugUnlockedItems treat
    /// a level of 5 or more as met.
    /// </summary>
    public Dictionary<StatType, int> statUpgradeLevels = new();
    public Dictionary<FamiliarStatUpgradeType, int> familiarStatUpgradeLevels = new();
    public Dictionary<WeaponId, bool> weaponsUnlocked = new();
    public Dictionary<LevelId, bool> levelsUnlocked = new();
    public Dictionary<PlayableCharacter, bool> characterUnlocked = new();
    public Dictionary<LevelId, bool> levelsFinished = new();
    public Dictionary<TalentId, bool> talentsUnlocked = new();
    public Dictionary<TalentId, bool> hasOwnedTalent = new();
    public Dictionary<TalentId, bool> hasAcquiredTalentUnlockItem = new();
    public Dictionary<LevelId, bool> hasAcquiredLevelUnlockItem = new();
    public Dictionary<LevelId, bool> hasSaveVictimOnLevel = new();
    public Dictionary<TalentId, int> stageBeatenWithHighestOwnedTalentLevel = new();
    public Dictionary<TalentId, int> highestOwnedTalentLevel = new();
    public Dictionary<WeaponId, int> highestOwnedWeaponLevel = new();
    public Dictionary<FamiliarId, bool> encounterFamiliars = new();
    /// <summary>
    /// ConvertOldSaveData moves values from the legacy RENFIELDM, CROSSBOW and SHOTGUN keys to
    /// their replacements in this map and in progressionUnlocked.
    /// </summary>
    public Dictionary<GlobalKeys.UNLOCKABLES, int> progressionData = new();
    public Dictionary<GlobalKeys.UNLOCKABLES, bool> progressionUnlocked = new();
    /// <summary>
    /// Each level is added once, with true, by AddNoPowerUpsOnRunCounter; its entry count feeds the
    /// floor on finishedLevelsWithoutPowerupCounter.
    /// </summary>
    public Dictionary<LevelId, bool> hasFinishedLevelWithoutPowerup = new();
    public Dictionary<PowerUpID, bool> powerUpDiscover = new();
    public Dictionary<VictimId, bool> encounterVictim = new();
    /// <summary>
    /// Three levels deep: enemy id, then level, then defeat type; a true leaf means that boss was
    /// beaten on that level in that way, and any missing layer reads as not beaten.
    /// </summary>
    public Dictionary<string, Dictionary<LevelId, Dictionary<BossDefeatedType, bool>>> bossesDefeated = new();
    /// <summary>
    /// For this map and the boss map below, a present key means encountered; the discovery getters
    /// check the key and never read the value.
    /// </summary>
    public Dictionary<string, bool> encounterEnemies = new();
    public Dictionary<string, bool> encounterBossess = new();
    public bool hasDoneMovementControlsTutorial;
    public bool hasDoneFirstRunObjectiveTutorial;
    public bool hasEncounterNewChallengeRoom;
    public bool hasDoneGainingSpecialAttackTutorial;
    public bool hasDoneReducingSpecialAttackTutorial;
    public bool hasDoneRareBugsSkeletonTutorial;
    public bool hasUsedCoffinTutorial;
    public bool hasDoneSpecialTutorial;
    public bool hasPlayedRareBugAnimation;
    public bool hasDoneVictimTutorialPhaseOne;
    public bool hasDoneVictimTutorial;
    public Dictionary<string, bool> compendiumUnlock = new();
    public Dictionary<string, bool> topSecretfileUnlock = new();
    public Dictionary<string, bool> rareBugUnlock = new();
    public Dictionary<WeaponId, bool> weaponDiscover = new();
    public Dictionary<TalentId, bool> talentDiscover = new();
    public bool hasTitleScreenUnlockOnce;
    public bool hasTitleScreenUnlockCostumeOnce;
    public Dictionary<NightmareModeSettingsId, int> nightmarePlayAmount = new();
    /// <summary>
    /// Per character, level to win count; a LevelId.DEBUG entry holds the top-up written by
    /// SetTotalLevelsBeatenWithCharacter, so sums over this map include it.
    /// </summary>
    public Dictionary<PlayableCharacter, Dictionary<LevelId, int>> characterBeatLevel = new();
    public Dictionary<PlayableCharacter, Dictionary<string, int>> characterBeatEnemy = new();
    public Dictionary<PlayableCharacter, Dictionary<WeaponId, int>> characterBeatLevelUsingWeapon = new();
    public Dictionary<PlayableCharacter, Dictionary<string, int>> characterDoomVictimCount = new();
    public Dictionary<PlayableCharacter, Dictionary<string, int>> characterRescueVictimCount = new();
    public Dictionary<PlayableCharacter, Dictionary<string, int>> characterBeatBoss = new();
    public Dictionary<PlayableCharacter, int> characterSpecialAttackCounter = new();
    public Dictionary<PlayableCharacter, int> endlessModeHighestWave = new();
    public Dictionary<PlayableCharacter, int> characterRarebugCurrentLevel = new();
    public Dictionary<LevelId, int> levelClearedWithNightmareModes = new();
    public Dictionary<RareBugStatsID, int> rareBugStatUpgradeLevels = new();
    public Dictionary<PlayableCharacter, Dictionary<RareBugStatsID, float>> rareBugCharacterStatLevel = new();
    public bool isNightmareModeUnlocked;
    public bool isPartnerSystemUnlocked;
    public bool isRareBugsUnlocked;
    public Dictionary<CostumeID, bool> unlockCostume = new();
    public Dictionary<string, bool> rareBugUnlockedItems = new();
    /// <summary>
    /// For LevelId.ENDLESS this holds the longest time recorded, for every other level the
    /// shortest.
    /// </summary>
    public Dictionary<LevelId, float> levelClearedBestTime = new();
    public Dictionary<FamiliarId, int> foundFamiliars = new();
    /// <summary>
    /// Keys are the weapons that count toward rare bug items; UnlockWeapon flips the value to true
    /// for listed weapons.
    /// </summary>
    public Dictionary<WeaponId, bool> rareBugWeaponCondition = new();
    /// <summary>
    /// GetRareBugUnlockedItems reads only the keys, as the set of stats whose upgrade level counts.
    /// </summary>
    public Dictionary<StatType, int> rareBugStatsCondition = new();
    public Dictionary<PlayableCharacter, float> totalCharacterDamageTaken = new();
    public Dictionary<PlayableCharacter, float> characterTotalWeaponDamageDealt = new();
    public Dictionary<PlayableCharacter, float> characterTotalSpecialAttackDamageDealt = new();
    public Dictionary<PlayableCharacter, float> characterTotalDefeatedByWeapons = new();
    public Dictionary<PlayableCharacter, float> characterEnemyDefeatedBySpecial = new();
    public VoiceOverManager.VOICEACTOR currentVoiceActor;
    /// <summary>
    /// Room type to whether its tutorial is done; GetChallengeRoomTutorialState reads a missing
    /// type as false.
    /// </summary>
    public Dictionary<RoomSegments.RoomType, bool> challengeRoomTutorialsCompleted = new();
    
    /// <summary>
    /// Set at the end of CopyAllAchievementPlayerPrefs; once true, later ValidateStats calls skip
    /// the PlayerPrefs copy, so the copy happens once per profile as long as this flag is kept with
    /// the rest of the data.
    /// </summary>
    public bool hasCopiedAchievementPlayerPrefs;
    #endregion

    #region events

    /// <summary>
    /// Raised by IncrementDeathCounter after the increment; writing deathCounter directly does not
    /// raise it.
    /// </summary>
    public event Action DeathCounterChanged;
    /// <summary>
    /// Raised by AddNoPowerUpsOnRunCounter after both the counter and the per-level map have been
    /// updated.
    /// </summary>
    public event Action OnHasFinishedLevelWithoutPowerUpChanged;
    #endregion
    
    #region methods
    /// <summary>
    /// The field initializers have already created empty dictionaries; the constructor replaces
    /// several with prefilled ones, so lookups find every listed id. Dictionaries not set here,
    /// such as levelsFinished, hasOwnedTalent and highestOwnedWeaponLevel, start empty and rely on
    /// the getters' missing-key defaults.
    /// </summary>
    public PlayerPersistentProgressionStats()
    {
        totalArtifactsEverCollected = 0;
        // A new profile starts with 500 coins rather than zero.
        coinsTotal = 500;
        coffinsTotal = 0;
        totalEggheadsConsumed = 0;
        achievementProgress = new Dictionary<string, int>();
        characterUsedCount = new Dictionary<PlayableCharacter, int>();
        enemiesKilledCount = new Dictionary<string, int>();
        encounterEnemies = new Dictionary<string, bool>();
        encounterBossess = new Dictionary<string, bool>();

        deathCounter = 0;
        hasDoneVictimTutorial = false;
        totalDamageDealt = 0;
        totalDamageDealtUsingSpecialAttack = 0;
        totalRunsCompleted = 0;
        totalCoinsSpent = 0;

        // Every listed nightmare setting starts at zero plays, so GetNightmarePlayedValue and
        // RemoveNightmarePlayedValue find a key for each of them.
        nightmarePlayAmount = new Dictionary<NightmareModeSettingsId, int>() 
        {
            { NightmareModeSettingsId.BADHEALDEAL , 0 },
            { NightmareModeSettingsId.EXTERMINATED , 0 },
            { NightmareModeSettingsId.IONLYNEEDONE , 0 },
            { NightmareModeSettingsId.TALENTLESS , 0 },
            { NightmareModeSettingsId.TICKTOCK , 0 },
            { NightmareModeSettingsId.HOTSHOT , 0 },
            { NightmareModeSettingsId.CAPPED , 0 },
            { NightmareModeSettingsId.ZOMBIERUN , 0 },
            { NightmareModeSettingsId.BASICWITCH , 0 },
            { NightmareModeSettingsId.SMALLSPLOSION , 0 },
            { NightmareModeSettingsId.SUBSONICROUNDS , 0 },
            { NightmareModeSettingsId.POWERGOONS , 0 }
        };
        
        // Starts with a false entry for LEVEL1 through LEVEL8; ENDLESS has no entry, which
        // GetHasSaveVictimOnLevel reads as false.
        hasSaveVictimOnLevel = new Dictionary<LevelId, bool>() 
        {
            { LevelId.LEVEL1 , false },
            { LevelId.LEVEL2 , false },
            { LevelId.LEVEL3 , false },
            { LevelId.LEVEL4 , false },
            { LevelId.LEVEL5 , false },
            { LevelId.LEVEL6 , false },
            { LevelId.LEVEL7 , false },
            { LevelId.LEVEL8 , false }
        };

        encounterFamiliars = new Dictionary<FamiliarId, bool>()
        {
            { FamiliarId.Hellhound , false },
            { FamiliarId.MystiChameleon , false },
            { FamiliarId.Shadowcat , false },
            { FamiliarId.SpiritOwl , false },
            { FamiliarId.WitchyToad , false }
        };

        compendiumUnlock = new Dictionary<string, bool>()
        {
            { "Compendium" , false }
        };

        topSecretfileUnlock = new Dictionary<string, bool>()
        {
            { "Top Secret File" , false }
        };

        rareBugUnlock = new Dictionary<string, bool>()
        {
            { "Rare Bugs" , false }
        };
        
        // Some weapons start discovered. This map is separate from weaponsUnlocked below, whose
        // starting true entries are a different set of weapons.
        weaponDiscover = new Dictionary<WeaponId, bool>()
        {
            { WeaponId.BLACKBAT , true },
            { WeaponId.CRAWFISH , true },
            { WeaponId.DARKAURA , false },
            { WeaponId.DECORATIVEPLATTER , true }, 
            { WeaponId.FLEURDELYS , true },
            { WeaponId.FORK , false },
            { WeaponId.GREENBAT , false },
            { WeaponId.GUMBO , false },
            { WeaponId.MARDIGRASBEADS , false },
            { WeaponId.PLAGUERAT , true },
            { WeaponId.PRALINE , true },
            { WeaponId.PURPLEBAT , true },
            { WeaponId.RATSWARM , true },
            { WeaponId.REDBAT , false },
            { WeaponId.SHADOWCLAW , false },
            { WeaponId.SOCCERBALL , false },
            { WeaponId.STANDARDISSUE , false },
            { WeaponId.SUNLIGHT , false },
            { WeaponId.SYMBOLOFEVIL , false },
            { WeaponId.TRUMPET , true },
            { WeaponId.VOODOODOLL , false },
            { WeaponId.WOLFBITE , false },
            { WeaponId.AKIMBO, false },
            { WeaponId.BATFORM, false },
            { WeaponId.POMPOMFLAIL, false },
            { WeaponId.BURNINGBATBURST, false },
            { WeaponId.DIVINEDOVES, false },
            { WeaponId.RAPIDBUBBLEPOPPER, false },
            { WeaponId.RESONANTRINGBURST, false },
            { WeaponId.MACERATEDHURL, false },
            { WeaponId.UNHOLYCONDUIT, false },
            { WeaponId.REVERSERATICIDE, false },
            { WeaponId.COASTINGGUILLOTINE, false },
            { WeaponId.CRITICALCUTTER, false },
            { WeaponId.DEVOURINGTOME, false },
            { WeaponId.MINIGUN, false },
            { WeaponId.RUBYDASHSTORM, false },
            { WeaponId.CARDCASCADE, false }
        };

        // Weapons listed here count toward GetRareBugUnlockedItems once weaponsUnlocked marks them
        // true. REFECTORYTABLE, CENTURYPISTOL and MARBLECATSTATUE have no default entry in
        // weaponsUnlocked, so they count only after UnlockWeapon adds them.
        rareBugWeaponCondition = new Dictionary<WeaponId, bool>()
        {
            { WeaponId.WOLFBITE , false },
            { WeaponId.VOODOODOLL , false },
            { WeaponId.GUMBO , false },
            { WeaponId.GREENBAT , false }, 
            { WeaponId.FORK , false },
            { WeaponId.DARKAURA , false },
            { WeaponId.HOLYSHOTGUN , false },
            { WeaponId.NOSECANDY , false },
            { WeaponId.REFECTORYTABLE , false },
            { WeaponId.CENTURYPISTOL , false },
            { WeaponId.SUNLIGHT , false },
            { WeaponId.REDBAT , false },
            { WeaponId.MARBLECATSTATUE , false },
            { WeaponId.STAKECROSSBOW , false },
            { WeaponId.ARMCHAKU , false },
            { WeaponId.SYMBOLOFEVIL , false },
            { WeaponId.SEVEREDHEAD , false },
            { WeaponId.LIMBSPEARS , false }
        };
        
        encounterVictim = new Dictionary<VictimId, bool>()
        {
            { VictimId.APARTMENTRESIDENT , false },
            { VictimId.CHEERLEADER , false },
            { VictimId.DOLLYMOP , false },
            { VictimId.ESCAPEE , false },
            { VictimId.FOODIE , false },
            { VictimId.GROUPTHERAPYLEADER , false },
            { VictimId.KATEQUINCY , false },
            { VictimId.NOBLEWOMAN , false },
            { VictimId.TOURIST , false },
            { VictimId.REBECCA , false },
            { VictimId.ROBERT , false }
        };

        powerUpDiscover = new Dictionary<PowerUpID, bool>()
        {
            { PowerUpID.BLACKBUTTERFLY , false },
            { PowerUpID.FIREFLY , false },
            { PowerUpID.EGGHEAD , false },
            { PowerUpID.GRASSHOPPER, false },
            { PowerUpID.KISSINGBUG , false },
            { PowerUpID.LADYBUG , false },
            { PowerUpID.RAREBUG, false }
        };

        // IAMENOUGH and the ten talents from ENTOMOPHILIA onward start discovered. Of these, only
        // IAMENOUGH has an entry in talentsUnlocked; the others get one from UnlockTalent, or a
        // false one the first time GetTalentUnlockState reads them.
        talentDiscover = new Dictionary<TalentId, bool>()
        {
            { TalentId.IAMENOUGH , true },
            { TalentId.BELIEVEINYOURSELF , false },
            { TalentId.VAMPIRICEMBRACE , false },
            { TalentId.MISTFORM , false },
            { TalentId.SLAYER , false },
            { TalentId.ITAKEFULLCHARGE , false },
            { TalentId.FEAR , false },
            { TalentId.STUPEFY , false },
            { TalentId.ENTOMOPHILIA , true },
            { TalentId.IAMGRATEFUL , true },
            { TalentId.IDESERVEHAPPINESS , true },
            { TalentId.KILLINGSPREE, true },
            { TalentId.LOVEYOURSELF , true },
            { TalentId.MOONLIGHTSTEP , true },
            { TalentId.PLUTOCRAT , true },
            { TalentId.PROGRESSNOTPERFECTION , true },
            { TalentId.SETYOURBOUNDARIES , true },
            { TalentId.VAMPSPREADING , true }
        };
        
        // All ten stats start at level 0, so the rare bug checks see a key for each stat from the
        // beginning.
        statUpgradeLevels = new Dictionary<StatType, int>()
        {
            { StatType.MAXHP , 0 },
            { StatType.POWER , 0 },
            { StatType.RANGE , 0 },
            { StatType.RADIUS , 0 },
            { StatType.ARMOR , 0 },
            { StatType.MOVEMENTSPEED , 0 },
            { StatType.ATTACKSPEED , 0 },
            { StatType.FAVOR, 0 },
            { StatType.CRIT, 0 },
            { StatType.REROLLS, 0 },
        };

        // Lists the same stats as statUpgradeLevels except FAVOR and REROLLS. Those two never add
        // to GetRareBugUnlockedItems, however high they are upgraded.
        rareBugStatsCondition = new Dictionary<StatType, int>()
        {
            { StatType.MAXHP , 0 },
            { StatType.POWER , 0 },
            { StatType.RANGE , 0 },
            { StatType.RADIUS , 0 },
            { StatType.ARMOR , 0 },
            { StatType.MOVEMENTSPEED , 0 },
            { StatType.ATTACKSPEED , 0 },
            { StatType.CRIT, 0 },
        };
            
        // MARDIGRASBEADS, SHADOWCLAW, STANDARDISSUE, AKIMBO and BATFORM start unlocked, so the
        // weapon half of GetRareBugUnlockCondition already holds on a new profile unless those
        // entries are later set false.
        weaponsUnlocked = new Dictionary<WeaponId, bool>() {
            { WeaponId.BLACKBAT , false },
            { WeaponId.CRAWFISH , false },
            { WeaponId.DARKAURA , false },
            { WeaponId.DECORATIVEPLATTER , false },
            { WeaponId.FLEURDELYS , false },
            { WeaponId.FORK , false },
            { WeaponId.GREENBAT , false },
            { WeaponId.GUMBO , false },
            { WeaponId.MARDIGRASBEADS , true },
            { WeaponId.PLAGUERAT , false },
            { WeaponId.PRALINE , false },
            { WeaponId.PURPLEBAT , false },
            { WeaponId.RATSWARM , false },
            { WeaponId.REDBAT , false },
            { WeaponId.SHADOWCLAW , true },
            { WeaponId.SOCCERBALL , false },
            { WeaponId.STANDARDISSUE , true },
            { WeaponId.SUNLIGHT , false },
            { WeaponId.SYMBOLOFEVIL , false },
            { WeaponId.TRUMPET , false },
            { WeaponId.VOODOODOLL , false },
            { WeaponId.WOLFBITE , false },
            { WeaponId.LIMBSPEARS , false },
            { WeaponId.ARMCHAKU , false },
            { WeaponId.STAKECROSSBOW , false },
            { WeaponId.HOLYSHOTGUN , false },
            { WeaponId.SEVEREDHEAD , false },
            { WeaponId.NOSECANDY , false },
            { WeaponId.AKIMBO, true },
            { WeaponId.BATFORM, true },
            { WeaponId.POMPOMFLAIL, false },
            { WeaponId.BURNINGBATBURST, false },
            { WeaponId.DIVINEDOVES, false },
            { WeaponId.RAPIDBUBBLEPOPPER, false },
            { WeaponId.RESONANTRINGBURST, false },
            { WeaponId.MACERATEDHURL, false },
            { WeaponId.UNHOLYCONDUIT, false },
            { WeaponId.REVERSERATICIDE, false },
            { WeaponId.COASTINGGUILLOTINE, false },
            { WeaponId.CRITICALCUTTER, false },
            { WeaponId.DEVOURINGTOME, false },
            { WeaponId.MINIGUN, false },
            { WeaponId.RUBYDASHSTORM, false },
            { WeaponId.CARDCASCADE, false }
        };
        
        // Only LEVEL1 starts unlocked; ENDLESS has an explicit false entry, so it too must be
        // unlocked through UnlockStage.
        levelsUnlocked = new Dictionary<LevelId, bool>() {
            { LevelId.LEVEL1 , true },
            { LevelId.LEVEL2 , false },
            { LevelId.LEVEL3 , false },
            { LevelId.LEVEL4 , false },
            { LevelId.LEVEL5 , false },
            { LevelId.ENDLESS , false },
            { LevelId.LEVEL6, false },
            { LevelId.LEVEL7, false },
            { LevelId.LEVEL8, false }
        };
        
        talentsUnlocked = new Dictionary<TalentId, bool>() { 
            { TalentId.IAMENOUGH , true},
            { TalentId.BELIEVEINYOURSELF , false },
            { TalentId.VAMPIRICEMBRACE , false },
            { TalentId.MISTFORM , false },
            { TalentId.SLAYER , false },
            { TalentId.ITAKEFULLCHARGE , false },
            { TalentId.FEAR , false },
            { TalentId.STUPEFY , false }
        };
        
        // Only RENFIELD starts unlocked; each other listed character starts with an explicit false
        // entry.
        characterUnlocked = new Dictionary<PlayableCharacter, bool>()
        {
            { PlayableCharacter.RENFIELD , true},
            { PlayableCharacter.REBECCAQ , false },
            { PlayableCharacter.MAKEOVERRENFIELD , false },
            { PlayableCharacter.TEDDYLOBO , false },
            { PlayableCharacter.DRACULA , false },
            { PlayableCharacter.MARK , false },
            { PlayableCharacter.CHEERLEADER , false },
            { PlayableCharacter.SUNKISSEDDRACULA , false },
            { PlayableCharacter.SISTERCHARLOTTE , false },
            { PlayableCharacter.BATHEAD , false },
            { PlayableCharacter.THEMAESTRO , false },
            { PlayableCharacter.MINAHARKER , false },
            { PlayableCharacter.RICHARDTHEWEREWOLF , false },
            { PlayableCharacter.REDDEATH , false }
        };
        
        // Every listed character starts at rare bug level 0; SetRareBugCurrentLevel then adds to
        // these values.
        characterRarebugCurrentLevel = new Dictionary<PlayableCharacter, int>() 
        {
            { PlayableCharacter.RENFIELD , 0},
            { PlayableCharacter.REBECCAQ , 0 },
            { PlayableCharacter.MAKEOVERRENFIELD , 0 },
            { PlayableCharacter.TEDDYLOBO , 0 },
            { PlayableCharacter.DRACULA , 0 },
            { PlayableCharacter.MARK , 0 },
            { PlayableCharacter.CHEERLEADER , 0 },
            { PlayableCharacter.SUNKISSEDDRACULA , 0 },
            { PlayableCharacter.SISTERCHARLOTTE , 0 },
            { PlayableCharacter.BATHEAD , 0 },
            { PlayableCharacter.THEMAESTRO , 0 },
            { PlayableCharacter.MINAHARKER , 0 },
            { PlayableCharacter.RICHARDTHEWEREWOLF , 0 },
            { PlayableCharacter.REDDEATH , 0 }
        };

        // Normal rooms count as already tutorialized, so only the special room types show a
        // tutorial on first encounter.
        challengeRoomTutorialsCompleted = new Dictionary<RoomSegments.RoomType, bool>()
        {
            { RoomSegments.RoomType.Normal, true },
            { RoomSegments.RoomType.FamiliarSummoning, false },
            { RoomSegments.RoomType.VaultOfValuables, false },
            { RoomSegments.RoomType.HallOfSurvival, false },
            { RoomSegments.RoomType.EclipsedChamber, false },
            { RoomSegments.RoomType.HazardRoom, false }
        };
    }

    /// <summary>
    /// The subtraction runs in float: balance minus amount must not be negative. With 100 coins, an
    /// amount of 100 passes (sign 0), 99.7 passes, and 100.5 fails (sign -1).
    /// </summary>
    public bool CheckPurchaseSolvency(float amount)
    {
        if(MathF.Sign(GetBalance() - amount) < 0)
            return false;
        else
            return true;
    }

    public int GetBalance()
    {
        return coinsTotal;
    }
    
    public int GetWeaponsBoughtCount()
    {
        // Counts unlocked weapons whose weapon data says they are not unlocked by default, so the
        // free starting weapons are left out. Each key in weaponsUnlocked is looked up in
        // WeaponDataContainer.IdToData.
        return weaponsUnlocked.Where(weaponIdToIsUnlocked => WeaponDataContainer.IdToData[weaponIdToIsUnlocked.Key]._unlockedByDefault is false)
                              .Count(weaponIdToIsUnlocked => weaponIdToIsUnlocked.Value is true);
    }

    /// <summary>
    /// Solvency is checked with the raw float, then the floored value is taken. With 100 coins,
    /// 99.7 leaves 1 coin and adds 99 to totalCoinsSpent, while 100.5 changes nothing. Nothing is
    /// returned, so a caller that needs to know whether the spend happened must check solvency
    /// first.
    /// </summary>
    public void SpendCoins(float amount)
    {
        if (CheckPurchaseSolvency(amount))
        {
            coinsTotal -= Mathf.FloorToInt(amount);
            totalCoinsSpent += Mathf.FloorToInt(amount);
        }
    }

    /// <summary>
    /// The limit test runs in float. When it fails, nothing is added at all rather than clamping to
    /// the maximum. When it passes, the amount is floored, so adding 2.9 adds 2.
    /// </summary>
    public void AddCoins(float amount)
    {
        if (GetBalance() + amount <= int.MaxValue)
            coinsTotal += Mathf.FloorToInt(amount);
    }

    /// <summary>
    /// A stat with no entry starts at amount, so the first call with the default amount sets level
    /// 1.
    /// </summary>
    public void AddStatUpgrade(StatType statType, int amount = 1)
    {
        if (statUpgradeLevels.ContainsKey(statType))
        {
            statUpgradeLevels[statType] += amount;
        }
        else
        {
            statUpgradeLevels[statType] = amount;
        }
    }

    /// <summary>
    /// Only the first call for an item stores it, always with true; repeat calls leave the map
    /// unchanged.
    /// </summary>
    public void AddRareBugUnlockedItems(string item)
    {
        if(rareBugUnlockedItems.TryGetValue(item, out bool _) == false)
        {
            rareBugUnlockedItems.Add(item, true);
        }
    }
    /// <summary>
    /// Both halves must hold: at least one stat upgraded to level 5 or more, and at least one entry
    /// in weaponsUnlocked set true. Any weapon counts here, not only those listed in
    /// rareBugWeaponCondition.
    /// </summary>
    public bool GetRareBugUnlockCondition()
    {
        if (statUpgradeLevels.Any(x => x.Value >= 5))
        {
            return weaponsUnlocked.Any(y => y.Value == true);
        }
        else
        {
            return false; 
        }
    }
    /// <summary>
    /// A room type with no entry reads as not completed, so new room types need no seeding to show
    /// their tutorial.
    /// </summary>
    public bool GetChallengeRoomTutorialState(RoomSegments.RoomType roomType)
    {
        if(challengeRoomTutorialsCompleted.TryGetValue(roomType, out bool discoverState) is false)
            return false;
        return discoverState;
    }

    /// <summary>
    /// The level is written as 0 rather than the key being removed, so the stat stays visible to
    /// the loops that scan this map.
    /// </summary>
    public void RemoveStatUpgrade(StatType statType)
    {
        statUpgradeLevels[statType] = 0;
    }

    public void AddFamiliarStatUpgrade(FamiliarStatUpgradeType statType, int amount = 1)
    {
        if (familiarStatUpgradeLevels.ContainsKey(statType))
        {
            familiarStatUpgradeLevels[statType] += amount;
        }
        else
        {
            familiarStatUpgradeLevels[statType] = amount;
        }
    }

    public void RemoveFamiliarStatUpgrade(FamiliarStatUpgradeType statType)
    {
        familiarStatUpgradeLevels[statType] = 0;
    }

    /// <summary>
    /// Like the other Remove methods below, this writes false or zero through the indexer instead
    /// of deleting the key, which also creates the key if it was absent.
    /// </summary>
    public void RemoveUnlockWeapon(WeaponId weapon)
    {
        weaponsUnlocked[weapon] = false;
    }

    public void RemoveHasDiscoverWeapon(WeaponId weapon)
    {
        weaponDiscover[weapon] = false;
    }

    public void RemoveHasDiscoverFamiliar(FamiliarId familiarId)
    {
        encounterFamiliars[familiarId] = false;
    }

    public void RemoveHasDiscoverTalent(TalentId talentId)
    {
        talentDiscover[talentId] = false;
    }

    public void RemoveUnlockStage(LevelId levelId)
    {
        levelsUnlocked[levelId] = false;
    }

    public void RemoveUnlockCharacter(PlayableCharacter character)
    {
        characterUnlocked[character] = false;
    }

    public void RemoveFinishedStage(LevelId levelId)
    {
        levelsFinished[levelId] = false;
    }
    public void RemovePowerUps(PowerUpID powerUpID)
    {
        powerUpDiscover[powerUpID] = false;
    }
    public void RemoveUnlockTalent(TalentId talent)
    {
        talentsUnlocked[talent] = false;
    }

    public void RemoveHasOwnedTalent(TalentId talent)
    {
        hasOwnedTalent[talent] = false;
    }

    public void RemoveHasSaveVictimLevel(LevelId talent)
    {
        hasSaveVictimOnLevel[talent] = false;
    }

    public void RemoveHasEncounterVictimLevel(VictimId victimId)
    {
        encounterVictim[victimId] = false;
    }

    public void RemoveHasAcquiredTalentUnlockItem(TalentId talent)
    {
        hasAcquiredTalentUnlockItem[talent] = false;
    }

    public void RemoveHighestOwnedTalentLevel(TalentId talent)
    {
        highestOwnedTalentLevel[talent] = 0;
    }
    
    public void RemoveHighestOwnedWeaponLevel(WeaponId weapon)
    {
        highestOwnedWeaponLevel[weapon] = 0;
    }

    public void RemoveNightmarePlayedValue(NightmareModeSettingsId nightmareId)
    {
        nightmarePlayAmount[nightmareId] = 0;
    }

    /// <summary>
    /// The indexer adds the weapon if it had no entry. The rare bug condition is only touched for
    /// weapons already listed there, so an unlisted weapon never becomes a condition.
    /// </summary>
    public void UnlockWeapon(WeaponId weapon)
    {
        weaponsUnlocked[weapon] = true;

        // Check if that weapon is a condition for rarebugs.
        if (rareBugWeaponCondition.Any(x => x.Key == weapon)) 
        { 
            rareBugWeaponCondition[weapon]=true;
        }

    }
    public void UnlockCharacter(PlayableCharacter character)
    {
        characterUnlocked[character] = true;
    }
    
    /// <summary>
    /// Ends with the level set to true whether or not it already had an entry; the costume and
    /// talent unlock methods below follow the same pattern.
    /// </summary>
    public void UnlockStage(LevelId levelId)
    {
        if (levelsUnlocked.TryGetValue(levelId, out bool _) is false)
        {
            levelsUnlocked.Add(levelId, true);
        }
        levelsUnlocked[levelId] = true;
    }
    
    public void UnlockCostume(CostumeID costumeID)
    {
       if(unlockCostume.TryGetValue(costumeID,out bool _) is false)
        {
            unlockCostume.Add(costumeID, true);
        }
       unlockCostume[costumeID] = true;
    }
    
    /// <summary>
    /// Marks the level finished; the first-run objective tutorial flag is back-filled from this map
    /// in ConvertOldSaveData.
    /// </summary>
    public void FinishStage(LevelId levelId)
    {
        levelsFinished[levelId] = true;
    }

    public void UnlockTalent(TalentId talent)
    {
        if (talentsUnlocked.TryGetValue(talent, out bool _) is false)
        {
            talentsUnlocked.Add(talent, true);
        }
        talentsUnlocked[talent] = true;
    }

    public void SetTalentAsOwned(TalentId talent)
    {
        hasOwnedTalent[talent] = true;
    }

    public void SetWeaponHasDiscover(WeaponId weaponId)
    {
        weaponDiscover[weaponId] = true;
    }

    public void SetFamiliarHasDiscover(FamiliarId familiarId)
    {
        encounterFamiliars[familiarId] = true;
    }
    
    public void SetTalentHasDiscover(TalentId talentId)
    {
        talentDiscover[talentId] = true;
    }

    public void SetHasAcquiredTalentUnlockItem(TalentId talent)
    {
        hasAcquiredTalentUnlockItem[talent] = true;
    }

    public void SetHasAcquiredLevelUnlockItem(LevelId level)
    {
        hasAcquiredLevelUnlockItem[level] = true;   
    }
    public void SetPowerUpDiscover(PowerUpID powerUp)
    {
        powerUpDiscover[powerUp] = true;
    }
   
    public void SetEncounterVictimDiscover(VictimId victimId)
    {
        encounterVictim[victimId] = true;
    }
    public void SetHasSaveVictimOnLevel(LevelId levelId)
    {
        hasSaveVictimOnLevel[levelId] = true;
    }

    /// <summary>
    /// Uses the single fixed key that the constructor seeds and GetTopSecretFile reads.
    /// </summary>
    public void SetTopSecretFile()
    {
        topSecretfileUnlock["Top Secret File"] = true;
    }

    public void SetRareBugUnlock()
    {
        rareBugUnlock["Rare Bugs"] = true;
    }

    /// <summary>
    /// Unlike SetTopSecretFile, this takes the key from the caller; only the key Top Secret File is
    /// read back by GetTopSecretFile.
    /// </summary>
    public void RemoveTopSecretFile(string id)
    {
        topSecretfileUnlock[id] = false;
    }

    public void RemoveRareBugsUnlocks()
    {
        rareBugUnlock["Rare Bugs"] = false;
    }

    /// <summary>
    /// The first time for a level is stored as given. After that, ENDLESS keeps the longer run and
    /// other levels keep the faster clear: with a stored 120, a LEVEL2 time of 95 replaces it and
    /// 130 does not, while for ENDLESS 130 replaces it and 95 does not.
    /// </summary>
    public void SetLevelClearedTime(LevelId levelId, float time) 
    {
        if (levelClearedBestTime.TryGetValue(levelId, out float _) is false) {
            levelClearedBestTime.Add(levelId, time);
        }
        else
        {
            if (levelId == LevelId.ENDLESS)
            {
                if (time > levelClearedBestTime[levelId])
                {
                    levelClearedBestTime[levelId] = time;
                }
            }
            else
            {
                if (time < levelClearedBestTime[levelId])
                {
                    levelClearedBestTime[levelId] = time;
                }              
            }
        }
    }

    /// <summary>
    /// This can act as a means to track the last time the player
    /// changed a talent's level in the upgrades panel.
    /// </summary>
    public void SetHighestOwnedTalentLevel(TalentId talentId, int level)
    {
        // Overwrites unconditionally; no maximum is kept here.
        highestOwnedTalentLevel[talentId] = level;
    }

    public void SetHighestOwnedWeaponLevel(WeaponId weaponId, int level)
    {
        highestOwnedWeaponLevel[weaponId] = level;
    }

    /// <summary>
    /// A level that was never cleared reads as 0, the same value as a stored time of 0.
    /// </summary>
    public float GetLevelClearedTime(LevelId levelId)
    {
        if (levelClearedBestTime.TryGetValue(levelId, out float _) is false) {
            return 0f;
        }
        return levelClearedBestTime[levelId];
    }

    public int GetVictimSavedCounter(VictimId victimId)
    {
        if (victimsSavedCounter.TryGetValue(victimId.ToString(), out int _) is false)
        {
            return 0;
        }
        return victimsSavedCounter[victimId.ToString()];
    }

    /// <summary>
    /// A weapon with no entry is inserted as false before being returned, so this read adds to the
    /// stored data.
    /// </summary>
    public bool GetWeaponUnlockStage(WeaponId weapon)
    {
        if (weaponsUnlocked.TryGetValue(weapon, out bool _))
        {
            return weaponsUnlocked[weapon];
        }

        weaponsUnlocked.Add(weapon, false);
        return weaponsUnlocked[weapon];
    }

    /// <summary>
    /// Counts listed weapons that are unlocked plus listed stats at level 5 or more. For example,
    /// with STAKECROSSBOW unlocked, MAXHP at 5, POWER at 3 and FAVOR at 7, the result is 2, because
    /// FAVOR is not in rareBugStatsCondition. Looping over the enum values counts each id at most
    /// once, even if the maps hold other keys.
    /// </summary>
    public int GetRareBugUnlockedItems()
    {
        int weaponUnlocked = 0;
        int statUnlocked = 0;
        foreach (WeaponId weapons in Enum.GetValues(typeof(WeaponId)))
        {
            if(weaponsUnlocked.TryGetValue(weapons, out bool _) && rareBugWeaponCondition.ContainsKey(weapons))
            {
                
                if (weaponsUnlocked[weapons] == true)
                {
                    weaponUnlocked++;
                }
                
            }
        }
        foreach (StatType stats in Enum.GetValues(typeof(StatType)))
        {
            if(statUpgradeLevels.TryGetValue(stats, out int _) && rareBugStatsCondition.ContainsKey(stats))
            {
                if (statUpgradeLevels[stats] >= 5)
                {
                    statUnlocked++;
                }
            }
            
        }
        return statUnlocked + weaponUnlocked;
    }

    /// <summary>
    /// Like GetWeaponUnlockStage, this inserts a false entry for an unknown level before returning
    /// it; the finished, talent, character and costume getters below do the same.
    /// </summary>
    public bool GetStageUnlockStage(LevelId levelId)
    {
        if (levelsUnlocked.TryGetValue(levelId, out bool _))
        {
            return levelsUnlocked[levelId];
        }

        levelsUnlocked.Add(levelId, false);
        return levelsUnlocked[levelId];
    }

    public bool GetStageFinishedStage(LevelId levelId)
    {
        if (levelsFinished.TryGetValue(levelId, out bool _))
        {
            return levelsFinished[levelId];
        }

        levelsFinished.Add(levelId, false);
        return levelsFinished[levelId];
    }

    /// <summary>
    /// Adds up the wins on this level across all characters, skipping characters with no map,
    /// including any whose wins were recorded under other levels only.
    /// </summary>
    public int GetFinishedStageCounter(LevelId _levelId)
    {
        int counter = 0;
        foreach (PlayableCharacter character in Enum.GetValues(typeof(PlayableCharacter)))
        {
            characterBeatLevel.TryGetValue(character, out Dictionary<LevelId, int> levelIdToInt);
            if (levelIdToInt == null)
            {
                continue;
            }
            counter += levelIdToInt.TryGetValue(_levelId, out int beats) ? beats : 0;
        }
        return counter;
    }
    
    public bool GetTalentUnlockState(TalentId talent)
    {
        if (talentsUnlocked.TryGetValue(talent, out bool _))
        {
            return talentsUnlocked[talent];
        }

        talentsUnlocked.Add(talent, false);
        return talentsUnlocked[talent];
    }

    public bool GetCharacterUnlockState(PlayableCharacter chc)
    {
        if (characterUnlocked.TryGetValue(chc, out bool _))
        {
            return characterUnlocked[chc];
        }

        characterUnlocked.Add(chc, false);
        return characterUnlocked[chc];
    }

    public float GetCharacterTotalDamageTaken(PlayableCharacter playableCharacter)
    {
        if (totalCharacterDamageTaken.TryGetValue(playableCharacter, out float _) is false)
        {
            return 0f;
        }
        return totalCharacterDamageTaken[playableCharacter];
    }

    public float GetCharacterTotalWeaponDamageDealt(PlayableCharacter playableCharacter)
    {
        if (characterTotalWeaponDamageDealt.TryGetValue(playableCharacter, out float _) is false)
        {
            return 0f;
        }
        return characterTotalWeaponDamageDealt[playableCharacter];
    }

    public float GetCharacterTotalSpecialAttackDamageDealt(PlayableCharacter playableCharacter)
    {
        if (characterTotalSpecialAttackDamageDealt.TryGetValue(playableCharacter, out float _) is false)
        {
            return 0f;
        }
        return characterTotalSpecialAttackDamageDealt[playableCharacter];
    }

    public float GetCharacterTotalEnemiesDefeatedViaSpecial(PlayableCharacter playableCharacter)
    {
        if (characterEnemyDefeatedBySpecial.TryGetValue(playableCharacter, out float _) is false)
        {
            return 0f;
        }
        return characterEnemyDefeatedBySpecial[playableCharacter];
    }
    public float GetCharacterTotalEnemiesDefeatedViaWeapon(PlayableCharacter playableCharacter)
    {
        if (characterTotalDefeatedByWeapons.TryGetValue(playableCharacter, out float _) is false)
        {
            return 0f;
        }
        return characterTotalDefeatedByWeapons[playableCharacter];
    }
        

    public bool GetCharacterCostumeState(CostumeID chc)
    {
        if (unlockCostume.TryGetValue(chc, out bool _))
        {
            return unlockCostume[chc];
        }
        unlockCostume.Add(chc, false);
        return unlockCostume[chc];
    }

    public int GetCharacterUsedCount(PlayableCharacter id)
    {
        if (characterUsedCount.ContainsKey(id))
        {
            return characterUsedCount[id];
        }
        return 0;
    }


    /// <summary>
    /// These expression getters read a missing key as false without inserting it, unlike the
    /// Get...UnlockState getters above.
    /// </summary>
    public bool GetTalentHasOwned(TalentId talent) => hasOwnedTalent.TryGetValue(talent, out bool value) && value;

    public bool GetPowerUpHasDiscover(PowerUpID powerUpID) => powerUpDiscover.TryGetValue(powerUpID, out bool value) && value;

    public bool GetTopSecretFile() => topSecretfileUnlock.TryGetValue("Top Secret File", out bool value) && value;

    public bool GetRareBugsUnlock() => rareBugUnlock.TryGetValue("Rare Bugs", out bool value) && value;

    public bool GetVictimHasDiscover(VictimId victimId) => encounterVictim.TryGetValue(victimId, out bool value) && value;

    /// <summary>
    /// Every layer must exist and the leaf must be true; a missing enemy, level or defeat type all
    /// give false.
    /// </summary>
    public bool GetBossDefeated(string enemyId, LevelId levelId, BossDefeatedType bossDefeatedType)
    {
        return bossesDefeated.TryGetValue(enemyId, out Dictionary<LevelId, Dictionary<BossDefeatedType, bool>> levelIdToBossesDefeated)
            && levelIdToBossesDefeated.TryGetValue(levelId, out Dictionary<BossDefeatedType, bool> bossDefeatedToData)
            && bossDefeatedToData.TryGetValue(bossDefeatedType, out bool wasDefeated)
            && wasDefeated is true;
    }
    /// <summary>
    /// Gives 0 both when the character has no map and when the level was never beaten with that
    /// character.
    /// </summary>
    public int GetLevelHasBeatenWithCharacterWithCounter(LevelId _levelId, PlayableCharacter _playableCharacter)
    {
        characterBeatLevel.TryGetValue(_playableCharacter, out Dictionary<LevelId, int> levelIdToCount);
        if (levelIdToCount == null)
            return 0;
        if(levelIdToCount.TryGetValue(_levelId,out int counter) is false)
            return 0;
        return counter;
    }

    /// <summary>
    /// Returns the number of distinct level keys, not wins. A LevelId.DEBUG top-up entry and
    /// entries with a count of zero also count. A character with no map gets an empty one inserted,
    /// so the result is 0.
    /// </summary>
    public int GetLevelCountHasBeatenWithCharacter(PlayableCharacter _playableCharacter)
    {
        if (characterBeatLevel.TryGetValue(_playableCharacter, out Dictionary<LevelId, int> levelIdToCount) is false)
        {
            levelIdToCount = new Dictionary<LevelId, int>();
            characterBeatLevel.Add(_playableCharacter, levelIdToCount);
        }
        return levelIdToCount.Count;
    }
    /// <summary>
    /// Inserts an empty weapon map for an unknown character as a side effect, then gives 0 for a
    /// weapon with no count.
    /// </summary>
    public int GetCharacterBeatLevelUsingWeaponCount(PlayableCharacter playableCharacter, WeaponId weaponId)
    {
        if (characterBeatLevelUsingWeapon.TryGetValue(playableCharacter, out Dictionary<WeaponId, int> weaponIdToCount) is false)
        {
            weaponIdToCount = new Dictionary<WeaponId, int>();
            characterBeatLevelUsingWeapon.Add(playableCharacter, weaponIdToCount);
        }
        if (weaponIdToCount.TryGetValue(weaponId, out int count) is false)
        {
            count = 0;
        }
        return count;
    }

    /// <summary>
    /// Sums the wins over every level key, including the DEBUG top-up. For example, LEVEL1 3 and
    /// LEVEL2 2 give 5.
    /// </summary>
    public int GetTotalLevelsBeatenWithCharacter(PlayableCharacter playableCharacter)
    {
        int total = 0;
        if (characterBeatLevel.TryGetValue(playableCharacter, out Dictionary<LevelId, int> levelIdToCount))
        {
            foreach (int count in levelIdToCount.Values)
                total += count;
        }
        return total;
    }
    
    public int GetRareBugUpgradeLevelStats(RareBugStatsID _rareBugStatsID)
    {
        if (rareBugStatUpgradeLevels.TryGetValue(_rareBugStatsID,out int _) is false) {
            return 0;
        }
        return rareBugStatUpgradeLevels[_rareBugStatsID];
    }
    /// <summary>
    /// Gives 0 when either the character or the enemy has no entry.
    /// </summary>
    public int GetEnemyHasBeatenWithCharacterWithCounter(PlayableCharacter _playableCharacter, string enemyId)
    {
        characterBeatEnemy.TryGetValue(_playableCharacter, out Dictionary<string, int> levelId);
        if (levelId == null)
            return 0;
        if (levelId.TryGetValue(enemyId,out int counter) is false)
            return 0;
        return counter;
    }

    /// <summary>
    /// Sums the doomed counts over every victim key for the character; the rescue totals below do
    /// the same over characterRescueVictimCount.
    /// </summary>
    public int GetTotalDoomedVictim(PlayableCharacter _playableCharacter)
    {
        characterDoomVictimCount.TryGetValue(_playableCharacter, out Dictionary<string, int> levelId);
        if (levelId == null)
            return 0;
        return levelId.Values.Sum();
    }

    public int GetTotalRescueVictim(PlayableCharacter _playableCharacter)
    {
        characterRescueVictimCount.TryGetValue(_playableCharacter, out Dictionary<string, int> levelId);
        if (levelId == null)
            return 0;
        return levelId.Values.Sum();
    }
    public int GetTotalSaveVictim(PlayableCharacter _playableCharacter)
    {
        characterRescueVictimCount.TryGetValue(_playableCharacter, out Dictionary<string, int> levelId);
        if (levelId == null)
            return 0;
        return levelId.Values.Sum();
    }
    public int GetVictimSavedCounter(string victimId)
    {
        if (victimsSavedCounter.TryGetValue(victimId, out int _) is false)
        {
            return 0;
        }
        return victimsSavedCounter[victimId];
    }
    public int GetVictimDoomCounter(string victimId)
    {
        if (victimsDoomedCounter.TryGetValue(victimId, out int _) is false)
        {
            return 0;
        }
        return victimsDoomedCounter[victimId];
    }

    /// <summary>
    /// Checks only whether the key is present; an entry stored as false would still read as
    /// discovered.
    /// </summary>
    public bool GetEnemyHasDiscover(string enemyID)
    {
        if (!encounterEnemies.Any(x => x.Key == enemyID)) {
            return false;
        }
        else
        {
            return true;
        }
    }

    public bool GetBossessHasDiscover(string bossID)
    {
        if (!encounterBossess.Any(x => x.Key == bossID))
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public bool GetWeaponHasDiscover(WeaponId weaponId) => weaponDiscover.TryGetValue(weaponId, out bool value) && value;

    public bool GetFamiliarHasDiscover(FamiliarId familiarId) => encounterFamiliars.TryGetValue(familiarId, out bool value) && value;

    /// <summary>
    /// True when any familiar's flag is true; the constructor seeds all five as false.
    /// </summary>
    public bool GetDiscoverAnyFamiliars() => encounterFamiliars.Any(x => x.Value == true);

    public bool GetTalentHasDiscover(TalentId talentId) => talentDiscover.TryGetValue(talentId, out bool value) && value;

    public bool GetHasAcquiredTalentUnlockItem(TalentId talent) => hasAcquiredTalentUnlockItem.TryGetValue(talent, out bool value) && value;

    public bool GetHasAcquiredLevelUnlockItem(LevelId level) => hasAcquiredLevelUnlockItem.TryGetValue(level, out bool value) && value;

    public bool GetHasSaveVictimOnLevel(LevelId levelId) => hasSaveVictimOnLevel.TryGetValue(levelId, out bool value) && value;

    public int GetHighestOwnedTalentLevel(TalentId talent)
    {
        if (highestOwnedTalentLevel.TryGetValue(talent, out int _) is false)
        {
            return 0;
        }
        return highestOwnedTalentLevel[talent];
    }

    public int GetBeatenLevelWithHighestOwnedTalentLevel(TalentId talent)
    {
        if (stageBeatenWithHighestOwnedTalentLevel.TryGetValue(talent, out int _) is false)
        {
            return 0;
        }
        return stageBeatenWithHighestOwnedTalentLevel[talent];
    }

    public int GetHighestOwnedWeaponLevel(WeaponId weaponId) 
    {
        if (highestOwnedWeaponLevel.TryGetValue(weaponId, out int _) is false)
        {
            return 0;
        }
        return highestOwnedWeaponLevel[weaponId];
        
    }

    /// <summary>
    /// Increments the current run's counter in CurrentRunTransientData; totalArtifactsEverCollected
    /// is not changed here.
    /// </summary>
    public void OnArtifactTaken(ArtifactType artifact)
    {
        CurrentRunTransientData.Get().artifactsCollected.Value += 1;
    }

    /// <summary>
    /// Adds amount to the stored level instead of replacing it. With level 2 stored, a default call
    /// makes it 3.
    /// </summary>
    public void SetRareBugCurrentLevel(PlayableCharacter playableCharacter, int amount = 1)
    {
        if (characterRarebugCurrentLevel.ContainsKey(playableCharacter))
        {
            characterRarebugCurrentLevel[playableCharacter] += amount;
        }
        else
        {
            characterRarebugCurrentLevel[playableCharacter] = amount;
        }
    }

    public int GetRareBugCurrentLevel(PlayableCharacter playableCharacter)
    {
        if( characterRarebugCurrentLevel.TryGetValue(playableCharacter, out int _) is false)
            return 0;
        return characterRarebugCurrentLevel[playableCharacter];
    }
    /// <summary>
    /// Gives 0 when the character has no stat map or the stat has no value in it.
    /// </summary>
    public float GetRareBugUpgradeLevelStats(PlayableCharacter _playableCharacter, RareBugStatsID _rareBugStatsID)
    {
        rareBugCharacterStatLevel.TryGetValue(_playableCharacter, out Dictionary<RareBugStatsID,float>level);
        if(rareBugCharacterStatLevel == null)
            return 0f;
        if (level != null)
        {
            if (level.TryGetValue(_rareBugStatsID,out float _) is false) {
                return 0f;
            }
            return level[_rareBugStatsID];
        }
        return 0f;
    }
    
    /// <summary>
    /// Creates the character's map when it is missing. The first amount for a stat is stored as
    /// given and later amounts add to it, so 0.5 then 0.25 leaves 0.75.
    /// </summary>
    public void AddRareBugLevelStatUpgrade(RareBugStatsID statType, PlayableCharacter playableCharacter,float amount)
    {
        if (rareBugCharacterStatLevel.TryGetValue(playableCharacter, out Dictionary<RareBugStatsID, float> rareBugLevel) is false)
        {
            rareBugLevel = new Dictionary<RareBugStatsID, float>();
            rareBugCharacterStatLevel.Add(playableCharacter, rareBugLevel);
        }
        
        if (rareBugLevel.TryAdd(statType, amount) is false)
        {
            rareBugLevel[statType] += amount;
        }
    }

    public int GetTotalEliteEnemiesDefeated()
    {
        return eliteEnemiesDefeated;
    }

    public int GetNightmarePlayedValue(NightmareModeSettingsId nightmareId)
    {
        if (nightmarePlayAmount.TryGetValue(nightmareId, out int _) is false)
        {
            return 0;
        }
        return nightmarePlayAmount[nightmareId];
    }

    public int GetDeathCounter()
    {
        return deathCounter;
    }

    public int GetTotalVictimsSaved()
    {
        return victimsSavedCounter.Values.Sum();
    }

    public bool GetAchievementAchieved(string achievementUniqueId) => achievementsAcquired.TryGetValue(achievementUniqueId, out bool value) && value;

    /// <summary>
    /// Writes only when value is true, so a tier already recorded as achieved is never cleared
    /// through this method.
    /// </summary>
    public void SetAchievementAchievedIfTrue(string achievementTierId, bool value)
    {
        if (value)
            SetAchievementAchieved(achievementTierId, true);
    }

    /// <summary>
    /// Overwrites the flag, so unlike SetAchievementAchievedIfTrue this can set an achievement back
    /// to false.
    /// </summary>
    public void SetAchievementAchieved(string achievementUniqueId, bool value)
    {
        achievementsAcquired[achievementUniqueId] = value;
    }

    /// <summary>
    /// Builds any missing enemy and level layers. TryAdd leaves an existing defeat-type entry
    /// untouched, so once recorded as true it stays true.
    /// </summary>
    public void SetBossDefeated(string enemyId, LevelId levelId, BossDefeatedType bossDefeatedType)
    {
        if(bossesDefeated.TryGetValue(enemyId, out Dictionary<LevelId, Dictionary<BossDefeatedType, bool>> levelIdToBossesDefeated) is false)
        {
            levelIdToBossesDefeated = new Dictionary<LevelId, Dictionary<BossDefeatedType, bool>>();
            bossesDefeated.Add(enemyId, levelIdToBossesDefeated);
        }
        if (levelIdToBossesDefeated.TryGetValue(levelId, out Dictionary<BossDefeatedType, bool> bossDefeatedToData) is false)
        {
            bossDefeatedToData = new Dictionary<BossDefeatedType, bool>();
            levelIdToBossesDefeated.Add(levelId, bossDefeatedToData);
        }
        bossDefeatedToData.TryAdd(bossDefeatedType, true);
    }

    /// <summary>
    /// Accumulates rather than replaces: the first value for a boss is stored as given and later
    /// values add to it. The level, weapon and familiar counters below follow the same
    /// TryAdd-then-add pattern.
    /// </summary>
    public void SetBossDefeatedWithCharacter(string uniqueId , PlayableCharacter playableCharacter, int value)
    {
        if (characterBeatBoss.TryGetValue(playableCharacter, out Dictionary<string, int> bossToCount) is false)
        {
            bossToCount = new Dictionary<string, int>();
            characterBeatBoss.Add(playableCharacter, bossToCount);
        }
        if (bossToCount.TryAdd(uniqueId, value) is false)
        {
            bossToCount[uniqueId] += value;
        }
    }

    public void SetFoundFamiliarCounter(FamiliarId familiarId, int amount = 1)
    {
        if (foundFamiliars.TryAdd(familiarId, amount) is false)
        {
            foundFamiliars[familiarId] += amount;
        }
    }

    public int GetFoundFamiliarsCount(FamiliarId familiarId)
    {
        if(foundFamiliars.ContainsKey(familiarId))
        {
            return foundFamiliars[familiarId];
        }
        return 0;
    }

    public void AddRareBugStatUpgrade(RareBugStatsID statType, int amount = 1)
    {
        if (rareBugStatUpgradeLevels.ContainsKey(statType))
        {
            rareBugStatUpgradeLevels[statType] += amount;
        }
        else
        {
            rareBugStatUpgradeLevels[statType] = amount;
        }
    }

    public void SetLevelHasBeatenWithCharacter(LevelId levelId, PlayableCharacter playableCharacter,int value)
    {
        if (characterBeatLevel.TryGetValue(playableCharacter, out Dictionary<LevelId, int> levelIdToCount) is false)
        {
            levelIdToCount = new Dictionary<LevelId, int>();
            characterBeatLevel.Add(playableCharacter, levelIdToCount);
        }
        if (levelIdToCount.TryAdd(levelId, value) is false)
        {
            levelIdToCount[levelId] += value;
        }
    }
    public void SetCharacterBeatLevelUsingWeaponCount(PlayableCharacter playableCharacter, WeaponId weaponId, int value)
    {
        if (characterBeatLevelUsingWeapon.TryGetValue(playableCharacter, out Dictionary<WeaponId, int> levelIdToCount) is false)
        {
            levelIdToCount = new Dictionary<WeaponId, int>();
            characterBeatLevelUsingWeapon.Add(playableCharacter, levelIdToCount);
        }
        if (levelIdToCount.TryAdd(weaponId, value) is false)
        {
            levelIdToCount[weaponId] += value;
        }
    }

    /// <summary>
    /// Writes whatever is missing to reach winCount under LevelId.DEBUG. With LEVEL1 3 and LEVEL2
    /// 2, a winCount of 8 adds 3 and the total becomes 8. A winCount of 4 gives 0 through
    /// Mathf.Max, yet a first call still adds a DEBUG key holding 0, which
    /// GetLevelCountHasBeatenWithCharacter then counts.
    /// </summary>
    public void SetTotalLevelsBeatenWithCharacter(PlayableCharacter playableCharacter, int winCount)
    {
        if (characterBeatLevel.TryGetValue(playableCharacter, out Dictionary<LevelId, int> levelIdToCount) is false)
        {
            levelIdToCount = new Dictionary<LevelId, int>();
            characterBeatLevel.Add(playableCharacter, levelIdToCount);
        }
        int count = Mathf.Max(0, winCount - GetTotalLevelsBeatenWithCharacter(playableCharacter));
        if (levelIdToCount.TryAdd(LevelId.DEBUG, count) is false)
        {
            levelIdToCount[LevelId.DEBUG] += count;
        }
    }

    /// <summary>
    /// Adds the enemy once, with true; later calls for the same id change nothing.
    /// </summary>
    public void SetEnemyEncounter(string enemyID)
    {
        if (!encounterEnemies.Any(x => x.Key == enemyID))
        {
            encounterEnemies.Add(enemyID, true);
        }
    }

    public void SetBossEncounter(string enemyID)
    {
        if (!encounterBossess.Any(x => x.Key == enemyID))
        {
            encounterBossess.Add(enemyID, true);
        }
    }

    public int GetEnemiesKilledCount(string enemyId)
    {
        if (enemiesKilledCount.ContainsKey(enemyId))
        {
            return enemiesKilledCount[enemyId];
        }

        return 0;
    }

    /// <summary>
    /// Gives 0 when the map is null, when the id is missing, or when the stored count is zero or
    /// negative.
    /// </summary>
    public int GetPowerUpObtainedCounter(string powerupID)
    {
        if (powerUpsObtainedCounter != null && powerUpsObtainedCounter.ContainsKey(powerupID))
        {
            if (powerUpsObtainedCounter[powerupID] > 0)
            {
                return powerUpsObtainedCounter[powerupID];
            }
            else
            {
                return 0;
            }
        }
        else
        {
            return 0;
        }
    }
    
    public void ChangeVoiceActor(VoiceOverManager.VOICEACTOR actor)
    {
        currentVoiceActor = actor;
    }

    /// <summary>
    /// This is intended to validate any new Achievement related data if it misses anything
    /// </summary>
    public void ValidateStats()
    {
        ConvertOldSaveData();
        CopyAllAchievementPlayerPrefs();
    }

    /// <summary>
    /// This is a critical function so that the data from the last release (which stored old achievement progression
    /// data) to the new acheivement progression data (introduced this release).
    /// Thus it will port the data from PlayerPrefs into this save data.
    /// </summary>
    private void CopyAllAchievementPlayerPrefs()
    {
        // The guard makes the copy one-time; the flag is set only after every copy below has run.
        if (hasCopiedAchievementPlayerPrefs)
            return;
        
        // Each call reads the key made of the id plus _Progress from PlayerPrefs, lifts the
        // matching field to at least that value, then copies the id's three tier flags into
        // achievementsAcquired.
        CopyAchievementPlayerPrefs("THEIMMORTALVAMPIRE", ref deathCounter);
        CopyAchievementPlayerPrefs("BRINGINGMONSTERS", enemiesKilledCount, false);
        CopyAchievementPlayerPrefs("WEAPONMANIAC", ref totalDamageDealt);
        CopyAchievementPlayerPrefs("EXCEPTIONALSLAVE", ref roomsFinishedUnder20HpCounter);
        CopyAchievementPlayerPrefs("BUGCOLLECTOR", ref totalBigExpBugsCollected);
        CopyAchievementPlayerPrefs("MONEYMAGNET", ref moneyBagsCollected);
        // Both power-up ids compare against the same map's value sum. If the map sums to 2, a
        // stored 5 here adds three keys, PlayerPrefs_0 to PlayerPrefs_2, each holding 0, so the
        // sum is still 2. A stored 6 on the next line then sets PlayerPrefs_0 to 4, and the sum
        // becomes 6.
        CopyAchievementPlayerPrefs("POWERJUNKIE", powerUpsObtainedCounter, addToKeys: true);
        CopyAchievementPlayerPrefs("IDESERVEHAPPINESS", powerUpsObtainedCounter, addToKeys: false);
        CopyAchievementPlayerPrefs("ICECOLDKILLA", ref highestRoomsClearedConsecutivelyWithoutDamage);
        // These ids have no progress field here; only their tier flags are copied.
        CopySpecificAchievementPlayerPrefs_TierTriggered("SWEETTALKER");
        CopyAchievementPlayerPrefs("EXPERIMENTALHUNTER", ref enemiesDefeatedBySpecialAttack);
        CopyAchievementPlayerPrefs("IHAVEENOUGH", ref finishedLevelsWithoutPowerupCounter);
        CopyAchievementPlayerPrefs("ANTIQUARIAN", ref totalArtifactsEverCollected);
        CopyAchievementPlayerPrefs("TORMENTEDGENIUS", ref highestEggheadsConsumed);
        CopySpecificAchievementPlayerPrefs_TierTriggered("DEFENDYOURSELFAGAINSTANARCISSIST");

        hasCopiedAchievementPlayerPrefs = true;
    }
    
    private void CopyAchievementPlayerPrefs(string achievementId, ref int field)
    {
        // A missing PlayerPrefs key reads as 0, and the Mathf.Max keeps the larger value, so the
        // copy never lowers a field.
        int score = PlayerPrefs.GetInt(achievementId + "_Progress", 0);
        field = Mathf.Max(field, score);
        CopySpecificAchievementPlayerPrefs_TierTriggered(achievementId);
    }

    private void CopyAchievementPlayerPrefs(string achievementId, ref float field)
    {
        // The stored progress is read as an int even though the field is a float; the larger of
        // the two is kept.
        int score = PlayerPrefs.GetInt(achievementId + "_Progress", 0);
        field = Mathf.Max(field, score);
        CopySpecificAchievementPlayerPrefs_TierTriggered(achievementId);
    }

    /// <summary>
    /// Compares the stored progress with the sum of the map's values and acts only when the stored
    /// value is larger. addToKeys adds one zero-valued key per missing unit, which raises the key
    /// count. Otherwise the whole difference is written into the single key PlayerPrefs_0.
    /// </summary>
    private void CopyAchievementPlayerPrefs(string achievementId, Dictionary<string, int> field, bool addToKeys = false)
    {
        int score = PlayerPrefs.GetInt(achievementId + "_Progress", 0);
        int fieldSum = field.Values.Sum();
        if (score > fieldSum)
        {
            int deltaSum = score - fieldSum;
            if (addToKeys)
            {
                for (int i = 0; i < deltaSum; i++)
                {
                    field.Add($"PlayerPrefs_{i}", 0);
                }
            }
            else
            {
                field["PlayerPrefs_0"] = deltaSum;
            }
        }
        CopySpecificAchievementPlayerPrefs_TierTriggered(achievementId);
    }

    private void CopySpecificAchievementPlayerPrefs_TierTriggered(string achievementId)
    {
        // Reads the three tier flags, treating a missing key as 0, and converts each with ToBool.
        bool bronzeTierTriggered = PlayerPrefs.GetInt(achievementId + "_BronzeTriggered", 0).ToBool();
        bool silverTierTriggered = PlayerPrefs.GetInt(achievementId + "_SilverTriggered", 0).ToBool();
        bool goldTierTriggered = PlayerPrefs.GetInt(achievementId + "_GoldTriggered", 0).ToBool();

        // Tier keys are the achievement id followed by 1, 2 or 3, for bronze, silver and gold in
        // that order; an unset flag writes nothing.
        SetAchievementAchievedIfTrue(achievementId + "1", bronzeTierTriggered);
        SetAchievementAchievedIfTrue(achievementId + "2", silverTierTriggered);
        SetAchievementAchievedIfTrue(achievementId + "3", goldTierTriggered);
    }

    /// <summary>
    /// When certain functionality changes with new version and the saved data is dependent on those scrips,
    /// then we can just back-patch data here when we invoke this function.
    /// </summary>
    private void ConvertOldSaveData()
    {
        // Each pair moves a legacy key's value to its replacement. Progress values are moved
        // before unlock flags; the two maps are handled independently.
        ValidateProgressionData(GlobalKeys.UNLOCKABLES.RENFIELDM, GlobalKeys.UNLOCKABLES.MAKEOVERRENFIELD);
        ValidateProgressionData(GlobalKeys.UNLOCKABLES.CROSSBOW, GlobalKeys.UNLOCKABLES.STAKECROSSBOW);
        ValidateProgressionData(GlobalKeys.UNLOCKABLES.SHOTGUN, GlobalKeys.UNLOCKABLES.HOLYSHOTGUN);

        ValidateUnlockedProgressionItems(GlobalKeys.UNLOCKABLES.RENFIELDM, GlobalKeys.UNLOCKABLES.MAKEOVERRENFIELD);
        ValidateUnlockedProgressionItems(GlobalKeys.UNLOCKABLES.CROSSBOW, GlobalKeys.UNLOCKABLES.STAKECROSSBOW);
        ValidateUnlockedProgressionItems(GlobalKeys.UNLOCKABLES.SHOTGUN, GlobalKeys.UNLOCKABLES.HOLYSHOTGUN);

        // These flags are only ever raised here, through OR with evidence already in the save: a
        // finished level, any saved or doomed victim.
        hasDoneFirstRunObjectiveTutorial |= levelsFinished.Any(levelIdToIsFinish => levelIdToIsFinish.Value == true);
        hasDoneVictimTutorial |= (Enumerable.Sum(victimsSavedCounter.Values) + Enumerable.Sum(victimsDoomedCounter.Values)) > 0;
        hasDoneVictimTutorialPhaseOne |= hasDoneSpecialTutorial;
        // This reads the EXPERIMENTALHUNTER tier 1 state from AchievementsManager.Services. The
        // two lines after it run later, so they see the value this line may have raised.
        hasDoneSpecialTutorial |= AchievementsManager.Services.GetAchievementData("EXPERIMENTALHUNTER").GetTier(1).IsAchieved;
        hasDoneGainingSpecialAttackTutorial |= hasDoneSpecialTutorial;
        hasDoneReducingSpecialAttackTutorial |= hasDoneSpecialTutorial;

        // Keeps the counter at least as large as the number of distinct levels finished without a
        // power-up.
        finishedLevelsWithoutPowerupCounter = Mathf.Max(finishedLevelsWithoutPowerupCounter, hasFinishedLevelWithoutPowerup.Count);
    }

    /// <summary>
    /// Does nothing when the old key is absent. Otherwise it overwrites any value already under the
    /// new key, then removes the old key; for example, old 7 and new 2 leave only new 7.
    /// </summary>
    private void ValidateProgressionData(GlobalKeys.UNLOCKABLES oldKey, GlobalKeys.UNLOCKABLES newKey)
    {
        if (progressionData.TryGetValue(oldKey, out int previousVaue) is false)
            return;
        progressionData[newKey] = previousVaue;
        progressionData.Remove(oldKey);
    }

    private void ValidateUnlockedProgressionItems(GlobalKeys.UNLOCKABLES oldKey, GlobalKeys.UNLOCKABLES newKey)
    {
        if (progressionUnlocked.TryGetValue(oldKey, out bool previousVaue) is false)
            return;
        progressionUnlocked[newKey] = previousVaue;
        progressionUnlocked.Remove(oldKey);
    }

    public void IncrementDeathCounter()
    {
        deathCounter += 1;
        DeathCounterChanged?.Invoke();
    }

    /// <summary>
    /// The counter grows on every call, while TryAdd records each level only once. The event fires
    /// after both updates.
    /// </summary>
    public void AddNoPowerUpsOnRunCounter(LevelId levelId)
    {
        finishedLevelsWithoutPowerupCounter += 1;
        hasFinishedLevelWithoutPowerup.TryAdd(levelId, true);
        OnHasFinishedLevelWithoutPowerUpChanged?.Invoke();
    }

    /// <summary>
    /// The first time for a boss is stored as given; after that a time is kept only when it is
    /// strictly lower, so an equal time leaves the entry unchanged.
    /// </summary>
    public void AddBossLeastTimeDefeated(string bossId, float time)
    {
        if(bossToLeastTimeDefeated.TryGetValue(bossId, out float currentLeastTime))
        {
            if (time < currentLeastTime)
            {
                bossToLeastTimeDefeated[bossId] = time;
            }

        }
        else
        {
            bossToLeastTimeDefeated.Add(bossId, time);
        }
    }
    #endregion methods
}
