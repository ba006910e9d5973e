/*
 * Each time the panel is enabled it reads the base stats and the final stat modifiers from
 * GameplayManager, scales most of them by 100, rounds each part to one decimal and writes base
 * plus modifier into the text fields. Armor and max health are neither scaled nor given a percent
 * sign; every other stat is shown as a percentage.
 */
using CalveDex.Managers;
using CalveDex.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Video;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ResultScreenCharacterStats : MonoBehaviour
{
    [SerializeField] private TMP_Text powerValue;
    [SerializeField] private TMP_Text attackSpeedValue;
    [SerializeField] private TMP_Text armorValue;
    [SerializeField] private TMP_Text movementSpeedValue;
    [SerializeField] private TMP_Text radiusValue;
    [SerializeField] private TMP_Text criticalValue;
    [SerializeField] private TMP_Text rangeValue;
    [SerializeField] private TMP_Text maxHealthValue;

    void OnEnable()
    {
        CharacterData charData = GameplayManager.Services._baseStatsData;
        CharacterData modData = GameplayManager.Services.FinalStatModifiersData;

        var basePower = MathHelper.RoundToDecimals((charData.Power * 100),1);
        // Base attack speed is read as a multiplier where 1 means no bonus, so a base of 1.25
        // shows as 25, while the attack speed modifier below is scaled without subtracting 1.
        var baseAttackSpeed = MathHelper.RoundToDecimals((charData.AttackSpeed - 1) * 100,1);
        var baseArmor = MathHelper.RoundToDecimals(charData.Armor,1);
        var baseMovementSpeed = MathHelper.RoundToDecimals(charData.MovementSpeed * 100,1);
        var baseRadius = MathHelper.RoundToDecimals(charData.Radius * 100,1);
        var baseCritical = MathHelper.RoundToDecimals(charData.CriticalRate*100,1);
        // The range field is built from ProjectileSpeed.
        var baseRange = MathHelper.RoundToDecimals(charData.ProjectileSpeed * 100,1);
        var baseMaxHealth = MathHelper.RoundToDecimals(charData.MaxHealth, 1);

        var addPower = MathHelper.RoundToDecimals((modData.Power * 100),1);
        var addRadius = MathHelper.RoundToDecimals(modData.Radius * 100,1);
        var addAttackSpeed = MathHelper.RoundToDecimals(modData.AttackSpeed * 100,1);
        var addCritical = MathHelper.RoundToDecimals(modData.CriticalRate * 100,1);
        var addRange = MathHelper.RoundToDecimals(modData.ProjectileSpeed * 100,1);
        var addMovementSpeed = MathHelper.RoundToDecimals(modData.MovementSpeed * 100,1);
        var addArmor = MathHelper.RoundToDecimals(modData.Armor, 1);
        var addMaxHealth = MathHelper.RoundToDecimals(modData.MaxHealth, 1);

        // Each part is rounded before the sum, so with Power 0.5 and a modifier of 0.123 the parts
        // are 50 and 12.3 and the field shows their sum, 62.3, with a percent sign.
        powerValue.SetText($"{basePower + addPower}%");
        attackSpeedValue.SetText($"{baseAttackSpeed + addAttackSpeed}%");
        armorValue.SetText($"{baseArmor + addArmor}");
        movementSpeedValue.SetText($"{baseMovementSpeed + addMovementSpeed}%");
        radiusValue.SetText($"{baseRadius + addRadius}%");
        criticalValue.SetText($"{baseCritical + addCritical}%");
        rangeValue.SetText($"{baseRange + addRange}%");
        maxHealthValue.SetText($"{baseMaxHealth + addMaxHealth}");
    }
}
