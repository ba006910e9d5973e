using CalveDex.Managers;
using CalveDex.Weapons;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Class <c>SinisterSymbiosisCurse</c> manage the projectile fired by the Sinister Symbiosis
/// mutual weapon.
/// </summary>
[DisallowMultipleComponent]
public class SinisterSymbiosisCurse : Weapon
{
    #region Private Variables
    /// <summary>
    /// Container <c>SinisterSymbiosisWeapon</c> which create the curse.
    /// </summary>
    private SinisterSymbiosisWeapon _weapon;

    /// <summary>
    /// Enemy which is currently cursed by the projectile.
    /// </summary>
    private Enemy _targetEnemy;

    [SerializeField]
    [Header("Local Dependencies")]
    private PlayerWeapon _playerWeapon;

    /// <summary>
    /// Time which passed since the weapon spawning.
    /// </summary>
    private float _timer;

    #region Events

    [SerializeField]
    [Header("Events")]
    private UnityEvent _onStart;

    #endregion
    #endregion

    /// <summary>
    /// Initialize the class with the required variables before activating the GameObject.
    /// </summary>
    /// <param name="weapon">Parent mutual weapon which spawned the projectile.</param>
    /// <param name="targetEnemy">Enemy which is currently cursed by the projectile.</param>
    public void Initialize(SinisterSymbiosisWeapon weapon, Enemy targetEnemy)
    {
        _weapon = weapon;
        _targetEnemy = targetEnemy;

        // Paired with the RemoveListener in OnDisable, which uses the same method.
        _targetEnemy.OnDead.AddListener(OnEnemyDeath);

        // Parenting to the enemy keeps the curse on it as it moves.
        transform.SetParent(_targetEnemy.transform);
        transform.position = _targetEnemy.CenterPosition;
    }

    private void Start()
    {
        _timer = 0f;
        _onStart?.Invoke();
    }

    private void Update()
    {
        // The timer pauses whenever the game is not in the Playing state.
        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
        {
            return;
        }

        // Unity's null check also catches an enemy destroyed without a death event.
        if (_targetEnemy == null)
        {
            Destroy(gameObject);
            return;
        }

        _timer += Time.deltaTime;
        // Strictly greater, so the curse can outlive Duration by up to one frame.
        if (_timer > Duration)
        {
            Destroy(gameObject);
        }
    }

    private void OnEnemyDeath()
    {
        Destroy(gameObject);
    }

    private void OnDisable()
    {
        // Pushes a living enemy away from the weapon. The direction is normalized, so only
        // KnockbackForce sets the speed.
        if (!_targetEnemy._isDead)
        {
            Vector2 knockbackVel = ((Vector2)(_targetEnemy.CenterPosition - _weapon.transform.position)).normalized * _weapon.KnockbackForce;
            _targetEnemy.Knockback(knockbackVel, _weapon.KnockbackDuration);
        }

        _targetEnemy.OnDead.RemoveListener(OnEnemyDeath);
        // Destroying here means that disabling the curse also ends it.
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        // A null weapon means Initialize never ran, so there is no weapon to notify.
        if (_weapon == null)
        {
            return;
        }

        // The enemy is released from the weapon before the weapon hears about the curse.
        if (_targetEnemy != null)
        {
            _weapon.RemoveTargetedEnemy(_targetEnemy);
        }

        _weapon.OnCurseDestroyed(this);
    }

    private void OnValidate()
    {
        if (_playerWeapon == null)
        {
            _playerWeapon = GetComponent<PlayerWeapon>();
        }
    }
}
