/*
 * Chases the player for PlayerBiteStateDuration, then tries one lifestealing bite and moves on to
 * the summon-clones state. Attacks are considered only after the timer runs out. If the player is
 * then out of range or behind a wall or gate, the state leaves without biting. Lifesteal is
 * switched on in Attack and off in OnAnimationFinished, so it lasts only for the bite animation.
 */
using CalveDex.StateMachine;
using UnityEngine;

public class DraculaPlayerBiteState : IBossState
{
    private DraculaBoss _draculaBoss;

    private bool _isAttacking = false;
    private float _totalStateTime = 0;
    private int _environmentLayer;
    private float _collisionRadius;

    private bool PlayerBiteStateTimerHasElapsed => _totalStateTime >= _draculaBoss.PlayerBiteStateDuration;

    public DraculaPlayerBiteState(DraculaBoss draculaBoss)
    {
        _draculaBoss = draculaBoss;
    }
    public void Enter() {
        var playerRef = _draculaBoss.PlayerRef.transform;
        _draculaBoss.TargetTransform = playerRef;
        _draculaBoss.DestinationSetter.target = playerRef;

        _draculaBoss.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
        _draculaBoss.ToggleHurtReaction(true);
        _draculaBoss.Animator.SetBool("isRunning", true);
        _draculaBoss.ResumeRunning();

        // The mask and radius are recomputed on each Enter; the radius falls back to 1.5 when the
        // environment collider is not a circle.
        _environmentLayer = LayerMask.GetMask("Environment") | LayerMask.GetMask("Gate");
        _collisionRadius = _draculaBoss.EnvironmentCollider2D is CircleCollider2D c ? c.radius : 1.5f;

        _totalStateTime = 0;
        _isAttacking = false;
    }



    public void Execute() {
        UpdateTimers();

        if (_draculaBoss.IsIdle)
        {
            _draculaBoss.ApplyStoppingFriction();
        }

        // While the bite plays, the boss keeps its current facing and waits for
        // OnAnimationFinished.
        if (_isAttacking) { return; }

        _draculaBoss.UpdateFlipSpriteX_LookAtPlayer();

        if (PlayerBiteStateTimerHasElapsed)
        {
            if (CanAttack())
            {
                Attack();
            }
            else if(_draculaBoss.HasQueuedState)
            {
                _draculaBoss.AddFrontQueueState(_draculaBoss.SummonClonesState);
                _draculaBoss.SwitchToQueuedNextState();
            }
            else
            {
                _draculaBoss.SwitchToSummonClonesState();
            }
        }
    }
    public void Exit() {
        _draculaBoss.ResumeRunning();
    }

    public void OnAnimationFinished()
    {
        _isAttacking = false;
        _draculaBoss.SetCanLifestealFromPlayer(false);
        if (_draculaBoss.HasQueuedState)
        {
            _draculaBoss.AddFrontQueueState(_draculaBoss.SummonClonesState);
            _draculaBoss.SwitchToQueuedNextState();
        }
        else
        {
            _draculaBoss.SwitchToSummonClonesState();
        }
    }

    private void UpdateTimers()
    {
        _totalStateTime += Time.deltaTime;
    }

    private bool CanAttack()
    {
        if (_isAttacking) { return false; }

        Vector2 position = _draculaBoss.CenterPosition;
        // Distance is measured from the boss centre to the player's position.
        Vector2 toPlayerVector = (Vector2)_draculaBoss.PlayerRef.GetPlayerPosition() - position;
        float distance = toPlayerVector.magnitude;
        if (distance > _draculaBoss.PlayerBiteAttackRange) { return false; }

        // The cast sweeps a circle the size of the boss's collider along the path, so a gap
        // narrower than the boss blocks the bite.
        RaycastHit2D hit = Physics2D.CircleCast(position, _collisionRadius, toPlayerVector.normalized, distance, _environmentLayer);
        return hit.collider == null;
    }

    public void Attack()
    {
        _isAttacking = true;
        _draculaBoss.DisableRunning();

        _draculaBoss.SetCanLifestealFromPlayer(true);
        _draculaBoss.LungeTowardsPlayer();
        _draculaBoss.Animator.SetTrigger("DraculaFeedBite");
    }
}
