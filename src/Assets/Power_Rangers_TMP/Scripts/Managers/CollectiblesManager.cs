/*
 * Spawns and tracks pickups dropped during a run: pooled money bags, experience bugs, power-ups
 * and artifacts, plus instantiated unlock items and crowns. Initialize must run first, because it
 * seeds the power-up RNG, enables power-up drops, subscribes to room-change and room-cleared
 * events, and builds the per-prefab pools that the pooled spawn methods index. Enemy drops go
 * through SpawnCollectible, which makes a time-gated power-up roll and a separate money-bag roll.
 * Money bags and artifacts stay in active sets until their collected events remove them. Live exp
 * bugs are listed in spawn order so the oldest can be merged away once the cap is hit.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using CalveDex.Services.Game;
using System.Linq;
using CalveDex.Weapons;


namespace CalveDex.Managers
{
    public class CollectiblesManager : MonoBehaviour
    {
        #region Variables and Properties

        private static CollectiblesManager _;

        /// <summary>
        /// Returns the cached instance, which is looked up from the game service locator on first
        /// access and kept in the static field afterwards.
        /// </summary>
        public static CollectiblesManager Services
        {
            get
            {
                if (_ == null)
                {
                    _ = CalveDex.Services.Game.Services.Get<CollectiblesManager>();
                }
                return _;
            }
        }

        [SerializeField] private CrownArtifact _crownArtifactPrefab;
        [SerializeField] private TopSecretFileData _topSecretFileData;

        [Header("Collectibles")]
        [SerializeField] private List<MoneyBags> _moneyBagsList = new();
        [SerializeField] private List<ExpBugs> _bugsList = new();
        [SerializeField] private List<PowerUps> _powerUpsList = new();
        [SerializeField] private List<Artifact> _artifactList = new();

        //========================================================================================
        [Header("Spawn Weight")]
        [SerializeField, Range(0, 100)] private float _moneyBagWeight;
        /// <summary>
        /// Percent chance, out of 100, that a room change tries to spawn an unlock item.
        /// OnPlayerChangedRoom continues only when a roll in 0 to 100 is at or below this value, so
        /// 20 gives about a one in five chance.
        /// </summary>
        [SerializeField, Range(0f, 100f)] private float _unlockItemOnRoomChangeSpawnChance = 20f;
        /// <summary>
        /// Same percent test, applied by OnWaveEnd to the top-secret file.
        /// </summary>
        [SerializeField, Range(0f, 100f)] private float _unlockItemOnWaveEndSpawnChance = 20f;
        //========================================================================================

        [Header("Editable Parameters")]
        [SerializeField] // time between enemy drop rolls
        private float _enemyCollectibleDropInterval = 5f;
        /// <summary>
        /// Base power-up drop probability on a 0 to 1 scale, compared against
        /// UnityEngine.Random.value. SpawnCollectible adds PowerUpDropRateAddition and the player's
        /// bonus to it.
        /// </summary>
        [SerializeField, Range(0f, 1f)]
        private float _powerUpChance;
        /// <summary>
        /// Value bounds for the random overload of SpawnMoneyBags. The integer Random.Range
        /// excludes the max, so 100 and 1000 give values from 100 to 999.
        /// </summary>
        [SerializeField]
        private int _moneyBagValueMin = 100;
        [SerializeField]
        private int _moneyBagValueMax = 1000;
        /// <summary>
        /// Once this many exp bugs are listed as alive, SpawnExpBug merges the oldest one into the
        /// new spawn instead of adding another.
        /// </summary>
        [SerializeField]
        [Min(0)]
        private int _maxExpBugsCount = 200;
        /// <summary>
        /// Exp values at or above this use the big bug prefab.
        /// </summary>
        [SerializeField, Min(0f)]
        private float _bigExpBugValueThreshold = 50f;
        /// <summary>
        /// One pool per prefab, keyed by the prefab itself. Spawn methods index these directly, so
        /// a prefab missing from the matching inspector list throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<MoneyBags, PoolingTools.GameObjectPool> _moneyBagsPools = new();
        private readonly Dictionary<ExpBugs, PoolingTools.GameObjectPool> _expBugsPools = new();
        private readonly Dictionary<PowerUpCollectible, PoolingTools.GameObjectPool> _powerUpsPools = new();
        private readonly Dictionary<Artifact, PoolingTools.GameObjectPool> _artifactPools = new();
        /// <summary>
        /// Live exp bugs in insertion order, with index 0 the oldest, which the cap logic removes
        /// first. Only AddAliveExpBug and RemoveAliveExpBug change this list.
        /// </summary>
        private readonly List<ExpBugs> _aliveExpBugs = new List<ExpBugs>();
        /// <summary>
        /// Static RNG used only for the weighted power-up pick; it is reseeded on every Initialize.
        /// </summary>
        private static System.Random levelupRng;

        /// <summary>
        /// Seconds since the last enemy power-up drop. Update raises it until it reaches
        /// _enemyCollectibleDropInterval.
        /// </summary>
        private float _enemyCollectibleDropIntervalCountdown;

        // Allows this manager to work for different specific game modes, aside from Level's parameters
        private bool _canSpawnPowerUps = true;

        /// <summary>
        /// Any positive value disables power-up drops, and the setter recomputes
        /// IsPowerUpDropEnabled so both stay in step. The flag is false until Initialize sets the
        /// counter to 0.
        /// </summary>
        private int _powerUpDropDisableCounter;
        public bool IsPowerUpDropEnabled { get; private set; }
        // Note: powerup drop will be enabled if the counter gets to 0
        public int PowerUpDropDisableCounter
        {
            get => _powerUpDropDisableCounter;
            set
            {
                _powerUpDropDisableCounter = value;
                IsPowerUpDropEnabled = _powerUpDropDisableCounter <= 0;
            }
        }

        public float PowerUpDropRateAddition { get; set; }
        /// <summary>
        /// Spawned money bags and artifacts not yet collected. Entries leave through
        /// AfterCollectedMoneybags, AfterCollectedArtifacts or RemoveArtifact.
        /// </summary>
        private readonly HashSet<MoneyBags> _activeMoneybags = new HashSet<MoneyBags>();
        private readonly HashSet<Artifact> _activeArtifacts = new HashSet<Artifact>();

        public float MoneyBagWeight => _moneyBagWeight;

        /// <summary>
        /// Added to _moneyBagWeight in the money-bag roll of SpawnCollectible.
        /// </summary>
        public float MoneyBagWeightModifier { get; set; } = 0.0f;

        public IEnumerable<MoneyBags> activeMoneybags => _activeMoneybags;
        public IEnumerable<Artifact> activeArtifacts => _activeArtifacts;

        public IReadOnlyList<PowerUps> PowerUpsList => _powerUpsList;
        #endregion

        /// <summary>
        /// Must run before any pooled spawn call, since those methods look up the pools built here.
        /// On a second call the pools already exist, so InitializeGameObjectPool recalls their
        /// objects instead of creating new pools.
        /// </summary>
        public void Initialize()
        {
            // The seed mixes startup time, frame count and level time, rounded to an int, so it
            // depends on when Initialize is called.
            levelupRng = new System.Random(Mathf.RoundToInt(Time.realtimeSinceStartup + Time.frameCount + Time.timeSinceLevelLoad));

            // Setting the counter through the property also sets IsPowerUpDropEnabled to true.
            PowerUpDropDisableCounter = 0;

            LevelManager.Services.onPlayerChangedRoom.AddListener(OnPlayerChangedRoom);
            GameplayManager.Services.OnRoomCleared.AddListener(OnWaveEnd);
            InitializeGameObjectPool(_moneyBagsList, _moneyBagsPools);
            InitializeGameObjectPool(_bugsList, _expBugsPools);
            // Power-up pools are keyed by each entry's collectible prefab, not by the PowerUps
            // entry.
            InitializeGameObjectPool(_powerUpsList.Select(pu => pu.powerupPrefab), _powerUpsPools);
            InitializeGameObjectPool(_artifactList, _artifactPools);
        }

        /// <summary>
        /// Mode-specific switch. When it is false, SpawnPowerUps does nothing, including for drops
        /// rolled in SpawnCollectible.
        /// </summary>
        public void InitializeNightmareMode(bool canSpawnPowerUps)
        {
            _canSpawnPowerUps = canSpawnPowerUps;
        }

        /// <summary>
        /// Only unsubscribes the two event handlers; pools and active sets are left untouched.
        /// </summary>
        public void Deinitialize()
        {
            LevelManager.Services.onPlayerChangedRoom.RemoveListener(OnPlayerChangedRoom);
            GameplayManager.Services.OnRoomCleared.RemoveListener(OnWaveEnd);
        }

        /// <summary>
        /// Builds one pool per distinct prefab, parented under this manager. The ContainsKey check
        /// skips prefabs that are repeated in the list.
        /// </summary>
        private void InitializeGameObjectPool<T>(IEnumerable<T> prefabList, IDictionary<T, PoolingTools.GameObjectPool> pools) where T : MonoBehaviour
        {
            // A non-empty dictionary means an earlier Initialize already built the pools, so their
            // objects are recalled and no new pools are made.
            if (pools.Count > 0)
            {
                foreach (var (_, pool) in pools)
                {
                    pool.ReturnAllToPool();
                }
                return;
            }

            foreach (var prefab in prefabList)
            {
                if (!pools.ContainsKey(prefab))
                {
                    PoolingTools.GameObjectPool pool = new PoolingTools.GameObjectPool();
                    // The custom parent is set before InitializeFromGameObjectPrefab, as the
                    // method name requires.
                    pool.UseCustomParent_OnlyUseBeforeInit(transform);

                    pool.InitializeFromGameObjectPrefab(prefab.gameObject, 1);
                    pools.Add(prefab, pool);
                }
            }
        }

        /// <summary>
        /// Once the roll passes, tries a talent unlock item first and falls back to a level unlock
        /// item only when no talent qualifies.
        /// </summary>
        private void OnPlayerChangedRoom()
        {
            // Example: with a chance of 20, a roll of 35.2 returns early and a roll of 12.7
            // continues.
            if (UnityEngine.Random.Range(0f, 100f) > _unlockItemOnRoomChangeSpawnChance)
            {
                return;
            }

            var lootItemSpawnTransformOrNull = LevelManager.Services.CurrentRoom.LootItemSpawnTransform;
            if (lootItemSpawnTransformOrNull != null)
            {
                var pos = lootItemSpawnTransformOrNull.position;
                const UnlockItemDropSource dropSource = UnlockItemDropSource.Level;
                if (!TrySpawnTalentUnlockItem(pos, dropSource))
                {
                    TrySpawnLevelUnlockItem(pos, dropSource);
                }
            }
            else
            {
                Debug.LogWarning("Couldn't spawn a loot item because room's LootItemSpawnTransform is unassigned!");
            }
        }

        /// <summary>
        /// A wave end only offers the top-secret file, using the same Level drop source.
        /// </summary>
        private void OnWaveEnd()
        {
            if (UnityEngine.Random.Range(0f, 100f) > _unlockItemOnWaveEndSpawnChance)
            {
                return;
            }

            var lootItemSpawnTransformOrNull = LevelManager.Services.CurrentRoom.LootItemSpawnTransform;
            if (lootItemSpawnTransformOrNull != null)
            {
                var pos = lootItemSpawnTransformOrNull.position;
                const UnlockItemDropSource dropSource = UnlockItemDropSource.Level;
                TrySpawnTopSecretFile(pos, dropSource);
            }
            else
            {
                Debug.LogWarning("Couldn't spawn a unlock item because room's LootItemSpawnTransform is unassigned!");
            }
        }

        #region Spawning System

        /// <summary>
        /// Stops adding once the interval is reached, so the countdown stays at the threshold
        /// instead of growing without bound.
        /// </summary>
        private void Update() //countdown updater
        {
            if (_enemyCollectibleDropIntervalCountdown < _enemyCollectibleDropInterval)
            {
                _enemyCollectibleDropIntervalCountdown += Time.deltaTime;
            }
        }
        /// <summary>
        /// Called with an enemy drop position. The power-up and money-bag rolls are independent, so
        /// one call can spawn both. Example: a base of 0.1, an addition of 0.05 and a bonus of 0
        /// give 0.15, so once the interval has passed, a Random.value of 0.12 spawns a power-up and
        /// resets the countdown.
        /// </summary>
        public void SpawnCollectible(Vector3 pos)
        {
            float powerUpChance = _powerUpChance + PowerUpDropRateAddition + GameplayManager.Services.PlayerPowerUpDropChanceBonus;
            if (IsPowerUpDropEnabled)
            {
                if (_enemyCollectibleDropIntervalCountdown >= _enemyCollectibleDropInterval
                    && UnityEngine.Random.value <= powerUpChance)
                {
                    SpawnPowerUps(pos);
                    // The countdown resets even when SpawnPowerUps returns without spawning,
                    // because the mode switch is off or RAREBUG was picked, so such a roll still
                    // uses up the interval.
                    _enemyCollectibleDropIntervalCountdown = 0;
                }
            }
            // Money-bag weight is on a 0 to 100 scale, unlike the 0 to 1 power-up chance.
            if (UnityEngine.Random.Range(0f, 100f) <= _moneyBagWeight + MoneyBagWeightModifier)
            {
                SpawnMoneyBags(pos);
            }
        }

        /// <summary>
        /// Makes a weighted pick over all power-up entries using levelupRng. A null result or a
        /// RAREBUG pick spawns nothing, so rare bugs appear only through SpawnRareBugs.
        /// </summary>
        public void SpawnPowerUps(Vector3 pos)
        {
            if (!_canSpawnPowerUps) return;

            PowerUps selectedPowerUp = _powerUpsList.RandomElementByWeight(pu => pu.SpawnWeight, levelupRng);
            if (selectedPowerUp != null)
            {
                if (selectedPowerUp.powerUpId == PowerUpID.RAREBUG)
                {
                    return;
                }
                else
                {
                    PowerUpCollectible prefab = (selectedPowerUp).powerupPrefab;
                    GameObject clone = _powerUpsPools[prefab].Get(4);
                    PowerUpCollectible pc = clone.GetComponent<PowerUpCollectible>();
                    // Set only on this path; SpawnRareBugs and SpawnKissingBug do not set
                    // AlreadySpawned.
                    pc.AlreadySpawned = true;
                    clone.transform.SetPositionAndRotation(pos, Quaternion.identity);
                }
            }
        }
        /// <summary>
        /// Takes the prefab from the seventh entry of the power-up list, so the list order in the
        /// inspector decides what spawns.
        /// </summary>
        public void SpawnRareBugs(Vector3 pos)
        {
            PowerUps rareBugList = _powerUpsList[6];
            PowerUpCollectible prefab = (rareBugList).powerupPrefab;
            GameObject clone = _powerUpsPools[prefab].Get(4);
            clone.transform.SetPositionAndRotation(pos, Quaternion.identity);
        }

        public void AddActiveArtifact(Artifact artifact)
        {
            _activeArtifacts.Add(artifact);
        }

        public void RemoveArtifact(Artifact artifact)
        {
            _activeArtifacts.Remove(artifact);
        }
        /// <summary>
        /// Uses the third power-up entry by position, like SpawnRareBugs.
        /// </summary>
        public void SpawnKissingBug(Vector3 pos)
        {
            PowerUps kissingBugList = _powerUpsList[2];
            PowerUpCollectible prefab = (kissingBugList).powerupPrefab;
            GameObject clone = _powerUpsPools[prefab].Get(4);
            clone.transform.SetPositionAndRotation(pos, Quaternion.identity);
        }
        /// <summary>
        /// Always uses the first money-bag prefab and gives it a random value. It registers the bag
        /// as active and subscribes AfterCollectedMoneybags so collecting the bag removes it from
        /// the set.
        /// </summary>
        public void SpawnMoneyBags(Vector3 pos)
        {
            MoneyBags prefab = _moneyBagsList[0];
            GameObject clone = _moneyBagsPools[prefab].Get(4);
            clone.GetComponent<MoneyBags>().SetMoneyValue(UnityEngine.Random.Range(_moneyBagValueMin, _moneyBagValueMax));
            clone.transform.SetPositionAndRotation(pos, Quaternion.identity);

            _activeMoneybags.Add(clone.GetComponent<MoneyBags>());
            clone.GetComponent<MoneyBags>()._onAfterCollected.AddListener(AfterCollectedMoneybags);
        }
        /// <summary>
        /// Same as the random overload, but with a value given by the caller.
        /// </summary>
        public void SpawnMoneyBags(Vector3 pos, int moneyValue)
        {
            MoneyBags prefab = _moneyBagsList[0];
            GameObject clone = _moneyBagsPools[prefab].Get(4);
            clone.GetComponent<MoneyBags>().SetMoneyValue(moneyValue);
            clone.transform.SetPositionAndRotation(pos, Quaternion.identity);

            _activeMoneybags.Add(clone.GetComponent<MoneyBags>());
            clone.GetComponent<MoneyBags>()._onAfterCollected.AddListener(AfterCollectedMoneybags);
        }
        /// <summary>
        /// The artifact must be one of the prefabs in _artifactList, because it is used as the pool
        /// key.
        /// </summary>
        public void SpawnArtifacts(Artifact artifact, Vector3 pos)
        {
            Artifact prefab = artifact;
            GameObject clone = _artifactPools[prefab].Get(1);
            clone.transform.SetPositionAndRotation(pos, Quaternion.identity);
            clone.gameObject.SetActive(true);
            _activeArtifacts.Add(clone.GetComponent<Artifact>());
            clone.GetComponent<Artifact>()._onAfterCollected.AddListener(AfterCollectedArtifacts);
        }
        /// <summary>
        /// Enforces the exp-bug cap by merging. Example: with a cap of 200 and 200 alive, spawning
        /// 5 exp while the oldest bug holds 3 disables the oldest and spawns one bug worth 8, which
        /// is still small at the default threshold of 50. ignoreMaxExpBugsCount skips the cap.
        /// </summary>
        public void SpawnExpBug(float expValue, Vector3 pos, bool ignoreMaxExpBugsCount = false)
        {
            if (_aliveExpBugs.Count >= _maxExpBugsCount && !ignoreMaxExpBugsCount)
            {
                // The oldest bug's value is read before it is disabled, so none of its exp is
                // lost.
                ExpBugs expBug = _aliveExpBugs[0];
                float combinedExpValue = expBug.ExpValue;
                expBug.DisableFromExpBugLimit();

                SpawnExpBug_Internal(combinedExpValue + expValue, pos);
            }
            else
            {
                SpawnExpBug_Internal(expValue, pos);
            }
        }

        /// <summary>
        /// Needs at least two entries in _bugsList, with index 0 the small bug and index 1 the big
        /// one. It does not register the bug in _aliveExpBugs.
        /// </summary>
        private void SpawnExpBug_Internal(float expValue, Vector3 pos)
        {
            // Example: with the default threshold of 50, a value of 50 picks the big bug and 49.9
            // picks the small one.
            bool shouldBigBug = expValue >= _bigExpBugValueThreshold;
            ExpBugs prefab = shouldBigBug ? _bugsList[1] : _bugsList[0];

            GameObject clone = _expBugsPools[prefab].Get(4);

            ExpBugs cloneExpBugComponent = clone.GetComponent<ExpBugs>();
            cloneExpBugComponent.SetExpBugValues(expValue, shouldBigBug);
            cloneExpBugComponent.transform.SetPositionAndRotation(pos, Quaternion.identity);
        }

        public void AddAliveExpBug(ExpBugs expBug)
        {
            _aliveExpBugs.Add(expBug);
        }

        public void RemoveAliveExpBug(ExpBugs expBug)
        {
            _aliveExpBugs.Remove(expBug);
        }

        public void MagnetizeAllExpBugs()
        {
            foreach (var expBug in _aliveExpBugs)
            {
                expBug.MagnetizeTo(CharacterController.Services.transform);
            }
        }

        /// <summary>
        /// Unlike the exp bugs, loot is found by scanning the scene with FindObjectsOfType, which
        /// returns only active objects, so artifacts and bags missing from the active sets are
        /// pulled too.
        /// </summary>
        public void MagnetizeAllLoot()
        {
            Transform playerTransform = CharacterController.Services.transform;
            foreach (Artifact artifact in FindObjectsOfType<Artifact>())
            {
                artifact.MoveTowardsPlayer(playerTransform.transform);
            }
            foreach (MoneyBags moneybag in FindObjectsOfType<MoneyBags>())
            {
                moneybag.MoveTowardsPlayer(playerTransform.transform);
            }
        }
        public void AfterCollectedMoneybags(MoneyBags moneyBags)
        {
            _activeMoneybags.Remove(moneyBags);
        }
        public void AfterCollectedArtifacts(Artifact artifacts)
        {
            _activeArtifacts.Remove(artifacts);
        }
        /// <summary>
        /// Returns false when no talent qualifies. An entry qualifies when its unlock item is for
        /// the current level and this drop source, the save-route rule is met, and the player has
        /// neither acquired it nor found it this run. The loop stops at the first match, so the
        /// list holds at most one entry and the random index is always 0.
        /// </summary>
        public bool TrySpawnTalentUnlockItem(in Vector3 pos, UnlockItemDropSource dropSource)
        {
            var possibilities = new List<KeyValuePair<TalentData, TalentUnlockItemInfo>>();
            foreach (var talentData in TalentDataContainer.AllData)
            {
                if (!talentData.TryFindUnlockItem(out var unlockItem)) continue;
                if (LevelManager.Services.Data.LevelId != unlockItem.RequiredLevelToAppear.LevelId) continue;
                if (dropSource != unlockItem.DropSource) continue;
                if (unlockItem.MustBeOnSaveRoute && LevelManager.Services.ExtractionPhaseSelection != LevelManager.ExtractionPhase.Save) continue;
                if (GameplayManager.GetPlayerPersistenceStats().GetHasAcquiredTalentUnlockItem(talentData.talentId)) continue;
                if (CurrentRunTransientData.Get().talentUnlockItemsFound.Contains(talentData.talentId)) continue;
                possibilities.Add(new KeyValuePair<TalentData, TalentUnlockItemInfo>(talentData, unlockItem));
                break;
            }
            if (possibilities.Count == 0)
            {
                return false;
            }

            var (selectedTalentData, unlockItemInfo) = possibilities[UnityEngine.Random.Range(0, possibilities.Count)];
            // The item is instantiated rather than pooled, and it is not added to any active set.
            var unlockItemInstance = UnityEngine.Object.Instantiate(unlockItemInfo.TalentUnlockItemPrefab, pos, Quaternion.identity);
            unlockItemInstance.Initialize(selectedTalentData.talentId);

            return true;
        }
        /// <summary>
        /// Uses the same filters and first-match rule as TrySpawnTalentUnlockItem, but keyed by
        /// level id and checked against level unlock records.
        /// </summary>
        public bool TrySpawnLevelUnlockItem(in Vector3 pos, UnlockItemDropSource dropSource)
        {
            var possibilities = new List<KeyValuePair<LevelData, LevelUnlockItemInfo>>();
            foreach (var levelData in LevelDataContainer.AllData)
            {
                if (!levelData.TryFindUnlockItem(out var unlockItem)) continue;
                if (LevelManager.Services.Data.LevelId != unlockItem.RequiredLevelToAppear.LevelId) continue;
                if (dropSource != unlockItem.DropSource) continue;
                if (unlockItem.MustBeOnSaveRoute && LevelManager.Services.ExtractionPhaseSelection != LevelManager.ExtractionPhase.Save) continue;
                if (GameplayManager.GetPlayerPersistenceStats().GetHasAcquiredLevelUnlockItem(levelData.LevelId)) continue;
                if (CurrentRunTransientData.Get().levelUnlockItemsFound.Contains(levelData.LevelId)) continue;
                possibilities.Add(new KeyValuePair<LevelData, LevelUnlockItemInfo>(levelData, unlockItem));
                break;
            }
            if (possibilities.Count == 0)
            {
                return false;
            }

            var (selectedLevelData, unlockItemInfo) = possibilities[UnityEngine.Random.Range(0, possibilities.Count)];
            var unlockItemInstance = UnityEngine.Object.Instantiate(unlockItemInfo.LevelUnlockItemPrefab, pos, Quaternion.identity);
            unlockItemInstance.Initialize(selectedLevelData.LevelId);

            return true;
        }

        private bool TrySpawnTopSecretFile(in Vector3 pos, UnlockItemDropSource dropSource)
        {
            // Is there a top secret file unlock item assigned to it?
            if (!_topSecretFileData.TryFindUnlockItem(out var unlockItem)) return false;

            // Does it spawn in the level we're currently playing in?
            if (LevelManager.Services.Data.LevelId != unlockItem.RequiredLevelToAppear.LevelId) return false;

            // Is this the drop source we're looking for?
            if (dropSource != unlockItem.DropSource) return false;

            // Should we be on the save route to find it*?
            if (unlockItem.MustBeOnSaveRoute && LevelManager.Services.ExtractionPhaseSelection != LevelManager.ExtractionPhase.Save) return false;

            // Does the player already have it?
            if (GameplayManager.GetPlayerPersistenceStats().GetTopSecretFile()) return false;

            // Is it already in this run?
            if (CurrentRunTransientData.Get().isTopSecretFileUnlockItemFound) return false;

            // Then let's spawn it!
            UnityEngine.Object.Instantiate(unlockItem.TalentUnlockItemPrefab, pos, Quaternion.identity);

            return true;
        }

        /// <summary>
        /// Spawns a crown only while some equipped weapon is at level 10 and not evolved. The crown
        /// is instantiated rather than pooled, yet it is added to the active artifact set.
        /// </summary>
        public void TrySpawnCrown(in Vector3 pos)
        {
            if (!WeaponManager.Services.EquippedWeapons.Any(w => w.Level == 10 && !w.IsEvolved)) return;
            var crown = Instantiate(_crownArtifactPrefab, pos, Quaternion.identity);
            crown.gameObject.SetActive(true);
            _activeArtifacts.Add(crown);
        }

        /// <summary>
        /// Recalls money bags, exp bugs and power-ups; artifact pools are not included.
        /// </summary>
        public void ReturnAllToPools()
        {
            TryReturnToPool(_moneyBagsPools);
            TryReturnToPool(_expBugsPools);
            TryReturnToPool(_powerUpsPools);
        }

        /// <summary>
        /// The Count check makes an empty dictionary a no-op.
        /// </summary>
        private void TryReturnToPool<T>(IDictionary<T, PoolingTools.GameObjectPool> pools) where T : MonoBehaviour
        {
            if (pools.Count <= 0) return;
            foreach (var (_, pool) in pools)
            {
                pool.ReturnAllToPool();
            }
        }
        #endregion
    }
}
