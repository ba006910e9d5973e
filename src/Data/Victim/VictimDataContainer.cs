/*
 * Blocks on Addressables to load every VictimData asset labelled "victims" into AllData, which
 * stays null until Initialize runs.
 */
using System.Collections.Generic;
using UnityEngine.AddressableAssets;

public static class VictimDataContainer
{
    private const string Label = "victims";
    
    private static List<VictimData> _allData;
    public static IReadOnlyList<VictimData> AllData => _allData;

        
    public static void Initialize() => _allData = Addressables.LoadAssetsAsync<VictimData>(Label, null).WaitForCompletion() as List<VictimData>;
}
