using System.Collections.Generic;
using UnityEngine.AddressableAssets;

/// <summary>
/// A static class responsible for holding all of the RareBugData that can be accessed by other scripts.
/// </summary>
public static class RareBugStatUpgradeDataContainer
{
    private const string Label = "rarebug_upgradestat";

    private static List<RareBugData> _allData;

    public static IReadOnlyList<RareBugData> AllData => _allData;
    
    public static void Initialize()
    {
        // Blocks until loaded. If the result is not a List, the as cast leaves AllData null, and
        // it is also null before this runs.
        _allData = Addressables.LoadAssetsAsync<RareBugData>(Label, null).WaitForCompletion() as List<RareBugData>;
    }
}
