/*
 * Melee weapon that, on each cooldown, hits every damageable within Radius inside an ArcDegrees
 * cone facing opposite transform.right. Each hit goes through the sibling PlayerWeapon, so crits
 * and damage events apply, and every enemy hit is marked with WolfClawMarked. Awake, Update and
 * Attack are virtual for subclasses. A landed-projectile bonus queues a double cast, and the next
 * firing shortens the following wait to HitTimer once.
 */
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;
#pragma warning disable IDE0090 // Expression is implicit new type
#nullable enable

namespace CalveDex.Weapons
{
    public class WolfBiteWeapon : Weapon
    {
        [Header("Events")]
        [SerializeField] protected UnityEvent _onAttack;

        protected PlayerWeapon? _playerWeapon;
        protected bool _isDoubleCast;
        protected bool _doubleCastActive;

        protected virtual void Awake()
        {
            _playerWeapon = GetComponent<PlayerWeapon>();
            CooldownCountdownMax = RechargeTime;
        }

        protected virtual void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing) return;

            float deltaTime = Time.deltaTime;
            CooldownCountdown += deltaTime;
            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // The remainder carries over, and _doubleCastActive is set before Attack so the
                // strike in progress knows whether it is the quick follow-up.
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

                Attack();
            }
        }

        protected virtual void Attack()
        {
            Vector2 attackPosition = transform.position;

            if (SuccessfullyLandedProjectileBonus())
            {
                // A bonus during the quick follow-up strike is ignored, so double casts never
                // chain.
                if (!_doubleCastActive)
                {
                    _isDoubleCast = !_isDoubleCast;
                }
            }

            foreach (IDamageable damageable in DamageableHelper.FindAllDamageablesInCircle(attackPosition, Radius, ArcDegrees, -transform.right))
            {
                _playerWeapon.HitDamageable(damageable);

                if (damageable is Enemy enemy)
                {
                    // The mark is applied after HitDamageable returns, so this hit's damage is
                    // already computed.
                    enemy.ApplyStatus(StatusType.WolfClawMarked);
                }
            }

            _onAttack?.Invoke();
        }

        private void OnDrawGizmosSelected()
        {
            if (Data == null)
            {
                return;
            }

            float halfFieldOfView = ArcDegrees / 2f;
            Vector3 center = transform.position;
            Vector3 forward = -transform.right * Radius;

            Gizmos.DrawLine(center, center + Quaternion.Euler(0, 0, -halfFieldOfView) * forward);
            Gizmos.DrawLine(center, center + Quaternion.Euler(0, 0, halfFieldOfView) * forward);
            // Draws the cone's two edges and the full reach circle.
            Gizmos.DrawWireSphere(center, Radius);
        }
    }
}
