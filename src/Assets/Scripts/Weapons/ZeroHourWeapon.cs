/*
 * Spawns a rotating clock hand on each cooldown and pauses the cooldown while the hand turns.
 * Update adds frame time only while not attacking. During an attack it pins CooldownCountdown to
 * the remainder saved at the last firing, so recharge resumes from there once the hand finishes.
 * Attack runs as a coroutine: it handles the double-cast queue, spawns the hand as a child and
 * waits until IsRotatingClockHand returns false. It then clears IsAttacking and destroys the hand.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
#pragma warning disable IDE0090 // Expression is implicit new type
#nullable enable

namespace CalveDex.Weapons
{
    public class ZeroHourWeapon : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField] private ZeroHourObject _zeroHourObjectPrefab;

        [SerializeField, FormerlySerializedAs("_onAttack"), Header("Events")] private UnityEvent _onAttack;

        private readonly List<ZeroHourObject> _activeClockHands = new();
        private bool _isDoubleCastQueued;
        private bool _isDoubleCastActive;
        private float _lastCountdownTime;

        private void Awake()
        {
            CooldownCountdownMax = RechargeTime;
            IsAttacking = false;
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing) return;

            if (IsAttacking)
            {
                // Example: firing at a CooldownCountdown of 2.1 against a max of 2 leaves 0.1,
                // which is held for the whole rotation.
                CooldownCountdown = _lastCountdownTime;
            }
            else
            {
                float deltaTime = Time.deltaTime;
                CooldownCountdown += deltaTime;
            }
            if (CooldownCountdown >= CooldownCountdownMax)
            {
                CooldownCountdown -= CooldownCountdownMax;
                _lastCountdownTime = CooldownCountdown;
                if (_isDoubleCastQueued)
                {
                    // A queued double cast sets the next wait to HitTimer, counted only after this
                    // hand stops.
                    CooldownCountdownMax = HitTimer;
                    _isDoubleCastActive = true;
                    _isDoubleCastQueued = false;
                }
                else
                {
                    CooldownCountdownMax = RechargeTime;
                    _isDoubleCastActive = false;
                }

                StartCoroutine(Attack());
            }
        }

        private IEnumerator Attack()
        {
            if (SuccessfullyLandedProjectileBonus())
            {
                if (!_isDoubleCastActive)
                {
                    _isDoubleCastQueued = !_isDoubleCastQueued;
                }
            }

            IsAttacking = true;

            _onAttack?.Invoke();
            ZeroHourObject clockHand = Instantiate(_zeroHourObjectPrefab, transform);
            clockHand.Owner = this;
            clockHand.gameObject.SetActive(true);


            while (clockHand.IsRotatingClockHand())
            {
                yield return null;
            }
            IsAttacking = false;

            Destroy(clockHand.gameObject);
        }

        private void OnDestroy()
        {
            // Destroys any hands still held in the list when the weapon itself is destroyed.
            foreach (ZeroHourObject clockHand in _activeClockHands)
            {
                Destroy(clockHand.gameObject);
            }
        }
    }
}
