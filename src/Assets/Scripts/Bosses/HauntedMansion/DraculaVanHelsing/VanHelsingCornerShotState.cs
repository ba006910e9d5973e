/*
 * Corner-shot state. Van Helsing dashes between the four room corners, firing one shot after each
 * arrival, and switches to the enflamed state once the configured shot count is reached. Control
 * passes through animation-finished callbacks: a finished dash leads to Attack, and a finished
 * shot either ends the state or picks the next corner and starts a new dash. The environment
 * collider is disabled on Enter and re-enabled on Exit.
 */
using System.Collections;
using UnityEngine;

public class VanHelsingCornerShotState : IBossState
{
    private VanHelsingBoss _vanHelsingBoss;
    private Transform _bossTransform;
    private Coroutine _dashRoutine;
    
    private int _cornerShots;
    private float _currentDashTime;
    private bool _hasDashedBefore;
    private bool _attacking;
    
    public VanHelsingCornerShotState(VanHelsingBoss vanHelsingBoss)
    {
        _vanHelsingBoss = vanHelsingBoss;
        _bossTransform = vanHelsingBoss.transform;
    }

    public void Enter()
    {
        _vanHelsingBoss.EnvironmentCollider2D.enabled = false;
        if (!_vanHelsingBoss.EnteredFromVanishState())
        {
            _attacking = false;
            _cornerShots = 0;
            _currentDashTime = 0;
            // On the first entry, or when the target is not already SouthWest, the boss dashes
            // there first. Otherwise it is taken to be at SouthWest already and shoots right away.
            if (!_hasDashedBefore || _vanHelsingBoss.TargetRoomCorner != VanHelsingBoss.RoomCorner.SouthWest)
            {
                _vanHelsingBoss.SetRoomCorner(VanHelsingBoss.RoomCorner.SouthWest);
                if (_dashRoutine == null)
                {
                    _dashRoutine = _vanHelsingBoss.StartCoroutine(Co_DashToCorner());
                }

                if (!_hasDashedBefore)
                {
                    _hasDashedBefore = true;
                }
            }
            else
            {
                Attack();
            }
        }
        else
        {
            // After a vanish, the shot count is kept and a shot starts at once instead of a dash.
            Attack();
        }
    }

    public void Execute()
    {
    }

    public void Exit()
    {
        _vanHelsingBoss.EnvironmentCollider2D.enabled = true;
        if (_dashRoutine != null)
        {
            _vanHelsingBoss.StopCoroutine(_dashRoutine);
        }

        _dashRoutine = null;
    }

    public void OnAnimationFinished()
    {
        // While not attacking, the animation that just finished is a dash, so the boss fires from
        // the corner it reached.
        if (!_attacking)
        {
            Attack();
            return;
        }
        if (_cornerShots >= _vanHelsingBoss.CornerShotCount)
        {
            _vanHelsingBoss.SwitchToEnflamedState();
            return;
        }

        // Picks the next corner in enum order and wraps around. NorthEast (1) becomes NorthWest
        // (2), and SouthEast (3) becomes 4, which Repeat maps back to 0, SouthWest.
        var nextCornerDirection = (VanHelsingBoss.RoomCorner)Mathf.Repeat((float)_vanHelsingBoss.TargetRoomCorner + 1, 4);
        _vanHelsingBoss.SetRoomCorner(nextCornerDirection);
        _attacking = false;
        if (_dashRoutine != null)
        {
            _vanHelsingBoss.StopCoroutine(_dashRoutine);
        }
        _dashRoutine = _vanHelsingBoss.StartCoroutine(Co_DashToCorner());
    }
    
    public void Attack()
    {
        _attacking = true;
        // The count goes up when a shot starts. With CornerShotCount 8, the finish of the eighth
        // shot switches the state, and no dash follows it.
        _cornerShots++;
        _vanHelsingBoss.UpdateFlipSpriteX_LookAtPlayer();
        _vanHelsingBoss.Animator.SetTrigger("VanHelsingShoot");
    }

    private IEnumerator Co_DashToCorner()
    {
        _vanHelsingBoss.Animator.SetTrigger("VanHelsingDashStart");
        _vanHelsingBoss.UpdateFlipSpriteX_LookAtTargetTransform();
        
        var initialPos = _bossTransform.position;
        var targetPos = _vanHelsingBoss.TargetTransform.position;
        // The target takes the boss's z, so the lerp changes only x and y.
        targetPos.z = initialPos.z;
        // The timer is reset at the start of every dash, so a dash cut short by StopCoroutine
        // can't shorten the next one.
        _currentDashTime = 0;
        var cornerDashTime = _vanHelsingBoss.CornerDashTime * _vanHelsingBoss.TryGetDashTimeReductionBuff();
        
        while (_currentDashTime < cornerDashTime)
        {
            _currentDashTime += Time.deltaTime;
            var step = _currentDashTime / cornerDashTime;
            var animCurveStep = _vanHelsingBoss.CornerDashAnimationCurve.Evaluate(step);
            _bossTransform.position = Vector3.Lerp(initialPos, targetPos, animCurveStep);
            yield return null;
        }
        
        _bossTransform.position = targetPos;
        _dashRoutine = null;
        _vanHelsingBoss.Animator.SetTrigger("VanHelsingDashEnd");
    }
}
