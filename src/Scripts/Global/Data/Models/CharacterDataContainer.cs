/*
 * Loads every CharacterData carrying the "characters" Addressables label, blocking until loading
 * completes, then resets each character's costume state so index 0 is selected and only the first
 * costume is equipped.
 */
using System.Collections.Generic;
using UnityEngine.AddressableAssets;

public static class CharacterDataContainer
{
    public static IReadOnlyList<CharacterData> AllData => _allData;

    private const string                      Label = "characters";
    private static List<CharacterData> _allData;

    public static void Initialize()
    {
        _allData = Addressables.LoadAssetsAsync<CharacterData>(Label, null).WaitForCompletion() as List<CharacterData>;
        foreach (var data in AllData)
        {
            data.costumeIndex = 0;
            for (var i = 1; i < data.CharacterCostume.Count; ++i)
            {
                data.CharacterCostume[i].equipCostume = false;
            }

            // Each character needs at least one costume, or this index throws.
            data.CharacterCostume[0].equipCostume = true;
        }
    }
}
