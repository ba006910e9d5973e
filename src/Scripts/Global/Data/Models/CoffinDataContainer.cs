using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine.AddressableAssets;

public static class CoffinDataContainer
{
    public static IReadOnlyList<CoffinData> AllData => _allData;

    private const string Label = "coffins";
    private static List<CoffinData> _allData;

    public static void Initialize()
    {
        // We use .WaitForCompletion here, since we need all data at the start of our game
        _allData = Addressables.LoadAssetsAsync<CoffinData>(Label, null).WaitForCompletion() as List<CoffinData>;
    }
}
