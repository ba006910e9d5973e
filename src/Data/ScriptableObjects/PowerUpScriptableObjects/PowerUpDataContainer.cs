using System.Collections.Generic;
using UnityEngine.AddressableAssets;

public static class PowerUpDataContainer
{
    private const string Label = "powerups";

    private static List<PowerUps> _allData;
    public static IReadOnlyList<PowerUps> AllData => _allData;
    
    
    /// <summary>
    /// Blocks until every "powerups" asset has loaded. AllData stays null until this runs.
    /// </summary>
    public static void Initialize()
    {
        // We use .WaitForCompletion here, since we need all data at the start of our game
        _allData = Addressables.LoadAssetsAsync<PowerUps>(Label, null).WaitForCompletion() as List<PowerUps>;
    }
}
