/// <summary>
/// A debug panel button that unlocks every tier of its achievement.
/// </summary>
public class DebugAchievementButton : DebugButton
{
    public void Initialize(AchievementData achievementData)
    {
        Initialize(achievementData.ForceUnlockAllTiers, achievementData.AchievementName);
    }
}
