/*
 * Handles the boss's death: on entry she stops moving and the death trigger fires. When the death
 * animation ends, the dissolve component is enabled and removes its fill. ReturnToDefaultMaterial
 * enables it again and runs its dissolve-return step instead.
 */
using CalveDex.StateMachine;
using UnityEngine;
using CalveDex.Weapons;

/// <summary>
/// The state handles the boss behaviors whenever it has been defeated.
/// </summary>
public class EllaLoboDeathState : IBossState
{
    readonly EllaLoboBoss _ellaLoboBoss;
    readonly Rigidbody2D _rigidbody2D;
    readonly SpritesDissolve _spritesDissolve;
    readonly Animator _animator;

    public EllaLoboDeathState(EllaLoboBoss ellaLoboBoss)
    {
        _ellaLoboBoss = ellaLoboBoss;
        _rigidbody2D = _ellaLoboBoss.Rigidbody2D;
        _spritesDissolve = ellaLoboBoss.SpritesDissolve;
        _animator = _ellaLoboBoss.Animator;
    }

    public void Enter()
    {
        // Velocity is zeroed so she doesn't slide on while the death animation plays.
        _rigidbody2D.velocity = Vector2.zero;
        _animator.SetTrigger("dead");
    }

    public void Execute()
    {
    }

    public void Exit()
    {
    }
    
    public void OnAnimationFinished()
    {
        // The dissolve is enabled only at this point, after the death animation finishes.
        _spritesDissolve.enabled = true;
        _spritesDissolve.RemoveFill();
    }

    public void ReturnToDefaultMaterial()
    {
        _spritesDissolve.enabled = true;
        _spritesDissolve.ReturnToDissolve();
    }
}
