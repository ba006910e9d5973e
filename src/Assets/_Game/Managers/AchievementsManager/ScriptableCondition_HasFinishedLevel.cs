/*
 * Fulfilled once persisted stats mark the level as finished. Progress is 0 or 1 and no change
 * notifications are raised. The debug helpers set or clear the levelsFinished flags.
 */
using System;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Has Finished Level")]
public class ScriptableCondition_HasFinishedLevel : ScriptableCondition
{
    [SerializeField] private LevelData _levelData;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
    }

    public override bool IsFulfilled()
    {
        return GameplayManager.GetPlayerPersistenceStats().GetStageFinishedStage(_levelData.LevelId);
    }

    public override string GetDescription()
    {
        // Built by concatenation and not localized.
        return "Beat the " + _levelData.LevelName + " one time";
    }

    public override int GetProgressAsInteger()
    {
        return GameplayManager.GetPlayerPersistenceStats().GetStageFinishedStage(_levelData.LevelId) ? 1 : 0;
    }

    public override int GetRequirementAsInteger()
    {
        return 1;
    }

    public override void Debug_ResetProgress()
    {
        // Clears the finished flag of every level.
        GameplayManager.GetPlayerPersistenceStats().levelsFinished
            .Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
            return;

        GameplayManager.GetPlayerPersistenceStats().levelsFinished[_levelData.LevelId] = true;
    }
}
