/*
 * Slides a projectile in a straight line from its spawn point to a point Radius units along the
 * given direction. It then destroys itself, and the callback reports the destruction. Initialize
 * is expected before Start; without it, the direction is zero and the projectile stays put for the
 * duration.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Script which controls <see cref="CardCascadeProjectile"/>'s visuals.
/// <para/> Made specifically for <see cref="CardCascade"/> weapon.
/// </summary>
public class CardCascadeProjectile : Weapon
{
    private Vector2 _direction;
    private System.Action<CardCascadeProjectile> _onProjectileDestroyedCallback;

    public void Initialize(Vector2 direction, System.Action<CardCascadeProjectile> onProjectileDestroyedCallback)
    {
        _direction = direction;
        _onProjectileDestroyedCallback = onProjectileDestroyedCallback;
    }

    private IEnumerator Start()
    {
        var jumpDestination = transform.position + new Vector3(_direction.x, _direction.y) * Radius;

        // ProjectileSpeed is passed as a travel time in seconds: 0.5 takes half a second
        // regardless of distance.
        yield return MoveToPositionWithJump(jumpDestination, ProjectileSpeed);

        DestroySelf();
    }

    private IEnumerator MoveToPositionWithJump(Vector2 targetPosition, float duration)
    {
        var startPos = transform.position;
        var timer = 0f;

        // The loop exits before t reaches 1, so the last frame stops just short of the
        // destination.
        while (timer < duration)
        {
            var t = timer / duration;
            var currentPos = Vector3.Lerp(startPos, targetPosition, t);
            
            transform.position = currentPos;

            yield return null;
            timer += Time.deltaTime;
        }
    }

    private void DestroySelf()
    {
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        // Runs on any destruction, including scene unload, so the owner always hears about this
        // instance.
        _onProjectileDestroyedCallback?.Invoke(this);
    }
}
