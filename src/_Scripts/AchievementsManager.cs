/*
 * Tracks tiered achievements during a run, keeps them in local persistence and Steam user stats,
 * and shows a popup when a tier is reached. Awake initializes every AchievementData once, and
 * InitializeRun subscribes OnAchievementAchieved to each achievement for the run. When a tier
 * fires, that callback updates the tier index, grants the reward, records the unlock and queues
 * popup text. It then registers with PopupDisplayOrchestrator, which later calls StartPopupDisplay
 * or RefreshPopupDisplay to spawn the popups. Loading merges local flags with Steam flags, and
 * saving writes locally first and then to Steam.
 */
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using Steamworks;
using UnityEngine;

/// <summary>
/// Pairs an achievement with the specific tier that was reached, so a run summary can tell bronze,
/// silver and gold unlocks of the same achievement apart.
/// </summary>
public struct UnlockedAchievement
{
    public AchievementData Data;
    public AchievementData.Tier Tier;

    public UnlockedAchievement(AchievementData data, AchievementData.Tier tier)
    {
        Data = data;
        Tier = tier;
    }
}

public class AchievementsManager : MonoBehaviour, IPopupDisplay
{
    /// <summary>
    /// Popups now on screen. When RemovePopup empties this set, the orchestrator is told this
    /// display has finished.
    /// </summary>
    private readonly HashSet<AchievementTriggerItem> _currentlyShownPopups = new HashSet<AchievementTriggerItem>();
    /// <summary>
    /// Popup texts waiting to be spawned. EnqueueAchievementPopup fills the queue and
    /// ShowAllQueuedPopups drains it completely.
    /// </summary>
    private readonly Queue<(string name, string description)> _queuedPopups = new Queue<(string, string)>();
    [SerializeField] private AchievementTriggerItem _achievementTriggerItemPrefab;

    public Transform achievementTriggerContent;

    [Space(10)]
    public AchievementsScreenManager achievementScreenManagerInstance;

    /// <summary>
    /// Null until the first InitializeRun. InitializeRun must run before any achievement callback,
    /// because the callback adds to this list.
    /// </summary>
    public List<UnlockedAchievement> UnlockedAchievementsDuringRun { get; private set; }

    public void InitializeRun()
    {
        // The list is created before the callbacks are subscribed, so an unlock fired during
        // subscription already has somewhere to be recorded.
        UnlockedAchievementsDuringRun = new List<UnlockedAchievement>();

        foreach (var achievement in AchievementDataContainer.AllData)
            achievement.InitializeInRun(OnAchievementAchieved);
    }

    /// <summary>
    /// Unsubscribes each achievement from the run. The unlocked list is kept, so it can still be
    /// read once the run has ended.
    /// </summary>
    public void DeinitializeRun()
    {
        foreach (var achievement in AchievementDataContainer.AllData)
            achievement.DeinitializeInRun();
    }

    /// <summary>
    /// ReconcileTier runs first, so CurrentTierIndex already reflects the new tier. The reward and
    /// the record follow, and the popup comes last. The popup title is the localized name followed
    /// by the localized tier name in brackets, so name A with tier B reads "A (B)".
    /// </summary>
    private void OnAchievementAchieved(AchievementData achievementData, AchievementData.Tier tier)
    {
        ReconcileTier(achievementData);
        ApplyRewards(tier.Reward, tier.isItemReward, tier.itemReward);
        UnlockedAchievementsDuringRun.Add(new UnlockedAchievement(achievementData, tier));

        // show UI
        var achievementName = achievementData.AchievementName.Localize();
        var tierName = achievementData.GetTierName(tier).Localize();
        var description = tier.Condition.GetDescription();

        EnqueueAchievementPopup(achievementName + " (" + tierName + ")", description);
    }

    public void Awake() {
        foreach (var achievement in AchievementDataContainer.AllData)
            achievement.Initialize();
    }

    /// <summary>
    /// Every call registers this manager with the orchestrator again. A single display pass drains
    /// every queued entry, so one pass can show several unlocks at once.
    /// </summary>
    private void EnqueueAchievementPopup(string achievementName, string description) {
        _queuedPopups.Enqueue((achievementName, description));
        PopupDisplayOrchestrator.EnqueuePopup(this);
    }

    public void StartPopupDisplay() => ShowAllQueuedPopups();

    /// <summary>
    /// Refresh also drains the whole queue, so texts queued while popups are already showing appear
    /// as soon as the orchestrator refreshes.
    /// </summary>
    public void RefreshPopupDisplay() => ShowAllQueuedPopups();

    private void ShowAllQueuedPopups() {
        while (_queuedPopups.TryDequeue(out var achievementPopup)) {
            var achievementName = achievementPopup.name;
            var description = achievementPopup.description;

            // Spawns one prefab per queued entry under achievementTriggerContent. The entry passes
            // this manager to the popup, which lets RemovePopup be called back later.
            var popupInst = Instantiate(_achievementTriggerItemPrefab, achievementTriggerContent);
            popupInst.Initialize(this, achievementName, description);
            _currentlyShownPopups.Add(popupInst);

            // The sound is skipped when no AudioManager exists, but the popup is still shown.
            if (AudioManager.Services != null) {
                AudioManager.Services.PlaySfx("Achievement", AudioManager.Services.UISoundEffectsList, null, default);
            }
        }
    }

    /// <summary>
    /// Once the last visible popup is removed, the orchestrator is notified. Removing an item that
    /// is not in the set leaves the count unchanged.
    /// </summary>
    public void RemovePopup(AchievementTriggerItem achievementPopup) {
        _currentlyShownPopups.Remove(achievementPopup);

        if (_currentlyShownPopups.Count == 0)
            PopupDisplayOrchestrator.OnPopupDisplayFinished();
    }

    /// <summary>
    /// A voice line plays only when the item name is null, empty or whitespace. An item reward
    /// changes state only when the name is "Coffin", which adds one to the persistent coffin total.
    /// A coin reward goes to GameplayManager when it exists; otherwise it is added to the run's
    /// coinsEarned. For example, reward 50 with no GameplayManager raises coinsEarned by 50.
    /// </summary>
    private void ApplyRewards(int reward, bool isItemReward, string itemRewardName) {
        if (string.IsNullOrWhiteSpace(itemRewardName)) {
            VoiceOverManager.Services.PlayRandomVoiceFromCategory(VoiceOverManager.CATEGORY.UNLOCK, out var voiceClip);
        }

        if (isItemReward) {
            if (itemRewardName == "Coffin") {
                GameplayManager.GetPlayerPersistenceStats().coffinsTotal++;
            }
        } else {
            if (GameplayManager.Services != null) {
                GameplayManager.Services.AddCoins(reward);
            } else {
                CurrentRunTransientData.Get().coinsEarned += reward;
            }
        }
    }

    public void LoadAchievements()
    {
        // Local data is loaded first to set the baseline. Steam flags are then ORed in, so a tier
        // achieved in either source stays achieved.
        LoadAchievements_Offline();
        if (SteamManager.Initialized)
            LoadAchievements_Online();
    }

    private void LoadAchievements_Offline() {
        foreach (AchievementData achievementData in AchievementDataContainer.AllData) {
            achievementData.RefreshIsAchieved();
            ReconcileTier(achievementData);
        }
    }

    private void LoadAchievements_Online() {
        // Achievements are read only when the stats request succeeds. Otherwise the local flags
        // stand unchanged.
        if (SteamUserStats.RequestCurrentStats())
            foreach (AchievementData achievementData in AchievementDataContainer.AllData)
                TryLoadOnlineAchievement(achievementData);
    }

    /// <summary>
    /// On Steam each tier is a separate achievement: the unique id plus "1", "2" or "3" for bronze,
    /// silver and gold. If any of the three reads fails, the method returns false before changing
    /// anything.
    /// </summary>
    private bool TryLoadOnlineAchievement(AchievementData ad) {
        if (!SteamUserStats.GetAchievement(ad.AchievementUniqueId + "1", out var islvl1Unlocked))
            return false;
        if (!SteamUserStats.GetAchievement(ad.AchievementUniqueId + "2", out var islvl2Unlocked))
            return false;
        if (!SteamUserStats.GetAchievement(ad.AchievementUniqueId + "3", out var islvl3Unlocked))
            return false;
        ad.BronzeTier.IsAchieved = ad.BronzeTier.IsAchieved || islvl1Unlocked;
        ad.SilverTier.IsAchieved = ad.SilverTier.IsAchieved || islvl2Unlocked;
        ad.GoldTier.IsAchieved = ad.GoldTier.IsAchieved || islvl3Unlocked;
        ReconcileTier(ad);
        return true;
    }

    /// <summary>
    /// The local save always happens. The Steam save happens only in a release build with Steam
    /// initialized.
    /// </summary>
    public void TrySaveAchievements()
    {
        SaveAchievements_Offline();
        TrySaveAchievements_Online();
    }

    private void SaveAchievements_Offline()
    {
        foreach (var achievement in AchievementDataContainer.AllData)
            achievement.SaveIntoPersistence();
    }

    public void TrySaveAchievements_Online()
    {
        if (!CalveDex.Services.Game.Services.IsReleaseBuild)
            return;
        if (!SteamManager.Initialized)
            return;        
        SaveAchievementsOnline();
    }


    private void SaveAchievementsOnline()
    {
        foreach (AchievementData achievementData in AchievementDataContainer.AllData)
            TrySaveOnlineAchievements(achievementData);

        // StoreStats runs once after every achievement has been set, and it runs even when some
        // TrySaveOnlineAchievements calls returned false.
        SteamUserStats.StoreStats();
    }

    /// <summary>
    /// Marks all three tiers of every achievement and sets each index to 3. Nothing is saved here.
    /// </summary>
    public void ForceUnlockAllAchievements()
    {
        foreach (var achievementData in AchievementDataContainer.AllData)
        {
            achievementData.BronzeTier.IsAchieved = true;
            achievementData.SilverTier.IsAchieved = true;
            achievementData.GoldTier.IsAchieved = true;
            ReconcileTier(achievementData);
        }
    }

    public void ForceUnlockAchievement(AchievementData achievementData)
    {
        // An index of 3 means gold is already reached, so there is no further tier to mark.
        if (achievementData.CurrentTierIndex >= 3)
            return;

        var nextTier = achievementData.GetNextTier();
        if (nextTier != null)
            nextTier.IsAchieved = true;
    }

    /// <summary>
    /// When IsSetStat is on, the bronze condition's progress is first pushed as a Steam stat. Each
    /// achieved tier is then set in bronze, silver, gold order. The first failing call returns
    /// false and skips the remaining tiers.
    /// </summary>
    private bool TrySaveOnlineAchievements(AchievementData achievementData)
    {
        AchievementDataSteamInfo steamInfo = achievementData.SteamInfo;

        if (steamInfo.IsSetStat)
        {
            int progress = achievementData.BronzeTier.Condition.GetProgressAsInteger();
            SteamUserStats.SetStat(steamInfo.StatId, progress);
        }

        if (achievementData.BronzeTier.IsAchieved && !SteamUserStats.SetAchievement(achievementData.AchievementUniqueId + "1"))
            return false;
        if (achievementData.SilverTier.IsAchieved && !SteamUserStats.SetAchievement(achievementData.AchievementUniqueId + "2"))
            return false;
        if (achievementData.GoldTier.IsAchieved && !SteamUserStats.SetAchievement(achievementData.AchievementUniqueId + "3"))
            return false;

        return true;
    }

    /// <summary>
    /// Resets each achievement and reconciles its index, then deletes its progress key and its
    /// three tier-triggered keys from PlayerPrefs. If Steam is initialized, all Steam stats and
    /// achievements are reset and stored as well.
    /// </summary>
    public void DeleteAchievementData()
    {
        PlayerPrefs.DeleteKey("achivement_version");

        foreach (AchievementData achievementData in AchievementDataContainer.AllData)
        {
            achievementData.Reset();
            ReconcileTier(achievementData);

            PlayerPrefs.DeleteKey(achievementData.AchievementUniqueId + "_Progress");
            PlayerPrefs.DeleteKey(achievementData.AchievementUniqueId + "_BronzeTriggered");
            PlayerPrefs.DeleteKey(achievementData.AchievementUniqueId + "_SilverTriggered");
            PlayerPrefs.DeleteKey(achievementData.AchievementUniqueId + "_GoldTriggered");
        }

        if (SteamManager.Initialized)
        {
            SteamUserStats.ResetAllStats(true);
            SteamUserStats.StoreStats();
        }
    }

    public AchievementData GetAchievementData(string globalKey) {
        // A linear search by unique id that returns null when no id matches.
        return AchievementDataContainer.AllData.FirstOrDefault(ad => ad.AchievementUniqueId == globalKey);
    }

    /// <summary>
    /// The highest achieved tier wins, whatever the lower tiers say. For example, bronze and gold
    /// achieved with silver not achieved gives 3.
    /// </summary>
    private void ReconcileTier(AchievementData data)
    {
        if (data.GoldTier.IsAchieved)
            data.CurrentTierIndex = 3;
        else if (data.SilverTier.IsAchieved)
            data.CurrentTierIndex = 2;
        else if (data.BronzeTier.IsAchieved)
            data.CurrentTierIndex = 1;
        else
            data.CurrentTierIndex = 0;
    }

    private static AchievementsManager _instance;
    public static AchievementsManager Services {
        get {
            // Cached after the first lookup. Unity's null check also makes a destroyed instance be
            // looked up again.
            if (_instance == null) _instance = CalveDex.Services.Game.Services.Get<AchievementsManager>();
            return _instance;
        }
    }
}
