/*
 * Boss state that launches a dash punch toward the player. Enter aims from the boss center to the
 * player center, rotates that direction by a random angle between minus and plus
 * DashPunchAngleEulerRandomOffset degrees, and sets the rigidbody velocity along it. Execute then
 * slows the boss with the dash-specific deceleration until the animation ends and the boss returns
 * to movement. Exit turns pathfinding back on.
 */
using CalveDex.StateMachine;
using UnityEngine;

public class TeddyLoboDashPunchState : IBossState
{
    private static readonly int ANIMATOR_DASH_PUNCH = Animator.StringToHash("dashPunch");

    private readonly TeddyLoboBoss _teddyLoboBoss;
    private readonly Rigidbody2D _rigidbody;
    private readonly Animator _animator;

    public TeddyLoboDashPunchState(TeddyLoboBoss teddyLoboBoss)
    {
        _teddyLoboBoss = teddyLoboBoss;
        _rigidbody = _teddyLoboBoss.Rigidbody2D;
        _animator = _teddyLoboBoss.Animator;
    }

    public void Enter()
    {
        Vector2 startPos = _teddyLoboBoss.CenterPosition;
        Vector2 startToEndDirection = (_teddyLoboBoss.PlayerRef.CenterPosition - startPos).normalized;
        var dashPunchAngleEulerOffset = Random.Range(-_teddyLoboBoss.DashPunchAngleEulerRandomOffset, _teddyLoboBoss.DashPunchAngleEulerRandomOffset);
        // Rotating about Z keeps the vector in the 2D plane. For example, an offset of 10 turns a
        // rightward (1,0) about 10 degrees counterclockwise.
        Vector2 dashPunchDirection = Quaternion.Euler(0f, 0f, dashPunchAngleEulerOffset) * startToEndDirection;

        _teddyLoboBoss.IsPathfinding = false;
        _rigidbody.velocity = dashPunchDirection * _teddyLoboBoss.DashPunchMoveSpeed;
        _teddyLoboBoss._stoppingDeceleration = _teddyLoboBoss.DashPunchMoveDeceleration;

        _teddyLoboBoss.ToggleHurtReaction(false);

        // Facing comes from the randomized dash direction, not from the player's exact position.
        _teddyLoboBoss.UpdateFlipSpriteX(dashPunchDirection.x > 0f);

        _animator.SetTrigger(ANIMATOR_DASH_PUNCH);
    }

    public void Execute()
    {
        _teddyLoboBoss.ApplyStoppingFriction();
    }

    public void OnAnimationFinished()
    {
        _teddyLoboBoss.SwitchToMovementState();
    }

    public void Exit() 
    {
        _teddyLoboBoss.IsPathfinding = true;
    }
}
