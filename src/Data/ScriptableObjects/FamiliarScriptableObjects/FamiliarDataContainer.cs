/*
 * Synchronously loads every familiar asset under the "familiars" label, indexes it by Id, and
 * resets each familiar to its first costume.
 */
using System.Collections.Generic;
using System.Linq;
using CalveDex.Pawns;
using UnityEngine.AddressableAssets;

public static class FamiliarDataContainer
{
    private const string Label = "familiars";

    private static List<FamiliarData> _allData;
    public static IReadOnlyList<FamiliarData> AllData => _allData;

    private static Dictionary<FamiliarId, FamiliarData> _allIdToData;
    public static IReadOnlyDictionary<FamiliarId, FamiliarData> AllIdToData => _allIdToData;
    
    
    public static void Initialize()
    {
        // We use .WaitForCompletion here, since we need all data at the start of our game
        _allData = Addressables.LoadAssetsAsync<FamiliarData>(Label, null).WaitForCompletion() as List<FamiliarData>;
        // ToDictionary throws if two familiars share an Id.
        _allIdToData = _allData.ToDictionary(d => d.Id);
        foreach (var familiar in AllData)
        {
            familiar.costumeIndex = 0;
            for (int i = 1; i < familiar.FamiliarCostumes.Count; i++)
            {
                familiar.FamiliarCostumes[i].equipCostume = false;
            }
            // Index 0 is used unconditionally, so each familiar needs at least one costume; the
            // loop above starts at 1 to clear all the others.
            familiar.FamiliarCostumes[0].equipCostume = true;
        }
    }
}
