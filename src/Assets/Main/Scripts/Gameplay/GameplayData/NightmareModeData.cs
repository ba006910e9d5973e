/*
 * Holds the nightmare-mode settings for the current run in one shared instance that every caller
 * reaches through Get. Each setting is a float amount paired with a uint rank, and there are
 * several on/off flags; all of them start at zero or false. Clear swaps in a fresh default
 * instance, so a reference fetched before Clear still points at the old, unchanged object.
 */
using CalveDex.Managers;

public class CurrentRunNightmareModeData
{
    static CurrentRunNightmareModeData _instance = new CurrentRunNightmareModeData();

    public float ExtractionTimerReduction { get; set; }
    public float CooldownAddition { get; set; }
    public float WeaponRadiusReduction { get; set; }
    public float ProjectileSpeedReduction { get; set; }
    public float WeaponLevelCap { get; set; }
    public float EnemySpeedIncrease { get; set; }
    public float EnemyDamageIncrease { get; set; }
    public float BerserkerHPAndSpawnRateIncrease { get; set; }
    public float BossDamageReceiveReduction { get; set; }
    
    public bool NoSpawnPowerUps;
    public bool HalfHealEffects;
    public bool OnlyStarterWeapon;
    public bool BanishAllTalents;
    public uint ExtractionTimerReductionRank = 0;
    public uint CooldownAdditionRank = 0;
    public bool AllTalentsNoLevelUp;
    public uint WeaponRadiusReductionRank;
    public uint ProjectileSpeedReductionRank;
    public uint WeaponLevelCapRank = 0;
    public uint EnemySpeedIncreaseRank = 0;
    public uint EnemyDamageIncreaseRank = 0;
    public uint BerserkerHPAndSpawnRateRank;
    public bool DoubleEnemyProjectileSpeed;
    public bool DisableStatUpgrades;
    public uint BossDamageReceiveReductionRank;

    public static CurrentRunNightmareModeData Get()
    {
        return _instance;
    }

    public static void Clear()
    {
        // Replaces the instance rather than resetting its fields, so call Get again after
        // clearing.
        _instance = new CurrentRunNightmareModeData();
    }
}
