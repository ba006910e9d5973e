/*
 * Damage-over-time addon. On each hit it passes the extra damage to the sibling
 * GeneralDamageDealer and reports success, using HitTimer as the cooldown. HitTimer can be set
 * from outside through IHaveHitTimer.
 */
using UnityEngine;
using UnityEngine.Serialization;

using CalveDex.Weapons.Interfaces;

[RequireComponent(typeof(GeneralDamageDealer)), DisallowMultipleComponent]
public class GeneralDamageOverTimeAddon : DamageOverTimeAddon, IHaveHitTimer
{
    [Header("Local Dependencies"), SerializeField]
    private GeneralDamageDealer _generalDamageDealer;

    [Header("Settings"), SerializeField, Min(0), Tooltip("Also known as `HitTimer`"), FormerlySerializedAs("_cooldownDuration")]
    private float _defaultCooldownDuration = 1;
    [SerializeField, Min(0)]
    private float _additionalDamageValue;

    public float HitTimer { get; set; }

    /// <summary>
    /// A HitTimer set before Awake, such as 0.5, is kept. Only zero is replaced by the default of
    /// 1.
    /// </summary>
    private void Awake()
    {
        if (Mathf.Approximately(HitTimer, 0))
        {
            HitTimer = _defaultCooldownDuration;
        }
    }

    protected override HitDamageableInfo HitDamageable_Internal(IDamageable damageable)
    {
        _generalDamageDealer.HitDamageable(damageable, _additionalDamageValue);

        return new HitDamageableInfo()
        {
            IsHitSuccessful = true,
            CooldownDuration = HitTimer,
        };
    }

    private void OnValidate()
    {
        if (_generalDamageDealer == null)
        {
            _generalDamageDealer = GetComponent<GeneralDamageDealer>();
        }
    }
}
