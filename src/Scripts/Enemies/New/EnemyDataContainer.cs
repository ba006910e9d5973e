/*
 * Loads every enemy data asset under the label synchronously and blocks until loading is done,
 * then exposes them read-only. AllData is null until Initialize has run.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine.AddressableAssets;

public static class EnemyDataContainer
{
    private const string Label = "enemies";

    private static List<EnemyData> _allData;
    public static IReadOnlyList<EnemyData> AllData => _allData;

    public static void Initialize()
    {
        _allData = Addressables.LoadAssetsAsync<EnemyData>(Label, null).WaitForCompletion() as List<EnemyData>;
    }
}
