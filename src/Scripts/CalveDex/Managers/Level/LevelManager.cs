/*
 * Runs one level: it loads the level's data, builds and swaps room segments as the player moves,
 * and decides whether the next room is normal, extraction or boss. It also drives the extraction
 * countdown and the health drain that follows when that countdown runs out. Awake loads the data
 * and music, Start sorts room prefabs by connector side, spawns the player and initializes the
 * other managers, and Update ticks the countdown and keeps the camera confiner matched to the
 * screen shape. GetRoomType reads _roomCount, _totalRoomCount and _hasSpawnedVictim, and the
 * victim, route-choice and skip methods write them, so those methods steer which room comes next.
 * In endless mode the connector setup is skipped, a Dracula teaser opens the run, bosses come from
 * a refilling pool, and enemy stat multipliers grow with the room count.
 */
using Luminosity.Architecture;
using System;
using System.Collections;
using System.Collections.Generic;
using TarodevController;
using Toolbox;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Unity.Mathematics;
using Cinemachine;
using Pathfinding;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using CalveDex.Weapons;
using static UnityEngine.ParticleSystem;
using UnityEngine.EventSystems;

namespace CalveDex.Managers
{
    public class LevelManager : MonoBehaviour
    {
        /// <summary>
        /// Cached instance behind Services; the first read fetches it from the game service
        /// registry, and later reads return the cached reference without looking it up again.
        /// </summary>
        private static LevelManager _;
        public static LevelManager Services
        {
            get
            {
                if (_ == null)
                {
                    _ = CalveDex.Services.Game.Services.Get<LevelManager>();
                }
                return _;
            }
        }

        #region Level Generation

        [SerializeField] private AssetReferenceT<LevelData> _levelDataAsset;
        [SerializeField] private List<GameObject> _roomSegments = new ();
        /// <summary>
        /// Rooms instantiated next to the current room and registered by SetupRoom, i.e. the exits
        /// the player can still take; AvailablePaths reports its count, and room changes and resets
        /// empty it.
        /// </summary>
        private List<RoomSegments> _roomsGenerated = new List<RoomSegments>();
        [SerializeField] private Transform _playerStartPosition;
        
        public RoomSegments CurrentRoom;
        public RoomSegments PreviousRoom { get; private set; }
        public CinemachineConfiner Confiner;
        [HideInInspector]
        public bool isCarryingVictim;
        
        /// <summary>
        /// In normal mode Start sets this to ExtractionRoomRequirement, and UpdateTotalRoomCount
        /// and the save/kill route choice raise it; GetRoomType compares _roomCount against it to
        /// pick the room type.
        /// </summary>
        private int _totalRoomCount = 0;
        private int _roomCount = 0;
        public int RoomCount
        {
            get { return _roomCount; }
            set { _roomCount = value; }
        }
        public int TotalRoomCount
        {
            get { return _totalRoomCount; }
            set { _totalRoomCount = value; }
        }
        
        public UnityEvent<RoomStatus> onRoomStatusChanged;
        private RoomStatus _roomClearStatus = RoomStatus.NotCleared; 
        public RoomStatus RoomClearStatus
        {
            get { return _roomClearStatus; }
            set 
            { 
                _roomClearStatus = value;
                // Every assignment through the property fires onRoomStatusChanged, even when the
                // new value equals the old one.
                onRoomStatusChanged.Invoke(value);
            }
        }

        /// <summary>
        /// Clear is declared with Cleared's value, so a comparison against either name gives the
        /// same result.
        /// </summary>
        public enum RoomStatus
        {
            Cleared,
            NotCleared,
            Clear = Cleared,
        }
        
        public enum RoomType
        {
            Normal,
            Extraction,
            Boss
        }

        public UnityEvent onPlayerChangedRoom;
        public UnityEvent onVictimPickedUp;
        
        public UnityEvent OnLevelStart;
        public UnityEvent OnRareSkeletonAppear;
        public bool IsWin { get; private set; }

        public LevelData Data => _levelData;

        private RoomGate _prevRoomGate;
        public RoomGate PrevRoomGate
        {
            get { return _prevRoomGate; }
            set { _prevRoomGate = value; }
        }

        public List<GameObject> RoomSegmentPrefabs => _roomSegments;
        public int AvailablePaths => _roomsGenerated.Count;

        #endregion
        #region Extraction

        public enum ExtractionPhase
        {
            None,
            VictimArea,
            Save,
            Kill,
            Regular = None,
            PhaseOne,
            LimitBreak
        }
        [Header("Extraction Settings")]
        [SerializeField] private int _extractionTimerOverDamage = 5;
        /// <summary>
        /// Seconds left before the next health drain. It starts at zero, so the first pass of
        /// Co_HealthDeductionTimer deals damage at once. Stopping the drain does not reset it, so
        /// any leftover fraction carries into the next drain.
        /// </summary>
        private float _healthDeductionCountdown = 0;
        public UnityEvent SaveVictim;
        public UnityEvent SacrificeVictim;
        public ExtractionPhase ExtractionPhaseSelection = ExtractionPhase.None;
        public float ExtractionTimerAddition { get; set; } = 0;
        private LevelData _levelData;
        
        /// <summary>
        /// These four lists hold Normal-room prefabs to place in each direction. Start fills them
        /// from _roomSegments by the opposite connector: a segment with a bottom connector can sit
        /// above the current room, so it goes into _forTop.
        /// </summary>
        private List<GameObject> _forTop = new List<GameObject>();
        private List<GameObject> _forBottom = new List<GameObject>();
        private List<GameObject> _forLeft = new List<GameObject>();
        private List<GameObject> _forRight = new List<GameObject>();

        [SerializeField] private GameObject _bossRoomForTop;
        [SerializeField] private GameObject _bossRoomForBottom;
        [SerializeField] private GameObject _bossRoomForLeft;
        [SerializeField] private GameObject _bossRoomForRight;

        [SerializeField] private GameObject _extractionForTop;
        [SerializeField] private GameObject _extractionForBottom;
        [SerializeField] private GameObject _extractionForLeft;
        [SerializeField] private GameObject _extractionForRight;

        #endregion

        #region Endless Mode Settings

        // When creating a new mode please create them using a different pattern such as fields for ? conditions then
        // descriptive
        [Header("Endless Mode Settings")]
        [SerializeField] private bool _endlessMode;
        
        // Enemy stat scaling 
        [Tooltip("Number of waves to clear until enemies start having their stats scaled")]
        [SerializeField] private int _waveClearCountUntilStatScaling = 15;
        [Tooltip("Determines how much enemy health gets increased every wave clear")]
        [SerializeField] private float _enemyHpScaleValue = 0.1f;
        [Tooltip("Determines how much enemy speed gets increased every wave clear")]
        [SerializeField] private float _enemySpeedScaleValue = 0.05f;
        [Tooltip("Determines how much elite enemy damage gets increased when the enemy stat scaling beings")]
        [SerializeField] private float _eliteEnemyDamageBaseScaleValue = 1.5f;
        [Tooltip("Determines how much elite enemy damage gets increased every wave clear")]
        [SerializeField] private float _eliteEnemyDamageScaleValue = 0.1f;
        [Tooltip("Determines how much boss health gets increased after cycling through the bosses the first time")]
        [SerializeField] private float _bossHpScaleValue = 0.3f;
        
        // Boss
        [FormerlySerializedAs("_draculaPrefabPosition")] 
        [SerializeField] private Transform _draculaStartPosition;
        [SerializeField] private DraculaTeaser _draculaTeaserPrefab;
        [SerializeField] private AssetReferenceGameObject _batSwarmPrefabAsset;
        [Tooltip("Determines whether to shuffle the order of the boss spawns")]
        [SerializeField] private bool _randomizeBossOrder;
        /// <summary>
        /// _endlessModeBossPrefabs is the full set of discovered bosses, filled in Start.
        /// _endlessModeAvailableBossPrefabs is the pool GetBossPrefab draws from and refills once
        /// it is empty.
        /// </summary>
        private List<Enemy> _endlessModeBossPrefabs = new List<Enemy>();
        private List<Enemy> _endlessModeAvailableBossPrefabs = new List<Enemy>();
        
        // Scale properties
        public bool ScaleRegularEnemyStats => _endlessMode && !(_roomCount < _waveClearCountUntilStatScaling);
        /// <summary>
        /// Holds once the room count reaches one full cycle of bosses. With
        /// WavesToClearBeforeBossEncounter 5 and 3 bosses it turns true at room 15. With no
        /// discovered bosses the product is zero, so it holds from the start of an endless run.
        /// </summary>
        public bool ScaleBossEnemyStats => _endlessMode && !(_roomCount < _levelData.WavesToClearBeforeBossEncounter * _endlessModeBossPrefabs.Count);
        /// <summary>
        /// Counts rooms from the scaling threshold, starting at 1. With the default threshold of
        /// 15, room 15 gives 1 and room 20 gives 6. Below the threshold the result is zero or
        /// negative, so callers should also check ScaleRegularEnemyStats.
        /// </summary>
        public int ScaleFactor => _roomCount - _waveClearCountUntilStatScaling + 1;
        public int WaveClearCountUntilStatScaling => _waveClearCountUntilStatScaling;
        /// <summary>
        /// With the default 0.1 per step and ScaleFactor 6, the health multiplier is 1 + 0.1 * 6 =
        /// 1.6. The speed multiplier below works the same way: 1 + 0.05 * 6 = 1.3.
        /// </summary>
        public float CalculatedRegularEnemyHpScaleValue => 1 + _enemyHpScaleValue * ScaleFactor;
        public float CalculatedBossEnemyHpScaleValue => 1 + _bossHpScaleValue;
        /// <summary>
        /// Elite damage starts from the base value rather than from 1. With the defaults and
        /// ScaleFactor 6 it is 1.5 + 0.1 * 6 = 2.1.
        /// </summary>
        public float CalculatedEliteEnemyDamageScaleValue => _eliteEnemyDamageBaseScaleValue + _eliteEnemyDamageScaleValue * ScaleFactor;
        public float CalculatedRegularEnemySpeedScaleValue => 1 + _enemySpeedScaleValue * ScaleFactor;
        
        /// <summary>
        /// True on the last room of each boss interval. With WavesToClearBeforeBossEncounter 5 it
        /// holds at room counts 4, 9, 14 and so on, because (4 + 1) % 5 == 0. The _roomCount &gt; 0
        /// check rules out room 0, which matters only when the interval is 1.
        /// </summary>
        public bool CanSpawnBossInEndlessMode => _endlessMode && ((_roomCount + 1) % _levelData.WavesToClearBeforeBossEncounter) == 0 && _roomCount > 0;
        public int BossArrowStartCount => Data.InitialBossArrowCount;
        public bool EndlessMode => _endlessMode;

        #endregion

        private Victim _spawnedVictim;
        /// <summary>
        /// Once set, GetRoomType's final room type changes from Extraction to Boss. SpawnVictim
        /// sets it, and so does the boss-room skip setup.
        /// </summary>
        private bool _hasSpawnedVictim;
        
        private CharacterData _chosenCharData;
        public Victim SpawnedVictim => _spawnedVictim;
        
        private CountdownTimer _countdownTimer;
        private Coroutine _healthDeductionTimer;
        /// <summary>
        /// Keeps SetupExtractionCountdownTimerEvents from attaching its handlers more than once,
        /// even though onVictimPickedUp can fire repeatedly.
        /// </summary>
        private bool _hasSetupExtractionCountdownTimerEvents;
        public event Action CountdownTimerElapsed;
        public bool TimerHasElapsed => _countdownTimer.HasElapsed;
        
        // Room Queries
        public bool NextRoomIsExtraction => (GetRoomType(1) == RoomType.Extraction);
        public bool NextRoomIsBoss => (GetRoomType(1) == RoomType.Boss);

        public FullscreenEffectLerp timerEffectManager;

        private BatSwarmOnEndlessModeExit _batSwarmPrefab;
        
        private void Awake()
        {
            // Loads the level data synchronously. Start, the scale properties and room generation
            // all read _levelData, so it must be filled here before any of them run.
            _levelData = _levelDataAsset.LoadAssetAsync<LevelData>().WaitForCompletion();

            if (_batSwarmPrefabAsset.RuntimeKeyIsValid())
            {
                _batSwarmPrefab = _batSwarmPrefabAsset.LoadAssetAsync<GameObject>().WaitForCompletion().GetComponent<BatSwarmOnEndlessModeExit>();
            }
            
            // Runs before any boss exists, so PlayBgm normally falls through to the level's own
            // music.
            PlayBgm(false);
            
            if (_endlessMode)
            {
                // Endless mode replaces the room placed in the scene with a random segment, so
                // Start's confiner and pathfinding setup act on the new room.
                RandomizeStartingRoom();
            }
        }

        private void Start()
        {
            if (!_endlessMode)
            {
                _totalRoomCount = _levelData.ExtractionRoomRequirement;
                // Each segment can land in several lists, one for every connector it has. Endless
                // mode never fills these lists.
                foreach (GameObject roomSegment in _roomSegments)
                {
                    if (roomSegment.GetComponent<RoomSegments>().TopConnector)
                        _forBottom.Add(roomSegment);
                    if (roomSegment.GetComponent<RoomSegments>().BottomConnector)
                        _forTop.Add(roomSegment);

                    if (roomSegment.GetComponent<RoomSegments>().LeftConnector)
                        _forRight.Add(roomSegment);
                    if (roomSegment.GetComponent<RoomSegments>().RightConnector)
                        _forLeft.Add(roomSegment);
                }
            }

            // The camera confiner is limited to the starting room's bounds;
            // RefreshRoomCameraBounds later invalidates its cache when those bounds change.
            Confiner.m_BoundingShape2D = CurrentRoom.CameraBoundCollider;

            if (!_endlessMode)
            {
                // Normal mode builds the first set of neighbour rooms here. This fills
                // _roomsGenerated through GenerateRoom, and GenerateRoom needs the lists filled
                // above.
                CurrentRoom.PlaceRoomGate("n");
                CurrentRoom.ShowGates();
                CurrentRoom.GenerateConnectedRooms();
            }

            // Room entry logic runs only when an A* pathfinding instance is active; path logging
            // is silenced first.
            if (AstarPath.active != null && AstarPath.active.gameObject != null)
            {
                AstarPath.active.logPathResults = PathLog.None;
                CurrentRoom.OnPlayerEnteredRoom();
            }

            Vector3 spawnPos = Vector3.zero;
            if (_playerStartPosition)
                spawnPos = _playerStartPosition.position;

            // defaults to the baseStatsData set at the startGame gamemanager object
            _chosenCharData = GameplayManager.CurrentCharacterData? GameplayManager.CurrentCharacterData :GameplayManager.Services._baseStatsData;
            
            if (_chosenCharData)
            {
                GameObject go = Instantiate(_chosenCharData.characterPrefab, spawnPos, Quaternion.identity);
                // The exp counter is parented to the new player with world position kept and then
                // bound to the player's transform. InitToCharacter is skipped when the prefab has
                // no AttachedExpCounter component.
                AsyncOperationHandle<GameObject> handle = Addressables.LoadAssetAsync<GameObject>("AttachedExpCounter");
                if (handle.IsValid())
                {
                    GameObject expCounter = Instantiate(handle.WaitForCompletion(), go.transform, true);
                    expCounter.GetComponent<AttachedExpCounter>()?.InitToCharacter(go.transform);
                }
                
                // The passive is parented to CharacterController.Services rather than to the local
                // go, so it relies on the spawned prefab having already registered itself as that
                // service.
                Instantiate(_chosenCharData.CharacterPassive.characterPassive, CharacterController.Services.transform);
            }

            // Goes through the property, so onRoomStatusChanged listeners hear the NotCleared
            // state at level start.
            RoomClearStatus = RoomStatus.NotCleared;

            _countdownTimer = new CountdownTimer();
            // The timer is created before any listener is hooked to it: picking up a victim
            // attaches the health-drain handlers, and clearing a room stops the countdown.
            onVictimPickedUp.AddListener(SetupExtractionCountdownTimerEvents);
            GameplayManager.Services. OnRoomCleared.AddListener(_countdownTimer.StopTimer);

            _countdownTimer.OnTimerElapsedEvent += OnCountdownTimerElapsedEvent;

            CurrentRunNightmareModeData nightmareModeData = CurrentRunNightmareModeData.Get();
            
            // Runs before StartWave so the nightmare timer adjustment is already in
            // ExtractionTimerAddition when the first countdown reads GetTimerStartValue.
            InitializeNightmareModeTicktock();
            
            CollectiblesManager.Services.Initialize();
            CollectiblesManager.Services.InitializeNightmareMode(!nightmareModeData.NoSpawnPowerUps);
            LevelUpManager.Services.InitializeNightmareMode(!nightmareModeData.NoSpawnPowerUps);
            
            TalentsManager.Services.InitializeTalents();
            TalentsManager.Services.InitializeNightmareMode(!nightmareModeData.BanishAllTalents,
                !nightmareModeData.AllTalentsNoLevelUp);
            
            ProgressionManager.Services.OnLevelStart();
            GatewayManager.Services.SyncGameTexts();
            
            AchievementsManager.Services.InitializeRun();
            
            // Normal mode starts combat right away. Endless mode waits behind the Dracula teaser,
            // which also turns off player input.
            if (!_endlessMode)
                StartWave();
            else
            {
                // Start dracula encounter
                SpawnDraculaTeaser();
                
                // Only bosses the player has discovered go into the endless rotation. An empty
                // result makes GetBossPrefab fall back to the first boss in BossList.
                _endlessModeBossPrefabs = _levelData.BossList
                    .Where(boss => boss.Data.HasDiscover)
                    .ToList();
            }
            
            OnLevelStart.Invoke();
        }

        void OnDisable()
        {
            // Removes every listener on onPlayerChangedRoom, including any added in the Inspector,
            // so the event stays silent if this component is enabled again.
            onPlayerChangedRoom.RemoveAllListeners();
            UnsubscribeFromHealthDeductionTimerEvents();
        }

        void OnDestroy() // Runs when the scene ends
        {
            CollectiblesManager.Services.Deinitialize();
            VisualEffectsManager.Services.OnLevelDestroyed();
            ProgressionManager.Services.OnLevelEnd();
        }

        #region Updates

        private void Update()
        {
            Countdown();
            TryRefreshRoomCameraBounds();
        }

        /// <summary>
        /// Compares the collider's width-to-height ratio with the screen's. Extents of 16 by 9 give
        /// 1.78, which matches a 1920 by 1080 screen, so nothing happens. On any frame where the
        /// two differ, the bounds are rebuilt.
        /// </summary>
        private void TryRefreshRoomCameraBounds()
        {
            if (CurrentRoom == null) return;
            if (CurrentRoom.CameraBoundCollider == null) return;
            
            Bounds collisionBounds = CurrentRoom.CameraBoundCollider.bounds;
            Vector3 collisionExtentBounds = collisionBounds.extents;
            float aspectRatio = collisionExtentBounds.x / collisionExtentBounds.y;
            float cameraAspectRatio = (float) Screen.width / (float) Screen.height;

            if (!Mathf.Approximately(aspectRatio, cameraAspectRatio))
            {
                RefreshRoomCameraBounds();
            }
        }

        public void RefreshRoomCameraBounds(bool isEndlessMode = false)
        {
            if (CurrentRoom == null) return;
            
            CurrentRoom.RefreshCameraBounds(isEndlessMode);
            // The confiner caches its computed path, so after the room resizes its collider the
            // cache is invalidated to pick up the new shape.
            Confiner.InvalidatePathCache();
        }
        #endregion
        #region Wave Management
        public void StartWave()
        {
            // The coroutine waits one frame before looking up the camera brain's active virtual
            // camera.
            StartCoroutine(DelayCameraAttach(CharacterController.Services.gameObject));
            
            CurrentRunNightmareModeData nightmareModeData = CurrentRunNightmareModeData.Get();
            
            WeaponManager.Services.Initialize(_chosenCharData.StartingWeapons, CharacterController.Services.WeaponTransform);
            WeaponManager.Services.InitializeNightmareMode(nightmareModeData);

            EvolutionManager.Services.Initialize(CharacterController.Services.WeaponTransform);
            
            PlayerPersistentProgressionStats persistentProgressionStats = GameplayManager.playerStats;
            // Assumes the character has at least one starting weapon; only the first one is marked
            // as discovered.
            if (!GameplayManager.playerStats.GetWeaponHasDiscover(_chosenCharData.StartingWeapons[0].WeaponID))
                persistentProgressionStats.SetWeaponHasDiscover(_chosenCharData.StartingWeapons[0].WeaponID);
            CharacterController.Services. EnableInput();

            EnemyManager.Services.Initialize();
            
            GameplayManager.Services.Initialize();
            GameplayManager.Services.InitializeNightmareMode(nightmareModeData);
            
            //FAMILIAR MANAGER
            FamiliarManager.Services.Initialize(
                CharacterController.Services. CenterTransform, 
                CharacterController.Services. WeaponTransform
            );
            // In normal mode this starts a countdown only if a victim is already being carried, so
            // a fresh run normally starts with no countdown.
            StartTimer();
        }

        public void OnGameOver()
        {
            AchievementsManager.Services.DeinitializeRun();
            
            StopTimer();
        }

        #endregion
        #region Generation and Room Changes
        
        private void RandomizeStartingRoom()
        {
            // The room placed in the scene is destroyed. The replacement is parented under this
            // manager, like every generated room.
            Destroy(CurrentRoom.gameObject);
            int index = UnityEngine.Random.Range(0, _roomSegments.Count);
            CurrentRoom = Instantiate(_roomSegments[index], transform).GetComponent<RoomSegments>();
        }
        
        public RoomSegments GenerateRoom(string targetRoom, bool copyExtractionValues, Transform connector)
        {
            // The type is chosen for the room after the current one (offset 1), which is how the
            // final rooms become extraction or boss rooms.
            RoomType roomType = GetRoomType(1);
            GameObject roomPrefab = GetRoomPrefab(roomType, targetRoom);

            // Covers an unknown direction string and unset extraction or boss prefabs. Callers
            // must handle a null result.
            if (roomPrefab == null) return null;
            
            GameObject generatedRoom = Instantiate(roomPrefab, transform);
            RoomSegments roomSegment = null;
            if (generatedRoom.TryGetComponent(out roomSegment))
            {
                SetupRoom(roomSegment, roomType, targetRoom, copyExtractionValues, connector);
                roomSegment.Initialize();
            }
            
            return roomSegment;
        }

        public RoomType GetRoomType(int offset = 0)
        {
            RoomType roomType = RoomType.Normal;
            
            // With _totalRoomCount 5 and _roomCount 3, offset 1 gives 4 >= 4, so the next room is
            // Extraction until a victim has spawned and Boss after that. At _roomCount 2 it gives
            // 3 < 4, so the next room is Normal.
            if (_roomCount + offset >= _totalRoomCount - 1)
            {
                if (!_hasSpawnedVictim)
                    roomType = RoomType.Extraction;
                else
                    roomType = RoomType.Boss;
            }

            return roomType;
        }

        public GameObject GetRoomPrefab(RoomType roomType, string targetDirection)
        {
            GameObject prefab;
            // Directions must match "Top", "Bottom", "Left" or "Right" exactly; anything else
            // returns null. Normal rooms are picked at random from the matching list, so an empty
            // list makes Random.Range(0, 0) return 0 and the index fails. Extraction and boss
            // rooms use fixed prefabs.
            switch(targetDirection)
            {
                case "Top":
                    switch (roomType)
                    {
                        case RoomType.Normal:
                            prefab = _forTop[UnityEngine.Random.Range(0, _forTop.Count)];
                            break;
                        case RoomType.Extraction:
                            prefab = _extractionForTop;
                            break;
                        default:
                            prefab = _bossRoomForTop;
                            break;
                    }
                    return prefab;
                case "Bottom":
                    switch (roomType)
                    {
                        case RoomType.Normal:
                            prefab = _forBottom[UnityEngine.Random.Range(0, _forBottom.Count)];
                            break;
                        case RoomType.Extraction:
                            prefab = _extractionForBottom;
                            break;
                        default:
                            prefab = _bossRoomForBottom;
                            break;
                    }
                    return prefab;
                case "Left":
                    switch (roomType)
                    {
                        case RoomType.Normal:
                            prefab = _forLeft[UnityEngine.Random.Range(0, _forLeft.Count)];
                            break;
                        case RoomType.Extraction:
                            prefab = _extractionForLeft;
                            break;
                        default:
                            prefab = _bossRoomForLeft;
                            break;
                    }
                    return prefab;
                case "Right":
                    switch (roomType)
                    {
                        case RoomType.Normal:
                            prefab = _forRight[UnityEngine.Random.Range(0, _forRight.Count)];
                            break;
                        case RoomType.Extraction:
                            prefab = _extractionForRight;
                            break;
                        default:
                            prefab = _bossRoomForRight;
                            break;
                    }
                    return prefab;
            }
            return null;
        }

        public void SetupRoom(RoomSegments roomSegment, RoomType roomType, string targetDirection, bool copyExtractionValues, Transform connector)
        {
            // Without a connector on the current room the new room is left where it was
            // instantiated, is not registered in _roomsGenerated and gets no coordinate.
            if (connector == null) return;

            Vector2Int coordinate = CurrentRoom.Coordinates;
            Transform generatedRoomConnector = null;

            // The new room joins by its opposite side and sits one grid step from the current
            // room. Generating toward "Left" from (0,0) uses the new room's right connector and
            // gives coordinate (-1,0).
            switch (targetDirection)
            {
                case "Top":
                    generatedRoomConnector = roomSegment.BottomConnectorPosition;
                    coordinate.y += 1;

                    break;
                case "Bottom":
                    generatedRoomConnector = roomSegment.TopConnectorPosition;
                    coordinate.y -= 1;

                    break;
                case "Left":
                    generatedRoomConnector = roomSegment.RightConnectorPosition;
                    coordinate.x -= 1;

                    break;
                case "Right":
                    generatedRoomConnector = roomSegment.LeftConnectorPosition;
                    coordinate.x += 1;

                    break;
            }

            // A prefab lacking the matching connector is left unplaced and unregistered.
            if (generatedRoomConnector == null)
            {
                return;
            }

            roomSegment.isExtractionRoom = (roomType == RoomType.Extraction) ? true : false;
            roomSegment.Coordinates = coordinate;
            _roomsGenerated.Add(roomSegment);

            // Moves the new room so its connector lands on the current room's connector.
            // Connectors at (10,0,0) and (-5,0,0) give an offset of (15,0,0).
            Vector3 offset = connector.position - generatedRoomConnector.position;
            roomSegment.transform.position += offset;
            
            // Only Normal rooms inherit the extraction-point and save-path flags from the
            // connector they attach to. If either side lacks a RoomConnectors component, nothing
            // is copied.
            if (copyExtractionValues && roomType == RoomType.Normal)
            {
                RoomConnectors roomConnectorCompSegments = connector.GetComponent<RoomConnectors>();
                RoomConnectors roomConnectorCompNewSegments = generatedRoomConnector.GetComponent<RoomConnectors>();

                if (roomConnectorCompSegments == null || roomConnectorCompNewSegments == null) return;
                
                roomConnectorCompNewSegments.SetIsExtractionPoint(roomConnectorCompSegments.IsExtractionPoint());
                roomConnectorCompNewSegments.SetIsSavePath(roomConnectorCompSegments.IsSavePath());
            }
        }

        public void ChangeCurrentRoom(RoomSegments room, bool ignoreCoordinates)
        {
            if (room == null) return;

            // Rooms move down a chain: the old previous room is unloaded and destroyed, the
            // current room becomes the previous one with its connectors disabled, and the target
            // becomes current.
            if (PreviousRoom != null)
            {
                PreviousRoom.UnloadAStarPathNavMeshData();
                Destroy(PreviousRoom.gameObject);
            }

            PreviousRoom = CurrentRoom;
            PreviousRoom.DisableConnectors();
            
            // With ignoreCoordinates the target becomes current directly and the other generated
            // rooms are not destroyed here. The Clear below still drops them from _roomsGenerated.
            if (ignoreCoordinates)
                CurrentRoom = room;
            else
                RemoveGeneratedRooms(room);           
            
            RefreshRoomCameraBounds();
            _roomsGenerated.Clear();
        }
        
        public void RemoveGeneratedRooms(RoomSegments room)
        {
            // A room counts as the chosen one by coordinate match, not by reference. Every other
            // generated room is destroyed. If none match, CurrentRoom stays as it was while all
            // generated rooms are removed.
            foreach (RoomSegments roomSegment in _roomsGenerated)
            {
                if (roomSegment.Coordinates == room.Coordinates)
                    CurrentRoom = room;
                else
                    Destroy(roomSegment.gameObject);
            }
            _roomsGenerated.Clear();
        }

        public void ResetRoom(RoomSegments roomPrefab)
        {
            // Resetting is refused once the room is cleared and for extraction or boss rooms.
            // Otherwise a fresh copy of roomPrefab is built at the current room's position.
            if (RoomClearStatus == RoomStatus.Cleared || CurrentRoom.isExtractionRoom || CurrentRoom.isBossRoom) return;
            
            RoomSegments newRoom = Instantiate(roomPrefab, CurrentRoom.transform.position, Quaternion.identity);
            newRoom.transform.SetParent(transform);
            
            if (PreviousRoom != null)
            {
                PreviousRoom.UnloadAStarPathNavMeshData();
                Destroy(PreviousRoom.gameObject);
            }
            
            // All rooms around the current one are destroyed before the current room itself, so
            // the fresh room starts with no neighbours and, in normal mode, generates new ones
            // below.
            foreach (RoomSegments roomSegment in _roomsGenerated)
                Destroy(roomSegment.gameObject);
            _roomsGenerated.Clear();

            if (CurrentRoom != null)
            {
                CurrentRoom.UnloadAStarPathNavMeshData();
                Destroy(CurrentRoom.gameObject);
            }    
            
            CurrentRoom = newRoom;

            Confiner.m_BoundingShape2D = CurrentRoom.CameraBoundCollider;
            
            if (!_endlessMode)
            {
                CurrentRoom.PlaceRoomGate("n");
                CurrentRoom.ShowGates();
                CurrentRoom.GenerateConnectedRooms();            
            }

            if (RoomClearStatus == RoomStatus.Cleared) return;
            
            if (AstarPath.active != null && AstarPath.active.gameObject != null)
            {
                CurrentRoom.OnPlayerEnteredRoom();
            }
            
            // The player is moved to a random spawn point of the new room. Living enemies are
            // killed and a new wave starts, so the reset replays the room from the beginning.
            int randomSpawnPoint = UnityEngine.Random.Range(0, newRoom.SpawnPoints.Count);
            CharacterController.Services.transform.position = newRoom.SpawnPoints[randomSpawnPoint].position;
           
            EnemyManager.Services. KillAllEnemies(0f, true);
            EnemyManager.Services. BeginNewEnemyWaveFromRoomChange();

            GameplayUIManager.Services. RoomProgressGauge_SetActive(true);

            // A reset during extraction restarts the countdown from its full start value, not from
            // where it was.
            if (isCarryingVictim) StartTimer();
        }

        public void UpdateTotalRoomCount()
        {
            // Adds the shorter of the two route lengths. With save 3 and kill 2 this adds 2.
            // StartExtractionSave then adds the difference of 1, while StartExtractionKill adds
            // nothing, so the total matches whichever route was picked.
            _totalRoomCount += Mathf.Min(_levelData.SaveRouteRoomRequirement, _levelData.KillRouteRoomRequirement);
        }
        #endregion
        #region Stage Challenge
        public void SetRoomTypesOfGeneratedRooms()
        {
            StageChallengeRoomSpawnData roomTypeSpawnData = Data.StageChallengeRoomDataContainer.GetSpawnData();
            
            if (CurrentRoom.isExtractionRoom || roomTypeSpawnData == null) return;

            // Shuffles by giving each room a random sort key, so it does not matter which room
            // GenerateRoom created first.
            List <RoomSegments> shuffledRooms = _roomsGenerated.OrderBy(x => UnityEngine.Random.Range(0, int.MaxValue)).
                ToList();

            if (shuffledRooms.Count == 0) return;
            
            if (shuffledRooms.Count == 1)
            {
                // A single exit is Normal 40% of the time (a roll of 0.4 or less); otherwise it
                // gets a random type from the spawn data.
                shuffledRooms[0].Type = UnityEngine.Random.Range(0f, 1f) <= 0.4f
                    ? RoomSegments.RoomType.Normal
                    : roomTypeSpawnData.GetRandomRoomType(Data);
                
                return;
            }

            bool hasSetNormalRoomType = false;
            foreach (RoomSegments room in shuffledRooms)
            {
                // With two or more rooms AvailablePaths is above 1, so the first room in shuffled
                // order always becomes Normal. Every later room gets a random type.
                if (roomTypeSpawnData == null ||
                    (roomTypeSpawnData.GuaranteedNormalRoom || AvailablePaths > 1) && !hasSetNormalRoomType)
                {
                    room.Type = RoomSegments.RoomType.Normal;
                    hasSetNormalRoomType = true;
                }
                else
                    room.Type = roomTypeSpawnData.GetRandomRoomType(Data);
            }
        }
        #endregion
        #region Extraction
        public void SpawnVictim(Vector3 pos)
        {
            // A level's exclusive victim replaces the default only when the current character is
            // that victim's exception character.
            if (_levelData.victimInfo.HasExclusiveVictim && _levelData.victimInfo.ExceptionCharacter == GameplayManager.CurrentCharacterData)
            {
                _spawnedVictim = Instantiate(_levelData.victimInfo.VictimToSpawn.victimPrefab, pos,
                    quaternion.identity);
            }
            else
            {
                _spawnedVictim = Instantiate(_levelData.Victim.victimPrefab, pos, quaternion.identity);
            }

            DiscoverVictim();
            // Once set, GetRoomType returns Boss instead of Extraction for the final room, and the
            // arrow connector then points the player to the victim.
            _hasSpawnedVictim = true;
            GameplayManager.Services.victimArrowManager.SpawnVictimArrowConnector(_spawnedVictim.transform);
        }
        
        public void DiscoverVictim()
        {
            // Uses the spawned victim's id when one exists and falls back to the level's default
            // victim. The id is only written if it was not already discovered.
            var victimId = _spawnedVictim != null ? _spawnedVictim.VictimData.victimId : _levelData.Victim.victimId;
            if (!GameplayManager.GetPlayerPersistenceStats().GetVictimHasDiscover(victimId))
                GameplayManager.GetPlayerPersistenceStats().SetEncounterVictimDiscover(victimId);
        }

        #endregion
        #region Countdown
        public float GetTimerStartValue(bool withModifier = true)
        {
            float modifierValue = withModifier ? ExtractionTimerAddition : 0f;
               
            // The countdown length is the base time plus the modifier. With ExtractionTime 60 and
            // an addition of 15, this returns 75. Inside a boss room, BossFightTime is used as the
            // base instead.
            if (CurrentRoom == null)
                return _levelData.ExtractionTime + modifierValue;
            
            return (CurrentRoom.isBossRoom ? _levelData.BossFightTime : _levelData.ExtractionTime) + modifierValue;
        }
        
        public void StartTimer()
        {
            // Taken together, these two checks mean the countdown starts only in normal mode and
            // only while a victim is being carried.
            if (!isCarryingVictim && !EndlessMode)
                return;

            if (EndlessMode)
                return;
            
            _countdownTimer.StartCountdown(GetTimerStartValue());
        }

        /// <summary>
        /// Starts the countdown from the given time exactly, without adding
        /// ExtractionTimerAddition.
        /// </summary>
        public void StartTimerNoModifiers(float time)
        {
            _countdownTimer.StartCountdown(time);
        }
        
        public void SetTimerValue()
        {
            _countdownTimer.SetTimerValue(GetTimerStartValue(), true);
        }
        
        public void StopTimer()
        {
            _countdownTimer.StopTimer();
        }
        #endregion

        private void InitializeNightmareModeTicktock()
        {
            CurrentRunNightmareModeData nightmareModeRun = CurrentRunNightmareModeData.Get();
            
            // Runs once per level from Start. The nightmare value is added to the modifier that
            // every later GetTimerStartValue call applies.
            ExtractionTimerAddition += nightmareModeRun.ExtractionTimerReduction;
        }

        #region Bug

        public void SpawnRareSkeletonBugNormal(Vector3 pos)
        {
            var runRareBug = CurrentRunRareBug.Get();
            bool canSpawn = runRareBug.CanSpawnSkeletonOnNormalModeRun &&
                            GameplayManager.CurrentCharacterData.RareBugData.CanReceiveRareBugs;

            // Random.Range(0, 100) gives an integer from 0 to 99, and the check uses <=, so a
            // spawn rate of 10 passes on 11 of the 100 values. The character must also be able to
            // receive rare bugs and have them unlocked.
            if ((UnityEngine.Random.Range(0, 100) <= runRareBug.RareSkeletonSpawnRate) &&  canSpawn &&
                GameplayManager.CurrentCharacterData.RareBugData.IsUnlocked)
            {
                Enemy go = Instantiate(GetRareSkeletonPrefab(), pos, Quaternion.identity);
                runRareBug.ActiveSkeletons.Add(go);
                CurrentRunTransientData.Get().OnEnemyDiscover(go.Data.UniqueId);
                OnRareSkeletonAppear?.Invoke();
            }
        }
        
        /// <summary>
        /// Same roll and registration as the normal-mode version. It differs only in reading the
        /// endless-run permission flag.
        /// </summary>
        public void SpawnRareSkeletonEndless(Vector3 pos)
        {
            var runRareBug = CurrentRunRareBug.Get();
            bool canSpawn = runRareBug.CanSpawnSkeletonOnEndlessRun &&
                            GameplayManager.CurrentCharacterData.RareBugData.CanReceiveRareBugs;

            if ((UnityEngine.Random.Range(0, 100) <= runRareBug.RareSkeletonSpawnRate) &&  canSpawn &&
                GameplayManager.CurrentCharacterData.RareBugData.IsUnlocked)
            {
                Enemy go = Instantiate(GetRareSkeletonPrefab(), pos, Quaternion.identity);
                runRareBug.ActiveSkeletons.Add(go);
                CurrentRunTransientData.Get().OnEnemyDiscover(go.Data.UniqueId);
                OnRareSkeletonAppear?.Invoke();
            }
        }

        /// <summary>
        /// Active skeletons are deactivated, not destroyed, before the list is cleared.
        /// </summary>
        public void DestroyRareSkeletonNormalBug()
        {
            var runRareBug = CurrentRunRareBug.Get();
            
            if (runRareBug.HasCurrentlyActiveSkeleton)
            {
                foreach (var skeleton in runRareBug.ActiveSkeletons)
                {
                    skeleton.gameObject.SetActive(false);
                }
                
                runRareBug.ActiveSkeletons.Clear();
                
                //Allows to spawn another skeleton when a gold bug is dropped and another enemy is killed
                runRareBug.CanSpawnRareSkeleton = false;
            }
        }
        #endregion

        #region ExtractionSelection

        public void StartExtractionSave()
        {
            ExtractionPhaseSelection = ExtractionPhase.Save;

            int saveTier = _levelData.SaveRouteRoomRequirement;
            int killTier = _levelData.KillRouteRoomRequirement;

            // The route length difference is added only when saving is the longer route. See
            // UpdateTotalRoomCount for how the two combine.
            if (saveTier > killTier)
            {
                _totalRoomCount += saveTier - killTier;
            }

            AudioManager.Services.PlayOneShot(_spawnedVictim.VictimData.victimPrefab.OnExtractionSavedSfxClip, null, false);
            
            CurrentRunTransientData.Get().OnSaveVictim(_spawnedVictim.VictimData.victimId.ToString());
            SaveVictim?.Invoke();
        }
        
        public void StartExtractionKill()
        {
            ExtractionPhaseSelection = ExtractionPhase.Kill;
            
            int saveTier = _levelData.SaveRouteRoomRequirement;
            int killTier = _levelData.KillRouteRoomRequirement;

            if (killTier > saveTier)
            {
                _totalRoomCount += killTier - saveTier;
            }
            
            // Choosing to sacrifice the victim heals the player by their full max health and
            // grants one extra reroll for the run.
            GameplayManager.Services.AddHp(GameplayManager.CurrentCharacterData.MaxHealth);

            AudioManager.Services.PlayOneShot(_spawnedVictim.VictimData.victimPrefab.OnExtractionKilledSfxClip, null, false);

            CurrentRunTransientData runData = CurrentRunTransientData.Get();
            runData.OnDoomVictim(_spawnedVictim.VictimData.victimId.ToString());
            runData.RerollsRemaining++;
            
            SacrificeVictim?.Invoke();
        }
        #endregion
        
        private void Countdown()
        {
            // While the room is cleared the countdown does not tick, so clearing a room pauses it.
            if (RoomClearStatus == RoomStatus.Cleared) return;
            _countdownTimer.Update();
        }
        
        private void OnCountdownTimerElapsedEvent()
        {
            CountdownTimerElapsed?.Invoke();
        }
        #region Boss

        public void SpawnBoss(Vector3 pos)
        {
            // In endless mode the boss's death goes to EnemyManager's endless handler and normal
            // wave spawning pauses. In normal mode, the death ends the level through
            // OnBossDefeatedInNormalMode.
            Enemy boss = Instantiate(GetBossPrefab(), pos, Quaternion.identity);
            
            if (!EndlessMode)
            {
                boss.OnDead.AddListener(OnBossDefeatedInNormalMode);
                boss.OnDead.AddListener(EnemyManager.Services.OnBossDefeated);
            }
            else
            {
                boss.OnDead.AddListener(EnemyManager.Services.OnBossDefeatedInEndlessMode);
                EnemyManager.Services.ToggleSpawningForWave(false);
            }
            
            EnemyManager.Services.Boss = boss;
            EnemyManager.Services.AddAliveEnemy(boss);
            GameplayManager.playerStats.SetBossEncounter(boss.Data.UniqueId);
           
            // For the boss with this id, the boss arrow manager is set to arrowNearestToPlayer,
            // and the boss arrow connector is skipped further down.
            if (boss.Data.UniqueId == "DraculaFamiliars")
            {
                GameplayManager.Services.bossArrowManager.arrowNearestToPlayer = true;
            }
            else
            {
                GameplayManager.Services.bossArrowManager.arrowNearestToPlayer = false;
            }
            
            // boss UI
            GameObject bossUIobj = Resources.Load<GameObject>("BossFightCanvas");
            // If the canvas resource cannot be loaded, the method returns before bossTransform and
            // the boss arrow connector are set.
            if (!bossUIobj)
                return;

            BossFightCanvas bossUI = Instantiate(bossUIobj, Vector3.zero, Quaternion.identity).GetComponent<BossFightCanvas>();
            if (bossUI)
                bossUI.InitToBoss(boss);
            
            UtilityManager.Services. bossTransform = boss.transform;
            
            // Don't spawn arrow connectors for Dracula
            if (boss.Data.UniqueId != "DraculaFamiliars")
                GameplayManager.Services.bossArrowManager.SpawnBossArrowConnector(UtilityManager.Services.bossTransform);
            
        }

        private void OnBossDefeatedInNormalMode()
        {
            // Records the win in the run data, including how many nightmare settings are active
            // and a no-power-ups counter. It then stops play and removes arrows before the victory
            // sequence starts.
            var bossId = EnemyManager.Services.Boss.Data.UniqueId;
            var level = _levelData.LevelId;
            BossDefeatedType bossDefeatedType = GetBossDefeatedType();

            // Update boss data
            CurrentRunTransientData currentRunTransientData = CurrentRunTransientData.Get(); 
            currentRunTransientData.SetLevelClearedWithWeapons();
            currentRunTransientData.SetLevelClearedWithTalents();
            currentRunTransientData.SetBossDefeated(bossId, level, bossDefeatedType);
            currentRunTransientData.SetLevelHasBeatenWithCharacter(level, GameplayManager.CurrentCharacterData.CharacterID);
            
            currentRunTransientData.SetLevelClearedWithNightmareModes(level, 
                NightmareModeData.Get().AllSettingsData.Count(nightmareModeSettingsData => nightmareModeSettingsData.IsActive()));
            
            //Achievements
            if (currentRunTransientData.powerUpsPickedUp.Count == 0)
                GameplayManager.playerStats. AddNoPowerUpsOnRunCounter(level);
            
            GameplayManager.Services.SetLevelClearedTime();
            GameplayManager.Services.IncrementInvincibilityCounter(1);
            GameplayManager.Services.SetStopPlaying();
            WeaponManager.Services.DisableWeapons();
            GameplayManager.Services.bossArrowManager.RemoveAllBossArrowConnector();
            GameplayManager.Services.victimArrowManager.RemoveAllVictimArrowConnector();
            
            // The victory sequence takes about nine seconds in total: a 4-second pause with the
            // player frozen, then loot magnetized, then 5 more seconds before the win screen.
            StartCoroutine(CorDefeatBossLogicInNormalMode());
        }

        private BossDefeatedType GetBossDefeatedType()
        {
            if (_endlessMode)
                return BossDefeatedType.Endless;
                
            // The result depends on the route chosen at extraction. Any phase other than Save or
            // Kill is recorded as KillVictim.
            return ExtractionPhaseSelection switch
            {
                ExtractionPhase.Save => BossDefeatedType.SaveVictim,
                
                ExtractionPhase.Kill => BossDefeatedType.KillVictim,
                
                // Defaults to kill victim, this should not happen
                _ => BossDefeatedType.KillVictim
            };
        }
        
        private IEnumerator CorDefeatBossLogicInNormalMode()
        {
            IsWin = true;
            HideDreamEffect();
            _countdownTimer.StopTimer();

            UtilityManager.Services.SpawnBossCam();

            EnemyManager.Services.ToggleSpawning(false);
            EnemyManager.Services.Boss.StopRunning(100);

            CharacterController.Services.EnableOverrideMovement(Vector2.zero, false);
            CharacterAnimationController.Services.PreventUpdatingMovementAnimation = true;
            CharacterAnimationController.Services.UpdateCharacterAnimationToIdle();

            yield return new WaitForSeconds(4f);

            // Assigns the field directly, so onRoomStatusChanged does not fire. Countdown still
            // sees the room as cleared and stops ticking.
            _roomClearStatus = RoomStatus.Cleared;
            CharacterAnimationController.Services.PlayVictoryAnimation();

            CharacterController player = CharacterController.Services;

            foreach (BugCollectible bug in FindObjectsOfType<BugCollectible>())
                bug.MoveTowardsPlayer(player.transform);
            
            CollectiblesManager.Services.MagnetizeAllLoot();

            yield return new WaitForSeconds(5f);

            BossFightCanvas bossUI = FindObjectOfType<BossFightCanvas>();
            if (bossUI)
                bossUI.gameObject.SetActive(false); 
            
            GameplayManager.Services.SetGameStateAsGameOver(true);
            UtilityManager.Services.SpawnWinScreen();
            AudioManager.Services.PlaySfx("LevelUp", AudioManager.Services.OtherSoundEffectsList, null, 0);
        }

        public Enemy GetBossPrefab()
        {
            if (!EndlessMode)
                return _levelData.Boss;
            
            // Handle empty array and refill the array
            if (_endlessModeAvailableBossPrefabs == null || _endlessModeAvailableBossPrefabs.Count == 0)
            {
                // Refills the pool from the discovered bosses once it is empty. If none are
                // discovered, BossList[0] is used, which requires the level to list at least one
                // boss.
                _endlessModeAvailableBossPrefabs.AddRange(_endlessModeBossPrefabs);
                if (_endlessModeAvailableBossPrefabs.Count <= 0)
                {
                    _endlessModeAvailableBossPrefabs.Add(_levelData.BossList[0]);
                }
            }
            
            // Without randomization bosses come in list order. Either way, each boss in a cycle is
            // removed once drawn, so no boss repeats until the pool empties and refills.
            int index = _randomizeBossOrder ? UnityEngine.Random.Range(0, _endlessModeAvailableBossPrefabs.Count) : 0;
            Enemy boss = _endlessModeAvailableBossPrefabs[index];
            _endlessModeAvailableBossPrefabs.RemoveAt(index);
            return boss;
        }

        public Enemy GetRareSkeletonPrefab()
        {
            return _levelData.RareSkeletonBug;
        }
        
        public void SpawnDraculaTeaser()
        {
            // The teaser gets the confiner's virtual camera, and player input stays off until some
            // other code turns it back on.
            Instantiate(_draculaTeaserPrefab, _draculaStartPosition.position, Quaternion.identity)
                .SetCinemachineCamera(Confiner.GetComponent<CinemachineVirtualCamera>());
            
            CharacterController.Services.DisableInput();
        }

        public void SpawnBatSwarmOnEndlessModeExit()
        {
            Instantiate(_batSwarmPrefab, CharacterController.Services.GetPlayerPosition(), Quaternion.identity)
                        .SetCinemachineCamera(Confiner.GetComponent<CinemachineVirtualCamera>());
        }

        #endregion
        
        #region Audio
        public void PlayBgm(bool resumeFromLastTime)
        {
            // A live boss that provides its own music takes priority over the level's track.
            if (EnemyManager.Services.Boss is IHaveBgmMusic { } bgmMusicOwner)
            {
                AudioManager.Services.ChangeBGM(bgmMusicOwner.BgmMusicName, resumeFromLastTime);
                return;
            }
            AudioManager.Services.ChangeBGM(_levelData.LevelMusicName, resumeFromLastTime);
        }
        #endregion
        private IEnumerator DelayCameraAttach(GameObject target)
        {
            // Waits one frame. If no brain or no active virtual camera exists by then, the target
            // is not attached.
            yield return null;
            CinemachineBrain mainCam = CinemachineCore.Instance.GetActiveBrain(0);
            if (mainCam != null && mainCam.ActiveVirtualCamera != null)
            {
                mainCam.ActiveVirtualCamera.Follow = target.transform;
                mainCam.ActiveVirtualCamera.LookAt = target.transform;
            }
        }

        public void HideDreamEffect()
        {
            timerEffectManager.HideDreamEffect();
        }

        #region Health Deduction Timer

        /// <summary>
        /// Has to be called when extraction is selected in extraction room.
        /// Setup so the timer will deduct health upon falling to zero
        /// </summary>
        public void SetupExtractionCountdownTimerEvents()
        {
            // The guard makes this run only once, however many victims are picked up. It also
            // detaches HideTimerText, so stopping the timer no longer triggers that handler.
            if (_hasSetupExtractionCountdownTimerEvents) return;
            _countdownTimer.OnTimerElapsedEvent += StartHealthDeductionTimer;
            _countdownTimer.OnTimerStoppedEvent += EndHealthDeductionTimer;
            _countdownTimer.OnTimerStoppedEvent -= _countdownTimer.HideTimerText;
            _hasSetupExtractionCountdownTimerEvents = true;
        }
        
        public void SubscribeToHealthDeductionTimerEvents()
        {
            // No guard here, unlike SetupExtractionCountdownTimerEvents; each call adds the
            // handlers once more.
            _countdownTimer.OnTimerElapsedEvent += StartHealthDeductionTimer;
            _countdownTimer.OnTimerStoppedEvent += EndHealthDeductionTimer;
        }
        
        public void UnsubscribeFromHealthDeductionTimerEvents()
        {
            _countdownTimer.OnTimerElapsedEvent -= StartHealthDeductionTimer;
            _countdownTimer.OnTimerStoppedEvent -= EndHealthDeductionTimer;
        }

        /// <summary>
        /// Called when timer elapsed
        /// </summary>
        public void StartHealthDeductionTimer()
        {
            timerEffectManager.ShowDreamEffect();
            
            // Only one drain coroutine runs at a time; calling this again while draining only
            // shows the effect again.
            if (_healthDeductionTimer == null)
                _healthDeductionTimer = StartCoroutine(Co_HealthDeductionTimer());
        }

        /// <summary>
        /// Called when timer stopped
        /// </summary>
        public void EndHealthDeductionTimer()
        {
            timerEffectManager.HideDreamEffect();
            
            // Clearing the handle lets a later StartHealthDeductionTimer start a new coroutine.
            if (_healthDeductionTimer != null)
                StopCoroutine(_healthDeductionTimer);
            _healthDeductionTimer = null;
        }

        private IEnumerator Co_HealthDeductionTimer()
        {
            while (true)
            {
                // Counts down using frame time. Each time it reaches zero, the player takes
                // _extractionTimerOverDamage (5 by default) as contact damage, and the count
                // resets to one second.
                _healthDeductionCountdown -= Time.deltaTime;
                
                if (_healthDeductionCountdown <= 0)
                {
                    _healthDeductionCountdown = 1f; // Reset Countdown to 1 second
                    GameplayManager.Services.ReduceHp(_extractionTimerOverDamage, false, true, DamageType.Contact);
                }
                
                yield return null;
            }
        }
        #endregion
        public void SetupToSkipToExtractionRoom()
        {
            // Sets the count two below the requirement, so GetRoomType(1) gives requirement - 1 >=
            // _totalRoomCount - 1. The next generated room is then the extraction room, as long as
            // the total still equals ExtractionRoomRequirement.
            RoomCount = _levelData.ExtractionRoomRequirement - 2; 
        }

        public void SetupToSkipToBossRoom()
        {
            StartTimer();
            isCarryingVictim = true;
            _hasSpawnedVictim = true;
            ExtractionPhaseSelection = ExtractionPhase.Save; 

            // Sets the save route as chosen and marks the victim as spawned. If the total equals
            // ExtractionRoomRequirement plus SaveRouteRoomRequirement, GetRoomType(1) then reaches
            // the final index and the next room is the boss room.
            RoomCount = _levelData.ExtractionRoomRequirement + _levelData.SaveRouteRoomRequirement - 2; 
        }
    }
}
