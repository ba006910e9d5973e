/*
 * Fires a ring of bat projectiles on a repeating timer while gameplay is in the Playing state.
 * Update adds frame time to the base class's cooldown and calls Attack once it passes the current
 * maximum. Attack spawns one bat per projectile, spreads their directions evenly around a full
 * circle and sets this weapon as their owner. A landed-projectile bonus arms a double cast, which
 * makes the next gap HitTimer instead of RechargeTime so a quick follow-up volley fires.
 */
using CalveDex.Managers;
using CalveDex.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class RedBatWeapon : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField]
        private RedBatObject _redBatObjectPrefab;

        [Header("Local Dependencies")]
        [SerializeField]
        private Transform[] _redBatSpawnPts;

        [Header("Events")]
        [SerializeField]
        private UnityEvent _onAttack;

        private float _rechargeTimeCountdown;
        /// <summary>
        /// Snapshot of ProjectileCount taken in Awake and again after each volley; the spawn loop
        /// reads this rather than the live value.
        /// </summary>
        private int _projectileCount;
        /// <summary>
        /// _isDoubleCast means the next cooldown is the short HitTimer; _doubleCastActive marks the
        /// current volley as that follow-up, so it cannot arm another double cast.
        /// </summary>
        private bool _isDoubleCast;
        private bool _doubleCastActive;

        #region Unity

        private void Awake()
        {
            _projectileCount = ProjectileCount;
            CooldownCountdownMax = RechargeTime;
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            CooldownCountdown += Time.deltaTime;
            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // Subtracting rather than zeroing carries the overshoot: with a maximum of 2 and a
                // countdown of 2.05, 0.05 carries into the next cycle.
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
        #endregion

        #region Private

        private void Attack()
        {
            // Toggles only on a normal volley, so each bonus gives at most one short-gap follow-up
            // before the cooldown returns to RechargeTime.
            if (SuccessfullyLandedProjectileBonus() && _doubleCastActive == false)
            {
                _isDoubleCast = !_isDoubleCast;
            }

            for (int i = 0; i < _projectileCount; i++)
            {
                // Bat i uses spawn point i, so _redBatSpawnPts needs at least as many entries as
                // the projectile count or this index throws.
                RedBatObject redBatObject = Instantiate(_redBatObjectPrefab, _redBatSpawnPts[i].position, Quaternion.identity);
                Vector2 angle = transform.right;
                // Evenly spaced fractions of a turn: with 4 bats, i/4 gives 0, 0.25, 0.5 and 0.75,
                // so the directions are 0, 90, 180 and 270 degrees from transform.right.
                float angleOffsetProgress01 = (float)i / _projectileCount;
                redBatObject.Initialize(transform, Quaternion.Euler(0f, 0f, 360f * angleOffsetProgress01) * angle);
                redBatObject.Owner = this;
            }
            _projectileCount = ProjectileCount;
            _onAttack?.Invoke();
        }
        #endregion
    }
}
