/*
 * Requires one character to finish stages with one weapon a set number of times. Progress is read
 * only from persisted stats through GetCharacterBeatLevelUsingWeaponCount and capped at _value.
 * Change notifications come from the run data's CharacterBeatLevelUsingWeapon event.
 */
using System;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Finish Level With Specific Character Using Specific Weapon")]
public class ScriptableCondition_FinishLevelWithSpecificCharacterUsingSpecificWeapon : ScriptableCondition
{
    [SerializeField] private CharacterData _characterData;
    [SerializeField] private WeaponData _weaponData;
    [SerializeField] private int _value;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().CharacterBeatLevelUsingWeapon += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().CharacterBeatLevelUsingWeapon -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        // Names are inserted before Localize. The count is swapped in afterward, so for _value 4
        // the text ends "4 times."
        return $"Finish a stage with {_characterData.CharacterName} using {_weaponData.WeaponName} <#> times."
            .Localize()
            .Replace("<#>", _value.ToString());
    }

    public override int GetProgressAsInteger()
    {
        // Only the persisted count is read here. Unlike several sibling conditions, no current-run
        // tally is added.
        return Mathf.Min(
            GameplayManager.GetPlayerPersistenceStats().GetCharacterBeatLevelUsingWeaponCount(_characterData.CharacterID,
                _weaponData.WeaponID), _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        // Clears the counts for every character and weapon pair, not only this one.
        GameplayManager.GetPlayerPersistenceStats().characterBeatLevelUsingWeapon
            .Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
            return;

        // Sets the stored count for this character and weapon pair to 1.
        GameplayManager.GetPlayerPersistenceStats()
            .SetCharacterBeatLevelUsingWeaponCount(_characterData.CharacterID, _weaponData.WeaponID, 1);
    }
}
