/*
 * Highlights equipped weapons and talents that can evolve. Show rebuilds a weapon-to-talent map
 * from every evolution whose CanUpgrade is true. It then pulses each weapon slot whose weapon is a
 * key and each talent slot whose talent is a value, using the list index as the slot index.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using CalveDex.Weapons;
using UnityEngine;

public class LevelUpEvolveUI : MonoBehaviour
{
    public LevelUpTalentUI talentUI;
    public LevelUpWeaponUI weaponUI;

    private Dictionary<WeaponData, TalentData> evolutionData = new Dictionary<WeaponData, TalentData>();

    public void Show()
    {
        // Cleared each time so entries from an earlier level-up never linger, even when this
        // selection has no evolve.
        evolutionData.Clear();
        //if we're choosing either a weapon or a talent
        if (LevelUpManager.Services.CurrentSelectionHasEvolve)
        {
            EvolutionInitialization();
            WeaponChecker();
            TalentChecker();
        }
    }

    private void EvolutionInitialization()
    {
        for (int i = 0; i < EvolveDataContainer.AllData.Count; i++)
        {
            EvolutionData item = EvolveDataContainer.AllData[i];
            if (item.CanUpgrade())
            {
                // Dictionary.Add throws on a repeated key, so each weapon may appear in only one
                // upgradable evolution at a time.
                evolutionData.Add(item.WeaponData, item.TalentData);
            }
        }
    }

    private void WeaponChecker()
    {
        for (int i = 0; i < WeaponManager.Services.EquippedWeapons.Count; i++)
        {
            if (evolutionData.ContainsKey(WeaponManager.Services.EquippedWeapons[i].Data))
            {
                weaponUI.ShowEvolvePulse(i);
            }
        }
    }

    private void TalentChecker()
    {
        for (int i = 0; i < TalentsManager.Services.CurrentTalents.Count; i++)
        {
            // ContainsValue scans every entry, and a talent matches if any upgradable evolution
            // uses it.
            if (evolutionData.ContainsValue(TalentsManager.Services.CurrentTalents[i]))
            {
                talentUI.ShowEvolvePulse(i);
            }
        }
    }
}
