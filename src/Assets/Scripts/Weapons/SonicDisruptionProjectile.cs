/*
 * Projectile that damages enemies inside a cone for a limited time. Trigger enter and exit events
 * keep a set of enemies overlapping the circle collider. While a caller runs the TargetEnemies
 * coroutine for Duration seconds, it refills the sibling IDamageableHandler each frame with those
 * enemies whose closest point lies within the arc around the facing direction, then empties it at
 * the end. Awake fixes the weapon data at level 1 and hands the sibling PlayerWeapon the
 * SpecialAttackManager's current special attack.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Manager;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;
#pragma warning disable IDE0090 // Expression is implicit new type
#nullable enable

namespace CalveDex.Weapons
{
    public class SonicDisruptionProjectile : Weapon
    {
        private IDamageableHandler _damageableHandler;
        [Header("Events")]
        private readonly HashSet<Enemy> _enemiesInCircle = new();

        [SerializeField] private CircleCollider2D _circleCollider;
        [SerializeField] private Transform visuals;
        public bool IsActive { get; private set; }

        private void Awake()
        {
            _data.SetLevel(1);
            _damageableHandler = GetComponent<IDamageableHandler>();
            GetComponent<PlayerWeapon>().SpecialAttack = SpecialAttackManager.Services.currentSpecialAttack;
        }

        public IEnumerator TargetEnemies()
        {
            float timer = 0;
            float duration = Duration;
            // Collider radius and visual scale are set from Radius once, at the start of each run.
            _circleCollider.radius = Radius;
            visuals.localScale = new Vector3(Radius, Radius, Radius);

            while (true)
            {
                Vector2 currentPosition = transform.position;
                // Rebuilt from empty each frame, so enemies that leave the cone stop being
                // targets.
                _damageableHandler.ClearAll();

                // Unity's overloaded == drops enemies destroyed since they entered, before they
                // are read.
                _enemiesInCircle.RemoveWhere(e => e == null);
                foreach (Enemy enemy in _enemiesInCircle)
                {
                    Vector2 forwardDirection = transform.right;
                    Vector2 direction = enemy.GetClosestPoint(currentPosition) - currentPosition;
                    Vector2 directionNormalized = direction.normalized;

                    // Example: ArcDegrees 90 admits enemies up to 45° either side of
                    // transform.right.
                    if (Vector2.Angle(forwardDirection, directionNormalized) <= ArcDegrees / 2)
                    {
                        _damageableHandler.AddDamageable(enemy);
                    }
                }

                timer += Time.deltaTime;
                // The check comes after targeting, so even a zero Duration targets for one frame.
                if (timer >= duration)
                {
                    break;
                }
                yield return null;
            }

            _damageableHandler.ClearAll();
        }

        private void OnTriggerEnter2D(Collider2D col)
        {
            if (col.TryGetComponent(out Enemy enemy))
            {
                _enemiesInCircle.Add(enemy);
            }
        }

        private void OnTriggerExit2D(Collider2D col)
        {
            if (col.TryGetComponent(out Enemy enemy))
            {
                _enemiesInCircle.Remove(enemy);
            }
        }

        public void SetActive(bool value) => IsActive = value;

        private void OnDrawGizmosSelected()
        {
            if (Data == null)
            {
                return;
            }

            Gizmos.color = Color.red;

            float halfFieldOfView = ArcDegrees / 2f;
            Vector3 center = transform.position;
            Vector3 forward = transform.right * Radius;

            Gizmos.DrawLine(center, center + Quaternion.Euler(0, 0, -halfFieldOfView) * forward);
            Gizmos.DrawLine(center, center + Quaternion.Euler(0, 0, halfFieldOfView) * forward);
        }
    }
}
