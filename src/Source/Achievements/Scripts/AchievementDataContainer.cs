/*
 * Loads every AchievementData asset labelled "achievements" through Addressables, blocking until
 * done. AllData is null until Initialize runs.
 */
using System.Collections.Generic;
using UnityEngine.AddressableAssets;

public static class AchievementDataContainer
{
   private const string Label = "achievements";

   private static List<AchievementData> _allData;
   public static IReadOnlyList<AchievementData> AllData => _allData;


   public static void Initialize()
   {
      _allData = Addressables.LoadAssetsAsync<AchievementData>(Label, null).WaitForCompletion() as List<AchievementData>;
   }
}
