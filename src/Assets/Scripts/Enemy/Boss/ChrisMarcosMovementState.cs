/*
 * Moves the boss along its pathfinding target until FireRate seconds have passed, then switches to
 * firing. At any time, it switches to knocking if a visible player comes within 0.6 units. On
 * entry it enables hurt reactions and doubles the speed when the boss is charging toward the
 * player.
 */
using CalveDex.Managers;
using CalveDex.StateMachine;
using UnityEngine;

public class ChrisMarcosMovementState : IBossState
{
    private ChrisMarcosBoss _chrisMarcosBoss;

    private float currentTime;

    public ChrisMarcosMovementState(ChrisMarcosBoss chrisMarcosBoss)
    {
        _chrisMarcosBoss = chrisMarcosBoss;
    }

    public void Enter()
    {
        _chrisMarcosBoss.ToggleHurtReaction(true);
        // Resets the timer on every entry, so each movement stretch lasts a full FireRate again.
        currentTime = 0;

        if (_chrisMarcosBoss.AIPath != null)
        {
            if (_chrisMarcosBoss.IsMovingTowardsPlayer())
            {
                // When charging before a rapid-fire round, the boss moves at twice finalSpeed
                // toward the player's position.
                _chrisMarcosBoss.AIPath.maxSpeed = _chrisMarcosBoss.finalSpeed * 2f;
            }
            else
            {
                _chrisMarcosBoss.AIPath.maxSpeed = _chrisMarcosBoss.finalSpeed;
            }
        }
    }

    public void Execute()
    {
        var distanceToPlayer = Vector2.Distance(_chrisMarcosBoss.transform.position,
                                                _chrisMarcosBoss.PlayerRef.GetPlayerPosition());

        // The knock check comes before the timer, so being in range beats firing in the same
        // frame.
        if (distanceToPlayer < 0.6f
            && !GameplayManager.Services.IsInvisible)
        {
            _chrisMarcosBoss.SwitchToKnockState();
            return;
        }

        currentTime += Time.deltaTime;

        if (currentTime >= _chrisMarcosBoss.FireRate)
        {
            // No return follows, so the flip and running updates still run on the frame of the
            // switch.
            _chrisMarcosBoss.SwitchToFiringState();
        }
        _chrisMarcosBoss.UpdateFlipSpriteX();
        _chrisMarcosBoss.UpdateIsRunning();
    }

    public void Exit()
    {
    }

    public void OnAnimationFinished()
    {
    }
}
