/*
 * Flies a skull along an arc to a target point, hits up to Pierce damageables there, and may
 * bounce on to the closest enemy by cloning itself. Initialize stores the target and bounce count,
 * and Shoot spawns a target marker and starts the coroutine. That coroutine drives position,
 * rotation and scale through two DOTween tweens of one shared parameter t. Each landing destroys
 * this object and, while bounces remain and an enemy is near, launches a clone with the bounce
 * count raised by one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using CalveDex.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class SkullStrikeProjectile : Weapon
    {
        [Header("Settings")]
        [SerializeField] private float _tweenBounceHeight = 1f;
        [SerializeField] private float _minScale = 0.5f;
        [SerializeField] private float _timeToReachPeak = 0.25f;
        [SerializeField] private Ease _tweenToPeakEase = Ease.InOutQuart;
        [SerializeField] private Ease _tweenToLandEase = Ease.InOutQuart;
        
        [Header("Local Dependencies")]
        [SerializeField] private PlayerWeapon _playerWeapon;
        [SerializeField] private Transform _visualsTransform;
        [SerializeField] private GameObject _targetIndicatorPrefab;
        
        [Header("Events")]
        [SerializeField] private UnityEvent<Vector3, Quaternion> _onProjectileLanded;
        [SerializeField] private UnityEvent<Vector3> _onShoot;
        [SerializeField] private UnityEvent _onStart;

        private Vector2 _targetPosition;
        private int _bounceCount;
        
        /// <summary>
        /// Must be called before Shoot, which reads the stored target and bounce count.
        /// </summary>
        public void Initialize(in Vector2 targetPosition, in int bounceCount)
        {
            _targetPosition = targetPosition;
            _bounceCount = bounceCount;
            _onStart.Invoke();
        }

        public void Shoot()
        {
            Instantiate(_targetIndicatorPrefab, _targetPosition, Quaternion.identity);
            StartCoroutine(ShootCoroutine(_targetPosition));
        }

        public Enemy FindNextEnemyOnBounce(Vector3 targetPosition)
        {
            return DamageableHelper.FindClosestEnemyInCircle(targetPosition, Radius);
        }

        private IEnumerator ShootCoroutine(Vector3 targetPosition)
        {
            // This ends the bounce chain. With ProjectileBounceCount 2, the projectiles with
            // counts 0, 1 and 2 land, and the clone made with count 3 is destroyed here before it
            // moves.
            if (_bounceCount > ProjectileBounceCount)
            {
                Destroy(gameObject);
                yield break;
            }
            
            Vector3 startPos = transform.position;
            bool isTargetToLeft = targetPosition.x - startPos.x < 0;
              
            // Stats are read once at launch, so later changes do not affect this flight.
            float bounceDuration = HitTimer;
            float hitRadius = RadiusSecondary;
            int pierce = Pierce;

            // Reach Peak
            float t = 0;

            // The first tween moves t from 0 to 0.5 over half of HitTimer. Because the getter
            // returns the current t, the landing tween below continues from 0.5 to 1 over the
            // other half, each with its own ease.
            yield return DOTween.To(() => t, value =>
            {
                t = value;

                float tParabola = Mathf.PI * t;
                // sin(πt) is 0 at launch, 1 at t = 0.5 and 0 again on landing, so the skull rises
                // _tweenBounceHeight above the straight path at the peak.
                float parabola = Mathf.Sin(tParabola) * _tweenBounceHeight;

                // Update position
                Vector3 pos = Vector3.Lerp(startPos, new Vector3(targetPosition.x, targetPosition.y,
                    startPos.z), t);
                pos.y += parabola;

                transform.position = pos;
                
                // Update rotation
                float angle = tParabola * Mathf.Rad2Deg;

                // πt in degrees is 180t. For a target to the right, the skull turns from 90°
                // through 0° at the peak to -90°. For a target to the left, it turns from 90°
                // through 180° to 270°.
                if (!isTargetToLeft)
                {
                    angle = 90 - angle;
                }
                else
                {
                    angle = 90 + angle;
                }

                transform.rotation = Quaternion.Euler(0, 0, angle);

                // Update scale
                float tScale = Mathf.Cos(tParabola);
                // cos(πt) runs from 1 at launch through 0 at the peak to -1 on landing. It is
                // mapped from the range -1..1 onto _minScale..1 to give the visuals' scale.
                float scale = MathHelper.Map(-1, 1, _minScale, 1, tScale);

                _visualsTransform.localScale = Vector3.one * scale;

            }, 0.5f, bounceDuration / 2).SetEase(_tweenToPeakEase).WaitForCompletion();
            
            // Land
            yield return DOTween.To(() => t, value =>
            {
                t = value;

                float tParabola = Mathf.PI * t;
                float parabola = Mathf.Sin(tParabola) * _tweenBounceHeight;

                // Update position
                Vector3 pos = Vector3.Lerp(startPos, new Vector3(targetPosition.x, targetPosition.y,
                    startPos.z), t);
                pos.y += parabola;

                transform.position = pos;

                // Update rotation
                float angle = tParabola * Mathf.Rad2Deg;

                if (!isTargetToLeft)
                {
                    angle = 90 - angle;
                }
                else
                {
                    angle = 90 + angle;
                }

                transform.rotation = Quaternion.Euler(0, 0, angle);

                // Update scale
                float tScale = Mathf.Cos(tParabola);
                float scale = MathHelper.Map(-1, 1, _minScale, 1, tScale);
               
                _visualsTransform.localScale = Vector3.one * scale;
                
            }, 1, bounceDuration / 2).SetEase(_tweenToLandEase).WaitForCompletion();

            var damageables = DamageableHelper.FindAllDamageablesInCircle(targetPosition, hitRadius);

            // false sorts before true, so enemies come first, shuffled among themselves, then any
            // other damageables. With Pierce 2, three enemies and one other damageable, two random
            // enemies are hit.
            List<IDamageable> shuffledDamageables = damageables
                .OrderBy(d => d is not Enemy)
                .ThenBy(_ => UnityEngine.Random.value)
                .ToList();
            
            for (int j = 0; j < shuffledDamageables.Count; j++)
            {
                if (j >= pierce)
                {
                    break;
                }
                    
                IDamageable damageable = shuffledDamageables[j];
                _playerWeapon.HitDamageable(damageable);
            }
            
            _onProjectileLanded?.Invoke(transform.position, transform.rotation);
            
            // Unity defers Destroy to the end of the frame, so the code below still runs and can
            // clone this object. A ProjectileBounceCount of 0 turns bouncing off.
            Destroy(gameObject);

            if (ProjectileBounceCount != 0)
            {
                Enemy nextEnemy = FindNextEnemyOnBounce(targetPosition);

                if (nextEnemy == null)
                {
                    Destroy(gameObject);
                    yield break;
                }
                
                // The clone copies this GameObject at the landing spot, searched within Radius of
                // the target. It gets the raised bounce count, is shot at once and repeats this
                // coroutine.
                SkullStrikeProjectile skullStrikeProjectile
                    = Instantiate(this, transform.position, Quaternion.identity);
                _bounceCount++;
                skullStrikeProjectile.Initialize(nextEnemy.CenterPosition, _bounceCount);
                skullStrikeProjectile.Shoot();
                skullStrikeProjectile.Owner = Owner;
                Destroy(gameObject);
            }
        }
        
        private void OnValidate()
        {
            if (_playerWeapon == null)
            {
                _playerWeapon = GetComponent<PlayerWeapon>();
            }
        }
    }
}
