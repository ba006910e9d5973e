/*
 * Runs a melee weapon that repeatedly sweeps a cone in front of it. Once its cooldown runs out
 * during play, it runs an attack lasting Duration. Every frame of that attack refills the
 * IDamageableHandler on the same object with the enemies and destructible objects whose closest
 * point lies within half of ArcDegrees of its right axis. Candidates come from the trigger circle,
 * whose radius is set to Radius at each attack start, through the enter and exit callbacks. The
 * cooldown does not advance during an attack, so each wait is counted from the end of the previous
 * attack.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class GumboWeapon : Weapon
    {
        [Header("Local Dependencies")]
        [SerializeField] private GameObject _visuals;
        [SerializeField] private CircleCollider2D _circleCollider;

        [Header("Events")]
        [SerializeField] private UnityEvent _onAttack;
        [SerializeField] private UnityEvent _onAttackStopped;

        /// <summary>
        /// Objects currently touching the trigger; destroyed entries are pruned on each attack
        /// frame.
        /// </summary>
        private readonly HashSet<Enemy> _enemiesInCircle = new ();
        private readonly HashSet<DestructibleObject> _destructiblesInCircle = new ();
        /// <summary>
        /// Receives the per-frame cone contents; it is found on this object in Awake and cleared on
        /// every frame of an attack.
        /// </summary>
        private IDamageableHandler _damageableHandler;
        private Transform _vfxTransform;
        private bool _isDoubleCast;
        private bool _doubleCastActive;
        private bool _isAttacking;

        private void Awake()
        {
            _damageableHandler = GetComponent<IDamageableHandler>();
        }

        private void Start()
        {
            _isAttacking = false;
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            if (_isAttacking)
            {
                return;
            }

            CooldownCountdown += Time.deltaTime;

            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // Subtracting keeps the overshoot: with a max of 2 and a countdown of 2.05, 0.05
                // carries into the next wait.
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

                // The attack toggles the double-cast flag after the max is picked, so a bonus
                // changes the wait that follows the next attack.
                StartCoroutine(Attack());
            }
        }

        private IEnumerator Attack()
        {
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }

            float timer = 0f;
            // Duration and ArcDegrees are read once, so changes during an attack take effect on
            // the next one.
            float duration = Duration;
            float arcDegrees = ArcDegrees;
            _isAttacking = true;
            _circleCollider.radius = Radius;
            _visuals.SetActive(true);

            _onAttack?.Invoke();

            while (true)
            {
                Vector2 centerPos = transform.position;

                // Find enemy in cone
                _damageableHandler.ClearAll();
                // Unity's null check catches destroyed objects still held in the sets.
                _enemiesInCircle.RemoveWhere(e => e == null);
                _destructiblesInCircle.RemoveWhere(e => e == null);

                SearchForEnemies(centerPos, arcDegrees);
                SearchForDestructibles(centerPos, arcDegrees);

                timer += Time.deltaTime;
                if (timer >= duration)
                {
                    break;
                }
                yield return null;
            }

            // Cleared so no targets from the last frame stay in the handler after the attack.
            _damageableHandler.ClearAll();
            _visuals.SetActive(false);
            _onAttackStopped?.Invoke();
            _isAttacking = false;
        }

        private void SearchForEnemies(Vector2 centerPos, float arcDegrees)
        {
            foreach (Enemy targetEnemy in _enemiesInCircle)
            {
                Vector2 dirToMyForward = transform.right;
                Vector2 dirToEnemy = targetEnemy.GetClosestPoint(centerPos) - centerPos;
                Vector2 dirToEnemyNormalized = dirToEnemy.normalized;
                float angle = Vector2.Angle(dirToMyForward, dirToEnemyNormalized);

                // Vector2.Angle is unsigned, so the cone is symmetric: with ArcDegrees 90, a
                // target counts when it lies within 45 degrees on either side of transform.right.
                if (angle <= arcDegrees / 2f)
                {
                    // target is within cone
                    _damageableHandler.AddDamageable(targetEnemy);
                }
            }
        }

        private void SearchForDestructibles(Vector2 centerPos, float arcDegrees)
        {
            foreach (DestructibleObject targetDestructible in _destructiblesInCircle)
            {
                Vector2 dirToMyForward = transform.right;
                Vector2 dirToEnemy = targetDestructible.GetClosestPoint(centerPos) - centerPos;
                Vector2 dirToEnemyNormalized = dirToEnemy.normalized;
                float angle = Vector2.Angle(dirToMyForward, dirToEnemyNormalized);

                if (angle <= arcDegrees / 2f)
                {
                    // target is within cone
                    _damageableHandler.AddDamageable(targetDestructible);
                }
            }
        }

        private void OnTriggerEnter2D(Collider2D col)
        {
            // Enemy is checked first, so an object with both components goes only into the enemy
            // set.
            if (col.TryGetComponent(out Enemy enemy))
            {
                _enemiesInCircle.Add(enemy);
            }
            else if (col.TryGetComponent(out DestructibleObject destructible))
            {
                _destructiblesInCircle.Add(destructible);
            }
        }

        private void OnTriggerExit2D(Collider2D col)
        {
            if (col.TryGetComponent(out Enemy enemy))
            {
                _enemiesInCircle.Remove(enemy);
            }
            else if (col.TryGetComponent(out DestructibleObject destructible))
            {
                _destructiblesInCircle.Remove(destructible);
            }
        }

        private void OnDrawGizmosSelected()
        {
            if (Data == null) return;

            float halfAngle = ArcDegrees / 2f;
            Vector3 origin = transform.position;
            Vector3 direction = transform.right * Radius;

            Gizmos.color = Color.red;
            // Draws the two cone edges at Radius length; the arc between them is not drawn.
            Gizmos.DrawLine(origin, origin + Quaternion.Euler(0f, 0f, -halfAngle) * direction);
            Gizmos.DrawLine(origin, origin + Quaternion.Euler(0f, 0f, halfAngle) * direction);
        }
    }
}
