/*
 * Runs a two-phase attack on each act. First the familiar dashes at an overridden velocity, with a
 * damage collider enabled and invincibility raised. After the weapon's main duration, it stops and
 * hits everything in a sector around its centre. All stats come from the equipped
 * SlashNHowlWeapon, read afresh at the start of each attack and scaled by this component's
 * multipliers. A separate coroutine lowers the invincibility once the secondary duration ends. The
 * familiar's Died event and destruction both tear the attack down, and damageables reported
 * through IDamageableHandler go to the damage-over-time addon.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Manager;
using CalveDex.Weapons;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Pawns
{
    [RequireComponent(typeof(GeneralDamageDealer))]
    [RequireComponent(typeof(GeneralKnockbackDealer))]
    public class FamiliarAction_SlashNHowl : FamiliarAction, IFamiliarActionOnFixedUpdate, IDamageableHandler
    {
        #region Local Dependencies
        
        [SerializeField]
        [Header("Local Dependencies")]
        private GeneralDamageOverTimeAddon _damageOverTimeAddon;
        
        [SerializeField]
        private GeneralDamageDealer _dashDamageDealer;
        
        [SerializeField]
        private GeneralDamageDealer _howlDamageDealer;
        
        [SerializeField]
        private GeneralKnockbackDealer _knockbackDealer;
        
        [SerializeField]
        private Collider2D _dashDamageDealingCollider;
        
        #endregion

        #region Serialize
        
        [SerializeField] 
        private float _dashSpeedMultiplier = 8f;
        
        [SerializeField]
        private float _customCooldownDuration = 0.5f;

        [SerializeReference, SubclassSelector]
        [Header("Settings")]
        private IDirectionProvider _directionProvider;
        
        [SerializeField]
        private float _dashDamageMultiplier = 2f;

        [SerializeField]
        private float _howlDamageMultiplier = 2f;
        
        #endregion
        
        #region Events

        [SerializeField]
        [Header("Events")]
        private UnityEvent _onDashAttack;

        [SerializeField]
        private UnityEvent _onHowlAttack;
        
        #endregion

        /// <summary>
        /// The interval ignores injected stats and uses this serialized cooldown, half a second by
        /// default.
        /// </summary>
        public float ActionFixedIntervalDuration => _customCooldownDuration;


        private SlashNHowlWeapon _slashNHowlWeapon;
        private FamiliarMovement _familiarMovement;
        private bool _isDashAttacking;
        /// <summary>
        /// Holds only the most recently started attack, which is the one OnDeath stops.
        /// </summary>
        private Coroutine _attackCoroutine;


        public override void Initialize(IReadOnlyDictionary<FamiliarStatUpgradeType, FamiliarStatUpgradeData> familiarStatUpgradesIdToData, Familiar familiar)
        {
            base.Initialize(familiarStatUpgradesIdToData, familiar);
            
            _familiarMovement = familiar.FamiliarMovement;

            // Takes the first equipped weapon of that type; the as-cast yields null when none is
            // equipped.
            _slashNHowlWeapon = WeaponManager.Services.EquippedWeapons
                .FirstOrDefault(w => w is SlashNHowlWeapon) as SlashNHowlWeapon;
            
            _dashDamageDealer.SpecialAttack = SpecialAttackManager.Services.currentSpecialAttack;
            _howlDamageDealer.SpecialAttack = SpecialAttackManager.Services.currentSpecialAttack;

            // Subscribed so that the familiar's death ends any dash in progress; see OnDeath.
            familiar.Died += OnDeath;
        }

        public void OnFixedUpdateAct()
        {
            Vector2 direction = _directionProvider.GetDirection();
            // The direction is sampled once, when the attack starts, and reused for both the dash
            // and the howl sector.
            _attackCoroutine = StartCoroutine(Co_Attack(direction));
        }
        
        private IEnumerator Co_Attack(Vector2 direction)
        {
            // Main
            float mainDuration = _slashNHowlWeapon.Duration;
            // Dash speed is the weapon's projectile speed times the multiplier, for example 2 × 8
            // = 16 units per second.
            float projectileSpeed = _slashNHowlWeapon.ProjectileSpeed * _dashSpeedMultiplier;
            
            // Secondary
            float secondaryDuration = _slashNHowlWeapon.DurationSecondary;
            float radius = _slashNHowlWeapon.Radius;
            float arcDegrees = _slashNHowlWeapon.ArcDegrees;
            
            _dashDamageDealer.Damage = _slashNHowlWeapon.Damage * _dashDamageMultiplier;
            _howlDamageDealer.Damage = _slashNHowlWeapon.DamageSecondary * _howlDamageMultiplier;
            _damageOverTimeAddon.HitTimer = _slashNHowlWeapon.HitTimer;

            if (_directionProvider is DirectionProvider_NearestEnemy nearestEnemyDirection)
            {
                // Limits nearest-enemy targeting to what the dash can cover: 16 units per second
                // for 0.5 seconds gives 8. It is set after this attack's direction was already
                // chosen, so it shapes later aims.
                float overrideRadius = projectileSpeed * mainDuration;
                nearestEnemyDirection.Radius = overrideRadius;
                nearestEnemyDirection.RadiusOriginal = overrideRadius;
            }
            
            StartDashAttack(direction, projectileSpeed);
            // The dash lasts the weapon's main duration, and the collider and movement override
            // stay on throughout.
            yield return new WaitForSeconds(mainDuration);
            
            StopDashAttack();

            StartHowlAttack(radius, arcDegrees, direction);
            // This decrement pairs with the increment in StartDashAttack, so invincibility lasts
            // through the howl's secondary duration.
            StartCoroutine(Co_StopInvulnerabilityAfterDelay(secondaryDuration));
        }
        
        private IEnumerator Co_StopInvulnerabilityAfterDelay(float duration)
        {
            yield return new WaitForSeconds(duration);

            // Checked because Familiar may be gone by the time the delay ends.
            if (Familiar != null)
                Familiar.DecrementInvincibilityCounter();
        }

        private void StartDashAttack(Vector2 direction, float projectileSpeed)
        {
            Vector2 velocity = direction * projectileSpeed;
            
            _isDashAttacking = true;
            _dashDamageDealingCollider.enabled = true;
            // Replaces the familiar's normal movement with a constant velocity until
            // StopDashAttack turns the override off.
            _familiarMovement.EnableOverrideMovement(velocity, false);
            Familiar.IncrementInvincibilityCounter();
            
            _onDashAttack?.Invoke();
        }

        private void StopDashAttack()
        {
            _isDashAttacking = false;
            _dashDamageDealingCollider.enabled = false;
            
            // The null check lets this run from OnDeath or OnDestroy even before Initialize has
            // set the movement.
            if (_familiarMovement != null)
                _familiarMovement.DisableOverrideMovement();
        }
        
        private void StartHowlAttack(float radius, float arcDegrees, Vector2 direction)
        {
            // The howl is an instant sector hit, centred on the familiar rather than on this
            // component, using the weapon's radius and arc.
            var detectedDamageables = DamageableHelper.FindAllDamageablesInCircle(Familiar.CenterPosition, radius, arcDegrees, direction);
            foreach (IDamageable damageable in detectedDamageables)
                _howlDamageDealer.HitDamageable(damageable);
            
            _onHowlAttack?.Invoke();
        }

        private void OnDeath()
        {
            if (_attackCoroutine != null)
                StopCoroutine(_attackCoroutine);
            
            if (_isDashAttacking)
                StopDashAttack();
            
            // Disabled outside the dash check as well, so a death between attacks also leaves the
            // collider off.
            _dashDamageDealingCollider.enabled = false;
            _damageOverTimeAddon.ClearAll();
            _damageOverTimeAddon.enabled = false;
        }
        
        private void OnDestroy()
        {
            // Reuses the death teardown, so a destroyed component leaves no running attack and no
            // lingering damage over time.
            OnDeath();
        }

        protected override void OnValidate()
        {
            base.OnValidate();
            
            if (_damageOverTimeAddon == null) _damageOverTimeAddon = GetComponent<GeneralDamageOverTimeAddon>();
            if (_knockbackDealer == null) _knockbackDealer = GetComponent<GeneralKnockbackDealer>();
        }

        public void AddDamageable(IDamageable enemy)
        {
            // Forwards to the addon, whose HitTimer Co_Attack sets from the weapon.
            _damageOverTimeAddon.AddDamageable(enemy);
        }
        
        public void RemoveDamageable(IDamageable enemy)
        {
            _damageOverTimeAddon.RemoveDamageable(enemy);
        }

        public void ClearAll()
        {
            _damageOverTimeAddon.ClearAll();
        }
    }
}
