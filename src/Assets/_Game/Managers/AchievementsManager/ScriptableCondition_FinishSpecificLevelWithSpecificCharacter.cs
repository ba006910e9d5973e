/*
 * Requires one character to finish one level a set number of times. Progress adds the current
 * run's count for that character and level pair to the persisted counter, and the total is capped
 * at _value. Updates are signalled by the run data's CharacterBeatLevel event.
 */
using System;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Finish Specific Level With Specific Character")]
public class ScriptableCondition_FinishSpecificLevelWithSpecificCharacter : ScriptableCondition
{
    [SerializeField] private LevelData _levelData;
    [SerializeField] private CharacterData _characterData;
    [SerializeField] private int _value;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().CharacterBeatLevel += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().CharacterBeatLevel -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        // The suffix depends on _value. For example, 3 gives " <#> times.", which becomes "3
        // times." after Localize. A value of 1 gives " once.", and 0 or less gives no suffix.
        var description =
            $"Finish {_levelData.LevelName} using {_characterData.CharacterName}" + _value switch
            {
                > 1 => $" <#> times.",
                1 => " once.",
                _ => ""
            };

        return description
            .Localize()
            .Replace("<#>", _value.ToString());
    }

    public override int GetProgressAsInteger()
    {
        var result = 0;
        var runData = CurrentRunTransientData.Get();
        var playerData = GameplayManager.GetPlayerPersistenceStats();

        // The run contributes only when both lookups succeed. Otherwise it adds nothing.
        if (runData.characterBeatLevel.TryGetValue(_characterData.CharacterID, out var session) &&
            session.TryGetValue(_levelData.LevelId, out var session_count))
            result += session_count;

        result += playerData.GetLevelHasBeatenWithCharacterWithCounter(_levelData.LevelId, _characterData.CharacterID);

        // For example, 1 from the run plus 2 persisted with _value 5 returns 3.
        return Mathf.Min(result, _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        // Clears the records of every character on every level.
        GameplayManager.GetPlayerPersistenceStats().characterBeatLevel.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
            return;

        // TryAdd writes only when this character has no entry for the level yet. An existing count
        // is left as it is.
        GameplayManager.GetPlayerPersistenceStats().characterBeatLevel[_characterData.CharacterID]
            .TryAdd(_levelData.LevelId, _value);
    }
}
