/*
 * Counts enemies killed with special attacks as the saved total plus this run's observable
 * counter, capped at _value. The run counter raises a ValueChanged delegate with two values, but
 * subscribers are plain Actions. Each Action is therefore wrapped in an adapter lambda and kept in
 * _progressHandlers, so removal can detach the same delegate instance that was added.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Enemies Defeated By Special Attack")]
public class ScriptableCondition_EnemiesDefeatedBySpecialAttack : ScriptableCondition
{
    [SerializeField]
    private int _value = 100;

    /// <summary>
    /// Maps each subscriber to its wrapper; a freshly built lambda would not match on unsubscribe.
    /// </summary>
    private readonly Dictionary<System.Action, Observable<int>.OnValueChanged> _progressHandlers =
        new Dictionary<System.Action, Observable<int>.OnValueChanged>();

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var runData = CurrentRunTransientData.Get();
        var handler = OnProgressValueChanged(subscriber);
        // A null subscriber still gets a wrapper attached, which does nothing when raised. It is
        // not stored, so it cannot be detached later.
        if (subscriber != null)
            _progressHandlers[subscriber] = handler;
        runData.enemiesDefeatedBySpecialAttack.ValueChanged += handler;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var runData = CurrentRunTransientData.Get();
        // Null subscribers and subscribers that were never added are ignored.
        if (subscriber == null || !_progressHandlers.TryGetValue(subscriber, out var handler))
            return;
        _progressHandlers.Remove(subscriber);
        runData.enemiesDefeatedBySpecialAttack.ValueChanged -= handler;
    }

    private Observable<int>.OnValueChanged OnProgressValueChanged(System.Action subscriber)
    {
        // Both values from the observable are dropped, and the Action is invoked with no
        // arguments.
        return (v1, v2) => { subscriber?.Invoke(); };
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        string description = "Kill a total of <#> enemies using Special Attacks";
        return description.Localize().Replace("<#>", _value.ToString());
    }

    public override int GetProgressAsInteger()
    {
        PlayerPersistentProgressionStats stats = GameplayManager.GetPlayerPersistenceStats();
        int fromPersistentStorage = stats.enemiesDefeatedBySpecialAttack;

        CurrentRunTransientData runData = CurrentRunTransientData.Get();
        int fromCurrentRun = runData.enemiesDefeatedBySpecialAttack.Value;
        // Example: 60 saved plus 50 this run with a _value of 100 gives 100.
        return Mathf.Min(fromPersistentStorage + fromCurrentRun, _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        var stats = GameplayManager.GetPlayerPersistenceStats();
        stats.enemiesDefeatedBySpecialAttack = 0;
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
            return;
        var stats = GameplayManager.GetPlayerPersistenceStats();
        // Sets the saved total to the target; kills in the current run only push the sum further
        // above it.
        stats.enemiesDefeatedBySpecialAttack = GetRequirementAsInteger();
    }
}
