/*
 * Synchronously loads every TutorialData labelled "tutorial" through Addressables into AllData,
 * which stays null until Initialize runs.
 */
using System.Collections.Generic;
using UnityEngine.AddressableAssets;

public static class TutorialDataContainer
{
    private const string Label = "tutorial";
    
    private static List<TutorialData> _allData;
    public static IReadOnlyList<TutorialData> AllData => _allData;

        
    public static void Initialize() => _allData = Addressables.LoadAssetsAsync<TutorialData>(Label, null).WaitForCompletion() as List<TutorialData>;
}
