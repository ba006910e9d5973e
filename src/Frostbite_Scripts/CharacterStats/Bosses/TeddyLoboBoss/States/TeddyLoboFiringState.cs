/*
 * Boss state in which the boss stands still and holds constant assault rifle fire for
 * FireStateDuration seconds, tracked as a progress value from 0 to 1. Every second fresh round
 * ends by throwing the gun, and the other rounds clear the aim direction and return to movement. A
 * player who comes close off to the side of the aim, or a change in the boss's facing, sends it
 * into the lunge state and marks the round as interrupted. Re-entry then resumes the same
 * progress, aim and round decision instead of restarting. Exit restores the pathfinding flag saved
 * in Enter and stops firing.
 */
using Pathfinding;
using CalveDex.StateMachine;
using UnityEngine;

public class TeddyLoboFiringState : IBossState
{
    private static readonly int ANIMATOR_IS_ATTACKING = Animator.StringToHash("isAttacking");

    private readonly TeddyLoboBoss _teddyLoboBoss;
    private readonly AssaultRifleWeapon _assaultRifle;
    private readonly AIPath _aiPath;
    private readonly Animator _animator;
    /// <summary>
    /// Counts only entries that start a fresh round; entries that resume after a lunge interruption
    /// leave it unchanged.
    /// </summary>
    private int _enteredThisStateCounter;

    private float _percentage;
    private float _percentageIncrement;
    private Vector2? _aimDirection;

    private bool _willRunOutOfBulletsAtEnd, _wasPathfindingEnabled, 
        _wasPreviousLookAtFlipped, _isCurrentLookAtFlipped;

    public TeddyLoboFiringState(TeddyLoboBoss teddyLoboBoss)
    {
        _teddyLoboBoss = teddyLoboBoss;
        _assaultRifle = _teddyLoboBoss.AssaultRifle;
        _aiPath = _teddyLoboBoss.AIPath;
        _animator = _teddyLoboBoss.Animator;
        _enteredThisStateCounter = 0;
    }

    public void Enter()
    {
        // A resumed round keeps its progress, aim and run-out decision. For example, a round
        // interrupted at 0.6 continues from 0.6.
        if (!_teddyLoboBoss.WasLastStateInterrupted)
        {
            _enteredThisStateCounter++;
            _percentage = 0f;
            // Dividing by the duration makes progress reach 1 after FireStateDuration seconds. For
            // example, a duration of 2 adds 0.5 per second.
            _percentageIncrement = 1f / _teddyLoboBoss.FireStateDuration;
            _aimDirection = _teddyLoboBoss.AimDirection;

            // Rounds 2, 4, 6 and so on end in the throw gun state; odd rounds end in movement.
            _willRunOutOfBulletsAtEnd = _enteredThisStateCounter % 2 == 0;
        }
        _teddyLoboBoss.WasLastStateInterrupted = false;

        _wasPathfindingEnabled = _teddyLoboBoss.IsPathfinding;

        _teddyLoboBoss.IsPathfinding = false;
        _teddyLoboBoss._stoppingDeceleration = Enemy.STOPPING_DECELERATION;

        _teddyLoboBoss.UpdateFlipSpriteX_LookAtPlayer();

        // Captures the facing at entry so Execute can detect a later flip against it.
        _wasPreviousLookAtFlipped = _teddyLoboBoss.SpriteRenderer.flipX;
        _isCurrentLookAtFlipped = _wasPreviousLookAtFlipped;

        _teddyLoboBoss.UpdateGun();
        _assaultRifle.StartConstantFire(_teddyLoboBoss.Data);

        _teddyLoboBoss.ToggleHurtReaction(false);

        _animator.SetBool(ANIMATOR_IS_ATTACKING, true);
    }

    public void Execute()
    {
        _percentage += _percentageIncrement * Time.deltaTime;

        if (_percentage >= 1)
        {
            if (_willRunOutOfBulletsAtEnd)
            {
                _teddyLoboBoss.SwitchToThrowGunState();
            }
            else
            {
                _teddyLoboBoss.AimDirection = null;
                _teddyLoboBoss.SwitchToMovementState();
            }
            return;
        }

        if (IsPlayerWithinLungeRange() || _wasPreviousLookAtFlipped != _isCurrentLookAtFlipped)
        {
            _teddyLoboBoss.SwitchToLungeGunState();
            // Set after the switch so the lunge leaves the flag set for the next firing Enter to
            // read.
            _teddyLoboBoss.WasLastStateInterrupted = true;
        }
        else
        {
            _teddyLoboBoss.ApplyStoppingFriction();
            _teddyLoboBoss.UpdateFlipSpriteX_LookAtPlayer();

            _isCurrentLookAtFlipped = _teddyLoboBoss.SpriteRenderer.flipX;
        }
    }

    private bool IsPlayerWithinLungeRange()
    {
        // Assumes the aim direction was captured at a fresh entry.
        var aimDirection = _aimDirection.Value;

        Vector2 bossPosition = _teddyLoboBoss.CenterPosition;
        Vector2 bossToPlayerVector = _teddyLoboBoss.PlayerRef.CenterPosition - bossPosition;
        float bossToPlayerDistance = bossToPlayerVector.magnitude;
        if (bossToPlayerDistance > _teddyLoboBoss.LungeWithGunProcRange)
        {
            return false;
        }

        var bossToPlayerDirection = bossToPlayerVector / bossToPlayerDistance;
        // A player inside the proc angle around the aim line does not trigger a lunge; only one
        // off to the side does. For example, a player 60 degrees off the aim against a proc angle
        // of 30 returns true.
        if (Vector2.Angle(aimDirection, bossToPlayerDirection) < _teddyLoboBoss.LungeWithGunProcAngle)
        {
            return false;
        }

        return true;
    }

    public void OnAnimationFinished() { }

    public void Exit()
    {
        _teddyLoboBoss.IsPathfinding = _wasPathfindingEnabled;
        // Every exit resets max speed to finalSpeed, whatever the next state is.
        _aiPath.maxSpeed = _teddyLoboBoss.finalSpeed;

        _assaultRifle.StopConstantFire();

        _animator.SetBool(ANIMATOR_IS_ATTACKING, false);
    }
}
