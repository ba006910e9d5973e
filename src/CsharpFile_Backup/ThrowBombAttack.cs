/*
 * Moves a thrown bomb straight toward a target point and destroys it once it is within a set
 * distance of that point or of the player. Destroying it, by that check or otherwise, runs
 * OnDestroy, which explodes the bomb and removes it from its weapon's bullet list. The explosion
 * damages the first player damageable within the radius, unless the room is cleared or it already
 * hit, then rolls each status and applies knockback away from the owner.
 */
using UnityEngine;
using UnityEngine.Events;
using CalveDex.Managers;

[DisallowMultipleComponent]
public class ThrowBombAttack : BulletEnemyWeapon
{
    [SerializeField, Min(0f)] private float _explosionRadius = 0.5f;
    [SerializeField, Min(0f)] private float _minDistanceFromPlayerToExplodeX = 0.1f;
    [SerializeField, Min(0f)] private float _minDistanceFromTargetPositionToExplodeX = 0.1f;

    [Header("Events")]
    public UnityEvent OnExploded;

    private Vector2 _targetPosition;
    private float _speed;

    public SuperSaboteurThrowBombWeapon weaponGun;

    /// <summary>
    /// Launch the bomb towards a target position
    /// </summary>
    public void Launch(Vector2 targetPosition, float speed, float damage)
    {
        // Launch must run before the first Update, because Update moves toward _targetPosition at
        // _speed.
        _targetPosition = targetPosition;
        _speed = speed;
        _damage = damage;

        OnLaunched?.Invoke();
    }

    private void Update()
    {
        // Current projectile position
        Vector3 currentProjPos = transform.position;

        // Move towards target
        Vector2 projPos2D = Vector2.MoveTowards(currentProjPos, _targetPosition, _speed * Time.deltaTime);
        // Keeps the original z so only x and y change.
        transform.position = new Vector3(projPos2D.x, projPos2D.y, currentProjPos.z);

        // Check some conditions to explode (?)
        Vector2 distFromTargetPos = (Vector2)transform.position - _targetPosition;
        Vector2 distFromPlayerPos = transform.position - CharacterController.Services.GetPlayerPosition();
        float distMagFromTargetPos = distFromTargetPos.magnitude;
        float distMagFromPlayerPos = distFromPlayerPos.magnitude;

        // Either condition destroys the bomb, and the explosion then happens in OnDestroy.
        if(distMagFromTargetPos <= _minDistanceFromTargetPositionToExplodeX)
        {
            Destroy(this.gameObject);
            return;
        }

        if(distMagFromPlayerPos <= _minDistanceFromPlayerToExplodeX)
        {
            Destroy(this.gameObject);
            return;
        }
    }

    private void Explode()
    {
        TryHitPlayer();
        OnExploded?.Invoke();
        Destroy(this.gameObject);
    }

    private void TryHitPlayer()
    {
        LevelManager levelManager = LevelManager.Services;
        if (levelManager == null) { return; }

        // No damage once the room is cleared, and at most one hit per bomb.
        if (levelManager.RoomClearStatus == LevelManager.RoomStatus.Cleared
            || _hitPlayer) { return; }

        if(!TryGetPlayerDamageableWithinRadius(out IPlayerDamageable playerDamageable)) { return; }

        // The explosion deals contact damage on behalf of _enemy.
        playerDamageable.TakeDamage(_enemy, _damage, true, _ignoreArmor, DamageType.Contact);

        //Apply status
        if (playerDamageable is IPlayerStatusReceiver playerStatusReceiver)
        {
            // Apply all statuses if needed
            foreach (var status in _statusesToAfflict)
            {
                // Each status is rolled on its own, so any subset of them can land.
                if (StatusAfflictionIsSuccessful(status)) { playerStatusReceiver.ApplyStatus(status.statusType); }
            }
        }

        //Apply Knockback to player
        if(playerDamageable is IPlayerKnockbackReceiver playerKnockback)
        {
            // Knockback origin falls back to the parent, then to the bomb itself, when no owner is
            // set.
            if(_owner == null)
            {
                _owner = transform.parent;
                if(_owner == null) { _owner = transform;  }
            }

            // Knockback below 0.1 in magnitude is skipped; direction runs from the owner to the
            // player's knockback origin.
            if(Mathf.Abs(_knockback) >= 0.1f && _owner != null)
            {
                Vector2 bulletDirFromOwner = playerKnockback.KnockbackOriginPosition - (Vector2)_owner.position;
                Vector2 knockbackToApply = bulletDirFromOwner.normalized * _knockback;

                playerKnockback.ReceiveKnockback(knockbackToApply);
            }
        }

        _hitPlayer = true;
    }

    private bool TryGetPlayerDamageableWithinRadius(out IPlayerDamageable playerDamageable)
    {
        Collider2D[] colliders = Physics2D.OverlapCircleAll(this.transform.position, _explosionRadius);

        playerDamageable = null;

        foreach (var collider in colliders)
        {
            // Returns the first collider in the overlap that has an IPlayerDamageable; the order
            // is whatever OverlapCircleAll returns.
            if(!collider.TryGetComponent<IPlayerDamageable>(out playerDamageable)) { continue; } //Not damageable; continue

            return true;
        }

        return false;
    }

    private void OnDestroy()
    {
        // Every destruction of the bomb, for any reason, triggers the explosion before it leaves
        // its weapon's bullet list.
        Explode();
        weaponGun.RemoveBullet(this);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(this.transform.position, _explosionRadius);
    }
}
