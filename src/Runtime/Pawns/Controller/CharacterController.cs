/*
 * Drives the player pawn each frame. Update reads the move action, scales it by the base speed and
 * the gameplay manager's speed multiplier, and eases the Rigidbody2D velocity toward that target.
 * It eases velocity toward zero instead when input is disabled, the game is not in the Playing
 * state, or the pawn is immobilized. Facing and weapon rotation follow the move direction, or,
 * when aiming support is on, the mouse or right stick. Immobilize, disorient and movement-override
 * effects are counters, so every increment or enable must be paired with its decrement or disable.
 * Damage and status calls are passed on to the gameplay manager, knockback goes to the rigidbody,
 * and the single instance is reached through the static Services property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CalveDex.Managers;
using CalveDex.Pawns;
using UnityEngine;
using UnityEngine.InputSystem;
using static UnityEngine.InputSystem.LowLevel.InputEventTrace;

/// <summary>
/// Runs before scripts with the default order, so _currentPosition is refreshed before they read it
/// in the same frame.
/// </summary>
[DefaultExecutionOrder(-100)]
public class CharacterController : MonoBehaviour, IPlayerDamageable, IPlayerKnockbackReceiver, IPlayerStatusReceiver
{
    private static CharacterController _;

    /// <summary>
    /// Looks the instance up in the game service registry on first access and caches it in the
    /// static field. A destroyed instance compares equal to null under Unity's overloaded operator,
    /// so a later access looks it up again.
    /// </summary>
    public static CharacterController Services
    {
        get
        {
            if (_ == null)
            {
                _ = CalveDex.Services.Game.Services.Get<CharacterController>();
            }
            return _;
        }
    }

    [SerializeField]
    private float _speed = 10f;

    [SerializeField]
    private SpriteRenderer _charSpriteRenderer;
    public SpriteRenderer CharSpriteRenderer => _charSpriteRenderer;

    [field: SerializeField]
    public FamiliarWaypointProvider FamiliarWaypointProvider { get; private set; }

    [SerializeField]
    private Transform _weaponTransform;
    public Transform WeaponTransform => _weaponTransform;

    [SerializeField]
    private Transform _powerupTransform;
    public Transform PowerupTransform => _powerupTransform;

    [field: SerializeField]
    public Transform SpecialAttackTransform { get; private set; }

    [field: SerializeField]
    public Transform CenterTransform { get; private set; }

    [SerializeField]
    private CircleCollider2D _collider2D = null;

    public event Action<Collision2D> CollidedWithOther;

    private Rigidbody2D _rigidbody2D;
    private CapsuleCollider2D _hurtbox2D;

    /// <summary>
    /// Set from the larger axis of the move or aim vector; left unchanged on frames where that
    /// vector is below the 0.01 threshold.
    /// </summary>
    public Direction Direction { get; private set; }
    public float Speed { get => _speed; set => _speed = value; }

    private bool _isSlowed;
    /// <summary>
    /// When true, Update halves the target speed; override movement ignores it.
    /// </summary>
    public bool IsSlowed { get => _isSlowed; set => _isSlowed = value; }

    /// <summary>
    /// A counter rather than a flag, so overlapping effects stack: the pawn stays immobilized until
    /// every increment, including the one in Co_ImmobilizeForDuration, is matched by a decrement.
    /// </summary>
    private int _immobilizeCount;
    public bool IsImmobilized => _immobilizeCount > 0;

    /// <summary>
    /// Same counting scheme; while positive, Update reverses the move direction.
    /// </summary>
    private int _disorientedCount;
    public bool IsDisoriented => _disorientedCount > 0;

    /// <summary>
    /// Normalized move input of the latest processed frame, or the override velocity once
    /// EnableOverrideMovement has run.
    /// </summary>
    [HideInInspector]
    public Vector2 _lastInputDirection;

    [field: SerializeField, Tooltip("Determines how fast the character accelerates/decelerates to target velocity")]
    private float _lerpVelocityValue = 7f;

    /// <summary>
    /// Fallback stick aim returned while the smoothed stick is inside its dead zone; it starts
    /// downward, as the weapon rotation set in Awake does.
    /// </summary>
    private Vector2 _previousRightStickVector = new(0, -1);
    /// <summary>
    /// Last computed aim, reused while the application lacks focus.
    /// </summary>
    private Vector2 _currentAimDirection = Vector2.zero;
    /// <summary>
    /// Last non-zero normalized move input; it is the idle facing when aiming support is off.
    /// </summary>
    public Vector2 LastActiveInputDirection { get; private set; }

    /// <summary>
    /// Lerp rate toward zero in ApplyStoppingFriction; higher than the default acceleration rate of
    /// 7, so stopping is quicker than speeding up.
    /// </summary>
    private const float STOPPING_DECELERATION = 13f;

    private bool _onFocus = true;
    private float horizontal;
    private float vertical;
    private float rot;

    private bool _inputEnabled = true;
    private CharacterControls PlayerInput => InputManager.Instance.PInput;

    private bool IsOverridingMovement => _overrideMovementCounter > 0;
    /// <summary>
    /// Number of EnableOverrideMovement calls not yet matched by DisableOverrideMovement; the
    /// latest enable's velocity is the one used.
    /// </summary>
    private int _overrideMovementCounter;
    private Vector2 _overridedVelocity;
    /// <summary>
    /// _lastPosition is filled only by CacheLastPosition; _currentPosition is refreshed at the
    /// start of every Update.
    /// </summary>
    private Vector3 _lastPosition;
    private Vector3 _currentPosition;

    // not null when character is immobilized
    private Coroutine _immobilizedRoutine;

    public float Hp => GameplayManager.Services.CurrentHP;

    public Vector2 CenterPosition => (Vector2)GetPlayerPosition();

    public Vector2 KnockbackOriginPosition => CenterPosition;

    /// <summary>
    /// True when the last processed input frame had no move input; DisableOverrideMovement uses it
    /// to decide whether to return to idle.
    /// </summary>
    private bool _noInput;

    public Rigidbody2D GetPlayerRigidbody()
    {
        return _rigidbody2D;
    }

    /// <summary>
    /// While the player is invisible, callers receive the position cached by CacheLastPosition
    /// instead of the live one.
    /// </summary>
    public Vector3 GetPlayerPosition()
    {
        if (GameplayManager.Services.IsInvisible)
        {
            return _lastPosition;
        }

        return _currentPosition;
    }

    private void Awake()
    {
        _rigidbody2D = GetComponent<Rigidbody2D>();
        _hurtbox2D = transform.GetComponent<CapsuleCollider2D>();

        // Starts the weapon at 270 degrees, the rotation SetDirectionNoAiming uses for
        // Direction.DOWN.
        _weaponTransform.transform.rotation = Quaternion.Euler(0, 0, 270);
    }

    Vector2 _currentRightStickVector;
    Vector2 _smoothInputVelocity;

    private void Update()
    {
        // Recorded before any early return, so GetPlayerPosition stays current even when input is
        // off or the game is paused.
        _currentPosition = transform.position;
        // With input disabled, deceleration still runs during play, but the pause action and all
        // other input are ignored.
        if (!_inputEnabled)
        {
            if (GameplayManager.Services.GameState == GameplayManager.GameplayState.Playing)
            {
                ApplyStoppingFriction();
            }

            return;
        }
        // Outside Playing, or while immobilized, the pawn only decelerates and nothing else is
        // read this frame.
        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing || IsImmobilized)
        {
            ApplyStoppingFriction();
            return;
        }

        if (GameplayManager.Services.GameState == GameplayManager.GameplayState.Playing)
        {
            // Returning right after toggling skips movement on the frame the pause is pressed.
            if (PlayerInput.Character.Pause.WasPerformedThisFrame())
            {
                GameplayManager.Services.TogglePause();
                return;
            }
        }

        if (GameplayManager.Services.GameState == GameplayManager.GameplayState.Playing)
        {
            if (PlayerInput.Character.DPSChart.WasPerformedThisFrame())
            {
                GameplayUIManager.Services.ToggleDPSChart();
            }
        }

        // Override movement ignores input, slow and disorient, and sets velocity directly at 1.5
        // times normal speed with no easing. Example: speed 10, multiplier 1 and override (1,0)
        // give velocity (15,0).
        if (IsOverridingMovement)
        {
            _rigidbody2D.velocity = _speed * GameplayManager.Services.PlayerMovementSpeed * 1.5f * _overridedVelocity;
            CharacterAnimationController.Services.UpdateCharacterMovementAnimation();
            return;
        }

        horizontal = PlayerInput.Character.Move.ReadValue<Vector2>().x;
        vertical = PlayerInput.Character.Move.ReadValue<Vector2>().y;

        float playerSpeed = _speed * GameplayManager.Services.PlayerMovementSpeed;
        if (_isSlowed)
        {
            playerSpeed *= 0.5f;
        }

        // Normalizing gives diagonal input the same speed as straight input and discards analog
        // magnitude; zero input stays zero.
        Vector2 normalizedMoveDir = new Vector2(horizontal, vertical).normalized;
        if (IsDisoriented)
        {
            normalizedMoveDir *= -1f; // invert character's direction
        }

        // Example: speed 10, multiplier 1.2 and slowed give 6 units per second along the
        // normalized direction.
        Vector2 velocity = new Vector2(normalizedMoveDir.x * playerSpeed, normalizedMoveDir.y * playerSpeed);

        // Used to trigger walk/idle animation and movement fidget animation
        Vector2 fidgetDirection = normalizedMoveDir;

        // With aiming support, facing follows the aim, and fidgetDirection becomes the aim vector
        // passed to the animation controller.
        if (PersistentSettingsData.Get().isAimingSupportOn)
        {
            fidgetDirection = SetDirectionWithAiming();
        }
        else
        {
            SetDirectionNoAiming(normalizedMoveDir);
        }

        // The 0.01 threshold treats only a zero move vector as no input, since a normalized vector
        // has length 0 or 1.
        if (normalizedMoveDir.magnitude >= 0.01f)
        {
            LastActiveInputDirection = normalizedMoveDir;
            _noInput = false;

            CurrentRunTransientData.Get().hasUsedMovementControlsThisRun = true;

            CharacterAnimationController.Services.UpdateCharacterMovementAnimation(
                PersistentSettingsData.Get().isAimingSupportOn ? fidgetDirection : normalizedMoveDir);
        }
        else
        {
            CharacterAnimationController.Services.UpdateCharacterAnimationToIdle(
                PersistentSettingsData.Get().isAimingSupportOn ? fidgetDirection : LastActiveInputDirection);

            _noInput = true;
        }

        _lastInputDirection = normalizedMoveDir;

        // The target is zero when there is no input, so the pawn brakes at the stopping rate
        // instead of easing toward zero at the acceleration rate.
        if (velocity == Vector2.zero)
        {
            ApplyStoppingFriction();
            return;
        }

        // Eases toward the target: with rate 7 at 60 fps, about 12% of the remaining gap closes
        // each frame. Lerp clamps its factor at 1, so at very low frame rates the velocity snaps
        // straight to the target.
        _rigidbody2D.velocity = Vector2.Lerp(
            _rigidbody2D.velocity, velocity, _lerpVelocityValue * Time.deltaTime);
    }

    /// <summary>
    /// Snaps facing and weapon rotation to one of four directions by the larger axis. Ties go to
    /// the vertical axis, so (0.7,0.7) gives UP. Below the threshold, both are left as they were.
    /// </summary>
    private void SetDirectionNoAiming(Vector2 moveDirection)
    {
        if (moveDirection.magnitude >= 0.01f)
        {
            if (Mathf.Abs(moveDirection.x) > Mathf.Abs(moveDirection.y))
            {
                if (moveDirection.x > 0)
                {
                    _weaponTransform.transform.rotation = Quaternion.Euler(0, 0, 0);
                    Direction = Direction.RIGHT;
                }
                else
                {
                    _weaponTransform.transform.rotation = Quaternion.Euler(0, 0, 180);
                    Direction = Direction.LEFT;
                }
            }
            else
            {
                if (moveDirection.y > 0)
                {
                    _weaponTransform.transform.rotation = Quaternion.Euler(0, 0, 90);
                    Direction = Direction.UP;
                }
                else
                {
                    _weaponTransform.transform.rotation = Quaternion.Euler(0, 0, 270);
                    Direction = Direction.DOWN;
                }
            }
        }
    }

    /// <summary>
    /// Sets four-way facing like SetDirectionNoAiming, but rotates the weapon to the exact aim
    /// angle. The aim vector is returned even when it is below the threshold.
    /// </summary>
    private Vector2 SetDirectionWithAiming()
    {
        Vector2 aimDirection = GetAimDirection();

        if (aimDirection.magnitude >= 0.01f)
        {
            if (Mathf.Abs(aimDirection.x) > Mathf.Abs(aimDirection.y))
            {
                if (aimDirection.x > 0)
                {
                    Direction = Direction.RIGHT;
                }
                else
                {
                    Direction = Direction.LEFT;
                }
            }
            else
            {
                if (aimDirection.y > 0)
                {
                    Direction = Direction.UP;
                }
                else
                {
                    Direction = Direction.DOWN;
                }
            }

            // Calculate angle
            float angle = Mathf.Atan2(aimDirection.y, aimDirection.x) * Mathf.Rad2Deg;

            // Maps Atan2's negative angles into 0 to 360; for example, aim (0,-1) gives -90,
            // stored as 270.
            if (angle < 0)
            {
                angle = 360 + angle;
            }

            // Apply angle to the weapon
            _weaponTransform.transform.rotation = Quaternion.Euler(0, 0, angle);
        }

        return aimDirection;
    }

    /// <summary>
    /// With a mouse, returns the normalized vector from the player's center to the cursor's world
    /// point. With a controller, it smooths the right stick over about 0.1 s; inside a 0.1 dead
    /// zone it returns the last stick vector that was outside the zone. The stick result is not
    /// normalized.
    /// </summary>
    private Vector2 GetAimDirection()
    {
        // Without focus, the mouse position and stick are not read, and the cached aim is reused.
        if (!_onFocus)
        {
            return _currentAimDirection;
        }

        Vector2 direction = Vector2.zero;

        if (!InputManager.Instance.UsingController)
        {
            direction = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition) - CenterPosition;
            direction.Normalize();
        }
        else
        {
            Vector2 rightInput = PlayerInput.Character.ControllerAim.ReadValue<Vector2>();

            _currentRightStickVector = Vector2.SmoothDamp(
                                                 _currentRightStickVector,
                                                 rightInput,
                                                 ref _smoothInputVelocity,
                                                 .1f);

            if (_currentRightStickVector.magnitude > .1f)
            {
                _previousRightStickVector = new Vector2(_currentRightStickVector.x, _currentRightStickVector.y);
            }
            else
            {
                // Returns early, so _currentAimDirection keeps its previous value.
                return direction = _previousRightStickVector;
            }

            direction = new Vector2(_currentRightStickVector.x, _currentRightStickVector.y);
        }

        _currentAimDirection = direction;

        return direction;
    }

    private void ApplyStoppingFriction()
    {
        if (_rigidbody2D != null)
        {
            // With rate 13 at 60 fps, about 22% of the current velocity is removed each frame.
            _rigidbody2D.velocity = Vector2.Lerp(_rigidbody2D.velocity, Vector2.zero, STOPPING_DECELERATION * Time.deltaTime);
        }
    }

    /// <summary>
    /// Each call increments the counter, so each needs one DisableOverrideMovement. A nested enable
    /// replaces the velocity and the trigger setting; a trigger collider passes through others
    /// instead of colliding.
    /// </summary>
    public void EnableOverrideMovement(Vector2 velocity, bool disableCollisions)
    {
        _overrideMovementCounter++;
        _overridedVelocity = velocity;
        _lastInputDirection = velocity;
        _collider2D.isTrigger = disableCollisions;
    }

    /// <summary>
    /// Clears the trigger on every call, even while other overrides remain active. The animation
    /// returns to idle only when the last override ends and the previous input frame had no
    /// movement.
    /// </summary>
    public void DisableOverrideMovement()
    {
        _overrideMovementCounter--;
        _collider2D.isTrigger = false;

        if (_noInput && _overrideMovementCounter <= 0)
        {
            CharacterAnimationController.Services.UpdateCharacterAnimationToIdle();
        }
    }

    /// <summary>
    /// Stores the position that GetPlayerPosition reports while the player is invisible.
    /// </summary>
    public void CacheLastPosition()
    {
        _lastPosition = transform.position;
    }

    /// <summary>
    /// Coroutine in which alpha follows (sin(10t)+1)/2, starting at 0.5 and cycling about every
    /// 0.63 s. The sprite is set to opaque white at the end, so any earlier tint is overwritten.
    /// </summary>
    public IEnumerator FlashSpriteAlpha(float duration)
    {
        Color clr = Color.white;
        float flashRate = 10;

        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            float alpha = (Mathf.Sin(t * flashRate) + 1) * 0.5f;
            clr.a = alpha;
            _charSpriteRenderer.color = clr;

            yield return null;
        }

        _charSpriteRenderer.color = Color.white;
    }

    /// <summary>
    /// A plain flag, not a counter: one EnableInput undoes any number of DisableInput calls.
    /// </summary>
    public void EnableInput()
    {
        _inputEnabled = true;
    }

    public void DisableInput()
    {
        _inputEnabled = false;
    }

    public void IncrementImmobilizeCount()
    {
        _immobilizeCount++;
    }

    public void DecrementImmobilizeCount()
    {
        _immobilizeCount--;
    }

    public void IncrementDisorientCount()
    {
        _disorientedCount++;
    }

    public void DecrementDisorientCount()
    {
        _disorientedCount--;
    }

    /// <summary>
    /// Ignores the call while a timed immobilize is still running, so durations neither extend nor
    /// stack.
    /// </summary>
    public void ImmobilizeForDuration(float duration)
    {
        if (_immobilizedRoutine != null)
        {
            return;
        }

        _immobilizedRoutine = StartCoroutine(Co_ImmobilizeForDuration(duration));
    }

    private IEnumerator Co_ImmobilizeForDuration(float duration)
    {
        _immobilizeCount++;
        yield return new WaitForSeconds(duration);
        _immobilizeCount--;

        _immobilizedRoutine = null;
    }

    /// <summary>
    /// Boss hits are scaled by the boss multiplier, and contact hits from non-boss enemies by the
    /// contact multiplier; with a null enemy neither applies. Example: 10 contact damage with a 1.5
    /// contact multiplier sends 15 to ReduceHp, whose result is returned.
    /// </summary>
    public float TakeDamage(Enemy enemy, float value, bool activateIFrames = true, bool ignoreArmor = false, DamageType damageType = DamageType.Contact)
    {
        if (enemy != null && enemy.Data.IsBoss)
        {
            value *= GameplayManager.Services.BossDamageMultiplier;
        }

        if (damageType == DamageType.Contact && enemy != null && !enemy.Data.IsBoss)
        {
            value *= GameplayManager.Services.BasicEnemyContactDamageMultiplier;
        }

        return GameplayManager.Services.ReduceHp(value, activateIFrames, ignoreArmor, damageType);
    }

    public void ReceiveKnockback(Vector2 force)
    {
        // Zeroing velocity first means the impulse sets the new velocity to force divided by mass,
        // whatever the pawn's prior motion.
        _rigidbody2D.velocity = Vector2.zero;
        _rigidbody2D.AddForce(force, ForceMode2D.Impulse);
    }

    public void ApplyStatus(StatusType type)
    {
        GameplayManager.Services.ApplyStatus(type);
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        CollidedWithOther?.Invoke(other);
    }

    private void OnValidate()
    {
        // Editor-time fill-in from the same GameObject when the field is left empty.
        if (FamiliarWaypointProvider == null)
        {
            FamiliarWaypointProvider = GetComponent<FamiliarWaypointProvider>();
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        _onFocus = focus;
    }
}
