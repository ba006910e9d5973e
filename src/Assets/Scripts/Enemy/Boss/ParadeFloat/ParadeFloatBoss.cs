/*
 * Runs a two-phase boss. OnEnable pauses wave spawning, installs the first-phase wave data,
 * records half the current HP as the phase threshold, creates the state machine, copies the base
 * movement speed and fire rate, and starts the boss music. Each Update, unless the boss is dead,
 * checks once whether HP has dropped below the threshold. The first time it does, speed and fire
 * rate are raised by percentages and the second-phase wave data replaces the first. The state
 * machine is then ticked.
 */
using CalveDex.Managers;
using UnityEngine;

public class ParadeFloatBoss : Enemy, IHaveBgmMusic
{
    [SerializeField] private Transform _weaponHitbox;
    [SerializeField] private float _weaponOffsetX;
    
    [SerializeField] private ShotgunWeapon _shotgun;
    [SerializeField] private float _fireOffsetX = 0.1f;
    [SerializeField] private float _fireOffsetY;
    [SerializeField] private float _initialFireRate = 3;
    /// <summary>
    /// Exposes the current rate, which already includes the second-phase increase once that phase
    /// starts.
    /// </summary>
    public float FireRate => _fireRate;

    [Header("Override Wave Settings")]
    [Min(0f), SerializeField] private EnemyWaveData _enemyWaveFirstPhase;
    [Min(0f), SerializeField] private EnemyWaveData _enemyWaveSecondPhase;

    // ParadeFloatBoss AI
    private CalveDex.StateMachine.StateMachine _stateMachine;
    private ParadeFloatMovementState _movementState;
    private ParadeFloatFiringState _firingState;
    private ParadeFloatReverseState _reverseState;

    // Variables
    private bool _hurtReaction;
    private bool _secondPhase;
    [Min(0f), Tooltip("In percent (%), determines how much faster the movement speed becomes after entering the 2nd phase")] 
    [SerializeField] private float _secondPhaseMoveSpeedIncrease = 25f;
    [Tooltip("In percent (%), determines how much faster the fire rate becomes after entering the 2nd phase")]
    [Min(0f), SerializeField] private float _secondPhaseFireRate = 50;
    /// <summary>
    /// Set in OnEnable from HP as it stands after base.OnEnable, for example HP 1000 gives a
    /// threshold of 500.
    /// </summary>
    private float _secondPhaseHPThreshold;
    private float _movementSpeed;    
    private float _fireRate;
    
    [Header("VFX Dependencies")]
    [SerializeField] private Transform vfxPivot;
    [SerializeField] private Transform _dashVFXSpawnPoint;
    [SerializeField] private GameObject _dashVFX;
    
    // Coroutines
    private Coroutine _updateTargetPositionRoutine;
    public string BgmMusicName => "Renfield - Shiver";
    
    protected override void OnEnable()
    {
        base.OnEnable();
        var enemyManager = EnemyManager.Services;
        enemyManager.ToggleSpawningForWave(false);
        enemyManager.OverrideEnemyWaveData(_enemyWaveFirstPhase);
        // Must come after base.OnEnable so it reads HP as the base class leaves it.
        _secondPhaseHPThreshold = HP * 0.5f;
        
        // Must run before the first Update, because Update calls ExecuteStateUpdate on this
        // machine.
        InitStateMachine();

        _movementSpeed = MovementSpeed;
        _fireRate = _initialFireRate;

        AudioManager.Services.TransitionToBGM(BgmMusicName, false);
    }

    private void Update()
    {
        if (_isDead)
            return;
        
        // Strict less-than, so reaching exactly half HP does not trigger the phase; _secondPhase
        // makes this block run once.
        if (!_secondPhase && HP <  _secondPhaseHPThreshold)
        {
            _secondPhase = true;
            // Percent to multiplier: 25 gives 1.25, so speed 4 becomes 5. Likewise 50 gives 1.5
            // for fire rate, so 3 becomes 4.5.
            _movementSpeed *= 1 + _secondPhaseMoveSpeedIncrease * 0.01f;
            _fireRate *= 1 + _secondPhaseFireRate * 0.01f;
            EnemyManager.Services.OverrideEnemyWaveData(_enemyWaveSecondPhase);
        }
        
        _stateMachine.ExecuteStateUpdate();
    }

    public void InitStateMachine()
    {
        _stateMachine = new CalveDex.StateMachine.StateMachine();
    }
}
