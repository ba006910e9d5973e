/*
 * Adds effectBonus to the passive MovementSpeed modifier the first time PassiveOnTrigger fires
 * while this component is enabled.
 */
using UnityEngine;
using CalveDex.Managers;

public class RenfieldPassive : CharacterPassive
{
    /// <summary>
    /// Set after the first bonus and never cleared here, so later invocations cannot stack the
    /// bonus again.
    /// </summary>
    private bool triggerPassive = false;

    private void OnEnable()
    {
        GameplayManager.Services.PassiveOnTrigger.AddListener(TriggerPassive);
    }

    private void OnDisable()
    {
        if (GameplayManager.Services == null) return;

        GameplayManager.Services.PassiveOnTrigger.RemoveListener(TriggerPassive);
    }

    public override void TriggerPassive()
    {
        if (triggerPassive == false)
        {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierCharacterPassive).MovementSpeed += effectBonus;
            triggerPassive = true;
        }
    }
}
