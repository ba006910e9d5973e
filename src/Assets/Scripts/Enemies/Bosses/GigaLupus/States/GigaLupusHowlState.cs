/*
 * Runs the boss's howl: the boss stands still, facing the player, for HowlDuration seconds and
 * then moves on to its next state. Enter resets the timer, disables the hurt reaction, and starts
 * the howl animation and sound. Howl plays the howl effect and lets the dark aura particles die
 * out; EnableDarkAura sets them looping again and restarts them.
 */
using UnityEngine;
using CalveDex.Managers;

public class GigaLupusHowlState : IBossState
{
    private readonly GigaLupusBoss _gigaLupusBoss;
    private readonly Rigidbody2D _rigidbody2D;
    private readonly Animator _animator;

    private float _timer;

    public GigaLupusHowlState(GigaLupusBoss gigaLupusBoss)
    {
        _gigaLupusBoss = gigaLupusBoss;
        _rigidbody2D = gigaLupusBoss.Rigidbody2D;
        _animator = gigaLupusBoss.Animator;
    }

    public void Enter()
    {
        _timer = 0;
        _gigaLupusBoss.ToggleHurtReaction(false);
        _rigidbody2D.velocity = Vector2.zero;

        _animator.Play("GigaLupus_Howl");

        AudioManager.Services.PlaySfx("GigaLupus_Howl", AudioManager.Services.BossSoundEffectsList);
    }

    public void Execute()
    {
        // Leaving this state depends only on this timer, since OnAnimationFinished does nothing
        // here.
        _timer += Time.deltaTime;

        if (_timer >= _gigaLupusBoss.HowlDuration)
        {
            _gigaLupusBoss.SwitchToNextState();
        }
        else
        {
            _rigidbody2D.velocity = Vector2.zero;
            _gigaLupusBoss.UpdateFlipSpriteXFromDirectionToPlayer();
        }
    }

    public void Howl()
    {
        _gigaLupusBoss.HowlPrefab.Play();
        DisableDarkAura();
    }

    public void EnableDarkAura()
    {
        ParticleSystem[] particleSystems = _gigaLupusBoss.DarkAuraVFX.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particleSystem in particleSystems)
        {
            particleSystem.loop = true;
        }

        _gigaLupusBoss.DarkAuraVFX.Play();
    }

    public void DisableDarkAura()
    {
        // Clearing loop on every child particle system lets each one finish its current cycle and
        // stop, instead of cutting its particles off at once.
        ParticleSystem[] particleSystems = _gigaLupusBoss.DarkAuraVFX.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particleSystem in particleSystems)
        {
            particleSystem.loop = false;
        }
    }

    public void OnAnimationFinished()
    {
    }

    public void Exit()
    {
    }
}
