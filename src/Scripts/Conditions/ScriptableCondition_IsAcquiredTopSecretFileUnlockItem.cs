/*
 * Reports whether the top secret file has been acquired, as 0 or 1 progress. The persistent check
 * takes no ID, so the serialized item info is used only for the description's level name and drop
 * source. The subscription methods are empty, so no progress callbacks are raised.
 */
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Is Acquired Top Secret File Unlock Item")]
public class ScriptableCondition_IsAcquiredTopSecretFileUnlockItem : ScriptableCondition
{
    [field: SerializeField] public TopSecretFileUnlockItemInfo TopSecretFileUnlockItem { get; private set; }

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
    }

    public override bool IsFulfilled() => GameplayManager.GetPlayerPersistenceStats().GetTopSecretFile();

    public override string GetDescription()
    {
        LevelData levelData = TopSecretFileUnlockItem.RequiredLevelToAppear;
        // Any drop source other than the two handled here gives "Invalid!".
        return TopSecretFileUnlockItem.DropSource switch
        {
            UnlockItemDropSource.EliteEnemy => "Dropped by Elite Enemies in " + levelData.LevelName,
            UnlockItemDropSource.Level => "Found on the save route in " + levelData.LevelName,
            _ => "Invalid!"
        };
    }

    public override int GetProgressAsInteger() => GameplayManager.GetPlayerPersistenceStats().GetTopSecretFile() ? 1 : 0;

    public override int GetRequirementAsInteger() => 1;

    public override void Debug_ResetProgress()
    {
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();
        // Clears the topSecretfileUnlock collection as a whole.
        persistentStats.topSecretfileUnlock.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();
        // Marks the file as acquired through the stats helper instead of editing the collection.
        persistentStats.SetTopSecretFile();
    }
}
