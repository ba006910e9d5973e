/*
 * Adds effectBonus to the passive Power modifier on every SacrificeVictim event. With no flag, the
 * bonus stacks once per sacrifice and nothing here removes it.
 */
using UnityEngine;
using CalveDex.Managers;

public class TeddyLoboPassive : CharacterPassive
{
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
        GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierCharacterPassive).Power += effectBonus;
    }
}
