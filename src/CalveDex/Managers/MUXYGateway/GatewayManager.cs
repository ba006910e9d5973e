/*
 * Bridges a viewer-interaction gateway SDK into the game. Viewers trigger the six actions declared
 * here, and the action callback spawns pickups or elite enemies, queues enemy-naming requests, and
 * accepts or refunds each use. An SDK instance is created on enable or start and connected through
 * a stored refresh token or a PIN; only after successful authentication are the callback, action
 * list, metadata and status texts pushed to it. Each Update polls the gameplay state, enabling
 * actions only while playing or leveling up and refunding queued name requests at game over, then
 * pumps the SDK. Other systems call in to give enemies viewer names and to refresh the character
 * level shown to viewers.
 */
using System.Collections.Generic;
using CalveDex.Enemies;
using CalveDex.Services.Game;
using CalveDex.Weapons;
using MuxyGateway;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Managers
{
    public class GatewayManager : MonoBehaviour
    {
        #region Singleton
        /// <summary>
        /// Cached instance, filled lazily from the service locator on first access to Services and
        /// reused afterwards.
        /// </summary>
        static GatewayManager _ = null;
        public static GatewayManager Services
        {
            get 
            {
                if (_ == null)
                    _ = CalveDex.Services.Game.Services.Get<GatewayManager>();
                return _;
            }
        }
        #endregion

        /// <summary>
        /// Raised on every authentication response, success or error, before the response is
        /// examined.
        /// </summary>
        public UnityEvent OnAuthAttempt = new UnityEvent();

        /// <summary>
        /// Carries a message naming the viewer and the action, plus a color chosen from the
        /// action's Impact by GetActionImpactColor.
        /// </summary>
        [System.Serializable]
        public class MuxyActionEvent : UnityEvent<string, Color> { }

        public MuxyActionEvent OnAction = new MuxyActionEvent();

        public SDK SDK;

        public string GameID = "your-muxy-game-id";

        public bool Production;

        /// <summary>
        /// All actions start Disabled, and DetectGameStateChange switches them all together. The
        /// action callback reads Impact by index (0 to 5 in this order), so reordering this array
        /// changes the colors shown for each action.
        /// </summary>
        Action[] Actions = new Action[] {
            new Action
            {
                Name = "Spawn EXP Bugs",
                Description = "Spawn some bugs that give the player EXP!",
                Icon = "mdi:bug-report",
                ID = "spawnExpBugs",
                Category = ActionCategory.Positive,
                State = ActionState.Disabled,
                Impact = 1,
                Count = Action.InfiniteCount
            },
            new Action
            {
                Name = "Spawn HP Bug",
                Description = "Spawn a bug that will give the player HP!",
                Icon = "mdi:healing",
                ID = "spawnHpBugs",
                Category = ActionCategory.Positive,
                State = ActionState.Disabled,
                Impact = 2,
                Count = Action.InfiniteCount
            },
            new Action
            {
                Name = "Spawn Random Bug",
                Description = "Spawn a random bug!",
                Icon = "mdi:bug-report",
                ID = "spawnPowerup",
                Category = ActionCategory.Positive,
                State = ActionState.Disabled,
                Impact = 1,
                Count = Action.InfiniteCount
            },
            new Action
            {
                Name = "Spawn Money Bag",
                Description = "Spawn money the player can use in the shop!",
                Icon = "mdi:money",
                ID = "spawnMoney",
                Category = ActionCategory.Positive,
                State = ActionState.Disabled,
                Impact = 2,
                Count = Action.InfiniteCount
            },
            new Action
            {
                Name = "Name an Enemy",
                Description = "Put your name above an enemies head!",
                Icon = "mdi:drive-file-rename-outline",
                ID = "nameEnemy",
                Category = ActionCategory.Neutral,
                State = ActionState.Disabled,
                Impact = 0,
                Count = Action.InfiniteCount
            },
            new Action
            {
                Name = "Spawn Elite Enemy",
                Description = "Spawn an elite enemy that will also have your name above its head!",
                Icon = "mdi:supervisor-account",
                ID = "spawnElite",
                Category = ActionCategory.Negative,
                State = ActionState.Disabled,
                Impact = 3,
                Count = Action.InfiniteCount
            }
        };

        /// <summary>
        /// Built once in SetupCallbacks and stored, so the same delegates can be handed to the SDK
        /// on PIN login, refresh-token login and action registration.
        /// </summary>
        SDK.OnAuthenticateDelegate AuthCB;
        SDK.OnActionUsedDelegate ActionCB;
        
        /// <summary>
        /// Reused buffer, cleared and refilled on each SyncGameTexts call.
        /// </summary>
        List<GameText> GameTextInfo = new List<GameText>();
        /// <summary>
        /// Shown to viewers; it changes only through UpdateCharacterLevel, not by reading gameplay
        /// state.
        /// </summary>
        int CharacterLevel = 1;

        /// <summary>
        /// First-in, first-out queue of naming requests that have been received but not yet
        /// accepted or refunded.
        /// </summary>
        List<ActionUsed> ViewerNameList = new List<ActionUsed>();
        /// <summary>
        /// Last observed state. Starting at GameOver means the first different state reported by
        /// GameplayManager triggers a text sync and an enable or disable pass.
        /// </summary>
        GameplayManager.GameplayState GameplayState = GameplayManager.GameplayState.GameOver;

        /// <summary>
        /// Changes every action's state locally, then pushes the whole array in one SetActions
        /// call.
        /// </summary>
        public void SetAllActionsState(ActionState State)
        {
            foreach (Action action in Actions)
            {
                action.State = State;
            }
            SDK.SetActions(Actions);
        }

        /// <summary>
        /// Tries an off-screen point first (the false argument) and falls back to an on-screen
        /// point; SpawnPos holds the result of whichever call ran last.
        /// </summary>
        bool GetRandomSpawnPoint(out Vector3 SpawnPos)
        {
            // If get an random off-screen spawn point, 
            // or an random on-screen spawn point, return true.
            if (EnemyManager.Services.TryGetRandomSpawnPoint(out SpawnPos, false) 
                || EnemyManager.Services.TryGetRandomSpawnPositionOnScreen(out SpawnPos)){
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps Impact to a message color. For example, the HP bug (Impact 2) gets magenta and the
        /// elite (3) gets cyan, while 0, 1 and any value outside 2 to 5 fall through to white.
        /// </summary>
        Color GetActionImpactColor(int Impact)
        {
            switch (Impact)
            {
                case 2:
                    return Color.magenta;
                case 3:
                    return Color.cyan;
                case 4:
                    return Color.blue;
                case 5:
                    return Color.red;
                default:
                    return Color.white;
            }
        }

        void SetupCallbacks()
        {
            // Dispatches on ActionID; an ID that matches none of the branches is neither accepted
            // nor refunded.
            ActionCB = (ActionUsed Used) =>
            {
                if (Used.ActionID == "spawnExpBugs")
                {
                    // Spawns four bugs, each worth Random.Range(5, 10), which for ints yields 5
                    // through 9.
                    for (int i = 0; i < 4; i++)
                    {
                        if (!GetRandomSpawnPoint(out Vector3 SpawnPos))
                        {
                            // The first failed spawn point refunds and returns, so AcceptAction
                            // and the announcement are skipped.
                            SDK.RefundAction(Used, "Unable to spawn EXP bugs");
                            return;
                        }

                        CollectiblesManager.Services.SpawnExpBug(UnityEngine.Random.Range(5, 10), SpawnPos, false);
                    }
                    SDK.AcceptAction(Used, "Successfully spawned EXP bugs");
                    OnAction.Invoke(Used.Username + " spawned EXP bugs!", GetActionImpactColor(Actions[0].Impact));
                }
                else if (Used.ActionID == "spawnHpBugs")
                {
                    if (!GetRandomSpawnPoint(out Vector3 SpawnPos))
                    {
                        SDK.RefundAction(Used, "Unable to spawn HP bug");
                        return;
                    }

                    CollectiblesManager.Services.SpawnKissingBug(SpawnPos);
                    SDK.AcceptAction(Used, "Successfully spawned a HP bug");
                    OnAction.Invoke(Used.Username + " spawned HP bugs!", GetActionImpactColor(Actions[1].Impact));
                }
                else if (Used.ActionID == "spawnPowerup")
                {
                    if (!GetRandomSpawnPoint(out Vector3 SpawnPos))
                    {
                        SDK.RefundAction(Used, "Unable to spawn powerup");
                        return;
                    }

                    CollectiblesManager.Services.SpawnPowerUps(SpawnPos);
                    SDK.AcceptAction(Used, "Successfully spawned a powerup");
                    OnAction.Invoke(Used.Username + " spawned a random bug!", GetActionImpactColor(Actions[2].Impact));
                }
                else if (Used.ActionID == "spawnMoney")
                {
                    if (!GetRandomSpawnPoint(out Vector3 SpawnPos))
                    {
                        SDK.RefundAction(Used, "Unable to spawn moneybag");
                        return;
                    }

                    CollectiblesManager.Services.SpawnMoneyBags(SpawnPos);
                    SDK.AcceptAction(Used, "Successfully spawned a moneybag");
                    OnAction.Invoke(Used.Username + " spawned a money bag!", GetActionImpactColor(Actions[3].Impact));
                }
                else if (Used.ActionID == "nameEnemy")
                {
                    // Not accepted here. The request waits until ChooseViewerNameForEntity gives
                    // it an enemy, or is refunded when the game reaches GameOver.
                    ViewerNameList.Add(Used);
                }
                else if (Used.ActionID == "spawnElite")
                {
                    // A null enemy means none could be spawned, so the viewer is refunded.
                    Enemy E = EnemyManager.Services.SpawnMuxyEnemy();
                    if (E == null)
                    {
                        SDK.RefundAction(Used, "Unable to spawn elite");
                        return;
                    }

                    // The elite gets the requesting viewer's name directly, without going through
                    // ViewerNameList.
                    AddOrSetViewerNameOnEntity(E, Used.Username);
                    SDK.AcceptAction(Used, "Successfully spawned an elite");
                    OnAction.Invoke(Used.Username + " spawned an elite enemy!", GetActionImpactColor(Actions[5].Impact));
                }
            };

            AuthCB = (AuthenticationResponse Response) =>
            {
                OnAuthAttempt.Invoke();

                // A failed login clears the saved refresh token, so the next startup won't retry
                // it.
                if (Response.HasError)
                {
                    PlayerPrefs.SetString("RefreshToken", "");
                    return;
                }

                // The new token replaces the stored one, so CheckForRefreshToken can log in
                // without a PIN next time.
                PlayerPrefs.SetString("RefreshToken", Response.RefreshToken);
                
                // Action handling, the action list, metadata and texts are sent only after
                // authentication succeeds.
                SDK.OnActionUsed(ActionCB);

                SDK.SetActions(Actions);
                SetGameMetadata();
                SyncGameTexts();
            };
        }

        void CheckForRefreshToken()
        {
            // An empty saved token means there was no earlier successful login, so nothing is
            // attempted and the user must enter a PIN.
            string RefreshToken = PlayerPrefs.GetString("RefreshToken", "");

            if (RefreshToken != "")
            {
                // The connection loop starts before authentication; because OpenAndRunSDK is async
                // void, control returns here at its first pending await.
                OpenAndRunSDK();
                SDK.AuthenticateWithRefreshToken(RefreshToken, AuthCB);
            }
        }

        public Texture2D GameLogo;
        void SetGameMetadata()
        {
            GameMetadata MetaData = new GameMetadata();
            MetaData.Name = "Renfield";
            // The SDK converts the logo texture into its own image format before sending.
            MetaData.Logo = SDK.ConvertTextureToImage(GameLogo);
            MetaData.Theme = "";
            SDK.SetGameMetadata(MetaData);
        }

        /// <summary>
        /// True once the SDK's websocket has been seen open; reset whenever a new SDK is created.
        /// </summary>
        bool DidOpenAndRun;

        /// <summary>
        /// Unity calls OnEnable before Start, so this branch runs only if the SDK is still null at
        /// that point.
        /// </summary>
        void Start()
        {
            if (SDK == null)
            {
                SDK = new SDK(GameID);
                DidOpenAndRun = false;
                SetupCallbacks();
                CheckForRefreshToken();
            }
        }

        /// <summary>
        /// Stops the transport and drops the SDK, so a later OnEnable builds a fresh one with new
        /// callbacks.
        /// </summary>
        void OnDisable()
        {
            if (SDK != null)
            {
                SDK.StopWebsocketTransport();
                SDK = null;
            }
        }


        void OnEnable()
        {
            if (SDK == null)
            {
                SDK = new SDK(GameID);
                DidOpenAndRun = false;
                SetupCallbacks();
                CheckForRefreshToken();
            }
        }

        public async void OpenAndRunSDK()
        {
            // If the socket is already open, the loop is skipped. Otherwise it makes up to three
            // attempts, each awaiting the production or sandbox run, and stops as soon as
            // IsWebSocketOpen reports true.
            DidOpenAndRun = SDK.IsWebSocketOpen;
            for (int i = 0; i < 3 && !DidOpenAndRun; i++)
            {
                if (Production)
                    await SDK.RunInProduction();
                else
                    await SDK.RunInSandbox();

                DidOpenAndRun = SDK.IsWebSocketOpen;
            }
        }

        public GameObject EnemyNamePrefab;

        /// <summary>
        /// Acts only on transitions: texts are resynced and action states pushed once per state
        /// change, not every frame.
        /// </summary>
        void DetectGameStateChange()
        {
            if (GameplayManager.Services != null)
            {
                if (GameplayManager.Services.GameState != GameplayState)
                {
                    GameplayState = GameplayManager.Services.GameState;
                    SyncGameTexts();
                    // Viewers can act during Playing and LevelingUp; every other state disables
                    // all actions.
                    if (GameplayState == GameplayManager.GameplayState.Playing 
                    || GameplayState == GameplayManager.GameplayState.LevelingUp)
                    {
                        SetAllActionsState(ActionState.Enabled);
                    }
                    else
                    {
                        SetAllActionsState(ActionState.Disabled);
                        if (GameplayState == GameplayManager.GameplayState.GameOver)
                        {
                            // if not used, refund the name enemy from last game
                            foreach(ActionUsed action in ViewerNameList){
                                SDK.RefundAction(action, "Unable to name an enemy");
                            }
                            // Clearing after refunding keeps a request from being refunded twice
                            // or carried into the next game.
                            ViewerNameList.Clear();
                        }
                    }
                }
            }
        }

        void Update()
        {
            // State changes are processed before the SDK's own per-frame update.
            DetectGameStateChange();
            SDK.Update();
        }

        void OnApplicationQuit()
        {
            SDK.StopWebsocketTransport();
            SDK = null;
        }

        public void AuthenticateWithPIN(string PIN)
        {
            OpenAndRunSDK();
            // The PIN login reuses AuthCB, so a success stores a refresh token for later logins
            // without a PIN.
            SDK.AuthenticateWithPIN(PIN, AuthCB);
        }

        public bool IsAuthenticated()
        {
            return SDK.IsAuthenticated;
        }

        /// <summary>
        /// Clearing the saved token keeps the next launch from logging in automatically.
        /// </summary>
        public void Deauthenticate()
        {
            // Reset refresh token
            PlayerPrefs.SetString("RefreshToken", "");

            // Close the sdk, and set the sdk.
            SDK.Deauthenticate();
            DidOpenAndRun = false;

            // Create a new sdk, so the OPTIONS screen can connect to it.
            SDK = new SDK(GameID);
        }

        public void SyncGameTexts()
        {
            // Does nothing until authenticated; AuthCB calls this right after a successful login.
            if (SDK.IsAuthenticated)
            {
                // These defaults are used when the gameplay or level manager is absent.
                string PlayerName = "Renfield";
                string LevelName = "";
                if (GameplayManager.Services != null)
                {
                    PlayerName = GameplayManager.Services._baseStatsData.CharacterName;
                }
                if (LevelManager.Services != null)
                {
                    LevelName = LevelManager.Services.Data.LevelName;
                }

                GameTextInfo.Clear();
                GameTextInfo.Add(new GameText
                {
                    Label = "Level",
                    Value = LevelName
                });
                GameTextInfo.Add(new GameText
                {
                    Label = "Character",
                    Value = PlayerName
                });
                GameTextInfo.Add(new GameText
                {
                    Label = "Character Level",
                    Value = "" + CharacterLevel
                });

                // A label-only entry acts as a header, and each weapon follows as its own entry
                // under the same label. With two weapons and one talent the array has 8 entries:
                // three basics, the weapon header plus two weapons, and the talent header plus one
                // talent.
                GameTextInfo.Add(new GameText
                {
                    Label = "Weapons"
                });
                foreach (Weapon weapon in WeaponManager.Services.EquippedWeapons)
                {
                    GameTextInfo.Add(new GameText
                    {
                        Label = "Weapons",
                        Value = weapon.Data.WeaponName + " (LV. " + weapon.Level + ")"
                    });
                }

                // The talents header shows None when the list is empty and an empty value
                // otherwise.
                string TalentsText = TalentsManager.Services.CurrentTalents.Count > 0 ? "" : "None";
                GameTextInfo.Add(new GameText
                {
                    Label = "Talents",
                    Value = TalentsText
                });
                foreach (TalentData talent in TalentsManager.Services.CurrentTalents)
                {
                    GameTextInfo.Add(new GameText
                    {
                        Label = "Talents",
                        Value = talent.TalentName + " (LV. " + talent.Level + ")"
                    });
                }

                SDK.SetGameTexts(GameTextInfo.ToArray());
            }
        }

        /// <summary>
        /// Stores the level, then resends all texts at once so viewers see the change.
        /// </summary>
        public void UpdateCharacterLevel(int Level)
        {
            CharacterLevel = Level;
            SyncGameTexts();
        }

        /// <summary>
        /// Writes to the first direct child that has a GatewayText and reports whether one existed;
        /// deeper descendants are not searched.
        /// </summary>
        bool SetEnemyName(Enemy E, string Name)
        {
            for (int i = 0; i < E.transform.childCount; i++)
            {
                GameObject Child = E.transform.GetChild(i).gameObject;
                GatewayText Text = Child.GetComponent<GatewayText>();
                if (Text != null)
                {
                    Text.SetText(Name);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Called for an enemy that can take a name: the oldest queued request is accepted,
        /// announced and applied to it.
        /// </summary>
        public void ChooseViewerNameForEntity(Enemy E)
        {
            // if there are no unmatched name requests, ignore
            if (ViewerNameList.Count <= 0)
            {
                return;
            }

            // match a enemy to the next unmatched name request
            ActionUsed Used = ViewerNameList[0];
            string ViewerName = Used.Username;
            SDK.AcceptAction(ViewerNameList[0], "Successfully named an enemy");
            ViewerNameList.RemoveAt(0);
            OnAction.Invoke(ViewerName + " named an enemy!", GetActionImpactColor(Actions[4].Impact));
            AddOrSetViewerNameOnEntity(E, ViewerName);
        }

        void AddOrSetViewerNameOnEntity(Enemy E, string ViewerName)
        {
            if (!SetEnemyName(E, ViewerName))
            {
                // When the enemy has no label yet, a prefab is created, parented to the enemy and
                // placed 0.55 units above its origin in local space.
                var NewGO = GameObject.Instantiate(EnemyNamePrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
                NewGO.GetComponent<GatewayText>().SetText(ViewerName);
                NewGO.transform.parent = E.gameObject.transform;
                NewGO.transform.localPosition = new Vector3(0f, 0.55f, 0f);
            }
        }

        /// <summary>
        /// Blanks the existing label instead of destroying it, so a later name reuses it through
        /// SetEnemyName; if the enemy has no label, nothing happens.
        /// </summary>
        public void RemoveViewerNameFromEnemy(Enemy E)
        {
            SetEnemyName(E, "");
        }
    }
}
