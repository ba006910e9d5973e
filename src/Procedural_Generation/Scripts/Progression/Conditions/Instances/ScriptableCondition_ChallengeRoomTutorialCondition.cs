/*
 * Unlock condition with no counted progress. It is met when the saved tutorial flag for the chosen
 * room type is set; if no room type is chosen, it checks the saved flag for having met a new
 * challenge room. Progress and requirement are both 0, the description is empty, and subscribing
 * throws NotSupportedException, so callers can only poll IsFulfilled.
 */
using System;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Challenge Tutorial Unlock Condition")]
public class ScriptableCondition_ChallengeTutorialCondition : ScriptableCondition
{
    [SerializeField] RoomSegments.RoomType id;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        throw new NotSupportedException();
    }
    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        throw new NotSupportedException();
    }
    public override bool IsFulfilled()
    {
        // The enum's default value means no specific room type was chosen and switches the check
        // to the general flag.
        if (id != default)
            return GameplayManager.GetPlayerPersistenceStats().GetChallengeRoomTutorialState(id);
        else
            return GameplayManager.GetPlayerPersistenceStats().hasEncounterNewChallengeRoom;
    }
    public override string GetDescription()
    {
        return "";
    }
    public override int GetProgressAsInteger()
    {
        return 0;
    }
    public override int GetRequirementAsInteger()
    {
        return 0;
    }
    public override void Debug_ResetProgress()
    {
        // Writes an entry for every room type, adding any missing key, and also clears the general
        // flag below.
        foreach (RoomSegments.RoomType roomType in Enum.GetValues(typeof(RoomSegments.RoomType)))
            GameplayManager.GetPlayerPersistenceStats().challengeRoomTutorialsCompleted[roomType] = false;

        GameplayManager.GetPlayerPersistenceStats().hasEncounterNewChallengeRoom = false;
    }
    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled()) return;

        foreach (RoomSegments.RoomType roomType in Enum.GetValues(typeof(RoomSegments.RoomType)))
            GameplayManager.GetPlayerPersistenceStats().challengeRoomTutorialsCompleted[roomType] = true;

        GameplayManager.GetPlayerPersistenceStats().hasEncounterNewChallengeRoom = true;
    }
}
