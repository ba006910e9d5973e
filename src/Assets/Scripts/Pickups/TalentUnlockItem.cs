/*
 * A pickup whose collection adds its talent id to the current run's list of found talent unlocks.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class TalentUnlockItem : UnlockItem
{
    private TalentId _talentToUnlockId;

    /// <summary>
    /// Call before collection, or the default TalentId is recorded.
    /// </summary>
    public void Initialize(TalentId talentToUnlock)
    {
        _talentToUnlockId = talentToUnlock;
    }

    protected override void OnCollect()
    {
        CurrentRunTransientData.Get().talentUnlockItemsFound.Add(_talentToUnlockId);
    }
}
