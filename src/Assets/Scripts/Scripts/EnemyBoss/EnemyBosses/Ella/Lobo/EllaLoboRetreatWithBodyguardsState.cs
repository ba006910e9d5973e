/*
 * Variant of the Ella Lobo retreat that runs away from the player instead of back to the boss
 * position. Entry raises the body mass and enables pathfinding at final speed. Once the boss is
 * close to its target, it tells the bodyguards to rapid-fire and goes idle. Exit puts back the
 * mass saved on entry and clears the retreating flag.
 */
using Pathfinding;
using UnityEngine;

public class EllaLoboRetreatWithBodyguardsState : IBossState
{
    private readonly EllaLoboBoss _ellaLoboBoss;
    private readonly AIPath _aiPath;
    private readonly Rigidbody2D _rigidbody2D;
    private readonly Animator _animator;

    private float _originalMass;

    public EllaLoboRetreatWithBodyguardsState(EllaLoboBoss ellaLoboBoss)
    {
        _ellaLoboBoss = ellaLoboBoss;
        _aiPath = _ellaLoboBoss.AIPath;
        _rigidbody2D = _ellaLoboBoss.Rigidbody2D;
        _animator = _ellaLoboBoss.Animator;
    }

    public void Enter()
    {
        if (_aiPath != null)
        {
            _aiPath.maxSpeed = _ellaLoboBoss.finalSpeed;
            _ellaLoboBoss.IsPathfinding = true;
        }

        _originalMass = _rigidbody2D.mass;
        _rigidbody2D.mass = 8_000f; // don't let enemies push Movement Point.

        _ellaLoboBoss.IsRetreating = true;
        _ellaLoboBoss.SetTargetAwayFromPlayer();

        _ellaLoboBoss.UpdateIsRunning(true);
        _ellaLoboBoss.ToggleHurtReaction(true);
    }

    public void Execute()
    {
        _ellaLoboBoss.UpdateFlipSpriteX_LookAtTargetTransform();

        if (_ellaLoboBoss.IsCloseToTargetPosition())
        {
            // Bodyguards are signalled before the state change, so their rapid fire is ordered as
            // the boss goes idle.
            _ellaLoboBoss.NotifyBodyguardsToRapidFire();
            _ellaLoboBoss.SwitchToIdleState();
        }
    }

    public void Exit()
    {
        _rigidbody2D.mass = _originalMass;
        _ellaLoboBoss.IsRetreating = false;
    }

    public void OnAnimationFinished() { }
}
