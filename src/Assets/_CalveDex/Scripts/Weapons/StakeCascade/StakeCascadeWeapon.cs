/*
 * Fires a volley of stakes at the highest-HP enemies on screen on a cooldown while gameplay is
 * Playing. Update advances the inherited cooldown and calls Attack, which picks targets and, if
 * any exist, starts Co_ShootProjectiles. That coroutine raises a decoy visual above the weapon and
 * places one StakeCascadeProjectile on each target position. After a short delay it removes the
 * visual and tells every projectile to fall.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class StakeCascadeWeapon : Weapon
    {
        /// <summary>
        /// Seconds between the attack starting and the projectiles being told to fall; also the
        /// duration of the decoy visual's rise.
        /// </summary>
        [Header("Settings")]
        [Min(0)]
        [SerializeField] private float _delayUntilSpawnRealProjectile = 0.25f;
       
        [Header("Asset Dependencies")]
        [SerializeField] private GameObject _mainProjectileVisualsPrefab;
        [SerializeField] private StakeCascadeProjectile _projectilePrefab;

        [Header("Events")]
        [Tooltip("Only called once.")]
        [SerializeField] private UnityEvent _onAttack;

        /// <summary>
        /// _isDoubleCast asks for a HitTimer cooldown after the next attack; _doubleCastActive
        /// stops that attack from rolling for another.
        /// </summary>
        private bool _isDoubleCast;
        private bool _doubleCastActive;
        
        private void Start()
        {
            CooldownCountdownMax = RechargeTime;
        }

        private void Update() {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            CooldownCountdown += Time.deltaTime;

            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // This branch runs on every frame the countdown stays at or above its max,
                // including frames where Attack finds no target, so a pending double cast is used
                // up even then.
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
                
                // The countdown is reset only when a volley actually starts, so with no targets
                // Attack is retried every frame; resetting to zero drops any overshoot.
                if (Attack())
                {
                    CooldownCountdown = 0;
                }
            }
        }

        [ContextMenu("Force Attack")]
        private bool Attack()
        {
            // One extra projectile when the roll falls under ExtraProjectileChance:
            // ProjectileCount 3 plus a successful roll allows up to 4 targets.
            int totalProjectiles = ProjectileCount + (RollForExtraProjectile() ? 1 : 0);
            var enemiesToTarget = new HashSet<Enemy>();
            var targetPositions = new HashSet<Vector3>();
            
            for (int i = 0; i < totalProjectiles; i++)
            {
                // The enemies chosen so far are passed in; a null result ends the search early, so
                // fewer enemies than projectiles yields fewer stakes.
                Enemy target = DamageableHelper.FindHighestHpEnemyInScreen(enemiesToTarget);
                if (target == null)
                {
                    break;
                }
                
                enemiesToTarget.Add(target);
                // Positions go into a set, so two targets with the same center position share one
                // stake.
                targetPositions.Add(target.CenterPosition);
            }

            if (enemiesToTarget.Count == 0)
            {
                return false;
            }
            
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }
            
            StartCoroutine(Co_ShootProjectiles(targetPositions));
            return true;
        }
        
        private IEnumerator Co_ShootProjectiles(IEnumerable<Vector3> projectileTargetPositions)
        {
            var projectiles = new List<StakeCascadeProjectile>();
            var mainProjectileOrigin = transform.position;
            var mainProjectileVisuals = Instantiate(_mainProjectileVisualsPrefab, mainProjectileOrigin, Quaternion.identity);
            // The decoy visual rises 6 units straight up over the spawn delay.
            var mainProjectileTarget = mainProjectileOrigin + new Vector3(0, 6);
            mainProjectileVisuals.transform.DOMove(mainProjectileTarget, _delayUntilSpawnRealProjectile);
            
            _onAttack.Invoke();
            
            foreach (Vector3 targetPosition in projectileTargetPositions)
            {
                // Each stake sits on a target's position as it was when Attack ran; a target that
                // moves during the delay is not followed.
                var p = Instantiate(_projectilePrefab, targetPosition, Quaternion.identity);
                p.Owner = this;
                projectiles.Add(p);
            }

            yield return new WaitForSeconds(_delayUntilSpawnRealProjectile);
            
            Destroy(mainProjectileVisuals);
            
            foreach (var p in projectiles)
            {
                p.Shoot();
            }
        }

        private bool RollForExtraProjectile()
        {
            return Random.value < ExtraProjectileChance;
        }
        
        private void OnDrawGizmosSelected()
        {
            if (Data == null) 
            {
                return;
            }
        
            Gizmos.DrawWireSphere(transform.position, Radius); 
        }
    }
}
