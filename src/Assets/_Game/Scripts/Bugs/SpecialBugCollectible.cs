/*
 * Handles 2D trigger contacts for a special bug collectible. Triggers count only while the
 * gameplay state is Playing or GameOver. A collider tagged Player fires the configured event and
 * hides the object at once. A collider accepted by IsGameObjectOrParentsEnvironment instead starts
 * a splat sequence that hides the object six seconds later. The overridden animation update picks
 * vertical or horizontal movement from the rigidbody velocity.
 */
using System;
using System.Collections;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

public class SpecialBugCollectible : BugCollectible
{
    [Header("Events")]
    [SerializeField] private UnityEvent _onCollected;
    
    private void OnTriggerEnter2D(Collider2D col)
    {
        var gameState = GameplayManager.Services.GameState;
        if (gameState != GameplayManager.GameplayState.Playing
            && gameState != GameplayManager.GameplayState.GameOver)
        {
            return;
        }
        
        if (col.gameObject.tag.Equals("Player"))
        {
            _onCollected?.Invoke();
            gameObject.SetActive(false);
        }
        else if (IsGameObjectOrParentsEnvironment(col.gameObject))
            StartCoroutine(DelayedDisableObject(false));
    }

    /// <summary>
    /// Turns off the collider, sprite and motion before the splat plays, so no further trigger
    /// events reach this bug during the six-second wait.
    /// </summary>
    private IEnumerator DelayedDisableObject(bool isCollectedByPlayer)
    {
        _isCollected = true;
        _collider.enabled = false;
        _sprite.enabled = false;
        _rigidbody2D.velocity = Vector2.zero;
        PlaySplatVisuals();
        yield return new WaitForSeconds(6f);
        gameObject.SetActive(false);
    }

    public void ApplySpecialEffect()
    {
    }

    protected override void UpdateAnimation()
    {
        var dir = _rigidbody2D.velocity.normalized;

        // Vertical wins only when the y part is strictly larger; e.g. velocity (1,1) normalizes to
        // about (0.71,0.71) and counts as horizontal.
        bool isMovingVertically = Mathf.Abs(dir.y) > Mathf.Abs(dir.x);

        _animator.SetBool("isMovingVertically", isMovingVertically);

        if (isMovingVertically)
        {
            _animator.SetFloat("moveY", dir.y);
        }
        else
        {
            // Moving right sets flipX; moving left or standing still clears it.
            _sprite.flipX = dir.x > 0f;
        }
    }
}
