/*
 * Spawns and tracks enemies for the current room. Initialize starts a coroutine that spends a
 * per-room HP budget: before each spawn it waits for the enemy's HP divided by an HP-per-second
 * rate, then places the enemy. Enemies come from object pools keyed by EnemyData and are placed at
 * the room's spawn points or at random open spots on screen. Each spawn is held in a set that this
 * manager steps for pathfinding every frame while play is running. The budget and rate come from
 * the room's balance config, scaled by the modifier container or by how far endless mode runs past
 * the last config. Caps on spawned HP and live count hold spawns back, and the kill-all helpers
 * empty the set and the budget.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PoolingTools;
using CalveDex.Services.Game;
using UnityEngine;
using UnityEngine.Events;
using Pathfinding;

namespace CalveDex.Managers
{
    public class EnemyManager : MonoBehaviour
    {
		#region Instance

		private static EnemyManager _;
		/// <summary>
		/// Looks the instance up through the service registry on first use and caches it in a
		/// static field. A null result is looked up again on the next access.
		/// </summary>
		public static EnemyManager Services
		{
			get
            {
				if( _ == null )
                {
					_ = CalveDex.Services.Game.Services.Get<EnemyManager>();
				}

				return _;
            }
		}

		#endregion Instance

		#region Prefabs Configurables

        #region Wave Max HP Spawn Limit

        /// <summary>
        /// When false, CanSpawnWaveEnemy accepts every spawn, skipping both the HP cap and the
        /// count cap below.
        /// </summary>
        [SerializeField]
        private bool _isEnableEnemyWaveSpawnLimit = true;
        [SerializeField]        
        private float _waveEnemyMaxHpSpawnLimit = 6320f;
        [SerializeField]
        private int _waveEnemyCountLimit = 200;

        [SerializeField]
        private float _bossWaveEnemyMaxHpSpawnLimit = 4740f;       
        [SerializeField]
        private int _bossWaveEnemyCountLimit = 150;

        [Tooltip("Determines how many enemies there need to be on screen when kill wiping to consider killing multiple enemies per update")] 
        [SerializeField] 
        private float _multipleKillsOnKillAllThreshold = 75f;

        #endregion Wave Max HP Spawn Limit

        #endregion

        #region Public Properties

        /// <summary>
        /// A negative value means no override. A positive value replaces the HP-based delay in the
        /// non-wave spawn branch with 1 / value seconds, e.g. 4 gives one spawn every 0.25 s.
        /// </summary>
        public float ManualOverrideSpawnPerSec => _manualOverrideSpawnPerSec;
        private float _manualOverrideSpawnPerSec = -1f;

        /// <summary>
        /// Scaled HP of spawned enemies: added at spawn, reduced by each enemy's InitialHP in
        /// RemoveEnemy, and zeroed by the kill-all paths. CanSpawnWaveEnemy compares it against the
        /// HP caps.
        /// </summary>
        public float TotalSpawnedEnemiesInitialHp { get; private set; } = 0;

        /// <summary>
        /// HP budget left in this wave. Spawning continues while it is above zero, and it is set to
        /// -1 when no wave entry fits, which ends wave spawning.
        /// </summary>
        public float RemainingTotalSpawnHpPool { get; private set; } = 0;

        public float BasicEnemyMaxHPMultiplier
        {
            get;
            set;
        } = 1;

        public int RemainingMonstersFromWave
        {
            get => _remainingMonstersFromWave;
            set => _remainingMonstersFromWave = value;
        }

        /// <summary>
        /// Budget at wave start, stored so SpawnEnemy can compute how much of the wave is left when
        /// deciding on elites.
        /// </summary>
        public float OriginalTotalSpawnHpPool { get; private set; } = 0;

        /// <summary>
        /// Read only when a wave is set up, so a change takes effect from the next wave.
        /// </summary>
        public float TotalRoomHpMultiplier { get; set; } = 1;

        /// <summary>
        /// HP budget released per second. The wait before a spawn is the enemy's HP divided by
        /// this, e.g. 120 HP at 40 gives 3 s.
        /// </summary>
        private float _spawnHpPerSec;

        /// <summary>
        /// Counts only active and enabled entries, whereas the caps and the room-clear check use
        /// the raw set count.
        /// </summary>
        public int EnemiesAliveCount => _enemiesAlive.Count(enemy => enemy.isActiveAndEnabled);

        public IEnumerable<Enemy> EnemiesAlive => _enemiesAlive;

        /// <summary>
        /// A set, so an enemy added again through AddAliveEnemy or a spawn path is held once.
        /// </summary>
        private readonly HashSet<Enemy> _enemiesAlive = new HashSet<Enemy>();

        private int _remainingMonstersFromWave;
        private int _remainingEliteEnemiesToSpawn;

        /// <summary>
        /// Raised only by a wave spawn in SpawnEnemy that takes the budget to zero or below.
        /// </summary>
        public event Action OnNoMoreEnemiesToSpawn;

        public bool SpawningEnabled => _spawningEnabled;

        #endregion Public Properties

        #region Unity Lifecycle

        private void Awake()
        {
            // Combined mask that TryGetRandomSpawnPositionOnScreen uses to reject spots
            // overlapping walls or gates.
            environmentLayer = LayerMask.GetMask("Environment") | LayerMask.GetMask("Gate");
        }

        private void Start()
        {
            if (LevelManager.Services != null)
            {
                LevelManager.Services.onPlayerChangedRoom.AddListener(UpdateRoomProgress);
            }

            // TryGetRandomSpawnPositionOnScreen reads this camera, so on-screen placement needs
            // Start to have run.
            _cam = Camera.main;
		}

		/// <summary>
		/// Steps each pathfinding enemy's AIPath by hand, so pathing stops whenever the game is not
		/// in the Playing state.
		/// </summary>
		private void Update()
		{
			if(GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
			{
                return;
			}

			if (_enemiesAlive != null)
			{
                foreach (var enemy in _enemiesAlive)
                {
                    var aiPath = enemy.AIPath;
                    if (aiPath != null && enemy.IsPathfinding)
                    {
                        aiPath.GameUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Same as Update but for the physics step, calling GameFixedUpdate.
        /// </summary>
        private void FixedUpdate()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            if (_enemiesAlive != null)
            {
                foreach (var enemy in _enemiesAlive)
                {
                    var aiPath = enemy.AIPath;
                    if (aiPath != null && enemy.IsPathfinding)
                    {
                        aiPath.GameFixedUpdate();
                    }
                }
            }
        }

        #endregion Unity Lifecycle

        #region Private Fields

        /// <summary>
        /// When false, the coroutine uses its non-wave branch: spawns no longer reduce the budget,
        /// and that branch never reports room clear.
        /// </summary>
        private bool _isSpawningForWave = true;

        /// <summary>
        /// Checked after each wait, so clearing it drops the pending spawn while the coroutine
        /// keeps looping.
        /// </summary>
        private bool _spawningEnabled = true;

        /// <summary>
        /// Keyed by EnemyData rather than by prefab, so two prefabs sharing one data asset draw
        /// from the pool built from whichever was requested first.
        /// </summary>
        private readonly Dictionary<EnemyData, GameObjectPool> _enemyPrefabToPool = new Dictionary<EnemyData, GameObjectPool>();

        private int environmentLayer;
        private Camera _cam;

        private EnemyWaveData _currentWaveData;

        [SerializeField]
        private EnemyModifierDataContainer _enemyModifierDataContainer;

		/// <summary>
		/// Raised once a spawned enemy is placed and has run OnSpawn. OnEnemyDespawn is raised from
		/// RemoveEnemy.
		/// </summary>
		[NonSerialized]
		public UnityEvent<Enemy> OnEnemySpawn = new UnityEvent<Enemy>();
		[NonSerialized]
		public UnityEvent<Enemy> OnEnemyDespawn = new UnityEvent<Enemy>();
		/// <summary>
		/// Makes OnRoomClear fire once per wave. InitWaveFromCurrentRoom resets it.
		/// </summary>
		bool _calledRoomClear;

		[NonSerialized] public List<Enemy> enemyEnter = new List<Enemy>();

		Enemy _boss;

		#endregion Private Fields

		#region Enemy Modifier
		/// <summary>
		/// Added to the container's projectile modifier. The default 0 leaves that value unchanged.
		/// </summary>
		public float ProjectileSpeedMultiplier { get; set; } = 0f;
		#endregion Enemy Modifier

		/// <summary>
		/// Rounds up, e.g. 160 alive with a threshold of 75 gives 3 kills per pause, and 10 alive
		/// gives 1.
		/// </summary>
		public int GetKillsPerUpdate() => Mathf.CeilToInt(_enemiesAlive.Count / _multipleKillsOnKillAllThreshold);

        public Enemy Boss
        {
            get => _boss;
            // Setting a non-null boss marks it spawned, which stops Co_DelayKill from reporting
            // room clear outside endless mode. Assigning _boss directly leaves that flag as it
            // was.
            set
            {
                _boss = value;
                _bossSpawned = value != null;
            }
        }

		bool _waveEnded;

		#region Spawn Manager

		/// <summary>
		/// When set, newly spawned enemies get DisableRunning.
		/// </summary>
		public bool isIdleOnSpawn;
		bool _bossSpawned;

        public float EndlessModeRegularEnemyScaleHPModifier
        {
            // 1 unless the level turns on regular-enemy scaling. It multiplies both the spawn HP
            // and the HP cap.
            get => LevelManager.Services.ScaleRegularEnemyStats ? LevelManager.Services.CalculatedRegularEnemyHpScaleValue : 1;
        }

        public float EndlessModeBossEnemyScaleHPModifier
        {
            get => LevelManager.Services.ScaleBossEnemyStats ? LevelManager.Services.CalculatedBossEnemyHpScaleValue : 1;
        }

        public float FinalGlobalHPModifier => _enemyModifierDataContainer.GetFinalHPModifier();
        public float FinalGlobalDamageModifier => _enemyModifierDataContainer.GetFinalDamageModifier();
        public float FinalGlobalMovementSpeedModifier => _enemyModifierDataContainer.GetFinalMovementSpeedModifier();
        public float FinalGlobalSpawnRateModifier => _enemyModifierDataContainer.GetFinalSpawnRateModifier();
        public float FinalGlobalProjectileSpeedModifier => _enemyModifierDataContainer.GetFinalProjectileSpeedModifier() + ProjectileSpeedMultiplier;

		/// <summary>
		/// Modifiers are set up first because the wave setup multiplies the budget and spawn rate
		/// by the container's final modifiers. The spawn coroutine is started last, once the budget
		/// exists.
		/// </summary>
		public void Initialize()
		{
            SetupRoomEnemyModifiers();

			BeginNewEnemyWaveFromRoomChange();
			UpdateRoomProgress();

            StartCoroutine(SpawnTriggerRoutine());
        }

		public bool HasEnemiesLeftToSpawn() => RemainingTotalSpawnHpPool > 0;

        /// <summary>
        /// Filters by raw prefab HP against the given ceiling and returns null if nothing fits.
        /// E.g. with 50 left and entries of 30 and 80 HP, only the 30-HP entry qualifies.
        /// </summary>
        private Enemy GetQualifyingSpawnableEnemy(float highestAllowableHp)
        {
            var possibleEnemies = _currentWaveData.EnemySpawnData.FindAll(enemy => enemy.EnemyPrefab != null && enemy.EnemyPrefab.Data.HP <= highestAllowableHp);
            if (possibleEnemies.Count > 0)
            {
                return _currentWaveData.GetRandomEnemyInList(possibleEnemies);
            }

            return null;
        }

		/// <summary>
		/// Loops until game over. In wave mode it spends the budget, then reports room clear once
		/// the budget is gone and the set is empty. In non-wave mode it spawns without limit. Every
		/// path waits or yields a frame, so the loop never spins within one frame.
		/// </summary>
		IEnumerator SpawnTriggerRoutine()
		{
			while (true)
			{
                if (GameplayManager.Services.GameState == GameplayManager.GameplayState.GameOver)
                {
                    break;
                }

                float spawnRateMult = 1;
                // Outside the regular extraction phase the wait is divided by this multiplier,
                // e.g. 2 halves the gap between spawns.
                if (LevelManager.Services && LevelManager.Services.ExtractionPhaseSelection != LevelManager.ExtractionPhase.Regular)
                {
                    spawnRateMult = GlobalBalanceParameters.current.spawnRateMultiForExtractionPhase;
                }

                if (_isSpawningForWave)
				{
					if (HasEnemiesLeftToSpawn())
					{
                        if (_currentWaveData)
                        {
                            // The remaining budget is the HP ceiling, so the last spawns of a wave
                            // are drawn from cheaper entries.
                            var qualifyingEnemyPrefab = GetQualifyingSpawnableEnemy(RemainingTotalSpawnHpPool);
                            if (qualifyingEnemyPrefab == null)
                            {
                                // Pushes the budget below zero so the next pass takes the
                                // room-clear branch.
                                RemainingTotalSpawnHpPool = -1;
                                yield return null;
                                continue;
                            }
                            else
                            {
                                var enemyInitialHp = qualifyingEnemyPrefab.Data.HP;
                                // E.g. 200 HP at 50 HP/s waits 4 s, or 2 s with a spawn-rate
                                // multiplier of 2.
                                var timeToKillEnemy = enemyInitialHp / _spawnHpPerSec;
                                yield return new WaitForSeconds(timeToKillEnemy * (1 / spawnRateMult));

                                if (_spawningEnabled)
                                {
                                    // Checked again because the budget can drop during the wait
                                    // through non-wave spawns, SetRemainingTotalSpawnHpPool or a
                                    // kill-all.
                                    if (HasEnemiesLeftToSpawn())
                                    {
                                        SpawnEnemy(qualifyingEnemyPrefab);
                                    }
                                }
                            }
                        }
                        else
                        {
                            yield return null;
                        }
					}
					else
					{
						// Uses the raw set count, so inactive entries still left in the set hold
						// off room clear.
						if (_enemiesAlive.Count <= 0 && !_calledRoomClear)
						{
                            GameplayManager.Services.OnRoomClear();
                            _calledRoomClear = true;
						}
						yield return null;
					}
				}
				else
				{
					// The huge ceiling accepts any entry with a prefab. The result only sets the
					// delay, and SpawnEnemy() then picks its own random enemy, which may differ.
					var qualifyingEnemyPrefab = GetQualifyingSpawnableEnemy(999999);
					if (qualifyingEnemyPrefab)
					{
                        if (_manualOverrideSpawnPerSec < 0f)
                        {
                            yield return new WaitForSeconds((qualifyingEnemyPrefab.Data.HP / _spawnHpPerSec) * (1 / spawnRateMult));
                        }
                        else
                        {
                            yield return new WaitForSeconds(1 / _manualOverrideSpawnPerSec);
                        }

                        if (_spawningEnabled)
						{
							SpawnEnemy();
						}
					}
					else
					{
						yield return null;
					}
				}
			}
		}
		[ContextMenu("Force Spawn Enemy")]
		public void ForceSpawnEnemy()
        {
			SpawnEnemy();
        }

		/// <summary>
		/// Places a random wave enemy at a door spawn point or on screen and always makes it elite.
		/// It bypasses the caps and the budget and is not added to the spawned-HP total.
		/// </summary>
		public Enemy SpawnMuxyEnemy()
        {
			if (GameplayManager.Services.GameState == GameplayManager.GameplayState.GameOver)
			{
				return null;
			}

			var enemy = this.GetEnemy(_currentWaveData.GetRandomEnemyInMyData());
			if (!TryGetRandomSpawnPoint(out var spawnPos, false))
			{
				TryGetRandomSpawnPositionOnScreen(out spawnPos);
			}
			enemy.transform.position = spawnPos;

            enemy.gameObject.AddComponent<EliteEnemy>();
            _enemiesAlive.Add(enemy);
			enemy.OnSpawn();

			OnEnemySpawn?.Invoke(enemy);

            UpdateRoomProgress();
			return enemy;

		}

        /// <summary>
        /// Runs once per whole step below count, e.g. 2.5 makes three calls. Each call can still be
        /// refused by the caps.
        /// </summary>
        public void SpawnEnemys (float count)
        {
            for (int i = 0; i < count; i++)
            {
                SpawnEnemy();
            }
        }

		/// <summary>
		/// Order: pick an enemy, check the caps, take one from the pool, charge the budget, place
		/// it, add it to the HP total and the set, maybe make it elite, then run OnSpawn and the
		/// notifications.
		/// </summary>
		public void SpawnEnemy(Enemy optionalChosenEnemyPrefab = null)
		{
			if (GameplayManager.Services.GameState == GameplayManager.GameplayState.GameOver)
			{
				return;
			}

            var enemyToSpawn = optionalChosenEnemyPrefab != null ? optionalChosenEnemyPrefab : _currentWaveData.GetRandomEnemyInMyData();
            // Scaled HP charged to both the budget and the HP total, e.g. 100 × 1.2 × 1.5 = 180.
            float spawningEnemyMaxHP = enemyToSpawn.Data.HP * FinalGlobalHPModifier * EndlessModeRegularEnemyScaleHPModifier;
            // Refused before any pooled object is taken, so a rejected spawn changes nothing.
            if (!CanSpawnWaveEnemy(spawningEnemyMaxHP))
            {
                return;
            }

            var enemy = this.GetEnemy(enemyToSpawn);

			if (_isSpawningForWave)
			{
				RemainingTotalSpawnHpPool -= spawningEnemyMaxHP;
               
                if (!HasEnemiesLeftToSpawn())
                {
                    OnNoMoreEnemiesToSpawn?.Invoke();
                }
			}

            // Door uses the room's inner spawn points and EdgesOfRoom its edge points, both
            // falling back to a spot on screen. Teleport always spawns on screen, and other
            // behaviours keep the pooled position.
            switch (enemy.spawnBehavior)
            {
                case Enemy.SpawnBehavior.Door:
                    if (!TryGetRandomSpawnPoint(out var spawnPos, false))
                    {
                        TryGetRandomSpawnPositionOnScreen(out spawnPos);
                    }
                    enemy.transform.position = spawnPos;
                    break;

				case Enemy.SpawnBehavior.Teleport:
					TryGetRandomSpawnPositionOnScreen(out var spawnPosScreen);
					enemy.transform.position = spawnPosScreen;
					break;

				case Enemy.SpawnBehavior.EdgesOfRoom:
					if (!TryGetRandomSpawnPoint(out var spawnEdgePos, true))
					{
						TryGetRandomSpawnPositionOnScreen(out spawnEdgePos);
					}
					enemy.transform.position = spawnEdgePos;
					break;
			}
            

            TotalSpawnedEnemiesInitialHp += spawningEnemyMaxHP;
            _enemiesAlive.Add(enemy);

            // E.g. original 1000, remaining 250 and threshold 0.3: 0.25 ≤ 0.3, so this enemy
            // becomes elite while elites remain.
            if (RemainingTotalSpawnHpPool / OriginalTotalSpawnHpPool <= _currentWaveData.eliteEnemySpawnThreshold && _remainingEliteEnemiesToSpawn > 0)
            {
                enemy.gameObject.AddComponent<EliteEnemy>();
                _remainingEliteEnemiesToSpawn--;
            }

			if(isIdleOnSpawn)
			{
				enemy.DisableRunning();
			}
			
            enemy.OnSpawn();

			CurrentRunTransientData.Get().OnEnemyDiscover( enemy.Data.UniqueId );

            GatewayManager.Services.ChooseViewerNameForEntity(enemy);

			OnEnemySpawn?.Invoke(enemy);

			UpdateRoomProgress();
		}

		/// <summary>
		/// Boss rooms use the lower boss limits. In endless mode the room counts as a boss room
		/// whenever a boss may spawn, e.g. 6000 spawned plus 400 new exceeds 6320 and is refused.
		/// </summary>
		bool CanSpawnWaveEnemy(float newEnemyInitialHp)
		{
			if (!_isEnableEnemyWaveSpawnLimit)
			{
				return true;
			}

			bool isBossRoom = false;
            if (LevelManager.Services.EndlessMode)
            {
                isBossRoom = LevelManager.Services.CanSpawnBossInEndlessMode;
            }
			else if (LevelManager.Services.CurrentRoom != null)
			{
                isBossRoom = LevelManager.Services.CurrentRoom.isBossRoom;
            }

            float maxHpLimit = isBossRoom ? _bossWaveEnemyMaxHpSpawnLimit : _waveEnemyMaxHpSpawnLimit;
            maxHpLimit *= EndlessModeRegularEnemyScaleHPModifier;

            if (TotalSpawnedEnemiesInitialHp + newEnemyInitialHp > maxHpLimit)
			{
                return false;
			}

            float maxCountLimit = isBossRoom ? _bossWaveEnemyCountLimit : _waveEnemyCountLimit;
			if (_enemiesAlive.Count + 1 > maxCountLimit)
			{
                return false;
			}

            return true;
		}

		/// <summary>
		/// Places the given enemy at a fixed spot and charges its raw, unscaled Data.HP. It skips
		/// the caps, elites and UpdateRoomProgress, and applies idle after the spawn event rather
		/// than before OnSpawn.
		/// </summary>
		public Enemy SpawnNonWaveEnemyAtPosition(Vector3 spawnPosition, Enemy enemyToSpawn)
        {
            if (GameplayManager.Services.GameState == GameplayManager.GameplayState.GameOver)
            {
                return null;
            }

			var enemy = this.GetEnemy(enemyToSpawn);
			var spawnCost = enemy.Data.HP;
			if (_isSpawningForWave)
			{
				RemainingTotalSpawnHpPool -= spawnCost;
			}
			enemy.transform.position = spawnPosition;

			TotalSpawnedEnemiesInitialHp += spawnCost;
			_enemiesAlive.Add(enemy);
			enemy.OnSpawn();

			CurrentRunTransientData.Get().OnEnemyDiscover(enemy.Data.UniqueId);
            GatewayManager.Services.ChooseViewerNameForEntity(enemy);

			OnEnemySpawn?.Invoke(enemy);

			if (isIdleOnSpawn)
			{
				enemy.DisableRunning();
			}

			return enemy;
		}

        /// <summary>
        /// The first request for a data asset builds and registers its pool. Later requests reuse
        /// it and re-enable the Enemy component, which the first fetch from a new pool does not do.
        /// </summary>
        private Enemy GetEnemy(Enemy enemyPrefab)
        {
            if (_enemyPrefabToPool.TryGetValue(enemyPrefab.Data, out var pool))
            {
                var pooledEnemy = pool.Get(8).GetComponent<Enemy>();
                pooledEnemy.enabled = true;
                return pooledEnemy;
            }

            pool = new GameObjectPool();
            pool.InitializeFromGameObjectPrefab(enemyPrefab.gameObject, 16);
            _enemyPrefabToPool.Add(enemyPrefab.Data, pool);
            return pool.Get(8).GetComponent<Enemy>();
        }

        /// <summary>
        /// Null when no room is current, which the caller treats as having no points.
        /// </summary>
        private List<Transform> GetFixedEnemySpawnPoints(bool atEdgesOfRoom)
        {
            RoomSegments currentRoom = LevelManager.Services.CurrentRoom;
            if (currentRoom == null)
            {
                return null;
            }

            return atEdgesOfRoom ? currentRoom.SpawnPointsAtEdges : currentRoom.SpawnPoints;
        }

        /// <summary>
        /// With fewer than 10 points any point is used. Otherwise it tries up to 100 picks: picks 0
        /// to 50 must lie between 2.5 and 5 units from the player, and later picks only need to be
        /// beyond 2.5. Returns false if every pick fails.
        /// </summary>
        public bool TryGetRandomSpawnPoint(out Vector3 spawnPos, bool atEdgesOfRoom)
        {
            spawnPos = Vector3.zero;
            var spawnPoints = GetFixedEnemySpawnPoints(atEdgesOfRoom);
            if (spawnPoints == null || spawnPoints.Count <= 0)
            {
                return false;
            }

            if (spawnPoints.Count < 10)
            {
                spawnPos = PickJitteredSpawnPoint(spawnPoints);
                return true;
            }

            Vector2 playerPos = CharacterController.Services.transform.position;
            for (int attempt = 0; attempt < 100; attempt++)
            {
                spawnPos = PickJitteredSpawnPoint(spawnPoints);
                float distanceToPlayer = Vector2.Distance(spawnPos, playerPos);
                if (distanceToPlayer > 2.5f && (attempt > 50 || distanceToPlayer < 5f))
                {
                    return true;
                }
            }

            return false;
        }

        private static Vector3 PickJitteredSpawnPoint(List<Transform> spawnPoints)
        {
            // Sets z to 10, matching on-screen spawns, and jitters x and y by up to 0.01 so
            // enemies from the same point do not stack exactly.
            var point = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Count)].position + new Vector3(0f, 0f, 10f);
            return point + new Vector3(UnityEngine.Random.Range(-0.01f, 0.01f), UnityEngine.Random.Range(-0.01f, 0.01f), 0f);
        }

        /// <summary>
        /// Samples the middle 80% of the view's width and 60% of its height. Candidates within 3
        /// units of the player leave isBlocked true and are rejected. Returns attempts &lt; 500;
        /// callers use spawnPos whatever the result.
        /// </summary>
        public bool TryGetRandomSpawnPositionOnScreen(out Vector3 spawnPos)
        {
            Vector2 screenMin = _cam.ViewportToWorldPoint(new Vector3(0.1f, 0.2f, _cam.nearClipPlane));
            Vector2 screenMax = _cam.ViewportToWorldPoint(new Vector3(0.9f, 0.8f, _cam.nearClipPlane));

            spawnPos = Vector3.zero;
            spawnPos.z = 10f;

            int attempts = 1;
            bool isBlocked = true;
            Vector2 playerPos = CharacterController.Services.GetPlayerPosition();
            do
            {
                spawnPos.x = UnityEngine.Random.Range(screenMin.x, screenMax.x);
                spawnPos.y = UnityEngine.Random.Range(screenMin.y, screenMax.y);
                if (((Vector2)spawnPos - playerPos).magnitude > 3f)
                {
                    isBlocked = Physics2D.OverlapCircleAll(spawnPos, 0.5f, environmentLayer).Length != 0;
                }
                attempts++;
            }
            while (isBlocked && attempts < 500);

            return attempts < 500;
        }

        /// <summary>
        /// The HP total drops in every case. Only with isRemove is the enemy removed from the set
        /// and the despawn, viewer-name and progress updates run.
        /// </summary>
        public void RemoveEnemy(Enemy enemy, bool isRemove)
        {
            TotalSpawnedEnemiesInitialHp -= enemy.InitialHP;
            if (isRemove)
            {
                _enemiesAlive.Remove(enemy);
                OnEnemyDespawn?.Invoke(enemy);
                GatewayManager.Services.RemoveViewerNameFromEnemy(enemy);
                UpdateRoomProgress();
            }
        }

        /// <summary>
        /// Does nothing if no pool exists for the enemy's data.
        /// </summary>
        public void ReturnToPool(Enemy enemy)
        {
            if (_enemyPrefabToPool.TryGetValue(enemy.Data, out var pool))
            {
                pool.ReturnToPool(enemy.gameObject);
            }
        }

        public void ToggleSpawning(bool value)
        {
            _spawningEnabled = value;
        }

        public void ToggleSpawningForWave(bool value)
        {
            _isSpawningForWave = value;
        }

        public void UpdateRoomProgress()
        {
        }

        public void BeginNewEnemyWaveFromRoomChange()
        {
            InitWaveFromCurrentRoom();
        }

        /// <summary>
        /// Replaces the enemy list and the elite count but keeps the current budget and spawn rate.
        /// </summary>
        public void OverrideEnemyWaveData(EnemyWaveData data)
        {
            _currentWaveData = data;
            _remainingEliteEnemiesToSpawn = data.eliteEnemiesToSpawn;
            ApplyEliteEnemyBonusFromSaveRoute();
        }

        /// <summary>
        /// E.g. with 5 configs and room 7: config 7 is missing, so config 4 is used outside endless
        /// mode; in endless mode 4 ≥ 7 fails, so SetupScaledWave(7, 5) runs. With no configs a
        /// default budget and rate are used and the wave data stays as it was.
        /// </summary>
        private void InitWaveFromCurrentRoom()
        {
            int roomCount = LevelManager.Services.RoomCount;
            int roomConfigCount = LevelManager.Services.Data.BalanceConfig.RoomConfigCount;
            RoomConfig roomConfig = LevelManager.Services.Data.BalanceConfig.GetRoomConfig(roomCount);

            if (roomConfig == null && roomConfigCount > 0)
            {
                roomConfig = LevelManager.Services.Data.BalanceConfig.GetRoomConfig(roomConfigCount - 1);
            }

            if (roomConfig == null && roomConfigCount <= 0)
            {
                RemainingTotalSpawnHpPool = 300f;
                _spawnHpPerSec = 20f;
            }
            else if (!LevelManager.Services.EndlessMode || roomConfigCount - 1 >= roomCount)
            {
                SetupWaveWithConfigInformation(roomConfig);
            }
            else
            {
                SetupScaledWave(roomCount, roomConfigCount);
            }

            // Taken after every branch so the elite ratio in SpawnEnemy starts from 1.
            OriginalTotalSpawnHpPool = RemainingTotalSpawnHpPool;

            if (_currentWaveData)
            {
                _remainingEliteEnemiesToSpawn = _currentWaveData.eliteEnemiesToSpawn;
            }

            // Applied after the elite count is set, otherwise the reset would erase the bonus.
            ApplyEliteEnemyBonusFromSaveRoute();
            _calledRoomClear = false;
        }

        public void SetupWaveWithConfigInformation(RoomConfig config)
        {
            // E.g. a pool of 1000 with modifiers 1.2, 1 and 1.5 gives a budget of 1800.
            RemainingTotalSpawnHpPool = config.totalEnemyHpSpawnPool * FinalGlobalHPModifier * EndlessModeRegularEnemyScaleHPModifier * TotalRoomHpMultiplier;
            _spawnHpPerSec = config.spawnHpPerSec * FinalGlobalSpawnRateModifier;

            _currentWaveData = config.roomEnemyData;
            if (_currentWaveData == null)
            {
                _currentWaveData = LevelManager.Services.Data.GetRandomWaveFromCollection();
            }
        }

        public void SetupScaledWave(int currentWave, int totalRoomConfigs)
        {
            RoomConfig roomConfig = LevelManager.Services.Data.BalanceConfig.GetRoomConfig(totalRoomConfigs);
            // E.g. wave 7 with 5 configs gives 3 waves past: HP scale 1.3 and the rate raised by
            // 33. The global modifiers are not applied here.
            int wavesPastConfigs = currentWave - totalRoomConfigs + 1;
            float hpScale = 1f + 0.1f * wavesPastConfigs;

            RemainingTotalSpawnHpPool = roomConfig.totalEnemyHpSpawnPool * hpScale * TotalRoomHpMultiplier;
            _spawnHpPerSec = roomConfig.spawnHpPerSec + 11f * wavesPastConfigs;

            _currentWaveData = roomConfig.roomEnemyData;
            if (_currentWaveData == null)
            {
                _currentWaveData = LevelManager.Services.Data.GetRandomWaveFromCollection();
            }
        }

        private void ApplyEliteEnemyBonusFromSaveRoute()
        {
            // The Save extraction phase adds one extra elite to the wave.
            if (LevelManager.Services.ExtractionPhaseSelection == LevelManager.ExtractionPhase.Save)
            {
                _remainingEliteEnemiesToSpawn++;
            }
        }

        public void SetOverrideSpawnPerSec(float value)
        {
            _manualOverrideSpawnPerSec = value;
        }

        public void SetRemainingTotalSpawnHpPool(float value)
        {
            RemainingTotalSpawnHpPool = value;
        }

        public void SetRemainingEliteEnemiesToSpawn(int value)
        {
            _remainingEliteEnemiesToSpawn = value;
        }

		public void OnBossDefeated()
		{
            // Stops spawning before the staggered kill. Room clear then depends on the boss flag
            // in Co_DelayKill.
            _spawningEnabled = false;

            KillAllEnemies(0.05f);
		}

		public void OnBossDefeatedInEndlessMode()
		{
            LevelManager.Services.StopTimer();

            _boss = null;

            // Spawning is turned back on with an empty budget, so the wave branch heads toward
            // room clear while Co_DelayKill reports it in endless mode.
            _spawningEnabled = true;
            _isSpawningForWave = true;
            _remainingEliteEnemiesToSpawn = 0;
            RemainingTotalSpawnHpPool = 0;
			TotalSpawnedEnemiesInitialHp = 0;

			KillAllEnemies(0.025f);

			var bossFightCanvas = FindObjectOfType<BossFightCanvas>();
			if (bossFightCanvas)
			{
				bossFightCanvas.gameObject.SetActive(false);
			}
		}

		public void ApplyStatusOnAllEnemies(StatusType status)
		{
			foreach(var enemy in _enemiesAlive)
			{
				enemy.ApplyStatus(status);
			}
		}

		/// <summary>
		/// Also applies to enemies already alive, stopping or resuming their running.
		/// </summary>
		public void SetEnemiesIdleOnSpawn(bool value)
		{
            isIdleOnSpawn = value;
            if (!isIdleOnSpawn)
            {
                foreach (var enemy in _enemiesAlive)
                {
                    enemy.ResumeRunning();
                }
            }
            else
            {
                foreach (var enemy in _enemiesAlive)
                {
                    enemy.DisableRunning();
                }
            }
        }

		/// <summary>
		/// The immediate path kills from a copy of the set, so removals during Die cannot break the
		/// loop. The delayed path freezes enemies and detaches them from manager removal, leaving
		/// Co_DelayKill to empty the set.
		/// </summary>
		public void KillAllEnemies(float waitDuration=0, bool debugKill = false)
		{
			if(waitDuration <= 0.0f)
			{
				var enemiesToKill = new List<Enemy>(_enemiesAlive);
				foreach(var enemy in enemiesToKill)
				{
					if( !enemy._isDead )
                    { enemy.Die(!debugKill); }
				}
                RemainingTotalSpawnHpPool = 0;
				TotalSpawnedEnemiesInitialHp = 0;
			}
			else
			{
				foreach (var enemy in _enemiesAlive)
				{
					enemy.DisableRunning();
					enemy.RemoveFromManagerOnDeath = false;
				}

				StartCoroutine(Co_DelayKill(waitDuration, debugKill));
			}
		}

		/// <summary>
		/// E.g. 160 enemies with 3 kills per update pause after every third kill, about 53 pauses.
		/// The set and totals are then cleared, and room clear follows unless a boss spawned
		/// outside endless mode.
		/// </summary>
		IEnumerator Co_DelayKill(float waitDuration, bool debugKill)
		{
			var enemiesToKill = new List<Enemy>(_enemiesAlive);

			var killsPerUpdate = GetKillsPerUpdate();
            var killCount = 0;
			foreach(var enemy in enemiesToKill)
			{
				if( !enemy._isDead )
                {
                    enemy.Die(false);
                    if (++killCount % killsPerUpdate == 0)
                    {
                        yield return new WaitForSeconds(waitDuration);
                    }
                }
			}

			_enemiesAlive.Clear();
            RemainingTotalSpawnHpPool = 0;
			TotalSpawnedEnemiesInitialHp = 0;

			UpdateRoomProgress();

            if (!_bossSpawned || LevelManager.Services.EndlessMode)
            {
                if (!debugKill && !_calledRoomClear)
                {
                    GameplayManager.Services.OnRoomClear();
                    _calledRoomClear = true;
                }
            }
        }

		public void DisableEnemyActivity()
		{
			foreach(var enemy in _enemiesAlive)
			{
				enemy.DisableActivity();
			}
		}

        /// <summary>
        /// Adds to the set without charging the budget or the HP total and without raising spawn
        /// events.
        /// </summary>
        public void AddAliveEnemy(Enemy enemy)
        {
            _enemiesAlive.Add(enemy);
        }

        public void SetupEnemyModifier()
        {
            SetupRoomEnemyModifiers();
        }

        /// <summary>
        /// Each call adds the growth listeners again, so pair it with ClearRoomEnemyModifier, which
        /// removes them under the same growth conditions.
        /// </summary>
        public void SetupRoomEnemyModifiers()
        {
            foreach (EnemyModifierData enemyModifierData in _enemyModifierDataContainer.RoomEnemyModifierDataList.Values)
            {
                enemyModifierData.Initialize(_enemyModifierDataContainer);
                if (enemyModifierData.HPModifierGrowth > 0)
                {
                    GameplayManager.Services.OnRoomCleared.AddListener(enemyModifierData.IncrementHPModifierRank);
                }
                if (enemyModifierData.DamageModifierGrowth > 0)
                {
                    GameplayManager.Services.OnRoomCleared.AddListener(enemyModifierData.IncrementDamageModifierRank);
                }
                if (enemyModifierData.MovementSpeedModifierGrowth > 0)
                {
                    GameplayManager.Services.OnRoomCleared.AddListener(enemyModifierData.IncrementMovementSpeedModifierRank);
                }
                if (enemyModifierData.SpawnRateModifierGrowth > 0)
                {
                    GameplayManager.Services.OnRoomCleared.AddListener(enemyModifierData.IncrementSpawnRateModifierRank);
                }
                if (enemyModifierData.ProjectileSpeedModifierGrowth > 0)
                {
                    GameplayManager.Services.OnRoomCleared.AddListener(enemyModifierData.IncrementProjectileSpeedModifierRank);
                }
            }
        }

        /// <summary>
        /// Removes only for growth values still above zero, matching what SetupRoomEnemyModifiers
        /// added.
        /// </summary>
        public void ClearRoomEnemyModifier()
        {
            foreach (EnemyModifierData enemyModifierData in _enemyModifierDataContainer.RoomEnemyModifierDataList.Values)
            {
                if (enemyModifierData.HPModifierGrowth > 0)
                {
                    GameplayManager.Services.OnRoomCleared.RemoveListener(enemyModifierData.IncrementHPModifierRank);
                }
                if (enemyModifierData.DamageModifierGrowth > 0)
                {
                    GameplayManager.Services.OnRoomCleared.RemoveListener(enemyModifierData.IncrementDamageModifierRank);
                }
                if (enemyModifierData.MovementSpeedModifierGrowth > 0)
                {
                    GameplayManager.Services.OnRoomCleared.RemoveListener(enemyModifierData.IncrementMovementSpeedModifierRank);
                }
                if (enemyModifierData.SpawnRateModifierGrowth > 0)
                {
                    GameplayManager.Services.OnRoomCleared.RemoveListener(enemyModifierData.IncrementSpawnRateModifierRank);
                }
                if (enemyModifierData.ProjectileSpeedModifierGrowth > 0)
                {
                    GameplayManager.Services.OnRoomCleared.RemoveListener(enemyModifierData.IncrementProjectileSpeedModifierRank);
                }
            }
        }
        #endregion Spawn Manager
    }
}
