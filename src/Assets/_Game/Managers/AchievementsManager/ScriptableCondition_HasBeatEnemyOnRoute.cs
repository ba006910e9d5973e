/*
 * A one-off condition that is fulfilled once persisted stats record the enemy as defeated on the
 * level for the chosen BossDefeatedType. The subscribe methods are empty, so this condition raises
 * no change notifications, and progress is 0 or 1. The description is fixed text when id is
 * Dracula, and is otherwise built from the enemy, route and level names.
 */
using System;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Has Beat Enemy On Route")]
public class ScriptableCondition_HasBeatEnemyOnRoute : ScriptableCondition
{
    [SerializeField] private EnemyData _enemy;
    [SerializeField] private LevelData _levelData;
    [SerializeField] private BossDefeatedType _bossDefeatedType;
    /// <summary>
    /// Only GetDescription reads this. It plays no part in IsFulfilled.
    /// </summary>
    [SerializeField] private Enemy id;

    private enum Enemy
    {
        General,
        Dracula,
    }
    

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
    }

    public override bool IsFulfilled()
    {
        return GameplayManager.GetPlayerPersistenceStats().GetBossDefeated(_enemy.UniqueId, _levelData.LevelId,
            _bossDefeatedType);
    }
    

    public override string GetDescription()
    {
        string description;

        // For Dracula the fixed sentence is used whatever _enemy, _levelData and _bossDefeatedType
        // hold.
        if (id == Enemy.Dracula)
        {
            description = "Beat Dracula on the Kill Route of the Murder Room.";
        }
        else
        {
            description =
                $"Beat {_enemy.Name} once on {GetBossDefeatedTypeDescription()} of {_levelData.LevelName}.";
        }

        return description;
    }

    string GetBossDefeatedTypeDescription()
    {
        // Maps the route type to a phrase. An unmapped value throws ArgumentOutOfRangeException,
        // which GetDescription passes on.
        var bossDefeatedTypeDescription = _bossDefeatedType switch
        {
            BossDefeatedType.KillVictim => "the Kill Route",
            BossDefeatedType.SaveVictim => "the Save Route",
            BossDefeatedType.Endless => "Endless",
            _ => throw new ArgumentOutOfRangeException()
        };

        return bossDefeatedTypeDescription;
    }

    public override int GetProgressAsInteger()
    {
        return IsFulfilled() ? 1 : 0;
    }

    public override int GetRequirementAsInteger()
    {
        return 1;
    }

    public override void Debug_ResetProgress()
    {
        // Clears the defeat records of every boss.
        GameplayManager.GetPlayerPersistenceStats().bossesDefeated
            .Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
            return;

        // Records the defeat with the same three keys that IsFulfilled queries.
        GameplayManager.GetPlayerPersistenceStats().SetBossDefeated(_enemy.UniqueId, _levelData.LevelId,
            _bossDefeatedType);
    }
}
