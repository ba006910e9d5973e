/*
 * Keeps a ring of bat objects orbiting the weapon and, each frame, sends every bat to loot, to an
 * on-screen enemy or back to its orbit slot. Update advances the cooldown and an orbit angle,
 * manages a double-cast bonus bat and tops the bat list up to the projectile count. It then picks
 * a task per bat: loot first, then chasing, then orbiting. FoundLoot and FoundArtifact set
 * goldPosition and the bats' gold flags, and the Reset handlers clear them once the item is
 * collected. _goldTargetingBats stops a bat from starting a second gold run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
#pragma warning disable IDE0090 // Expression is implicit new type
#nullable enable

namespace CalveDex.Weapons
{
    public class WingedPlunderWeapon : Weapon
    {
        private const float TAU = 2 * Mathf.PI;

        [Header("Asset Dependencies")]
        [SerializeField] private WingedPlunderObject _wingedPlunderObject;

        [SerializeField, FormerlySerializedAs("_onAttack"), Header("Events")] private UnityEvent _onStart;

        private readonly List<WingedPlunderObject> _activeBats = new();
        private readonly HashSet<WingedPlunderObject> _goldTargetingBats = new();
        private bool _isDoubleCastQueued;
        private bool _isDoubleCastActive;
        private float _projectileSpeedTimer;
        public int CurrentMoneybagsActive => CollectiblesManager.Services.activeMoneybags.Count(mb => mb.isActiveAndEnabled);
        public int CurrentArtifactsActive => CollectiblesManager.Services.activeArtifacts.Count(ar => ar.isActiveAndEnabled);
        private Enemy _targetEnemy;
        private Vector3 goldPosition;
        private bool chaseAttackPhase = false;

        private void Start()
        {
            CooldownCountdownMax = RechargeTime;
            _projectileSpeedTimer = 0;
            _onStart?.Invoke();
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing) return;

            // theta is (π × timer) mod 2π, so it wraps within one turn; ProjectileSpeed sets how
            // fast it grows.
            float theta = Mathf.PI * _projectileSpeedTimer % TAU;
            // In a cleared room every bat is first sent back to orbit with its gold flags cleared;
            // the per-bat loop below still runs and may give it another task.
            if (LevelManager.Services.RoomClearStatus == LevelManager.RoomStatus.Cleared)
            {
                {
                    for (int i = 0; i < _activeBats.Count; i++)
                    {
                        float normalizedPosition = (float)i / _activeBats.Count;
                        float finalTheta = TAU * normalizedPosition + theta * (i % 2 == 0 ? 1 : -1);

                        _activeBats[i].hasFoundGold = false;
                        _activeBats[i].carryingGoldBacktoPlayer = false;
                        _activeBats[i].SetTargetTheta(finalTheta);
                        _activeBats[i].OnUpdate();
                        _activeBats[i].ResetState();
                    }
                }
            }

            float deltaTime = Time.deltaTime;
            CooldownCountdown += deltaTime;
            _projectileSpeedTimer += deltaTime * ProjectileSpeed;

            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // Subtracting keeps the overshoot, so a long frame does not shift later cycles.
                CooldownCountdown -= CooldownCountdownMax;

                // A queued double cast turns on here and SpawnBonusBat keeps it on for 3 seconds;
                // the next cycle with nothing queued also turns it off.
                if (_isDoubleCastQueued)
                {
                    _isDoubleCastActive = true;
                    _isDoubleCastQueued = false;

                    StartCoroutine(SpawnBonusBat());
                }
                else
                {
                    _isDoubleCastActive = false;
                }
            }

            // Checked every frame: while no bonus bat is out, each success flips the queue, so two
            // successes before the next cycle cancel out.
            if (SuccessfullyLandedProjectileBonus())
            {
                if (!_isDoubleCastActive)
                {
                    _isDoubleCastQueued = !_isDoubleCastQueued;
                }
            }


            // The bonus adds one bat while active; surplus bats are removed only through
            // DestroyInactiveBats.
            int projectileCount = ProjectileCount + (_isDoubleCastActive ? 1 : 0);

            while (_activeBats.Count < projectileCount)
            {
                SpawnBat();
            }


            for (int i = 0; i < _activeBats.Count; i++)
            {
                _activeBats[i].Owner = this;
                _activeBats[i].Initialize(this);

                // FoundArtifact runs only when no money bag is active. Each call picks a random
                // item, subscribes to its collection and marks all bats as having found gold.
                if (FoundLoot() || FoundArtifact())
                {
                    // HashSet.Add returns false for a bat already on a gold run, so each bat has
                    // at most one RunTargetGold running.
                    if (_goldTargetingBats.Add(_activeBats[i]))
                    {
                        StartCoroutine(RunTargetGold(_activeBats[i], goldPosition));
                    }
                }
                else if (CanChaseAttack(_activeBats[i]) && !_activeBats[i].isChasing)
                {
                    // CanChaseAttack has just stored a target in _targetEnemy; a bat that is
                    // already chasing keeps its current chase.
                    if (_targetEnemy != null)
                    {
                        StartCoroutine(_activeBats[i].TargetEnemy(_targetEnemy));
                    }
                }
                else
                {
                    // Example: 4 bats at theta 0 get slots 0, π/2, π and 3π/2; even-index bats
                    // then turn with +theta and odd ones with −theta.
                    float normalizedPosition = (float)i / _activeBats.Count;
                    float finalTheta = TAU * normalizedPosition + theta * (i % 2 == 0 ? 1 : -1);
                    _activeBats[i].SetTargetTheta(finalTheta);
                    _activeBats[i].OnUpdate();
                    _activeBats[i].ResetState();
                }
            }

            DestroyInactiveBats();
        }

        /// <summary>
        /// When enemies are alive, picks a random on-screen enemy into _targetEnemy and clears the
        /// bat's gold flags. If enemies are alive but none is on screen, it returns the previous
        /// phase unchanged. If none are alive, it reparents the bat to this weapon and returns
        /// false.
        /// </summary>
        public bool CanChaseAttack(WingedPlunderObject wingedPlunderObjects)
        {
            if (EnemyManager.Services.EnemiesAliveCount > 0)
            {
                List<Enemy> enemies = DamageableHelper.FindAllEnemiesInScreen().ToList();
                if (enemies.Count <= 0)
                {
                    return chaseAttackPhase;
                }

                _targetEnemy = enemies[UnityEngine.Random.Range(0, enemies.Count - 1)];
                wingedPlunderObjects.carryingGoldBacktoPlayer = false;
                wingedPlunderObjects.hasFoundGold = false;
                chaseAttackPhase = true;
            }
            else
            {
                wingedPlunderObjects.transform.SetParent(transform);
                chaseAttackPhase = false;
            }
            return chaseAttackPhase;
        }

        /// <summary>
        /// Returns true when any money bag is active, after storing a random bag's position in
        /// goldPosition; the subscription lets ResetFoundLootBag clear the gold flags once that bag
        /// is collected.
        /// </summary>
        public bool FoundLoot()
        {
            if (CurrentMoneybagsActive > 0)
            {
                List<MoneyBags> moneyBags = CollectiblesManager.Services.activeMoneybags.ToList();
                int randomIndex = UnityEngine.Random.Range(0, moneyBags.Count - 1);
                moneyBags[randomIndex]._onAfterCollected.AddListener(ResetFoundLootBag);
                goldPosition = moneyBags[randomIndex].transform.position;
                foreach (WingedPlunderObject bat in _activeBats)
                {
                    bat.hasFoundGold = true;
                }
                chaseAttackPhase = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs when a targeted bag is collected: clears every bat's gold flags, turns chasing back
        /// on and unsubscribes itself from that bag.
        /// </summary>
        public void ResetFoundLootBag(MoneyBags? moneyBags = null)
        {
            foreach (WingedPlunderObject bat in _activeBats)
            {
                bat.hasFoundGold = false;
                bat.carryingGoldBacktoPlayer = false;
            }
            chaseAttackPhase = true;
            moneyBags._onAfterCollected.RemoveListener(ResetFoundLootBag);
        }

        public void ResetFoundArtifact(Artifact? ar = null)
        {
            foreach (WingedPlunderObject bat in _activeBats)
            {
                bat.hasFoundGold = false;
                bat.carryingGoldBacktoPlayer = false;
            }
            chaseAttackPhase = true;
            ar._onAfterCollected.RemoveListener(ResetFoundArtifact);
        }

        /// <summary>
        /// Artifact counterpart of FoundLoot, sharing goldPosition and the bats' gold flags.
        /// </summary>
        public bool FoundArtifact()
        {
            if (CurrentArtifactsActive > 0)
            {
                List<Artifact> artifacts = CollectiblesManager.Services.activeArtifacts.ToList();
                int randomIndex = UnityEngine.Random.Range(0, artifacts.Count - 1);
                artifacts[randomIndex]._onAfterCollected.AddListener(ResetFoundArtifact);
                goldPosition = artifacts[randomIndex].transform.position;
                foreach (WingedPlunderObject bat in _activeBats)
                {
                    bat.hasFoundGold = true;
                }
                chaseAttackPhase = false;
                return true;
            }
            return false;
        }

        private void SpawnBat()
        {
            WingedPlunderObject bat = Instantiate(_wingedPlunderObject, transform);
            _activeBats.Add(bat);
            bat.Owner = this;
            bat.SetActive(true);
        }

        private void DestroyInactiveBats()
        {
            // Destroys bats that report IsActive as false, then drops them from the list before
            // the next Update.
            foreach (WingedPlunderObject wingedPlunder in _activeBats.FindAll(wingedPlunder => !wingedPlunder.IsActive).ToList())
            {
                Destroy(wingedPlunder.gameObject);
            }

            _activeBats.RemoveAll(wingedPlunder => !wingedPlunder.IsActive);
        }

        /// <summary>
        /// Waits for the bat's own gold coroutine, then until it stops carrying gold or is
        /// destroyed; only then is the bat free for another gold run.
        /// </summary>
        private IEnumerator RunTargetGold(WingedPlunderObject bat, Vector3 position)
        {
            yield return bat.TargetGold(position);
            while (bat != null && bat.carryingGoldBacktoPlayer)
                yield return null;
            _goldTargetingBats.Remove(bat);
        }

        /// <summary>
        /// Emptying the set means no bat stays blocked from gold runs after the weapon is enabled
        /// again.
        /// </summary>
        private void OnDisable()
        {
            _goldTargetingBats.Clear();
        }

        /// <summary>
        /// Keeps the extra bat counted for 3 seconds.
        /// </summary>
        private IEnumerator SpawnBonusBat()
        {
            _isDoubleCastActive = true;
            yield return new WaitForSeconds(3f);
            _isDoubleCastActive = false;
        }
    }
}
