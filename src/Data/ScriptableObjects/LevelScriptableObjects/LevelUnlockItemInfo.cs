/*
 * Inspector-set record, returned by LevelData.TryFindUnlockItem, pairing an unlock item prefab
 * with the level it unlocks, a required level, a drop source and a save-route flag.
 */
using System;
using UnityEngine;

[Serializable]
public struct LevelUnlockItemInfo
{
    [field: SerializeField]
    public LevelUnlockItem LevelUnlockItemPrefab { get; private set; }
    
    [field: SerializeField]
    public LevelData LevelUnlock { get; private set; }
    
    [field: SerializeField]
    public LevelData RequiredLevelToAppear { get; private set; }
    
    [field: SerializeField]
    public UnlockItemDropSource DropSource { get; private set; }

    [field: SerializeField]
    public bool MustBeOnSaveRoute { get; private set; }
}
