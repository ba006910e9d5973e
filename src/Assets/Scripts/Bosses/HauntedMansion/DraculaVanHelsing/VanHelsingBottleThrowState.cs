/*
 * Bottle-throw state for Van Helsing. On a fresh entry it freezes the boss and dashes along the
 * animation curve to the south-west corner. Once the dash-end animation finishes, it throws holy
 * water bottles at random points around the player until the configured count is reached, then
 * switches to the random potion state. When re-entered after a vanish, it keeps its bottle count:
 * it resumes throwing, or goes straight to the potion state if every bottle is already thrown. The
 * coroutine handles are cleared when each routine ends and in Exit, and they guard against
 * starting a routine twice.
 */
using System.Collections;
using UnityEngine;

public class VanHelsingBottleThrowState : IBossState
{
    /// <summary>
    /// Full circle in radians (2π), used as the upper bound for the random throw angle.
    /// </summary>
    private const float TAU = 6.2831855f;
    
    private VanHelsingBoss _vanHelsingBoss;
    private Transform _bossTransform;
    private Coroutine _dashRoutine;
    private Coroutine _throwBottleRoutine;
    private int _thrownBottleCount;
    private float _currentDashTime;
    private bool _dashedToCorner;
    
    /// <summary>
    /// Uses &gt;= so the state counts as finished even if the count ever goes past the target.
    /// </summary>
    private bool ThrownAllBottles => _thrownBottleCount >= _vanHelsingBoss.BottleThrowCount;

    public VanHelsingBottleThrowState(VanHelsingBoss vanHelsingBoss)
    {
        _vanHelsingBoss = vanHelsingBoss;
        _bossTransform = vanHelsingBoss.transform;
    }

    public void Enter()
    {
        // Counters and the dash are reset only on a fresh entry. After a vanish, the previous
        // bottle count carries over.
        if (!_vanHelsingBoss.EnteredFromVanishState())
        {
            _thrownBottleCount = 0;
            _currentDashTime = 0;
            _vanHelsingBoss.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezePositionX |
                          RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
            _vanHelsingBoss.SetRoomCorner(VanHelsingBoss.RoomCorner.SouthWest);
            if (_dashRoutine == null)
            {
                _dashRoutine = _vanHelsingBoss.StartCoroutine(Co_DashToCorner());
            }
            _dashedToCorner = false;
            return;
        }

        if (ThrownAllBottles)
        {
            _vanHelsingBoss.SwitchToRandomPotionState();
            return;
        }
        
        _vanHelsingBoss.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezePositionX |
                                                  RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
        if (_throwBottleRoutine == null)
        {
            _throwBottleRoutine = _vanHelsingBoss.StartCoroutine(Co_ThrowBottles());
        }
    }

    public void Execute()
    {
        _vanHelsingBoss.UpdateFlipSpriteX_LookAtTargetTransform();
    }

    public void Exit()
    {
        _vanHelsingBoss.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
        
        if (_dashRoutine != null)
        {
            _vanHelsingBoss.StopCoroutine(_dashRoutine);
        }

        _dashRoutine = null;
        
        if (_throwBottleRoutine != null)
        {
            _vanHelsingBoss.StopCoroutine(_throwBottleRoutine);
        }

        _throwBottleRoutine = null;
    }

    public void OnAnimationFinished()
    {
        // Starts throwing only if no throw routine is running. This keeps repeated
        // animation-finished callbacks from launching extra routines.
        _throwBottleRoutine ??= _vanHelsingBoss.StartCoroutine(Co_ThrowBottles());
    }

    private IEnumerator Co_DashToCorner()
    {
        _vanHelsingBoss.Animator.SetTrigger("VanHelsingDashStart");
        _vanHelsingBoss.UpdateFlipSpriteX_LookAtTargetTransform();
        
        var initialPos = _bossTransform.position;
        var targetPos = _vanHelsingBoss.TargetTransform.position;
        // The buff shortens the dash: 1 s × 0.75 = 0.75 s.
        var cornerDashTime = _vanHelsingBoss.CornerDashForBottleThrowTime * _vanHelsingBoss.TryGetDashTimeReductionBuff();

        while (_currentDashTime < cornerDashTime)
        {
            _currentDashTime += Time.deltaTime;
            // step rises from 0 to 1 or slightly past it. The curve shapes the motion, and the
            // position is snapped exactly onto the target after the loop.
            var step = _currentDashTime / cornerDashTime;
            var animCurveStep = _vanHelsingBoss.CornerDashAnimationCurve.Evaluate(step);
            _bossTransform.position = Vector3.Lerp(initialPos, targetPos, animCurveStep);
            yield return null;
        }
        
        _currentDashTime = 0;
        _bossTransform.position = targetPos;
        _vanHelsingBoss.Animator.SetTrigger("VanHelsingDashEnd");
        _dashRoutine = null;
    }

    private IEnumerator Co_ThrowBottles()
    {
        // The cooldown is computed once when the routine starts, so a buff gained mid-routine
        // doesn't change it. For example, 0.5 s × 0.75 = 0.375 s between throws.
        var throwBottleCooldown = _vanHelsingBoss.BottleThrowBufferTime * _vanHelsingBoss.TryGetCooldownReductionBuff();
        var waitForBuffer = new WaitForSeconds(throwBottleCooldown);
        
        while (!ThrownAllBottles)
        {
            // The first bottle is thrown before any wait, so throwing starts immediately.
            ThrowBottle();
            yield return waitForBuffer;
        }

        _throwBottleRoutine = null;
        _vanHelsingBoss.SwitchToRandomPotionState();
    }

    private void ThrowBottle()
    {
        var playerPosition = _vanHelsingBoss.PlayerRef.GetPlayerPosition();
        var currentPosition = _bossTransform.position;
        // Picks a polar offset, with the distance between 0 and the max radius and the angle
        // between 0 and 2π, then converts it to x and y. A distance of 0.5 at an angle of π/2
        // lands 0.5 units above the player.
        var randDst = Random.Range(0, _vanHelsingBoss.BottleThrowMaxRadiusOffset);
        var randDeg = Random.Range(0, TAU);
        var randOffset = playerPosition + new Vector3(Mathf.Cos(randDeg) * randDst, Mathf.Sin(randDeg) * randDst, 0);
        var holyWaterBottle = Object.Instantiate(_vanHelsingBoss.HolyWaterBottlePrefab, currentPosition, Quaternion.identity);
        holyWaterBottle.Initialize(randOffset);
        _vanHelsingBoss.Animator.SetTrigger("VanHelsingBottleThrow");
        _thrownBottleCount++;
    }
}
