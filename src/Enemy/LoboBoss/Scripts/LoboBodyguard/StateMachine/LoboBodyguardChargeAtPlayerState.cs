/*
 * Charge state: the bodyguard walks straight at the player's position and switches to its attack
 * state once it is close enough for a shoulder attack.
 */
using CalveDex.StateMachine;
using UnityEngine;

public class LoboBodyguardChargeAtPlayerState : IBossState
{
    private readonly LoboBodyguard _loboBodyguard;
    private readonly Animator _animator;
    private readonly Rigidbody2D _rigidbody2D;

    #region Constructor

    public LoboBodyguardChargeAtPlayerState(LoboBodyguard loboBodyguard)
    {
        _loboBodyguard = loboBodyguard;
        _rigidbody2D = loboBodyguard.Rigidbody2D;
        _animator = loboBodyguard.Animator;
    }
    #endregion

    #region State Methods

    public void Enter()
    {
        _loboBodyguard.FaceTowardsPlayer = true;
        _animator.Play("LoboBodyguard_WalkW");
    }

    public void Execute()
    {
        var myPosition = (Vector2)_loboBodyguard.transform.position;
        var playerPosition = (Vector2)_loboBodyguard.PlayerRef.GetPlayerPosition();
        // Outside the trigger distance it moves at MoveSpeedBeforeShoulderAttack units per second
        // through MovePosition, so the body stays under rigidbody control.
        if((playerPosition - myPosition).magnitude > _loboBodyguard.DistanceToPlayerToShoulderAttack)
        {
            float speed = _loboBodyguard.MoveSpeedBeforeShoulderAttack * Time.deltaTime;
            Vector2 newPos = Vector2.MoveTowards(myPosition,
                playerPosition, speed);
            _rigidbody2D.MovePosition(newPos);
        }
        else
        {
            // The check runs every frame, so the attack starts on the first frame the gap falls to
            // the threshold or below.
            _loboBodyguard.ChangeStateToAttack(true);
        }
    }

    public void Exit() { }

    public void OnAnimationFinished() { }
    #endregion
}
