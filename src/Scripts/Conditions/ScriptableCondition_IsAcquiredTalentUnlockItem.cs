/*
 * Reports whether the unlock item for a talent has been acquired, as 0 or 1 progress, keyed by the
 * talent ID that the item unlocks. The description names the level where the item appears and how
 * it drops. The subscription methods are empty. The debug methods use the persistent stats' remove
 * and set helpers for this one talent.
 */
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Is Acquired Talent Unlock Item")]
public class ScriptableCondition_IsAcquiredTalentUnlockItem : ScriptableCondition
{
    [field: SerializeField] public TalentUnlockItemInfo TalentUnlockItemInfo { get; private set; }

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
    }

    public override bool IsFulfilled() => GameplayManager.GetPlayerPersistenceStats().GetHasAcquiredTalentUnlockItem(TalentUnlockItemInfo.TalentUnlock.talentId);

    public override string GetDescription()
    {
        LevelData levelData = TalentUnlockItemInfo.RequiredLevelToAppear;
        string levelName = levelData.LevelName;
        
        // Only the Level branch uses the renamed text; the EliteEnemy branch still reads the raw
        // LevelName.
        if (levelData.LevelName == "Livespring High")
        {
            levelName = "Livespring High School";
        }

        // An unhandled drop source gives "Invalid!".
        return TalentUnlockItemInfo.DropSource switch
        {
            UnlockItemDropSource.EliteEnemy => "Dropped by Elite Enemies in " + levelData.LevelName,
            UnlockItemDropSource.Level => "Found on the Save Route of " + levelName,
            _ => "Invalid!"
        };
    }

    public override int GetProgressAsInteger() => GameplayManager.GetPlayerPersistenceStats().GetHasAcquiredTalentUnlockItem(TalentUnlockItemInfo.TalentUnlock.talentId) ? 1 : 0;

    public override int GetRequirementAsInteger() => 1;

    public override void Debug_ResetProgress()
    {
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();
        // Removes only this talent's record, so other talents' acquisitions remain.
        persistentStats.RemoveHasAcquiredTalentUnlockItem(TalentUnlockItemInfo.TalentUnlock.talentId);
    }

    public override void Debug_SetProgressToFulfilled()
    {
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();
        persistentStats.SetHasAcquiredTalentUnlockItem(TalentUnlockItemInfo.TalentUnlock.talentId);
    }
}
