using CalveDex.Pawns;
using CalveDex.Weapons;
using CalveDex.Weapons.Interfaces;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// This class is for weapons that damage the objects they hit in radius.
/// </summary>
[DisallowMultipleComponent]
public class GeneralExplosion : MonoBehaviour, IDamageableHandler, IHaveRadius, IHaveDuration, IHavePierce
{
    /// <summary>
    /// strict damageable handling is employed to avoid using GetComponent<> or performing tag checks which would
    /// hurt performance for something that could easily trigger several times a frame
    /// </summary>
    #region IDamageableHandler impl

    public void AddDamageable(IDamageable enemy)
    {
        // Every handler call is forwarded, so _damageOverTimeAddon must be assigned.
        _damageOverTimeAddon.AddDamageable(enemy);
    }

    public void RemoveDamageable(IDamageable enemy)
    {
        _damageOverTimeAddon.RemoveDamageable(enemy);
    }

    public void ClearAll()
    {
        _damageOverTimeAddon.ClearAll();
    }

    #endregion

    [Header("Local Dependencies")]
    [SerializeField] private GeneralDamageDealer _damageDealer;
    [SerializeField] private GeneralDamageOverTimeAddon _damageOverTimeAddon;
    [SerializeField] private GeneralKnockbackDealer _knockbackDealer;

    [Header("Settings")]
    [SerializeField] private bool _isHitDamageableOnStart = true;
    [SerializeField] private bool _isHitOnlyNonEnemyDamageablesOnStart = true;
    [SerializeField] private bool _destroySelfAfterDuration;
    [SerializeField] private bool _destroySelfAfterPierceAtStart = false;

    [field: SerializeField]
    public WeaponType RadiusType { get; private set; }

    [field: SerializeField]
    public WeaponType DurationType { get; private set; }

    public float Radius { private get; set; }
    public float RadiusOriginal { private get; set; }

    public int Pierce { get; set; }
    public float Duration { get; set; }

    [Header("Events")]
    [SerializeField] private UnityEvent _onAttack;

    public void Initialize(Familiar familiar = null)
    {
        if (_knockbackDealer != null)
        {
            // Pushes enemies away from the explosion's own position.
            _knockbackDealer.KnockbackOriginTransform = transform;
        }

        if (_damageDealer != null)
        {
            _damageDealer.Familiar = familiar;
        }
    }

    private void Start()
    {
        // separated into classes since these were behaviors that should be able to be configured
        // in runtime, and code would be a little silly if it had tens of checking "if enabled" check at start

        if (_isHitDamageableOnStart)
        {
            var pierceCount = 0;
            // Uses the scaled Radius, which must be injected before Start runs.
            foreach (var iDamageable in DamageableHelper.FindAllDamageablesInCircle(transform.position, Radius))
            {
                if (_isHitOnlyNonEnemyDamageablesOnStart)
                {
                    // In this mode enemies are skipped and pierceCount is not incremented.
                    if (iDamageable is not Enemy)
                    {
                        _damageDealer.HitDamageable(iDamageable, 0, 1);
                    }
                }
                else
                {
                    _damageDealer.HitDamageable(iDamageable, 0, 1);
                    pierceCount++;
                }

                // Checked after each hit. Example: with Pierce 2 the object is destroyed after the
                // second counted hit, and break stops any further hits this frame.
                if (_destroySelfAfterPierceAtStart && pierceCount >= Pierce)
                {
                    Destroy(gameObject);
                    break;
                }

            }
        }

        if (_destroySelfAfterDuration)
        {
            // Destroy with a delay removes the object after Duration seconds.
            Destroy(gameObject, Duration);
        }

        // Still invoked after a destroy in the loop above, because Unity defers Destroy to the end
        // of the frame.
        _onAttack.Invoke();
    }

    /// <summary>
    /// Only fills unassigned references, so references set in the inspector are kept.
    /// </summary>
    private void OnValidate()
    {
        if (_damageDealer == null)
        {
            _damageDealer = GetComponent<GeneralDamageDealer>();
        }

        if (_damageOverTimeAddon == null)
        {
            _damageOverTimeAddon = GetComponent<GeneralDamageOverTimeAddon>();
        }

        if (_knockbackDealer == null)
        {
            _knockbackDealer = GetComponent<GeneralKnockbackDealer>();
        }
    }
}
