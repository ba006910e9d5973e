/*
 * Runs an in-game debug panel, toggled with F1, that shows performance readouts and per-source
 * stat modifiers and holds buttons that change the current run. Start hides the panel and creates
 * one button for each weapon, talent, achievement, familiar, power-up and room segment, plus a
 * lift-banish toggle and tutorial and message triggers. Update keeps a rolling frame-time average,
 * writes the stats text only while the panel is visible, and refreshes the counter labels and the
 * modifier listing every frame. The public methods are button callbacks that forward to the
 * gameplay, level, enemy and other service singletons.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using CalveDex.Manager;
using System;
using System.Linq;
using CalveDex.Managers;
using CalveDex.Pawns;
using CalveDex.Weapons;
using UnityEngine.Profiling;
using UnityEngine.Serialization;
using IEnumerator = System.Collections.IEnumerator;

/// <summary>
/// The high execution order makes this component's Start and Update run after those of components
/// with lower order values in the same phase.
/// </summary>
[DefaultExecutionOrder(1000)]
public class PerformanceMetrics : MonoBehaviour
{
    /// <summary>
    /// Modifier values whose absolute size is at or below this are left out of the listing, so a
    /// Power of 0 is hidden while 0.5 or -0.5 is shown.
    /// </summary>
    public const float STATMODIFIERS_DISPLAY_EPSILON = 1e-6f;
    
    [Header("Asset Dependencies")]
    [SerializeField] private DebugWeaponButton _debugWeaponButtonPrefab;
    [SerializeField] private DebugTalentButton _debugTalentButtonPrefab;
    [SerializeField] private DebugAchievementButton debugAchievementButtonPrefab;
    [SerializeField] private DebugRoomButton _debugRoomButtonPrefab;
    [SerializeField] private DebugFamiliarButton _debugFamiliarButtonPrefab;
    [SerializeField] private DebugPowerUpButton _debugPowerUpButtonPrefab;
    [SerializeField] private DebugButton _debugButtonPrefab;
    
    [SerializeField][Header("Local Dependencies")]
    private GameObject _panel; // Reference to the UI panel
    [SerializeField] [FormerlySerializedAs("_text")] private TextMeshProUGUI _statsText; // Reference to the TextMeshPro component
    [SerializeField] private TextMeshProUGUI _roomSegmentsText;
    [SerializeField] private TextMeshProUGUI _invincibilityText;
    [SerializeField] private TextMeshProUGUI _canDieText;
    [SerializeField] private TextMeshProUGUI _debugCrownAdderButtonText;
    [SerializeField] private TextMeshProUGUI _debugCoffinAdderButtonText;
    [SerializeField] private Transform _debugWeaponButtonsTransform;
    [SerializeField] private Transform _debugTalentButtonTransform;
    [SerializeField] private Transform _debugAchievementButtonTransform;
    [SerializeField] private Transform _debugRoomButtonTransform;
    [SerializeField] private Transform _debugFamiliarButtonTransform;
    [SerializeField] private Transform _debugPowerUpButtonTransform;
    [SerializeField] private Transform _debugOtherButtonsTransform;
    [SerializeField] private TMP_Text _statModifiersDisplayText;
    [SerializeField] private TMP_Text _levelUpEnableText;

    /// <summary>
    /// Weapon and talent buttons are kept so the reset methods can refresh their labels, and room
    /// buttons are collected too; achievement, familiar and power-up buttons are created but not
    /// tracked.
    /// </summary>
    private readonly List<DebugWeaponButton> _listDebugWeaponButtons = new();
    private readonly List<DebugTalentButton> _listDebugTalentButtons = new();
    private readonly List<DebugRoomButton> _listDebugRoomButtons = new();

    /// <summary>
    /// Created in SetupBanishButtons and relabelled in every Update, so Update relies on Start
    /// having run first.
    /// </summary>
    private DebugButton _liftBanishLimitsButton = null;
    
    /// <summary>
    /// Ring buffer of the last 60 frame times in milliseconds; currentFrame wraps modulo numFrames,
    /// so numFrames must not exceed the array length.
    /// </summary>
    private int numFrames = 60;
    private float[] frameTimes = new float[60];
    private int currentFrame;
    /// <summary>
    /// Running mean of the buffer, updated incrementally rather than by summing all 60 entries each
    /// frame.
    /// </summary>
    private float renderTime;

    /// <summary>
    /// Records whether this panel currently holds the 999 invincibility increment, so each toggle
    /// undoes exactly what the previous one added.
    /// </summary>
    private bool _invincibilityOn;

    #region Setups

    private void OnEnable()
    {
    }
    
    private void OnDisable()
    {
    }

    private void Start()
    {
        // The panel starts hidden, and F1 in Update reveals it; the buttons below are still built
        // into it while it is inactive.
        _panel.SetActive(false);
        SetupGeneral();
        SetupWeaponDebugButtons();
        SetupTalentDebugButtons();
        SetupAchievementDebugButtons();
        SetupFamiliarButtons();
        SetupPowerUpButtons();
        SetupBanishButtons();
        SetupRoomDebugButtons();
        SetupTutorialDebugButtons();
    }

    private void SetupGeneral()
    {
        RefreshCanDieText();
    }
    
    /// <summary>
    /// Instantiate and set up the weapon buttons.
    /// </summary>
    private void SetupWeaponDebugButtons()
    {
        var weaponDatas = WeaponDataContainer.AllData;
        // Sorting by the integer weapon ID gives a fixed button order whatever order the container
        // holds.
        var sortedData = weaponDatas.OrderBy(wd => (int)wd.WeaponID);
        
        foreach (var weaponData in sortedData)
        {
            var weaponButton = Instantiate(_debugWeaponButtonPrefab, _debugWeaponButtonsTransform);
            
            weaponButton.Initialize(weaponData);
            
            _listDebugWeaponButtons.Add(weaponButton);
        }
    }

    /// <summary>
    /// Instantiate and set up the talent buttons.
    /// </summary>
    private void SetupTalentDebugButtons()
    {
        var talentDatas = TalentDataContainer.AllData;
        // Same ordering rule as the weapons, keyed on the integer talent ID.
        var sortedData = talentDatas.OrderBy(td => (int)td.talentId);
        
        foreach (var talentData in sortedData)
        {
            var talentButton = Instantiate(_debugTalentButtonPrefab, _debugTalentButtonTransform);
            talentButton.Initialize(talentData);
            
            _listDebugTalentButtons.Add(talentButton);
        }
    }
    
    private void SetupAchievementDebugButtons()
    {
        // Achievements, familiars and power-ups keep their source order.
        var achievementDatas = AchievementDataContainer.AllData;
        
        foreach (var achievementData in achievementDatas)
        {
            var achievementButton = Instantiate(debugAchievementButtonPrefab, _debugAchievementButtonTransform);
            achievementButton.Initialize(achievementData);
        }
    }

    /// <summary>
    /// Instantiate and set up the familiar buttons.
    /// </summary>
    private void SetupFamiliarButtons()
    {
        var familiarDatas = FamiliarDataContainer.AllData;

        foreach (var familiarData in familiarDatas)
        {
            var familiarButton = Instantiate(_debugFamiliarButtonPrefab, _debugFamiliarButtonTransform);
            familiarButton.Initialize(familiarData);
        }
    }

    private void SetupPowerUpButtons()
    {
        // Power-ups come from the collectibles manager rather than a data container, so that
        // manager must be available by the time this Start runs.
        var powerUpDatas = CollectiblesManager.Services.PowerUpsList;
        foreach (var powerUpData in powerUpDatas)
        {
            var powerUpButton = Instantiate(_debugPowerUpButtonPrefab, _debugPowerUpButtonTransform);
            powerUpButton.Initialize(powerUpData);
        }
    }

    public void ResetAllFamiliars()
    {
        FamiliarManager.Services.DestroyAll();
    }

    private void SetupBanishButtons()
    {
        _liftBanishLimitsButton = Instantiate(_debugButtonPrefab, _debugOtherButtonsTransform);
        // The label is empty here; Update writes the real label with the current state as 1 or 0
        // every frame.
        _liftBanishLimitsButton.Initialize(OnLiftBanishButtonClicked, string.Empty);
    }

    private void OnLiftBanishButtonClicked()
    {
        var data = CurrentRunTransientData.Get();
        // Flips the run-scoped flag; the button itself holds no state.
        data.isLiftBanishLimits = !data.isLiftBanishLimits;
    }

    private void SetupRoomDebugButtons()
    {
        var roomPrefabs = LevelManager.Services.RoomSegmentPrefabs;
        
        foreach (var room in roomPrefabs)
        {
            var roomButton = Instantiate(_debugRoomButtonPrefab, _debugRoomButtonTransform);
            roomButton.Initialize(room);
            
            _listDebugRoomButtons.Add(roomButton);
        }
    }
    
    /// <summary>
    /// Set up debug buttons for spawning all tutorial popups on demand
    /// </summary>
    private void SetupTutorialDebugButtons()
    {
        // These method groups bind to the TutorialCanvas instance that exists at Start, and each
        // click calls that same instance.
        Instantiate(_debugButtonPrefab, _debugOtherButtonsTransform).Initialize(TutorialCanvas.Instance.ShowMovementControlsTutorial, "Show Movement Controls Tutorial");
        Instantiate(_debugButtonPrefab, _debugOtherButtonsTransform).Initialize(TutorialCanvas.Instance.ShowFirstRunObjectiveTutorial, "Show First Run Objective Tutorial");
        Instantiate(_debugButtonPrefab, _debugOtherButtonsTransform).Initialize(TutorialCanvas.Instance.ShowGainingSpecialAttackTutorial, "Show Gain Special Attack Tutorial");
        Instantiate(_debugButtonPrefab, _debugOtherButtonsTransform).Initialize(TutorialCanvas.Instance.ShowReduceSpecialAttackTutorial, "Show Reduce Special Attack Tutorial");
        Instantiate(_debugButtonPrefab, _debugOtherButtonsTransform).Initialize(TutorialCanvas.Instance.ShowSpecialAttackTutorial, "Show Special Attack Tutorial");
        Instantiate(_debugButtonPrefab, _debugOtherButtonsTransform).Initialize(TutorialCanvas.Instance.ShowVictimTutorialPhaseOne, "Show Victim Tutorial Phase One");
        Instantiate(_debugButtonPrefab, _debugOtherButtonsTransform).Initialize(TutorialCanvas.Instance.ShowVictimTutorialPhaseTwo, "Show Victim Tutorial Phase Two");
        // The lambdas look up GameplayUIManager.Services only when clicked, not at setup.
        Instantiate(_debugButtonPrefab, _debugOtherButtonsTransform).Initialize(() => GameplayUIManager.Services.ShowDangerMessage(GameplayUIManager.DangerMessageType.Normal), "Show Danger Message");
        Instantiate(_debugButtonPrefab, _debugOtherButtonsTransform).Initialize(() => GameplayUIManager.Services.ShowDangerMessage(GameplayUIManager.DangerMessageType.Warning), "Show Warning Message");
        Instantiate(_debugButtonPrefab, _debugOtherButtonsTransform).Initialize(() => GameplayUIManager.Services.ShowDangerMessage(GameplayUIManager.DangerMessageType.Congratulation), "Show Congratulation Message");
    }
    
    #endregion
    
    #region Loops

    private void Update()
    {
        // Instantaneous FPS from a single frame; a 20 ms frame gives 50.0.
        var fpsCount = 1.0f / Time.deltaTime;
        
        // Memory usage calculation
        var totalReservedMemory = Profiler.GetTotalReservedMemoryLong() / 1048576; // Total reserved memory in MB
        var tempDataMemoryUsed = Profiler.GetMonoUsedSizeLong(); // Mono heap memory in use
        var allocatedMemoryUsed = Profiler.GetTotalAllocatedMemoryLong(); // Total memory used for objects created using new or NativeArray. 
        var cpuUsage = (float) tempDataMemoryUsed / (float) allocatedMemoryUsed * 100;
        
        // GPU usage calculation
        var gpuMemoryUsed = SystemInfo.graphicsMemorySize - SystemInfo.systemMemorySize;

        // Frame time calculation
        var frameTime = Time.deltaTime * 1000;
        // Removes the oldest sample's share and adds the new one, which keeps renderTime equal to
        // the buffer's mean. Before the buffer has filled, the old slots are 0, so with steady 16
        // ms frames the value climbs by about 0.27 ms per frame and reaches 16 after 60 frames.
        renderTime -= frameTimes[currentFrame] / numFrames;
        renderTime += frameTime / numFrames;
        frameTimes[currentFrame] = frameTime;
        // Wraps 59 back to 0 so the oldest slot is the next one overwritten.
        currentFrame = (currentFrame + 1) % numFrames;

        // Toggle panel visibility
        if (Input.GetKeyDown(KeyCode.F1))
        {
            // After each F1 press, DebugIsActive is set to match the panel's new visibility.
            var enabled = !_panel.activeSelf;
            _panel.SetActive(enabled);

            if (enabled)
            {
                GameplayManager.Services.DebugIsActive = true;
            }
            else
            {
                GameplayManager.Services.DebugIsActive = false;
            }
        }
        
        // The long stats string is built only while the panel shows, but the button labels below
        // update even when it is hidden.
        if (_panel.activeSelf)
        {
            _statsText.text = "FPS: " + fpsCount.ToString("0.0") + "\n"
                            + "CPU: " + cpuUsage.ToString("0.0") + "%\n"
                            + "Memory: " + totalReservedMemory + " MB\n"
                            + "GPU Memory: " + gpuMemoryUsed + " MB\n"
                            + "Render Time: " + renderTime.ToString("0.0") + " ms" + "\n"
                            + $"TimeScale: {Time.timeScale}\n" 
                            + $"Enemies Alive Count: {EnemyManager.Services.EnemiesAliveCount}\n"
                            + $"Enemies Alive Total Initial HP: {EnemyManager.Services.TotalSpawnedEnemiesInitialHp:0.00}";
        }
        
        _debugCrownAdderButtonText.text = $"Add Crown ({CurrentRunTransientData.Get().CurrentConsumableCrowns})";
        _debugCoffinAdderButtonText.text = $"Add Coffin ({GameplayManager.Services.CoffinCount})";

        _liftBanishLimitsButton.SetText($"Lift Banish Limits ({(CurrentRunTransientData.Get().isLiftBanishLimits ? 1 : 0)})");

        // The whole modifier text is rebuilt from scratch every frame.
        UpdateStatModifiersDisplay();
    }
    
    private void UpdateStatModifiersDisplay()
    {
        var finalText = "";
        
        // Base stats are listed first, under their own heading.
        UpdateStatModifiersDisplay(ref finalText, "Character Base Stats", GameplayManager.Services._baseStatsData);

        // Skip(1) drops the first value returned by Enum.GetValues, which is ordered by underlying
        // value; each remaining CharacterDataType gets its own section filled from
        // GetStatModifierData.
        var charDataTypes = Enum.GetValues(typeof(CharacterDataType)).Cast<CharacterDataType>().Skip(1);
        foreach (var charDataType in charDataTypes)
        {
            var statsName = charDataType.ToString();
            var statsData = GameplayManager.Services.GetStatModifierData(charDataType);
            
            UpdateStatModifiersDisplay(ref finalText, statsName, statsData);
        }

        _statModifiersDisplayText.text = finalText;
    }

    /// <summary>
    /// Appends an underlined bold heading as TextMeshPro rich text, then one line for each stat
    /// whose magnitude exceeds the epsilon, then a blank line. A source whose modifiers are all
    /// zero still prints its heading.
    /// </summary>
    private void UpdateStatModifiersDisplay(ref string finalText, string statsName, CharacterData stats)
    {
        finalText += $"<u><b>{statsName}</b></u>\n";

        if (Mathf.Abs(stats.MaxHealth) > STATMODIFIERS_DISPLAY_EPSILON)
        {
            finalText += $"Max Health: {stats.MaxHealth}\n";
        }
        if (Mathf.Abs(stats.Power) > STATMODIFIERS_DISPLAY_EPSILON)
        {
            finalText += $"Power: {stats.Power}\n";
        }
        if (Mathf.Abs(stats.Radius) > STATMODIFIERS_DISPLAY_EPSILON)
        {
            finalText += $"Radius: {stats.Radius}\n";
        }
        if (Mathf.Abs(stats.Armor) > STATMODIFIERS_DISPLAY_EPSILON)
        {
            finalText += $"Armor: {stats.Armor}\n";
        }
        if (Mathf.Abs(stats.MovementSpeed) > STATMODIFIERS_DISPLAY_EPSILON)
        {
            finalText += $"Movement Speed: {stats.MovementSpeed}\n";
        }
        if (Mathf.Abs(stats.AttackSpeed) > STATMODIFIERS_DISPLAY_EPSILON)
        {
            finalText += $"Attack Speed: {stats.AttackSpeed}\n";
        }
        if (Mathf.Abs(stats.ProjectileSpeed) > STATMODIFIERS_DISPLAY_EPSILON)
        {
            finalText += $"Projectile Speed: {stats.ProjectileSpeed}\n";
        }
        if (Mathf.Abs(stats.TakeDamageMultiplier) > STATMODIFIERS_DISPLAY_EPSILON)
        {
            finalText += $"Take Damage Multiplier: {stats.TakeDamageMultiplier}\n";
        }
        if (Mathf.Abs(stats.CriticalRate) > STATMODIFIERS_DISPLAY_EPSILON)
        {
            finalText += $"Critical Rate: {stats.CriticalRate}\n";
        }
        
        if (Mathf.Abs(stats.StunChance) > STATMODIFIERS_DISPLAY_EPSILON)
        {
            finalText += $"Stun Chance: {stats.StunChance}\n";
        }

        if (Mathf.Abs(stats.PowerupBonusDropChance) > STATMODIFIERS_DISPLAY_EPSILON)
        {
            finalText += $"Powerup Bonus Drop Chance: {stats.PowerupBonusDropChance}\n";
        }

        if (Mathf.Abs(stats.HealthRegenOnLevelUp) > STATMODIFIERS_DISPLAY_EPSILON)
        {
            finalText += $"Health Regen On Level Up: {stats.HealthRegenOnLevelUp}\n";
        }
        
        if (Mathf.Abs(stats.EnemySlowModifiers) > STATMODIFIERS_DISPLAY_EPSILON)
        {
            finalText += $"Enemy Slow: {stats.EnemySlowModifiers}\n";
        }

        if (Mathf.Abs(stats.EnemyInstantDeathOnSpawn) > STATMODIFIERS_DISPLAY_EPSILON)
        {
            finalText += $"Enemy Instant Death on Spawn: {stats.EnemyInstantDeathOnSpawn}\n";
        }

        if (Mathf.Abs(stats.MoneyGain) > STATMODIFIERS_DISPLAY_EPSILON)
        {
            finalText += $"Money Gain: {stats.MoneyGain}\n";
        }
        if (Mathf.Abs(stats.ExpGain) > STATMODIFIERS_DISPLAY_EPSILON)
        {
            finalText += $"EXP Gain: {stats.ExpGain}\n";
        }
        if (Mathf.Abs(stats.TakeContactDamageMultiplier) > STATMODIFIERS_DISPLAY_EPSILON)
        {
            finalText += $"Take Contact Damage: {stats.TakeContactDamageMultiplier}\n";
        }
        if (Mathf.Abs(stats.TakeProjectileDamageMultiplier) > STATMODIFIERS_DISPLAY_EPSILON)
        {
            finalText += $"Take Projectile Damage: {stats.TakeProjectileDamageMultiplier}\n";
        }
        if (Mathf.Abs(stats.CooldownAddition) > STATMODIFIERS_DISPLAY_EPSILON)
        {
            finalText += $"Cooldown Addition: {stats.CooldownAddition}\n";
        }
        if (Mathf.Abs(stats.CooldownMultiplier) > STATMODIFIERS_DISPLAY_EPSILON)
        {
            finalText += $"Cooldown Multiplier: {stats.CooldownMultiplier}\n";
        }

        finalText += "\n";
    }

    #endregion

    #region Button Features
    
    /// <summary>
    /// Add EXP for player
    /// </summary>
    /// <param name="expAmount"></param>
    public void AddExp(int expAmount)
    {
        GameplayManager.Services.AddExp(expAmount);
    }

    /// <summary>
    /// Set special attack fill to full for players
    /// </summary>
    public void FillSpecialAttack()
    {
        // Adds a fixed 9999 instead of working out the amount still missing.
        GameplayManager.Services.AddSpecialAttackFill(9999f);
    }

    public void FastForward()
    {
        // Steps from the live Time.timeScale, not from the last debug value, in 0.25 increments
        // clamped to 0.15–3: 1 becomes 1.25, and 2.9 becomes 3.
        var currentTimeScale = Time.timeScale;
        currentTimeScale += 0.25f;
        GameplayManager.Services.DebugGameplayTimeScale = Mathf.Clamp(currentTimeScale, 0.15f, 3f);
    }

    public void SlowDown()
    {
        // The same clamp works downward: 1 becomes 0.75, and 0.3 becomes 0.15 rather than 0.05.
        var currentTimeScale = Time.timeScale;
        currentTimeScale -= 0.25f;
        GameplayManager.Services.DebugGameplayTimeScale = Mathf.Clamp(currentTimeScale, 0.15f, 3f);
    }

    public void SetHPTo1()
    {
        GameplayManager.Services.DebugSetHP(1.0f);
    }

    public void ReleaseSpecialAttack()
    {
        SpecialAttackManager.Services.currentSpecialAttack.ReleaseSpecialAttack();
    }

    public void AddCrown()
    {
        // Increments CrownsCollected, while the label in Update shows CurrentConsumableCrowns.
        CurrentRunTransientData.Get().CrownsCollected++;
    }

    public void AddCoffin()
    {
        GameplayManager.Services.CoffinCount++;
    }

    public void ToggleWeaponDebugVisuals()
    {
        DebugVisualizersManager.ToggleShowDebugVisuals();
    }

    public void ResetAchievement()
    {
        // The online save is attempted only after the local achievement data has been deleted.
        AchievementsManager.Services.DeleteAchievementData();
        AchievementsManager.Services.TrySaveAchievements_Online();
    }

    public void ResetGold()
    {
        GameplayManager.Services.ResetCoins();
    }
    
    public void ResetAllWeapon()
    {
        // Unequips everything first, then reinitializes every weapon data entry, then relabels the
        // buttons so they show the reset values.
        WeaponManager.Services.RemoveAllEquippedWeapons();
        
        var weaponDatas = WeaponDataContainer.AllData;
        foreach (var weaponData in weaponDatas)
        {
            weaponData.Initialize();
        }
        
        foreach (var debugWeaponButton in _listDebugWeaponButtons)
        {
            debugWeaponButton.RefreshText();
        }
    }
    
    public void ResetAllTalent()
    {
        TalentsManager.Services.Reset();

        foreach (var debugTalentButton in _listDebugTalentButtons)
        {
            debugTalentButton.RefreshText();
        }
        _listDebugTalentButtons.Clear();
    }

    public void EndWave()
    {
        // Does nothing once the room is cleared. With a boss present, only the boss is killed;
        // otherwise the elite count and HP-pool spawn budgets are set to zero before all enemies
        // are killed, so no replacements spawn afterwards.
        if (LevelManager.Services.RoomClearStatus == LevelManager.RoomStatus.NotCleared)
        {
            if (EnemyManager.Services.Boss != null)
            {
                EnemyManager.Services.Boss.Die(true);
            }
            else
            {
                EnemyManager.Services.SetRemainingEliteEnemiesToSpawn(0);
                EnemyManager.Services.SetRemainingTotalSpawnHpPool(0f);
                EnemyManager.Services.KillAllEnemies(0.01f, true);
            }
        }
    }

    public void EndlessWave_SkipToScalingWave()
    {
        if (LevelManager.Services.RoomClearStatus == LevelManager.RoomStatus.NotCleared)
        {
            // Logs the room count before and after the adjustment.
            Debug.Log(LevelManager.Services.RoomCount);
            // When scaling is not yet active, RoomCount is set one below
            // WaveClearCountUntilStatScaling, so a threshold of 10 gives 9. The wave then ends as
            // in EndWave, except that the boss takes float.MaxValue damage instead of Die(true).
            if (!LevelManager.Services.ScaleRegularEnemyStats)
            {
                LevelManager.Services.RoomCount = LevelManager.Services.WaveClearCountUntilStatScaling - 1;
            }
            Debug.Log(LevelManager.Services.RoomCount);

            if (EnemyManager.Services.Boss != null)
            {
                EnemyManager.Services.Boss.TakeDamage(float.MaxValue, null);
            }
            else
            {
                EnemyManager.Services.SetRemainingEliteEnemiesToSpawn(0);
                EnemyManager.Services.SetRemainingTotalSpawnHpPool(0f);
                EnemyManager.Services.KillAllEnemies(0.01f, true);
            }
        }
    }

    public void SpawnBoss()
    {
        var characterController = FindObjectOfType<CharacterController>();

        // The level is matched by comparing enum names as text. In that level, a boss segment is
        // spawned at a distant fixed position, the character is moved next to it, and the boss
        // itself spawns 1.5 seconds later from the coroutine.
        if (LevelManager.Services.Data.LevelId.ToString() == LevelDataId.Deprecated_1RoomMainMenu.ToString())
        {
            UtilityManager.Services.SpawnBossSegment(0,
                                                     new Vector3(9999f, 9999f, 25f));
            characterController.transform.position = new Vector3(9995f, 9998.75f, 10f);
            
            StartCoroutine(DelaySpawnBoss());
        }
        else
        {
            // Converts the screen centre to a world point; only x and y are kept, and z is fixed
            // at 10.
            var screenCenterPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, 0));
            LevelManager.Services.SpawnBoss(new Vector3(screenCenterPos.x,
                                                        screenCenterPos.y,
                                                        10f));
        }
    }

    private IEnumerator DelaySpawnBoss()
    {
        // WaitForSeconds runs on scaled time, so a changed debug time scale stretches or shortens
        // this delay.
        yield return new WaitForSeconds(1.5f);
        
        LevelManager.Services.SpawnBoss(new Vector3(9995f,
                                                    9997f,
                                                    10f));
    }
    
    /// <summary>
    /// Debug Function to skip to Boss Wave
    /// </summary>
    public void SkipToBoss()
    {
        var levelManager = LevelManager.Services;
        
        // Refused when already in a boss room or in endless mode.
        if (levelManager.CurrentRoom.isBossRoom || levelManager.EndlessMode) return;
        
        // remove the connecting rooms to room 'A' that the player is currently in
        levelManager.SetupToSkipToBossRoom();
        // Runs after SetupToSkipToBossRoom, so the rooms regenerated from the current room are
        // built with the skip setup already in place.
        levelManager.RemoveGeneratedRooms(levelManager.CurrentRoom);
        levelManager.CurrentRoom.GenerateConnectedRooms();
        // Extraction countdown events are set up only on the boss path; SkipToExtraction does not
        // call this.
        levelManager.SetupExtractionCountdownTimerEvents();
        
        // kill all spawned enemies
        if (levelManager.RoomClearStatus == LevelManager.RoomStatus.NotCleared)
            EndWave();
    }

    /// <summary>
    /// Debug Function to skip to Extraction Point
    /// </summary>
    public void SkipToExtraction()
    {
        var levelManager = LevelManager.Services;
        
        // Also refused in an extraction room or while a victim is being carried.
        if (levelManager.CurrentRoom.isBossRoom || levelManager.CurrentRoom.isExtractionRoom || levelManager.isCarryingVictim || levelManager.EndlessMode) return;
        
        // remove the connecting rooms to room 'A' that the player is currently in
        levelManager.SetupToSkipToExtractionRoom();
        levelManager.RemoveGeneratedRooms(levelManager.CurrentRoom);
        levelManager.CurrentRoom.GenerateConnectedRooms();
        
        if (levelManager.RoomClearStatus == LevelManager.RoomStatus.NotCleared)
            EndWave();
    }


    /// <summary>
    /// Debug function to set character invincible (bulletproof)
    /// </summary>
    public void ToggleInvincibility()
    {
        // Increments and decrements by the same 999, so any even number of toggles leaves the
        // counter where it started.
        if (_invincibilityOn)
        {
            _invincibilityText.text = "Invincibility On";
            _invincibilityOn = false;
            GameplayManager.Services.DecrementInvincibilityCounter(999);
        }
        else
        {
            _invincibilityText.text = "Invincibility Off";
            _invincibilityOn = true;
            GameplayManager.Services.IncrementInvincibilityCounter(999);
        }
    }

    public void ToggleCanDie()
    {
        // The label is refreshed right after the flag flips, so the two stay in step.
        GameplayManager.Services.CanDie = !GameplayManager.Services.CanDie;
        RefreshCanDieText();
    }

    /// <summary>
    /// Refresh displayed text of the "can die" toggle.
    /// </summary>
    private void RefreshCanDieText()
    {
        _canDieText.text = GameplayManager.Services.CanDie ? "Can Die On" : "Can Die Off";
    }

    /// <summary>
    /// Update manually whenever new room spawns. Please do not update every frame, tnx.
    /// </summary>
    public void UpdateRoomSegmentText()
    {
        // Returns without any change when there is no level manager or current room. Update never
        // calls this, so it must be called when a room spawns.
        var levelManager = LevelManager.Services;

        if (levelManager == null)
        {
            return;
        }
        
        var currentRoom = levelManager.CurrentRoom;
        
        if (currentRoom == null) return;

        _roomSegmentsText.text = "Current Room: " + currentRoom.gameObject.name;
    }

    public void ToggleSpawning()
    {
        // Spawning cannot be toggled once the room is cleared.
        if (LevelManager.Services.RoomClearStatus == LevelManager.RoomStatus.Cleared)
            return;
        
        var spawningEnabled = !EnemyManager.Services.SpawningEnabled;
        EnemyManager.Services.ToggleSpawning(spawningEnabled);
    }

    public void ToggleLevelUp()
    {
        var levelUp = GameplayManager.Services.LevelUpEnabled;
        // The label is written from the old value, so it names the action the next press will
        // take: when level-up was off, it is turned on and the label reads "Disable Level Up".
        _levelUpEnableText.text = !levelUp
            ? "Disable Level Up"
            : "Enable Level Up";
        GameplayManager.Services.SetLevelUpEnabled(!levelUp);
    }
    #endregion
}
