/*
 * Runs a periodic area attack. A trigger circle tracks enemies and destructible objects as they
 * enter and leave. While an attack runs, a coroutine rebuilds the damageable handler's list each
 * frame from those tracked targets that lie within a cone around any of the four local axes.
 * Update counts the cooldown only in the Playing state and only between attacks, picks the next
 * wait (HitTimer after a queued double cast, RechargeTime otherwise) and starts Attack. The two
 * double-cast flags carry the queue from Attack back to Update.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class UnholyConduitWeapon : Weapon
    {
        [Header("Local Dependencies")]
        [SerializeField]
        private List<GameObject> _visuals;
        [SerializeField] private CircleCollider2D _circleCollider;

        [Header("Events")]
        [SerializeField]
        private UnityEvent _onAttack;
        [SerializeField]
        private UnityEvent _onAttackStopped;

        /// <summary>
        /// Filled and emptied by the trigger callbacks; a HashSet ignores a second Add, so an enemy
        /// with two colliders entering gets one entry.
        /// </summary>
        private readonly HashSet<Enemy> _enemiesInCircle = new HashSet<Enemy>();
        private readonly HashSet<DestructibleObject> _destructiblesInCircle = new HashSet<DestructibleObject>();
        private IDamageableHandler _damageableHandler;

        /// <summary>
        /// _isDoubleCast queues a quick follow-up attack; _doubleCastActive marks the current
        /// attack as that follow-up, so it cannot queue another.
        /// </summary>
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
            _circleCollider.radius = Radius;
            foreach (var v in _visuals)
            {
                v.transform.localScale = new Vector3(Radius, Radius, Radius);
            }
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }
            
            // Cooldown is frozen during an attack, so each wait is measured from the end of one
            // attack to the start of the next.
            if (_isAttacking)
            {
                return;
            }

            CooldownCountdown += Time.deltaTime;
            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // Subtracting instead of zeroing keeps the overshoot: with a max of 2 and a count
                // of 2.03, the next wait starts at 0.03.
                CooldownCountdown -= CooldownCountdownMax;
                
                if(_isDoubleCast)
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

                StartCoroutine(Attack());
            }
        }

        private IEnumerator Attack()
        {
            // Only a normal attack with a passing bonus check toggles the queue. Trace: attack A
            // queues; after RechargeTime, Update consumes the queue and starts B with the next
            // wait set to HitTimer, so C follows B quickly; B cannot queue, and the wait after C
            // is RechargeTime again.
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }
            
            var timer = 0f;
            var duration = Duration;

            _isAttacking = true;
            foreach (var v in _visuals)
            {
                v.SetActive(true);
            }
            _onAttack?.Invoke();

            while (true)
            {
                _damageableHandler.ClearAll();

                // Unity's overloaded == makes destroyed objects equal null, so targets destroyed
                // inside the circle are dropped before SetPosition reads them.
                _enemiesInCircle.RemoveWhere(e => e == null);
                _destructiblesInCircle.RemoveWhere(e => e == null);
                
                // Four cones along +x, -x, +y and -y; a target inside two overlapping cones is
                // passed to AddDamageable twice in the same frame.
                SetPosition(transform.right);
                SetPosition(-transform.right);
                SetPosition(transform.up);
                SetPosition(-transform.up);

                // The duration check comes after the pass, so the frame that reaches Duration
                // still collects targets before the final ClearAll empties the list.
                timer += Time.deltaTime;
                if (timer >= duration)
                {
                    break;
                }
                
                yield return null;
            }
            
            _damageableHandler.ClearAll();
            foreach (var v in _visuals)
            {
                v.SetActive(false);
            }
            _onAttackStopped?.Invoke();
            _isAttacking = false;
        }

        /// <summary>
        /// Adds every tracked target whose closest point lies within ArcDegrees/2 of dirFacing.
        /// Example: ArcDegrees 60 gives a 30° half-angle, so a target at 45° between right and up
        /// is in neither cone. A closest point at the origin gives a zero vector, which
        /// Vector2.Angle reports as 0, so that target counts in every cone.
        /// </summary>
        public void SetPosition(Vector2 dirFacing)
        {
            var origin = (Vector2)transform.position;

            foreach (var enemy in _enemiesInCircle)
            {
                var vector = enemy.GetClosestPoint(origin) - origin;
                var dirToTarget = vector.normalized;
                if (Vector2.Angle(dirFacing, dirToTarget) <= ArcDegrees / 2)
                {
                    _damageableHandler.AddDamageable(enemy);
                }
            }
            
            foreach (var dest in _destructiblesInCircle)
            {
                var vector = dest.GetClosestPoint(origin) - origin;
                var dirToTarget = vector.normalized;
                if (Vector2.Angle(dirFacing, dirToTarget) <= ArcDegrees / 2)
                {
                    _damageableHandler.AddDamageable(dest);
                }
            }
        }

        private void OnTriggerEnter2D(Collider2D col)
        {
            if (col.TryGetComponent(out Enemy enemy))
            {
                _enemiesInCircle.Add(enemy);
            }
            else if (col.TryGetComponent(out DestructibleObject destObj))
            {
                _destructiblesInCircle.Add(destObj);
            }
        }
        
        private void OnTriggerExit2D(Collider2D col)
        {
            if (col.TryGetComponent(out Enemy enemy))
            {
                _enemiesInCircle.Remove(enemy);
            }
            else if (col.TryGetComponent(out DestructibleObject destObj))
            {
                 _destructiblesInCircle.Remove(destObj);
            }
        }

        /// <summary>
        /// Draws only the two edges of the +x cone at length Radius, though the attack checks four
        /// cones; nothing is drawn while Data is null.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            if (Data == null)
            {
                return;
            }
            float halfFOV = ArcDegrees / 2.0f;
            Vector3 origin = transform.position;
            Vector3 viewAngle = transform.right * Radius;

            Gizmos.color =  Color.red;
            Gizmos.DrawLine(origin, origin + (Quaternion.Euler(0, 0, -halfFOV) * viewAngle));
            Gizmos.DrawLine(origin, origin + (Quaternion.Euler(0, 0, halfFOV) * viewAngle));
        }
    }
}
