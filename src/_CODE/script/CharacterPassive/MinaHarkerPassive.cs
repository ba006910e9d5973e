/*
 * Adds a movement speed bonus while health is at or below a fraction of max health, and removes it
 * once healing lifts health above that fraction. Damage events may apply it and heal events may
 * remove it. isApplied keeps each from happening twice in a row.
 */
using CalveDex.Managers;
using UnityEngine;

public class MinaHarkerPassive : CharacterPassive
{
  private bool isApplied = false;

  private void OnEnable()
  {
    GameplayManager.Services.OnPlayerHealed.AddListener(CharacterHeal);
    GameplayManager.Services.OnPlayerDamaged.AddListener(TriggerPassive);

  }

  private void OnDisable()
  {
    if (GameplayManager.Services != null)
    {
      GameplayManager.Services.OnPlayerHealed.RemoveListener(CharacterHeal);
      GameplayManager.Services.OnPlayerDamaged.RemoveListener(TriggerPassive);
    }
  }

  public override void TriggerPassive()
  {
    // effectBonus serves both as the health fraction and as the speed amount. Example: 0.3 with
    // max health 200 puts the threshold at 60 HP and adds 0.3 speed.
    float minHealth = GameplayManager.Services.PlayerMaxHealth * effectBonus;
    if (GameplayManager.Services.CurrentHP <= minHealth && isApplied == false)
    {
      isApplied = true;
      GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierCharacterPassive).MovementSpeed += effectBonus;
    }
  }

  public void CharacterHeal()
  {
    float minHealth = GameplayManager.Services.PlayerMaxHealth * effectBonus;
    if (GameplayManager.Services.CurrentHP > minHealth && isApplied)
    {
      isApplied = false;
      GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierCharacterPassive).MovementSpeed -= effectBonus;
    }
  }

}
