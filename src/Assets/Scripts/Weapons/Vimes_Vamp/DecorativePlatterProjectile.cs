/*
 * Moves a projectile out and back along two side-bowed arcs. It first travels to a point Radius
 * along its direction over Duration, then back to its origin transform over DurationSecondary, and
 * is then destroyed. The destroy callback fires from OnDestroy on every destruction, including the
 * early one when the origin disappears. Initialize is expected before Start reads the direction.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Projectile that arcs out towards its direction and arcs back to its origin.
/// </summary>
public class DecorativePlatterProjectile : Weapon
{
    [Header("Settings")]
    [SerializeField, Tooltip("How tight will the trajectory be")] private float _jumpOffsetHeight = 1f;

    private Transform _origin;
    private Vector2 _direction;
    private Action<DecorativePlatterProjectile> _onProjectileDestroyedCallback;

    public void Initialize(Transform origin, Vector2 direction, Action<DecorativePlatterProjectile> onProjectileDestroyedCallback)
    {
        _origin = origin;
        _direction = direction;
        _onProjectileDestroyedCallback = onProjectileDestroyedCallback;
    }

    private IEnumerator Start()
    {
        // The outward target is fixed at launch; only the return leg tracks the origin.
        var jumpDestination = transform.position + new Vector3(_direction.x, _direction.y) * Radius;
        var offsetDestinationA = (Vector3)(_direction * _jumpOffsetHeight);
        // With direction (0, 1) and height 1, -90° gives (1, 0) and +90° gives (-1, 0). The
        // outward path swings through positive x and the return through negative x, so the
        // projectile traces a loop rather than retracing its curve.
        var jumpOffsetA = Quaternion.Euler(0f, 0f, -90) * offsetDestinationA;
        var jumpOffsetB = Quaternion.Euler(0f, 0f, 90) * offsetDestinationA;

        // Arc jump towards the specified direction.
        yield return MoveToPositionWithJump(jumpDestination, jumpOffsetA, Duration);

        // Arc jump backwards towards the origin.
        yield return ReturnBackWithJumpCoroutine(jumpOffsetB, DurationSecondary);

        DestroySelf();
    }

    private IEnumerator MoveToPositionWithJump(Vector2 targetPosition, Vector2 jumpOffset, float duration)
    {
        var startPos = transform.position;
        var timer = 0f;

        while (timer < duration)
        {
            // t runs from 0 to just under 1; at t = 0.5 the position is the midpoint plus the full
            // offset.
            var t = timer / duration;
            var currentPos = Vector3.Lerp(startPos, targetPosition, t);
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

            // If the origin is destroyed mid-return, the projectile removes itself at once instead
            // of heading to a stale point.
            if(_origin != null)
            {
                var currentPos = Vector3.Lerp(startPos, _origin.position, t);
                var bounce = (Vector3)(jumpOffset * Mathf.Sin(Mathf.PI * t));

                transform.position = currentPos + bounce;

                yield return null;
            }
            else
            {
                DestroySelf();
                yield break;
            }
            
            timer += Time.deltaTime;
        }
    }

    private void DestroySelf()
    {
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        // Null-conditional, so a projectile that was never initialized can still be destroyed.
        _onProjectileDestroyedCallback?.Invoke(this);
    }
}
