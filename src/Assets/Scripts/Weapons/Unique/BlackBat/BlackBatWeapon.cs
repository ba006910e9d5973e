/*
 * Keeps a ring of bats circling the weapon. Every frame it tops the ring up to ProjectileCount,
 * plus one during a double cast, and destroys bats once they report inactive. A timer advancing at
 * ProjectileSpeed rotates the ring, with even-indexed bats orbiting one way and odd-indexed bats
 * the other. A landed-projectile bonus queues a double cast, which fires on the next cooldown
 * completion and adds a bat for three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace CalveDex.Weapons
{
    public class BlackBatWeapon : Weapon
    {
        private const float TAU = 2 * Mathf.PI;

        [SerializeField]
        [Header("Asset Dependencies")]
        private BlackBatObject _blackBatObjectPrefab;
        [Header("Events")]
        [FormerlySerializedAs("_onAttack")]
        [SerializeField]
        private UnityEvent _onStart;

        private readonly List<BlackBatObject> _activeBats = new();
        private bool _isDoubleCastQueued;
        private bool _isDoubleCastActive;
        private float _projectileSpeedTimer;
        #region Unity API
        private void Start()
        {
            CooldownCountdownMax = RechargeTime;
            _projectileSpeedTimer = 0f;

            _onStart?.Invoke();
        }
        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            float deltaTime = Time.deltaTime;

            CooldownCountdown += deltaTime;
            // Scaled by ProjectileSpeed, so that stat sets the orbit rate.
            _projectileSpeedTimer += deltaTime * ProjectileSpeed;

            if (CooldownCountdown >= CooldownCountdownMax)
            {
                CooldownCountdown -= CooldownCountdownMax;

                // A queued double cast starts SpawnBonusBat, which holds the active flag for 3 s.
                if (_isDoubleCastQueued)
                {
                    _isDoubleCastActive = true;
                    _isDoubleCastQueued = false;

                    StartCoroutine(SpawnBonusBat());
                }
                else
                {
                    _isDoubleCastActive = false;
                }
            }

            if (SuccessfullyLandedProjectileBonus() && !_isDoubleCastActive)
            {
                // Toggled rather than set: two successive bonus results while no double cast is
                // active cancel each other.
                _isDoubleCastQueued = !_isDoubleCastQueued;
            }

            // Spawn new bats if some were destroyed
            int batCountNeeded = ProjectileCount + (_isDoubleCastActive ? 1 : 0);

            // This only adds bats. When the needed count drops after a bonus ends, surplus bats
            // remain until they go inactive.
            while (_activeBats.Count < batCountNeeded)
            {
                SpawnBat();
            }

            // Update bats
            float adjustedProjSpeedTimer = Mathf.PI * _projectileSpeedTimer % TAU;

            // The offset is (π * timer) mod 2π, so one unit of timer is a half turn. Bat i of n
            // sits at 2π·i/n plus the offset for even i and minus it for odd i. Example with n 4
            // and offset 0.5: 0.5, about 1.07, about 3.64 and about 4.21.
            for (int i = 0; i < _activeBats.Count; i++)
            {
                BlackBatObject blackBatObject = _activeBats[i];
                float progress = (float)i / _activeBats.Count;
                float targetTheta = TAU * progress + adjustedProjSpeedTimer * ((i % 2 == 0) ? 1 : -1);

                blackBatObject.SetTargetTheta(targetTheta);
                blackBatObject.OnUpdate();
            }

            DestroyInactiveBats();
        }
        #endregion
        #region Core
        private void SpawnBat()
        {
            // Parented to the weapon transform so the bats move with it.
            BlackBatObject newBlackBatObject = Instantiate(_blackBatObjectPrefab, transform);
            newBlackBatObject.Owner = this;
            newBlackBatObject.SetActive(true);

            _activeBats.Add(newBlackBatObject);
        }
        private void DestroyInactiveBats()
        {
            // Destroys the GameObjects first, then removes the same entries from the list; both
            // steps select bats whose IsActive is false.
            List<BlackBatObject> inactiveBats = _activeBats.FindAll((blackBatObject) => blackBatObject.IsActive == false).ToList();

            foreach (BlackBatObject inactiveBat in inactiveBats)
            {
                Destroy(inactiveBat.gameObject);
            }

            _activeBats.RemoveAll((blackBatObject) => blackBatObject.IsActive == false);
        }
        private IEnumerator SpawnBonusBat()
        {
            _isDoubleCastActive = true;

            yield return new WaitForSeconds(3f);

            _isDoubleCastActive = false;
        }
        /// <summary>
        /// Destroys every remaining bat along with the weapon.
        /// </summary>
        private void OnDestroy()
        {
            foreach (BlackBatObject bat in _activeBats)
            {
                Destroy(bat.gameObject);
            }
        }
        #endregion
    }
}
