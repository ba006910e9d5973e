/*
 * Fills the character-select details panel for one character. Each permanent upgrade bonus is
 * effect-per-level times the player's level in that stat, added to the character's base value.
 * Most totals are shown as percentages rounded to one decimal. Per-character rare bug bonuses get
 * their own lines, each shown with its icon only when above zero. The name gets a second line with
 * the costume name for any costume other than index 0.
 */
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using CalveDex.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharacterDetailsPanel : MonoBehaviour
{
    public TMP_Text nameField;
    public TMP_Text nameWithSkinField;
    public TMP_Text specialEffectsTxt; //reference for english localisation
    public TMP_Text hpValue;
    public TMP_Text powerValue;
    public TMP_Text rarePowerValue;
    public TMP_Text attackSpeedValue;
    public TMP_Text rareAttackSpeedValue;
    public TMP_Text armorValue;
    public TMP_Text rareArmorValue;
    public TMP_Text movementSpeedValue;
    public TMP_Text rareMovementSpeedValue;
    public TMP_Text radiusValue;
    public TMP_Text rareRadiusValue;
    public TMP_Text criticalValue;
    public TMP_Text rareCriticalValue;
    public TMP_Text rangeValue;
    public TMP_Text rareRangeValue;
    public TMP_Text maxHealthValue;
    public TMP_Text rareMaxHealthValue;
    public Image rarePowerIcon;
    public Image rareArmorIcon;
    public Image rareAttackSpeedIcon;
    public Image rareCriticalRateIcon;
    public Image rareMaxHealthIcon;
    public Image rareRangeIcon;
    public Image rareRadiusIcon;
    public Image rareMovementSpeedIcon;
    
    //field to store bonus data
    private float totalRadius;
    /// <summary>
    /// These fields hold the values from the last UpdateCharacterPanel call; locals with the same
    /// names shadow some of them, so the method writes them through this.
    /// </summary>
    private float totalCritRate;
    private float totalPower;
    private float totalAttackSpeed;
    private float totalMovementSpeed;
    private float projectileSpeed;


    public void UpdateCharacterPanel(CharacterData charData)
    {
        // ToDictionary throws on a duplicate stat type, and each lookup below throws if a stat
        // type is missing from the upgrade data.
        Dictionary<StatType, StatUpgradeData> dataDictionary = StatUpgradeDataContainer.AllData.ToDictionary(sud=>sud.statType);
        
        // For example, 2 HP per level at upgrade level 3 gives a bonus of 6.
        float hpBonus = dataDictionary[StatType.MAXHP].effectPerLevel *
                        GameplayManager.playerStats.statUpgradeLevels[StatType.MAXHP];
        float powerBonus = dataDictionary[StatType.POWER].effectPerLevel *
                           GameplayManager.playerStats.statUpgradeLevels[StatType.POWER];
        float radiusBonus = dataDictionary[StatType.RADIUS].effectPerLevel *
                            GameplayManager.playerStats.statUpgradeLevels[StatType.RADIUS];
        float armorBonus = dataDictionary[StatType.ARMOR].effectPerLevel *
                           GameplayManager.playerStats.statUpgradeLevels[StatType.ARMOR];
        float msBonus = dataDictionary[StatType.MOVEMENTSPEED].effectPerLevel *
                        GameplayManager.playerStats.statUpgradeLevels[StatType.MOVEMENTSPEED];
        float asBonus = dataDictionary[StatType.ATTACKSPEED].effectPerLevel *
                        GameplayManager.playerStats.statUpgradeLevels[StatType.ATTACKSPEED];
        float critBonus = dataDictionary[StatType.CRIT].effectPerLevel *
                          GameplayManager.playerStats.statUpgradeLevels[StatType.CRIT];
        
        //assign stat data
        float totalArmor = charData.Armor + armorBonus;
        float totalMaxHealth = charData.MaxHealth + hpBonus;
        float totalCrit = charData.CriticalRate + critBonus;
        float totalRadius = charData.Radius + radiusBonus;
        float totalPower = charData.Power + powerBonus;
        float totalAttackSpeed = charData.AttackSpeed + asBonus;
        float totalMoveSpeed = charData.MovementSpeed + msBonus;
        // Scales fractions to percent with one decimal; for example, a total crit of 0.053 becomes
        // 5.3.
        this.totalCritRate = MathHelper.RoundToDecimals(totalCrit * 100, 1);
        this.totalRadius = MathHelper.RoundToDecimals(totalRadius * 100, 1);
        this.totalPower = MathHelper.RoundToDecimals(totalPower * 100, 1);
        // Attack speed shows only the part above 1, so a total of 1.25 displays as 25%.
        this.totalAttackSpeed = MathHelper.RoundToDecimals((totalAttackSpeed - 1) * 100, 1);
        this.totalMovementSpeed = MathHelper.RoundToDecimals(totalMoveSpeed * 100, 1);
        this.projectileSpeed = MathHelper.RoundToDecimals(charData.ProjectileSpeed * 100, 1);

        // The power, cooldown, crit, movement speed, range and radius rare bonuses are scaled to
        // percent like the totals, while armor and max health stay raw.
        float rareBonusPower =
            MathHelper.RoundToDecimals(
                GameplayManager.playerStats.GetRareBugUpgradeLevelStats(charData.CharacterID, RareBugStatsID.POWER) *
                100, 1);
        float rareBonusArmor =
            GameplayManager.playerStats.GetRareBugUpgradeLevelStats(charData.CharacterID, RareBugStatsID.ARMOR);
        float rareBonusMaxHealth =
            GameplayManager.playerStats.GetRareBugUpgradeLevelStats(charData.CharacterID, RareBugStatsID.MAXHEALTH);
        float rareBonusCD = MathHelper.RoundToDecimals(
                GameplayManager.playerStats.GetRareBugUpgradeLevelStats(charData.CharacterID, RareBugStatsID.COOLDOWN) *
                100, 1);
        float rareBonusCritRate = MathHelper.RoundToDecimals(GameplayManager.playerStats.GetRareBugUpgradeLevelStats(charData.CharacterID, RareBugStatsID.CRITRATE) * 100, 1);
        float rareBonusMS = MathHelper.RoundToDecimals(GameplayManager.playerStats.GetRareBugUpgradeLevelStats(charData.CharacterID, RareBugStatsID.MOVEMENTSPEED) * 100, 1);
        float rareBonusRange = MathHelper.RoundToDecimals(GameplayManager.playerStats.GetRareBugUpgradeLevelStats(charData.CharacterID, RareBugStatsID.RANGE) * 100, 1);
        float rareBonusRadius = MathHelper.RoundToDecimals(GameplayManager.playerStats.GetRareBugUpgradeLevelStats(charData.CharacterID, RareBugStatsID.RANGE) * 100, 1);
        
        // Costume index 0 shows the plain name; any other index adds its shop name in brackets on
        // a second line.
        if (charData.costumeIndex > 0)
        {
            nameWithSkinField.gameObject.SetActive(true);
            nameWithSkinField.SetText(charData.CharacterName.Localize() + "\n[" +
                                      charData.CharacterCostume[charData.costumeIndex].ShopName.Localize() + "]");
            nameField.gameObject.SetActive(false);
        }
        else
        {
            nameField.gameObject.SetActive(true);
            nameField.SetText(charData.CharacterName.Localize());
            nameWithSkinField.gameObject.SetActive(false);
        }

        // stat refresh

        specialEffectsTxt.SetText(charData.CharacterPassive.GetPassiveDescription());


        // HP shows as current/max with no decimals, both from the same total; for example, 106.4
        // gives "106/106".
        hpValue.SetText($"{totalMaxHealth:0}/{totalMaxHealth:0}");
        powerValue.SetText($"{this.totalPower}%");
        attackSpeedValue.SetText($"{this.totalAttackSpeed}%");
        // Armor is rounded to a whole number, while maxHealthValue below shows the total
        // unformatted.
        armorValue.SetText($"{totalArmor:0}");
        movementSpeedValue.SetText($"{this.totalMovementSpeed}%");
        radiusValue.SetText($"{this.totalRadius}%");
        criticalValue.SetText($"{this.totalCritRate}%");
        rangeValue.SetText($"{this.projectileSpeed}%");
        maxHealthValue.SetText($"{totalMaxHealth}");

        RareBugStatUpdate(rareBonusPower, rarePowerIcon, rarePowerValue);
        RareBugStatUpdate(rareBonusArmor, rareArmorIcon, rareArmorValue);
        RareBugStatUpdate(rareBonusMaxHealth, rareMaxHealthIcon, rareMaxHealthValue);
        // The rare attack speed line shows the cooldown bonus.
        RareBugStatUpdate(rareBonusCD, rareAttackSpeedIcon, rareAttackSpeedValue);
        RareBugStatUpdate(rareBonusCritRate, rareCriticalRateIcon, rareCriticalValue);
        RareBugStatUpdate(rareBonusRange, rareRangeIcon, rareRangeValue);
        RareBugStatUpdate(rareBonusMS, rareMovementSpeedIcon, rareMovementSpeedValue);
        RareBugStatUpdate(rareBonusRadius, rareRadiusIcon, rareRadiusValue);
    }

    private void RareBugStatUpdate(float valueBonus, Image iconRef, TMP_Text textDisplay)
    {
        // A bonus of zero or less hides the icon and blanks the text; for example, 12.5 shows
        // "(+12.5%)" while 0 shows nothing.
        if (valueBonus > 0f)
        {
            iconRef.gameObject.SetActive(true);
            textDisplay.SetText($"(+{valueBonus}%)");
        }
        else
        {
            iconRef.gameObject.SetActive(false);
            textDisplay.SetText("");
        }    }
}
