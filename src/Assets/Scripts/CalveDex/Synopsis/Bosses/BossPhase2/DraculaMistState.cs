/*
 * Cycles the boss between mist form and a lunging untransform attack, then makes it idle before
 * the player bite. When a mist-form animation finishes, the boss chases the player while
 * invincible. After MistFormDuration of non-animating time it lunges out of mist. Once
 * MistStateDuration has passed in total, it idles instead and leaves after
 * MistStateIdlingDuration. The _isAttacking, _isIdling and _isAnimating flags tell
 * OnAnimationFinished which animation just ended.
 */
using CalveDex.StateMachine;
using UnityEngine;

public class DraculaMistState : IBossState
{
    private readonly DraculaBoss _draculaBoss;

    private bool _isAttacking = false;
    private bool _isIdling = false;
    private bool _isAnimating = false;
    private float _currentMistTime = 0;
    private float _totalStateTime = 0;
    private float _idleTime = 0;

    /// <summary>
    /// Both of these timers count only non-animating time. With MistFormDuration 3 and
    /// MistStateDuration 8, the boss attacks at totals 3 and 6; at total 8 it has spent only 2
    /// seconds in the current mist form, so it idles.
    /// </summary>
    private bool MistFormTimerHasElapsed => _currentMistTime >= _draculaBoss.MistFormDuration;
    private bool MistStateTimerHasElapsed => _totalStateTime >= _draculaBoss.MistStateDuration;
    private bool IdleTimerHasElapsed => _idleTime >= _draculaBoss.MistStateIdlingDuration;

    public DraculaMistState(DraculaBoss draculaBoss)
    {
        _draculaBoss = draculaBoss;
    }

    public void Enter()
    {
        _currentMistTime = 0;
        _totalStateTime = 0;
        _idleTime = 0;

        _isIdling = false;

        _draculaBoss.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
        _draculaBoss.ToggleHurtReaction(false);

        PlayMistFormAnimation();
    }

    public void Execute()
    {
        UpdateTimers();

        if (_draculaBoss.IsIdle)
        {
            _draculaBoss.ApplyStoppingFriction();
        }

        // This check comes before the animating return because StartIdling leaves _isAnimating
        // set, and the idle timer must still be able to end the state.
        if (IdleTimerHasElapsed)
        {
            if(_draculaBoss.HasQueuedState)
            {
                _draculaBoss.AddFrontQueueState(_draculaBoss.PlayerBiteState);
                _draculaBoss.SwitchToQueuedNextState();
            }
            else
            {
                _draculaBoss.SwitchToPlayerBiteState();
            }
        }

        if (_isAnimating) { return; }

        _draculaBoss.UpdateFlipSpriteX_LookAtPlayer();

        // The mist timer is checked first, so an attack wins when both timers have run out.
        if (MistFormTimerHasElapsed)
        {
            PlayUntransformAnimation();
        }
        else if (MistStateTimerHasElapsed)
        {
            StartIdling();
        }
    }

    public void Exit()
    {
        _draculaBoss.ResumeRunning();
        // Restores the mass in case the state is left while still heavy in mist form.
        _draculaBoss.Rigidbody2D.mass = _draculaBoss.OriginalMass;
    }

    public void OnAnimationFinished()
    {
        _isAnimating = false;

        // After the untransform attack, the boss goes straight back into mist form.
        if (_isAttacking)
        {
            PlayMistFormAnimation();
        }
        else if (!_isIdling)
        {
            Transform currentPlayerPos = _draculaBoss.PlayerRef.transform;
            _draculaBoss.TargetTransform = currentPlayerPos;
            _draculaBoss.DestinationSetter.target = currentPlayerPos;

            _draculaBoss.ResumeRunning();
            _draculaBoss.IncrementInvincibilityCounter();
            _draculaBoss.TriggerShiftSpriteColorForInvincibility(true);
        }
    }

    private void UpdateTimers()
    {
        if (_isIdling) { _idleTime += Time.deltaTime; }
        if (_isAnimating) { return; }
        _currentMistTime += Time.deltaTime;
        _totalStateTime += Time.deltaTime;
    }

    private void PlayMistFormAnimation()
    {
        // In mist form the environment collider is off and the mass is raised; both of the other
        // transitions undo these two changes.
        _draculaBoss.EnvironmentCollider2D.enabled = false;
        _draculaBoss.Rigidbody2D.mass = _draculaBoss.HeavierMass;

        _draculaBoss.Animator.SetTrigger("DraculaMistTransform");
        _draculaBoss.DisableRunning();
        _draculaBoss.ResetStoppingDecelerationToDefault();

        _isAttacking = false;
        _isIdling = false;
        _isAnimating = true;
        // Restarts the per-form timer while _totalStateTime keeps its value.
        _currentMistTime = 0;
    }
    private void PlayUntransformAnimation()
    {
        _draculaBoss.EnvironmentCollider2D.enabled = true;
        _draculaBoss.Rigidbody2D.mass = _draculaBoss.OriginalMass;

        _draculaBoss.Animator.SetTrigger("DraculaUntransformAttack");
        _draculaBoss.DisableRunning();
        _draculaBoss.LungeTowardsPlayer();

        _isAttacking = true;
        _isIdling = false;
        _isAnimating = true;
        _draculaBoss.DecrementInvincibilityCounter();
        _draculaBoss.TriggerShiftSpriteColorForInvincibility(false);

        _draculaBoss._onMistFormMorphEnd?.Invoke();
    }

    private void StartIdling()
    {
        _draculaBoss.EnvironmentCollider2D.enabled = true;
        _draculaBoss.Rigidbody2D.mass = _draculaBoss.OriginalMass;

        _draculaBoss.Animator.SetBool("isRunning", false);
        _draculaBoss.DisableRunning();
        _draculaBoss.DisableSmokeTrail();
        _draculaBoss.MistIndicatorVFX();

        _isAttacking = false;
        _isIdling = true;
        _isAnimating = true;
        _draculaBoss.DecrementInvincibilityCounter();
        _draculaBoss.TriggerShiftSpriteColorForInvincibility(false);
    }
}
