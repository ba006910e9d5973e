/*
 * Emits a screech on a cooldown. Attack spawns a SonicScreechProjectile as a child of the weapon
 * and shows the visuals for Duration plus half a second, then destroys the projectile and hides
 * the visuals. The cooldown doesn't fill while isAttacking is set, so the next interval starts
 * when the screech ends.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class SonicScreechWeapon : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField] SonicScreechProjectile sonicScreechProjectile;

        [Header("Events")]
        [SerializeField] private UnityEvent _onAttack;
        [SerializeField] private UnityEvent _onEnd;

        private bool _isDoubleCast;
        private bool _doubleCastActive;

        bool isAttacking;

        [SerializeField] GameObject _visuals;

        void Start()
        {
            CooldownCountdownMax = RechargeTime;
            isAttacking = false;
        }
        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
                return;
            
            if (isAttacking)
                return;
            
            CooldownCountdown += Time.deltaTime;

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

                StartCoroutine(Attack());
            }
        }

        IEnumerator Attack()
        {
            // Only a cast that isn't itself the extra cast can request a double cast.
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive) 
                _isDoubleCast = !_isDoubleCast;
            
            var projectile = Instantiate(sonicScreechProjectile, transform.position, Quaternion.identity, transform);
            projectile.Owner = this;

            isAttacking = true;

            // Starting at -0.5 adds half a second, the same 0.5 s the projectile holds its radius
            // at zero: Duration 2 gives 2.5 s on screen and about 2 s of reach.
            var timer = -0.5f;

            _visuals.SetActive(true);
            _onAttack?.Invoke();

            while (true)
            {
                // Time is added before the check, so the first frame already counts toward the
                // duration.
                timer += Time.deltaTime;

                if (timer >= Duration)
                {
                    break;
                }

                yield return null;
            }

            Destroy(projectile.gameObject);
            isAttacking = false;

            _visuals.SetActive(false);
            _onEnd?.Invoke();
        }

    }
}
