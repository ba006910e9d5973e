/*
 * Deals an enemy's damage to any IPlayerDamageable that enters its 2D trigger, then adds
 * chance-based statuses, knockback and hit events. Instant weapons hit once per entry. Lasting
 * weapons start a single coroutine that repeats the hit every 0.25 seconds until the stored target
 * leaves the trigger. OnEnable resets the per-activation state, so pooled objects start fresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

public class EnemyWeapon : MonoBehaviour
{
    [SerializeField] private protected Enemy _enemy;

    [SerializeField] protected StatusAffliction[] _statusesToAfflict;
    [SerializeField] protected float _knockback;
    [SerializeField] protected bool _ignoreArmor;
    [SerializeField] protected float _overrideDamage = -1;
    [SerializeField] protected float _knockbackTime = 1.5f;
    [SerializeField] protected DamageType damageType;
    [SerializeField] protected bool _immobilizeOnDamage;

    [Header("Events")]
    [SerializeField] protected UnityEvent _onHitPlayer;
    
    protected Transform _owner;
    protected bool _hitPlayer;
    public float DamageMultiplier { get; set; } = 1f;

    private Coroutine _dealDamageRoutine;
    private readonly WaitForSeconds _checkDamageBuffer = new WaitForSeconds(0.25f);
    private IPlayerDamageable _playerDamageable;
    public event System.Action PlayerHit;
    /// <summary>
    /// When set, replaces the owner-to-player push direction for every hit until it is cleared to
    /// null.
    /// </summary>
    public Vector2? OverrideKnockbackDirection { get; set; }

    private void OnEnable()
    {
        _hitPlayer = false;
        _dealDamageRoutine = null;
        _owner = transform.parent;
    }

    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        // Nothing is dealt once the current room is cleared, or while _hitPlayer is set.
        if (LevelManager.Services.RoomClearStatus == LevelManager.RoomStatus.Clear || _hitPlayer) return;

        if (!other.TryGetComponent<IPlayerDamageable>(out IPlayerDamageable playerDamageable))
            return;
        
        _playerDamageable = playerDamageable;

        if (damageType == DamageType.Lasting)
        {
            // The null check stops a second entry from starting a duplicate loop; the running loop
            // simply uses the newest target stored above.
            if (_dealDamageRoutine == null)
                _dealDamageRoutine = StartCoroutine(Co_CheckToDealDamage());
        }
        else
        {
            OnHitPlayer(playerDamageable);
        }
    }

    /// <summary>
    /// Hits immediately, then once per 0.25 s; the loop ends at the first check after
    /// OnTriggerExit2D clears the target, and clearing the handle lets a later entry start a new
    /// loop.
    /// </summary>
    private IEnumerator Co_CheckToDealDamage()
    {
        while (_playerDamageable != null)
        {
            OnHitPlayer(_playerDamageable);
            yield return _checkDamageBuffer;
        }

        _dealDamageRoutine = null;
    }

    protected virtual void OnTriggerExit2D(Collider2D other)
    {
        if (!other.TryGetComponent(out IPlayerDamageable playerDamageable))
            return;
        
        // Only the stored target's exit ends lasting damage; another damageable leaving the
        // trigger does not.
        if (playerDamageable != _playerDamageable)
            return;

        _playerDamageable = null;
    }

    private void OnHitPlayer(IPlayerDamageable playerDamageable)
    {
        float damage = GetDamage();
        playerDamageable.TakeDamage(_enemy, damage,true, _ignoreArmor, DamageType.Contact);

        if (playerDamageable is IPlayerStatusReceiver statusReceiver)
        {
            foreach (StatusAffliction status in _statusesToAfflict)
            {
                if (StatusAfflictionIsSuccessful(status))
                {
                    statusReceiver.ApplyStatus(status.statusType);
                }
            }
        }

        if (playerDamageable is IPlayerKnockbackReceiver knockbackReceiver)
        {
            // _owner is refilled lazily and falls back to this transform when there is no parent,
            // so the direction below always has an origin.
            if (_owner == null)
            {
                _owner = transform.parent;

                if (_owner == null)
                    _owner = transform;
            }

            // Magnitudes under 0.1 of either sign count as no knockback.
            if (Mathf.Abs(_knockback) >= 0.1f && _owner != null)
            {
                Vector2 direction = GetKnockbackDirection(knockbackReceiver);

                // Normalizing lets _knockback alone set the strength; e.g. direction (3,4) with
                // _knockback 2 gives (1.2,1.6).
                Vector2 knockback = direction.normalized * _knockback;
                knockbackReceiver.ReceiveKnockback(knockback);
            }
        }

        PlayerHit?.Invoke();
        _onHitPlayer?.Invoke();
    }

    private Vector2 GetKnockbackDirection(IPlayerKnockbackReceiver knockbackReceiver)
    {
        if (OverrideKnockbackDirection != null) 
            return OverrideKnockbackDirection.Value;
        
        // The vector runs from the owner to the receiver's knockback origin, so the player is
        // pushed away from the owner.
        return knockbackReceiver.KnockbackOriginPosition - (Vector2)_owner.position;
    }

    protected bool StatusAfflictionIsSuccessful(StatusAffliction statusToAfflict)
    {
        // afflictionChance is a percentage: with 25, a roll below 25 in the 0–100 range succeeds
        // about one time in four.
        return UnityEngine.Random.Range(0f,100f) < statusToAfflict.afflictionChance;
    }

    /// <summary>
    /// Any non-negative _overrideDamage replaces the enemy's damage, and the default -1 switches it
    /// off; e.g. override 10, multiplier 1.5 and global modifier 2 give 30. Without an enemy the
    /// base is 1, and DamageMultiplier is not applied.
    /// </summary>
    protected float GetDamage()
    {
        if (_overrideDamage >= 0)
        {
            return _overrideDamage * DamageMultiplier * EnemyManager.Services.FinalGlobalDamageModifier;
        }

        if (_enemy == null) return 1 * EnemyManager.Services.FinalGlobalDamageModifier;
        
        return _enemy.Damage * DamageMultiplier * EnemyManager.Services.FinalGlobalDamageModifier;
    }

    /// <summary>
    /// Editor-time fill-in: when nothing is assigned, takes the nearest Enemy among the parents,
    /// inactive ones included.
    /// </summary>
    private void OnValidate()
    {
        if (_enemy == null)
            _enemy = GetComponentInParent<Enemy>(true);
    }
}
