/// <summary>
/// Identifies a character stat that a rare bug's upgrade can raise, one value per stat.
/// </summary>
public enum RareBugStatsID
{
    POWER,
    ARMOR,
    MAXHEALTH,
    COOLDOWN,
    CRITRATE,
    CRITDAMAGE,
    MOVEMENTSPEED,
    RANGE,
    RADIUS
}
