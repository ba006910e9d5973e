/*
 * Flies a rocket toward a fixed point and explodes it on destruction. Launch stores the target,
 * speed and damage. FixedUpdate moves the rocket and destroys it near the target or the player.
 * OnDestroy then runs the explosion, which damages, afflicts and knocks back a player found within
 * the radius, and removes the rocket from its launcher's list. Any destroy, including the
 * launcher's cleanup, triggers the explosion.
 */
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

[DisallowMultipleComponent]
public class RocketProjectileEnemyWeapon : EnemyWeapon
{
    // Events
    [Header("Events")]
    public UnityEvent OnLaunched;
    public UnityEvent OnExploded;

    //Gun
    [Header("Runtime-set Dependencies")]
    public RocketLauncherWeapon Gun;

    // Movement Settings
    [Header("Settings")]
    [SerializeField][Min(0.0f)] private float _minDistanceFromTargetPositionToExplodeX = 0.1f;
    /// <summary>
    /// Both thresholds are compared against full 2D distances.
    /// </summary>
    [SerializeField][Min(0.0f)] private float _minDistanceFromPlayerToExplodeX = 0.1f;

    // Explosion Settings
    [Min(0.0f)][SerializeField] private float _explosionRadius = 0.5f;

    // Runtime variables
    private Vector2 _targetPosition;
    private float _speed;
    private float _damage;

    public void Launch(Vector2 targetPosition, float speed, float damage)
    {
        _targetPosition = targetPosition;
        _speed = speed;
        _damage = damage;

        OnLaunched?.Invoke();
    }

    private void FixedUpdate()
    {
        // Crash into target position
        var transform1 = transform;
        var position = transform1.position;
        
        var speedByGlobalModifier = _speed * EnemyManager.Services.FinalGlobalProjectileSpeedModifier;
        // Inside FixedUpdate, Time.deltaTime is the fixed step. With speed 4, a modifier of 1.5
        // and a step of 0.02, the rocket moves 0.12 per step. MoveTowards never overshoots, so at
        // the latest the rocket is destroyed on reaching the target.
        var nextPosition = Vector2.MoveTowards(position, _targetPosition, speedByGlobalModifier * Time.deltaTime);
        // Only x and y move; the spawn z is kept.
        var nextPosition3 = new Vector3(nextPosition.x, nextPosition.y, position.z);
        transform1.position = nextPosition3;

        // Explode when close enough to the target position or the player
        var targetDistanceX = ((Vector2)nextPosition3 - _targetPosition).magnitude;
        var playerDistanceX = ((Vector2)(nextPosition3 - CharacterController.Services.GetPlayerPosition())).magnitude;
        if (targetDistanceX <= _minDistanceFromTargetPositionToExplodeX || playerDistanceX <= _minDistanceFromPlayerToExplodeX)
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        Explode();
        Gun.RemoveBullet(this);
    }

    // Explosion
    private void Explode()
    {
        TryHitPlayer();
        OnExploded.Invoke();
    }

    private void TryHitPlayer()
    {
        if (LevelManager.Services == null)
        {
            return;
        }

        // _hitPlayer lets each rocket damage the player at most once. It is set only after a
        // player damageable was found.
        if (LevelManager.Services.RoomClearStatus == LevelManager.RoomStatus.Cleared || _hitPlayer)
        {
            return;
        }
        
        if (!TryGetPlayerDamageableWithinRadius(out var playerDamageable1))
        {
            return;
        }
        
        playerDamageable1.TakeDamage(_enemy, _damage, true, _ignoreArmor, DamageType.Contact);

        if (playerDamageable1 is IPlayerStatusReceiver statusReceiver)
        {
            // Each affliction is rolled separately, so one hit can apply none, some or all of
            // them.
            foreach (var statusAffliction in _statusesToAfflict)
            {
                if (StatusAfflictionIsSuccessful(statusAffliction))
                {
                    statusReceiver.ApplyStatus(statusAffliction.statusType);
                }
            }
        }

        if (playerDamageable1 is IPlayerKnockbackReceiver knockbackReceiver)
        {
            // Try to setup Owner if none is provided (definitely not the best way to do things, but this is the path of least effort)
            if (_owner == null)
            {
                // Without an owner, the knockback origin falls back to the parent, or else to this
                // rocket.
                _owner = transform.parent;

                if (_owner == null)
                {
                    _owner = transform;
                }
            }
            
            // Knockback below 0.1 in magnitude is skipped. Otherwise the push points from the
            // owner to the player's knockback origin, scaled to _knockback: an owner at (0, 0), an
            // origin at (3, 4) and a knockback of 2 give (1.2, 1.6).
            if (Mathf.Abs(_knockback) >= 0.1f && _owner != null)
            {
                var direction = (knockbackReceiver.KnockbackOriginPosition - (Vector2)_owner.position);
                var finalDirection = direction.normalized * _knockback;
                knockbackReceiver.ReceiveKnockback(finalDirection);
            }
        }
        _hitPlayer = true;
    }

    private bool TryGetPlayerDamageableWithinRadius(out IPlayerDamageable playerDamageable)
    {
        var circleCastPosition = (Vector2)transform.position;
        var circleCastSize = _explosionRadius;
        var hits = Physics2D.OverlapCircleAll(circleCastPosition, circleCastSize);
        playerDamageable = null;

        // Only the first collider in the overlap result that has an IPlayerDamageable is used.
        foreach (var hit in hits)
        {
            if (hit.TryGetComponent(out playerDamageable))
            {
                return true;
            }
        }

        return false;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, _explosionRadius);
    }
}
