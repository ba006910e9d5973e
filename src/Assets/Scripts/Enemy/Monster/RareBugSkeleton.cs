/*
 * Drives a melee enemy that pathfinds toward the player by calling AIPath's update methods itself.
 * CanAttack advances a timer every call and allows an attack only within 0.3 units of the player,
 * once the data cooldown has elapsed and while the player is not invisible. Attack triggers the
 * animation, pauses running for one second and resets the timer. SpawnRareBugs drops collectibles
 * around the enemy.
 */
using Pathfinding;
using CalveDex.Managers;
using UnityEngine;
using Random = UnityEngine.Random;

public class RareBugSkeleton : Enemy
{
    private float _attacksIntervalCountdown;
    [SerializeField] private float _attacksInterval;

    protected override void OnEnable()
    {
        base.OnEnable();
        // A random starting point staggers the first attack across spawned enemies.
        _attacksIntervalCountdown = Random.Range(0, _data.CalcCooldown());
        // Damage scales with the player's current HP: 50 current HP of 100 max gives 50 / 20 * 100
        // = 250.
        Damage = GameplayManager.Services.CurrentHP / (GameplayManager.Services.PlayerMaxHealth * 0.2f) * 100f;
    }

    bool isRunning = true;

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
        // Re-targets the player every frame; the facing check above uses the target from before
        // this reassignment.
        TargetTransform = CharacterController.Services.transform;
        IsPathfinding = true;
        
        // The path update is skipped whenever the early returns above fire, for example when the
        // game is not in the Playing state.
        AIPath.GameUpdate();
    }
    
    private void FixedUpdate()
    {
        AIPath.GameFixedUpdate();
    }

    public override void Attack()
    {
        // base.Attack runs before the game-state check, so only the animation and timer reset are
        // skipped outside Playing.
        base.Attack();
        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            return;

        Animator.SetTrigger("attack");
        
        StopRunning(1f);
        _attacksIntervalCountdown = 0;
    }
    
    protected override bool CanAttack()
    {
        // Counts up on every call, even when the checks below reject the attack.
        _attacksIntervalCountdown += Time.deltaTime;

        if (_isDead)
            return false;
        if (GameplayManager.Services.IsInvisible)
            return false;
        if (Vector2.Distance(transform.position, PlayerRef.GetPlayerPosition()) >= 0.3f)
            return false;

        var coolDown = Data.CalcCooldown();
        if (_attacksIntervalCountdown < coolDown)
            return false;

        return true;
    }

    public void SpawnRareBugs()
    {
        // The integer overload excludes the upper bound, so this yields 1 or 2 bugs.
        var amount = UnityEngine.Random.Range(1, 3);

        for (var i = 0; i < amount; i++)
        {
            var spawnPos = this.transform.position;
            // Each bug gets its own random offset within a one-unit radius.
            spawnPos += (Vector3)UnityEngine.Random.insideUnitCircle;
            CollectiblesManager.Services.SpawnRareBugs(spawnPos);
        }
    }
}
