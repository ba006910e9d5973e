/*
 * Fills the rare-bug stats panel for one character. Each value is fetched from
 * GameplayManager.playerStats by stat ID and written as a "(+N%)" label. Fractional stats are
 * multiplied by 100 and passed to MathHelper.RoundToDecimals with 1, so 0.125 becomes 12.5 before
 * rounding and is shown as (+12.5%). Armor and max health are shown exactly as returned, without
 * scaling or rounding.
 */
using CalveDex.Managers;
using CalveDex.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharacterRareBugShopStats : MonoBehaviour
{
    public TMP_Text rareBugTitle;

    public TMP_Text rarePowerValue;
    public TMP_Text rareAttackSpeedValue;
    public TMP_Text rareArmorValue;
    public TMP_Text rareMovementSpeedValue;
    public TMP_Text rareRadiusValue;
    public TMP_Text rareCriticalValue;
    public TMP_Text rareRangeValue;
    public TMP_Text rareMaxHealthValue;

    /// <summary>
    /// Reads the stats only at call time and nothing here listens for changes. It must be called
    /// again to refresh the labels after the character or its upgrades change.
    /// </summary>
    public void Initialized(PlayableCharacter charData)
    {
        var rarePowerLevel = MathHelper.RoundToDecimals(GameplayManager.playerStats.GetRareBugUpgradeLevelStats(charData, RareBugStatsID.POWER) * 100, 1);
        var rareArmorLevel = GameplayManager.playerStats.GetRareBugUpgradeLevelStats(charData, RareBugStatsID.ARMOR);
        var rareMaxHealthLevel = GameplayManager.playerStats.GetRareBugUpgradeLevelStats(charData, RareBugStatsID.MAXHEALTH);
        var rareAttackSpeedLevel = MathHelper.RoundToDecimals(GameplayManager.playerStats.GetRareBugUpgradeLevelStats(charData, RareBugStatsID.COOLDOWN) * 100, 1);
        var rareCriticalLevel = MathHelper.RoundToDecimals(GameplayManager.playerStats.GetRareBugUpgradeLevelStats(charData, RareBugStatsID.CRITRATE) * 100, 1);
        var rareMovSpeedLevel = MathHelper.RoundToDecimals(GameplayManager.playerStats.GetRareBugUpgradeLevelStats(charData, RareBugStatsID.MOVEMENTSPEED) * 100, 1);
        var rareRangeLevel = MathHelper.RoundToDecimals(GameplayManager.playerStats.GetRareBugUpgradeLevelStats(charData, RareBugStatsID.RANGE) * 100, 1);
        var rareRadiusLevel = MathHelper.RoundToDecimals(GameplayManager.playerStats.GetRareBugUpgradeLevelStats(charData, RareBugStatsID.RANGE) * 100, 1);


        // The title is localized as two separate keys joined by a space, so each word needs its
        // own translation entry.
        rareBugTitle.SetText("Rare Bug".Localize() + " " + "Stats".Localize());

        rarePowerValue.SetText($"(+{rarePowerLevel}%)");
        rareAttackSpeedValue.SetText($"(+{rareAttackSpeedLevel}%)");
        rareArmorValue.SetText($"(+{rareArmorLevel}%)");
        rareMovementSpeedValue.SetText($"(+{rareMovSpeedLevel}%)");
        rareRadiusValue.SetText($"(+{rareRadiusLevel}%)");
        rareCriticalValue.SetText($"(+{rareCriticalLevel}%)");
        rareRangeValue.SetText($"(+{rareRangeLevel}%)");
        rareMaxHealthValue.SetText($"(+{rareMaxHealthLevel}%)");
    }
}
