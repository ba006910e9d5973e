/*
 * A single-step condition. Progress is 1 once the configured victim has been either saved or
 * doomed at least once, in this run or in saved counters, and 0 otherwise. Listeners are attached
 * to both the saved and doomed change events because either outcome counts. The victim id
 * converted to a string is the key in all four dictionaries.
 */
using System;
using CalveDex;
using CalveDex.Managers;

using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Retrieve Victim")]
public class ScriptableCondition_RetrieveVictim : ScriptableCondition
{
    [SerializeField] private VictimData _victimData;

    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
        // Both events are hooked, so removal must detach both to avoid leftover callbacks.
        CurrentRunTransientData.Get().VictimsSavedChanged += subscriber;
        CurrentRunTransientData.Get().VictimsDoomedChanged += subscriber;
    }
    
    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData.Get().VictimsSavedChanged -= subscriber;
        CurrentRunTransientData.Get().VictimsDoomedChanged -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        // The placeholder is substituted before Localize, so the text being localized already
        // contains the victim's name.
        return "Retrieve <#>"
                .Replace("<#>", _victimData.victimName)
                .Localize();
    }

    public override int GetProgressAsInteger()
    {
        // Either source is enough; a victim retrieved in any earlier run stays fulfilled.
        return IsRetrievedThisRun() || IsRetrievedAllRuns() ? 1 : 0;
    }

    private bool IsRetrievedThisRun()
    {
        CurrentRunTransientData currentRunTransientData = CurrentRunTransientData.Get();
        string victimID = _victimData.victimId.ToString();
        // && binds tighter than ||, so each lookup pairs with its own count check. A missing key
        // or a count of 0 means not retrieved.
        return currentRunTransientData.victimsSaved.TryGetValue(victimID, out int savedCount) && savedCount >= 1 ||
               currentRunTransientData.victimsDoomed.TryGetValue(victimID, out int doomedCount) && doomedCount >= 1;
    }

    private bool IsRetrievedAllRuns()
    {
        PlayerPersistentProgressionStats playerPersistentProgressionStats = GameplayManager.GetPlayerPersistenceStats();
        string victimID = _victimData.victimId.ToString();
        return playerPersistentProgressionStats.victimsSavedCounter.TryGetValue(victimID, out int savedCount) && savedCount >= 1 ||
               playerPersistentProgressionStats.victimsDoomedCounter.TryGetValue(victimID, out int doomedCount) && doomedCount >= 1;
    }

    public override int GetRequirementAsInteger()
    {
        return 1;
    }

    public override void Debug_ResetProgress()
    {
        // Removes only this victim's saved and doomed entries; other victims keep their records.
        GameplayManager.GetPlayerPersistenceStats().victimsSavedCounter
            .Remove(_victimData.victimId.ToString());
        GameplayManager.GetPlayerPersistenceStats().victimsDoomedCounter
            .Remove(_victimData.victimId.ToString());
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
        {
            return;
        }

        // Marks the victim as saved once; doomed counters are left unchanged.
        GameplayManager.GetPlayerPersistenceStats().victimsSavedCounter[
            _victimData.victimId.ToString()] = 1;
    }
}
