/*
 * Fills stat labels from GameplayManager's final stat modifiers once, each time the component is
 * enabled. Ratio stats are multiplied by 100, passed through RoundToDecimals(1) and shown with a
 * percent sign. Armor and max health are shown without scaling or a sign.
 */
using UnityEngine;
using TMPro;
using CalveDex.Managers;
using CalveDex.Utilities;

public class StatsLevelPause : MonoBehaviour
{
    #region PUBLIC VARIABLES

    [Header("Modifiers Settings")]
    public TMP_Text powerModifiers;
    public TMP_Text attackSpeedModifiers, armorModifiers, movementSpeedModifiers, radiusModifiers, criticalModifiers, rangeModifiers;
    public TMP_Text maxHealthModifiers;

    [Header("Data Settings")]
    public TalentData maxHPTalent;
    public TalentData powerTalent, attackSpeedTalent, armorTalent, radiusTalent, projectileSpeedTalent, criticalTalent;
    #endregion

    #region BASE

    void OnEnable()
    {
        UpdateUI();
    }


    #endregion

    #region PRIVATE METHODS
    /// <summary>
    /// The values are a snapshot: labels do not change while the object stays enabled. For example,
    /// a Power of 0.25 becomes 25 and is then rounded, giving a label like 25%.
    /// </summary>
    private void UpdateUI()
    {
        var data = GameplayManager.Services.FinalStatModifiersData;
        var power = (data.Power * 100).RoundToDecimals(1);
        var radius = (data.Radius * 100).RoundToDecimals(1);
        var atkSpeed = (data.AttackSpeed * 100).RoundToDecimals(1);
        var criticalRate = (data.CriticalRate * 100).RoundToDecimals(1);
        // The range label is filled from ProjectileSpeed.
        var range = (data.ProjectileSpeed * 100).RoundToDecimals(1);
        var movementSpeed = (data.MovementSpeed * 100).RoundToDecimals(1);
        var armor = data.Armor.RoundToDecimals(1);
        var maxHealth = data.MaxHealth.RoundToDecimals(1);

        powerModifiers.SetText($"{power}%");
        attackSpeedModifiers.SetText($"{atkSpeed}%");
        armorModifiers.SetText($"{armor}");
        radiusModifiers.SetText($"{radius}%");
        rangeModifiers.SetText($"{range}%");
        criticalModifiers.SetText($"{criticalRate}%");
        movementSpeedModifiers.SetText($"{movementSpeed}%");
        maxHealthModifiers.SetText($"{maxHealth}");
    }
    #endregion
}
