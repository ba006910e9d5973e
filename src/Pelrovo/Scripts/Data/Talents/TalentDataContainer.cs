/*
 * Synchronously loads every TalentData labelled "talents" through Addressables. It counts bought
 * talents for TalentData.ShopPrice. Initialize must run before AllData or AllTalentsBought are
 * used.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.AddressableAssets;

public static class TalentDataContainer
{
    private const string Label = "talents";
    
    private static List<TalentData> _allData;
    public static IReadOnlyList<TalentData> AllData => _allData;
    
    public static int AllTalentsBought() => _allData.Count(x => x.IsBought && !x.IsDisplayAsUnlockedEvenWhenNotBought);

    
        
    public static void Initialize() => _allData = Addressables.LoadAssetsAsync<TalentData>(Label, null).WaitForCompletion() as List<TalentData>;
}
