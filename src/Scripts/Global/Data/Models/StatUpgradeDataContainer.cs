using System.Collections.Generic;
using System.Linq;
using UnityEngine.AddressableAssets;

public static class StatUpgradeDataContainer
{
    public static IReadOnlyList<StatUpgradeData> AllData => _allData;

    /// <summary>
    /// How many stat upgrades the shop sells.
    /// </summary>
    public static int TotalStatUpgradeInShop => _allData.Count(data => data.IsShowInShop);

    private const string Label = "statupgrades";
    private static List<StatUpgradeData> _allData;

    public static void Initialize()
    {
        // We use .WaitForCompletion here, since we need all data at the start of our game
        _allData = Addressables.LoadAssetsAsync<StatUpgradeData>(Label, null).WaitForCompletion() as List<StatUpgradeData>;
    }
}
