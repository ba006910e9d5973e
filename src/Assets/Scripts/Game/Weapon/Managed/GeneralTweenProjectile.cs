/*
 * Moves a projectile to a fixed target point with a DOTween tween, then spawns an optional
 * explosion there and destroys itself. Initialize must run before Start, since Start reads the
 * target and the hit handler needs the managed object manager. During the flight, each enemy hit
 * reported by the GeneralDamageDealer can spawn a follow projectile attached to that enemy and an
 * on-hit explosion. Both carry the familiar set through SetFamiliar. Null checks on the knockback
 * and damage dealers let the prefab leave them out.
 */
using System.Collections;
using DG.Tweening;
using CalveDex.Pawns;
using CalveDex.Weapons;
using UnityEngine;

/// <summary>
/// A general weapon projectile that uses DOTween to move to a target position.
///
/// You should use the public Initialize() to initialize important variables (e.g. originTransform to
/// workaround local parenting) before calling SetActive(true) to activate this GameObject.
///
/// Call SetFamiliar() to optionally initialize variables if this is a familiar projectile.
///
/// Requires the following scripts:
/// - <see cref="DamageOverTimeAddon"/> (e.g. Because a Shotgun blast (weapon) is actually composed
///   of multiple projectiles (i.e. Homing Bullets) (hence projectile "blast")
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(FamiliarStatsInjectorBinder))]
public class GeneralTweenProjectile : MonoBehaviour, IDamageableHandler
{
    [SerializeField]
    [Header("Asset Dependencies - Optional")]
    [Tooltip("Explosion to instantiate on impact")]
    private GeneralExplosion _onTargetPositionReachedExplosionPrefab;

    [SerializeField] private GeneralExplosion _onEnemyHitExplosionPrefab;
    [SerializeField] private GeneralProjectile _onImpactFollowProjectilePrefab;

    [Header("Local Dependencies")]

    [SerializeField] private FamiliarStatsInjectorBinder _statsInjectorBinder;
    [SerializeField] private DamageOverTimeAddon _damageOverTimeAddon;
    [SerializeField] private GeneralKnockbackDealer _knockbackDealer;
    [SerializeField] private GeneralDamageDealer _damageDealer;

    [Header("Settings")]

    [Tooltip("Otherwise, use projectile's position as explosion's position")]
    [SerializeField] private bool _useEnemyPositionAsExplosionPosition;

    /// <summary>
    /// Seconds the tween takes to reach the target; the inspector keeps it at zero or above.
    /// </summary>
    [Min(0)]
    [SerializeField] private float _tweenDuration = 1f;

    [SerializeField] private Ease _tweenEase = Ease.Linear;

    // Injected variables
    private GeneralManagedObjectManager _managedObjectManager;
    /// <summary>
    /// Stays at (0, 0) unless Initialize sets it, so an uninitialised projectile heads for the
    /// world origin.
    /// </summary>
    private Vector2 _targetPosition;
    /// <summary>
    /// Null unless SetFamiliar is called, in which case spawned explosions and follow projectiles
    /// receive null.
    /// </summary>
    private Familiar _familiar;

    private void OnEnable()
    {
        if (_damageDealer != null)
        {
            _damageDealer.AfterEnemyDamaged += OnAfterEnemyDamaged;
        }
    }

    public void Initialize(Transform originTransform, Vector2 targetPosition, GeneralManagedObjectManager managedObjectManager)
    {
        _managedObjectManager = managedObjectManager;

        if (_knockbackDealer != null)
        {
            _knockbackDealer.KnockbackOriginTransform = originTransform;
        }
        _targetPosition = targetPosition;
    }

    #region Initialization

    public void SetFamiliar(Familiar familiar)
    {
        _familiar = familiar;
        if (_damageDealer != null)
        {
            _damageDealer.Familiar = familiar;
        }
    }

    #endregion

    private IEnumerator Start()
    {
        // Only x and y come from the target; z is forced to 10, so the tween also moves the
        // projectile to that depth. Example: a target of (3, 4) becomes (3, 4, 10).
        Vector3 targetPos = new(_targetPosition.x, _targetPosition.y, 10);

        // The coroutine waits here until the tween completes; enemy hits along the way are handled
        // by OnAfterEnemyDamaged meanwhile.
        yield return transform.DOMove(targetPos, _tweenDuration).SetEase(_tweenEase).WaitForCompletion();

        // Uses targetPos, so the explosion lands at the tween's end point with a z of 10.
        if (_onTargetPositionReachedExplosionPrefab != null)
        {
            _managedObjectManager.InstantiateManagedObject(
                _onTargetPositionReachedExplosionPrefab,
                targetPos,
                Quaternion.identity)
                .Initialize(_familiar);
        }

        // Runs after arrival whether or not an explosion was spawned.
        Destroy(gameObject);
    }

    #region Damageables
    public void AddDamageable(IDamageable enemy) => _damageOverTimeAddon.AddDamageable(enemy);
    public void RemoveDamageable(IDamageable enemy) => _damageOverTimeAddon.RemoveDamageable(enemy);
    public void ClearAll() => _damageOverTimeAddon.ClearAll();

    #endregion

    #region Event Subscribers
    private void OnAfterEnemyDamaged(Enemy enemy)
    {
        // Skipped for enemies already marked dead.
        if (_onImpactFollowProjectilePrefab != null && !enemy._isDead)
        {
            GeneralProjectile generalProjectile = _managedObjectManager.InstantiateManagedObject(
                _onImpactFollowProjectilePrefab,
                enemy.CenterPosition,
                Quaternion.identity);

            // The familiar is assigned before Initialize attaches the follow projectile to the
            // enemy.
            GeneralDamageDealer followDamageDealer = generalProjectile.GetComponent<GeneralDamageDealer>();
            if (followDamageDealer != null)
            {
                followDamageDealer.Familiar = _familiar;
            }

            generalProjectile.Initialize(enemy, _managedObjectManager);
        }

        if (_onEnemyHitExplosionPrefab != null)
        {
            // Uses the enemy's centre or the projectile's current point along its path.
            Vector3 positionToSpawnDamageDealer =
                _useEnemyPositionAsExplosionPosition ? enemy.CenterPosition : transform.position;

            _managedObjectManager.InstantiateManagedObject(
                _onEnemyHitExplosionPrefab,
                positionToSpawnDamageDealer,
                Quaternion.identity)
                .Initialize(_familiar);
        }
    }

    #endregion

    private void OnDisable()
    {
        if (_damageDealer != null)
        {
            _damageDealer.AfterEnemyDamaged -= OnAfterEnemyDamaged;
        }
    }

    #region Inspector Helper Functions

    private void OnValidate()
    {
        if (_statsInjectorBinder == null)
        {
            _statsInjectorBinder = GetComponent<FamiliarStatsInjectorBinder>();
        }

        if (_damageOverTimeAddon == null)
        {
            _damageOverTimeAddon = GetComponent<DamageOverTimeAddon>();
        }

        if (_knockbackDealer == null)
        {
            _knockbackDealer = GetComponent<GeneralKnockbackDealer>();
        }

        if (_damageDealer == null)
        {
            _damageDealer = GetComponent<GeneralDamageDealer>();
        }
    }

    #endregion
}
