/*
 * Four IBossState classes for the Van Helsing boss, plus the holy-water projectile. Each state
 * keeps the VanHelsingBoss passed to its constructor and caches some of its parts. States do not
 * share data with each other: everything shared, such as the invincibility counter, the
 * pathfinding flag, the room corner, the speed buff and the animator speed, is read and changed on
 * the boss. Several states act when an animation finishes: the enflamed state starts its charge
 * coroutine, the potion state switches to the corner-shot state and the death state starts
 * dissolving. Coroutines are started on the boss, since the states are not MonoBehaviours.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CalveDex.StateMachine;
using CalveDex.Managers;
using CalveDex.Weapons;

public class VanHelsingDeathState : IBossState
{
    readonly VanHelsingBoss _vanHelsingBoss;
    readonly Rigidbody2D _rigidbody2D;
    readonly SpritesDissolve _spritesDissolve;
    readonly Animator _animator;

    public VanHelsingDeathState(VanHelsingBoss vanHelsingBoss)
    {
        _vanHelsingBoss = vanHelsingBoss;
        _rigidbody2D = _vanHelsingBoss.Rigidbody2D;
        _spritesDissolve = _vanHelsingBoss.SpritesDissolve;
        _animator = _vanHelsingBoss.Animator;
    }

    /// <summary>
    /// The animator speed is reset to 1 because the speed-buff potion raises it, and the death
    /// animation should play at normal speed.
    /// </summary>
    public void Enter()
    {
        _rigidbody2D.velocity = Vector2.zero;
        _animator.speed = 1f;
        _animator.SetTrigger("dead");

        _vanHelsingBoss.TryReturningWeapon();
        _vanHelsingBoss.UseFlameBuffVFX(false);
        _vanHelsingBoss.UseSpeedBuffVFX(false);
    }

    public void Execute() { }

    public void Exit() { }

    /// <summary>
    /// The dissolve component is enabled before RemoveFill is called.
    /// </summary>
    public void OnAnimationFinished()
    {
        _spritesDissolve.enabled = true;
        _spritesDissolve.RemoveFill();
    }

    /// <summary>
    /// Enables the dissolve component again before switching it back to its dissolve material.
    /// </summary>
    public void ReturnToDefaultMaterial()
    {
        _spritesDissolve.enabled = true;
        _spritesDissolve.ReturnToDissolve();
    }
}

/// <summary>
/// Drops a trail of flames while the boss moves, and dashes at the player whenever the straight
/// path to them is clear. It returns to the bottle-throw state once EnflamedDuration has elapsed.
/// </summary>
public class VanHelsingEnflamedState : IBossState
{
    private VanHelsingBoss _vanHelsingBoss;
    private Transform _bossTransform;

    // status
    private float _totalStateTime;
    /// <summary>
    /// Start of the flame trail. New flames are placed at whole multiples of the spawn threshold
    /// along the line from this point.
    /// </summary>
    private Vector3 _lastFlameSpawnPos;
    /// <summary>
    /// Written by CanSpawnFlame and read by SpawnFire, so SpawnFire depends on CanSpawnFlame having
    /// run earlier in the same frame.
    /// </summary>
    private Vector3 _difference;
    private bool _charging;
    private bool _isUsingPathfinding;
    /// <summary>
    /// Environment and Gate layers count as obstacles for the line-of-sight cast.
    /// </summary>
    private int _environmentLayer;
    /// <summary>
    /// Radius of the circle cast, so the check matches the boss's body width. It falls back to 0.15
    /// when the environment collider is not a circle.
    /// </summary>
    private float _colliderRadius;
    private Coroutine _handleChargeLogicRoutine;

    private bool _finishedThrowBottleDown;

    private bool EnflamedStateTimerHasElapsed => _totalStateTime >= _vanHelsingBoss.EnflamedDuration;

    public VanHelsingEnflamedState(VanHelsingBoss vanHelsingBoss)
    {
        _vanHelsingBoss = vanHelsingBoss;
        _bossTransform = _vanHelsingBoss.transform;
        _environmentLayer = LayerMask.GetMask("Environment") | LayerMask.GetMask("Gate");

        if (_vanHelsingBoss.EnvironmentCollider2D is CircleCollider2D environmentCollider)
        {
            _colliderRadius = environmentCollider.radius;
        }
        else
        {
            _colliderRadius = 0.15f;
        }
    }

    /// <summary>
    /// The timer is not reset when the state is re-entered after a vanish, so vanishing does not
    /// extend the enflamed duration.
    /// </summary>
    public void Enter()
    {
        _charging = false;
        _finishedThrowBottleDown = false;

        if (!_vanHelsingBoss.EnteredFromVanishState())
        {
            _totalStateTime = 0;
        }

        if (_vanHelsingBoss.AIPath != null) { _vanHelsingBoss.IsPathfinding = false; }

        _vanHelsingBoss.Animator.SetTrigger("VanHelsingBottleThrowDown");
        _vanHelsingBoss.UpdateIsRunning(true);
        _lastFlameSpawnPos = _vanHelsingBoss.transform.position; // to spawn fire at the moment state starts
    }

    /// <summary>
    /// Nothing happens until the throw-down animation has finished, because OnAnimationFinished
    /// sets that flag. Until then the timer does not advance and no flames spawn.
    /// </summary>
    public void Execute()
    {
        if (!_finishedThrowBottleDown)
        {
            return;
        }

        _totalStateTime += Time.deltaTime;
        _vanHelsingBoss.ApplyStoppingFriction();

        // The boss turns to face the player only while it is not dashing, so its facing stays
        // fixed during a lunge.
        if (!_charging)
        {
            _vanHelsingBoss.UpdateFlipSpriteX_LookAtPlayer();
        }

        // trail flame mechanic
        if (CanSpawnFlame())
        {
            SpawnFire();
        }

        // While a dash is in progress the state is not left; OnAnimationFinished handles leaving
        // at the end of the dash.
        if (EnflamedStateTimerHasElapsed && !_charging)
        {
            _vanHelsingBoss.SwitchToBottleThrowState();
        }
    }

    /// <summary>
    /// The routine handle is set to null so that the ??= in OnAnimationFinished starts a new
    /// coroutine on the next entry instead of keeping a stopped one.
    /// </summary>
    public void Exit()
    {
        if (_handleChargeLogicRoutine != null)
        {
            _vanHelsingBoss.StopCoroutine(_handleChargeLogicRoutine);
        }
        _handleChargeLogicRoutine = null;

        _vanHelsingBoss.UpdateIsRunning(false);
        _vanHelsingBoss.IsPathfinding = false;
    }

    /// <summary>
    /// The first call marks the end of the throw-down: it starts the charge loop and unlocks
    /// Execute. Later calls mark the end of a dash: the state either leaves because time is up, or
    /// clears _charging, which releases the WaitUntil in the charge loop.
    /// </summary>
    public void OnAnimationFinished()
    {
        if (!_finishedThrowBottleDown)
        {
            _handleChargeLogicRoutine ??= _vanHelsingBoss.StartCoroutine(Co_HandleChargeLogic());
            _finishedThrowBottleDown = true;
            return;
        }

        if (EnflamedStateTimerHasElapsed)
        {
            _vanHelsingBoss.SwitchToBottleThrowState();
            return;
        }

        _charging = false;
    }

    /// <summary>
    /// _charging is set first so that Execute stops turning the boss and the charge loop waits. The
    /// flame spawned here also moves the trail's start to where the dash begins.
    /// </summary>
    public void DashTowardsPlayer()
    {
        _charging = true;
        SpawnFireInstant();
        _vanHelsingBoss.LungeTowardsPlayer();
        _vanHelsingBoss.Animator.SetTrigger("VanHelsingFullDash");
    }

    /// <summary>
    /// Example: threshold 0.5 and a distance of 1.3 give gap 2, so flames appear 0.5 and 1.0 along
    /// the direction of travel. The trail start moves to the 1.0 point, so the leftover 0.3 counts
    /// toward the next flame. When called from Execute, CanSpawnFlame ensures gap is at least 1.
    /// </summary>
    public void SpawnFire()
    {
        var flamePrefab = _vanHelsingBoss.FlamePrefab;
        var spawnFireDistanceThreshold = _vanHelsingBoss.EnflamedSpawnFireDistanceThreshold;
        int gap = Mathf.FloorToInt(_difference.magnitude / spawnFireDistanceThreshold);
        Vector3 normalizedDiff = _difference.normalized;
        var spawnPos = Vector3.zero;
        for (int i = 1; i <= gap; i++)
        {
            spawnPos = normalizedDiff * (spawnFireDistanceThreshold * i) + _lastFlameSpawnPos;
            Object.Instantiate(flamePrefab, spawnPos, Quaternion.identity);
        }
        _lastFlameSpawnPos = spawnPos;
    }

    /// <summary>
    /// Spawns a flame and the start VFX at the boss's position and restarts the trail from there.
    /// </summary>
    public void SpawnFireInstant()
    {
        Vector3 instantSpawnPos = _bossTransform.position;
        Object.Instantiate(_vanHelsingBoss.FlamePrefab, instantSpawnPos, Quaternion.identity);
        Object.Instantiate(_vanHelsingBoss.EnflamedStartVFX, instantSpawnPos, Quaternion.identity);
        _lastFlameSpawnPos = instantSpawnPos;
    }

    /// <summary>
    /// Has a side effect: it stores _difference, which SpawnFire then uses.
    /// </summary>
    private bool CanSpawnFlame()
    {
        _difference = _vanHelsingBoss.transform.position - _lastFlameSpawnPos;
        return _difference.magnitude > _vanHelsingBoss.EnflamedSpawnFireDistanceThreshold;
    }

    /// <summary>
    /// Turns on the flame buff VFX and places the first flame of the trail.
    /// </summary>
    public void OnThrowBottleDown()
    {
        _vanHelsingBoss.UseFlameBuffVFX(true);
        SpawnFireInstant();
    }

    /// <summary>
    /// Loops until Exit stops it. Each pass waits for any dash to end, stops the boss, then casts a
    /// circle the width of its collider toward the player, as far as the player. If an obstacle is
    /// hit, pathfinding is turned on and the check runs again after 0.2 s. If the path is clear,
    /// the boss dashes.
    /// </summary>
    private IEnumerator Co_HandleChargeLogic()
    {
        while (true)
        {
            yield return new WaitUntil(() => !_charging);
            _vanHelsingBoss.Rigidbody2D.velocity = Vector2.zero;

            Vector2 origin = _vanHelsingBoss.transform.position;
            Vector2 playerPos = CharacterController.Services.transform.position;
            Vector2 dir = (playerPos - origin);
            Vector2 normalizedDir = dir.normalized;
            RaycastHit2D hit = Physics2D.CircleCast(origin, _colliderRadius, normalizedDir, dir.magnitude, _environmentLayer);

            _isUsingPathfinding = hit.collider != null;
            _vanHelsingBoss.IsPathfinding = _isUsingPathfinding;
            if (!_isUsingPathfinding)
            {
                DashTowardsPlayer();
                yield return null; // need to wait a frame before checking _charging value
            }
            else
            {
                yield return new WaitForSeconds(.2f);
            }
        }
    }
}

/// <summary>
/// Flies from its spawn point to a target along a sine arc while an area indicator marks the
/// target. When the flight ends it spawns an explosion at the target and destroys itself and the
/// indicator.
/// </summary>
public class VanHelsingHolyWaterProjectile : MonoBehaviour
{
    [Header("Settings"), SerializeField, Min(0)]
    private float _duration = 1.5f; // in seconds
    [SerializeField, Min(0), Tooltip("Holy Water's max height")]
    private float _amplitude = 1f;

    [Header("Asset Dependencies"), SerializeField]
    private GameObject _areaIndicatorPrefab;
    [SerializeField]
    private GameObject _holyWaterExplosion;

    /// <summary>
    /// The flight starts only when this is called.
    /// </summary>
    public void Initialize(in Vector3 targetPosition)
    {
        StartCoroutine(Co_Update(targetPosition));
    }

    private IEnumerator Co_Update(Vector3 targetPosition)
    {
        var areaIndicator = Instantiate(_areaIndicatorPrefab, targetPosition, Quaternion.identity);
        var startPos = transform.position;
        for (var timer = 0f; timer < _duration; timer += Time.deltaTime)
        {
            // Example: with a duration of 1.5 and amplitude 1, at timer 0.75 the ratio is 0.5, so
            // the projectile is at the midpoint at its peak height sin(π/2)·1 = 1. The loop ends
            // before the ratio reaches 1, but the explosion is still placed exactly at
            // targetPosition.
            var tRatio = timer / _duration;
            var newPos = Vector3.Lerp(startPos, targetPosition, tRatio);
            var heightY = Mathf.Sin(Mathf.PI * tRatio) * _amplitude;
            transform.position = newPos + new Vector3(0, heightY, 0);

            yield return null;
        }
        Instantiate(_holyWaterExplosion, targetPosition, Quaternion.identity);

        Destroy(gameObject);
        Destroy(areaIndicator);
    }
}

/// <summary>
/// Throws down a potion whose effect is taken from a shuffled cycle of all PotionEffect values,
/// then switches to the corner-shot state.
/// </summary>
public class VanHelsingRandomPotionState : IBossState
{
    private VanHelsingBoss _vanHelsingBoss;

    /// <summary>
    /// Number of PotionEffect values, currently 3.
    /// </summary>
    private readonly int _potionEffectCount = System.Enum.GetValues(typeof(PotionEffect)).Length;

    /// <summary>
    /// Queue of upcoming effects, used from the front. Each effect appears once per refill.
    /// </summary>
    private List<PotionEffect> _potionEffects = new List<PotionEffect>();
    public enum PotionEffect { Heal, SpeedBuff, StealWeapon }

    public VanHelsingRandomPotionState(VanHelsingBoss vanHelsingBoss)
    {
        _vanHelsingBoss = vanHelsingBoss;
        FillEffectsList();
    }

    /// <summary>
    /// Blocks switches to the vanish state, cancels any earlier speed buff and freezes the
    /// rigidbody completely while the potion is used.
    /// </summary>
    public void Enter()
    {
        _vanHelsingBoss.ImmuneToVanishSwitch = true;

        _vanHelsingBoss.TryReturningWeapon();

        _vanHelsingBoss.Animator.speed = 1;
        _vanHelsingBoss.HasSpeedBuff = false;

        _vanHelsingBoss.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeAll;

        _vanHelsingBoss.UpdateFlipSpriteX_LookAtTargetTransform();
        _vanHelsingBoss.Animator.SetTrigger("VanHelsingBottleThrowDown");
    }

    public void Execute() { }

    /// <summary>
    /// Only rotation stays frozen, which restores movement that Enter froze.
    /// </summary>
    public void Exit()
    {
        _vanHelsingBoss.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
        _vanHelsingBoss.ImmuneToVanishSwitch = false;
    }


    public void OnAnimationFinished()
    {
        _vanHelsingBoss.SwitchToCornerShotState();
    }

    /// <summary>
    /// The speed-buff VFX is turned off before every effect, so a speed buff lasts only until the
    /// next potion. Once the queue is empty it is refilled, so no effect repeats until all three
    /// have been used.
    /// </summary>
    public void ApplyRandomPotionEffect()
    {
        _vanHelsingBoss.UseSpeedBuffVFX(false);
        switch (_potionEffects[0])
        {
            case PotionEffect.Heal:
                _vanHelsingBoss.UseHealPotionVFX();
                Heal();
                break;
            case PotionEffect.SpeedBuff:
                ApplySpeedBuff();
                break;
            case PotionEffect.StealWeapon:
                StealWeapon();
                break;
        }

        _potionEffects.RemoveAt(0);
        if (_potionEffects.Count == 0)
        {
            FillEffectsList();
        }
    }

    /// <summary>
    /// Picks a random start and direction, then walks through the enum with wrap-around. Example:
    /// start 2 going backward gives Repeat(2,3)=2, Repeat(1,3)=1, Repeat(0,3)=0, which is
    /// StealWeapon, SpeedBuff, Heal. Start 2 going forward gives 2, 0, 1.
    /// </summary>
    public void FillEffectsList()
    {
        _potionEffects.Clear();
        var addDirection = Random.Range(0f, 1f) > .5f;
        var potionEffectIndex = Random.Range(0, _potionEffectCount);
        for (var i = 0; i < _potionEffectCount; i++)
        {
            int index = (int)Mathf.Repeat(potionEffectIndex + i * (addDirection ? 1 : -1), _potionEffectCount);
            _potionEffects.Add((PotionEffect)index);
        }
    }

    /// <summary>
    /// HealPercentage is a fraction of the initial HP. Example: 1000 × 0.2 heals 200.
    /// </summary>
    public void Heal()
    {
        _vanHelsingBoss.Heal(_vanHelsingBoss.InitialHP * _vanHelsingBoss.HealPercentage);
    }

    /// <summary>
    /// Speeds up the animator by MovementSpeedBuff. Enter of this state and the death state set it
    /// back to 1.
    /// </summary>
    public void ApplySpeedBuff()
    {
        TutorialCanvas.Instance.DEBUG_ShowVanHelsingSpeedBuffWarning();
        _vanHelsingBoss.Animator.speed = _vanHelsingBoss.MovementSpeedBuff;
        _vanHelsingBoss.HasSpeedBuff = true;
        _vanHelsingBoss.UseSpeedBuffVFX(true);
    }

    /// <summary>
    /// Applies the DrSweetStakeDisorientDebuff status through GameplayManager after showing the
    /// warning.
    /// </summary>
    public void Disorient()
    {
        TutorialCanvas.Instance.DEBUG_ShowVanHelsingDisorientWarning();
        GameplayManager.Services.ApplyStatus(StatusType.DrSweetStakeDisorientDebuff);
    }

    public void StealWeapon()
    {
        TutorialCanvas.Instance.DEBUG_ShowVanHelsingStealWeaponWarning();
        _vanHelsingBoss.StealWeapon();
    }


}

/// <summary>
/// Makes the boss invincible and intangible, teleports it to another room corner, waits, then
/// restores it and returns to the previous state.
/// </summary>
public class VanHelsingVanishState : IBossState
{
    private VanHelsingBoss _vanHelsingBoss;
    private Transform _bossTransform;

    public VanHelsingVanishState(VanHelsingBoss vanHelsingBoss)
    {
        _vanHelsingBoss = vanHelsingBoss;
        _bossTransform = _vanHelsingBoss.transform;
    }

    public void Enter()
    {
        _vanHelsingBoss.UpdateFlipSpriteX_LookAtTargetTransform();
        // Balanced by the decrement in Co_VanishToAnotherArea, so the two must always run in
        // pairs.
        _vanHelsingBoss.IncrementInvincibilityCounter();
        _vanHelsingBoss.TriggerShiftSpriteColorForInvincibility(true);
        // With both colliders off, the boss can neither be hit nor collide with the environment
        // while it is vanished.
        _vanHelsingBoss.EnvironmentCollider2D.enabled = false;
        _vanHelsingBoss.HurtboxCollider2D.enabled = false;
        _vanHelsingBoss.Animator.SetTrigger("VanHelsingBottleThrowDown");
    }

    public void Execute()
    {
        _vanHelsingBoss.ApplyStoppingFriction();
    }

    public void Exit() { }

    public void OnAnimationFinished() { }

    public void VanishToAnotherArea()
    {
        _vanHelsingBoss.SmokePuffVFX();
        _vanHelsingBoss.StartCoroutine(Co_VanishToAnotherArea());
    }
    /// <summary>
    /// The teleport happens at once. The wait is VanishTime scaled by the cooldown-reduction
    /// factor, after which the steps from Enter are undone.
    /// </summary>
    private IEnumerator Co_VanishToAnotherArea()
    {
        _bossTransform.position = GetRandomCornerPosition();
        _vanHelsingBoss.UpdateFlipSpriteX_LookAtTargetTransform();
        yield return new WaitForSeconds(_vanHelsingBoss.VanishTime * _vanHelsingBoss.TryGetCooldownReductionBuff());

        _vanHelsingBoss.DecrementInvincibilityCounter();
        _vanHelsingBoss.TriggerShiftSpriteColorForInvincibility(false);
        _vanHelsingBoss.EnvironmentCollider2D.enabled = true;
        _vanHelsingBoss.HurtboxCollider2D.enabled = true;
        _vanHelsingBoss.UpdateFlipSpriteX_LookAtTargetTransform();
        _vanHelsingBoss.SwitchToPreviousState();
    }

    /// <summary>
    /// Draws one of corners 0 to 3 until it differs from the boss's TargetRoomCorner, then records
    /// the choice on the boss and returns that corner's position.
    /// </summary>
    private Vector3 GetRandomCornerPosition()
    {
        VanHelsingBoss.RoomCorner randomRoomCorner;
        do
        {
            // enum beginning at 0
            randomRoomCorner = (VanHelsingBoss.RoomCorner)Random.Range(0, 4);

        } while (_vanHelsingBoss.TargetRoomCorner == randomRoomCorner);

        _vanHelsingBoss.SetRoomCorner(randomRoomCorner);
        var cornerTransform = _vanHelsingBoss.GetRoomCornerTransform(randomRoomCorner);
        Vector3 bottomLeftPosition = cornerTransform.position;
        return bottomLeftPosition;
    }
}
