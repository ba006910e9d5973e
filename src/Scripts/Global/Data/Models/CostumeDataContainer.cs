using System.Collections.Generic;
using UnityEngine.AddressableAssets;

public static class CostumeDataContainer
{
    public static IReadOnlyList<CostumeData> AllData => _allData;

    private const string Label = "costumes";
    private static List<CostumeData> _allData;

    public static void Initialize()
    {
        // We use .WaitForCompletion here, since we need all data at the start of our game
        _allData = Addressables.LoadAssetsAsync<CostumeData>(Label, null).WaitForCompletion() as List<CostumeData>;
    }
}
