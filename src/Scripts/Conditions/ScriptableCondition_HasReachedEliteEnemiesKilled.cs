/*
 * Checks a persistent count of defeated elite enemies against a configured target. The subscribe
 * and unsubscribe methods are empty, so this condition raises no progress-changed callbacks, and
 * its state is seen only when a caller asks for it.
 */
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Has Reached Elite Enemies Killed")]
public class ScriptableCondition_HasReachedEliteEnemiesKilled : ScriptableCondition
{
    [SerializeField] private int _value;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
    }

    public override bool IsFulfilled() => GameplayManager.GetPlayerPersistenceStats().GetTotalEliteEnemiesDefeated() >= _value;

    public override string GetDescription() => $"Defeat {_value} Elite Enemies";

    /// <summary>
    /// Capped at _value, so the reported progress never passes the requirement.
    /// </summary>
    public override int GetProgressAsInteger() => Mathf.Min(GameplayManager.GetPlayerPersistenceStats().GetTotalEliteEnemiesDefeated(), _value);

    public override int GetRequirementAsInteger() => _value;

    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().eliteEnemiesDefeated = 0;
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
        {
            return;
        }

        // Overwrites the stored counter with the target rather than adding to it.
        GameplayManager.GetPlayerPersistenceStats().eliteEnemiesDefeated = GetRequirementAsInteger();
    }
}
