/*
 * Drives the Van Helsing boss. It holds the tuning values its states read and builds a state
 * machine of corner shot, enflamed, bottle throw, random potion, vanish and death states. It also
 * forwards animation and throw events to whichever state is running. OnEnable stops wave spawning,
 * finds the room corners, starts the machine in the corner-shot state and subscribes to damage
 * events. Update ticks the machine unless the boss is dead or the game is over. Damage taken
 * without dying builds up toward the vanish threshold, and the speed buff flag scales movement,
 * dash time and cooldowns through the TryGet helpers.
 */
using CalveDex.Managers;
using CalveDex.StateMachine;
using CalveDex.Weapons;
using Pathfinding;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class VanHelsingBoss : Enemy, IHaveBgmMusic
{
    /// <summary>
    /// The order matters: the corner-shot state moves to the next corner by adding 1 modulo 4. Its
    /// dash route is therefore SouthWest, NorthEast, NorthWest, SouthEast, and back.
    /// </summary>
    public enum RoomCorner
    {
        SouthWest,
        NorthEast,
        NorthWest,
        SouthEast,
    }

    [field: Tooltip("Determines how many shots Van Helsing has to fire in the corner until switching to the next state")]
    [field: SerializeField] public int CornerShotCount { get; private set; } = 8;
    [field: Tooltip("Determines how long it takes for Van Helsing to dash and reach their target corner")]
    [field: SerializeField] public float CornerDashTime { get; private set; } = 2f;
    [field: Tooltip("Determines how long it takes for Van Helsing to dash and reach their target corner for the bottle throw attack")]
    [field: SerializeField] public float CornerDashForBottleThrowTime { get; private set; } = 1f;
    [field: Header("Boss Settings")]
    [field: Tooltip("The weapon to be used for Van Helsing's Corner Shot state")]
    [field: SerializeField] public GunWeapon BoltGun { get; private set; }
    [field: Tooltip("Determines how the dash to their target corner looks (or how the position is lerped)")]
    [field: SerializeField] public AnimationCurve CornerDashAnimationCurve { get; private set; }
    [field: Tooltip("Prefab for the flame that gets left on the floor while Van Helsing is in his Enflamed state")]
    [field: SerializeField] public GameObject FlamePrefab { get; private set; }
    [field: Tooltip("Determines how long Van Helsing will be in Enflamed state until switching to another state")]
    [field: SerializeField] public float EnflamedDuration { get; private set; } = 20;
    [field: Tooltip("Determines force multiplier to apply when calculating lunge force towards player")]
    [field: Min(0)]
    [field: SerializeField] public float LungeDistanceToPlayerForceMultiplier { get; private set; } = 4f;
    [field: Tooltip("Determines deceleration value for Dracula when not moving")]
    [field: SerializeField] [field: Min(0)] public float StoppingDeceleration { get; private set; } = 0.5f;
    [field: Tooltip("Determines how far Van Helsing has to be away from last flame spawn position before spawning another")]
    [field: SerializeField] public float EnflamedSpawnFireDistanceThreshold { get; private set; } = 20;
    [field: Tooltip("Prefab for the holy water bottle that gets thrown by Van Helsing during his Bottle Throw state")]
    [field: SerializeField] public VanHelsingHolyWaterProjectile HolyWaterBottlePrefab { get; private set; }
    [field: Tooltip("Determines how many bottles of Holy Water Van Helsing will throw until switching to another state")]
    [field: SerializeField] public int BottleThrowCount { get; private set; } = 10;
    [field: Tooltip("Determines how long it takes before Van Helsing can throw the next bottle")]
    [field: SerializeField] public float BottleThrowBufferTime { get; private set; } = 0.5f;
    [field: Tooltip("Determines the max amount of distance away from the target position the bottle can land from")]
    [field: SerializeField] public float BottleThrowMaxRadiusOffset { get; private set; } = 1.0f;
    [field: Tooltip("Determines the amount of percent Van Helsing heals for when taking the healing potion")]
    [field: SerializeField] [field: Range(0, 1)] public float HealPercentage { get; private set; } = 0.25f;
    [field: Tooltip("Determines how long Van Helsing vanishes for until reappearing again")]
    [field: SerializeField] [field: Min(0)] public float VanishTime { get; private set; } = 1f;
    [field: Tooltip("Determines how much damage Van Helsing has to take before going into vanish state")]
    [field: SerializeField] [field: Range(0, 1)] public float VanishDamageTakenPercentThreshold { get; private set; } = 0.2f;
    [field: Tooltip("Determines the movement speed multiplier Van Helsing gets when using the buff effect")]
    [field: SerializeField] [field: Min(0)] public float MovementSpeedBuff { get; private set; } = 1.25f;
    [field: Tooltip("Determines the dash time reduction multiplier Van Helsing gets when using the buff effect")]
    [field: SerializeField] [field: Min(0)] public float DashTimeReductionBuff { get; private set; } = 0.75f;
    [field: Tooltip("Determines the cooldown reduction multiplier Van Helsing gets when using the buff effect")]
    [field: SerializeField] [field: Min(0)] public float CooldownReductionBuff { get; private set; } = 0.75f;
    
    [Header("VFX Dependencies")]
    [SerializeField] private Transform SlashVFXSpawnPoint;
    [SerializeField] private Transform BiteVFXSpawnPoint;
    [SerializeField] private ParticleSystem SmokeBombVFX;
    [SerializeField] private ParticleSystem HealPotionVFX;
    [FormerlySerializedAs("MistVFX")]
    [SerializeField] private ParticleSystem DashStepVFX;
    [SerializeField] private GameObject SpeedBuffVFX;
    [SerializeField] private GameObject FlameAuraVFX;
    [SerializeField] private ParticleSystem FlamePotionVFX;
    [SerializeField] public ParticleSystem EnflamedStartVFX;
    [SerializeField] private GameObject StealWeaponVFX;

    [field: Header("Music Settings")]
    [field: SerializeField] public string BgmMusicName { get; private set; } = "Renfield - Ruined Souls";
    
    // References to nearby object for easy access
    public Transform RoomCenterTransform { get; private set; }
    public Transform RoomSouthWestCornerTransform { get; private set; }
    public Transform RoomNorthEastCornerTransform { get; private set; }
    public Transform RoomNorthWestCornerTransform { get; private set; }
    public Transform RoomSouthEastCornerTransform { get; private set; }

    public RoomCorner TargetRoomCorner { get; private set; }

    /// <summary>
    /// While this is true, damage still accumulates in TryToSwitchToVanishState but never triggers
    /// the switch.
    /// </summary>
    public bool ImmuneToVanishSwitch { get; set; }
    
    // These control how much damage Van Helsing has to take to switch into his vanish state
    private float _damageAccumulatedForVanish;
    /// <summary>
    /// This is a strict comparison against a fraction of InitialHP. With InitialHP 1000 and a
    /// threshold of 0.2, the switch needs more than 200 accumulated damage, so exactly 200 is not
    /// enough.
    /// </summary>
    public bool AccumulatedDamagePassedVanishThreshold => _damageAccumulatedForVanish > InitialHP * VanishDamageTakenPercentThreshold;
    
    // Misc
    private StateMachine _stateMachine;
    private VanHelsingCornerShotState _cornerShotState;
    private VanHelsingEnflamedState _enflamedState;
    private VanHelsingBottleThrowState _bottleThrowState;
    private VanHelsingRandomPotionState _randomPotionState;
    private VanHelsingVanishState _vanishState;
    private VanHelsingDeathState _deathState;
    
    /// <summary>
    /// Starts false, so no hurt animation plays until a state turns it on. It is combined with the
    /// base class check in CanPlayHurtAnimation.
    /// </summary>
    private bool _hurtReaction;
    /// <summary>
    /// Set when the vanish state begins and read once by EnteredFromVanishState. This lets the
    /// state entered afterwards resume its progress instead of restarting.
    /// </summary>
    private bool _inVanishState;
    
    // Buffs
    public bool HasSpeedBuff { get; set; }
    private Weapon _stolenWeapon;

    protected override void OnEnable()
    { 
        base.OnEnable();
        EnemyManager.Services.ToggleSpawningForWave(false);
        useHurtAnimCooldown = true;
        // Positions must be set before the state machine starts, because the corner-shot state's
        // Enter calls SetRoomCorner, which reads the corner transforms.
        InitPositions();
        InitStateMachine();
        AudioManager.Services.TransitionToBGM(BgmMusicName);
        // Detaching the target keeps it fixed at a corner's world position while the boss moves.
        // As a child, it would move along with the boss.
        TargetTransform.parent = null;
        // Every damage event that doesn't kill the boss feeds the vanish accumulator. OnDisable
        // removes the handler so that re-enabling doesn't subscribe it twice.
        TookDamageNoDeath += TryToSwitchToVanishState;
        // Pathfinding is switched off because the states shown here move the boss by setting its
        // transform or velocity directly.
        if (AIPath != null) IsPathfinding = false;
    }

    protected override void OnDisable()
    {
        TookDamageNoDeath -= TryToSwitchToVanishState;
        base.OnDisable();
    }

    private void Update()
    {
        if (_isDead || GameplayManager.Services.GameState == GameplayManager.GameplayState.GameOver)
        {
            return;
        }
        _stateMachine.ExecuteStateUpdate();
    }
    
    public override void Die(bool directKill = true)
    {
        // The base death logic runs first, then the machine is forced into the death state,
        // whatever state was running.
        base.Die(directKill);
        
        _stateMachine.ChangeState(_deathState);
    }

    /// <summary>
    /// Each TryGet helper returns 1 without the buff, so multiplying by it changes nothing. With
    /// the buff, a 2 s corner dash becomes 2 × 0.75 = 1.5 s, and lunge speed is multiplied by 1.25.
    /// </summary>
    public float TryGetMovementSpeedBuff()
    {
        if (!HasSpeedBuff) return 1;
        return MovementSpeedBuff;
    }
    
    public float TryGetDashTimeReductionBuff()
    {
        if (!HasSpeedBuff) return 1;
        return DashTimeReductionBuff;
    }
    
    public float TryGetCooldownReductionBuff()
    {
        if (!HasSpeedBuff) return 1;
        return CooldownReductionBuff;
    }
    
    public void InitStateMachine()
    {
        _stateMachine = new StateMachine();
        _cornerShotState = new VanHelsingCornerShotState(this);
        _enflamedState = new VanHelsingEnflamedState(this);
        _bottleThrowState = new VanHelsingBottleThrowState(this);
        _randomPotionState = new VanHelsingRandomPotionState(this);
        _vanishState = new VanHelsingVanishState(this);
        _deathState = new VanHelsingDeathState(this);
        _stateMachine.ChangeState(_cornerShotState);
    }
    
    public void SwitchToCornerShotState()
    {
        _stateMachine.ChangeState(_cornerShotState);
    }
    
    public void SwitchToEnflamedState()
    {
        _stateMachine.ChangeState(_enflamedState);
    }
    
    public void SwitchToBottleThrowState()
    {
        _stateMachine.ChangeState(_bottleThrowState);
    }
    
    public void SwitchToRandomPotionState()
    {
        _stateMachine.ChangeState(_randomPotionState);
    }
    
    public void SwitchToVanishState()
    {
        // Animator playback is stopped before the state change. The accumulator is reset so the
        // next vanish needs a fresh threshold's worth of damage.
        Animator.StopPlayback();
        _stateMachine.ChangeState(_vanishState);
        _inVanishState = true;
        _damageAccumulatedForVanish = 0;
    }
    
    public void SwitchToPreviousState()
    {
        _stateMachine.SwitchToPreviousState();
    }
    
    public void UpdateFlipSpriteX_LookAtPlayer()
    {
        // flipX is true exactly when the player is to the right of the boss.
        // UpdateFlipSpriteX_LookAway uses the opposite comparison.
        SpriteRenderer.flipX = PlayerRef.GetPlayerPosition().x > transform.position.x;
    }
    
    public void UpdateFlipSpriteX_LookAtTargetTransform()
    {
        SpriteRenderer.flipX = TargetTransform.position.x > transform.position.x;
    }

    public void UpdateFlipSpriteX_LookAway()
    {
        SpriteRenderer.flipX = PlayerRef.GetPlayerPosition().x < transform.position.x;
    }
    
    /// <summary>
    /// Also sets IsMovingLeft to the inverse of the flip value, keeping the two in step.
    /// </summary>
    public void UpdateFlipSpriteX(bool value)
    {
        SpriteRenderer.flipX = value;
        IsMovingLeft = !value;
    }

    public void UpdateIsRunning(bool value)
    {
        Animator.SetBool("isRunning", value);
    }

    public void ToggleHurtReaction(bool value)
    {
        _hurtReaction = value;
    }

    protected override bool CanPlayHurtAnimation()
    {
        return _hurtReaction && base.CanPlayHurtAnimation();
    }

    public void OnAnimationFinished()
    {
        // The cast relies on every state that InitStateMachine creates implementing IBossState.
        var state = (IBossState)_stateMachine.CurrentlyRunningState;
        state.OnAnimationFinished();
    }

    public void InitPositions()
    {
        var roomSegment = LevelManager.Services.CurrentRoom;
        // With no current room, the method returns early and the centre and corner transforms stay
        // unassigned.
        if (roomSegment == null)
        {
            return;
        }
        bool isEndLess = LevelManager.Services.EndlessMode;
        List<Transform> waypoints = roomSegment.GetBossWaypoints(RoomSegments.WaypointCategory.FourCorners);
        // Each waypoint is moved onto the boss's z, so corner lerps and distances stay in the
        // boss's plane.
        foreach (var waypoint in waypoints)
        {
            Vector3 wayPointPos = waypoint.position;
            wayPointPos.z = transform.position.z;
            waypoint.position = wayPointPos;
        }
        
        // In normal mode the waypoint list holds the centre at index 0 and the corners at 1–4. In
        // endless mode the room's BossPos is the centre and the corners shift down to 0–3. For
        // example, SouthWest is waypoints[1] normally and waypoints[0] in endless mode.
        RoomCenterTransform = isEndLess ? roomSegment.BossPos : waypoints[0];
        var endlessMode = isEndLess ? 1 : 0;
        RoomSouthWestCornerTransform = waypoints[1 - endlessMode];
        RoomNorthEastCornerTransform = waypoints[2 - endlessMode];
        RoomNorthWestCornerTransform = waypoints[3 - endlessMode];
        RoomSouthEastCornerTransform = waypoints[4 - endlessMode];
    }

    public void SetRoomCorner(RoomCorner newTargetCorner)
    {
        // Only the position of the shared TargetTransform moves. The corner transform itself is
        // left untouched.
        TargetRoomCorner = newTargetCorner;
        var cornerTransform = GetRoomCornerTransform(TargetRoomCorner);
        TargetTransform.position = cornerTransform.position;
    }

    public Transform GetRoomCornerTransform(RoomCorner targetCorner)
    {
        Transform cornerTransform;
        switch (targetCorner)
        {
            case RoomCorner.SouthWest:
                cornerTransform = RoomSouthWestCornerTransform;
                break;
            case RoomCorner.NorthEast:
                cornerTransform = RoomNorthEastCornerTransform;
                break;
            case RoomCorner.NorthWest:
                cornerTransform = RoomNorthWestCornerTransform;
                break;
            // The default branch covers SouthEast and any value outside the four named corners.
            default:
                cornerTransform = RoomSouthEastCornerTransform;
                break;
        }

        return cornerTransform;
    }

    public bool EnteredFromVanishState()
    {
        // This read consumes the flag: the first call after a vanish returns true and clears it,
        // and later calls return false.
        if (!_inVanishState) return false;
        _inVanishState = false;
        return true;
    }
    
    public void TryToSwitchToVanishState(float damage)
    {
        // Damage is added before the checks, so it keeps building up even while the boss is
        // immune. Once immunity ends, the next hit that leaves the total over the threshold
        // triggers the vanish.
        _damageAccumulatedForVanish += damage;
        
        if (!AccumulatedDamagePassedVanishThreshold || ImmuneToVanishSwitch) return;

        SwitchToVanishState();
    }

    public void FireBoltGun()
    {
        // The aim points from the boss's centre position to the player and is normalized before
        // being passed to the gun.
        Vector2 aimTowards = (PlayerRef.GetPlayerPosition() - CenterPosition);
        BoltGun.SetAim(aimTowards.normalized);
        BoltGun.Fire(_data);
    }

    public void LungeTowardsPlayer()
    {
        Vector3 playerPosition = PlayerRef.GetPlayerPosition();
        _stoppingDeceleration = StoppingDeceleration;
        var direction = playerPosition - transform.position;
        // The velocity scales with the raw distance, not a unit direction. A player 3 units away
        // with multiplier 4 gives a speed of 12, or 15 with the 1.25 speed buff.
        Rigidbody2D.velocity = direction * (LungeDistanceToPlayerForceMultiplier * TryGetMovementSpeedBuff());
        UpdateFlipSpriteX_LookAtPlayer();
    }

    public void OnThrowBottleDown()
    {
        UseFlameBuffVFX(false);
        // The bottle-down animation event is routed by the type of the running state. In any other
        // state, only the flame aura is turned off.
        switch (_stateMachine.CurrentlyRunningState)
        {
            case VanHelsingRandomPotionState randomPotionState:
                randomPotionState.ApplyRandomPotionEffect();
                break;
            case VanHelsingVanishState vanishState:
                vanishState.VanishToAnotherArea();
                break;
            case VanHelsingEnflamedState bottleThrowState:
                bottleThrowState.OnThrowBottleDown();
                break;
        }
    }

    public void StealWeapon()
    {
        var weapon = WeaponManager.Services.DisableRandomActiveWeapon();
        // If no active weapon is disabled, nothing is stored and no effect spawns.
        // TryReturningWeapon re-enables the stored weapon and clears the reference.
        if (weapon == null) return;
        _stolenWeapon = weapon;
        var vfx = Instantiate(StealWeaponVFX, CharacterController.Services.CenterPosition, Quaternion.identity);
        vfx.GetComponent<VanHelSingStealVFX>().SetSprite(_stolenWeapon.Data.WeaponIcon);
    }

    public void TryReturningWeapon()
    {
        if (_stolenWeapon == null) return;
        WeaponManager.Services.EnableWeapon(_stolenWeapon);
        _stolenWeapon = null;
    }

    public void DashSpawnVFX()
    {
        Instantiate(DashStepVFX, transform.position, Quaternion.identity);
    }

    public void SmokePuffVFX()
    {
        Instantiate(SmokeBombVFX, transform.position, Quaternion.identity);
    }

    public void UseHealPotionVFX()
    {
        Instantiate(HealPotionVFX, transform.position, Quaternion.identity);
    }

    public void UseSpeedBuffVFX(bool toggle)
    {
        if (toggle)
        {
            SpeedBuffVFX.SetActive(true);
        }
        else
        {
            SpeedBuffVFX.SetActive(false);
        }
        
    }

    public void UseFlameBuffVFX(bool toggle)
    {
        // Turning it on spawns a one-off potion burst at the boss and enables the aura. Turning it
        // off only hides the aura.
        if (toggle)
        {
            Instantiate(FlamePotionVFX, transform.position, Quaternion.identity);
            FlameAuraVFX.SetActive(true);
        }
        else
        {
            FlameAuraVFX.SetActive(false);
        }
        
    }
}
