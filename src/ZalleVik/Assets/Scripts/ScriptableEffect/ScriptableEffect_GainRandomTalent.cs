/*
 * Sets up an effect that picks one talent at random from the talents manager's possible level-up
 * talents and adds or upgrades it.
 */
using UnityEngine;
using CalveDex.Managers;
using System.Linq;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Gain Random Talent")]
public class ScriptableEffect_GainRandomTalent : ScriptableEffect
{
    public override void ApplyEffect()
    {
        var possibleLevelTalents = TalentsManager.Services.FindPossibleLevelUpTalents().ToList();
        // With no candidates there is nothing to pick, so the effect does nothing.
        if (possibleLevelTalents.Count <= 0)
            return;

        // The int overload of Random.Range excludes its maximum, so the index falls between 0 and
        // Count - 1.
        var randomTalent = possibleLevelTalents[Random.Range(0, possibleLevelTalents.Count)];
        TalentsManager.Services.AddOrUpgradeTalent(randomTalent);
    }

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Randomly gain a talent after starting a stage.");
    }
}
