using System.Collections.Generic;
using System.Linq;
using UnityEngine.AddressableAssets;

public static class WeaponDataContainer
{
    private const string Label = "weapons";

    private static List<WeaponData> _allData;
    public static IReadOnlyList<WeaponData> AllData => _allData;

    private static Dictionary<WeaponId, WeaponData> _idToData;
    public static IReadOnlyDictionary<WeaponId, WeaponData> IdToData => _idToData;

    /// <summary> The weapons that are bought in the shop (the ones not unlocked by default) </summary>
    public static int TotalWeaponsOnShop => _allData.Count(data => data.IsShowInShop);

    public static void Initialize()
    {
        // We use .WaitForCompletion here, since we need all data at the start of our game
        _allData = Addressables.LoadAssetsAsync<WeaponData>(Label, null).WaitForCompletion() as List<WeaponData>;
        _idToData = _allData.ToDictionary(data => data.WeaponID);
    }
}
