/*
 * Runs a two-part melee attack each time the cooldown fills. Co_Attack dashes the player along the
 * weapon's right with a damaging collider and invincibility for Duration seconds, then howls,
 * hitting an arc in front. Invincibility goes through GameplayManager's shared counter and is
 * released DurationSecondary seconds later. _pendingInvincibility counts the increments this
 * weapon still owes, so OnDisable and OnDestroy can hand them back. The cooldown stops filling
 * while _isAttacking is set.
 */
using System.Collections;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class SlashNHowlWeapon : Weapon
    {
        [Header("Local Dependencies")]
        [SerializeField] private PlayerWeapon _playerWeapon;
        [SerializeField] private CircleCollider2D _dashDamageDealingCollider;
        
        [Header("VFX dependencies")]
        [SerializeField] private GameObject _afterImageVfxPrefab;
        private Transform _afterImageObjectOriginTransform;
        private GameObject afterImageVfx;
        
        [Header("Events")]
        [SerializeField] private UnityEvent _onDashAttack;
        [SerializeField] private UnityEvent _onHowlAttack;
        [SerializeField] private UnityEvent _onHowlBiggerAttack;

        private bool _isAttacking;
        private bool _isDashAttacking;
        /// <summary>
        /// A landed bonus sets _isDoubleCast to request an extra cast; _doubleCastActive marks the
        /// extra cast in progress so that cast can't request another.
        /// </summary>
        private bool _isDoubleCast;
        private bool _doubleCastActive;
        private int _pendingInvincibility;

        private void Awake()
        {
            CooldownCountdownMax = RechargeTime;
            SpawnAfterImageVFX();
        }

        private void Start()
        {
            _dashDamageDealingCollider.enabled = false;
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
                return;
            
            if (_isAttacking)
                return;
            
            CooldownCountdown += Time.deltaTime;

            // Subtracting keeps any overshoot for the next cycle. Trace with a bonus: attack A
            // sets _isDoubleCast; after RechargeTime this branch sets the interval to HitTimer and
            // attack B runs with _doubleCastActive; after HitTimer attack C runs and the interval
            // returns to RechargeTime.
            if (CooldownCountdown >= CooldownCountdownMax)
            {
                CooldownCountdown -= CooldownCountdownMax;
                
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

                StartCoroutine(Co_Attack());
            }
        }

        private IEnumerator Co_Attack()
        {
            _isAttacking = true;
            
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive) 
                _isDoubleCast = !_isDoubleCast;
            // Cached before the dash, so the invincibility tail uses the value from the start of
            // the attack.
            var durationSecondary = DurationSecondary;

            StartDashAttack();
            yield return new WaitForSeconds(Duration);

            StopDashAttack();
            
            StartHowlAttack();
            // _isAttacking clears right after the howl, so the next cooldown starts while
            // invincibility still runs.
            StartCoroutine(Co_StopInvulnerabilityAfterDelay(durationSecondary));
            
            _isAttacking = false;
        }

        private IEnumerator Co_StopInvulnerabilityAfterDelay(float duration)
        {
            yield return new WaitForSeconds(duration);
            // A zero count means OnDisable or OnDestroy already released this increment;
            // decrementing again would drop the shared counter below what this weapon added.
            if (_pendingInvincibility <= 0)
                yield break;
            _pendingInvincibility--;
            if (GameplayManager.Services != null)
                GameplayManager.Services.DecrementInvincibilityCounter();
        }

        private void StartDashAttack()
        {
            var projectileSpeed = ProjectileSpeed;
            // The vector carries both facing and speed: facing right at speed 10 gives (10, 0).
            Vector2 direction = transform.right * projectileSpeed;
            _isDashAttacking = true;
            _dashDamageDealingCollider.enabled = true;
            CharacterController.Services.EnableOverrideMovement(direction, false);
            GameplayManager.Services.IncrementInvincibilityCounter();
            _pendingInvincibility++;
            _onDashAttack?.Invoke();
        }

        private void StopDashAttack()
        {
            _isDashAttacking = false;
            _dashDamageDealingCollider.enabled = false;
            if (CharacterController.Services != null)
                CharacterController.Services.DisableOverrideMovement();
        }

        private void StartHowlAttack()
        {
            var catDamageables = DamageableHelper.FindAllDamageablesInCircle(transform.position, Radius, ArcDegrees, transform.right);
            foreach (var damageable in catDamageables)
            {
                _playerWeapon.HitDamageable(damageable);
            }
            _onHowlAttack?.Invoke();

            // From level 3 up, the bigger-howl event fires as well as the normal one.
            if (Level >= 3)
                _onHowlBiggerAttack?.Invoke();
        }

        private void SpawnAfterImageVFX()
        {
            try
            {
                // Parented to the player's center at zero offset so the after-image follows the
                // player. If CharacterController.Services isn't available, the exception is caught
                // and logged and no after-image is made.
                var originGameObject = new GameObject() { name = "SlashNDash Object Origin" };
                _afterImageObjectOriginTransform = originGameObject.transform;
                _afterImageObjectOriginTransform
                    .SetParent(CharacterController.Services.CenterTransform);
                _afterImageObjectOriginTransform.localPosition = Vector3.zero;
                
                afterImageVfx = Instantiate(_afterImageVfxPrefab, _afterImageObjectOriginTransform);
                afterImageVfx.SetActive(true);
            }
            catch
            {
                Debug.LogError("Error instantiaing SlashNDash Origin object");
            }
        }

        private void ReleasePendingInvincibility()
        {
            while (_pendingInvincibility > 0)
            {
                _pendingInvincibility--;
                if (GameplayManager.Services != null)
                    GameplayManager.Services.DecrementInvincibilityCounter();
            }
        }

        /// <summary>
        /// Deactivating the GameObject stops its coroutines, so Co_Attack would never end the dash
        /// or clear _isAttacking. This does both and returns every owed invincibility increment.
        /// </summary>
        private void OnDisable()
        {
            if (_isDashAttacking)
                StopDashAttack();
            _isAttacking = false;
            ReleasePendingInvincibility();
        }

        private void OnDestroy()
        {
            if (_isDashAttacking)
                StopDashAttack();
            ReleasePendingInvincibility();
        }

        private void OnValidate()
        {
            if (_playerWeapon == null)
                _playerWeapon = GetComponent<PlayerWeapon>();

            if (_dashDamageDealingCollider == null)
                _dashDamageDealingCollider = GetComponent<CircleCollider2D>();
        }
    }
}
