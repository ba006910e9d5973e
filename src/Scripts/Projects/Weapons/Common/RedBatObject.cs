/*
 * Throws a bat out from its spawn point and brings it back to an origin transform. Initialize sets
 * the origin and direction before Start. Start moves the bat Radius units along the direction over
 * Duration and disables the collider for the return unless IsEvolved is true. The bat then follows
 * the origin's current position over DurationSecondary and destroys itself, or destroys itself
 * early if the origin is gone.
 */
using System.Collections;
using JetBrains.Annotations;
using CalveDex.Managers;
using CalveDex.Weapons;
using UnityEngine;

public class RedBatObject : Weapon
{
    [Header("Local Dependencies")]
    [SerializeField] private WeaponLevelingVisualsAddon _spriteVisualsAddon;
    [CanBeNull] [SerializeField] private Collider2D _collider2D;

    private Transform _origin;
    private Vector2 _direction;

    public void Initialize(Transform origin, Vector2 direction)
    {
        _origin = origin;
        _direction = direction;
    }

    private IEnumerator Start()
    {
        var targetPosition = transform.position + new Vector3(_direction.x, _direction.y) * Radius;
        // Both durations are read once here, before any movement starts.
        var duration = Duration;
        var durationSecondary = DurationSecondary;
        yield return MoveToPositionCoroutine(targetPosition, duration);
        OnGoBack();
        
        yield return ReturnBackCoroutine(durationSecondary);
        DestroySelf();
    }

    private IEnumerator MoveToPositionCoroutine(Vector2 targetPosition, float duration)
    {
        var startPos = transform.position;
        var timer = 0f;
    
        // timer grows only after the yield, so the first frame stays at the start and the last
        // factor stays below 1. The return starts from wherever this loop stops.
        while (timer < duration)
        {
            var evaluationNormalized = timer / duration;
            var newPosition = Vector3.Lerp(startPos, targetPosition, evaluationNormalized);
            var currentSpriteScale = _spriteVisualsAddon.CurrentVisuals.transform.localScale;
            // Facing follows this frame's x movement. Moving right gives a scale x of -1, and no x
            // movement also gives -1 because Mathf.Sign(0) is 1.
            var newScaleSign = -Mathf.Sign(newPosition.x - transform.position.x);
            currentSpriteScale.x = newScaleSign;
            transform.position = newPosition;
            _spriteVisualsAddon.CurrentVisuals.transform.localScale = currentSpriteScale;

            yield return null;
            timer += Time.deltaTime;
        }
    }

    private IEnumerator ReturnBackCoroutine(float duration)
    {
        var startPos = transform.position;
        
        for (var timer = 0.0f; timer < duration; timer += Time.deltaTime)
        {
            if (_origin != null)
            {
                var evaluationNormalized = timer / duration;
                // The origin is read again each frame, so the bat follows an origin that moves.
                var newPosition = Vector3.Lerp(startPos, _origin.position, evaluationNormalized);
                var currentSpriteScale = _spriteVisualsAddon.CurrentVisuals.transform.localScale;
                var newScaleSign = -Mathf.Sign(newPosition.x - transform.position.x);
                currentSpriteScale.x = newScaleSign;
                transform.position = newPosition;
                _spriteVisualsAddon.CurrentVisuals.transform.localScale = currentSpriteScale;

                yield return null;
            }
            else
            {
                DestroySelf();

                yield break;
            }
        }
    }

    private void OnGoBack()
    {
        if (!IsEvolved)
        {
            _collider2D.enabled = false;
        }
    }
    
    private void DestroySelf()
    {
        Destroy(gameObject);
    }

    private void OnValidate()
    {
        _collider2D = GetComponent<Collider2D>();
    }
}
