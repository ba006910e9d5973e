/*
 * Runs a two-phase boss that switches between five states: moving, firing, knocking, a coffee
 * pause and death. On enable it replaces the enemy wave data with the first-phase waves, builds
 * the state machine in the moving state, and starts a coroutine that moves the pathfinding target
 * every 0.1 seconds. Update checks once whether HP has fallen below half of its starting value,
 * and if so makes the boss faster and fire more often and switches to the second-phase waves; then
 * it runs the current state. The states call the public Switch methods to move between each other,
 * and animation events reach them through OnAnimationFinished, FireGun and OnKnockFinished.
 */
using DG.Tweening;
using CalveDex.Managers;
using CalveDex.StateMachine;
using Pathfinding;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Each state object holds a reference to this boss and reads and writes its speed, rigidbody,
/// animator and pathfinding fields directly.
/// </summary>
public class ChrisMarcosBoss : Enemy, IHaveBgmMusic
{
    [field: SerializeField] public Transform WeaponHitboxPivot { get; private set; }

    [field: SerializeField] public EnemyWeapon KnockWeapon { get; private set; }
    /// <summary>
    /// Each of these two wave data sets replaces the enemy manager's wave data: the first in
    /// OnEnable, the second when the boss enters its second phase.
    /// </summary>
    [Min(0), SerializeField, Header("Override Wave Settings")] private EnemyWaveData _enemyWaveFirstPhase;
    [Min(0), SerializeField] private EnemyWaveData _enemyWaveSecondPhase;

    [field: SerializeField, FormerlySerializedAs("_shotgun")] public ShotgunWeapon Shotgun { get; private set; }
    [field: SerializeField] public GunWeapon SlugGun { get; private set; }
    [field: SerializeField, FormerlySerializedAs("_fireOffsetY")] public float FireOffsetY { get; private set; } = 1f;
    [field: SerializeField, FormerlySerializedAs("_fireOffsetX")] public float FireOffsetX { get; private set; } = 0.1f;
    /// <summary>
    /// Read by the firing state: every Nth time it enters firing is a rapid-fire round. With the
    /// default 3, that is the 3rd, 6th and 9th time.
    /// </summary>
    [field: SerializeField, Min(0)] public int ShotsUntilRapidFirePhase { get; private set; } = 3;
    /// <summary>
    /// In a rapid-fire round, the number of shotgun blasts fired before the closing slug shot.
    /// </summary>
    [field: Min(0), SerializeField] public int RapidFirePhaseFireCount { get; private set; } = 3;

    /// <summary>
    /// Used as the number of seconds the movement state waits before it switches to firing.
    /// </summary>
    [SerializeField] private float _initialFireRate = 3;
    [Min(0), SerializeField, Tooltip("In percent (%), determines how much faster the movement speed becomes after entering the 2nd phase")] private float _secondPhaseMoveSpeedIncrease = 25;
    [Min(0), SerializeField, Tooltip("In percent (%), determines how much faster the fire rate becomes after entering the 2nd phase")] private float _secondPhaseFireRate = 50;

    [SerializeField, Header("VFX Dependencies")] private Transform _knockVfxSpawnPoint;
    [SerializeField] private GameObject _knockVfxPrefab;
    [SerializeField] private GameObject _InvunerabilityIndicatoVFX;

    private StateMachine _stateMachine;

    private ChrisMarcosMovementState _movementState;
    private ChrisMarcosFiringState _firingState;
    private ChrisMarcosKnockState _knockState;
    private ChrisMarcosCoffeeState _coffeeState;
    private ChrisMarcosDeathState _deathState;

    /// <summary>
    /// Returned by CanPlayHurtAnimation. The movement state turns it on, and the firing and knock
    /// states turn it off.
    /// </summary>
    private bool _hurtReaction;
    /// <summary>
    /// Chooses whether the target coroutine puts the target on the player or on the side opposite
    /// the player. The movement state also doubles the speed when it is set.
    /// </summary>
    private bool _isMovingTowards;

    private bool _secondPhase;
    /// <summary>
    /// Set once in OnEnable. When HP drops below it, the boss enters the second phase, and that
    /// happens only once.
    /// </summary>
    private float _secondPhaseHPThreshold;

    public float _movementSpeed;
    private float _fireRate;

    // This coroutine constantly updates the target position away from or towards the player.
    private Coroutine _updateTargetPositionRoutine;

    public float FireRate => _fireRate;

    public string BgmMusicName => "Renfield - Ruined Souls";

    protected override void OnEnable()
    {
        base.OnEnable();

        // Override Enemy Wave Data with given data.
        var enemyManager = EnemyManager.Services;
        // Spawning is turned off and the wave data is replaced before the boss starts to act.
        enemyManager.ToggleSpawningForWave(false);
        enemyManager.OverrideEnemyWaveData(_enemyWaveFirstPhase);

        // For example, a boss that enables with 800 HP enters phase two once its HP is below 400.
        _secondPhaseHPThreshold = HP * 0.5f;

        // Create ChrisMarco States
        InitStateMachine();
        // Must be set before the movement state's first Execute compares its timer against
        // FireRate.
        _fireRate = _initialFireRate;

        AudioManager.Services.TransitionToBGM(BgmMusicName, false);

        // Starts the repeating target update. DestinationSetter is then pointed at
        // TargetTransform, which that coroutine moves.
        SetTargetAwayFromPlayer();
        if (AIPath != null)
        {
            AIPath.maxSpeed = finalSpeed;
            DestinationSetter.target = TargetTransform;
        }
    }

    private void InitStateMachine()
    {
        _stateMachine = new StateMachine();

        _movementState = new ChrisMarcosMovementState(this);
        _firingState = new ChrisMarcosFiringState(this);
        _knockState = new ChrisMarcosKnockState(this);
        _coffeeState = new ChrisMarcosCoffeeState(this);
        _deathState = new ChrisMarcosDeathState(this);

        _stateMachine.ChangeState(_movementState);
    }

    protected override void Update()
    {
        // Once the boss is dead, the state machine is no longer run, so the death state's empty
        // Execute never matters.
        if (_isDead
            || GameplayManager.Services.GameState == GameplayManager.GameplayState.GameOver)
        {
            return;
        }

        // The flag makes this block run only once, on the first frame in which HP is under the
        // threshold.
        if (!_secondPhase && HP < _secondPhaseHPThreshold)
        {
            _secondPhase = true;
            // With the default 25, the speed becomes 1.25 times its old value. AIPath.maxSpeed
            // takes the new value the next time a state sets it on Enter or Exit.
            finalSpeed *= (1 + _secondPhaseMoveSpeedIncrease * 0.01f);
            // With the defaults, this is 3 / (50 × 0.1) = 0.6, so the delay between firing rounds
            // drops from 3 to 1.8 seconds.
            _fireRate *= (_initialFireRate / (_secondPhaseFireRate * 0.1f));
            EnemyManager.Services.OverrideEnemyWaveData(_enemyWaveSecondPhase);
        }

        _stateMachine.ExecuteStateUpdate();
    }

    public override void Die(bool directKill = true)
    {
        base.Die(directKill);

        // The base death logic runs first. Then the death state's Enter stops the rigidbody and
        // plays the retreat animation.
        _stateMachine.ChangeState(_deathState);
    }

    public void UpdateFlipSpriteX()
    {
        // Flips the sprite when the player is to the right of the boss.
        SpriteRenderer.flipX = PlayerRef.GetPlayerPosition().x > transform.position.x;
    }

    public void UpdateIsRunning()
    {
        Animator.SetBool("isRunning", true);
    }

    public void SwitchToMovementState()
    {
        _stateMachine.ChangeState(_movementState);
    }

    public void SwitchToFiringState()
    {
        _stateMachine.ChangeState(_firingState);
    }

    public void SwitchToKnockState()
    {
        _stateMachine.ChangeState(_knockState);
    }

    public void SwitchToCoffeeState()
    {
        _stateMachine.ChangeState(_coffeeState);
    }

    public void ToggleHurtReaction(bool value)
    {
        _hurtReaction = value;
    }

    public void SetIsMovingTowardsPlayer(bool value)
    {
        _isMovingTowards = value;
    }

    public bool IsMovingTowardsPlayer()
    {
        return _isMovingTowards;
    }

    protected override bool CanPlayHurtAnimation()
    {
        return _hurtReaction;
    }

    public void FireGun()
    {
        // The call is ignored outside the firing state, so a firing event that arrives after a
        // state change does nothing.
        if (_stateMachine.CurrentlyRunningState is ChrisMarcosFiringState)
        {
            _firingState.FireGun();
        }
    }

    public void DashTowardsPlayer()
    {
        if (_isDead)
        {
            return;
        }
        // The direction is normalized, so the dash speed depends only on finalSpeed. For example,
        // finalSpeed 2 gives a velocity of 16. The states' Execute methods then ease the velocity
        // back toward zero.
        Vector2 dirToPlayer = PlayerRef.GetPlayerPosition() - transform.position;
        dirToPlayer.Normalize();

        // Throw the boss forces
        Rigidbody2D.velocity = dirToPlayer * finalSpeed * 8;
    }

    // This method is performed by the animator event. Finished knock animation move to movement state.
    public void OnKnockFinished()
    {
        SwitchToMovementState();
    }

    public void ChargeVFX()
    {
        Instantiate(_knockVfxPrefab, _knockVfxSpawnPoint.position, Quaternion.identity);
    }

    public void ToggleInvunerabilityIndicator(bool toggle)
    {
        _InvunerabilityIndicatoVFX.SetActive(toggle);
    }


    /// <summary>
    /// Stops any earlier routine before starting a new one, so only one target coroutine runs at a
    /// time.
    /// </summary>
    public void SetTargetAwayFromPlayer()
    {
        if (_updateTargetPositionRoutine != null)
        {
            StopCoroutine(_updateTargetPositionRoutine);
        }

        _updateTargetPositionRoutine = StartCoroutine(Co_SetTargetAwayFromPlayer());
    }

    private IEnumerator Co_SetTargetAwayFromPlayer()
    {
        while (true)
        {
            // The target is moved only when pathfinding is on and an active A* graph exists.
            // Otherwise the loop just waits.
            if (_usePathfinding)
            {
                if (AstarPath.active != null && AstarPath.active?.gameObject != null)
                {
                    Vector3 dirFromPlayerToEnemy = transform.position - PlayerRef.GetPlayerPosition();

                    Vector3 targetPos;
                    if (!_isMovingTowards)
                    {
                        // Mirrors the player through the boss. With the boss at (2,0) and the
                        // player at (0,0), the target is (4,0).
                        targetPos = transform.position + dirFromPlayerToEnemy;
                    }
                    else
                    {
                        // This works out to the player's own position. In the same example, the
                        // target is (0,0).
                        targetPos = transform.position - dirFromPlayerToEnemy;
                    }

                    TargetTransform.position = targetPos;
                    DestinationSetter.target = TargetTransform;
                }
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Every state implements IBossState, so the cast holds for any state the machine is in.
    /// </summary>
    public void OnAnimationFinished()
    {
        ((IBossState)_stateMachine.CurrentlyRunningState).OnAnimationFinished();
    }

    public void OnDeathRunAnimationStart()
    {
        // This local variable hides the component's transform, so the tween moves only the
        // sprite's object and not the boss root.
        Transform transform = SpriteRenderer.gameObject.transform;
        Vector3 originalPos = CenterPosition;

        // Check for walls
        int wallLayerMask = LayerMask.GetMask("Environment") | LayerMask.GetMask("Gate");
        // Casts 3 units to the right against the Environment and Gate layers, the same distance
        // the sprite is about to move.
        RaycastHit2D hit = Physics2D.Raycast(originalPos, Vector2.right, 3, wallLayerMask);
        if (hit.collider != null)
        {
            // If a wall blocks the right side, the sprite runs 3 units left, facing left, over 1.1
            // seconds in late update. Otherwise it runs right, facing right.
            var targetPos = originalPos - new Vector3(3, 0, 0);
            SpriteRenderer.flipX = false;
            transform.DOMove(targetPos, 1.1f).SetUpdate(UpdateType.Late);
        }
        else
        {
            var targetPos = originalPos + new Vector3(3, 0, 0);
            SpriteRenderer.flipX = true;
            transform.DOMove(targetPos, 1.1f).SetUpdate(UpdateType.Late);
        }
    }
}
