/*
 * A pickup whose collection marks the current run's top-secret file as found.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class TopSecretFileUnlockItem : UnlockItem
{
    protected override void OnCollect()
    {
        CurrentRunTransientData.Get().isTopSecretFileUnlockItemFound = true;
    }
}
