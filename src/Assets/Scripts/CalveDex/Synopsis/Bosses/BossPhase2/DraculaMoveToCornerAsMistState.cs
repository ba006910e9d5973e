/*
 * Moves the boss as mist to the nearest room corner, then hands control to the queued state. Enter
 * targets the corner, raises invincibility and triggers the mist transform. When that animation
 * finishes, a coroutine moves the transform to the corner along BatTransformTravelAnimationCurve.
 * Execute switches once the boss is close to the target, or to the mist state after 10 seconds in
 * any case.
 */
using System.Collections;
using System.Linq;
using MoreLinq;
using CalveDex.StateMachine;
using UnityEngine;

public class DraculaMoveToCornerAsMistState : IBossState
{
    private readonly DraculaBoss _draculaBoss;

    private bool _isSwitchingToMistForm;
    private float _timer;

    public DraculaMoveToCornerAsMistState(DraculaBoss draculaBoss)
    {
        _draculaBoss = draculaBoss;
    }

    public void Enter()
    {
        var closestCornerTransform = GetClosestWaypoint();
        _draculaBoss.TargetTransform = closestCornerTransform;
        _draculaBoss.DestinationSetter.target = _draculaBoss.TargetTransform;

        _draculaBoss.DisableRunning();
        _draculaBoss.IncrementInvincibilityCounter();
        _draculaBoss.ResetStoppingDecelerationToDefault();

        _draculaBoss.Animator.SetTrigger("DraculaMistTransform");

        _timer = 0;
        _isSwitchingToMistForm = true;
    }

    private Transform GetClosestWaypoint()
    {
        Vector2 curPos = _draculaBoss.transform.position;
        // MinBy yields every corner tied for the least distance, and First takes the first of
        // them; an empty corner list makes First throw.
        return _draculaBoss.RoomCornerTransforms.MinBy(w => 
            ((Vector2)w.position - curPos).magnitude
        ).First();
    }

    public void Execute()
    {
        if (_draculaBoss.IsCloseToTargetPosition())
        {
            _draculaBoss.SwitchToQueuedNextState();
        }
        else
        {
            _draculaBoss.UpdateFlipSpriteX_LookAtTargetTransform();
        }

        _timer += Time.deltaTime;
        if (_timer >= 10)
        {
            _draculaBoss.SwitchToMistState();
        }
    }

    public void OnAnimationFinished()
    {
        // The flag makes the travel coroutine start only on the first animation finish after
        // Enter.
        if (_isSwitchingToMistForm)
        {
            _isSwitchingToMistForm = false;
            _draculaBoss.StartCoroutine(Co_MoveDraculaToDestination());
        }
    }

    private IEnumerator Co_MoveDraculaToDestination()
    {
        float currentTime = 0;
        float duration = _draculaBoss.BatTransformTravelTime;
        AnimationCurve curve = _draculaBoss.BatTransformTravelAnimationCurve;
        Vector3 initialPosition = _draculaBoss.transform.position;
        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;
            float curveT = currentTime / duration;
            // LerpUnclamped lets curve values outside 0 to 1 overshoot the line, and the target
            // position is read again every frame.
            _draculaBoss.transform.position = Vector3.LerpUnclamped(initialPosition,
                _draculaBoss.TargetTransform.position,
                curve.Evaluate(curveT));
            yield return null;
        }

        // The last step can end on a curve value other than 1, so the position is snapped exactly
        // onto the target.
        _draculaBoss.transform.position = _draculaBoss.TargetTransform.position;
    }

    public void Exit() { }
}
