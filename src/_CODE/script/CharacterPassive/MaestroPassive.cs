/*
 * Grows the passive Radius modifier as the player's health falls, recomputing on every damage and
 * heal event. Each recompute removes the previous value, works out a new one from missing health
 * in whole 10% steps, limits it, and adds it back. The modifier therefore holds only the latest
 * value.
 */
using CalveDex.Managers;
using UnityEngine;

public class MaestroPassive : CharacterPassive
{
    float effectBonusValue;
    float cappedValue;
    float conditionTriggerValue;
    float currentEffectValue;

    private void OnEnable()
    {
        effectBonusValue = effectBonus;
        cappedValue = effectDuration;
        conditionTriggerValue = effectConditionValue;
        GameplayManager.Services.OnPlayerDamaged.AddListener(TriggerPassive);
        GameplayManager.Services.OnPlayerHealed.AddListener(TriggerPassive);

    }

    private void OnDisable()
    {
        if (GameplayManager.Services == null)
            return;
        GameplayManager.Services.OnPlayerDamaged.RemoveListener(TriggerPassive);
        GameplayManager.Services.OnPlayerHealed.RemoveListener(TriggerPassive);
    }

    public override void TriggerPassive()
    {
        float currentPercentage = GameplayManager.Services.CurrentHP / GameplayManager.Services.PlayerMaxHealth;
        // Example: 35 of 100 HP gives 0.35. Then (1 - 0.35) / 0.1 is about 6.5, floored to 6
        // steps, so the bonus is 6 × effectBonus. At full health there are 0 steps.
        float sizeIncrease = Mathf.FloorToInt((1 - currentPercentage) / .1f) * effectBonus;
        // Removing the last applied value first keeps repeated events from stacking.
        GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierCharacterPassive).Radius -= currentEffectValue;
        currentEffectValue = sizeIncrease;
        // The applied value stays within 0.1 to 0.5. For example, 6 steps of 0.1 give 0.6, which
        // is stored as 0.5.
        currentEffectValue = Mathf.Clamp(currentEffectValue, 0.1f,.5f);
        GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierCharacterPassive).Radius += currentEffectValue;

    }

}
