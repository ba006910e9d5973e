/*
 * Moves a familiar toward its waypoint, switching between the pathfinding agent and direct
 * rigidbody steering. Once per interval, a raycast toward the waypoint tests the Environment
 * layer. A blocked line enables pathfinding; a clear one disables it, and steering then uses
 * SmoothDamp on the rigidbody velocity. Familiar drives OnUpdate and OnFixedUpdate, and death or
 * disabled movement decelerates the body instead. An override velocity from EnableOverrideMovement
 * takes precedence over all of this until every enable is matched by a disable. CurrentVelocity is
 * published for FamiliarVisuals.
 */
using Pathfinding;
using UnityEngine;

namespace CalveDex.Pawns
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(IsInsideRoomResolver))]
    public class FamiliarMovement : MonoBehaviour
    {
        [Header("Local Dependencies")]
        [SerializeField]
        private Familiar _familiar;
        [SerializeField]
        private IsInsideRoomResolver _isInsideRoomResolver;
        [SerializeField]
        private AIPath _aiPath;
        [SerializeField]
        private AIDestinationSetter _aiDestinationSetter;
        [SerializeField]
        private CircleCollider2D _collisionCollider;
        [SerializeField]
        private Rigidbody2D _rigidbody;

        /// <summary>
        /// Seconds between the line-of-sight checks that choose the movement mode.
        /// </summary>
        [Header("Settings")]
        [SerializeField]
        [Min(0.001f)]
        private float _raycastPathfindingIntervalDuration = 1f;
        /// <summary>
        /// smoothTime passed to Vector2.SmoothDamp; larger values make direct steering reach its
        /// speed more slowly.
        /// </summary>
        [Min(0f)]
        [SerializeField]
        private float _linearVelocitySmoothing = 0.1f;
        /// <summary>
        /// Multiplied by deltaTime to form a lerp factor toward zero. A value of 6 with a 0.02 s
        /// step removes 12% of the velocity per call.
        /// </summary>
        [SerializeField]
        [Min(0f)]
        private float _stoppingDeceleration = 6f;

        private Transform _waypointTransform;
        private Coroutine _knockbackCoroutine;

        private bool _isMovementEnabled;
        private bool _isPathfindingEnabled;
        /// <summary>
        /// Distance from the waypoint at which direct steering stops pushing, also used as the
        /// agent's end-reached distance.
        /// </summary>
        private float _stoppingDistanceThreshold;
        private float _raycastPathfindingTimer;
        private bool _isOverrideMovement;
        /// <summary>
        /// Counts nested override requests; _overrideVelocity holds the most recent request's
        /// velocity.
        /// </summary>
        private int _overrideMovementCounter;
        private Vector2 _overrideVelocity;

        public Vector2 CurrentVelocity { get; private set; }
        public float CurrentSpeed => CurrentVelocity.magnitude;

        /// <summary>
        /// Reads FamiliarCommonData from the familiar, which Familiar.Initialize sets before
        /// calling this. With a shared threshold of 0.5, index 0 stops at 0.5 and index 2 at 1.5,
        /// so several familiars following one waypoint settle at different distances. The agent's
        /// max speed copies the player's movement speed at this moment only.
        /// </summary>
        public void Initialize(Transform waypointTransform, int index)
        {
            var destinationReachedThreshold = _familiar.FamiliarCommonData.DestinationReachedThresholdPerFamiliar;

            _isMovementEnabled = true;

            _waypointTransform = waypointTransform;
            _aiDestinationSetter.target = waypointTransform;

            _aiPath.radius = _collisionCollider.radius;
            _stoppingDistanceThreshold = destinationReachedThreshold * (index + 1);
            _aiPath.endReachedDistance = _stoppingDistanceThreshold;
            _aiPath.maxSpeed = CalveDex.Managers.GameplayManager.Services.PlayerMovementSpeed;

            // Until the timer first reaches the interval, _isPathfindingEnabled stays false, so
            // the familiar starts out with direct steering.
            UpdateRaycastPathfinding();

            // The collision collider's enabled state then follows every value the resolver
            // reports.
            _isInsideRoomResolver.IsInsideRoomChanged += OnIsInsideRoomChanged;
        }

        /// <summary>
        /// A dead or stopped familiar decelerates. Otherwise the agent's frame update runs only
        /// while pathfinding is the active mode.
        /// </summary>
        public void OnUpdate()
        {
            if (!_familiar.IsAlive || !_isMovementEnabled)
            {
                ApplyStoppingFriction();
                return;
            }

            if (_isPathfindingEnabled)
            {
                _aiPath.GameUpdate();
            }
        }

        public void OnFixedUpdate()
        {
            // Override takes precedence over death and disabled movement: the rigidbody is set to
            // the fixed velocity on every physics step.
            if (_isOverrideMovement)
            {
                _rigidbody.velocity = _overrideVelocity;
                CurrentVelocity = _overrideVelocity;
                return;
            }

            if (_isMovementEnabled)
            {
                ApplySteeringBehaviour();
            }
            else
            {
                ApplyStoppingFriction();
            }
        }

        /// <summary>
        /// Runs the line-of-sight timer every physics step, then moves with whichever mode is
        /// active and records the resulting velocity.
        /// </summary>
        private void ApplySteeringBehaviour()
        {
            UpdateRaycastPathfinding();
            if (_isPathfindingEnabled)
            {
                _aiPath.GameFixedUpdate();
                CurrentVelocity = _aiPath.velocity;
            }
            else
            {
                UpdateVelocityDirectly();
                CurrentVelocity = _rigidbody.velocity;
            }
        }

        private void UpdateRaycastPathfinding()
        {
            _raycastPathfindingTimer += Time.deltaTime;

            // Subtracting the interval instead of zeroing keeps the leftover time; for example,
            // interval 1 and timer 1.02 leaves 0.02.
            if (_raycastPathfindingTimer >= _raycastPathfindingIntervalDuration)
            {
                _raycastPathfindingTimer -= _raycastPathfindingIntervalDuration;

                var currentPosition = _familiar.CenterPosition;

                var directionVector = (Vector2)_waypointTransform.position - currentPosition;
                var distance = directionVector.magnitude;
                var normalizedDirectionVector = directionVector / distance;

                var environmentLayerMask = LayerMask.GetMask("Environment");

                // Any Environment collider between the center and the waypoint turns pathfinding
                // on; a clear straight line turns it off in favour of direct steering.
                var hit = Physics2D.Raycast(currentPosition, normalizedDirectionVector, distance, environmentLayerMask);
                var canDoSimpleMovement = hit.collider != null;

                SetPathfindingEnabled(canDoSimpleMovement);
            }
        }

        private void SetPathfindingEnabled(bool value)
        {
            _isPathfindingEnabled = value;
            // Keeps the agent component's enabled state in step with the chosen mode.
            _aiPath.enabled = value;
        }

        private void UpdateVelocityDirectly()
        {
            var currentPosition = _familiar.CenterPosition;
            // Steers toward the waypoint only while farther away than the stopping threshold; at
            // or inside that distance, the body decelerates.
            var isTargetTooClose = ((Vector2)_waypointTransform.position - currentPosition).magnitude > _stoppingDistanceThreshold;
            if (isTargetTooClose)
            {
                UpdateVelocityTowardsTarget();
            }
            else
            {
                ApplyStoppingFriction();
            }
        }

        private void UpdateVelocityTowardsTarget()
        {
            var currentPosition = (Vector2)_rigidbody.position;
            var targetPosition = (Vector2)_waypointTransform.position;
            var currentVelocity = (Vector2)_rigidbody.velocity;
            var movementSpeed = CalveDex.Managers.GameplayManager.Services.PlayerMovementSpeed;

            // The position SmoothDamp returns is discarded. Only the updated velocity, capped at
            // the player's movement speed, is applied to the rigidbody, so physics does the
            // moving.
            Vector2.SmoothDamp(currentPosition, targetPosition, ref currentVelocity,
                _linearVelocitySmoothing, movementSpeed);

            _rigidbody.velocity = currentVelocity;
        }

        private void ApplyStoppingFriction()
        {
            var stoppingSpeed = _stoppingDeceleration * Time.deltaTime;

            _rigidbody.velocity = Vector2.Lerp(_rigidbody.velocity, Vector2.zero, stoppingSpeed);
        }

        /// <summary>
        /// Clearing velocity first makes the impulse the whole resulting motion instead of adding
        /// it to the current one. An active override replaces the result on the next physics step.
        /// </summary>
        public void ReceiveKnockback(Vector2 force)
        {
            _rigidbody.velocity = Vector2.zero;
            _rigidbody.AddForce(force, ForceMode2D.Impulse);
        }

        /// <summary>
        /// Each call must be paired with DisableOverrideMovement. For example, two enables and one
        /// disable leave the override on at the second velocity.
        /// </summary>
        public void EnableOverrideMovement(Vector2 velocity, bool disableCollisions)
        {
            _overrideMovementCounter++;
            _overrideVelocity = velocity;
            _isOverrideMovement = true;
        }

        public void DisableOverrideMovement()
        {
            _overrideMovementCounter--;
            _isOverrideMovement = _overrideMovementCounter > 0;
        }

        private void OnIsInsideRoomChanged(bool value)
        {
            _collisionCollider.enabled = value;
        }

        /// <summary>
        /// Only stops steering: OnFixedUpdate then applies friction, and OnUpdate stops stepping
        /// the agent.
        /// </summary>
        public void OnDeath()
        {
            _isMovementEnabled = false;
        }

        private void OnValidate()
        {
            if (_familiar == null)
            {
                _familiar = GetComponent<Familiar>();
            }

            if (_isInsideRoomResolver == null)
            {
                _isInsideRoomResolver = GetComponent<IsInsideRoomResolver>();
            }

            if (_aiPath == null)
            {
                _aiPath = GetComponent<AIPath>();
            }

            if (_aiDestinationSetter == null)
            {
                _aiDestinationSetter = GetComponent<AIDestinationSetter>();
            }

            if (_rigidbody == null)
            {
                _rigidbody = GetComponent<Rigidbody2D>();
            }
        }
    }
}
