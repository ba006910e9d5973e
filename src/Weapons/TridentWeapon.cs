/*
 * Runs a trident attack cycle whose phase is counted by _count. A lightning strike on the
 * highest-HP enemy within Radius opens the cycle, forced fork throws follow at HitTimer intervals,
 * and a final fork throw may roll a double cast before the cycle returns to lightning. Each attack
 * waits for the countdown to reach CooldownCountdownMax and runs only while gameplay is Playing.
 * The interval each attack sets decides the wait before the next one. Fork throws reuse the enemy
 * chosen by the lightning strike, and each spawns a TridentProjectile after a short muzzle delay.
 */
using System.Collections;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class TridentWeapon : Weapon
    {
        [SerializeField]
        [Header("Settings")]
        private float _forkProjectileSpawnDelay = 0.2f;
        [SerializeField]
        private float _forkMuzzleLifetimeDuration = 0.5f;
        
        [Header("Assets")]
        [SerializeField]
        private GameObject _forkMuzzlePrefab;
        
        [SerializeField]
        private GameObject _forkImpactPrefab;

        [SerializeField]
        private TridentProjectile _tridentProjectilePrefab;
        
        [SerializeField]
        private GameObject _lightningProjectilePrefab;

        [Header("Events")]
        [SerializeField]
        private UnityEvent _onAttackLightning;

        [SerializeField]
        private UnityEvent _onAttackFork;

        [SerializeField]
        private float _bonusCastChance;

        private bool _isDoubleCast;

        private bool _doubleCastActive;

        private int _count;

        private Vector3 _targetPosition;

        private Enemy _targetEnemy;

        /// <summary>
        /// Uses Unity's overloaded null check, so a destroyed enemy counts as no target.
        /// </summary>
        private bool HasATarget => _targetEnemy != null;

        /// <summary>
        /// Falls back to _targetPosition once the enemy is gone.
        /// </summary>
        private Vector3 TargetPosition => _targetEnemy != null ? _targetEnemy.CenterPosition : _targetPosition;

        private void Awake()
        {
            CooldownCountdownMax = RechargeTime;
        }

        private void Update()
        {
            // Only update weapon cooldown when game is playing
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
                return;
            
            CooldownCountdown += Time.deltaTime;
            if (!(CooldownCountdown >= CooldownCountdownMax)) return;
            // Example with ProjectileCount 3: at _count 0 lightning fires and _count becomes 1. At
            // 1, which is below 2, a forced fork follows and _count becomes 2. At 2 the normal
            // fork path runs, which resets _count to 0 unless a double cast is pending. With
            // ProjectileCount 1 or 2, lightning simply alternates with normal forks.
            if (_count == 0 || _count < ProjectileCount - 1)

            {
                if (_count == 0)
                {
                    // With no enemy in range it returns without resetting the countdown, so the
                    // strike is retried every frame until an enemy appears.
                    if (!LightningAttack()) return;
                    _count++;
                    CooldownCountdown = 0;
                }
                else
                {
                    if (Attack(true))
                    {
                        _count++;
                        CooldownCountdown = 0;
                    }
                }
            }
            else
            {
                // If the target is gone, Attack has set _count to 0 and left the countdown
                // running, so lightning is tried on the next frame.
                if (Attack())
                {
                    CooldownCountdown = 0;
                }
            }
        }

        private bool LightningAttack()
        {
            if (!TryGetEnemy()) return false;
            var dirNorm = ((Vector2) (_targetEnemy.transform.position - transform.position).normalized);
            // The +90 turns the local Y axis onto the line to the enemy. Because the object sits
            // at the midpoint and its Y scale equals the distance, a prefab one unit tall spans
            // from the weapon to the target.
            var zRot = Mathf.Atan2(dirNorm.y, dirNorm.x) * Mathf.Rad2Deg + 90;
            var midPos = Vector3.Lerp(transform.position, _targetEnemy.transform.position, 0.5f);
            var lightningGo = Instantiate(_lightningProjectilePrefab, midPos, Quaternion.identity);
            lightningGo.transform.Rotate(0, 0, zRot);
            lightningGo.transform.localScale =
                new Vector2(1f, Vector2.Distance(TargetPosition, transform.position));
            Instantiate(_forkImpactPrefab, _targetEnemy.transform.position, Quaternion.identity);
            // A successful strike always makes the next wait HitTimer.
            CooldownCountdownMax = HitTimer;
            _onAttackLightning?.Invoke();
            return true;
        }

        private bool Attack(bool forced = false)
        {
            if (!HasATarget)
            {
                _count = 0;
                return false;
            }

            // Forced throws skip the double-cast roll and always follow after HitTimer.
            if (forced)
            {
                StartCoroutine(SpawnAndShootProjectileCoroutine());
                CooldownCountdownMax = HitTimer;
                return true;
            }

            if (!_doubleCastActive)
            {
                // _bonusCastChance is added to the modifier's bonus chance just around the roll
                // and subtracted again right after it.
                var modifier = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierWeapon);
                modifier.ProjectileBonusChance += _bonusCastChance;
                if (SuccessfullyLandedProjectileBonus())
                    _isDoubleCast = !_isDoubleCast;
                modifier.ProjectileBonusChance -= _bonusCastChance;
            }

            // A double cast leaves _count as it is, so the next expiry takes this path again after
            // HitTimer. Only the other branch sends the cycle back to lightning.
            if (_isDoubleCast)
            {
                CooldownCountdownMax = HitTimer;
                _doubleCastActive = true;
                _isDoubleCast = false;
            }
            else
            {
                CooldownCountdownMax = RechargeTime;
                _doubleCastActive = false;
                _count = 0;
            }

            StartCoroutine(SpawnAndShootProjectileCoroutine());
            return true;
        }

        private bool TryGetEnemy()
        {
            _targetEnemy = DamageableHelper.FindHighestHpEnemyInCircle(transform.position, Radius, null);

            return _targetEnemy != null;
        }

        protected IEnumerator SpawnAndShootProjectileCoroutine()
        {
            // Spawn
            var forkProjectile = Instantiate(_tridentProjectilePrefab);
            forkProjectile.Initialize(transform, TargetPosition);
            // Deactivating the projectile right after Initialize holds it in place. Unity runs
            // Start only once the object is active, so the flight begins after the spawn delay,
            // with the muzzle already showing.
            forkProjectile.gameObject.SetActive(false);
            forkProjectile.Owner = this;
            // The muzzle appears at the tip, which Initialize has already placed and rotated
            // toward the target.
            var forkMuzzleGo = Instantiate(_forkMuzzlePrefab, forkProjectile.TipPosition, Quaternion.identity);

            // Wait for projectile to be spawned properly
            yield return new WaitForSeconds(_forkProjectileSpawnDelay);

            forkProjectile.gameObject.SetActive(true);

            _onAttackFork?.Invoke();

            // Let it exist a little bit after spawning projectile
            yield return new WaitForSeconds(_forkMuzzleLifetimeDuration);

            Destroy(forkMuzzleGo);
        }
        
        private void OnDrawGizmosSelected()
        {
            if (Data == null)
                return;
            
            Gizmos.DrawWireSphere(transform.position, Radius);
        }
    }
}
