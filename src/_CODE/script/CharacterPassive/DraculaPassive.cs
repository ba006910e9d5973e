/*
 * Heals the player by effectBonus each time LevelManager reports that the player changed rooms.
 * The listener is added on enable and removed on disable.
 */
using CalveDex.Managers;
using UnityEngine;

public class DraculaPassive : CharacterPassive
{
  private void OnEnable()
  {
    LevelManager.Services.onPlayerChangedRoom.AddListener(TriggerPassive);
  }

  private void OnDisable()
  {
    if (GameplayManager.Services == null)
      return;
    LevelManager.Services.onPlayerChangedRoom.RemoveListener(TriggerPassive);
  }


  public override void TriggerPassive()
  {
    GameplayManager.Services.AddHp(effectBonus);
  }
}
