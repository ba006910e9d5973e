/*
 * Adds effectBonus to the passive Power modifier the first time a SaveVictim event fires while
 * this component is enabled.
 */
using UnityEngine;
using CalveDex.Managers;

public class SisterCharlottePassive : CharacterPassive
{
    /// <summary>
    /// Set after the first bonus and never cleared here, so later saved victims add nothing more.
    /// </summary>
    private bool triggerPassive = false;

    private void OnEnable()
    {
        LevelManager.Services.SaveVictim.AddListener(TriggerPassive);
    }

    private void OnDisable()
    {
        if (GameplayManager.Services == null) return;

        LevelManager.Services.SaveVictim.RemoveListener(TriggerPassive);
    }

    public override void TriggerPassive()
    {
        if (triggerPassive == false)
        {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierCharacterPassive).Power += effectBonus;
            triggerPassive = true;
        }
    }
}
