/*
 * Counts kills of a set of enemies by one configured character and caps the total at _value. It
 * sums saved per-character kills with current-run kills. Run kills are added only for the General
 * id, and only while that character is in use. The private id also picks one of four description
 * templates. The debug fill credits the shortfall to the first enemy in the array.
 */
using System;
using CalveDex;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Specific Character Killed Specific Enemy")]
public class ScriptableCondition_SpecificCharacterBeatSpecificEnemy : ScriptableCondition
{
    /// <summary>
    /// Kills of every listed enemy are summed together; the debug fill requires at least one entry.
    /// </summary>
    [SerializeField] private EnemyData[] _enemyData;
    [SerializeField] private CharacterData _characterData;
    /// <summary>
    /// Appears only in the description text and plays no part in matching kills.
    /// </summary>
    [SerializeField] private string _enemyName = "Thugs";
    [SerializeField] private int _value = 100;
    /// <summary>
    /// General enables run counting and the once/times wording; each other value picks a fixed
    /// template.
    /// </summary>
    [SerializeField] private DefeatEnemyCondID id;

    private enum DefeatEnemyCondID
    {
        General,
        MinaHarker,
        RichardTheWerelobo,
        RemyBroussard,
    }

    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData.Get().KillEnemyUsingCharacter += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData.Get().KillEnemyUsingCharacter -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        // A _value of 1 reads "once."; anything else keeps "<#>" for the later replacement.
        string times = _value == 1 ? "once." : "<#> times.";
        string finalText;
        switch (id)
        {
            case DefeatEnemyCondID.MinaHarker:
                // This template has no placeholder, so _value never appears in its text.
                finalText = $"Defeat {_enemyName} (as a boss) using {_characterData.CharacterName}.";
                break;
            case DefeatEnemyCondID.RichardTheWerelobo:
                finalText = $"Defeat {_enemyName} using {_characterData.CharacterName} <#> times.";
                break;
            case DefeatEnemyCondID.RemyBroussard:
                // Like the case above, this template's placeholder is replaced with _value after
                // localizing.
                finalText = $"Defeat {_enemyName} using {_characterData.CharacterName} <#> time.";
                break;
            default:
                finalText = $"Defeat {_enemyName} using {_characterData.CharacterName} {times}";
                break;
        }

        // Localize runs before the replacement, so the lookup text still contains "<#>".
        return finalText.Localize().Replace("<#>", _value.ToString());
    }

    public override int GetProgressAsInteger()
    {
        CurrentRunTransientData currentRunTransientData = CurrentRunTransientData.Get();
        PlayerPersistentProgressionStats playerPersistentProgressionStats = GameplayManager.GetPlayerPersistenceStats();
        int killCounter = 0;

        // Run kills are keyed by enemy only, so they are credited only when the character in use
        // is the configured one. Non-General ids count saved stats alone.
        if (id == DefeatEnemyCondID.General
            && currentRunTransientData.currentlyUsedCharacter == _characterData.CharacterID)
        {
            foreach (EnemyData enemyData in _enemyData)
            {
                // Adds each listed enemy's run count. Example: two enemies with 3 and 4 kills add
                // 7.
                if (currentRunTransientData.enemiesKilledWithCharacterCount.TryGetValue(enemyData.UniqueId,
                        out int killCount) && killCount > 0)
                {
                    killCounter += killCount;
                }
            }
        }

        // A character with no saved dictionary contributes nothing from saved stats.
        if (playerPersistentProgressionStats.characterBeatEnemy.TryGetValue(_characterData.CharacterID,
                out var beatEnemy))
        {
            foreach (EnemyData enemyData in _enemyData)
            {
                if (beatEnemy.TryGetValue(enemyData.UniqueId,
                        out int killCount) && killCount > 0)
                {
                    killCounter += killCount;
                }
            }
        }

        // Example: 7 run kills plus 95 saved with _value 100 reports 100.
        return Mathf.Min(killCounter, _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().enemiesKilledCount.Clear();
        GameplayManager.GetPlayerPersistenceStats().characterBeatEnemy.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
        {
            return;
        }

        EnemyData enemyData = _enemyData[0];
        // The shortfall is positive because the fulfilled case returned above, e.g. 100 - 40 = 60.
        int diff = GetRequirementAsInteger() - GetProgressAsInteger();

        // Creates and registers the character's inner dictionary when it is missing, so the writes
        // below always have a target.
        if (!GameplayManager.GetPlayerPersistenceStats().characterBeatEnemy
                .TryGetValue(_characterData.CharacterID, out var beatEnemy))
        {
            beatEnemy = new();
            GameplayManager.GetPlayerPersistenceStats().characterBeatEnemy.Add(
                _characterData.CharacterID, beatEnemy);
        }

        // A new enemy key receives the shortfall directly; an existing key has the shortfall added
        // to its count.
        if (!beatEnemy.TryGetValue(enemyData.UniqueId, out var killCount))
        {
            beatEnemy.Add(enemyData.UniqueId, diff);
            return;
        }

        GameplayManager.GetPlayerPersistenceStats().characterBeatEnemy[
            _characterData.CharacterID][enemyData.UniqueId] += diff;
    }
}
