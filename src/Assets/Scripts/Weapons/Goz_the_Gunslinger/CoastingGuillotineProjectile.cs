/*
 * Flies a projectile in two arcs. It goes out to a point Radius along the direction over Duration,
 * bowing to one side, then returns to the origin over DurationSecondary, bowing the other way. It
 * destroys itself at the end, or as soon as the origin is gone. While enabled, it rolls against
 * CritChance around the PlayerWeapon's crit events. A success adds a +1 damage multiplier just
 * before the crit and removes it just after. The Initialize callback reports destruction.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Projectile that flies a full arc trajectory and back to its owner, damaging all the enemies in its path.
/// </summary>
public class CoastingGuillotineProjectile : Weapon
{
    [Header("Local Dependencies")]
    [SerializeField] private CalveDex.Weapons.PlayerWeapon _playerWeapon;
    
    [Header("Settings")]
    [SerializeField, Tooltip("How tight will the trajectory be")] private float _jumpOffsetHeight = 1f;

    private Transform _origin;
    private System.Action<CoastingGuillotineProjectile> _onProjectileDestroyedCallback;
    
    private Vector2 _direction;
    /// <summary>
    /// Records whether this projectile added the multiplier, so the after-hit handler removes only
    /// what was added and the total stays balanced.
    /// </summary>
    private bool _wasCritDamageMultiplierAdded;

    private void OnEnable()
    {
        _playerWeapon.BeforeCriticalHitDealt += OnBeforeCriticalHitDealt;
        _playerWeapon.AfterCriticalHitDealt += OnAfterCriticalHitDealt;
    }

    private void OnBeforeCriticalHitDealt()
    {
        // Random.value lies in [0, 1], so a CritChance of 0.25 adds the multiplier on about a
        // quarter of crits, and 1 or more always adds it.
        if(Random.value <= CritChance)
        {
            _wasCritDamageMultiplierAdded = true;
            _playerWeapon.AddPermanentDamageMultiplier(1f);
        }
    }

    private void OnAfterCriticalHitDealt()
    {
        if(_wasCritDamageMultiplierAdded)
        {
            _wasCritDamageMultiplierAdded = false;
            _playerWeapon.AddPermanentDamageMultiplier(-1f);
        }
    }

    public void Initialize(Transform origin, Vector2 direction, System.Action<CoastingGuillotineProjectile> onProjectileDestroyedCallback)
    {
        // Fetches the PlayerWeapon from this object, replacing any serialized reference.
        _playerWeapon = GetComponent<CalveDex.Weapons.PlayerWeapon>();
        _origin = origin;
        _direction = direction;
        _onProjectileDestroyedCallback = onProjectileDestroyedCallback;
    }

    private IEnumerator Start()
    {
        var jumpDestination = transform.position + new Vector3(_direction.x, _direction.y) * Radius;
        // Example: direction (1, 0) with height 1 gives (1, 0). Rotating by -90° gives (0, -1) for
        // the outward bow, and +90° gives (0, 1) for the return bow.
        var offsetDestinationA = (Vector3)(_direction * _jumpOffsetHeight);
        var jumpOffsetA =  Quaternion.Euler(0f, 0f, -90) * offsetDestinationA;
        var jumpOffsetB = Quaternion.Euler(0f, 0f, 90) * offsetDestinationA;
        
        // Arc jump towards the specified direction.
        yield return MoveToPositionWithJump(jumpDestination, jumpOffsetA, Duration);

        // Arc jump backwards towards the shooter.
        yield return ReturnBackWithJumpCoroutine(jumpOffsetB, DurationSecondary);

        DestroySelf();
    }
    
    private IEnumerator MoveToPositionWithJump(Vector2 targetPosition, Vector2 jumpOffset, float duration)
    {
        var startPos = transform.position;
        var timer = 0f;

        while (timer < duration)
        {
            var t = timer / duration;
            var currentPos = Vector3.Lerp(startPos, targetPosition, t);
            // sin(πt) is 0 at both ends and 1 halfway, so the sideways offset peaks mid-flight and
            // vanishes at the endpoints.
            var bounce = (Vector3)(jumpOffset * Mathf.Sin(Mathf.PI * t));
            
            transform.position = currentPos + bounce;

            yield return null;
            timer += Time.deltaTime;
        }
    }

    private IEnumerator ReturnBackWithJumpCoroutine(Vector2 jumpOffset, float duration)
    {
        var startPos = transform.position;
        var timer = 0f;
        
        while (timer < duration)
        {
            var t = timer / duration;

            // The origin is read every frame, so the return tracks a moving owner; if the origin
            // is destroyed mid-flight, the projectile removes itself at once.
            if(_origin != null)
            {
                var currentPos = Vector3.Lerp(startPos, _origin.position, t);
                var bounce = (Vector3)(jumpOffset* Mathf.Sin(Mathf.PI * t));

                transform.position = currentPos + bounce;

                yield return null;
            }
            else
            {
                DestroySelf();
                yield break;
            }
            
            // Time advances only after the frame's yield, so the first frame is drawn at t = 0.
            timer += Time.deltaTime;
        }
    }

    private void DestroySelf()
    {
        Destroy(gameObject);
    }

    private void OnDisable()
    {
        // Unsubscribing stops the PlayerWeapon from calling handlers on a disabled or destroyed
        // projectile.
        _playerWeapon.BeforeCriticalHitDealt -= OnBeforeCriticalHitDealt;
        _playerWeapon.AfterCriticalHitDealt -= OnAfterCriticalHitDealt;
    }

    private void OnDestroy()
    {
        _onProjectileDestroyedCallback?.Invoke(this);
    }

    private void OnValidate()
    {
        if(_playerWeapon == null)
        {
            _playerWeapon = GetComponent<CalveDex.Weapons.PlayerWeapon>();
        }
    }
}
