// Stand-in for the Muxy Gateway SDK (namespace MuxyGateway; Muxy.GameLink.Generated only so its import compiles): a local SDK with no Muxy server behind it, which the host can play a viewer's part against (StandIn.MuxyViewer).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using MuxyGateway;

namespace MuxyGateway
{
    public enum ActionCategory { Neutral, Positive, Negative }

    public enum ActionState { Enabled, Disabled }

    public class Action
    {
        public const int InfiniteCount = 0xFFFF;

        public string ID;
        public ActionCategory Category;
        public ActionState State;
        public int Impact;
        public string Name;
        public string Description;
        public string Icon;
        public int Count;

        internal Action Copy() => (Action)MemberwiseClone();
    }

    public class ActionUsed
    {
        public string TransactionID;
        public string ActionID;
        public int Cost;
        public string UserID;
        public string Username;
    }

    public class GameText
    {
        public string Label;
        public string Value;
        public string Icon;

        internal GameText Copy() => (GameText)MemberwiseClone();
    }

    public class GameMetadata
    {
        public string Name;
        public string Logo;
        public string Theme;
    }

    public class AuthenticationResponse
    {
        public string JWT;
        public string RefreshToken;
        public string TwitchName;
        public bool HasError;
        public string Error;
    }

    /// <summary>
    /// The game's link to Muxy. There is no Muxy server here: the websocket opens only when the host has made the local
    /// stand-in accept a PIN (StandIn.MuxyViewer.AcceptPin); otherwise every authentication answers with an error.
    /// Answers and viewers' actions reach the game's callbacks from Update(), as the real SDK hands them over.
    /// </summary>
    public class SDK
    {
        public delegate void OnAuthenticateDelegate(AuthenticationResponse Response);
        public delegate void OnActionUsedDelegate(ActionUsed Used);

        internal static readonly List<SDK> s_Live = new List<SDK>();

        readonly string m_GameID;
        readonly Queue<System.Action> m_Pending = new Queue<System.Action>();
        OnActionUsedDelegate m_OnActionUsed;
        internal Action[] m_Actions = Array.Empty<Action>();

        public SDK(string GameID)
        {
            m_GameID = GameID;
        }

        public bool IsAuthenticated { get; private set; }
        public bool IsWebSocketOpen { get; private set; }
        internal bool HasActionListener => m_OnActionUsed != null;

        public Task RunInProduction() => Run();
        public Task RunInSandbox() => Run();

        Task Run()
        {
            if (!IsWebSocketOpen && StandIn.MuxyViewer.ServerUp)
            {
                IsWebSocketOpen = true;
                if (!s_Live.Contains(this)) s_Live.Add(this);
            }
            return Task.CompletedTask;
        }

        public void StopWebsocketTransport()
        {
            IsWebSocketOpen = false;
            IsAuthenticated = false;
            s_Live.Remove(this);
        }

        public void AuthenticateWithPIN(string PIN, OnAuthenticateDelegate Callback)
        {
            Authenticate(StandIn.MuxyViewer.IsAcceptedPin(PIN), PIN, Callback);
        }

        public void AuthenticateWithRefreshToken(string RefreshToken, OnAuthenticateDelegate Callback)
        {
            string pin = StandIn.MuxyViewer.PinOfToken(RefreshToken);
            Authenticate(pin != null, pin, Callback);
        }

        void Authenticate(bool valid, string pin, OnAuthenticateDelegate callback)
        {
            AuthenticationResponse response;
            if (!IsWebSocketOpen) response = new AuthenticationResponse { HasError = true, Error = "No connection to Muxy: there is no Muxy server here." };
            else if (!valid) response = new AuthenticationResponse { HasError = true, Error = "Invalid PIN or refresh token." };
            else response = new AuthenticationResponse { JWT = "standin-jwt", RefreshToken = StandIn.MuxyViewer.TokenOfPin(pin), TwitchName = "streamer" };
            m_Pending.Enqueue(() =>
            {
                IsAuthenticated = !response.HasError && IsWebSocketOpen;
                callback?.Invoke(response);
            });
        }

        public void Deauthenticate()
        {
            m_OnActionUsed = null;
            StopWebsocketTransport();
        }

        public void Update()
        {
            int n = m_Pending.Count;
            for (int i = 0; i < n && m_Pending.Count > 0; i++) m_Pending.Dequeue()();
        }

        public void OnActionUsed(OnActionUsedDelegate Callback) => m_OnActionUsed = Callback;

        internal void QueueActionUsed(ActionUsed used) => m_Pending.Enqueue(() =>
        {
            if (IsAuthenticated) m_OnActionUsed?.Invoke(used);
        });

        public void SetActions(Action[] Actions)
        {
            m_Actions = (Actions ?? Array.Empty<Action>()).Where(a => a != null).Select(a => a.Copy()).ToArray();
            StandIn.MuxyViewer.s_Actions = m_Actions;
        }

        public void SetGameTexts(GameText[] Texts)
        {
            StandIn.MuxyViewer.s_GameTexts = (Texts ?? Array.Empty<GameText>()).Where(t => t != null).Select(t => t.Copy()).ToArray();
        }

        public void SetGameMetadata(GameMetadata Meta)
        {
            StandIn.MuxyViewer.s_Metadata = Meta == null ? null : new GameMetadata { Name = Meta.Name, Logo = Meta.Logo, Theme = Meta.Theme };
        }

        public void AcceptAction(ActionUsed Used, string Description = "") => StandIn.MuxyViewer.s_Accepted.Add((Used, Description));

        public void RefundAction(ActionUsed Used, string Description = "") => StandIn.MuxyViewer.s_Refunded.Add((Used, Description));

        /// <summary>The texture as a data URL of its PNG bytes.</summary>
        public static string ConvertTextureToImage(Texture2D Texture)
            => Texture == null ? "" : "data:image/png;base64," + Convert.ToBase64String(Texture.EncodeToPNG());
    }
}

namespace Muxy.GameLink.Generated
{
    /// <summary>Which Muxy environment a connection goes to.</summary>
    public enum Stage { Production, Sandbox }
}

namespace StandIn
{
    /// <summary>The host's side of Muxy: a local server that can accept PINs, and viewers who use the game's actions.</summary>
    public static class MuxyViewer
    {
        static readonly HashSet<string> s_Pins = new HashSet<string>();
        static int s_Transactions;
        internal static MuxyGateway.Action[] s_Actions = Array.Empty<MuxyGateway.Action>();
        internal static GameText[] s_GameTexts = Array.Empty<GameText>();
        internal static GameMetadata s_Metadata;
        internal static readonly List<(ActionUsed Used, string Description)> s_Accepted = new List<(ActionUsed, string)>();
        internal static readonly List<(ActionUsed Used, string Description)> s_Refunded = new List<(ActionUsed, string)>();

        static MuxyViewer()
        {
            UnityEngine.Runtime.s_ResetHandlers.Add(() =>
            {
                s_Pins.Clear();
                s_Transactions = 0;
                s_Actions = Array.Empty<MuxyGateway.Action>();
                s_GameTexts = Array.Empty<GameText>();
                s_Metadata = null;
                s_Accepted.Clear();
                s_Refunded.Clear();
                SDK.s_Live.Clear();
            });
        }

        /// <summary>Starts the local Muxy server (if not yet) and makes it accept this PIN, as if the streamer had got it from the Muxy extension.</summary>
        public static void AcceptPin(string pin) => s_Pins.Add(pin);

        internal static bool ServerUp => s_Pins.Count > 0;
        internal static bool IsAcceptedPin(string pin) => pin != null && s_Pins.Contains(pin);
        internal static string TokenOfPin(string pin) => "standin-refresh-" + pin;
        internal static string PinOfToken(string token)
        {
            const string prefix = "standin-refresh-";
            if (token == null || !token.StartsWith(prefix)) return null;
            string pin = token.Substring(prefix.Length);
            return s_Pins.Contains(pin) ? pin : null;
        }

        /// <summary>
        /// A viewer uses an action: queued for the next SDK.Update() of the authenticated SDK that listens for actions and has set
        /// an enabled action with this ID. False when there is none.
        /// </summary>
        public static bool UseAction(string actionId, string username)
        {
            for (int i = SDK.s_Live.Count - 1; i >= 0; i--)
            {
                SDK sdk = SDK.s_Live[i];
                if (!sdk.IsAuthenticated || !sdk.HasActionListener) continue;
                if (!sdk.m_Actions.Any(a => a.ID == actionId && a.State == ActionState.Enabled)) continue;
                s_Transactions++;
                sdk.QueueActionUsed(new ActionUsed
                {
                    TransactionID = "tx-" + s_Transactions,
                    ActionID = actionId,
                    UserID = "user-" + username,
                    Username = username,
                });
                return true;
            }
            return false;
        }

        /// <summary>The actions of the last SetActions call (as they were sent).</summary>
        public static IReadOnlyList<MuxyGateway.Action> Actions => s_Actions;

        /// <summary>The texts of the last SetGameTexts call.</summary>
        public static IReadOnlyList<GameText> GameTexts => s_GameTexts;

        /// <summary>The metadata of the last SetGameMetadata call, or null.</summary>
        public static GameMetadata Metadata => s_Metadata;

        /// <summary>Actions the game accepted, with its description, in order.</summary>
        public static IReadOnlyList<(ActionUsed Used, string Description)> Accepted => s_Accepted;

        /// <summary>Actions the game refunded, with its description, in order.</summary>
        public static IReadOnlyList<(ActionUsed Used, string Description)> Refunded => s_Refunded;
    }
}
