/*
 * Projectile fired by AkimboWeapon. At weapon level 10 Unity runs Start as a coroutine that tweens
 * the projectile past its target and then applies hits; at other levels Start only waits one frame
 * and movement is left to the spawner. Initialize supplies the weapon and the target, fixes the
 * spawn point and facing, and copies Pierce, which caps how many damageables Start hits.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using static CalveDex.Managers.GameplayManager;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace CalveDex.Weapons
{
    public class AkimboProjectile : Weapon
    {
        private Rigidbody2D _rigidbody2D;
        private AkimboWeapon _akimboWeapon;
        private Enemy _targetEnemy;
        /// <summary>
        /// Candidates for extra hits on the level-10 path; the target is skipped while walking this
        /// list, so it is hit exactly once, and last.
        /// </summary>
        private readonly List<IDamageable> _damageables = new List<IDamageable>();
        private PlayerWeapon _playerWeapon;
        private float _tweenDuration = 0.2f;
        private float _overshootDistance = 0.5f;
        private bool _isFacingLeft;
        private int _pierce;

        private void Awake()
        {
            _rigidbody2D = GetComponent<Rigidbody2D>();
        }
        
        /// <summary>
        /// Hit budget example: with _pierce 3 the loop hits at most 2 non-target entries and then
        /// the target, for 3 hits; with _pierce 1 only the target is hit.
        /// </summary>
        public IEnumerator Start()
        {
            if (Level == 10)
            {
                if (_targetEnemy != null)
                {
                    yield return AnimationCoroutine();
                    
                    int damagedCount = 0;
                    for (int i = 0; i < _damageables.Count && damagedCount < _pierce-1; i++)
                    {
                        IDamageable damageable = _damageables[i];
                        if (damageable != _targetEnemy)
                        {
                            _playerWeapon.HitDamageable(damageable);
                            damagedCount++;
                        }
                    }
                    
                    _playerWeapon.HitDamageable(_targetEnemy);
                }                
            }
            else
            {
                yield return null;
            }
        }

        /// <summary>
        /// _targetEnemy is set only here, so the level-10 path does anything only if this runs
        /// before Start, for example right after Instantiate. Rotating by the atan2 of the
        /// direction turns local right toward the target; a target straight above gives 90 degrees.
        /// </summary>
        public void Initialize(AkimboWeapon akimboWeapon, Enemy targetEnemy)
        {
            _akimboWeapon = akimboWeapon;
            _targetEnemy = targetEnemy;
            Vector3 startPosition = _akimboWeapon.transform.position;
            Vector3 directionToTarget = (_targetEnemy.CenterPosition - startPosition).normalized;
            
            transform.position = startPosition;
            transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(directionToTarget.y, directionToTarget.x) * Mathf.Rad2Deg);
            _pierce = Pierce;
        }
        
        /// <summary>
        /// Overshoot example: weapon at (0,0) and target centre at (4,0) give direction (1,0) and
        /// an end point of (4.5,0), reached in 0.2 s. The yield waits for the DOTween move to
        /// finish, so hits land after arrival. With no weapon it returns at once.
        /// </summary>
        private IEnumerator AnimationCoroutine()
        {
            if (_akimboWeapon != null)
            {
                Vector3 startPosition = _akimboWeapon.transform.position;
                Vector3 endPosition = _targetEnemy.CenterPosition;
                Vector3 direction = (endPosition - startPosition).normalized;
                Vector3 overshootVector = direction * _overshootDistance;
                Vector3 overshootPosition = endPosition + overshootVector;

                yield return transform.DOMove(overshootPosition, _tweenDuration).WaitForCompletion();
            }

        }
    }
}
