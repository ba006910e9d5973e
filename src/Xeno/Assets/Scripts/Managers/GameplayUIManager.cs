/*
 * Runs the in-run HUD: health, experience, level, coins, crowns, coffins, kill and wave counters,
 * the room progress gauge, timers, danger messages, HUD fading and extra HUD panels. Other code
 * reaches it through the lazily cached Services property. OnEnable subscribes to level, enemy,
 * gateway and crown-change events and fills the first values; OnDisable removes those handlers.
 * Initialization must be called separately to link the special attack glow, and OnDestroy unlinks
 * it. Danger messages, delayed follow-up messages and HUD fades run as coroutines. The flags
 * _isForceHideRoomProgressGauge and changingHUDAlpha decide whether gauge and fade requests take
 * effect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using CalveDex.Manager;
using CalveDex.Services;
using Muxy;
using MyBox;
using NayaSoft.NoxCodex;
using NayaSoft.NoxCodex.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace CalveDex.Managers
{
    /// <summary>
    /// With execution order 100, Unity runs this component's callbacks after those of components
    /// with a lower order in the same frame.
    /// </summary>
    [DefaultExecutionOrder(100)]
    public class GameplayUIManager : MonoBehaviour
    {
        /// <summary>
        /// Cached instance, filled the first time Services is read. If the lookup returns null, it
        /// is tried again on the next read.
        /// </summary>
        private static GameplayUIManager _;

        public static GameplayUIManager Services
        {
            get
            {
                // The Unity equality operator also treats a destroyed instance as null, so a stale
                // cache is looked up again.
                if (_ == null)
                {
                    _ = Game.Services.Get<GameplayUIManager>();
                }

                return _;
            }
        }
        
        // Manager Components

        [HideInInspector] public PauseMenu PauseMenu => _pauseMenu;

        /// <summary>
        /// Experience bar. ShowExpGainFeedback sets its fill from the exp / requirement ratio.
        /// </summary>
        [SerializeField] private WobblyFillController _expFill;

        public WobblyFillController ExpFill => _expFill;
        
        /// <summary>
        /// Turned on and off by OnSpecialAttackCanActivateChanged to follow the special attack's
        /// CanActivate value.
        /// </summary>
        [SerializeField] private GameObject _specialAttackGlowGameObject;
        [SerializeField] private Image _specialAttackFill;
        [SerializeField] private Image _hpFill;
        /// <summary>
        /// Prefab cloned once per experience gain. Its first child must carry a TextMeshProUGUI for
        /// the gained amount.
        /// </summary>
        [SerializeField] private GameObject _expNumber;
        [SerializeField] private Transform _expGainContainer;
        [SerializeField] private TextMeshProUGUI _characterLevel;
        
        [SerializeField] private TextMeshProUGUI _extractionTimer;
        [SerializeField] private TextMeshProUGUI _coinsText;
        [SerializeField] private TextMeshProUGUI _crownsOwnedText;

        // Coffin
        [SerializeField] private GameObject _coffinDisplayGameObject;
        [SerializeField] private TextMeshProUGUI _coffinText;
        
        // Enemy Killed Count
        [FormerlySerializedAs("_enemiesRemainingText")] [SerializeField] private TextMeshProUGUI _enemiesKilledText;

        // Horde Progress Gauge
        [SerializeField] private Pawns.Player.UI.RoomProgressGauge _roomProgressGauge;
        
        [Header("Room Timer")]
        [SerializeField] private Animator _extractionTimerAnim;
        
        // WARNING or DAMAGE MESSAGE
        [SerializeField] private Animator _dangerMessageAnim;
        [SerializeField] private TMP_Text _dangerMessageHeader;
        [SerializeField] private TMP_Text _dangerMessageDescription;

        /// <summary>
        /// ShowDangerMessage_Internal chooses one of these header colors from the message type. Any
        /// other value keeps the current color.
        /// </summary>
        [SerializeField] private Color _dangerMessageHeaderAsNormalColor;
        [SerializeField] private Color _dangerMessageHeaderAsWarningColor;
        [SerializeField] private Color _dangerMessageHeaderAsCongratulationColor;
        
        // Stage timer (or speedrun timer)
        [SerializeField]
        [Header("Stage Timer")]
        private SpeedrunTimerTextDisplay _speedrunTimerTextDisplay;

        [Header("HUD")]
        [SerializeField] private CanvasGroup hudCanvasGroup;

        /// <summary>
        /// True while Co_ChangeHUDAlpha is running. DisplayHUD and HideHUD return early while it is
        /// set, so a request made during a fade is dropped rather than queued.
        /// </summary>
        private bool changingHUDAlpha = false;
        
        [Header("Additional HUD Elements")]
        [SerializeField] private RectTransform _backAdditionalHudElementUi;
        [SerializeField] private RectTransform _frontAdditionalHudElementUi;
        
        [Header("Level Color Text")]
        [SerializeField] private Color32 levelColorText;

        [Header("Status Effects Display")]
        [SerializeField] private Transform _statusEffectsDisplay;
        [SerializeField] private StatusEffectIcon _statusEffectIconPrefab;
        
        [Header("Wave Counter")]
        [SerializeField] private GameObject _waveCounterDisplay;
        [SerializeField] private TMP_Text _waveCounterText;
        
        [Header("Level Up Canvas Details")] [SerializeField]
        private GameObject _LevelUpCanvas;

        /// <summary>
        /// Seconds a timed danger message stays before its Outro plays. It is also the delay before
        /// the Normal message that follows a Warning, plus 0.1 s.
        /// </summary>
        [SerializeField] private float _dangerMessageDisplayTime = 3f;
        /// <summary>
        /// Panels created through the Add methods are recorded here. The Remove methods take each
        /// one out before destroying it.
        /// </summary>
        private List<RectTransform> _backAdditionalHudElements = new List<RectTransform>();
        private List<RectTransform> _frontAdditionalHudElements = new List<RectTransform>();

        [Header("Game End Canvas Details")]
        [SerializeField] private GameOverMenu _gameOverMenu;

        [Header("Pause Menu Canvas Details")]
        [SerializeField] private PauseMenu _pauseMenu;

        [Header("DPS Chart Display")]
        [SerializeField] private DpsChart _dpsChart;

        [Header("Muxy")]
        [SerializeField] private GatewayActionHistory _muxyHistory;

        /// <summary>
        /// While true, RoomProgressGauge_SetActive always hides the gauge, whatever value it is
        /// given.
        /// </summary>
        private bool _isForceHideRoomProgressGauge;

        private void Awake()
        {
            _isForceHideRoomProgressGauge = false;
            // Writes the starting level text and sets levelReached to 1. GameplayManager.Services
            // must already be available here, because UpdateCharacterLevel reads it.
            UpdateCharacterLevel(1);
        }

        private void OnEnable()
        {
            // Each handler added here is removed in OnDisable, so repeated enable and disable
            // cycles don't stack subscriptions.
            LevelManager.Services.onRoomStatusChanged.AddListener(OnRoomStatusChanged);
            EnemyManager.Services.OnEnemySpawn.AddListener(OnEnemySpawnedOrDespawned);
            EnemyManager.Services.OnEnemyDespawn.AddListener(OnEnemySpawnedOrDespawned);
            GatewayManager.Services.OnAction.AddListener(OnMuxyAction);
            
            // The wave counter only appears in endless mode. Otherwise its object is switched off
            // for as long as this component is enabled.
            if (!LevelManager.Services.EndlessMode)
            {
                _waveCounterDisplay.SetActive(false);
            }
            else
            {
                UpdateWaveCounter();
            }

            // Coins are reset to 0 on the display rather than read from run data. The coffin count
            // is taken from GameplayManager.
            UpdateCoins(0);
            UpdateCoffins(GameplayManager.Services.CoffinCount);

            UpdateCurrentCrownsConsumableDisplay(CurrentRunTransientData.Get().CurrentConsumableCrowns);
            
            RefreshHudElementsVisibility();
            // The current crown value is pushed directly just above. This subscription then tracks
            // later changes.
            CurrentRunTransientData.Get().CurrentConsumableCrownsChanged += UpdateCurrentCrownsConsumableDisplay;
        }

        private void LateUpdate()
        {
            // Copies the run's level time into the timer text each frame, but only while the timer
            // display is active.
            if (_speedrunTimerTextDisplay.isActiveAndEnabled)
            {
                _speedrunTimerTextDisplay.SetTime(CurrentRunTransientData.Get().currentLevelTime);
            }
        }

        private void UpdateCurrentCrownsConsumableDisplay(int value)
        {
            _crownsOwnedText.text = value.ToString();
        }

        private void OnEnemySpawnedOrDespawned(Enemy enemy)
        {
            var enemyManager = EnemyManager.Services;
            // Remaining room HP is the unspawned pool plus the initial HP of spawned enemies, so
            // damage to living enemies does not move the gauge. It changes only when an enemy
            // spawns or despawns. For example, with an original pool of 1000, 300 still unspawned
            // and 200 initial HP on the field, the value is (300 + 200) / 1000.
            var currentTotalHp = enemyManager.RemainingTotalSpawnHpPool + enemyManager.TotalSpawnedEnemiesInitialHp;
            RoomProgressGauge_Update(currentTotalHp / enemyManager.OriginalTotalSpawnHpPool);
        }

        private void OnRoomStatusChanged(LevelManager.RoomStatus roomStatus)
        {
            // Only the NotCleared status can show the gauge, and every other status hides it. In
            // endless mode it is hidden when a boss can spawn; otherwise it is hidden in boss
            // rooms.
            if (roomStatus == LevelManager.RoomStatus.NotCleared)
            {
                if (LevelManager.Services.EndlessMode)
                {
                    RoomProgressGauge_SetActive(!LevelManager.Services.CanSpawnBossInEndlessMode);
                }
                else
                {
                    RoomProgressGauge_SetActive(!LevelManager.Services.CurrentRoom.isBossRoom);
                }
            }
            else
            {
                RoomProgressGauge_SetActive(false);
            }
        }

        private void OnDisable()
        {
            LevelManager.Services.onRoomStatusChanged.RemoveListener(OnRoomStatusChanged);
            EnemyManager.Services.OnEnemySpawn.RemoveListener(OnEnemySpawnedOrDespawned);
            EnemyManager.Services.OnEnemyDespawn.RemoveListener(OnEnemySpawnedOrDespawned);
            GatewayManager.Services.OnAction.RemoveListener(OnMuxyAction);

            // Also switches off the Muxy action history group.
            _muxyHistory.DeactivateHistoryGroup();
            CurrentRunTransientData.Get().CurrentConsumableCrownsChanged -= UpdateCurrentCrownsConsumableDisplay;
        }

        private void Start()
        {
            // Adds up the kill counts under every key of enemiesKilledCount to get one total.
            UpdatedEnemiesKilledCounter(CurrentRunTransientData.Get().enemiesKilledCount.Values.Sum());
        }

        public void Initialization()
        {
            // The glow is linked only if a special attack exists when this is called. Each call
            // adds another handler.
            if (SpecialAttackManager.Services.currentSpecialAttack != null)
            {
                SpecialAttackManager.Services.currentSpecialAttack.CanActivate.ValueChanged += OnSpecialAttackCanActivateChanged;
            }
        }

        private void OnDestroy()
        {
            // Removes the handler from whichever special attack is current when this object is
            // destroyed.
            if (SpecialAttackManager.Services.currentSpecialAttack != null)
            {
                SpecialAttackManager.Services.currentSpecialAttack.CanActivate.ValueChanged -= OnSpecialAttackCanActivateChanged;
            }
        }

        private void OnGameStateChanged(GameplayManager.GameplayState obj)
        {
        }

        // Extraction Timer
        public void SetExtractionTimer(string value)
        {
            _extractionTimer.text = value;
        }
        
        public void HideTimerText()
        {
            // Only plays the animator's Outro state. The timer text itself is left as it was.
            _extractionTimerAnim.Play("Outro");
        }

        public void PlayExtractionTimerIntro()
        {
            _extractionTimerAnim.Play("Intro");
        }
        
        // Danger Message

        public void ShowDangerMessageAuto()
        {
            // Chooses the message from the current room type and the extraction phase chosen in
            // LevelManager.
            var currentRoomType = LevelManager.Services.CurrentRoom.Type;

            switch (currentRoomType)
            {
                case RoomSegments.RoomType.HallOfSurvival:
                    ShowDangerMessage(DangerMessageType.Congratulation);
                    break;
                // A Warning is shown first. Outside the LimitBreak phase, a Normal message follows
                // once the Warning's display time has passed.
                case RoomSegments.RoomType.FamiliarSummoning:
                    ShowDangerMessage(DangerMessageType.Warning);
                    if (LevelManager.Services.ExtractionPhaseSelection != LevelManager.ExtractionPhase.LimitBreak)
                    {
                        StartCoroutine(Co_DelayShowDangerMessage(DangerMessageType.Normal, _dangerMessageDisplayTime));
                    }
                    break;
                default:
                {
                    // Special room types other than the two above always get the Normal message. A
                    // Normal room gets it only outside LimitBreak, so a Normal room in LimitBreak
                    // shows no message.
                    if (currentRoomType != RoomSegments.RoomType.Normal)
                    {
                        ShowDangerMessage(DangerMessageType.Normal);
                    }
                    else if (LevelManager.Services.ExtractionPhaseSelection != LevelManager.ExtractionPhase.LimitBreak)
                    {
                        ShowDangerMessage(DangerMessageType.Normal);
                    }

                    break;
                }
            }
        }

        private IEnumerator Co_DelayShowDangerMessage(DangerMessageType message, float delay)
        {
            // The extra 0.1 s puts this after the Warning's own Outro, which
            // Co_DelayHideDangerMessage plays after exactly _dangerMessageDisplayTime.
            yield return new WaitForSeconds(delay + 0.1f);
            
            ShowDangerMessage(message);
        }

        public void ShowDangerMessage(DangerMessageType messageType)
        {
            var header = string.Empty;
            var description = string.Empty;
            var hasDisplayTime = false;
            
            switch (messageType)
            {
                case DangerMessageType.Congratulation:
                    // Each header and description is passed through Localize before it is shown.
                    header = "Congratulations!".Localize();
                    description = "You conquered the challenge. Enjoy your reward!".Localize();
                    hasDisplayTime = true;
                    break;
                
                case DangerMessageType.Warning:
                    header = "WARNING".Localize();
                    description = "You ran out of time to finish this room".Localize();
                    hasDisplayTime = true;
                    // The Warning text is kept, but the type is changed to Normal here. The header
                    // is therefore drawn with the Normal color.
                    messageType = DangerMessageType.Normal;
                    break;
                
                case DangerMessageType.Normal:
                    header = "DANGER".Localize();
                    description = "You are now taking damage over time".Localize();
                    // A Normal message has no timed hide. It stays until HideDangerMessage is
                    // called.
                    hasDisplayTime = false;
                    break;
            }
            
            ShowDangerMessage_Internal(header, description, hasDisplayTime, messageType);
        }

        private void ShowDangerMessage_Internal(string header, string description, bool hasDisplayTime, DangerMessageType messageType)
        {
            // Intro is played before the new text is written, so a message already on screen is
            // replaced in place.
            _dangerMessageAnim.Play("Intro");

            _dangerMessageHeader.text = header;
            _dangerMessageDescription.text = description;
            _dangerMessageHeader.color = messageType switch
            {
                DangerMessageType.Normal => _dangerMessageHeaderAsNormalColor,
                DangerMessageType.Warning => _dangerMessageHeaderAsWarningColor,
                DangerMessageType.Congratulation => _dangerMessageHeaderAsCongratulationColor,
                _ => _dangerMessageHeader.color
            };

            if (hasDisplayTime)
            {
                // Earlier hide coroutines are not stopped. Each one still plays Outro when its own
                // timer ends, even over a newer message.
                StartCoroutine(Co_DelayHideDangerMessage());
            }
        }

        private IEnumerator Co_DelayHideDangerMessage()
        {
            yield return new WaitForSeconds(_dangerMessageDisplayTime);
            
            _dangerMessageAnim.Play("Outro");
        }

        public void HideDangerMessage()
        {
            // If layer 0 is already in the Default state, no message is on screen and Outro is
            // skipped.
            if (_dangerMessageAnim.GetCurrentAnimatorStateInfo(0).IsName("Default"))
            {
                return;
            }
                
            _dangerMessageAnim.Play("Outro");
        }
        
        // Level Up Stuff

        public void ShowLevelUpCanvas()
        {
            // The pause menu is closed immediately before the level-up panel is shown.
            _pauseMenu.ImmediateHideNoRaise();
            _LevelUpCanvas.GetComponent<LevelUpManager>().Show();
        }

        public void HideLevelUpCanvas()
        {
            _pauseMenu.ImmediateHideNoRaise();
            // The level item list is refreshed before the canvas is turned off. Play resumes
            // through GameplayManager's state change.
            _LevelUpCanvas.GetComponent<LevelUpManager>().RefreshLevelItemList();
            _LevelUpCanvas.SetActive(false);
            GameplayManager.Services.SetGameState(GameplayManager.GameplayState.Playing);
        }
        
        // Talent and Weapon Display
        public void EnableActiveIconsDisplay()
        {
            // Each display is switched on only if it is not already active and enabled.
            if (!_dpsChart.ActiveWeapons.isActiveAndEnabled)
            {
                _dpsChart.ActiveWeapons.gameObject.SetActive(true);
            }

            if (!_dpsChart.ActiveTalent.isActiveAndEnabled)
            {
                _dpsChart.ActiveTalent.gameObject.SetActive(true);
            }
        }

        public void DisableActiveIconsDisplay()
        {
            if (_dpsChart.ActiveWeapons.isActiveAndEnabled)
            {
                _dpsChart.ActiveWeapons.gameObject.SetActive(false);
            }

            if (_dpsChart.ActiveTalent.isActiveAndEnabled)
            {
                _dpsChart.ActiveTalent.gameObject.SetActive(false);
            }
        }
        
        // Game End Stuff
        public void ShowGameEndCanvas()
        {
            _gameOverMenu.Show();
        }

        // Other Update Things
        public void UpdateHP(float hp, float maxHp)
        {
            // Tweens the health bar toward hp / maxHp over half a second. For example, 30 of 120
            // ends at a fill of 0.25.
            _hpFill.DOFillAmount(hp / maxHp, .5f);
        }
        
        public void ShowExpGainFeedback(float exp, float expRequirement, float valueAdded)
        {
            // The clone is parented under the gain container and is not destroyed here.
            var feedback = Instantiate(_expNumber, _expGainContainer);

            var expScreenTextGO = feedback.transform.GetChild(0);
            
            var expScreenText = expScreenTextGO.GetComponent<TextMeshProUGUI>();
            // The float is joined as text, so a valueAdded of 12.5 shows "12.5 EXP".
            expScreenText.text = valueAdded + " EXP";

            _expFill.SetFillPercent(exp / expRequirement);
        }

        public void UpdateCharacterLevel(int value)
        {
            // Checks GameplayManager's stored level, not the value argument, against MaxLevel - 1.
            // With a MaxLevel of 50, a stored level of 50 shows "Max Lvl" and 49 shows the normal
            // text. Only the max branch sets the text color; the normal branch never resets it.
            if (GameplayManager.Services._characterLevel > GameplayManager.Services.MaxLevel - 1)
            {
                _characterLevel.text = "Max Lvl".Localize().ToString();
                _characterLevel.color = levelColorText;
            }
            else
            {
                _characterLevel.text = "Lvl.".Localize() + " " + value;
            }

            // The value is stored as the run's reached level in both branches.
            CurrentRunTransientData.Get().levelReached = value;
        }

        private void OnSpecialAttackCanActivateChanged(bool prevValue, bool nextValue)
        {
            _specialAttackGlowGameObject.SetActive(nextValue);
        }

        public TweenerCore<float, float, FloatOptions> UpdateSpecialAttackFill(float specialAttack, float specialAttackCeil, float duration = 0.5f)
        {
            // Returns the tween so callers can chain or stop it. For example, 40 of 100 tweens the
            // fill to 0.4.
            return _specialAttackFill.DOFillAmount(specialAttack / specialAttackCeil, duration);
        }

        public void ChangeColorSpecialAttackFill(Color32 color)
        {
            _specialAttackFill.color = color;
        }

        public void UpdateCoins(int value)
        {
            _coinsText.text = value.ToString();
        }

        public void UpdateCoffins(int value)
        {
            // A count of zero or below hides the whole coffin display instead of showing 0.
            if (value <= 0)
            {
                _coffinDisplayGameObject.SetActive(false);
            }
            else
            {
                _coffinDisplayGameObject.SetActive(true);
                _coffinText.text = value.ToString();
            }
        }

        public void UpdateWaveCounter()
        {
            // The wave number shown is LevelManager's RoomCount.
            _waveCounterText.text = LevelManager.Services.RoomCount.ToString();
        }

        public StatusEffectIcon CreateStatusEffectIcon()
        {
            // The icon is added under the status effect row and is not tracked here. The caller
            // owns it and is responsible for removing it.
            var statusEffectIcon = Instantiate(_statusEffectIconPrefab, _statusEffectsDisplay);
            return statusEffectIcon;
        }
        
        public void UpdatedEnemiesKilledCounter(int value)
        {
            _enemiesKilledText.text = value.ToString();
        }
        
        public void RoomProgressGauge_SetActive(bool value)
        {
            // Force-hide takes priority: while it is set, the gauge is hidden even when value is
            // true.
            if (_isForceHideRoomProgressGauge || !value)
            {
                _roomProgressGauge.Hide();
            }
            else
            {
                _roomProgressGauge.Show();
            }
        }

        public void RoomProgressGauge_StartForceHide()
        {
            _isForceHideRoomProgressGauge = true;
            _roomProgressGauge.Hide();
        }

        public void RoomProgressGauge_StopForceHide()
        {
            // Clearing the flag does not show the gauge. A later RoomProgressGauge_SetActive(true)
            // call, for example from a room status change, is needed.
            _isForceHideRoomProgressGauge = false;
        }

        private void RoomProgressGauge_Update(float value)
        {
            _roomProgressGauge.SetValue(value);
        }

        public void ShowPauseMenu()
        {
            _pauseMenu.Show();
        }

        public void HidePauseMenu()
        {
            _pauseMenu.Hide();
            // Reads the speedrun timer setting again, so a change made while paused takes effect
            // once the menu closes.
            RefreshHudElementsVisibility();
        }

        private void RefreshHudElementsVisibility()
        {
            RefreshSpeedRunTimerVisibility();
        }

        private void RefreshSpeedRunTimerVisibility()
        {
            _speedrunTimerTextDisplay.Show(PersistentSettingsData.Get().isShowSpeedRunTimer);
        }

        public void OnMuxyAction(string ActionDesc, Color TextColor)
        {
            _muxyHistory.AddToHistory(ActionDesc, TextColor);
        }

        public void ToggleDPSChart()
        {
            // The DPS chart cannot be toggled while the game is in the LevelingUp state.
            if (GameplayManager.Services.GameState == GameplayManager.GameplayState.LevelingUp)
            {
                return;
            }
            
            _dpsChart.ToggleDisplay();
        }
        
        // Display HUD methods
        public void DisplayHUD(float displayTime = 0f)
        {
            // A fade already in progress wins, and this call does nothing.
            if (changingHUDAlpha)
            {
                return;
            }

            var currentCanvasAlpha = hudCanvasGroup.alpha;

            if (Mathf.Approximately(currentCanvasAlpha, 1f))
            {
                return;
            }
            
            // A duration of zero, or close to it, sets the alpha at once with no coroutine.
            if (Mathf.Approximately(displayTime, 0f))
            {
                hudCanvasGroup.alpha = 1f;
                
                return;
            }
            
            // The fade starts from the current alpha, so a partly faded HUD only travels the
            // remaining distance.
            StartCoroutine(Co_ChangeHUDAlpha(displayTime, currentCanvasAlpha, 1f));
        }

        // Hide HUD method
        public void HideHUD(float displayTime = 0f)
        {
            if (changingHUDAlpha)
            {
                return;
            }

            var currentCanvasAlpha = hudCanvasGroup.alpha;

            // An already invisible HUD is left alone. A zero duration hides it instantly.
            if (Mathf.Approximately(currentCanvasAlpha, 0f))
            {
                return;
            }
            
            if (Mathf.Approximately(displayTime, 0f))
            {
                hudCanvasGroup.alpha = 0f;
                
                return;
            }
            
            StartCoroutine(Co_ChangeHUDAlpha(displayTime, currentCanvasAlpha, 0f));
        }

        private IEnumerator Co_ChangeHUDAlpha(float displayTime, float start, float end)
        {
            changingHUDAlpha = true;
            
            var currentTime = 0f;

            // Time.deltaTime is scaled, so the fade pauses while Time.timeScale is 0.
            while (currentTime < displayTime)
            {
                currentTime += Time.deltaTime;

                // Mathf.Lerp clamps t to 1. For example, with displayTime 0.5, start 0 and end 1,
                // alpha is 0.4 after 0.2 s.
                hudCanvasGroup.alpha = Mathf.Lerp(start, end, currentTime / displayTime);

                yield return null;
            }

            // Sets the exact end value, because the last lerp step may fall short of it.
            hudCanvasGroup.alpha = end;

            changingHUDAlpha = false;
        }
        
        // Additional HUD Elements
        public RectTransform AddNewBackAdditionalHudElementsPanel(RectTransform panelPrefab)
        {
            // The new panel is created under the back container and recorded so it can be removed
            // later.
            var newPanel = Instantiate(panelPrefab, _backAdditionalHudElementUi);
            _backAdditionalHudElements.Add(newPanel);
            return newPanel;
        }
        
        public void RemoveBackAdditionalHudElementsPanel(RectTransform panel)
        {
            // If the panel is not in the list, Remove does nothing, but the panel is still
            // destroyed. Unity destroys it at the end of the frame.
            _backAdditionalHudElements.Remove(panel);
            Destroy(panel.gameObject);
        }

        public RectTransform AddNewFrontAdditionalHudElementsPanel(RectTransform panelPrefab)
        {
            // Same as the back version, but the panel goes under the front container.
            var newPanel = Instantiate(panelPrefab, _frontAdditionalHudElementUi);
            _frontAdditionalHudElements.Add(newPanel);
            return newPanel;
        }
        
        public void RemoveFrontAdditionalHudElementsPanel(RectTransform panel)
        {
            // Takes the panel out of the front list, then destroys it at the end of the frame.
            _frontAdditionalHudElements.Remove(panel);
            Destroy(panel.gameObject);
        }

        // Damage message type
        public enum DangerMessageType
        {
            /// <summary>
            /// Has no timed hide and stays until HideDangerMessage is called.
            /// </summary>
            Normal,
            /// <summary>
            /// Shows the time-out text and hides itself after the display time, but uses the Normal
            /// header color.
            /// </summary>
            Warning,
            /// <summary>
            /// Uses the congratulation color and hides itself after the display time.
            /// </summary>
            Congratulation
        }
    }
}
