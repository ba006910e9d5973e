/*
 * Shows a power-up's compendium stat text as stored, without calling Localize on it.
 */
using TMPro;
using UnityEngine;

public class CompendiumPowerupStats : MonoBehaviour
{
    public TMP_Text compendiumDescription;

    public void UpdateDescriptionBox(PowerUps powerups)
    {
        compendiumDescription.SetText(powerups._compendiumStatText);
    }
}
