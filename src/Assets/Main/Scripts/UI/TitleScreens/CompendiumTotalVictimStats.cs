/*
 * Fills the compendium with a character's totals of rescued and doomed victims, read from the
 * player stats by character ID and shown as plain numbers.
 */
using CalveDex.Managers;
using TMPro;
using UnityEngine;

public class CompendiumTotalVictimStats : MonoBehaviour
{
    public TMP_Text saveValue;
    public TMP_Text sacrificeValue;

    public void UpdateDescriptionBox(CharacterData characterData)
    {
        saveValue.SetText(GameplayManager.playerStats.GetTotalRescueVictim(characterData.CharacterID).ToString());
        sacrificeValue.SetText(GameplayManager.playerStats.GetTotalDoomedVictim(characterData.CharacterID).ToString());
    }
}
