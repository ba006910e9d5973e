/*
 * Fills a familiar's compendium stats. Multiplier stats are scaled by 100 and shown as
 * percentages, while max health and armor print as raw values, and the passive text comes from the
 * familiar data.
 */
using CalveDex.Managers;
using CalveDex.Pawns;
using TMPro;
using UnityEngine;

public class CompendiumFamiliarStats : MonoBehaviour
{
    public TMP_Text powerValue;
    public TMP_Text criticalValue;
    public TMP_Text cooldownValue;
    public TMP_Text rangeValue;
    public TMP_Text radiusValue;
    public TMP_Text armorValue;
    public TMP_Text hpValue;
    public TMP_Text passiveText;

    public void UpdateDescriptionBox(FamiliarData familiarData)
    {
        // Nothing is rounded and no base of 1 is subtracted, so power 1.2 prints "120%". The value
        // shown as cooldown is AttackSpeed, so 0.8 reads "80%".
        float power = familiarData.Power * 100;
        float critical = familiarData.CriticalRate * 100;
        float cooldown = familiarData.AttackSpeed * 100;
        float range = familiarData.Range * 100;
        float radius = familiarData.ProjectileRadius * 100;

        powerValue.SetText(power.ToString() + "%");
        criticalValue.SetText(critical.ToString() + "%");
        cooldownValue.SetText(cooldown.ToString() + "%");
        rangeValue.SetText(range.ToString() + "%");
        radiusValue.SetText(radius.ToString() + "%");
        hpValue.SetText(familiarData.MaxHealth.ToString());
        armorValue.SetText(familiarData.Armor.ToString());
        passiveText.SetText(familiarData.GetPassivesCompendiumDescription());
    }
}
