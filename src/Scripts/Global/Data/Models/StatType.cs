/// <summary>
/// The ten stats a StatUpgradeData can target; they key its saved upgrade levels.
/// </summary>
public enum StatType
{
    MAXHP,
    POWER,
    ARMOR,
    MOVEMENTSPEED,
    ATTACKSPEED,
    CRIT,
    RADIUS,
    RANGE,
    REROLLS,
    FAVOR
}
