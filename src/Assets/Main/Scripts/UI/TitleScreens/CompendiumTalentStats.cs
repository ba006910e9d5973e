/*
 * Shows a talent's localized compendium stat text in the compendium description box.
 */
using TMPro;
using UnityEngine;

public class CompendiumTalentStats : MonoBehaviour
{
    public TMP_Text compendiumDescription;
    public void UpdateDescriptionBox(TalentData talent)
    {
        compendiumDescription.SetText(talent.CompendiumStatText.Localize());
    }
}
