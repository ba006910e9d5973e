/*
 * Counts how many of the listed bosses have a persisted best defeat time at or below _value
 * seconds, and is fulfilled when every listed boss qualifies. BossesData and
 * IsBossDefeatedUnderTime are public, so the status of each boss can be read one at a time.
 * Updates are signalled by the run data's BossToTimeDefeatedChanged event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;
using Utilities.Extensions;

[CreateAssetMenu(menuName = "Scriptable Condition/Finish Specific Boss Fights Under Seconds")]
public class ScriptableCondition_FinishSpecificBossFightsUnderSeconds : ScriptableCondition
{
    [SerializeField] private List<EnemyData> _bossesData;
    public IReadOnlyList<EnemyData> BossesData => _bossesData;
    /// <summary>
    /// The time threshold in seconds. It is inclusive, so a stored time equal to it passes.
    /// </summary>
    [SerializeField] private int _value = 100;

    [SerializeField] private DescriptionType _descriptionType;

    private enum DescriptionType
    {
        FirstBossFights,
    }

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().BossToTimeDefeatedChanged += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().BossToTimeDefeatedChanged -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        // ReplaceFirst is applied twice in order: the first <#> gets the boss count and the second
        // gets the seconds. For example, 3 bosses and 100 give "Defeat the first 3 bosses under
        // 100 seconds each...". Any other enum value throws.
        return _descriptionType switch
        {
            DescriptionType.FirstBossFights => "Defeat the first <#> bosses under <#> seconds each while on the Save Route."
                .Localize()
                .ReplaceFirst(
                    "<#>", _bossesData.Count.ToString())
                .ReplaceFirst("<#>", _value.ToString()),
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    public override int GetProgressAsInteger()
    {
        // A boss listed twice is counted twice. An empty list gives progress 0 against requirement
        // 0, so the condition counts as fulfilled.
        return _bossesData.Count(IsBossDefeatedUnderTime);
    }

    public bool IsBossDefeatedUnderTime(EnemyData bossData)
    {
        // A boss with no recorded time counts as not defeated under the time limit.
        if (!GameplayManager.GetPlayerPersistenceStats().bossToLeastTimeDefeated
                .TryGetValue(bossData.UniqueId, out var time))
            return false;

        return time <= _value;
    }

    public override int GetRequirementAsInteger()
    {
        return _bossesData.Count;
    }

    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().bossToLeastTimeDefeated
            .Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
            return;

        foreach (var bossData in _bossesData)
            GameplayManager.GetPlayerPersistenceStats().bossToLeastTimeDefeated[bossData.UniqueId] = 0;
    }
}
