/*
 * Runs an automatic weapon that, each time its cooldown runs out during play, targets the enemy
 * with the highest HP inside Radius and launches a ForkProjectile at it. A successful attack
 * resets the countdown to zero. When no enemy is found, the countdown stays full and the search
 * repeats every frame. The projectile is spawned inactive with a muzzle effect at its tip and is
 * activated after a short delay.
 */
using System.Collections;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class ForkWeapon : Weapon
    {
        [Header("Assets")]
        [SerializeField] private GameObject _forkMuzzlePrefab;
        [SerializeField] private ForkProjectile _forkProjectilePrefab;

        [Header("Settings")]
        [SerializeField] private float _forkProjectileSpawnDelay = 0.2f;
        [SerializeField] private float _forkMuzzleLifetimeDuration = 0.5f;

        [Header("Events")]
        [SerializeField] private UnityEvent _onAttack;

        private bool _isDoubleCast;
        private bool _doubleCastActive;

        private void Awake()
        {
            // Set before the first Update so the first attack waits one full RechargeTime.
            CooldownCountdownMax = RechargeTime;
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            // Add cooldown every frame
            CooldownCountdown += Time.deltaTime;

            // If cooldown is over, attempt to attack
            if (CooldownCountdown >= CooldownCountdownMax)
            {
                if (Attack())
                {
                    CooldownCountdown = 0f;
                }
            }
        }

        [ContextMenu("Force Attack")]
        private bool Attack()
        {
            // Attempt to find a target to attack
            Enemy targetEnemy = DamageableHelper.FindHighestHpEnemyInCircle((Vector2) transform.position, Radius, null);
            if (targetEnemy == null)
            {
                return false;
            }

            // Trace: with the bonus true and no double cast running, the flag turns on and the
            // next wait becomes HitTimer. On that follow-up attack, _doubleCastActive blocks a new
            // toggle, and RechargeTime is restored.
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }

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
            }

            StartCoroutine(SpawnAndShootProjectileCoroutine(targetEnemy));
            return true;
        }

        private IEnumerator SpawnAndShootProjectileCoroutine(Enemy enemy)
        {
            ForkProjectile forkProjectile = Instantiate(_forkProjectilePrefab);
            // Initialize runs before the muzzle is placed because it sets the position and
            // rotation that TipPosition depends on.
            forkProjectile.Initialize(this, enemy);
            forkProjectile.gameObject.SetActive(false);
            forkProjectile.Owner = this;

            GameObject forkMuzzleGo = Instantiate(_forkMuzzlePrefab, forkProjectile.TipPosition, Quaternion.identity);

            yield return new WaitForSeconds(_forkProjectileSpawnDelay);

            forkProjectile.gameObject.SetActive(true);
            _onAttack?.Invoke();

            // The muzzle lives for the spawn delay plus this lifetime, 0.7 seconds with the
            // defaults.
            yield return new WaitForSeconds(_forkMuzzleLifetimeDuration);
            Destroy(forkMuzzleGo);
        }

        private void OnDrawGizmosSelected()
        {
            if (Data == null) return;
            Gizmos.DrawWireSphere(transform.position, Radius);
        }
    }
}
