/*
 * Counts distinct characters whose special-attack counter is above zero in either the current run
 * or saved stats, and caps that count at _characterCount. Listeners hook the special attack
 * service's event. The debug fill marks characters in enum order until the requirement's worth
 * have been written.
 */
using System;
using System.Collections.Generic;
using CalveDex;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Characters Used Special Ability")]
public class ScriptableCondition_PlayersUsedSpecialAttack : ScriptableCondition
{
    [Header("Settings")]
    [SerializeField] private int _characterCount;
    
    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
        CalveDex.Manager.SpecialAttackManager.Services.OnSpecialAttack += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
        CalveDex.Manager.SpecialAttackManager.Services.OnSpecialAttack -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        // The plural form is used only above 1, so 0 or 1 reads "attack".
        string description = (_characterCount > 1) ? "attacks" : "attack";
        return $"Use the special {description} of at least <#> different characters at least once."
            .Localize().Replace("<#>", _characterCount.ToString());
    }

    public override int GetProgressAsInteger()
    {
        // The set merges both sources, so a character with uses this run and in saved stats
        // contributes once.
        HashSet<PlayableCharacter> characterUsedSpecials = new HashSet<PlayableCharacter>();
        foreach (KeyValuePair<PlayableCharacter,int> specialPair in CurrentRunTransientData.Get().characterSpecialAttackCounter)
        {
            // Entries with a zero count are skipped, so a key alone does not count as a use.
            if (specialPair.Value > 0)
            {
                characterUsedSpecials.Add(specialPair.Key);
            }
        }

        foreach (KeyValuePair<PlayableCharacter,int> specialPair in GameplayManager.GetPlayerPersistenceStats().characterSpecialAttackCounter)
        {
            if (specialPair.Value > 0)
            {
                characterUsedSpecials.Add(specialPair.Key);
            }
        }
        
        // Example: 4 distinct characters with _characterCount 3 reports 3.
        return Mathf.Min(characterUsedSpecials.Count, _characterCount);
    }

    public override int GetRequirementAsInteger()
    {
        return _characterCount;
    }

    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().characterSpecialAttackCounter.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        // Returns early once fulfilled, so saved counters are left untouched when nothing is
        // missing.
        if (IsFulfilled())
        {
            return;
        }
        
        int requirement = GetRequirementAsInteger();
        PlayerPersistentProgressionStats persistentProgressionStats = GameplayManager.GetPlayerPersistenceStats();
        // Walks PlayableCharacter values in declaration order, setting each counter to 1 and
        // decrementing the requirement. With requirement 2, the first two values are marked; if
        // the enum has fewer values, the loop simply ends.
        foreach (PlayableCharacter character in Enum.GetValues(typeof(PlayableCharacter)))
        {
            if (requirement <= 0)
            {
                return;
            }

            persistentProgressionStats.characterSpecialAttackCounter[character] = 1;
            requirement--;
        }
    }
}
