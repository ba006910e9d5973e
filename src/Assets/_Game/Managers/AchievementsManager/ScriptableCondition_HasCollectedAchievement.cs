/*
 * Ties this condition to a tier of another achievement. It is fulfilled when that achievement's
 * current tier index reaches _minimumTier. The description, progress and requirement all come from
 * the condition of that tier. The achievement is fetched by unique id from
 * AchievementsManager.Services on every call.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Has Acquired Achievement")]
public class ScriptableCondition_HasCollectedAchievement : ScriptableCondition
{
    [SerializeField] private AchievementData _achievementData;
    /// <summary>
    /// Serves as the threshold for CurrentTierIndex and as the index passed to GetTier.
    /// </summary>
    [SerializeField] private int _minimumTier;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
    }

    public override bool IsFulfilled()
    {
        return GetAchievementData().CurrentTierIndex >= _minimumTier;
    }

    public override string GetDescription()
    {
        return GetAchievementData().GetTier(_minimumTier).Condition.GetDescription();
    }

    public override int GetProgressAsInteger()
    {
        return GetAchievementData().GetTier(_minimumTier).Condition.GetProgressAsInteger();
    }

    public override int GetRequirementAsInteger()
    {
        return GetAchievementData().GetTier(_minimumTier).Condition.GetRequirementAsInteger();
    }

    public override void Debug_ResetProgress()
    {
        GetAchievementData().Reset();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        // Unlocks every tier of the target achievement, not only tiers up to _minimumTier.
        GetAchievementData().ForceUnlockAllTiers();
    }

    AchievementData GetAchievementData()
    {
        // The serialized asset supplies only the id, and the instance returned here is the one
        // that gets queried and changed.
        return AchievementsManager.Services.GetAchievementData(_achievementData.AchievementUniqueId);
    }
}
