/*
 * On a damage event, raises the passive AttackSpeed modifier by effectBonus for effectDuration
 * seconds, then blocks retriggering for refreshDuration more seconds. Every TriggerPassive starts
 * a coroutine, and isOnCooldown makes any coroutine started during the buff or refresh window end
 * at once. UpgradeEffect, on character levels divisible by 10, adds extraEffectBonus to
 * cooldownDuration and calls UpdateCaches. While on cooldown, UpdateCaches writes saved
 * CooldownCountdownMax values back to the equipped weapons, then saves each current value and
 * lowers it by effectBonus.
 */
using CalveDex.Managers;
using CalveDex.Weapons;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class RebeccaPassive : CharacterPassive
{
  private bool isOnCooldown = false;
  List<float> cacheCooldown = new List<float>();
  [SerializeField] float refreshDuration;
  float cooldownDuration;


  private void OnEnable()
  {
    GameplayManager.Services.OnPlayerDamaged.AddListener(TriggerPassive);
    cooldownDuration = effectDuration;
  }

  private void OnDisable()
  {
    if (GameplayManager.Services == null)
      return;

    GameplayManager.Services.OnPlayerDamaged.RemoveListener(TriggerPassive);
  }

  public override void TriggerPassive()
  {
    StartCoroutine(ApplyBuff());
  }

  IEnumerator ApplyBuff()
  {
    // Example: effectDuration 3 and refreshDuration 2 mean a hit at 0 s buffs until 3 s, and any
    // hit before 5 s is ignored.
    if (!isOnCooldown)
    {
      ApplyingBuff();

      yield return new WaitForSeconds(effectDuration);
      ResettingBuff();
      yield return new WaitForSeconds(refreshDuration);
      isOnCooldown = false;
    }

  }

  public void ApplyingBuff()
  {
    isOnCooldown = true;

    GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierCharacterPassive).AttackSpeed += effectBonus;
  }

  public void ResettingBuff()
  {
    GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierCharacterPassive).AttackSpeed -= effectBonus;

    // After this clear, a later UpdateCaches has no saved values to write back until it stores new
    // ones.
    cacheCooldown.Clear();

  }

  public void UpgradeEffect()
  {
    // Levels 10, 20 and 30 pass this test; level 21 does not.
    if (GameplayManager.Services._characterLevel % 10 == 0)
    {
      cooldownDuration += extraEffectBonus;
      UpdateCaches();
    }
  }

  public void UpdateCaches()
  {
    if (isOnCooldown)
    {
      // The saved values are restored before new ones are captured, so the effectBonus reduction
      // is not applied on top of an already reduced cooldown.
      for (int i = 0; i < cacheCooldown.Count; i++)
      {
        WeaponManager.Services.EquippedWeapons[i].CooldownCountdownMax = cacheCooldown[i];
      }

      cacheCooldown.Clear();
      for (int i = 0; i < WeaponManager.Services.EquippedWeapons.Count; i++)
      {
        cacheCooldown.Add(WeaponManager.Services.EquippedWeapons[i].CooldownCountdownMax);

        WeaponManager.Services.EquippedWeapons[i].CooldownCountdownMax -= effectBonus;
      }
    }
  }
}
