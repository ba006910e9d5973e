/*
 * Periodically spawns a WingedVortexProjectile at the weapon and keeps it alive for Duration,
 * while a talent bonus raises the powerup drop chance. Update only advances the cooldown while no
 * attack is running, so recharge starts after each attack ends. A landed-projectile bonus queues a
 * double cast, which shortens the following wait to HitTimer once before it returns to
 * RechargeTime.
 */
using System.Collections;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;
#pragma warning disable IDE0090 // Expression is implicit new type
#nullable enable

namespace CalveDex.Weapons
{
    public class WingedVortexWeapon : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField] private WingedVortexProjectile _wingedVortexProjectilePrefab;

        [Header("Events")]
        [SerializeField] private UnityEvent _onAttack;
        [SerializeField] private UnityEvent _onEnd;

        [Header("Local Dependencies")]
        [SerializeField] private GameObject _visuals;

        private bool _isDoubleCast;
        private bool _doubleCastActive;
        private bool isAttacking;

        private void Start()
        {
            CooldownCountdownMax = RechargeTime;
            isAttacking = false;
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }
            if (isAttacking)
            {
                return;
            }

            float deltaTime = Time.deltaTime;
            CooldownCountdown += deltaTime;
            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // Example: a queue set during one attack makes the next firing set the wait to
                // HitTimer; the firing after that goes back to RechargeTime.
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

        private IEnumerator Attack()
        {
            if (SuccessfullyLandedProjectileBonus())
            {
                if (!_doubleCastActive)
                {
                    _isDoubleCast = !_isDoubleCast;
                }
            }

            WingedVortexProjectile projectile = Instantiate(_wingedVortexProjectilePrefab, transform.position, Quaternion.identity, transform);
            projectile.Owner = this;

            isAttacking = true;
            // Starting at −0.5 lengthens the attack by half a second, matching the projectile's
            // collider delay; a Duration of 3 lasts about 3.5 seconds.
            float timer = -0.5f;
            float duration = Duration;

            _visuals.SetActive(true);
            _onAttack?.Invoke();

            float entomophiliaValue = TalentsManager.Services.GetCalculatedStatModifierValue("Entomophilia");
            CharacterData statModifierData = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierWeapon);
            // Added for the attack's length and subtracted by the same amount afterwards; the two
            // must stay paired or the drop chance drifts.
            statModifierData.PowerupBonusDropChance += entomophiliaValue;

            while (timer < duration)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            Destroy(projectile.gameObject);
            isAttacking = false;

            statModifierData.PowerupBonusDropChance -= entomophiliaValue;
            _visuals.SetActive(false);
            _onEnd?.Invoke();
        }
    }
}
