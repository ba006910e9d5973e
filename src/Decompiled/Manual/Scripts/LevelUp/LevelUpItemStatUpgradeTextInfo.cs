/// <summary>
/// One stat line of a level-up card: what the upgrade adds and the value the stat reaches.
/// </summary>
public class LevelUpItemStatUpgradeTextInfo
{
    public enum ChangeType
    {
        Increase,
        Neutral
    }

    public string GrowthEffectText { get; }
    public string NewEffectValueText { get; }
    public ChangeType StatChangeType { get; }

    public LevelUpItemStatUpgradeTextInfo(string growthEffectText, string newEffectValueText, ChangeType changeType)
    {
        GrowthEffectText = growthEffectText;
        NewEffectValueText = newEffectValueText;
        StatChangeType = changeType;
    }
}
