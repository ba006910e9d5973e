/*
 * Synchronously loads every familiar stat upgrade asset under its label and exposes it both as a
 * list and keyed by StatUpgradeType for lookups.
 */
using System.Collections.Generic;
using System.Linq;
using CalveDex.Pawns;
using UnityEngine.AddressableAssets;

public static class FamiliarStatUpgradeDataContainer
{
    private const string Label = "familiars_statupgrade";

    private static List<FamiliarStatUpgradeData> _allData;
    public static IReadOnlyList<FamiliarStatUpgradeData> AllData => _allData;

    private static Dictionary<FamiliarStatUpgradeType, FamiliarStatUpgradeData> _allIdToData;
    public static IReadOnlyDictionary<FamiliarStatUpgradeType, FamiliarStatUpgradeData> AllIdToData => _allIdToData;
    
    
    public static void Initialize()
    {
        // We use .WaitForCompletion here, since we need all data at the start of our game
        _allData = Addressables.LoadAssetsAsync<FamiliarStatUpgradeData>(Label, null).WaitForCompletion() as List<FamiliarStatUpgradeData>;
        // Each StatUpgradeType may appear once; a duplicate makes ToDictionary throw and leaves
        // the map unset.
        _allIdToData = _allData.ToDictionary(d => d.StatUpgradeType);
    }
}
