/*
 * Shows how many times one victim was saved and doomed, read from the player stats.
 */
using CalveDex.Managers;
using TMPro;
using UnityEngine;

public class CompendiumVictimStats : MonoBehaviour
{
    public TMP_Text saveValue;
    public TMP_Text sacrificeValue;

    public void UpdateDescriptionBox(VictimData victim)
    {
        saveValue.SetText(GameplayManager.playerStats.GetVictimSavedCounter(victim.victimId).ToString());
        // The doom counter is looked up by the string form of the ID, unlike the saved counter.
        sacrificeValue.SetText(GameplayManager.playerStats.GetVictimDoomCounter(victim.victimId.ToString()).ToString());
    }
}
