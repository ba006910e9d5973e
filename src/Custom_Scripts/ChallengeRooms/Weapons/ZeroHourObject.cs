using UnityEngine;
using CalveDex.Weapons;

/// <summary>
/// Class <c>ZeroHourObject</c> manages the Zero Hour pendulum spawned by the Zero Hour weapon.
/// It handles the rotation of the pendulum and tracks how long it has been active.
/// </summary>
public class ZeroHourObject : Weapon
{
    #region Private Variables

    /// <summary>
    /// The spriteRenderer on this zero hour object.
    /// </summary>
    [SerializeField]
    [Header("Local Dependencies")]
    private SpriteRenderer _spriteRenderer;

    /// <summary>
    /// The capsule collider on this zero hour object.
    /// </summary>
    [SerializeField]
    [Header("Local Objects")]
    public CapsuleCollider2D _capsuleCollider;

    /// <summary>
    /// The transform on this gameobject.
    /// </summary>
    private Transform _transform;

    /// <summary>
    /// The time the clock hand has been rotated.
    /// </summary>
    private float _clockTime;

    /// <summary>
    /// The time the clock hand has been active.
    /// </summary>
    private float _setTime;

    /// <summary>
    /// The owning player weapon that this zero hour was created by.
    /// </summary>
    protected PlayerWeapon _playerWeapon;
    #endregion

    #region Public Variables

    /// <summary>
    /// Is Zero Hour currently active?
    /// </summary>
    public bool IsActive { get; private set; }

    #endregion

    /// <summary>
    /// Initializes the reference to the local transform and the owning player weapon.
    /// </summary>
    private void Awake()
    {
        // Cached once, because IsRotatingClockHand writes the rotation on every call.
        _transform = transform;
        _playerWeapon = GetComponent<PlayerWeapon>();
    }

    /// <summary>
    /// Handles rotating the clock hand to display time left and tracks the time elapsed since the clock appeared
    /// into play.
    /// </summary>
    /// <returns>Whether the clock hand is still rotating, i.e. the duration has not expired yet.</returns>
    public bool IsRotatingClockHand()
    {
        // Update and calculate the clock rotation
        _clockTime += Time.deltaTime / Duration;
        // Raw seconds are tracked apart from the normalized clock time, for the expiry check.
        _setTime += Time.deltaTime;
        // Wraps to one turn. With Duration 4, after 5 seconds _clockTime is 1.25, giving 0.25 and
        // -90 degrees.
        float loopedClockTime = _clockTime % 1f;
        // A negative z angle turns the hand clockwise.
        _transform.eulerAngles = new Vector3(0f, 0f, -loopedClockTime * 360f);

        // Each call advances both timers, so it must be called once per frame to match real time.
        if (_setTime >= Duration)
            return false;

        return true;
    }
}
