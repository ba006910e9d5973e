/*
 * Controls an enemy that walks toward its destination and periodically attacks: it triggers the
 * animation, pauses for one second and resets its timer. PlantBomb fires the assigned plant-bomb
 * weapon with this enemy's data.
 */
using CalveDex.Managers;
using Pathfinding;
using UnityEngine;

public class Saboteur : Enemy
{
    [SerializeField] private SaboteurPlantBombWeapon _weapon;
    [SerializeField] private float _attackRateMultiplier = 0.5f;
    
    private float _attacksIntervalCountdown;
    [SerializeField] private float _attacksInterval;
    bool isRunning = true;

    protected override void OnEnable()
    {
        // The random start uses the data cooldown, but CanAttack compares against a fixed 7, so
        // only the first attack is staggered by it.
        _attacksIntervalCountdown = Random.Range(0, _data.CalcCooldown());
        base.OnEnable();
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
        Animator.SetBool("isRunning", isRunning);
        SpriteRenderer.flipX = DestinationSetter.target.position.x > transform.position.x;
        
    }

    public override void Attack()
    {
        base.Attack();
        // base.Attack runs even when the game is not in the Playing state.
        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            return;
        
        Animator.SetTrigger("attack");
        StopRunning(1f);
        _attacksIntervalCountdown = 0;
    }
    
    public void PlantBomb()
    {
        _weapon.Fire(_data);
    }
    
    protected override bool CanAttack()
    {
        _attacksIntervalCountdown += Time.deltaTime * _attackRateMultiplier;
        
        // At a multiplier of 0.5, reaching 7 takes 14 seconds from zero.
        return !_isDead && _attacksIntervalCountdown >= 7;
    }
}
