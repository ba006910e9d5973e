using CalveDex.Managers;
using CalveDex.Weapons;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Class <c>VoodooDollCurse</c> manage the curse debuff applied by the Voodoo Doll weapon.
/// </summary>
[DisallowMultipleComponent]
public class VoodooDollCurse : Weapon
{
    #region Private Variables
    /// <summary>
    /// Container <c>VoodooDollWeapon</c> which applied this curse.
    /// </summary>
    private VoodooDollWeapon _voodooDollWeapon;

    /// <summary>
    /// Enemy which is currently cursed.
    /// </summary>
    private Enemy _targetEnemy;

    [Header("Local Dependencies")]
    [SerializeField]
    private CircleCollider2D _circleCollider2D;
    [SerializeField]
    private PlayerWeapon _playerWeapon;

    /// <summary>
    /// Time which passed since the weapon spawning.
    /// </summary>
    private float _timer;

    #region Events
    [Header("Events")]
    [SerializeField]
    private UnityEvent _onStart;
    #endregion
    #endregion

    private void OnEnable()
    {
        // Paired with the unsubscribe in OnDisable.
        _playerWeapon.AfterEnemyDamaged += OnAfterEnemyDamaged;
    }

    /// <summary>
    /// Initialize the class with the required variables before activating the GameObject.
    /// </summary>
    /// <param name="voodooDollWeapon">Parent mutual weapon which spawned the curse.</param>
    /// <param name="targetEnemy">Enemy which is currently cursed.</param>
    public void Initialize(VoodooDollWeapon voodooDollWeapon, Enemy targetEnemy)
    {
        _voodooDollWeapon = voodooDollWeapon;
        _targetEnemy = targetEnemy;

        _targetEnemy.OnDead.AddListener(OnEnemyDeath);

        transform.SetParent(_targetEnemy.transform);
        transform.position = _targetEnemy.CenterPosition;
    }

    private void OnAfterEnemyDamaged(Enemy enemy)
    {
        // Only lethal hits from this curse's own PlayerWeapon count, and only once the curse is
        // evolved.
        if (!enemy._isDead)
        {
            return;
        }

        if (!IsEvolved)
        {
            return;
        }

        _voodooDollWeapon.ReduceLifeTimerOfAllCurses(1f);
    }

    private void Start()
    {
        // The runtime radius comes from RadiusSecondary. OnValidate sets it from Data in the
        // editor.
        _circleCollider2D.radius = RadiusSecondary;
        _timer = 0f;
        _onStart?.Invoke();
    }

    private void Update()
    {
        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
        {
            return;
        }

        if (_targetEnemy == null)
        {
            Destroy(gameObject);
            return;
        }

        _timer += Time.deltaTime;
        if (_timer > Duration)
        {
            Destroy(gameObject);
        }
    }

    public void ReduceLifeTimer(float value)
    {
        // Lowering elapsed time lengthens the remaining life. The clamp keeps it within 0 to
        // Duration, so 0.4 minus 1 gives 0.
        _timer = Mathf.Clamp(_timer - value, 0f, Duration);
    }

    private void OnEnemyDeath()
    {
        Destroy(gameObject);
    }

    private void OnDisable()
    {
        _playerWeapon.AfterEnemyDamaged -= OnAfterEnemyDamaged;
        // Relies on Initialize having set _targetEnemy before the curse is disabled.
        _targetEnemy.OnDead.RemoveListener(OnEnemyDeath);
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        if (_voodooDollWeapon == null)
        {
            return;
        }

        if (_targetEnemy != null)
        {
            _voodooDollWeapon.RemoveTargetedEnemy(_targetEnemy);
        }

        _voodooDollWeapon.OnCurseDestroyed(this);
    }

    private void OnValidate()
    {
        if (_circleCollider2D == null)
        {
            _circleCollider2D = GetComponent<CircleCollider2D>();
        }

        if (_playerWeapon == null)
        {
            _playerWeapon = GetComponent<PlayerWeapon>();
        }

        // If statter data not defined, skip.
        if (Data == null)
        {
            // Without statter data there is no radius to copy.
            return;
        }

        _circleCollider2D.radius = Data.RadiusSecondary;
    }
}
