/*
 * A scriptable condition asset that is met once a chosen set of enemies has been killed a target
 * number of times. Progress adds each listed enemy's persistent kill count and, unless the asset
 * is set to ignore it, the matching current-run kills. The result is capped at the target.
 * Progress-change subscribers are attached to the current run data's kill-count event.
 */
using System.Linq;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Specific Enemies Killed")]
public class ScriptableCondition_EnemiesDefeated : ScriptableCondition
{
    private enum DefeatEnemyCondID
    {
        General,

        // custom conditions for specific bosses
        Dracula,
    }

    [SerializeField]
    private int _value = 100;
    [SerializeField]
    private EnemyData[] _enemyData;
    [SerializeField]
    private string _enemyName = "Thugs";
    [SerializeField]
    private DefeatEnemyCondID id;
    [SerializeField]
    private bool _isIgnoringCurrentRunData;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var currentRunData = CurrentRunTransientData.Get();
        currentRunData.EnemiesKilledCountChanged += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var currentRunData = CurrentRunTransientData.Get();
        currentRunData.EnemiesKilledCountChanged -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        string template;
        // The Dracula case gives a description with no count in it.
        if (id == DefeatEnemyCondID.Dracula)
        {
            template = ("Defeat " + _enemyName).Localize();
        }
        else
        {
            template = "Defeat " + _enemyName + " <#> times.";
            template = template.Localize();
            template = template.Replace("<#>", _value.ToString());
        }

        return template;
    }

    public override int GetProgressAsInteger()
    {
        var persistentStats = GameplayManager.GetPlayerPersistenceStats();

        // Adds Current run
        int progress = 0;

        if (!_isIgnoringCurrentRunData)
        {
            // Only current-run entries whose key matches a listed enemy's UniqueId are summed. For
            // example, run counts {A:3, B:2} with only A listed add 3.
            int currentRunSum = CurrentRunTransientData.Get().enemiesKilledCount
                .Where(e => _enemyData.Any(ed => ed.UniqueId == e.Key))
                .Sum(pair => pair.Value);
            progress += currentRunSum;
        }

        // Adds Total
        progress += _enemyData
            .Sum(ed => persistentStats.GetEnemiesKilledCount(ed.UniqueId));
        // If there are 120 kills and the target is 100, this reports 100.
        return Mathf.Min(progress, _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        // This clears the persistent counts for every enemy, not only the listed ones.
        GameplayManager.GetPlayerPersistenceStats().enemiesKilledCount.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
            return;
        var enemy = _enemyData[0];
        // At 40 of 100, this gives 60, and that amount is credited to the first listed enemy.
        int requirement = GetRequirementAsInteger() - GetProgressAsInteger();
        // The count is inserted if the enemy has no entry yet, otherwise it is added to the
        // existing count.
        if (!GameplayManager.GetPlayerPersistenceStats().enemiesKilledCount.TryAdd(enemy.UniqueId, requirement))
            GameplayManager.GetPlayerPersistenceStats().enemiesKilledCount[enemy.UniqueId] += requirement;
    }
}
