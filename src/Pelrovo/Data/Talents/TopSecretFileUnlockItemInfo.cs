/*
 * Same shape as TalentUnlockItemInfo but for a top secret file unlock. Its read-only properties
 * are backed by fields set in the inspector.
 */
using System;
using UnityEngine;

[Serializable]
public struct TopSecretFileUnlockItemInfo
{
    [field: SerializeField] public TopSecretFileUnlockItem TalentUnlockItemPrefab { get; private set; }
    [field: SerializeField] public TopSecretFileData TopSecretFileUnlock { get; private set; }
    [field: SerializeField] public LevelData RequiredLevelToAppear { get; private set; }
    [field: SerializeField] public UnlockItemDropSource DropSource { get; private set; }
    [field: SerializeField] public bool MustBeOnSaveRoute { get; private set; }
}
