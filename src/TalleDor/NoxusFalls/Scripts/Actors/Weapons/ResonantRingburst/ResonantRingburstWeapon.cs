/*
 * Spawns a resonant ring burst as a child of the weapon on a cooldown and keeps it for Duration
 * seconds. Update stops counting while an attack runs, so the next cooldown starts only after the
 * burst is destroyed. The Attack coroutine owns the isAttacking flag and the projectile's
 * lifetime, and the double-cast logic matches the other weapons.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class ResonantRingburstWeapon : Weapon
    {
        [SerializeField]
        [Header("Asset Dependencies")]
        private ResonantRingBurstProjectile _resonantRingBurstProjectile;

        private bool _isDoubleCast;
        private bool _doubleCastActive;

        /// <summary>
        /// Set true while the Attack coroutine waits; Update returns early until it is cleared.
        /// </summary>
        bool isAttacking;

        void Start()
        {
            isAttacking = false;
            CooldownCountdownMax = RechargeTime;
        }

        void Update()
        {
            if (CalveDex.Managers.GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            if (isAttacking)
            {
                return;
            }

            CooldownCountdown += Time.deltaTime;
            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // Subtracting keeps any overshoot from the frame that crossed the maximum.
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
                StartCoroutine(Attack());
            }
        }

        [ContextMenu("Force Attack")]
        // Add button in inspector
        private IEnumerator Attack()
        {
            if (SuccessfullyLandedProjectileBonus() && _doubleCastActive == false)
            {
                _isDoubleCast = !_isDoubleCast;
            }

            // Parented to this transform so the ring moves with the weapon.
            ResonantRingBurstProjectile projectile =
                Instantiate(_resonantRingBurstProjectile, transform.position, Quaternion.identity, transform);
            projectile.Owner = this;
            isAttacking = true;
            float timer = 0f;
            // The timer starts with one frame's delta already counted, so the wait lasts about one
            // frame less than Duration.
            timer += Time.deltaTime;
            while (timer < Duration)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            isAttacking = false;
            // Destroying the projectile also stops its ring coroutine, wherever it has reached, if
            // Duration is shorter than the ring's stages.
            Destroy(projectile.gameObject);
        }
    }
}
