/*
 * Handles a bomb that an enemy plants. Launch stores the damage and raises OnPlantBomb. Explode
 * looks for a player damageable within _explosionRadius and, if one is found, applies damage,
 * statuses and knockback to it. It then raises OnExploded and destroys the bomb, and destruction
 * passes this bomb to Gun.RemoveBullet. _hitPlayer and the room-cleared status can each stop the
 * hit from landing.
 */
using UnityEngine;
using UnityEngine.Events;

[DisallowMultipleComponent]
public class PlantBombAttack : EnemyWeapon
{
    /// <summary>
    /// Radius in world units, used by both the overlap query and the editor gizmo.
    /// </summary>
    [SerializeField, Min(0)] private float _explosionRadius = 0.5f;
    
    [Header("Events")]
    public UnityEvent OnPlantBomb;
    public UnityEvent OnExploded;
    
    /// <summary>
    /// Stays at its default until Launch runs, so an explosion before Launch deals that default
    /// damage.
    /// </summary>
    private float _damage;
    public SaboteurPlantBombWeapon Gun;
    
    public void Launch(float damage)
    {
        _damage = damage;
        OnPlantBomb?.Invoke();
    }
    
    private void Explode()
    {
        TryHitPlayer();
        OnExploded?.Invoke();
        // Destroying the object runs OnDestroy, which hands this bomb to Gun.RemoveBullet.
        Destroy(gameObject);
    }

    private void TryHitPlayer()
    {
        if (CalveDex.Managers.LevelManager.Services == null)
            return;

        // No damage once the room is cleared, and at most one hit per bomb because _hitPlayer
        // latches below.
        if (CalveDex.Managers.LevelManager.Services.RoomClearStatus == CalveDex.Managers.LevelManager.RoomStatus.Cleared || _hitPlayer)
            return;

        if (TryGetPlayerDamageableWithinRadius(out var damageable))
        {
            damageable.TakeDamage(_enemy, _damage, true, ignoreArmor: _ignoreArmor, damageType: DamageType.Contact);
            
            if (damageable is IPlayerStatusReceiver statusReceiver)
            {
                foreach (var status in _statusesToAfflict)
                    if (StatusAfflictionIsSuccessful(status)) 
                        statusReceiver.ApplyStatus(status.statusType);
            }

            if (damageable is IPlayerKnockbackReceiver knockbackReceiver)
            {
                // If no owner is set, falls back to the parent, then to the bomb itself, so a
                // knockback origin always exists.
                if (_owner == null)
                {
                    _owner = transform.parent;
                    if (_owner == null)
                        _owner = transform;
                }
                // Knockback below 0.1 in magnitude is skipped. Otherwise it pushes from the owner
                // toward the player: owner at (0,0), player origin at (3,4) and _knockback 2 give
                // (1.2,1.6).
                if (Mathf.Abs(_knockback) >= 0.1f && _owner != null)
                {
                    var direction = knockbackReceiver.KnockbackOriginPosition - (Vector2)_owner.position;
                    var knockback = direction.normalized * _knockback;
                    
                    knockbackReceiver.ReceiveKnockback(knockback);
                }
            }

            _hitPlayer = true;
        }
    }

    private void OnDestroy() => Gun.RemoveBullet(this);

    private bool TryGetPlayerDamageableWithinRadius(out IPlayerDamageable playerDamageable)
    {
        var colliders = Physics2D.OverlapCircleAll(transform.position, _explosionRadius);
        playerDamageable = null;
        // Returns the first collider in the overlap results that has an IPlayerDamageable; later
        // colliders are ignored.
        foreach (var collider in colliders)
        {
            if (collider.TryGetComponent(out playerDamageable))
                return true;
        }
        return false;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, _explosionRadius);
    }
}
