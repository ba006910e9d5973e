/*
 * Turns a stored base damage and crit chance into one hit on an IDamageable, rolling for a
 * critical strike on each call. For enemies it builds a DamageEnemyInfo and surrounds TakeDamage
 * with before and after notifications. These fire both as C# events, for code such as
 * GeneralKnockbackDealer, and as inspector UnityEvents. Other damageables just take the damage
 * with no info and no notifications.
 */
using System;
using CalveDex.Managers;
using CalveDex.Pawns;
using CalveDex.Weapons;
using CalveDex.Weapons.Interfaces;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// This class is responsible for dealing damage to damageables as well as invoking different callbacks for various
/// behaviors that can happen when dealing damage
/// </summary>
public class GeneralDamageDealer : MonoBehaviour, IHaveDamage, IHaveCriticalChance
{
    public event Action<Enemy> BeforeEnemyDamaged;
    public event Action<Enemy> AfterEnemyDamaged;

    [Header("Settings")]
    [SerializeField] private WeaponType _damageType;

    [Header("Events")]
    [SerializeField] private UnityEvent<DamageEnemyInfo> _onBeforeEnemyDamaged;
    [SerializeField] private UnityEvent<DamageEnemyInfo> _onAfterEnemyDamaged;

    public SpecialAttack SpecialAttack
    {
        set => _specialAttack = value;
    }

    public Familiar Familiar { get; set; }

    public WeaponType DamageType => _damageType;
    /// <summary>
    /// Damage and CriticalChance can be written from outside but read only here;
    /// FamiliarStatsInjectorBinder sets them.
    /// </summary>
    public float Damage { private get; set; }
    public float CriticalChance { private get; set; }

    public float PermanentDamageAddition { get; set; }
    public float PermanentDamageMultiplier { get; set; }

    private SpecialAttack _specialAttack;

    public void HitDamageable(IDamageable damageable, float customDamageAddition = 0f,
        float customDamageMultiplier = 1f, Vector3? position = null, Quaternion? rotation = null)
    {
        var isCriticalHit = GetDamageMultiplier(customDamageMultiplier,
            out var finalDamageMultiplier);

        // Additions are summed before the multiplier. Damage 15 with no additions and a multiplier
        // of 1 gives 15; a crit raises the multiplier to 2, giving 30.
        var finalDamage = (Damage + PermanentDamageAddition + customDamageAddition) * finalDamageMultiplier;

        if (damageable is Enemy enemy)
        {
            // A dodging enemy takes nothing, and no events or manager notification fire.
            if (enemy.hasDodge) { return; }
            var enemyTransform = enemy.transform;

            var damageEnemyInfo = new DamageEnemyInfo(enemy, finalDamage,
                position ?? enemyTransform.position, rotation ?? enemyTransform.rotation,
                wasCrit: isCriticalHit, null,
                _specialAttack, Familiar);

            // Before-listeners run ahead of TakeDamage, so a knockback applied there happens
            // before the damage lands.
            BeforeEnemyDamaged?.Invoke(enemy);
            _onBeforeEnemyDamaged?.Invoke(damageEnemyInfo);
            damageable.TakeDamage(finalDamage, damageEnemyInfo);

            GameplayManager.Services.OnEnemyDamagedByPlayer(
                finalDamage,
                null);

            AfterEnemyDamaged?.Invoke(enemy);
            _onAfterEnemyDamaged?.Invoke(damageEnemyInfo);
        }
        else
        {
            damageable.TakeDamage(finalDamage, null);
        }
    }

    private bool GetDamageMultiplier(float customDamageMultiplier, out float multiplier)
    {
        var isCriticalHit = false;
        var randomValue = UnityEngine.Random.value;

        // PermanentDamageMultiplier is added to the custom multiplier, not multiplied, and a crit
        // adds 1 more. Because Random.value lies in 0..1, a chance of 0 never crits and a chance
        // above 1 always does.
        multiplier = customDamageMultiplier + PermanentDamageMultiplier;

        if (randomValue < CriticalChance)
        {
            isCriticalHit = true;
            multiplier += 1;
        }

        return isCriticalHit;
    }
}
