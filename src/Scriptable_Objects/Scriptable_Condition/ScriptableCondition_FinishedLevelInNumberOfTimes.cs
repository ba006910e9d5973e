/*
 * Compares the saved finished-stage counter for one level with hasBeatMaxValue and caps progress
 * at that value. Both subscribe methods are empty, so this condition raises no progress events.
 */
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Finished Level In Number Of Times")]
public class ScriptableCondition_FinishedLevelInNumberOfTimes : ScriptableCondition
{
    [SerializeField]
    private LevelData _levelData;
    [SerializeField]
    private int hasBeatMaxValue;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
    }

    public override bool IsFulfilled()
    {
        // Reads the counter directly instead of calling GetProgressAsInteger. The result is the
        // same, because the cap equals the requirement.
        return GameplayManager.GetPlayerPersistenceStats().GetFinishedStageCounter(_levelData.LevelId) >= hasBeatMaxValue;
    }

    public override string GetDescription()
    {
        string template = "Finish " + _levelData.LevelName + " <#> times.";
        template = template.Localize();
        template = template.Replace("<#>", hasBeatMaxValue.ToString());
        return template;
    }

    public override int GetProgressAsInteger()
    {
        var innerValue = GameplayManager.GetPlayerPersistenceStats().GetFinishedStageCounter(_levelData.LevelId);
        // Caps at the requirement: 7 finishes with a hasBeatMaxValue of 5 gives 5.
        return innerValue < hasBeatMaxValue ? innerValue : hasBeatMaxValue;
    }

    public override int GetRequirementAsInteger()
    {
        return hasBeatMaxValue;
    }

    public override void Debug_ResetProgress()
    {
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled()) return;
        // Records the level as beaten hasBeatMaxValue times with a fixed character, through
        // SetLevelHasBeatenWithCharacter.
        GameplayManager.GetPlayerPersistenceStats().SetLevelHasBeatenWithCharacter(_levelData.LevelId, PlayableCharacter.RENFIELD, hasBeatMaxValue);
    }
}
