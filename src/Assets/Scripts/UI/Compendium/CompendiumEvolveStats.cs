/*
 * Shows the weapon and talent an evolution combines, using the localized names and icons from the
 * EvolutionData's weapon and talent data.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CompendiumEvolveStats : MonoBehaviour
{
    public TMP_Text weaponName;
    public TMP_Text talentName;
    public Image weaponIcon;
    public Image talentIcon;

    public void UpdateDescriptionBox(EvolutionData evolutionData)
    {
        weaponName.SetText(evolutionData.WeaponData.WeaponName.Localize());
        talentName.SetText(evolutionData.TalentData.TalentName.Localize());

        weaponIcon.sprite = evolutionData.WeaponData.WeaponIcon;
        talentIcon.sprite = evolutionData.TalentData.TalentIcon;
    }
}
