/*
 * Moves the enemy in a straight line along its negative local right axis at MovementSpeed, set
 * once on enable, while it faces the player; it never attacks.
 */
using CalveDex.Managers;
using UnityEngine;

public class ScumbagEnemy : Enemy
{
    protected override void OnEnable()
    {
        base.OnEnable();
        // Velocity is set only here, so the direction depends on the rotation at enable time.
        Rigidbody2D.velocity = -transform.right * MovementSpeed;
    }
    
    protected override void Update()
    {
        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            return;
        
        if (_isDead)
        {
            Animator.SetTrigger($"takeDamage");
            return;
        }
        
        base.Update();
        var isRunning = !IsIdle;
        Animator.SetBool("isRunning", isRunning);

        SpriteRenderer.flipX = PlayerRef.GetPlayerPosition().x > transform.position.x;
    }

    public override void Attack()
    {
        // No Attack
    }
    
    protected override bool CanAttack() => false;
}
