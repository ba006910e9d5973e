/*
 * Death behaviour for the Giga Lupus boss. Entry stops the body and plays the death clip; Execute
 * and Exit do nothing. When the animation reports finished, the dissolve component is enabled and
 * its fill removed. ReturnToDefaultMaterial, reached through the boss from an animation event,
 * enables the dissolve component again and calls ReturnToDissolve.
 */
using UnityEngine;
using CalveDex.Weapons;

public class GigaLupusDeathState : IBossState
{
    private readonly GigaLupusBoss _gigaLupusBoss;
    private readonly Rigidbody2D _rigidbody2D;
    private readonly SpritesDissolve _spritesDissolve;
    private readonly Animator _animator;

    public GigaLupusDeathState(GigaLupusBoss gigaLupusBoss)
    {
        _gigaLupusBoss = gigaLupusBoss;
        _rigidbody2D = _gigaLupusBoss.Rigidbody2D;
        _spritesDissolve = gigaLupusBoss.SpritesDissolve;
        _animator = _gigaLupusBoss.Animator;
    }

    public void Enter()
    {
        _rigidbody2D.velocity = Vector2.zero;
        _animator.Play("GigaLupus_Death");
    }

    public void Execute() { }
    public void Exit() { }

    public void OnAnimationFinished()
    {
        _spritesDissolve.enabled = true;
        _spritesDissolve.RemoveFill();
    }

    public void ReturnToDefaultMaterial()
    {
        _spritesDissolve.enabled = true;
        _spritesDissolve.ReturnToDissolve();
    }
}
