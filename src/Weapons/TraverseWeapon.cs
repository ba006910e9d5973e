/*
 * Fires volleys of traverse projectiles from the main camera's position on a repeating cooldown
 * that advances only while gameplay is in the Playing state. Update picks the next interval and
 * then calls Attack. A bonus landed in Attack arms a double cast, which Update turns into one
 * extra volley HitTimer seconds after the next regular one. Spawned projectiles are kept in a set
 * and leave it through the callback each one receives.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class TraverseWeapon : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField]
        private GameObject _traverseProjectilePrefab;

        [Header("Events")]
        [SerializeField]
        private UnityEvent _onProjectileShot;

        /// <summary>
        /// Float copy of ProjectileCount that the spawn loop counts against, refreshed after every
        /// volley.
        /// </summary>
        private float _projectileCount;

        private bool _isDoubleCast;

        private bool _doubleCastActive;

        private readonly HashSet<Weapon> _activeProjectiles = new HashSet<Weapon>();

        private Transform _cameraTransform;

        private ConstraintSource _constraintSource;

        private void Start()
        {
            _projectileCount = ProjectileCount;
            _cameraTransform = Camera.main.transform;
            _constraintSource.sourceTransform = _cameraTransform;
        }

        private void Update()
        {
            // Only update weapon cooldown when game is playing
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
                return;
            
            CooldownCountdown += Time.deltaTime;
            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // Subtracting the interval instead of zeroing keeps any overshoot: interval 2 and
                // a countdown that reached 2.03 leave 0.03 toward the next shot.
                CooldownCountdown -= CooldownCountdownMax;
                // The interval is chosen before Attack, so a double cast armed now only takes
                // effect at the next expiry. For example, with RechargeTime 2 and HitTimer 0.3, a
                // bonus at time T gives volleys at T+2 and T+2.3, and the cycle then returns to 2.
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

        private void Attack()
        {
            // When called from Update, _isDoubleCast is already false here, so a landed bonus sets
            // it. The follow-up volley never rolls, because _doubleCastActive is true then.
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
                _isDoubleCast = !_isDoubleCast;
            
            for (var i = 0; i < _projectileCount; i++)
            {
                var traverseProjectile = Instantiate(_traverseProjectilePrefab, _cameraTransform.position, Quaternion.identity);
                // Only a spawned object with a TraverseProjectile in its hierarchy is tracked and
                // initialized; other objects are spawned but left untracked.
                if (traverseProjectile.TryGetComponentInChildren<TraverseProjectile>(out var p))
                {
                    _activeProjectiles.Add(p);
                    p.Owner = this;
                    p.Initialize(RemoveProjectile);
                }
            }
            
            _projectileCount = ProjectileCount;
            _onProjectileShot?.Invoke();
        }

        private void RemoveProjectile(TraverseProjectile projectile)
        {
            _activeProjectiles.Remove(projectile);
        }
    }
}
