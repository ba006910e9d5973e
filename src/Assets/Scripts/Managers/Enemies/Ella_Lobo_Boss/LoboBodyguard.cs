/*
 * Drives one of the boss's bodyguards through its own state machine, which starts in formation and
 * takes orders to shoot, attack or charge. Most order methods switch state only from the
 * in-formation state, so an order that arrives during another action is dropped. Update runs the
 * current state, statuses, attack check and sprite flip only while the game is playing and the
 * bodyguard is neither immobilized nor dead. Damage can trigger a charge at the player at set
 * health losses. Death removes the bodyguard from its orchestrator unless IndirectKill is set.
 */
using UnityEngine;
using CalveDex.StateMachine;
using CalveDex.Managers;
using UnityEngine.Events;

public class LoboBodyguard : BatonThugEnemy
{
    public Transform Owner { get; set; }
    public LoboBodyguardOrchestrator Orchestrator { private get; set; }
    [field: SerializeField, Min(0)] public float MoveSpeedInFormation { get; private set; } = 5;
    [field: SerializeField, Min(0)] public float MoveSpeedBeforeShoulderAttack { get; private set; } = 4;
    /// <summary>
    /// These angles are in degrees, as the 180 and 360 in SetTargetAngle show.
    /// </summary>
    public float OriginalAngle { get; set; }
    public float TargetAngle { get; set; }
    public float CurrentAngle { get; set; }
    public float Distance { get; set; }
    public bool IndirectKill { get; set; }
    [field: SerializeField, Min(0)] public float DistanceToPlayerToShoulderAttack { get; private set; } = 0.3f;
    public bool FaceTowardsPlayer { get; set; }
    /// <summary>
    /// Counts the charges begun; each one raises the health loss needed for the next charge.
    /// </summary>
    private int ChargeAtPlayerCounter { get; set; }

    [Header("Lobo Bodyguard")]
    [SerializeField] private GunWeapon _gun;
    [SerializeField, Min(0)] private float _overriddenCooldown;
    [SerializeField, Range(0, 1)] private float _normalizedHealthThresholdToShoulderAttack = 0.25f;
    [SerializeField] private UnityEvent _onGunShot;
    [Header("VFX Dependencies")]
    [SerializeField] private GameObject _BashVFX;
    [SerializeField] Transform _bashFXSpawnPoint;

    private StateMachine _stateMachine;
    private LoboBodyguardInFormationState _inFormationState;
    private LoboBodyguardAttackState _attackState;
    private LoboBodyguardShootNormalState _shootNormalState;
    private LoboBodyguardShootRapidState _shootRapidState;
    private LoboBodyguardShootCeilingState _shootCeilingState;
    private LoboBodyguardChargeAtPlayerState _chargeAtPlayerState;
    private LoboBodyguardDeathState _deathState;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Each enable builds a new state machine and new states, and resets the charge count and
        // kill flag, so a re-enabled bodyguard starts fresh.
        InitStateMachine();

        _attacksIntervalCountdown = 0;
        FaceTowardsPlayer = true;
        ChargeAtPlayerCounter = 0;
        IndirectKill = false;

        // OnDisable removes this handler, so repeated enables do not stack handlers.
        TookDamageNoDeath += OnTookDamageNoDeath;
    }

    private void InitStateMachine()
    {
        _stateMachine = new StateMachine();

        _inFormationState = new LoboBodyguardInFormationState(this);
        _attackState = new LoboBodyguardAttackState(this);
        _shootNormalState = new LoboBodyguardShootNormalState(this);
        _shootRapidState = new LoboBodyguardShootRapidState(this);
        _shootCeilingState = new LoboBodyguardShootCeilingState(this);
        _chargeAtPlayerState = new LoboBodyguardChargeAtPlayerState(this);
        _deathState = new LoboBodyguardDeathState(this);

        _stateMachine.ChangeState(_inFormationState);
    }

    protected override void Update()
    {
        if (GameplayManager.Services.GameState == GameplayManager.GameplayState.GameOver)
        {
            // On game over the bodyguard is put back into formation once, and after that its state
            // is no longer updated.
            if (_stateMachine.CurrentlyRunningState != _inFormationState)
            {
                _stateMachine.ChangeState(_inFormationState);
            }
            return;
        }
        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
        {
            return;
        }

        if (_isImmobilized || _isDead)
        {
            return;
        }

        if (_currentDamageSFXTimer > 0)
        {
            _currentDamageSFXTimer -= Time.deltaTime;
        }

        // Base Update is not called; this method does its own SFX timer, state update and attack
        // check.
        _stateMachine.ExecuteStateUpdate();
        UpdateStatuses();

        if (CanAttack())
        {
            Attack();
        }

        UpdateSpriteRendererFlip();
    }

    protected override bool CanAttack()
    {
        // The countdown advances even when the result is false. No attack is allowed while dead or
        // while IsInvisible is set.
        _attacksIntervalCountdown += Time.deltaTime;

        if (_isDead)
        {
            return false;
        }

        if (GameplayManager.Services.IsInvisible)
        {
            return false;
        }

        if (_attacksIntervalCountdown < _overriddenCooldown)
        {
            return false;
        }

        return true;
    }

    public void ChangeStateToInFormation()
    {
        _stateMachine.ChangeState(_inFormationState);
    }

    public void ChangeStateToShootNormal()
    {
        // Ignored unless the bodyguard is in formation, so this order does not interrupt another
        // action.
        if (_stateMachine.CurrentlyRunningState is not LoboBodyguardInFormationState)
        {
            return;
        }
        _stateMachine.ChangeState(_shootNormalState);
    }

    public void FireGunNormal()
    {
        Vector2 bodyGuardPos = CenterPosition;
        Vector2 ellaLoboBossPos = Orchestrator.EllaLoboBoss.CenterPosition;
        // Aims along the direction from the boss to this bodyguard, so the shot goes outward, away
        // from the boss.
        Vector2 normalized = (bodyGuardPos - ellaLoboBossPos).normalized;

        _gun.SetAim(normalized);
        _gun.Fire(_data);
        _onGunShot.Invoke();
    }

    public void ChangeStateToShootRapid()
    {
        // Unlike the other orders, this one switches from any current state.
        _stateMachine.ChangeState(_shootRapidState);
    }

    public void ChangeStateToShootCeiling()
    {
        if (_stateMachine.CurrentlyRunningState is not LoboBodyguardInFormationState)
        {
            return;
        }
        _stateMachine.ChangeState(_shootCeilingState);
    }

    public void FireGunAtCeiling()
    {
        Orchestrator.EllaLoboBoss.StartCeilingAttack();
    }

    public void FireGunAtCeilingVfx()
    {
        _onGunShot.Invoke();
    }

    private void ChangeStateToChargeAtPlayer()
    {
        if (_stateMachine.CurrentlyRunningState is not LoboBodyguardInFormationState)
        {
            return;
        }
        // Counted only when the charge actually starts, so a refused charge is tried again on a
        // later hit.
        ChargeAtPlayerCounter++;
        _stateMachine.ChangeState(_chargeAtPlayerState);
    }

    public void PlayAttackAnimation()
    {
        ChangeStateToAttack();
    }

    public void ChangeStateToAttack(bool forceChangeState = false)
    {
        if (!forceChangeState && _stateMachine.CurrentlyRunningState is not LoboBodyguardInFormationState)
        {
            return;
        }

        _stateMachine.ChangeState(_attackState);
    }

    private void OnAnimationFinished()
    {
        // Passes the animation end to the current state; the cast throws if that state does not
        // implement IBossState.
        IBossState currentState = (IBossState)_stateMachine.CurrentlyRunningState;
        currentState.OnAnimationFinished();
    }

    public void SetTargetAngle(float value)
    {
        // Unwraps CurrentAngle by a full turn when the gap exceeds 180 degrees. For example,
        // current 350 and target 10 makes current -10, leaving a 20-degree gap instead of 340;
        // current 10 and target 350 makes current 370.
        if (Mathf.Abs(CurrentAngle - value) > 180)
        {
            if (CurrentAngle > value)
            {
                CurrentAngle -= 360;
            }
            else
            {
                CurrentAngle += 360;
            }
        }

        TargetAngle = value;
    }

    private void UpdateSpriteRendererFlip()
    {
        if (FaceTowardsPlayer)
        {
            // When facing the player, flipX is true if the player is to the right. Otherwise flipX
            // is true if the boss is to the left, which faces the bodyguard away from the boss.
            SpriteRenderer.flipX = PlayerRef.GetPlayerPosition().x > transform.position.x;
        }
        else
        {
            SpriteRenderer.flipX = Orchestrator.EllaLoboBoss.CenterPosition.x < transform.position.x;
        }
    }

    public float GetDistanceFromFormationCenter()
    {
        Vector2 formationCenter = Owner.position;
        float distanceToPlayer = ((Vector2)PlayerRef.GetPlayerPosition() - formationCenter).magnitude;
        // Caps the formation distance at the player's distance from the formation center: Distance
        // 3 with the player 2 away gives 2.
        return Mathf.Min(Distance, distanceToPlayer);
    }

    public IBossState GetCurrentState()
    {
        return (IBossState)_stateMachine.CurrentlyRunningState;
    }

    private void OnTookDamageNoDeath(float a)
    {
        // With a threshold of 0.25, the first charge needs more than 25% of health lost and the
        // second more than 50%. At 70 of 100 HP, (1 - 0.7) / 0.25 = 1.2, which exceeds 0 + 1.
        float normalized = HP / InitialHP;
        if ((1 - normalized) / _normalizedHealthThresholdToShoulderAttack > ChargeAtPlayerCounter + 1)
        {
            ChangeStateToChargeAtPlayer();
        }
    }

    public override void Die(bool directKill = true)
    {
        // When IndirectKill is set, removal from the orchestrator is skipped.
        if (!IndirectKill)
        {
            Orchestrator.RemoveAgent(this);
        }
        base.Die(directKill);
    }

    private void OnDisable()
    {
        TookDamageNoDeath -= OnTookDamageNoDeath;
    }

    public static Vector3 RotateDirection(Vector3 dir, float degrees)
    {
        // Rotates counterclockwise in the XY plane by the given degrees and keeps z: (1, 0, 0)
        // rotated by 90 gives (0, 1, 0), up to rounding.
        float angle = degrees * Mathf.Deg2Rad;
        float _sin = Mathf.Sin(angle);
        float _cos = Mathf.Cos(angle);

        float tx = dir.x;
        float ty = dir.y;
        dir.x = (_cos * tx) - (_sin * ty);
        dir.y = (_sin * tx) + (_cos * ty);

        return dir;
    }

    private void OnValidate()
    {
        // In the editor, fills an unassigned gun from a child object.
        if (_gun == null)
        {
            _gun = GetComponentInChildren<GunWeapon>();
        }
    }

    public void ShieldBashVFX()
    {
        Instantiate(_BashVFX, _bashFXSpawnPoint.position, Quaternion.identity);
    }
}
