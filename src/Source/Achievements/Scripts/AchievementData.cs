/*
 * Asset for a tiered achievement whose Bronze, Silver and Gold tiers each wrap a
 * ScriptableCondition and a reward. Initialize gives each tier its owner and index,
 * InitializeInRun subscribes each tier to its condition's progress changes, and DeinitializeInRun
 * removes those subscriptions. A tier counts as achieved when its condition is fulfilled or
 * persistence holds it under the key AchievementUniqueId followed by the tier index. The callback
 * fires only when a tier goes from false to true. NoTier stands for index 0 and is never
 * initialized, refreshed or saved.
 */
using System;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "New Achievement", menuName = "Achievements/Achievement")]
public class AchievementData : ScriptableObject
{

   [System.Serializable]
   public class Tier
   {

      [field: SerializeField]
      public ScriptableCondition Condition { get; private set; }

      public int Reward;
      public bool isItemReward;
      public string itemReward;
      public Sprite itemIcon;

      /// <summary>
      /// Set only by Initialize, to 1 through 3; NoTier keeps the default 0.
      /// </summary>
      public int Index { get; private set; }

      public bool IsAchieved
      {
         get
         {
            return _isAchieved;
         }
         set
         {
            // Comparing against the old value makes the callback fire once per transition.
            // Repeated refreshes of an achieved tier, or a reset to false, raise nothing.
            bool wasAchievedBefore = _isAchieved;

            _isAchieved = value;

            if (!wasAchievedBefore && _isAchieved)
               _achievementAchievedCallback?.Invoke(_achievementData, this);
         }
      }


      private AchievementData _achievementData;
      private Action<AchievementData, Tier> _achievementAchievedCallback;

      private bool _isAchieved;


      public void Initialize(AchievementData achievementData, int index)
      {
         _achievementData = achievementData;
         Index = index;
      }

      public void InitializeInRun(Action<AchievementData, Tier> achievementAchievedCallback)
      {
         _achievementAchievedCallback = achievementAchievedCallback;

         // Must be balanced by DeinitializeInRun, which removes the same method group.
         Condition.AddSubscriberToOnProgressChanged(OnProgressChanged);
      }

      public void RefreshIsAchieved()
      {
         // Either source is enough: a tier recorded in persistence stays achieved even when its
         // condition is not fulfilled now.
         IsAchieved = Condition.IsFulfilled() || GetIsAchievedFromPersistence();
      }

      private void OnProgressChanged()
      {
         // Once a tier is achieved, further progress events are ignored, which skips the condition
         // and persistence lookups.
         if (IsAchieved)
            return;

         RefreshIsAchieved();
      }

      public void SetIsAchievedInPersistence()
      {
         PlayerPersistentProgressionStats playerPersistenceStats = GameplayManager.GetPlayerPersistenceStats();

         // With AchievementUniqueId "Boss" and Index 2 the key is "Boss2". The same format is
         // rebuilt in GetIsAchievedFromPersistence, Reset and ForceUnlockAllTiers, and all of them
         // must stay identical.
         string uniqueAchievementId = string.Format("{0}{1}", _achievementData.AchievementUniqueId, Index);
         playerPersistenceStats.SetAchievementAchievedIfTrue(uniqueAchievementId, IsAchieved);
      }

      private bool GetIsAchievedFromPersistence()
      {
         PlayerPersistentProgressionStats playerPersistenceStats = GameplayManager.GetPlayerPersistenceStats();

         string uniqueAchievementId = string.Format("{0}{1}", _achievementData.AchievementUniqueId, Index);
         return playerPersistenceStats.GetAchievementAchieved(uniqueAchievementId);
      }

      public void DeinitializeInRun()
      {
         Condition.RemoveSubscriberToOnProgressChanged(OnProgressChanged);
         // Clearing the callback means changes to IsAchieved outside a run raise nothing.
         _achievementAchievedCallback = null;
      }

      public void ResetIsAchieved()
      {
         IsAchieved = false;
      }

   }

   [field: SerializeField, Tooltip("Steam Achievement Info")]
   public AchievementDataSteamInfo SteamInfo { get; private set; }


   public string AchievementUniqueId;
   public string AchievementName;
   public Sprite imageRef;

   [Tooltip("Does this achievement need to be lesser or greater than the required amount to be achieved?")]
   public bool IsLesserThanRequirementToFulfill;

   public Tier NoTier;
   public Tier BronzeTier;
   public Tier SilverTier;
   public Tier GoldTier;

   /// <summary>
   /// Through GetTier, 0 selects NoTier and 1 to 3 select Bronze to Gold.
   /// </summary>
   public int CurrentTierIndex { get; set; }

   public const int MAX_TIER_INDEX = 3;

   /// <summary>
   /// Index 0 and anything outside 1 to 3 give null, so NoTier has no name.
   /// </summary>
   public static string GetTierName(int index)
   {
      return index switch
      {
         1 => "Bronze",
         2 => "Silver",
         3 => "Gold",
         _ => null,
      };
   }

   /// <summary>
   /// NoTier is left out, so its Index stays 0 and its owner reference stays unset.
   /// </summary>
   public void Initialize()
   {
      BronzeTier.Initialize(this, 1);
      SilverTier.Initialize(this, 2);
      GoldTier.Initialize(this, 3);
   }

   public void InitializeInRun(Action<AchievementData, Tier> achievementAchievedCallback)
   {
      BronzeTier.InitializeInRun(achievementAchievedCallback);
      SilverTier.InitializeInRun(achievementAchievedCallback);
      GoldTier.InitializeInRun(achievementAchievedCallback);
   }

   public void RefreshIsAchieved()
   {
      BronzeTier.RefreshIsAchieved();
      SilverTier.RefreshIsAchieved();
      GoldTier.RefreshIsAchieved();
   }

   public void SaveIntoPersistence()
   {
      BronzeTier.SetIsAchievedInPersistence();
      SilverTier.SetIsAchievedInPersistence();
      GoldTier.SetIsAchievedInPersistence();
   }

   public void DeinitializeInRun()
   {
      BronzeTier.DeinitializeInRun();
      SilverTier.DeinitializeInRun();
      GoldTier.DeinitializeInRun();
   }

   /// <summary>
   /// The persistence keys are cleared first, so any later RefreshIsAchieved reads false rather
   /// than a stored result. Setting IsAchieved to false raises no callback.
   /// </summary>
   public void Reset()
   {
      string uniqueAchievedIdBronze = string.Format("{0}{1}", AchievementUniqueId, BronzeTier.Index);
      string uniqueAchievedIdSilver = string.Format("{0}{1}", AchievementUniqueId, SilverTier.Index);
      string uniqueAchievedIdGold = string.Format("{0}{1}", AchievementUniqueId, GoldTier.Index);

      GameplayManager.GetPlayerPersistenceStats().SetAchievementAchieved(uniqueAchievedIdBronze, false);
      GameplayManager.GetPlayerPersistenceStats().SetAchievementAchieved(uniqueAchievedIdSilver, false);
      GameplayManager.GetPlayerPersistenceStats().SetAchievementAchieved(uniqueAchievedIdGold, false);

      BronzeTier.Condition.Debug_ResetProgress();
      SilverTier.Condition.Debug_ResetProgress();
      GoldTier.Condition.Debug_ResetProgress();

      BronzeTier.ResetIsAchieved();
      SilverTier.ResetIsAchieved();
      GoldTier.ResetIsAchieved();

      CurrentTierIndex = 0;
   }

   /// <summary>
   /// IsAchieved is not set here directly. A later RefreshIsAchieved sees both persistence and the
   /// condition as true. CurrentTierIndex becomes 3.
   /// </summary>
   public void ForceUnlockAllTiers()
   {
      string uniqueAchievedIdBronze = string.Format("{0}{1}", AchievementUniqueId, BronzeTier.Index);
      string uniqueAchievedIdSilver = string.Format("{0}{1}", AchievementUniqueId, SilverTier.Index);
      string uniqueAchievedIdGold = string.Format("{0}{1}", AchievementUniqueId, GoldTier.Index);

      GameplayManager.GetPlayerPersistenceStats().SetAchievementAchieved(uniqueAchievedIdBronze, true);
      GameplayManager.GetPlayerPersistenceStats().SetAchievementAchieved(uniqueAchievedIdSilver, true);
      GameplayManager.GetPlayerPersistenceStats().SetAchievementAchieved(uniqueAchievedIdGold, true);

      BronzeTier.Condition.Debug_SetProgressToFulfilled();
      SilverTier.Condition.Debug_SetProgressToFulfilled();
      GoldTier.Condition.Debug_SetProgressToFulfilled();

      CurrentTierIndex = GoldTier.Index;
   }

   public Tier GetCurrentTier()
   {
      return GetTier(CurrentTierIndex);
   }

   public Tier GetNextTier()
   {
      // At Gold (3) the next index is 4, which GetTier maps to null.
      int nextTierIndex = CurrentTierIndex + 1;
      return GetTier(nextTierIndex);
   }

   public Tier GetTier(int index)
   {
      return index switch
      {
         1 => BronzeTier,
         2 => SilverTier,
         3 => GoldTier,
         0 => NoTier,
         _ => null
      };
   }

   /// <summary>
   /// Compares references, so NoTier or a tier of another achievement gives null.
   /// </summary>
   public string GetTierName(Tier tier)
   {
      if (tier == GoldTier)
         return GetTierName(3);

      if (tier == SilverTier)
         return GetTierName(2);

      if (tier == BronzeTier)
         return GetTierName(1);

      return null;
   }
}
