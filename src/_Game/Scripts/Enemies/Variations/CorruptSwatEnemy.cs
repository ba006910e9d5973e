/*
 * Drives a ranged enemy that shoots at the player once a cooldown has built up and the player is
 * within range, and that can also make a rifle-butt lunge. CanAttack builds up a timer each frame
 * and Attack resets it and starts the firing animation. The public firing, melee and charge
 * methods are then called from outside, with ChargeAtPlayer needing to run before EndCharge,
 * because EndCharge restores the pathfinding speed that ChargeAtPlayer saved. While IsRifleButting
 * is set, Update skips the base behaviour and slows the lunge velocity to zero.
 */
using System.Collections;
using CalveDex.Managers;
using Pathfinding;
using UnityEngine;

public class CorruptSwatEnemy : Enemy
{
    [SerializeField]
    private float _attacksInterval = 4f;

    [SerializeField]
    private float _attackDistance = 3;
    
    [SerializeField] 
    private float _moveSpeedWhileRifleButting = 8;
    
    [SerializeField] private float _rifleButtDamageMultiplier = 2;
    
    public float RifleButtDamageMultiplier => _rifleButtDamageMultiplier;

    // references
    [SerializeField] 
    private GunWeapon _gunWeapon;

    [SerializeField]
    private Transform _bulletSpawnPointTransform;

    private float _attacksIntervalCountdown;
    
    public bool IsRifleButting { get; private set; }
    public bool IsFiringRifle { get; private set; }

    private float _cachedSpeed;
    private float _meleeAttackStartTime;
    private Vector2 _lungeVector;

    protected override void OnEnable()
    {
        _attacksIntervalCountdown = UnityEngine.Random.Range(0, _data.CalcCooldown());
        IsRifleButting = false;
        IsFiringRifle = false;
        _attacksIntervalCountdown = 0f;
        base.OnEnable();
    }

    protected override void Update()
    {
        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            return;

        if (_isDead)
        {
            Animator.SetTrigger("takeDamage");

            return;
        }

        var isRunning = !IsIdle;
        Animator.SetBool("isRunning", isRunning);

        if (!IsRifleButting)
        {
            // Faces the sprite toward the player: flipX is true when the player is to the right.
            // When the x values are equal, the last facing is kept.
            if (PlayerRef.GetPlayerPosition().x > transform.position.x)
                SpriteRenderer.flipX = true;
            else if (PlayerRef.GetPlayerPosition().x < transform.position.x)
                SpriteRenderer.flipX = false;

            base.Update();
        }
        else
        {
            // Eases the lunge down to a stop over 0.8 seconds. For example, 0.4 s after the charge
            // the velocity is half of _lungeVector. Lerp clamps its factor, so after 0.8 s the
            // velocity stays zero until EndCharge.
            Rigidbody2D.velocity = Vector2.Lerp(_lungeVector, Vector2.zero, (Time.time - _meleeAttackStartTime) / 0.8f); 
        }
    }

    public override void Attack()
    {
        base.Attack();
        Animator.SetTrigger("attack");
        Animator.SetTrigger("firing");
        IsFiringRifle = true;
        StopRunning(1);
        _attacksIntervalCountdown = 0;
    }

    protected override bool CanAttack()
    {
        if (IsRifleButting) return false;

        // The timer only advances while CanAttack is being called and no lunge is in progress, and
        // Attack sets it back to 0.
        _attacksIntervalCountdown += Time.deltaTime;
        return _isDead == false && _attacksIntervalCountdown >= Data.CalcCooldown() &&
               Vector2.Distance(transform.position, PlayerRef.GetPlayerPosition()) < _attackDistance;
    }

    // These three methods are attached as animation events to the animation clips "swatFire" and "swatRifleButt"
    public void Attack_FireGun()
    {
        var direction = ((Vector2)(PlayerRef.GetPlayerPosition() - CenterPosition)).normalized;
        // This is the spawn point's offset from the centre, mirrored on x when the sprite is
        // flipped. For example, (0.5, 0.2) becomes (-0.5, 0.2).
        var firePos = _bulletSpawnPointTransform.localPosition - CenterLocalPosition;
        firePos.x *= SpriteRenderer.flipX ? -1 : 1;
        _gunWeapon.SetFirePosOffset(firePos);
        _gunWeapon.SetAim(direction);
        _gunWeapon.Fire(_data);
    }

    public void Attack_RifleButt()
    {
        Animator.SetTrigger("attack");
        Animator.SetTrigger("melee");
        IsRifleButting = true;
    }

    public void ChargeAtPlayer()
    {
        var directionToPlayer = (Vector2)(CharacterController.Services.GetPlayerPosition() - CenterPosition);

        // The lunge speed is finalSpeed scaled by the multiplier, so finalSpeed 2 with the default
        // 8 gives 16 units per second.
        _lungeVector = directionToPlayer.normalized * finalSpeed * _moveSpeedWhileRifleButting;
        Rigidbody2D.velocity = _lungeVector;

        // This is reset first, so a charge without AIPath leaves 0 cached.
        _cachedSpeed = 0;

        // attempt to pause pathfinding
        if (AIPath != null)
        {
            _cachedSpeed = AIPath.maxSpeed;
            // Zeroing maxSpeed stops path movement during the lunge. The old value is kept for
            // EndCharge.
            AIPath.maxSpeed = 0;
            IsPathfinding = false;
        }

        _meleeAttackStartTime = Time.time;
    }

    // not in use right now.
    IEnumerator Co_RifleButt()
    {
        IsRifleButting = true;
        var targetPos = PlayerRef.GetPlayerPosition();
        while (TryGetDistanceToTargetPosition(targetPos, out var dir))
        {
            Rigidbody2D.velocity = dir * _moveSpeedWhileRifleButting;
            yield return null;
        }

        IsRifleButting = false;
    }

    // not in use right now.
    bool TryGetDistanceToTargetPosition(Vector3 targetPos, out Vector2 direction, float threshold = 0.1f)
    {
        var directionToPlayer = (Vector2)(targetPos - CenterPosition);
        direction = directionToPlayer.normalized;
        return directionToPlayer.magnitude > threshold;
    }

    public void MarkAsNotFiringRifle()
    {
        IsFiringRifle = false;
    }

    public void EndCharge()
    {
        IsRifleButting = false;

        if (AIPath != null)
        {
            // This restores whatever the last charge cached. Without an earlier ChargeAtPlayer,
            // that is 0.
            AIPath.maxSpeed = _cachedSpeed;
            IsPathfinding = true;
        }
    }
}
