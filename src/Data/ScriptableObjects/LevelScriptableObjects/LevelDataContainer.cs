using System.Collections.Generic;
using System.Linq;
using UnityEngine.AddressableAssets;

public static class LevelDataContainer
{
    private const string Label = "stages";

    private static List<LevelData> _allData;
    public static IReadOnlyList<LevelData> AllData => _allData;

    public static int GetAllLevelsBoughtCount()
    {
        // Queries persisted stats for every level on each call.
        return AllData.Count(x => x.IsBought);
    }
    
    public static void Initialize()
    {
        // We use .WaitForCompletion here, since we need all data at the start of our game
        _allData = Addressables.LoadAssetsAsync<LevelData>(Label, null).WaitForCompletion() as List<LevelData>;
        // Sorted by the numeric LevelId, so AllData order does not depend on load order.
        _allData = _allData.OrderBy(l => (int)l.LevelId).ToList();
    }
}
