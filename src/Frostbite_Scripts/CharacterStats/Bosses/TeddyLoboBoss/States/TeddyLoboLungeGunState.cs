/*
 * Boss state for a gun lunge at the player. Enter saves the pathfinding flag, turns pathfinding
 * off and sends the rigidbody toward the player's center at LungeWithGunMoveSpeed. It also passes
 * that direction to the animator as lungeX and lungeY. While the lunge lasts, the lunge weapon's
 * knockback direction is overridden with the boss aim direction. Exit clears that override and
 * restores the saved pathfinding flag. Execute slows the boss with the lunge deceleration and
 * keeps it facing the player, and the end of the animation switches to retreat.
 */
using CalveDex.StateMachine;
using UnityEngine;

public class TeddyLoboLungeGunState : IBossState
{
    private static readonly int ANIMATOR_LUNGE = Animator.StringToHash("lunge");
    private static readonly int ANIMATOR_LUNGE_X = Animator.StringToHash("lungeX");
    private static readonly int ANIMATOR_LUNGE_Y = Animator.StringToHash("lungeY");

    private readonly TeddyLoboBoss _teddyLoboBoss;
    private readonly EnemyWeapon _lungeWeapon;
    private readonly Rigidbody2D _rigidbody;
    private readonly Animator _animator;

    private bool _wasAiPathEnabled;

    public TeddyLoboLungeGunState(TeddyLoboBoss teddyLoboBoss)
    {
        _teddyLoboBoss = teddyLoboBoss;
        _lungeWeapon = _teddyLoboBoss.LungeWeapon;
        _rigidbody = _teddyLoboBoss.Rigidbody2D;
        _animator = _teddyLoboBoss.Animator;
    }

    public void Enter()
    {
        _wasAiPathEnabled = _teddyLoboBoss.IsPathfinding;

        _teddyLoboBoss.IsPathfinding = false;

        Vector2 startPos = _teddyLoboBoss.CenterPosition;
        Vector2 startToEndDirection = (_teddyLoboBoss.PlayerRef.CenterPosition - startPos).normalized;

        // Knockback follows the aim direction held by the firing round, not the lunge direction.
        _lungeWeapon.OverrideKnockbackDirection = _teddyLoboBoss.AimDirection;
        _rigidbody.velocity = startToEndDirection * _teddyLoboBoss.LungeWithGunMoveSpeed;
        _teddyLoboBoss._stoppingDeceleration = _teddyLoboBoss.LungeWithGunMoveDeceleration;

        _teddyLoboBoss.ToggleHurtReaction(false);

        _animator.SetTrigger(ANIMATOR_LUNGE);
        // The direction is normalized, so each value lies between -1 and 1.
        _animator.SetFloat(ANIMATOR_LUNGE_X, startToEndDirection.x);
        _animator.SetFloat(ANIMATOR_LUNGE_Y, startToEndDirection.y);
    }

    public void Execute()
    {
        _teddyLoboBoss.ApplyStoppingFriction();
        _teddyLoboBoss.UpdateFlipSpriteX_LookAtPlayer();
    }

    public void OnAnimationFinished()
    {
        _teddyLoboBoss.SwitchToRetreatState(false);
    }

    public void Exit()
    {
        _lungeWeapon.OverrideKnockbackDirection = null;
        _teddyLoboBoss.IsPathfinding = _wasAiPathEnabled;
    }
}
