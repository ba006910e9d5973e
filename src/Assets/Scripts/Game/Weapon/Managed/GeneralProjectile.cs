/*
 * Drives a projectile in one of two modes chosen by the Initialize overloads: launched with a
 * velocity and a knockback origin, or attached to an enemy, re-centred on it every physics step
 * and destroyed when that enemy dies. Whenever its GeneralDamageDealer reports an enemy hit, it
 * can spawn a follow-up projectile that sticks to that enemy, plus an impact explosion. Both are
 * created through the managed object manager passed to Initialize. The familiar set by SetFamiliar
 * goes to the damage dealer and is handed on to these spawned objects.
 */
using CalveDex.Weapons;
using CalveDex.Weapons.Interfaces;
using CalveDex.Pawns;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// A general weapon projectile that can be used for projectiles fired by Mira, enemies, or familiars.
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
public class GeneralProjectile : MonoBehaviour, IDamageableHandler
{
    [Header("Asset Dependencies - Optional")]

    [Tooltip("Explosion to instantiate on impact")]
    [SerializeField] private GeneralExplosion _onImpactExplosionPrefab;

    [SerializeField] private GeneralProjectile _onImpactFollowProjectilePrefab;

    [Header("Local Dependencies")]

    [SerializeField] private FamiliarStatsInjectorBinder _statsInjectorBinder;
    [SerializeField] private Rigidbody2D _rigidbody;
    [SerializeField] private DamageOverTimeAddon _damageOverTimeAddon;
    [SerializeField] private GeneralKnockbackDealer _knockbackDealer;
    [SerializeField] private GeneralDamageDealer _damageDealer;

    [Header("Settings")]

    [Tooltip("Otherwise, use projectile's position as explosion's position")]
    [SerializeField] private bool _useEnemyPositionAsExplosionPosition;

    // Injected variables
    private GeneralManagedObjectManager _managedObjectManager;
    /// <summary>
    /// Set only by the follow-mode overload; a non-null value makes FixedUpdate track this enemy.
    /// </summary>
    private Enemy _followEnemy;
    /// <summary>
    /// Passed to spawned explosions; stays null unless SetFamiliar is called.
    /// </summary>
    private Familiar _familiar;

    private void OnEnable()
    {
        // Subscribed on enable and removed on disable, so hits are handled only while the object
        // is active.
        _damageDealer.AfterEnemyDamaged += OnAfterEnemyDamaged;
    }



    #region Initialization

    /// <summary>
    /// Launch mode; _managedObjectManager must be set here before any hit, since the impact handler
    /// uses it to spawn objects.
    /// </summary>
    public void Initialize(Transform originTransform, Vector2 velocity, GeneralManagedObjectManager managedObjectManager)
    {
        _managedObjectManager = managedObjectManager;
        _knockbackDealer.KnockbackOriginTransform = originTransform;
        _rigidbody.velocity = velocity;
    }

    public void Initialize(Enemy followEnemy, GeneralManagedObjectManager managedObjectManager)
    {
        _managedObjectManager = managedObjectManager;
        _followEnemy = followEnemy;
        // Parenting carries the projectile with the enemy between physics steps, while FixedUpdate
        // snaps it to the enemy's centre each step.
        transform.SetParent(_followEnemy.transform);

        // Removed again in OnDestroy, so the enemy's death event keeps no reference to a destroyed
        // projectile.
        _followEnemy.OnDead.AddListener(OnFollowEnemyDied);
    }

    public void SetFamiliar(Familiar familiar)
    {
        _familiar = familiar;
        if (_damageDealer != null)
        {
            _damageDealer.Familiar = familiar;
        }
    }

    private void OnFollowEnemyDied() =>
        Destroy(gameObject);

    #endregion

    #region Updates

    private void FixedUpdate()
    {
        if (_followEnemy != null)
        {
            transform.position = _followEnemy.CenterPosition;
        }
    }

    #endregion



    #region Damageables
    public void AddDamageable(IDamageable enemy) => _damageOverTimeAddon.AddDamageable(enemy);
    public void RemoveDamageable(IDamageable enemy) => _damageOverTimeAddon.RemoveDamageable(enemy);
    public void ClearAll() => _damageOverTimeAddon.ClearAll();

    #endregion

    private void OnAfterEnemyDamaged(Enemy enemy)
    {
        // Skipped for an enemy already marked dead, so no follow projectile is attached to a dying
        // target.
        if (_onImpactFollowProjectilePrefab != null && !enemy._isDead)
        {
            GeneralProjectile generalProjectile = _managedObjectManager.InstantiateManagedObject(
                _onImpactFollowProjectilePrefab,
                enemy.CenterPosition,
                Quaternion.identity);

            generalProjectile.Initialize(enemy, _managedObjectManager);

            // The follow projectile takes the familiar from this projectile's damage dealer, not
            // from _familiar; SetFamiliar sets both together.
            if (generalProjectile.TryGetComponent(out GeneralDamageDealer damageDealer))
            {
                damageDealer.Familiar = _damageDealer.Familiar;
            }
        }

        if (_onImpactExplosionPrefab != null)
        {
            Vector3 positionToSpawnDamageDealer =
                _useEnemyPositionAsExplosionPosition ? enemy.CenterPosition : transform.position;

            _managedObjectManager.InstantiateManagedObject(
                _onImpactExplosionPrefab,
                positionToSpawnDamageDealer,
                Quaternion.identity)
                .Initialize(_familiar);
        }
    }

    private void OnDisable()
    {
        _damageDealer.AfterEnemyDamaged -= OnAfterEnemyDamaged;
    }

    private void OnDestroy()
    {
        // Only follow-mode projectiles registered on an enemy's death event.
        if (_followEnemy != null)
        {
            _followEnemy.OnDead.RemoveListener(OnFollowEnemyDied);
        }
    }

    #region Inspector Helper Functions

    private void OnValidate()
    {
        if (_statsInjectorBinder == null)
        {
            _statsInjectorBinder = GetComponent<FamiliarStatsInjectorBinder>();
        }

        if (_rigidbody == null)
        {
            _rigidbody = GetComponent<Rigidbody2D>();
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
