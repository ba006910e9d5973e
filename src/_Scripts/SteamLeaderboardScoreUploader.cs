/*
 * Each leaderboard is paired with a function that reads its score from the persistent stats, and
 * LeaderboardScore turns that into a ScoreUploadSettings with the name, the current value and the
 * sort, display and upload methods. UploadScore first looks up the board's handle in a cache. On a
 * miss it asks Steam to find or create the board, and when that asynchronous call returns it
 * caches the handle and then uploads. Each Steam call result stays in a list from its creation
 * until its callback runs, and the surviving singleton disposes whatever is still waiting when it
 * is destroyed.
 */
using System;
using System.Collections.Generic;
using CalveDex.Managers;
using Steamworks;
using UnityEngine;

/// <summary>
/// Uploads the player's records from the persistent progression stats to the game's Steam leaderboards: the coins spent,
/// after each shop purchase (ShopUIManager) and at the end of a run (GameplayManager.SetGameStateAsGameOver).
/// Steam keeps the best score of each board. Without an initialized Steam client nothing is uploaded.
/// </summary>
[DisallowMultipleComponent]
public class SteamLeaderboardScoreUploader : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the first instance and cleared in OnDestroy only by that same instance.
    /// </summary>
    public static SteamLeaderboardScoreUploader Instance { get; private set; }

    /// <summary>
    /// Filled after the first successful find, so later uploads to that board skip the find call.
    /// Two uploads sent before the first find returns each issue their own find, and the later
    /// result writes the same key again.
    /// </summary>
    private readonly Dictionary<string, SteamLeaderboard_t> _foundLeaderboards = new Dictionary<string, SteamLeaderboard_t>();
    /// <summary>
    /// Holds each CallResult from creation until its callback runs, so OnDestroy can dispose the
    /// ones still waiting.
    /// </summary>
    private readonly List<IDisposable> _pendingCalls = new List<IDisposable>();

    public LeaderboardScore TotalSpentCoins { get; } =
        new LeaderboardScore("TotalSpentCoins", stats => stats.totalCoinsSpent);

    /// <summary>
    /// The boards TryUploadingAllScores walks; a new LeaderboardScore must be listed here to be
    /// uploaded at the end of a run.
    /// </summary>
    private IEnumerable<LeaderboardScore> AllScores => new[] { TotalSpentCoins };

    private void Awake()
    {
        // A second copy, for example from a reloaded scene, destroys its whole GameObject and
        // keeps the first one.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void OnDestroy()
    {
        // A duplicate destroyed in Awake also reaches this point, and it must not clear the live
        // Instance.
        if (Instance != this)
        {
            return;
        }

        Instance = null;

        // Disposing the waiting call results keeps their callbacks from running on this destroyed
        // component.
        foreach (IDisposable pendingCall in _pendingCalls)
        {
            pendingCall.Dispose();
        }

        _pendingCalls.Clear();
    }

    /// <summary>Uploads every record; called at the end of a run, after the run was added to the persistent stats.</summary>
    public void TryUploadingAllScores()
    {
        foreach (LeaderboardScore score in AllScores)
        {
            UploadScore(score.UploadScoreSettings());
        }
    }

    public void UploadScore(ScoreUploadSettings settings)
    {
        // A score sent before Steam is initialized is dropped, not queued for later.
        if (!SteamManager.Initialized)
        {
            return;
        }

        if (_foundLeaderboards.TryGetValue(settings.LeaderboardName, out SteamLeaderboard_t leaderboard))
        {
            UploadToLeaderboard(leaderboard, settings);
            return;
        }

        // The sort and display types take effect only if Steam has to create the board; an
        // existing board keeps its own.
        SteamAPICall_t findCall = SteamUserStats.FindOrCreateLeaderboard(settings.LeaderboardName, settings.SortMethod, settings.DisplayType);
        CallResult<LeaderboardFindResult_t> findResult = CallResult<LeaderboardFindResult_t>.Create();
        _pendingCalls.Add(findResult);

        findResult.Set(findCall, (result, ioFailure) =>
        {
            // The call removes itself first, so the list holds only calls that are still waiting,
            // whether this one succeeds or fails.
            _pendingCalls.Remove(findResult);

            // Nothing is cached on failure, so the next upload to this board tries the find again.
            if (ioFailure || result.m_bLeaderboardFound == 0)
            {
                Debug.LogWarning($"[Leaderboards] Could not find the leaderboard {settings.LeaderboardName}.");
                return;
            }

            _foundLeaderboards[settings.LeaderboardName] = result.m_hSteamLeaderboard;
            UploadToLeaderboard(result.m_hSteamLeaderboard, settings);
        });
    }

    private void UploadToLeaderboard(SteamLeaderboard_t leaderboard, ScoreUploadSettings settings)
    {
        // The trailing null and 0 mean the upload sends no extra detail values.
        SteamAPICall_t uploadCall = SteamUserStats.UploadLeaderboardScore(leaderboard, settings.UploadScoreMethod, settings.Score, null, 0);
        CallResult<LeaderboardScoreUploaded_t> uploadResult = CallResult<LeaderboardScoreUploaded_t>.Create();
        _pendingCalls.Add(uploadResult);

        uploadResult.Set(uploadCall, (result, ioFailure) =>
        {
            _pendingCalls.Remove(uploadResult);

            // A failed upload is only logged and is not retried.
            if (ioFailure || result.m_bSuccess == 0)
            {
                Debug.LogWarning($"[Leaderboards] Could not upload the score {settings.Score} to {settings.LeaderboardName}.");
                return;
            }

            Debug.Log($"[Leaderboards] {settings.LeaderboardName}: uploaded {result.m_nScore}, global rank {result.m_nGlobalRankNew}.");
        });
    }

    /// <summary>One leaderboard and the persistent stat it ranks.</summary>
    public class LeaderboardScore
    {
        private readonly string _leaderboardName;
        private readonly Func<PlayerPersistentProgressionStats, int> _readScore;

        public LeaderboardScore(string leaderboardName, Func<PlayerPersistentProgressionStats, int> readScore)
        {
            _leaderboardName = leaderboardName;
            _readScore = readScore;
        }

        /// <summary>The upload of the player's current score on this board.</summary>
        public ScoreUploadSettings UploadScoreSettings()
        {
            // The stats are read each time this is called, so the value is taken when the upload
            // is built, not when the board was declared.
            int score = _readScore(GameplayManager.GetPlayerPersistenceStats());

            // With Descending and KeepBest, only a higher score replaces the stored one. For
            // example, a stored 500 stays when 300 is uploaded and becomes 800 when 800 is
            // uploaded.
            return new ScoreUploadSettings(_leaderboardName, score,
                ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending,
                ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric,
                ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest);
        }
    }

    /// <summary>
    /// An immutable bundle of everything UploadScore needs for one upload.
    /// </summary>
    public readonly struct ScoreUploadSettings
    {
        public string LeaderboardName { get; }
        public int Score { get; }
        public ELeaderboardSortMethod SortMethod { get; }
        public ELeaderboardDisplayType DisplayType { get; }
        public ELeaderboardUploadScoreMethod UploadScoreMethod { get; }

        public ScoreUploadSettings(string leaderboardName, int score, ELeaderboardSortMethod sortMethod,
            ELeaderboardDisplayType displayType, ELeaderboardUploadScoreMethod uploadScoreMethod)
        {
            LeaderboardName = leaderboardName;
            Score = score;
            SortMethod = sortMethod;
            DisplayType = displayType;
            UploadScoreMethod = uploadScoreMethod;
        }
    }
}
