/*
 * Gives a movement speed bonus that grows with missing health, recomputed on every heal and damage
 * event. _currentMovementSpeedBonusAppliedValue remembers the last amount added. That amount is
 * subtracted before the new one is added, so only one bonus sits on the modifier.
 */
using CalveDex.Managers;
using UnityEngine;

public class MakeoverRenfieldPassive : CharacterPassive
{
  private float _currentMovementSpeedBonusAppliedValue;

  private void OnEnable()
  {
    GameplayManager.Services.OnPlayerHealed.AddListener(TriggerPassive);
    GameplayManager.Services.OnPlayerDamaged.AddListener(TriggerPassive);
  }

  private void OnDisable()
  {
    if (GameplayManager.Services != null)
    {
      GameplayManager.Services.OnPlayerHealed.RemoveListener(TriggerPassive);
      GameplayManager.Services.OnPlayerDamaged.RemoveListener(TriggerPassive);
    }
  }

  public override void TriggerPassive()
  {
    float currentPercentage = GameplayManager.Services.CurrentHP / GameplayManager.Services.PlayerMaxHealth;
    // Example: 72 of 100 HP gives 0.28 / 0.1, about 2.8, floored to 2, so the bonus is 2 ×
    // effectBonus. There is no limit here, so 0 HP gives 10 steps.
    float adjustedBonus = Mathf.FloorToInt((1 - currentPercentage) / .1f) * effectBonus;

    CharacterData characterPassiveModifier = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierCharacterPassive);
    characterPassiveModifier.MovementSpeed -= _currentMovementSpeedBonusAppliedValue;

    _currentMovementSpeedBonusAppliedValue = adjustedBonus;
    characterPassiveModifier.MovementSpeed += _currentMovementSpeedBonusAppliedValue;
  }
}
