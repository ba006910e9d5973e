/*
 * Makes an enemy cycle endlessly between invincible flying phases lasting Duration and BufferTime
 * gaps, until End stops it. Each phase increments the enemy's invincibility counter and tints its
 * sprite, then undoes both. _isFlying tells End whether a phase is open so it can undo the
 * counter.
 */
using System.Collections;
using UnityEngine;

public class RavenFlyStatus : Status
{
    private Enemy _enemy;

    private float _percent;
    private float _percentageIncrement;

    private float _calculatedMovementModifier;

    private Coroutine _statusRoutine;

    private bool _isFlying = true;

    // Backup constructor
    public RavenFlyStatus(StatusData data, MonoBehaviour owner)
    {
        _data = data;
        _owner = owner;

        _enemy = owner.GetComponent<Enemy>();
    }

    public override void Start()
    {
        if (_statusRoutine != null)
        {
            _owner.StopCoroutine(_statusRoutine);
        }

        _statusRoutine = _owner.StartCoroutine(Co_RavenFlyStatus());
    }

    public override void Refresh()
    {
        _percent = 1f;
        _percentageIncrement = 1 / Duration;
    }

    private IEnumerator Co_RavenFlyStatus()
    {
        _isActive = true;

        _percent = 1f;
        _percentageIncrement = 1 / Duration;

        GameObject enemyGO = _enemy.gameObject;

        while (true)
        {
            _isFlying = true;
            _enemy.IncrementInvincibilityCounter();

            _enemy.TriggerShiftSpriteColorForInvincibility(true);

            // A phase also ends early if the enemy object becomes inactive; with Duration 3 it
            // otherwise lasts about 3 seconds.
            while (_percent > 0f && enemyGO.activeSelf)
            {
                _percent -= _percentageIncrement * Time.deltaTime;
                yield return null;
            }

            _enemy.TriggerShiftSpriteColorForInvincibility(false);
            _enemy.DecrementInvincibilityCounter();

            // _percent is reset here so later phases also last Duration; a Refresh during a phase
            // extends the current one.
            _percent = 1f;

            _isFlying = false;

            yield return new WaitForSeconds(BufferTime);
        }
    }

    public override void End()
    {
        if (!_isActive)
        {
            return;
        }

        if (_statusRoutine != null)
        {
            _owner.StopCoroutine(_statusRoutine);
        }

        _statusRoutine = null;

        if (!_isFlying)
        {
            _isActive = false;
            return;
        }

        // The sprite colour is restored only for a living enemy, but the counter is decremented
        // either way to match the open phase's increment.
        if (!_enemy._isDead)
        {
            _enemy.TriggerShiftSpriteColorForInvincibility(false);
        }

        _enemy.DecrementInvincibilityCounter();

        _isActive = false;
    }
}
