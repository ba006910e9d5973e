/*
 * Raises the passive Power modifier while the player's current HP to max HP ratio is at or below
 * effectConditionValue, and takes the bonus back once the ratio rises above it. Damage and heal
 * events both run the check, so the bonus follows health either way.
 */
using UnityEngine;
using CalveDex.Managers;

[DisallowMultipleComponent]
public class RichardTheWereloboPassive : CharacterPassive
{
    /// <summary>
    /// True while the bonus is applied; adding and removing stay paired, so Power returns to its
    /// base value after each crossing.
    /// </summary>
    private bool _isActive;

    private void OnEnable()
    {
        GameplayManager.Services.OnPlayerDamaged.AddListener(TriggerPassive);
        GameplayManager.Services.OnPlayerHealed.AddListener(TriggerPassive);
    }

    private void OnDisable()
    {
        if (GameplayManager.Services == null) return;

        GameplayManager.Services.OnPlayerDamaged.RemoveListener(TriggerPassive);
        GameplayManager.Services.OnPlayerHealed.RemoveListener(TriggerPassive);
    }

    public override void TriggerPassive()
    {
        var threshold = GameplayManager.Services.CurrentHP / GameplayManager.Services.PlayerMaxHealth;

        if (!_isActive)
        {
            // The bonus is added only on the first check that finds the ratio at or under the
            // condition value, not on every later hit.
            if(threshold <= effectConditionValue)
            {
                ApplyPassiveEffects(effectBonus);
                _isActive = true;
            }
        }
        else
        {
            if (threshold > effectConditionValue)
            {
                ApplyPassiveEffects(-effectBonus);
                _isActive = false;
            }
        }
    }

    private void ApplyPassiveEffects(float value) =>
        GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierCharacterPassive).Power += value;
}
