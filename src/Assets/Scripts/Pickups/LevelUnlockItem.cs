/*
 * Pickup that stores the level id given to Initialize and, in its OnCollect override, adds that id
 * to the current run's found level-unlock items.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class LevelUnlockItem : UnlockItem
{
    private LevelId _levelToUnlockId;

    public void Initialize(LevelId levelToUnlock)
    {
        _levelToUnlockId = levelToUnlock;
    }

    protected override void OnCollect()
    {
        CurrentRunTransientData.Get().levelUnlockItemsFound.Add(_levelToUnlockId);
    }
}
