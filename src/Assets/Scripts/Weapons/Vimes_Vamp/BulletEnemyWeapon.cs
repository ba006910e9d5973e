/*
 * Enemy bullet that is launched with a velocity and damage. It is destroyed by whichever comes
 * first: hitting a player damageable, moving more than MaxDistance from where it was enabled, or
 * _delayDespawnTime seconds after Launch. A hit deals _damage as projectile damage and rolls each
 * configured ailment. On destruction it calls Gun.RemoveBullet.
 */
using System.Collections;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class BulletEnemyWeapon : EnemyWeapon
{
    [Header("Settings")]
    [SerializeField] private float _delayDespawnTime;
    [Header("Events")]
    public UnityEvent OnLaunched;
    public GunWeapon Gun;
    public float _damage;

    [FormerlySerializedAs("maxDistance")]
    [SerializeField] [FormerlySerializedAs("_maxDistance")]
    public float MaxDistance = 20f;
    
    protected Rigidbody2D Rigidbody2D;
    
    private Vector2 _startPosition;
    
    private void Awake()
    {
        Rigidbody2D = GetComponent<Rigidbody2D>();
    }

    private void FixedUpdate()
    {
        // Measured from the position stored in OnEnable: with MaxDistance 20, a bullet enabled at
        // (0, 0) goes once it is past 20 units.
        if (Vector2.Distance(_startPosition, transform.position) > MaxDistance)
        {
            Destroy(gameObject);
        }
    }

    private void OnEnable()
    {
        damageType = DamageType.Projectile;
        _startPosition = transform.position;
    }

    protected override void OnTriggerEnter2D(Collider2D other)
    {
        // Deals nothing once the room is cleared. _hitPlayer blocks a second hit before Destroy
        // completes at the end of the frame.
        if (LevelManager.Services.RoomClearStatus == LevelManager.RoomStatus.Cleared ||
            _hitPlayer)
        {
            return;
        }

        if (!other.TryGetComponent<IPlayerDamageable>(out var damageable)) return;
        
        damageable.TakeDamage(_enemy, _damage, true, damageType: damageType);               
        
        if (other.TryGetComponent<IPlayerStatusReceiver>(out var receiver))
        {
            foreach (var ailment in _statusesToAfflict)
            {
                // Each ailment rolls on its own, so several can land from one hit.
                if (StatusAfflictionIsSuccessful(ailment))
                {
                    receiver.ApplyStatus(ailment.statusType);
                }
            }
        }

        _hitPlayer = true;

        // Cancels the pending delayed-despawn coroutine before destroying.
        StopAllCoroutines();

        Destroy(gameObject);
    }

    private IEnumerator Co_DelayedDespawn()
    {
        yield return new WaitForSeconds(_delayDespawnTime);
        Destroy(gameObject);
    }

    public void Launch(Vector2 velocity, float damage)
    {
        // Example: velocity (0, 5) with a modifier of 1.2 becomes (0, 6).
        Rigidbody2D.velocity = velocity * EnemyManager.Services.FinalGlobalProjectileSpeedModifier;
        _damage = damage;
        OnLaunched?.Invoke();

        StartCoroutine(Co_DelayedDespawn());
    }

    private void OnDestroy()
    {
        // Skips the call when no Gun was assigned.
        if (Gun != null)
        {
            Gun.RemoveBullet(this);
        }
    }
}
