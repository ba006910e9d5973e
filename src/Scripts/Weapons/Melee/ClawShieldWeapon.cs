/*
 * Runs a timed shield attack. While the game is in the Playing state the cooldown accumulates, and
 * each time it fills, an attack spawns the shield projectile pinned to this weapon by a position
 * constraint. Each attack also adds one damage type to GameplayManager's immunity collection for
 * Duration seconds. A landed projectile bonus arms a double cast, which shortens a later wait to
 * HitTimer.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Animations;

namespace CalveDex.Managers
{
    public class ClawShieldWeapon : Weapon
    {
        [SerializeField] [Header("Asset Dependencies")]
        Weapon _clawShieldProjectilePrefab;

        [SerializeField] [Header("Settings")]
        DamageType _immunityToDamageType;

        bool _isDoubleCast;
        bool _doubleCastActive;

        ConstraintSource _constraintSource = new ConstraintSource();

        void Start()
        {
            transform.localPosition = Vector3.zero;
            _constraintSource.sourceTransform = transform;
        }
        
        void Update()
        {
            if (!GameplayManager.Services.GameState.Equals(GameplayManager.GameplayState.Playing))
                return;
            
            CooldownCountdown += Time.deltaTime;

            if (CooldownCountdown < CooldownCountdownMax)
                return;

            // Subtracting keeps any overshoot. For example, with a 5 second cooldown reached at
            // 5.1, the next cycle starts at 0.1.
            CooldownCountdown -= CooldownCountdownMax;
            // A pending double cast makes the following wait only HitTimer and marks this attack
            // as the double cast, so it cannot re-arm the flag. Otherwise the wait is RechargeTime
            // + Duration.
            if (_isDoubleCast)
            {
                CooldownCountdownMax = HitTimer;
                _doubleCastActive = true;
                _isDoubleCast = false;
            }
            else
            {
                CooldownCountdownMax = RechargeTime + Duration;
                _doubleCastActive = false;
            }

            StartCoroutine(Attack());
        }
        
        IEnumerator Attack()
        {
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }
            
            Weapon projectile = Instantiate(_clawShieldProjectilePrefab, transform.position, Quaternion.identity, transform);
            projectile.Owner = this;
            GameplayManager.Services.ImmunityToDamageType.Add(_immunityToDamageType);
            ConstraintPosition(projectile);
            yield return new WaitForSeconds(Duration);
            
            GameplayManager.Services.ImmunityToDamageType.Remove(_immunityToDamageType);
        }
        
        void ConstraintPosition(Weapon projectile)
        {
            PositionConstraint constraint = projectile.gameObject.AddComponent<PositionConstraint>();
            constraint.AddSource(_constraintSource);
            constraint.constraintActive = true;
        }
    }
}
