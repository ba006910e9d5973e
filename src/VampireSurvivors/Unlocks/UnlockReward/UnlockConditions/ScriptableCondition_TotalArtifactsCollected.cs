using System;
using CalveDex;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Total Artifacts Collected")]
public class ScriptableCondition_TotalArtifactsCollected : ScriptableCondition
{
    [SerializeField] private int _value = 100;

    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData.Get().artifactsCollected.ValueChanged += OnProgressValueChanged(subscriber);
    }

    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData.Get().artifactsCollected.ValueChanged -= OnProgressValueChanged(subscriber);
    }

    private Observable<int>.OnValueChanged OnProgressValueChanged(Action subscriber)
    {
        return (_, _) =>
        {
            subscriber?.Invoke();
        };
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        return ("Collect <#> artifacts").Localize().Replace("<#>", _value.ToString());
    }

    public override int GetProgressAsInteger()
    {
        int collectedInThisRun = CurrentRunTransientData.Get().artifactsCollected.Value;
        int collectedCost = (int)GameplayManager.GetPlayerPersistenceStats().totalArtifactsEverCollected;
        return Mathf.Min(collectedInThisRun + collectedCost, _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().totalArtifactsEverCollected = 0;
    }

    public override void Debug_SetProgressToFulfilled()
    {
        GameplayManager.GetPlayerPersistenceStats().totalArtifactsEverCollected = GetRequirementAsInteger();
    }
}
