/*
 * Fulfilled once the highest endless-mode wave clear count reaches the configured wave. That count
 * is the larger of this run's value and the saved best. Listeners follow the run data's
 * EndlessModeWaveClearCountChange event, and the debug methods touch only the saved best.
 */
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Endless Wave Clear Count")]
public class ScriptableCondition_EndlessWaveCount : ScriptableCondition
{
    [SerializeField]
    private int _value = 100;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var currentRunData = CurrentRunTransientData.Get();
        currentRunData.EndlessModeWaveClearCountChange += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var currentRunData = CurrentRunTransientData.Get();
        currentRunData.EndlessModeWaveClearCountChange -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        // The text is localized before substitution, so the translated string has to keep the <#>
        // marker for Replace to find it.
        string description = "Reach Wave <#> of Endless Mode once.".Localize();
        return description.Replace("<#>", _value.ToString());
    }

    public override int GetProgressAsInteger()
    {
        var currentRunData = CurrentRunTransientData.Get();
        int fromCurrentRun = currentRunData.highestEndlessModeWaveClearCount;

        PlayerPersistentProgressionStats stats = GameplayManager.GetPlayerPersistenceStats();
        int fromPersistentStorage = stats.highestEndlessModeWaveClearCount;
        // Max picks the better of the run and saved bests, then Min caps it at the target: run 40,
        // saved 120 and target 100 give 100.
        return Mathf.Min(Mathf.Max(fromCurrentRun, fromPersistentStorage), _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        var stats = GameplayManager.GetPlayerPersistenceStats();
        // Run data is not reset, so a run already past the target still shows progress.
        stats.highestEndlessModeWaveClearCount = 0;
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
            return;
        var stats = GameplayManager.GetPlayerPersistenceStats();
        stats.highestEndlessModeWaveClearCount = GetRequirementAsInteger();
    }
}
