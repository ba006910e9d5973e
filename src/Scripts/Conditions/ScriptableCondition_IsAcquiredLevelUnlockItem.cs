/*
 * Reports whether the unlock item tied to a level has been acquired, as 0 or 1 progress. The
 * record is keyed by the ID of the level that the item unlocks. The item info also supplies the
 * level where the item appears and its drop source, and these only shape the description. The
 * subscription methods are empty, so no progress callbacks are raised.
 */
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Is Acquired Level Unlock Item")]
public class ScriptableCondition_IsAcquiredLevelUnlockItem : ScriptableCondition
{
    [field: SerializeField] public LevelUnlockItemInfo LevelUnlockItemInfo { get; private set; }

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
    }

    public override bool IsFulfilled()
    {
        return GameplayManager.GetPlayerPersistenceStats().GetHasAcquiredLevelUnlockItem(LevelUnlockItemInfo.LevelUnlock.LevelId);
    }

    public override string GetDescription()
    {
        LevelData levelData = LevelUnlockItemInfo.RequiredLevelToAppear;
        // Any drop source other than the two handled here gives the text "Invalid!".
        return LevelUnlockItemInfo.DropSource switch
        {
            UnlockItemDropSource.EliteEnemy => "Dropped by Elite Enemies in " + levelData.LevelName,
            UnlockItemDropSource.Level => "Found on the save route in " + levelData.LevelName,
            _ => "Invalid!"
        };
    }

    public override int GetProgressAsInteger() => GameplayManager.GetPlayerPersistenceStats().GetHasAcquiredLevelUnlockItem(LevelUnlockItemInfo.LevelUnlock.LevelId) ? 1 : 0;

    public override int GetRequirementAsInteger() => 1;

    public override void Debug_ResetProgress()
    {
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();
        // Clears the acquisition records for all level unlock items.
        persistentStats.hasAcquiredLevelUnlockItem.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();
        // Keyed by the unlocked level's ID, not by the level where the item appears.
        persistentStats.hasAcquiredLevelUnlockItem[LevelUnlockItemInfo.LevelUnlock.LevelId] = true;
    }
}
