/*
 * A boss that fights alongside bodyguards managed by a LoboBodyguardOrchestrator. A state machine
 * moves her between laugh, idle, movement, retreat, retreat-with-bodyguards and death, and Update
 * runs the current state every frame. While bodyguards are spawned she takes less damage. As they
 * are removed, she retreats once when the fraction left drops to each of two thresholds, and the
 * reduction is lifted when none remain. She also has a chandelier attack that drops projectiles on
 * the player's position, and a pathfinding target that she moves toward the corner farthest from
 * the player.
 */
using System.Collections;
using System.Linq;
using CalveDex.Managers;
using CalveDex.StateMachine;
using MoreLinq;
using Pathfinding;
using static RoomSegments;
using UnityEngine;

/**
 * The Ella Lobo Boss is the boss that has a Bodyguard lobo orchestrator.
 */
public class EllaLoboBoss : Enemy, IHaveBgmMusic
{
    [field: Header("Music Settings")]
    [field: SerializeField] public string BgmMusicName {get; private set;} = "Renfield - Ruined Souls";
    
    [field: Tooltip("Determines how many enemies should spawn from laugh state")]
    [field: Header("Boss Settings")]
    [field: SerializeField] [field: Min(1)] public int LaughSpawnAmount { get; private set; }
    [SerializeField] [Min(0)] float _chandelierExplosionDamage = 20;
    [field: SerializeField] [field: Min(0)] public float LaughSpawnRadius { get; private set; }
    /// <summary>
    /// Compared in seconds against the laugh buffer time that Update accumulates every frame.
    /// </summary>
    [field: SerializeField] [field: Min(0)] public int LaughStateBufferTime { get; private set; }
    /// <summary>
    /// Number of chandeliers dropped per ceiling attack, one every interval seconds.
    /// </summary>
    [SerializeField] [Min(0)] int _chandelierAttackProjectileCount = 3;
    [SerializeField] [Min(0)] float _chandelierAttackIntervalDuration = 2;
    [Header("Asset Dependencies")]
    [SerializeField] GameObject _chandelierImpactAreaIndicatorPrefab;
    [SerializeField] BossGrenadeProjectile _chandelierProjectilePrefab;
    [SerializeField] BossGrenadeExplosion _chandelierExplosionPrefab;
    [Header("Local Dependencies")]
    [SerializeField] LoboBodyguardOrchestrator _orchestrator;
    StateMachine _stateMachine;

    EllaLoboIdleState _idleState;
    EllaLoboLaughState _laughState;
    EllaLoboMovementState _movementState;
    EllaLoboRetreatState _retreatState;
    EllaLoboRetreatWithBodyguardsState _retreatWithBodyguardsState;
    EllaLoboDeathState _deathState;
    Coroutine _updateTargetPositionRoutine;
    bool _isReducingDamageFromBodyguards;
    float _currentLaughBufferTime;
    public bool IsRetreating { get; set; }
    /// <summary>
    /// Example: with 4 bodyguards spawned, 3 left (0.75) triggers the first retreat and 1 left
    /// (0.25) triggers the second.
    /// </summary>
    [Range(0, 1)] [SerializeField] float _normalizedBodyguardsLeftToRunAway1 = 0.75f;
    [Range(0, 1)] [SerializeField] float _normalizedBodyguardsLeftToRunAway2 = 0.25f;
    /// <summary>
    /// These flags stop each threshold from firing twice. The laugh state clears them both on
    /// entry.
    /// </summary>
    public bool IsRunAwayForThisSetOfBodyguards1 { get; set; }
    public bool IsRunAwayForThisSetOfBodyguards2 { get; set; }
    [Range(0, 1)]
    [SerializeField] public float _damageReductionWithBodyguards = 0.5f;
    bool _playingAngryReaction;
    bool _hurtReaction;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Wave spawning is switched off here and isn't turned back on by anything in this class.
        EnemyManager.Services.ToggleSpawningForWave(false); // The teaser for the Boss needs to not have wave spawning interfering with its spawns.

        // The state machine is built before the orchestrator events are subscribed, so the
        // handlers always find a valid machine.
        InitStateMachine();
        _isReducingDamageFromBodyguards = false;
        useHurtAnimCooldown = true;
        // Detaching the target means it stays put in world space instead of moving along with the
        // boss.
        TargetTransform.parent = null;
        
        DestinationSetter.target = TargetTransform;
        var mask = LevelManager.Services.CurrentRoom.GetBossGraphMask();
        // Without a boss graph mask the seeker keeps its existing mask.
        if (mask != null) Seeker.graphMask = mask.Value;

        _orchestrator.BodyguardSpawningFinished += OnBodyguardSpawningFinished;
        _orchestrator.BodyguardRemovalFinished += OnBodyguardRemovalFinished;

        AudioManager.Services.TransitionToBGM(BgmMusicName, false);
    }
    
    protected override void Update()
    {
        // A dead boss does nothing. On game over she is forced into idle once and then stays
        // there, and the laugh timer stops advancing.
        if (_isDead || GameplayManager.Services.GameState == GameplayManager.GameplayState.GameOver)
        {
            if (_isDead) return;
            
            if (_stateMachine.CurrentlyRunningState != _idleState)
            {
                _stateMachine.ChangeState(_idleState);
            }
            
            return;
        }

        // The laugh buffer runs in every state. Idle and movement check it, and leaving the laugh
        // state resets it.
        _currentLaughBufferTime += Time.deltaTime;
        _stateMachine.ExecuteStateUpdate();
    }

    public override void Die(bool directKill = true)
    {
        // The base death handling runs before the death state's entry sets the death trigger.
        base.Die(directKill);
        _stateMachine.ChangeState(_deathState);
    }

    /// <summary>
    /// Each OnEnable builds fresh state objects, and the boss always begins in the laugh state.
    /// </summary>
    void InitStateMachine()
    {
        _stateMachine = new StateMachine();
        
        _idleState = new EllaLoboIdleState(this);
        _laughState = new EllaLoboLaughState(this);
        _movementState = new EllaLoboMovementState(this);
        _retreatState = new EllaLoboRetreatState(this);
        _retreatWithBodyguardsState = new EllaLoboRetreatWithBodyguardsState(this);
        _deathState = new EllaLoboDeathState(this);
        
        _stateMachine.ChangeState(_laughState);
    }

    /// <summary>
    /// flipX is true when the player is to her right. LookAway uses the opposite comparison.
    /// </summary>
    public void UpdateFlipSpriteX_LookAt() => SpriteRenderer.flipX = PlayerRef.GetPlayerPosition().x > transform.position.x;
    public void UpdateFlipSpriteX_LookAtTargetTransform() => SpriteRenderer.flipX = TargetTransform.position.x > transform.position.x;
    public void UpdateFlipSpriteX_LookAway() => SpriteRenderer.flipX = PlayerRef.GetPlayerPosition().x < transform.position.x;
    public void UpdateIsRunning(bool value) => Animator.SetBool("isRunning", value);
    public void NotifyBodyguardsToRapidFire() => _orchestrator.StartShootRapid();

    public void SwitchToIdleState() => _stateMachine.ChangeState(_idleState);
    public void SwitchToMovementState() => _stateMachine.ChangeState(_movementState);
    public void SwitchToRetreatState() => _stateMachine.ChangeState(_retreatState);
    public void SwitchToLaughState() => _stateMachine.ChangeState(_laughState);

    public void ToggleHurtReaction(bool value) => _hurtReaction = value;
    /// <summary>
    /// The hurt animation needs both the local toggle and the base class cooldown checks to pass.
    /// </summary>
    protected override bool CanPlayHurtAnimation() => _hurtReaction && base.CanPlayHurtAnimation();

    public void SpawnBodyguards()
    {
        _orchestrator.HandleSpawnBodyguards(LaughSpawnAmount, LaughSpawnRadius);
        // The orchestrator's ceiling-shooting behaviour starts right after the spawn request.
        _orchestrator.StartShootAtCeiling();
    }

    public void DespawnBodyguards() => _orchestrator.HandleDespawnBodyguards();

    void OnBodyguardSpawningFinished()
    {
        // The flag keeps repeated spawn events from stacking the reduction. Example: with 0.5,
        // TakeDamageAdditionalPercent drops by 0.5 only once.
        if (_isReducingDamageFromBodyguards == false)
        {
            _isReducingDamageFromBodyguards = true;
            TakeDamageAdditionalPercent -= _damageReductionWithBodyguards; // take less damage than normal
        }
    }
    
    void OnBodyguardRemovalFinished()
    {
        var newCurrentBodyguardCount = _orchestrator.ActiveBodyguards.Count;
        // The retreat check runs on the updated count before any damage restore, and it ignores a
        // count of zero.
        TrySwitchToRetreatWithBodyguardsState(newCurrentBodyguardCount);
        
        // The reduction is restored only when the last bodyguard is gone and only if it was
        // applied.
        if (_isReducingDamageFromBodyguards == true && newCurrentBodyguardCount == 0)
        {
            _isReducingDamageFromBodyguards = false;
            TakeDamageAdditionalPercent += _damageReductionWithBodyguards; // take more damage
        }
    }

    public int GetActiveBodyGuardCount() => _orchestrator.ActiveBodyguards.Count;

    void TrySwitchToRetreatWithBodyguardsState(int currentCount)
    {
        if (_isDead) return;
        if (IsRetreating) return; // already running / retreating
        // When the last bodyguard is removed no retreat is triggered, so that case falls to the
        // other states' own checks.
        if (currentCount == 0) return;

        var normalizedBodyguardsLeft = (float)currentCount / LaughSpawnAmount;
        
        // The second threshold is checked only after the first has fired, and in a separate
        // removal. If 4 bodyguards drop to 1 at once, only the first retreat happens.
        if (!IsRunAwayForThisSetOfBodyguards1)
        {
            if (normalizedBodyguardsLeft <= _normalizedBodyguardsLeftToRunAway1)
            {
                SwitchToRetreatWithBodyguardsState();
                IsRunAwayForThisSetOfBodyguards1 = true;
            }
        }
        else if (!IsRunAwayForThisSetOfBodyguards2 && normalizedBodyguardsLeft <= _normalizedBodyguardsLeftToRunAway2)
        {
            SwitchToRetreatWithBodyguardsState();
            IsRunAwayForThisSetOfBodyguards2 = true;
        }
    }

    void SwitchToRetreatWithBodyguardsState()
    {
        _stateMachine.ChangeState(_retreatWithBodyguardsState);
    }

    public void StartCeilingAttack()
    {
        StartCoroutine(Co_CeilingAttack());
    }

    IEnumerator Co_CeilingAttack()
    {
        for (var i = 0; i < _chandelierAttackProjectileCount; i++)
        {
            // The player's position is read again for every drop, so each chandelier targets where
            // the player is at that moment.
            var targetPos = PlayerRef.GetPlayerPosition();
            var chandelierSpawnPos = targetPos + new Vector3(0, 10); // off screen vertical distance

            var chandelierImpactAreaIndicatorInstance = Instantiate(
                _chandelierImpactAreaIndicatorPrefab, targetPos, Quaternion.identity
            );
            // The projectile starts 10 units above the target. It gets the indicator and the
            // landing point, and calls back when its drop animation finishes.
            Instantiate(_chandelierProjectilePrefab, chandelierSpawnPos, Quaternion.identity)
                .Initialize(
                    chandelierImpactAreaIndicatorInstance, in targetPos,
                    OnChandelierDropAnimationFinished
                );
            
            // The wait also runs after the last drop, so the coroutine ends one interval after the
            // final chandelier.
            yield return new WaitForSeconds(_chandelierAttackIntervalDuration);
        }
    }

    void OnChandelierDropAnimationFinished(BossGrenadeProjectile projectile)
    {
        // The explosion takes its position from the projectile, is credited to this boss and deals
        // the configured damage. Both the projectile and its indicator are then destroyed.
        Instantiate(
                _chandelierExplosionPrefab, projectile.transform.position, Quaternion.identity)
            .Explode(this, _chandelierExplosionDamage);
        Destroy(projectile.gameObject);
        Destroy(projectile.AreaIndicatorGameObject);
    }

    public void SetTargetAwayFromPlayer()
    {
        // With pathfinding off or no active A* graph, the target is left where it is.
        if (_usePathfinding == false
            || AstarPath.active == null
            || AstarPath.active.gameObject == null) return;
        
        var waypoints = LevelManager.Services.CurrentRoom.GetBossWaypoints(WaypointCategory.FourCorners);
        var playerPos = (Vector2)PlayerRef.GetPlayerPosition();
        // MoreLinq's MaxBy returns every corner tied for the greatest squared distance from the
        // player, and First picks one of them.
        var destinationWaypoint = waypoints
            .MaxBy(w => ((Vector2)w.position - playerPos).sqrMagnitude)
            .First();

        var nnConstraint = new NNConstraint();
        nnConstraint.graphMask = Seeker.graphMask;
        // The corner is snapped to the nearest graph node allowed by the seeker's mask, so the
        // target is reachable on the boss graph.
        var nearest = AstarPath.active.GetNearest(destinationWaypoint.position, nnConstraint);

        TargetTransform.position = nearest.position;
        DestinationSetter.target = TargetTransform;
    }
    
    public void SetTargetToBossPosition()
    {
        TargetTransform.position = LevelManager.Services.CurrentRoom.BossPos.position;
    }

    public bool HasBodyguards() => _orchestrator.ActiveBodyguards.Count > 0;

    public bool IsCloseToTargetPosition()
    {
        // The check is 2D only, so z is ignored. The 0.05-unit tolerance decides when the movement
        // state picks a new corner.
        return ((Vector2)(TargetTransform.position - transform.position)).magnitude < 0.05f;
    }

    public void RestartLaughBufferTimer() => _currentLaughBufferTime = 0;
    public bool LaughBufferTimerElapsed() => _currentLaughBufferTime >= LaughStateBufferTime;

    public void TryPlayAngryAnimation()
    {
        // Repeated triggers are ignored until FinishedAngryAnimation clears the flag, and the hurt
        // reaction stays off while the angry animation plays.
        if (_playingAngryReaction) return;
        Animator.SetTrigger("EllaLoboAngry");
        _playingAngryReaction = true;
        _hurtReaction = false;
    }
    
    public void FinishedAngryAnimation()
    {
        _playingAngryReaction = false;
        _hurtReaction = true;
    }
    
    /// <summary>
    /// Forwards animation-end notifications to whichever state is running. That state must
    /// implement IBossState.
    /// </summary>
    public void OnAnimationFinished()
    {
        ((IBossState)_stateMachine.CurrentlyRunningState).OnAnimationFinished();
    }

    void OnDisable()
    {
        // These unsubscribes mirror the subscriptions in OnEnable, so re-enabling the boss does
        // not register the handlers twice.
        _orchestrator.BodyguardSpawningFinished -= OnBodyguardSpawningFinished;
        _orchestrator.BodyguardRemovalFinished -= OnBodyguardRemovalFinished;
    }
    
    void OnValidate()
    {
        // In the editor, fills in the orchestrator from the same GameObject if it was left unset.
        if (_orchestrator == null) _orchestrator = GetComponent<LoboBodyguardOrchestrator>();
    }
}
