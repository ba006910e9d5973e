using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Challenge Room Completed")]
public class ScriptableCondition_ChallengeRoomCompleted : ScriptableCondition
{
    [SerializeField] int _value;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().challengeRoomsCompleted.ValueChanged += OnProgressValueChanged(subscriber);
    }
    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().challengeRoomsCompleted.ValueChanged -= OnProgressValueChanged(subscriber);
    }
    private Observable<int>.OnValueChanged OnProgressValueChanged(System.Action subscriber)
    {
        return (previousValue, value) => subscriber?.Invoke();
    }
    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }
    public override string GetDescription()
    {
        return "Complete <#> challenge rooms.".Localize().Replace("<#>", _value.ToString());
    }
    public override int GetProgressAsInteger()
    {
        int totalChallengeRoomCompleted = GameplayManager.GetPlayerPersistenceStats().totalChallengeRoomsCompleted;
        int sessionChallengeRoomCompleted = CurrentRunTransientData.Get().challengeRoomsCompleted.Value;
        return Mathf.Min(totalChallengeRoomCompleted + sessionChallengeRoomCompleted, _value);
    }
    public override int GetRequirementAsInteger()
    {
        return _value;
    }
    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().totalChallengeRoomsCompleted = 0;
    }
    public override void Debug_SetProgressToFulfilled()
    {
        GameplayManager.GetPlayerPersistenceStats().totalChallengeRoomsCompleted = GetRequirementAsInteger();
    }
}
