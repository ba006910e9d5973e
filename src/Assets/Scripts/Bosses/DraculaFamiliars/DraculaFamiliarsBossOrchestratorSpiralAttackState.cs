/*
 * Runs the familiars' spiral bullet attack. Enter freezes each familiar in place and turns off its
 * hurt reaction, then ActivateSpiralAttack resets the timers, plays the spiral animation and
 * spawns the swirl effect once. Execute fires a volley from every familiar at a fixed interval.
 * The aim angle grows with elapsed time, so successive volleys rotate. Once the first non-null
 * familiar's fire duration passes, the state hands control back to the orchestrator's movement
 * state, and Exit restores physics constraints, hurt reactions and attack counters.
 */
using System.Collections.Generic;
using System.Linq;
using CalveDex.Weapons;
using CalveDex.StateMachine;
using UnityEngine;

public class DraculaFamiliarsBossOrchestratorSpiralAttackState : IBossState
{
    private const float TAU = Mathf.PI * 2;

    private readonly DraculaFamiliarsBossOrchestrator _orchestrator;
    private readonly List<DraculaFamiliarBoss> _draculaFamiliarBosses;

    /// <summary>
    /// Accumulates time toward the next volley and keeps leftover time between volleys.
    /// </summary>
    private float _nextBulletTimer;
    /// <summary>
    /// Time since the attack began; it drives both the rotation angle and the end of the attack.
    /// </summary>
    private float _activeTimer;

    public DraculaFamiliarsBossOrchestratorSpiralAttackState(DraculaFamiliarsBossOrchestrator draculaFamiliarsBossOrchestrator)
    {
        _orchestrator = draculaFamiliarsBossOrchestrator;
        _draculaFamiliarBosses = _orchestrator.ActiveEnemies();
    }

    public void Enter()
    {
        foreach (var familiar in _draculaFamiliarBosses)
        {
            familiar.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeAll;
            familiar.ToggleHurtReaction(false);
            familiar.ResetFlipSprite();
        }

        ActivateSpiralAttack();
    }

    public void Execute()
    {
        // With no familiars there is nothing to time or fire, and the First call below would
        // throw.
        if (_draculaFamiliarBosses.Count == 0) return;
        
        var firstDraculaFamiliar = _draculaFamiliarBosses.First(boss => boss != null);

        _nextBulletTimer += Time.deltaTime;
        _activeTimer += Time.deltaTime;

        // Duration and fire rate are both read from the first non-null familiar, so all familiars
        // share its timing.
        if (_activeTimer >= firstDraculaFamiliar.SpiralFireDuration)
        {
            foreach (var familiar in _draculaFamiliarBosses)
            {
                familiar.EnableCanAttack();
                familiar.Animator.Play("Walk");
            }
            // The early return skips firing on the frame the attack ends.
            _orchestrator.MovementState();
            return;
        }

        if (_nextBulletTimer >= firstDraculaFamiliar.SpiralFireShootRate)
        {
            for (var i = 0; i < _draculaFamiliarBosses.Count; i++)
            {
                // Example: the third familiar (i = 2) gets a random vertical scale between 0 and
                // 3, which stretches its aim vertically by a different amount on every volley.
                var distanceScale = (i + 1) * Random.value;
                _draculaFamiliarBosses[i].IsPathfinding = false;
                _draculaFamiliarBosses[i].Rigidbody2D.velocity = Vector2.zero;
                // Rotation speed is in full turns per second: with speed 0.5 and 1 s elapsed the
                // angle is π, giving a direction of (1, 0) before scaling.
                var angle = TAU * _activeTimer * _draculaFamiliarBosses[i].SpiralFireRotationSpeed;
                var newVector = new Vector2(-Mathf.Cos(angle), Mathf.Sin(angle) * distanceScale);
                // The muzzle is pushed out along the aim direction by the spiral radius, so
                // bullets start on a ring around the familiar.
                _draculaFamiliarBosses[i].GunWeapon.SetFirePosOffset(newVector * _draculaFamiliarBosses[i].SpiralFireRadius);
                _draculaFamiliarBosses[i].GunWeapon.SetAim(newVector);
                _draculaFamiliarBosses[i].GunWeapon.Fire(_draculaFamiliarBosses[i].Data);
                _draculaFamiliarBosses[i].Animator.ResetTrigger("Dodge");
            }

            // Subtracting the rate instead of zeroing keeps the cadence steady. Because this is an
            // if and not a loop, at most one volley fires per frame.
            _nextBulletTimer -= _draculaFamiliarBosses[0].SpiralFireShootRate;
        }
    }

    public void ActivateSpiralAttack()
    {
        // Resetting here lets the attack restart cleanly each time this state is entered.
        _activeTimer = 0;
        
        foreach (var familiar in _draculaFamiliarBosses)
        {
            // Starting the timer at a full interval makes the first volley fire on the first
            // Execute. When rates differ, the last familiar's rate is the one kept.
            _nextBulletTimer = familiar.SpiralFireShootRate;
            familiar.Rigidbody2D.velocity = Vector2.zero;
            familiar.Animator.Play("DraculaFamiliar_Spiral_Attack");
        }

        SwirlVFX();
    }

    public void SwirlVFX()
    {
        // The orchestrator flag limits the swirl effect to one spawn until something clears it.
        if (_orchestrator.HasSpawnVFX) return;
        
        try
        {
            Object.Instantiate(_orchestrator.SwirlVFXPrefab, _orchestrator.transform.position, Quaternion.identity);
            // The flag is set only after Instantiate succeeds, so a failed spawn leaves it clear
            // and gets logged rather than thrown.
            _orchestrator.SpawnVFXSetter(true);
        }
        catch
        {
            Debug.LogError("Error instantiating DraculaFamiliarBoss Swirl VFX");
        }
    }

    public void Exit()
    {
        // Rotation stays frozen while position is released, undoing the FreezeAll applied in
        // Enter.
        foreach (var familiar in _draculaFamiliarBosses)
        {
            familiar.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
            familiar.ToggleHurtReaction(true);
            familiar.EnableCanAttack();
            familiar.attackCounter = 0;
        }
    }
    
    public void OnAnimationFinished()
    {
    }
}
