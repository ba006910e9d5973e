/*
 * Fires waves of beam projectiles fanned around the direction to the room centre, then moves to
 * the mist state. Enter freezes vertical position, turns the colliders on and starts the firing
 * coroutine. Execute, Exit and OnAnimationFinished are empty, so the coroutine alone decides when
 * the state ends.
 */
using CalveDex.StateMachine;
using System.Collections;
using UnityEngine;

public class DraculaEnergyBeamState : IBossState
{
    private readonly DraculaBoss _draculaBoss;

    public DraculaEnergyBeamState(DraculaBoss draculaBoss)
    {
        _draculaBoss = draculaBoss;
    }

    public void Enter()
    {
        _draculaBoss.TriggerBatTransformEndSFX();

        _draculaBoss.HurtboxCollider2D.enabled = true;
        _draculaBoss.EnvironmentCollider2D.enabled = true;
        _draculaBoss.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionY;

        _draculaBoss.StartCoroutine(Co_ShootEnergyBeams());
        _draculaBoss.ToggleHurtReaction(false);
        _draculaBoss.Animator.SetBool("isRunning", false);
        _draculaBoss.Animator.SetTrigger("DraculaEnergyBeam");

        _draculaBoss.UpdateFlipSpriteX_LookAtRoomCenter();
    }

    public void Execute() { }

    private IEnumerator Co_ShootEnergyBeams()
    {
        yield return new WaitForSeconds(_draculaBoss.EnergyBeamStartDelayDuration);

        Vector3 thisCenterPos = _draculaBoss.CenterPosition;
        Vector2 diff = _draculaBoss.RoomCenterTransform.position - thisCenterPos;
        // The base angle is measured in degrees from the boss centre to the room centre and is
        // used as each projectile's Z rotation.
        float baseProjectileSpawnRotEuler = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;

        float halfAttackDegrees = _draculaBoss.EnergyBeamAttackDegrees / 2;
        float halfIncreasingOffsetMax = _draculaBoss.EnergyBeamIncreasingOffsetMax / 2;
        for (int i = 0; i < _draculaBoss.EnergyBeamAttackCount; i++)
        {
            // t runs from 0 to 1 across waves, sweeping each wave's centre from minus to plus half
            // of EnergyBeamIncreasingOffsetMax. For example, 3 waves with a max of 30 give offsets
            // of -15, 0 and 15.
            float t = (float)i / (_draculaBoss.EnergyBeamAttackCount - 1);
            float currentIncreasingOffset = Mathf.Lerp(-halfIncreasingOffsetMax, halfIncreasingOffsetMax, t);
            
            for (int j = 0; j < _draculaBoss.EnergyBeamProjectilesPerAttackCount; j++)
            {
                // Projectiles in a wave are spread evenly across EnergyBeamAttackDegrees. For
                // example, 5 projectiles over 60 degrees sit at -30, -15, 0, 15 and 30 from the
                // wave's centre.
                float ct = (float)j / (_draculaBoss.EnergyBeamProjectilesPerAttackCount - 1);
                float currentAttackOffset = Mathf.Lerp(-halfAttackDegrees, halfAttackDegrees, ct);

                float projectileRotEuler = baseProjectileSpawnRotEuler + currentAttackOffset + currentIncreasingOffset;
                Quaternion projectileRot = Quaternion.Euler(0, 0, projectileRotEuler);
                Object.Instantiate(_draculaBoss.EnergyBeamProjectile, thisCenterPos, projectileRot);
            }

            // The wait also follows the last wave, before the state switches.
            yield return new WaitForSeconds(_draculaBoss.EnergyBeamProjectileDuration);
        }
        
        // With entries already queued, MistState is added through AddFrontQueueState and reached
        // through the queue; otherwise the boss switches to it directly.
        if(_draculaBoss.HasQueuedState)
        {
            _draculaBoss.AddFrontQueueState(_draculaBoss.MistState);
            _draculaBoss.SwitchToQueuedNextState();
        }
        else
        {
            _draculaBoss.SwitchToMistState();
        }
    }

    public void Exit() { }

    public void OnAnimationFinished() { }
}
