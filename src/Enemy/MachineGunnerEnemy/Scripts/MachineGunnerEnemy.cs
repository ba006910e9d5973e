/*
 * Ranged enemy driven by a small state machine of movement, attack, idle and optional retreat
 * states. Spawning picks movement or idle, and Update runs only while gameplay is in the Playing
 * state. Update turns the enemy toward the player, advances the current state and drives the
 * running animation. CanAttack builds up a countdown scaled by _attackRateMultiplier and also
 * requires the player to be in range. Attack resets that countdown and enters the attack state.
 * While attacking, FireGun starts a coroutine that fires a spaced series of shots.
 */
using System.Collections;
using CalveDex.Managers;
using CalveDex.StateMachine;
using UnityEngine;

public class MachineGunnerEnemy : Enemy
{
    public enum DestinationType
    {
        Player,
        SpawnPoint
    }
    #region Variables

    #region Serialized Variables

    [field: SerializeField]
    public float AttackDuration { get; private set; } = 0.8f;

    [field: SerializeField]
    public float StopDuration { get; private set; } = 2f;

    [field: SerializeField]
    public float RetreatDuration { get; private set; } = 2f;

    [field: SerializeField]
    public bool HasRetreatState { get; private set; } = true;

    [field: SerializeField]
    public bool DefaultIsCanMove { get; private set; } = true;

    [field: SerializeField]
    public bool FreezeRigidbodyOnIdle { get; private set; } = true;

    [SerializeField]
    private float _attackDistance = 0.5f; // the enemy will attack the player if the player is within this distance
    
    [SerializeField]
    private float _attackRateMultiplier = 0.5f;

    [SerializeField]
    private EnemyMachineGunWeapon _weapon;

    [SerializeField]
    private float _fireOffsetX = 0.1f;

    [SerializeField]
    private float _fireOffsetY;

    /// <summary>
    /// Compared as a float in the shot loop, so 4 gives 4 shots.
    /// </summary>
    [SerializeField]
    private float _projectileCount = 4;

    /// <summary>
    /// Threshold for the attack countdown; with the default multiplier of 0.5, a value of 9 needs
    /// about 18 seconds of CanAttack calls.
    /// </summary>
    [SerializeField]
    private float _attackIntervalDuration = 9;
    
    [SerializeField]
    private float _fireIntervalDuration = 0.5f;

    /// <summary>
    /// When set, each shot aims straight at the player; otherwise it fires along this object's
    /// right axis or its opposite, depending on facing.
    /// </summary>
    [SerializeField]
    private bool _isAimTowardsPlayer;

    [field: SerializeField]
    public bool IsSwitchToIdleAfterReachingDestination { get; private set; } = false;
    
    [field: SerializeField]
    public float SwitchToIdleAfterReachingDestinationDistance { get; private set; } = 0.5f;

    [field: SerializeField]
    public DestinationType DefaultTargetDestinationType { get; private set; } = DestinationType.Player; // Soldier will move to target destination.
    #endregion

    #region Hidden Variables
    
    private StateMachine _stateMachine;
    private MachineGunnerAttackState _attackState;
    private MachineGunnerMovementState _movementStateState;
    private MachineGunnerRetreatState _retreatStateState;
    private MachineGunnerIdleState _idleState;
    /// <summary>
    /// Increased by CanAttack and reset to 0 by Attack.
    /// </summary>
    private float _attacksIntervalCountdown = 0;

    private bool _shouldAimRight;
    private Vector2 _aim;

    #endregion

    #region Properties

    public bool IsCanMove { get; set; }
    public bool IsRunning { get; set; }
    public bool IsAttacking { get; set; }
    public bool IsFiring { get; set; }

    public bool IsRetreating{ get; set; }

    public Vector3 SpawnPosition { get; private set; }

    public DestinationType TargetDestinationType { get; set; }

    #endregion

    #endregion

    #region Initialization

    protected override void OnEnable()
    {
        // randomize start attack duration
        _attacksIntervalCountdown = UnityEngine.Random.Range(0, _data.CalcCooldown());
        TargetTransform.name = this.name + "_TargetTransform";
        // Detaching the target transform keeps it from moving with the enemy, so it can mark the
        // fixed spawn point for movement.
        TargetTransform.parent = null;


        // The states are created before base.OnEnable runs, so they exist before OnSpawn selects
        // one.
        InitStateMachine();
        base.OnEnable();
    }

    private void InitStateMachine()
    {
        _stateMachine = new StateMachine();
        _movementStateState = new MachineGunnerMovementState(this);
        _attackState = new MachineGunnerAttackState(this);
        _idleState = new MachineGunnerIdleState(this);

        // Without HasRetreatState the retreat state is never created.
        if(HasRetreatState)
        {
            _retreatStateState = new MachineGunnerRetreatState(this);
        }
    }

    public override void OnSpawn()
    {
        base.OnSpawn();
        // Recorded on every spawn, so the spawn-point destination tracks the latest spawn
        // position.
        SpawnPosition = transform.position;
        IsCanMove = DefaultIsCanMove;
        TargetDestinationType = DefaultTargetDestinationType;

        if(IsCanMove)
        {
            SetToMovementState();
        }
        else
        {
            SetToIdleState();
        }
    }

    public void SetMoveTargetAsPlayer()
    {
        IsCanMove = true;
        TargetDestinationType = DestinationType.Player;
    }
    #endregion
    #region States

    protected override void Update()
    {
        if(GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
        {
            return;
        }

        // A dead enemy sets the takeDamage trigger every frame and skips the rest of the update.
        if (_isDead)
        {
            Animator.SetTrigger("takeDamage");
            return;
        }

        base.Update();

        // Get the direction
        _shouldAimRight = this.transform.position.x < PlayerRef.GetPlayerPosition().x;
        _aim = _shouldAimRight ? Vector2.right : Vector2.left;

        SpriteRenderer.flipX = _shouldAimRight;

        if (IsRunning)
        {
            Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
        }

        _stateMachine.ExecuteStateUpdate();
        // Running is judged from the pathfinder's velocity while pathfinding and from the
        // rigidbody's otherwise, against a threshold of 0.2.
        Vector2 velocity = IsPathfinding ? (Vector2)AIPath.velocity : Rigidbody2D.velocity;
        Animator.SetBool("isRunning", velocity.magnitude > 0.2f);
    }

    public override void Attack()
    {
        base.Attack();
        _stateMachine.ChangeState(_attackState);
        _attacksIntervalCountdown = 0;
    }

    protected override bool CanAttack()
    {
        // The countdown grows on every call, even when the result is false, so time spent out of
        // range still counts toward the next attack.
        _attacksIntervalCountdown += Time.deltaTime * _attackRateMultiplier;
        return !_isDead && _attacksIntervalCountdown >= _attackIntervalDuration && Vector2.Distance(transform.position, PlayerRef.GetPlayerPosition()) < _attackDistance;
    }

    public void FireGun()
    {
        // IsFiring stays set until the attack state exits, so only one burst can start per attack.
        if (IsAttacking && !IsFiring)
        {
            IsFiring = true;
            StartCoroutine(SpawnBullet());
        }
    }

    private IEnumerator SpawnBullet()
    {
        for (int i = 0; i < _projectileCount; i++)
        {
            // Aim is recomputed before each shot, so aimed bursts follow a moving player.
            if(_isAimTowardsPlayer)
            {
                Vector2 aimTowardsPlayer = PlayerRef.GetPlayerPosition() - CenterPosition;
                Vector2 aimTowardsPlayerNormalized = aimTowardsPlayer.normalized;
                _weapon.SetAim(aimTowardsPlayerNormalized);
            }
            else
            {
                _weapon.SetAim(_shouldAimRight ? transform.right : transform.right * -1);
            }
            // The muzzle offset mirrors with facing because _aim is either left or right.
            _weapon.FireOffset(_aim * _fireOffsetX + Vector2.up * _fireOffsetY);
            _weapon.Fire(_data);
            // The wait also follows the last shot, so the coroutine ends one interval after the
            // final bullet.
            yield return new WaitForSeconds(_fireIntervalDuration);
        }
    }

    #endregion

    #region State Change Methods

    public void SetToIdleState()
    {
        _stateMachine.ChangeState(_idleState);
    }

    public void SetToRetreatState()
    {
        _stateMachine.ChangeState(_retreatStateState);
    }

    public void SetToMovementState()
    {
        _stateMachine.ChangeState(_movementStateState);
    }
    #endregion
}
