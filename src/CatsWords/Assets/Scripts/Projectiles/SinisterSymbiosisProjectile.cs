/*
 * Carries a curse from SinisterSymbiosisWeapon to an enemy. The Start coroutine flies the
 * projectile to its target, or a fixed distance along a direction when it has none. On a living
 * target it then spawns a SinisterSymbiosisCurse, registers it with the weapon and destroys
 * itself. Initialize must run before Start, and OnDestroy tells the weapon the projectile is gone.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class SinisterSymbiosisProjectile : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField] private SinisterSymbiosisCurse _cursePrefab;

        [Header("Events")]
        [SerializeField] private UnityEvent _onStart;

        private SinisterSymbiosisWeapon _weapon;
        private Enemy _targetEnemy;
        private Vector2 _moveDirection;

        public void Initialize(SinisterSymbiosisWeapon weapon, Enemy targetEnemy)
        {
            _weapon = weapon;
            _targetEnemy = targetEnemy;
            _moveDirection = Vector2.zero;
        }

        /// <summary>
        /// Direction mode clears the target, so Start skips the curse and the projectile just flies
        /// and vanishes.
        /// </summary>
        public void Initialize(SinisterSymbiosisWeapon weapon, in Vector2 moveDirection)
        {
            _weapon = weapon;
            _targetEnemy = null;
            _moveDirection = moveDirection;
        }

        private IEnumerator Start()
        {
            _onStart?.Invoke();

            if (_targetEnemy != null)
            {
                yield return MoveToTargetEnemy(_targetEnemy);
            }
            else
            {
                yield return MoveToDirection(_moveDirection);
            }

            // The target is checked again after the flight because it may have died or been
            // destroyed meanwhile. Only then is a curse created and handed to the weapon, which
            // tracks it for cleanup.
            if (_targetEnemy != null && !_targetEnemy._isDead)
            {
                SinisterSymbiosisCurse curse = Instantiate(_cursePrefab);
                curse.Initialize(_weapon, _targetEnemy);
                curse.Owner = Owner;

                _weapon.AddCurse(curse);
            }

            Destroy(gameObject);
        }

        private IEnumerator MoveToTargetEnemy(Enemy targetEnemy)
        {
            Vector2 startPos = transform.position;
            Vector2 totalVector = (Vector2)targetEnemy.CenterPosition - startPos;
            // The duration comes from the distance at launch: 6 units at speed 3 gives 2 s. Each
            // lerp aims at the enemy's current center, so a moving target changes the real speed
            // over that fixed time.
            float duration = totalVector.magnitude / ProjectileSpeed;

            for (float timer = 0; timer < duration; timer += Time.deltaTime)
            {
                float t = timer / duration;
                transform.position = Vector3.Lerp(startPos, targetEnemy.CenterPosition, t);

                yield return null;

                if (_targetEnemy == null)
                {
                    yield break;
                }
            }
        }

        private IEnumerator MoveToDirection(Vector2 moveDirection)
        {
            Vector3 startPos = transform.position;
            // The flight covers moveDirection times Radius, so a unit direction travels exactly
            // Radius units.
            Vector3 endPos = startPos + (Vector3)(moveDirection * Radius);
            Vector2 totalVector = endPos - startPos;
            float duration = totalVector.magnitude / ProjectileSpeed;

            for (float timer = 0; timer < duration; timer += Time.deltaTime)
            {
                float t = timer / duration;
                transform.position = Vector3.Lerp(startPos, endPos, t);

                yield return null;
            }
        }

        private void OnDestroy()
        {
            _weapon.OnProjectileDestroyed(this);
        }
    }
}
