/*
 * Adds effectBonus to the passive CriticalRate modifier the first time a SacrificeVictim event
 * fires while this component is enabled.
 */
using UnityEngine;
using CalveDex.Managers;

public class SunkissedDraculaPassive : CharacterPassive
{
    /// <summary>
    /// Set after the first bonus and never cleared here, so later sacrifices add nothing more.
    /// </summary>
    private bool triggerPassive = false;

    private void OnEnable()
    {
        LevelManager.Services.SacrificeVictim.AddListener(TriggerPassive);
    }

    private void OnDisable()
    {
        if (GameplayManager.Services == null) return;

        LevelManager.Services.SacrificeVictim.RemoveListener(TriggerPassive);
    }

    public override void TriggerPassive()
    {
        if(triggerPassive == false)
        {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierCharacterPassive).CriticalRate += effectBonus;
            triggerPassive = true;
        }
    }
}
