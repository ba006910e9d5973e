// Stand-in for Steamworks.NET (namespace Steamworks) and its sample SteamManager: Steam is not running here, so SteamAPI.Init fails and every call answers as an uninitialized client does (false, invalid, zero; callbacks never fire).
using System;
using UnityEngine;
using Steamworks;

namespace Steamworks
{
    public enum EResult { k_EResultNone = 0, k_EResultOK = 1, k_EResultFail = 2, k_EResultNoConnection = 3 }

    public enum ELeaderboardSortMethod { k_ELeaderboardSortMethodNone, k_ELeaderboardSortMethodAscending, k_ELeaderboardSortMethodDescending }

    public enum ELeaderboardDisplayType { k_ELeaderboardDisplayTypeNone, k_ELeaderboardDisplayTypeNumeric, k_ELeaderboardDisplayTypeTimeSeconds, k_ELeaderboardDisplayTypeTimeMilliSeconds }

    public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodNone, k_ELeaderboardUploadScoreMethodKeepBest, k_ELeaderboardUploadScoreMethodForceUpdate }

    [Serializable]
    public struct CSteamID : IEquatable<CSteamID>
    {
        public static readonly CSteamID Nil = new CSteamID();
        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID) { m_SteamID = ulSteamID; }

        /// <summary>
        /// Only tests for a non-zero ID. Steamworks.NET's IsValid also checks the account type,
        /// universe and instance bits, so a non-zero ID it would reject can pass here.
        /// </summary>
        public bool IsValid() => m_SteamID != 0;
        public bool Equals(CSteamID other) => m_SteamID == other.m_SteamID;
        public override bool Equals(object other) => other is CSteamID id && Equals(id);
        public override int GetHashCode() => m_SteamID.GetHashCode();
        public override string ToString() => m_SteamID.ToString();
        public static bool operator ==(CSteamID x, CSteamID y) => x.m_SteamID == y.m_SteamID;
        public static bool operator !=(CSteamID x, CSteamID y) => !(x == y);
        public static explicit operator ulong(CSteamID id) => id.m_SteamID;
        public static explicit operator CSteamID(ulong value) => new CSteamID(value);
    }

    [Serializable]
    public struct AppId_t : IEquatable<AppId_t>
    {
        public static readonly AppId_t Invalid = new AppId_t(0);
        public uint m_AppId;

        public AppId_t(uint value) { m_AppId = value; }

        public bool Equals(AppId_t other) => m_AppId == other.m_AppId;
        public override bool Equals(object other) => other is AppId_t id && Equals(id);
        public override int GetHashCode() => m_AppId.GetHashCode();
        public override string ToString() => m_AppId.ToString();
        public static bool operator ==(AppId_t x, AppId_t y) => x.m_AppId == y.m_AppId;
        public static bool operator !=(AppId_t x, AppId_t y) => !(x == y);
        public static explicit operator uint(AppId_t id) => id.m_AppId;
        public static explicit operator AppId_t(uint value) => new AppId_t(value);
    }

    [Serializable]
    public struct SteamLeaderboard_t : IEquatable<SteamLeaderboard_t>
    {
        public ulong m_SteamLeaderboard;

        public SteamLeaderboard_t(ulong value) { m_SteamLeaderboard = value; }

        public bool Equals(SteamLeaderboard_t other) => m_SteamLeaderboard == other.m_SteamLeaderboard;
        public override bool Equals(object other) => other is SteamLeaderboard_t id && Equals(id);
        public override int GetHashCode() => m_SteamLeaderboard.GetHashCode();
        public override string ToString() => m_SteamLeaderboard.ToString();
        public static bool operator ==(SteamLeaderboard_t x, SteamLeaderboard_t y) => x.m_SteamLeaderboard == y.m_SteamLeaderboard;
        public static bool operator !=(SteamLeaderboard_t x, SteamLeaderboard_t y) => !(x == y);
    }

    [Serializable]
    public struct SteamAPICall_t : IEquatable<SteamAPICall_t>
    {
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }

        public bool Equals(SteamAPICall_t other) => m_SteamAPICall == other.m_SteamAPICall;
        public override bool Equals(object other) => other is SteamAPICall_t id && Equals(id);
        public override int GetHashCode() => m_SteamAPICall.GetHashCode();
        public override string ToString() => m_SteamAPICall.ToString();
        public static bool operator ==(SteamAPICall_t x, SteamAPICall_t y) => x.m_SteamAPICall == y.m_SteamAPICall;
        public static bool operator !=(SteamAPICall_t x, SteamAPICall_t y) => !(x == y);
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
        public CSteamID m_steamIDUser;
    }

    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public struct LeaderboardScoreUploaded_t
    {
        public byte m_bSuccess;
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public int m_nScore;
        public byte m_bScoreChanged;
        public int m_nGlobalRankNew;
        public int m_nGlobalRankPrevious;
    }

    public static class SteamAPI
    {
        /// <summary>Fails: no Steam client is running.</summary>
        public static bool Init() => false;
        /// <summary>
        /// Always false here, so SteamManager.Awake goes on to Init. The real call can return true,
        /// which asks the game to quit so that Steam relaunches it.
        /// </summary>
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID) => false;
        public static bool IsSteamRunning() => false;
        public static void RunCallbacks() { }
        public static void Shutdown() { }
    }

    /// <summary>
    /// These methods answer as if Steam were off: Nil, false, zeroed outputs or an Invalid call
    /// handle. Steamworks.NET's SteamUser and SteamUserStats methods instead throw
    /// InvalidOperationException when they are called before a successful SteamAPI.Init.
    /// </summary>
    public static class SteamUser
    {
        public static CSteamID GetSteamID() => CSteamID.Nil;
        public static bool BLoggedOn() => false;
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats() => false;
        public static bool GetStat(string pchName, out int pData) { pData = 0; return false; }
        public static bool GetStat(string pchName, out float pData) { pData = 0f; return false; }
        public static bool SetStat(string pchName, int nData) => false;
        public static bool SetStat(string pchName, float fData) => false;
        public static bool GetAchievement(string pchName, out bool pbAchieved) { pbAchieved = false; return false; }
        public static bool SetAchievement(string pchName) => false;
        public static bool ClearAchievement(string pchName) => false;
        public static bool StoreStats() => false;
        public static bool ResetAllStats(bool bAchievementsToo) => false;
        /// <summary>
        /// Returns the Invalid handle, so a CallResult set with it reports IsActive false at once.
        /// </summary>
        public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType) => SteamAPICall_t.Invalid;
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName) => SteamAPICall_t.Invalid;
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount) => SteamAPICall_t.Invalid;
        public static string GetLeaderboardName(SteamLeaderboard_t hSteamLeaderboard) => "";
    }

    /// <summary>A Steam callback registration; with no Steam client it never fires.</summary>
    public sealed class Callback<T> : IDisposable where T : struct
    {
        public delegate void DispatchDelegate(T param);

        DispatchDelegate m_Func;

        public Callback(DispatchDelegate func) { m_Func = func; }

        public static Callback<T> Create(DispatchDelegate func) => new Callback<T>(func);
        public void Register(DispatchDelegate func) => m_Func = func;
        public void Unregister() => m_Func = null;
        public void Dispose() => m_Func = null;
    }

    /// <summary>The answer to an asynchronous Steam call; an invalid call never completes.</summary>
    public sealed class CallResult<T> : IDisposable where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        APIDispatchDelegate m_Func;
        SteamAPICall_t m_hAPICall = SteamAPICall_t.Invalid;

        public CallResult(APIDispatchDelegate func = null) { m_Func = func; }

        public static CallResult<T> Create(APIDispatchDelegate func = null) => new CallResult<T>(func);

        /// <summary>
        /// Set only stores the handle and the delegate. In Steamworks.NET, SteamAPI.RunCallbacks
        /// later delivers the result to the delegate; here nothing ever invokes it, even for a
        /// valid handle.
        /// </summary>
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null) m_Func = func;
            m_hAPICall = hAPICall;
        }

        public bool IsActive() => m_hAPICall != SteamAPICall_t.Invalid;
        public void Cancel() => m_hAPICall = SteamAPICall_t.Invalid;
        public void Dispose() { Cancel(); m_Func = null; }
    }
}

/// <summary>The Steamworks.NET sample bootstrap: one DontDestroyOnLoad object that initializes the Steam API (which fails here).</summary>
[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
    protected static bool s_EverInitialized;
    protected static SteamManager s_instance;
    protected bool m_bInitialized;

    static SteamManager()
    {
        // The host's reset clears these statics, so a later session can create and initialize a
        // SteamManager again. In the sample they persist for the whole process, and a second Init
        // throws.
        Runtime.s_ResetHandlers.Add(() => { s_instance = null; s_EverInitialized = false; });
    }

    /// <summary>As in the sample, reading it makes the SteamManager object when there is none.</summary>
    protected static SteamManager Instance => s_instance == null ? new GameObject("SteamManager").AddComponent<SteamManager>() : s_instance;

    public static bool Initialized => Instance.m_bInitialized;

    protected virtual void Awake()
    {
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;

        if (s_EverInitialized) throw new Exception("Tried to Initialize the SteamAPI twice in one session!");

        DontDestroyOnLoad(gameObject);

        if (SteamAPI.RestartAppIfNecessary(AppId_t.Invalid))
        {
            Application.Quit();
            return;
        }

        m_bInitialized = SteamAPI.Init();
        if (!m_bInitialized)
        {
            Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Steam is not running here, so the game runs without Steam.", this);
            return;
        }
        s_EverInitialized = true;
    }

    protected virtual void OnEnable()
    {
        if (s_instance == null) s_instance = this;
    }

    protected virtual void OnDestroy()
    {
        if (s_instance != this) return;
        s_instance = null;
        if (!m_bInitialized) return;
        SteamAPI.Shutdown();
    }

    protected virtual void Update()
    {
        if (!m_bInitialized) return;
        SteamAPI.RunCallbacks();
    }
}
