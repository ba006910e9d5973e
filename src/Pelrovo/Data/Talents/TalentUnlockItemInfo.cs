/*
 * Serializable inspector record pairing an unlock-item prefab with the talent it unlocks, the
 * level it requires, its drop source and a save-route flag.
 */
using System;
using UnityEngine;

[Serializable]
public struct TalentUnlockItemInfo
{
    [field: SerializeField] public TalentUnlockItem TalentUnlockItemPrefab { get; private set; }
    [field: SerializeField] public TalentData TalentUnlock { get; private set; }
    [field: SerializeField] public LevelData RequiredLevelToAppear { get; private set; }
    [field: SerializeField] public UnlockItemDropSource DropSource { get; private set; }
    [field: SerializeField] public bool MustBeOnSaveRoute { get; private set; }
}
