/*
 * Controller for the Vampire Hunter boss. On enable it builds one instance of each boss state,
 * runs the current state from Update, and offers Switch methods that the states call when their
 * animations finish. A single queued slot, _stateToSwitchTo, lets a detour such as a kick or a
 * jump-back axe throw return to a chosen state; SwitchToNextQueuedState uses up that slot and
 * clears the kick flag. Damage that does not kill goes to OnTookDamageNoDeath, which compares HP
 * against thresholds computed on enable to unlock a speed buff, random kick rolls, a queued return
 * to center and repeating jump-back axe throws. Animation events call the movement, throwing, VFX
 * and kick-check helpers.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Managers;
using CalveDex.StateMachine;
using CalveDex.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class VampireHunterBoss : Enemy, IHaveBgmMusic
{
    /// <summary>
    /// OnEnable hands this name to AudioManager to switch the background music.
    /// </summary>
    [field: Header("Music Settings")]
    [field: SerializeField] public string BgmMusicName { get; private set; } = "Renfield - Ruined Souls";

    /// <summary>
    /// ThrowHolyWater spawns this prefab at the sprite transform and sends it toward a point near
    /// the boss.
    /// </summary>
    [field: Header("Asset Dependencies")]
    [SerializeField] private RigidbodyTravelToDestination _holyWaterProjectilePrefab = null;
    /// <summary>
    /// Both ThrowAxe, whose axes RecallAxes tracks, and ThrowAxeOneOff, whose axe its own coroutine
    /// recalls, spawn this prefab.
    /// </summary>
    [SerializeField] private BoomerangProjectile _axeProjectilePrefab = null;
    [SerializeField] private GameObject _saltCirclePrefab = null;
    /// <summary>
    /// Holds the spawned salt circle so Die can destroy it; it stays null until SpawnSaltCircle
    /// runs.
    /// </summary>
    private GameObject _saltCirclePrefabReference = null;

    [Header("Local Dependencies")]
    [SerializeField] private Transform _spriteTransform = null;

    /// <summary>
    /// Names for the queued follow-up state, where None means nothing is queued.
    /// SwitchToNextQueuedState handles Attack, JumpBackHolyWater, JumpBackAxe, AxeBoomerang,
    /// DrinkPotion and ReturnToCenter; KickPlayer, Pray and None fall to its logging default.
    /// </summary>
    public enum State
    {
        None,
        Attack,
        JumpBackHolyWater,
        JumpBackAxe,
        AxeBoomerang,
        DrinkPotion,
        KickPlayer,
        ReturnToCenter,
        Pray,
    }

    /// <summary>
    /// LungeTowardsPlayer multiplies the raw, unnormalized offset by this value, while
    /// FlyingKickFromPlayer multiplies the unit direction. The movement buff multiplies it once.
    /// </summary>
    [field: Tooltip("Determines force multiplier to apply when calculating lunge force towards player")]
    [field: SerializeField, Header("Boss Settings"), Min(0)]
    public float LungeDistanceToPlayerForceMultiplier { get; private set; } = 5f;

    /// <summary>
    /// LungeTowardsPlayer copies this value into _stoppingDeceleration.
    /// </summary>
    [field: Tooltip("Determines deceleration value for Vampire Hunter when not moving")]
    [field: SerializeField, Min(0)]
    public float StoppingDeceleration { get; private set; } = 3f;

    /// <summary>
    /// Jump speed equals exactly this value, because JumpBackAwayFromPlayer normalizes the
    /// direction first.
    /// </summary>
    [field: Tooltip("Determines force magnitude to apply when calculating jump back force away from player")]
    [field: SerializeField, Min(0)]
    public float JumpBackForce { get; private set; } = 3f;

    /// <summary>
    /// Distance from the boss's center, toward the player, of the holy water's target point. At the
    /// default of 1 the point lies one unit from the boss, whatever the player's distance.
    /// </summary>
    [field: Tooltip("Determines how far away the desired throw position is from the Vampire Hunter on throwing Holy Water")]
    [field: SerializeField, Min(0)]
    public float HolyWaterThrowOffset { get; private set; } = 1f;

    /// <summary>
    /// JumpBackAwayFromPlayer copies this value into _stoppingDeceleration.
    /// </summary>
    [field: Tooltip("Determines deceleration value for Vampire Hunter when jumping back")]
    [field: SerializeField, Min(0)]
    public float JumpingDeceleration { get; private set; } = 1.5f;

    [field: Tooltip("Determines how long it will take before the next axe boomerang will be thrown")]
    [field: SerializeField, Min(0)]
    public float AxeBoomerangThrowBuffer { get; private set; } = .5f;

    [field: Tooltip("Determines how long it will take before the axes start returning to Vampire Hunter")]
    [field: SerializeField, Min(0)]
    public float AxeBoomerangReturnBuffer { get; private set; } = 1f;

    [field: Tooltip("Determines how long it will take for the boomerang to reach Vampire Hunter")]
    [field: SerializeField, Min(0)]
    public float AxeBoomerangReturnDuration { get; private set; } = 1f;

    [field: Tooltip("Determines how many cycles it takes before the Vampire Hunter switches to a potion drinking state")]
    [field: SerializeField, Min(0)]
    public int AttackToAxeBoomerangCycleCount { get; private set; } = 2;

    /// <summary>
    /// HealFromPotion passes this fraction to HealPercentageOfMaxHealth; the default .075 is 7.5
    /// percent.
    /// </summary>
    [field: Tooltip("Determines the percentage of health regained from drinking a potion")]
    [field: SerializeField, Range(0, 1)]
    public float PotionHealPercentage { get; private set; } = .075f;

    [field: Tooltip("Determines how long it will take for Vampire Hunter to chant the whole prayer")]
    [field: SerializeField, Min(0)]
    public float PrayerDuration { get; private set; } = 2f;

    /// <summary>
    /// Co_PrayerBuff waits this many seconds before dropping one invincibility count and restoring
    /// the sprite color.
    /// </summary>
    [field: Tooltip("Determines how long the Vampire Hunter will be invincible for after the prayer")]
    [field: SerializeField, Min(0)]
    public float InvincibilityDuration { get; private set; } = 7f;

    /// <summary>
    /// Co_FlyingKick waits this many seconds after stopping the run before it lunges.
    /// </summary>
    [field: Tooltip("Determines the amount of time it will take before executing the flying kick")]
    [field: SerializeField, Range(0, 1f)]
    public float KickPlayerBuffer { get; private set; } = .5f;

    /// <summary>
    /// Co_FlyingKick keeps TryingToKickPlayer raised for this many seconds.
    /// </summary>
    [field: Tooltip("Determines how long the Vampire Hunter will kick for")]
    [field: SerializeField, Range(0, 1f)]
    public float KickPlayerDuration { get; private set; } = 1.5f;

    /// <summary>
    /// FlyingKickFromPlayer copies this value into _stoppingDeceleration.
    /// </summary>
    [field: Tooltip("Determines deceleration value for Vampire Hunter when kicking")]
    [field: SerializeField, Min(0)]
    public float KickPlayerDeceleration { get; private set; } = 1.5f;

    /// <summary>
    /// Co_RandomlyEnterKickState waits this many seconds between its rolls.
    /// </summary>
    [field: Tooltip("Determines the amount of time it takes before rechecking if Vampire Hunter can enter kick player state")]
    [field: SerializeField, Min(0)]
    public float TryEnterKickPlayerBuffer { get; private set; } = 3f;

    /// <summary>
    /// Compared against a uniform roll between 0 and 1, so .25 gives a one-in-four chance per roll,
    /// and any value above 1 always succeeds.
    /// </summary>
    [field: Tooltip("Determines the chance for Vampire Hunter to successfully enter kick player state")]
    [field: SerializeField, Min(0)]
    public float TryEnterKickPlayerChance { get; private set; } = .25f;

    /// <summary>
    /// Applied once. With 1.5, MovementSpeedMultiplier rises by 0.5 and the lunge multiplier is
    /// multiplied by 1.5, so 5 becomes 7.5.
    /// </summary>
    [field: Tooltip("Determines how movement speed is modified relative to its base speed")]
    [field: SerializeField, Min(0)]
    public float MovementSpeedPercentageBuff { get; private set; } = 1.5f;

    /// <summary>
    /// OnEnable turns this fraction into an absolute HP value. For example, with 1000 initial HP,
    /// .75 arms the buff once HP drops below 750.
    /// </summary>
    [field: Tooltip("Determines how much percent of health Vampire Hunter should remain for the movement buff to activate")]
    [field: SerializeField, Range(0, 1)]
    public float MovementBuffHealthPercentThreshold { get; private set; } = .75f;

    /// <summary>
    /// Becomes an HP threshold on enable: 1000 initial HP with .3 starts the kick rolls once HP is
    /// below 300.
    /// </summary>
    [field: Tooltip("Determines how much percent of health Vampire Hunter should remain to start allowing for the kick player state to randomly be switched to")]
    [field: SerializeField, Range(0, 1)]
    public float AddKickPlayerStatePercentThreshold { get; private set; } = .3f;

    /// <summary>
    /// Becomes an HP threshold on enable: 1000 initial HP with .25 queues the return to center once
    /// HP is below 250.
    /// </summary>
    [field: Tooltip("Determines how much percent of health Vampire Hunter should remain to start allowing for the pray state to be switched to")]
    [field: SerializeField, Range(0, 1)]
    public float AddPrayStateThreshold { get; private set; } = .25f;

    /// <summary>
    /// Damage counted since the last throw must reach this fraction of initial HP. With 1000 HP and
    /// .2, a throw is armed for every 200 damage.
    /// </summary>
    [field: Tooltip("Determines how much health must be lost before the Vampire Hunter jumps back and throws an axe")]
    [field: SerializeField, Range(0, 1)]
    public float JumpBackAxeHealthLossThreshold { get; private set; } = .2f;

    /// <summary>
    /// Holds axes from ThrowAxe until RecallAxes; one-off axes are never added here.
    /// </summary>
    private List<BoomerangProjectile> _thrownAxes = new List<BoomerangProjectile>();
    public Transform RoomCenterTransform { get; private set; }
    /// <summary>
    /// The random roll coroutine raises this flag, and each pass through SwitchToNextQueuedState
    /// clears it.
    /// </summary>
    public bool EnterPlayerKickStateNext { get; private set; } = false;
    /// <summary>
    /// The damage threshold raises this flag; while it is up, damage is not accumulated. The
    /// jump-back state lowers it on exit.
    /// </summary>
    public bool EnterJumpBackThrowAxeNext { get; set; } = false;
    public bool TryingToKickPlayer { get; set; } = false;
    public bool HasQueuedUpState => _stateToSwitchTo != VampireHunterBoss.State.None;

    /// <summary>
    /// Each one-shot flag stops its threshold from firing twice. The jump-back axe check instead
    /// arms again once its flag is lowered and enough new damage builds up.
    /// </summary>
    public bool ReachedMovementBuffThreshold => (!_activatedMovementBuff && HP < _movementBuffHPThreshold);
    public bool ReachedKickPlayerThreshold => (!_addedKickPlayerState && HP < _kickPlayerHPThreshold);
    public bool ReachedPrayThreshold => (!_addedPrayState && HP < _prayHPThreshold);
    public bool ReachedJumpBackAxeThreshold => (!EnterJumpBackThrowAxeNext && _accumulatedDamage >= _jumpBackAxeHPLossThreshold);

    private StateMachine _stateMachine;
    private VampireHunterAttackState _attackState;
    private VampireHunterJumpBackState _jumpBackState;
    private VampireHunterAxeBoomerangState _axeBoomerangState;
    private VampireHunterDrinkPotionState _drinkPotionState;
    private VampireHunterKickPlayerState _kickPlayerState;
    private VampireHunterReturnToCenterState _returnToCenterState;
    private VampireHunterPrayState _prayState;
    private VampireHunterDeathState _deathState;
    /// <summary>
    /// This is a single slot, so a later queue overwrites an earlier one. For example, a kick's
    /// follow-up replaces a ReturnToCenter queued by the pray threshold.
    /// </summary>
    private State _stateToSwitchTo = VampireHunterBoss.State.None;
    /// <summary>
    /// Gates CanPlayHurtAnimation together with the base check; it stays false until
    /// ToggleHurtReaction turns it on.
    /// </summary>
    private bool _hurtReaction = false;
    /// <summary>
    /// SetTargetDirection takes this snapshot, and the forward and side axe throws all read it, so
    /// every axe in one volley shares the same aim even while the player moves.
    /// </summary>
    private Vector2 _targetThrowingDirection = Vector2.zero;
    /// <summary>
    /// Damage counted toward the next jump-back axe throw, reset to zero when that throw is armed.
    /// </summary>
    private float _accumulatedDamage = 0f;
    
    private bool _activatedMovementBuff = false;
    private bool _addedKickPlayerState = false;
    private bool _addedPrayState = false;
    
    /// <summary>
    /// These stay zero until OnEnable computes them from InitialHP.
    /// </summary>
    private float _movementBuffHPThreshold = 0f;
    private float _kickPlayerHPThreshold = 0f;
    private float _prayHPThreshold = 0f;
    private float _jumpBackAxeHPLossThreshold = 0f;

    /// <summary>
    /// Invoked by CheckIfKickedPlayer when a kick counts as a hit.
    /// </summary>
    [Header("Events")]
    [SerializeField] UnityEvent _onKickedPlayer;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Wave spawning is switched off while the boss is active.
        EnemyManager.Services.ToggleSpawningForWave(false);
        useHurtAnimCooldown = true;
        InitPositions();
        // The machine starts in the attack state before the thresholds below exist; that is
        // harmless, because the thresholds are only read once damage arrives.
        InitStateMachine();
        AudioManager.Services.TransitionToBGM(BgmMusicName, false);
        // Detaching TargetTransform lets it keep its world position instead of moving with the
        // boss.
        TargetTransform.parent = null;
        TookDamageNoDeath += OnTookDamageNoDeath;

        // For example, 1000 InitialHP with the defaults gives thresholds of 750, 300 and 250 HP,
        // plus 200 damage for the axe throw.
        _movementBuffHPThreshold = InitialHP * MovementBuffHealthPercentThreshold;
        _kickPlayerHPThreshold = InitialHP * AddKickPlayerStatePercentThreshold;
        _prayHPThreshold = InitialHP * AddPrayStateThreshold;
        _jumpBackAxeHPLossThreshold = InitialHP * JumpBackAxeHealthLossThreshold;
    }

    private void Update()
    {
        // After death or game over the current state is no longer updated and simply stops in
        // place.
        if (_isDead || GameplayManager.Services.GameState == GameplayManager.GameplayState.GameOver)
        {
            return;
        }

        _stateMachine.ExecuteStateUpdate();
    }

    #region VAMPIRE HUNTER_BOSS_STATE_MACHINE
    public override void Die(bool directKill = true)
    {
        base.Die(directKill);

        // Removes the salt circle spawned by SpawnSaltCircle along with the boss.
        Destroy(_saltCirclePrefabReference);

        // Goes straight to the state machine, skipping the _isDead guard that every Switch method
        // has.
        _stateMachine.ChangeState(_deathState);
    }

    /// <summary>
    /// Each call creates a fresh machine and fresh state instances, so any fields stored in a state
    /// start over on every enable.
    /// </summary>
    public void InitStateMachine()
    {
        _stateMachine = new StateMachine();

        _attackState = new VampireHunterAttackState(this);
        _jumpBackState = new VampireHunterJumpBackState(this);
        _axeBoomerangState = new VampireHunterAxeBoomerangState(this);
        _drinkPotionState = new VampireHunterDrinkPotionState(this);
        _kickPlayerState = new VampireHunterKickPlayerState(this);
        _returnToCenterState = new VampireHunterReturnToCenterState(this);
        _prayState = new VampireHunterPrayState(this);
        _deathState = new VampireHunterDeathState(this);

        _stateMachine.ChangeState(_attackState);
    }

    public void SwitchToAttackState()
    {
        if (_isDead)
        {
            return;
        }
        
        _stateMachine.ChangeState(_attackState);
    }

    public void SwitchToJumpBackHolyWaterState()
    {
        if (_isDead)
        {
            return;
        }

        // The trigger set here is what separates the holy water throw from the axe throw, since
        // both enter the shared jump-back state.
        Animator.SetTrigger("VampireHunterThrowHolyWater");
        _stateMachine.ChangeState(_jumpBackState);
    }

    public void SwitchToJumpBackAxeState(VampireHunterBoss.State newStateToSwitchTo = VampireHunterBoss.State.None)
    {
        if (_isDead)
        {
            return;
        }

        Animator.SetTrigger("VampireHunterThrowAxe");
        _stateMachine.ChangeState(_jumpBackState);

        // A None argument leaves any queued state untouched; any other value becomes the state to
        // resume after the jump-back.
        if (newStateToSwitchTo != State.None)
        {
            _stateToSwitchTo = newStateToSwitchTo;
        }
    }

    public void SwitchToAxeBoomerangeState()
    {
        if (_isDead)
        {
            return;
        }

        _stateMachine.ChangeState(_axeBoomerangState);
    }

    public void SwitchToDrinkPotionState()
    {
        if (_isDead)
        {
            return;
        }

        _stateMachine.ChangeState(_drinkPotionState);
    }

    public void SwitchToKickPlayerState(State stateToSwitchTo)
    {
        if (_isDead)
        {
            return;
        }

        // The argument is queued before the kick starts, so the kick state's animation-finished
        // handler can find it.
        _stateToSwitchTo = stateToSwitchTo;

        _stateMachine.ChangeState(_kickPlayerState);
    }

    public void SwitchToReturnToCenterState()
    {
        if (_isDead)
        {
            return;
        }

        _stateMachine.ChangeState(_returnToCenterState);
    }

    public void SwitchToPrayState()
    {
        if (_isDead)
        {
            return;
        }

        _stateMachine.ChangeState(_prayState);
    }

    public void SwitchToNextQueuedState()
    {
        if (_isDead)
        {
            return;
        }

        // Runs the queued state, then clears both the slot and the kick flag below, even when the
        // default branch only logs. The JumpBackAxe case passes no follow-up, so nothing stays
        // queued after that jump-back.
        switch (_stateToSwitchTo)
        {
            case State.Attack:
                _stateMachine.ChangeState(_attackState);
                break;

            case State.JumpBackHolyWater:
                SwitchToJumpBackHolyWaterState();
                break;

            case State.JumpBackAxe:
                SwitchToJumpBackAxeState();
                break;

            case State.AxeBoomerang:
                _stateMachine.ChangeState(_axeBoomerangState);
                break;

            case State.DrinkPotion:
                _stateMachine.ChangeState(_drinkPotionState);
                break;

            case State.ReturnToCenter:
                _stateMachine.ChangeState(_returnToCenterState);
                break;

            default:
                Debug.LogError("No support for switching to this state here...");
                break;
        }

        // Clearing the kick flag here drops any pending random kick whenever a queued state is
        // used up.
        EnterPlayerKickStateNext = false;
        _stateToSwitchTo = State.None;
    }
    #endregion

    #region VAMPIRE_HUNTER_BOSS_LOGICS

    public void UpdateFlipSpriteX_LookAtPlayer()
    {
        // flipX is set when the player is to the right, so the unflipped sprite faces left.
        SpriteRenderer.flipX = PlayerRef.GetPlayerPosition().x > transform.position.x;
    }

    public void UpdateFlipSpriteX_LookAtTargetTransform()
    {
        SpriteRenderer.flipX = TargetTransform.position.x > transform.position.x;
    }

    public void UpdateIsRunning(bool value)
    {
        Animator.SetBool("isRunning", value);
    }

    public void ToggleHurtReaction(bool value)
    {
        _hurtReaction = value;
    }

    /// <summary>
    /// The hurt animation plays only when _hurtReaction is on and the base class also allows it.
    /// </summary>
    protected override bool CanPlayHurtAnimation() => _hurtReaction && base.CanPlayHurtAnimation();

    public void OnAnimationFinished()
    {
        ((IBossState)_stateMachine.CurrentlyRunningState).OnAnimationFinished();
    }

    public void InitPositions()
    {
        var room = LevelManager.Services.CurrentRoom;
        // When there is no current room, RoomCenterTransform keeps its previous value.
        if (room == null) return;

        RoomCenterTransform = room.BossPos;
    }

    public void LungeTowardsPlayer()
    {
        var playerPosition = PlayerRef.GetPlayerPosition();
        _stoppingDeceleration = StoppingDeceleration;
        Vector2 directionToPlayer = playerPosition - transform.position;
        // Speed grows with distance, because the offset is not normalized: a player 2 units away
        // with multiplier 5 gives a speed of 10.
        Rigidbody2D.velocity = directionToPlayer * LungeDistanceToPlayerForceMultiplier;
        UpdateFlipSpriteX_LookAtPlayer();
    }

    public void JumpBackAwayFromPlayer()
    {
        var playerPosition = PlayerRef.GetPlayerPosition();
        _stoppingDeceleration = JumpingDeceleration;
        Vector2 directionAwayFromPlayer = transform.position - playerPosition;
        // Speed is always JumpBackForce, whatever the distance. If the boss and player positions
        // match, the normalized zero vector leaves the boss still.
        Rigidbody2D.velocity = directionAwayFromPlayer.normalized * JumpBackForce;
        UpdateFlipSpriteX_LookAtPlayer();
    }

    public void FlyingKickFromPlayer()
    {
        var playerPosition = PlayerRef.GetPlayerPosition();
        _stoppingDeceleration = KickPlayerDeceleration;
        Vector2 directionTowardsPlayer = playerPosition - transform.position;
        // Unlike LungeTowardsPlayer, this normalizes the direction, so speed equals the lunge
        // multiplier at any distance.
        Rigidbody2D.velocity = directionTowardsPlayer.normalized * LungeDistanceToPlayerForceMultiplier;
        UpdateFlipSpriteX_LookAtPlayer();
    }

    public void ThrowHolyWater()
    {
        var playerPosition = PlayerRef.GetPlayerPosition();
        Vector2 directionToPlayer = (Vector2)((playerPosition - CenterPosition));
        // For example, a player 4 units to the right with an offset of 1 gives a target point 1
        // unit right of the boss's center, while the flask itself spawns at the sprite transform.
        Vector2 desiredThrowPosition = (Vector2)((directionToPlayer.normalized * HolyWaterThrowOffset) + (Vector2)CenterPosition);
        RigidbodyTravelToDestination throwItem = Object.Instantiate(_holyWaterProjectilePrefab, _spriteTransform.position, Quaternion.identity);
        throwItem.SetNewDestination(desiredThrowPosition);
    }

    public void SetTargetDirection()
    {
        // Aims from the boss's center to the player's center transform, and is not normalized
        // until ThrowAxe uses it.
        _targetThrowingDirection = (Vector2)(PlayerRef.CenterTransform.position - CenterPosition);
    }

    public void ThrowAxe(Vector2 direction)
    {
        BoomerangProjectile projectile = Object.Instantiate(_axeProjectilePrefab, transform.position, Quaternion.identity);
        projectile.SetOwner(transform);
        projectile.LaunchProjectile(direction.normalized);
        _thrownAxes.Add(projectile);
    }

    public BoomerangProjectile ThrowAxeOneOff(Vector2 direction)
    {
        BoomerangProjectile projectile = Object.Instantiate(_axeProjectilePrefab, transform.position, Quaternion.identity);
        projectile.SetOwner(transform);
        projectile.LaunchProjectile(direction.normalized);
        return projectile;
    }

    public void ThrowAxeForward()
    {
        ThrowAxe(_targetThrowingDirection);
    }

    public void ThrowAxeForwardOneOff()
    {
        StartCoroutine(Co_ThrowAxeForwardOneOff());
    }

    public void ThrowAxeNinetyDegreesFromForwardDir()
    {
        // MathHelper.RotateByDegrees turns the stored aim 90 degrees, giving a side throw; the
        // next method throws toward the opposite side.
        ThrowAxe(MathHelper.RotateByDegrees(_targetThrowingDirection, 90f));
    }

    public void ThrowAxeNegativeNinetyDegreesFromForwardDir()
    {
        ThrowAxe(MathHelper.RotateByDegrees(_targetThrowingDirection, -90f));
    }

    private IEnumerator Co_ThrowAxeForwardOneOff()
    {
        var projectile = ThrowAxeOneOff(_targetThrowingDirection);

        // The one-off axe is recalled after a fixed 1.25 seconds, separate from
        // AxeBoomerangReturnBuffer.
        yield return new WaitForSeconds(1.25f);

        projectile.Recall();
    }

    /// <summary>
    /// Recalls every tracked axe and then empties the list, so a second call does nothing until
    /// more axes are thrown.
    /// </summary>
    public void RecallAxes()
    {
        for (int i = 0; i < _thrownAxes.Count; ++i)
        {
            _thrownAxes[i].Recall();
        }

        _thrownAxes.Clear();
    }
    
    /// <summary>
    /// The first roll happens at once, and later rolls come every TryEnterKickPlayerBuffer seconds
    /// until death. While the flag is up no new roll happens, so a pending kick stays pending until
    /// SwitchToNextQueuedState clears it.
    /// </summary>
    private IEnumerator Co_RandomlyEnterKickState()
    {
        while (!_isDead)
        {
            if (!EnterPlayerKickStateNext)
            {
                EnterPlayerKickStateNext = UnityEngine.Random.Range(0, 1f) < TryEnterKickPlayerChance;
            }

            yield return new WaitForSeconds(TryEnterKickPlayerBuffer);
        }
    }

    #endregion

    #region SPECIAL_FEATURES

    private void HealFromPotion()
    {
        HealPercentageOfMaxHealth(PotionHealPercentage);
    }

    public void ApplyPrayerBuff()
    {
        StartCoroutine(Co_PrayerBuff());
    }

    private IEnumerator Co_PrayerBuff()
    {
        // The sprite color shift lasts exactly the InvincibilityDuration window.
        TriggerShiftSpriteColorForInvincibility(true);

        yield return new WaitForSeconds(InvincibilityDuration);

        DecrementInvincibilityCounter(1);
        TriggerShiftSpriteColorForInvincibility(false);
    }

    /// <summary>
    /// The checks run in a fixed order, and several can fire on the same hit. At 1000 initial HP,
    /// one hit taking HP from 800 to 240 can arm the buff, the kick rolls and the pray queue
    /// together.
    /// </summary>
    public void OnTookDamageNoDeath(float damage)
    {
        // Damage taken while an axe throw is pending does not count toward the next throw.
        if (!EnterJumpBackThrowAxeNext)
        {
            _accumulatedDamage += damage;
        }

        if (ReachedMovementBuffThreshold)
        {
            OnReachedMovementBuffThreshold();
        }

        if (ReachedKickPlayerThreshold)
        {
            OnReachedKickPlayerThreshold();
        }

        if (ReachedPrayThreshold)
        {
            OnReachedPrayThreshold();
        }

        if (ReachedJumpBackAxeThreshold)
        {
            OnReachedJumpBackAxeThreshold();
        }
    }

    public void OnReachedMovementBuffThreshold()
    {
        // Adds the buff minus one, so 1.5 raises the multiplier by 0.5 instead of multiplying it.
        MovementSpeedMultiplier += MovementSpeedPercentageBuff - 1f;
        LungeDistanceToPlayerForceMultiplier *= MovementSpeedPercentageBuff;
        _activatedMovementBuff = true;
    }

    public void OnReachedKickPlayerThreshold()
    {
        StartCoroutine(Co_RandomlyEnterKickState());
        _addedKickPlayerState = true;
    }

    public void OnReachedPrayThreshold()
    {
        // Overwrites any follow-up already queued, so the next state that checks the queue goes to
        // ReturnToCenter.
        _stateToSwitchTo = State.ReturnToCenter;
        _addedPrayState = true;
    }

    public void OnReachedJumpBackAxeThreshold()
    {
        // Resetting the counter is what makes the throw repeat for every threshold's worth of new
        // damage.
        _accumulatedDamage = 0f;

        EnterJumpBackThrowAxeNext = true;
    }

    public void SpawnSaltCircle()
    {
        _saltCirclePrefabReference = Object.Instantiate(_saltCirclePrefab, transform.position, Quaternion.identity);
    }
    #endregion

    #region ONEVENT_CALLBACKS

    /// <summary>
    /// A kick counts only while the kick window is open and the boss is not moving away from the
    /// player, meaning the dot product is zero or more. With zero velocity the normalized vector is
    /// zero, the dot is 0, and the kick still counts.
    /// </summary>
    public void CheckIfKickedPlayer()
    {
        if (!TryingToKickPlayer)
        {
            return;
        }

        Vector2 directionToPlayer = PlayerRef.GetPlayerPosition() - CenterPosition;
        float kickDot = Vector2.Dot(directionToPlayer.normalized, Rigidbody2D.velocity.normalized);

        if (kickDot < 0)
        {
            return;
        }

        _onKickedPlayer?.Invoke();
        KickButtVFX();
    }
    #endregion

    #region VISUAL_EFFECTS
    [Header("VFX Dependencies")]
    [SerializeField] private Transform SlashVFXSpawnPoint = null;
    [SerializeField] private Transform BiteVFXSpawnPoint = null;
    [SerializeField] private ParticleSystem SlashVFX = null;
    [SerializeField] private ParticleSystem BlessedAuraVFX = null;
    [SerializeField] private ParticleSystem MistVFX = null;
    [SerializeField] private ParticleSystem PotionVFX = null;
    [SerializeField] private ParticleSystem InvincibilityVFX = null;
    [SerializeField] private ParticleSystem KickVFX = null;
    [SerializeField] private GameObject TrailVFX = null;
    [SerializeField] private GameObject _InvunerabilityIndicatoVFX = null;

    public void BonkIndicatorVFX()
    {
        Instantiate(SlashVFX, SlashVFXSpawnPoint.position, Quaternion.identity);
    }

    public void MistIndicatorVFX()
    {
        Instantiate(MistVFX, transform.position, Quaternion.identity);
    }

    public void DrinkPotionVFX()
    {
        Instantiate(PotionVFX, transform.position, Quaternion.identity);
    }

    public void BlessedVFX()
    {
        // Spawned as a child of the boss, so the aura moves with it.
        Instantiate(BlessedAuraVFX, transform);
    }
    public void ToggleInvunerabilityIndicator(bool toggle)
    {
        _InvunerabilityIndicatoVFX.SetActive(toggle);
    }
    public void InvincibilitySphere()
    {
        Instantiate(InvincibilityVFX, transform);
    }

    public void KickButtVFX()
    {
        // Spawns at the player's transform position rather than at GetPlayerPosition.
        Instantiate(KickVFX, PlayerRef.transform.position, Quaternion.identity);
    }

    /// <summary>
    /// Spawned as a child of the boss. The trail is mirrored with a negative X scale when the
    /// sprite is flipped, so it matches the facing set by the flip helpers.
    /// </summary>
    public void KickTrail()
    {
        var go = Instantiate(TrailVFX, transform);
        if (SpriteRenderer.flipX)
            go.transform.localScale = new Vector3(-1, 1, 1);
        else
            go.transform.localScale = new Vector3(1, 1, 1);
    }
    #endregion
}
