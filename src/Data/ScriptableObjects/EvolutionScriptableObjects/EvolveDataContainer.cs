using System.Collections.Generic;
using UnityEngine.AddressableAssets;

public static class EvolveDataContainer
{
    private const string Label = "weapon_evolve";

    private static List<EvolutionData> _allData;
    public static IReadOnlyList<EvolutionData> AllData => _allData;
    
    
    /// <summary>
    /// Blocks until every asset labeled "weapon_evolve" has loaded. AllData stays null until this
    /// runs.
    /// </summary>
    public static void Initialize()
    {
        // We use .WaitForCompletion here, since we need all data at the start of our game
        _allData = Addressables.LoadAssetsAsync<EvolutionData>(Label, null).WaitForCompletion() as List<EvolutionData>;
    }
}
