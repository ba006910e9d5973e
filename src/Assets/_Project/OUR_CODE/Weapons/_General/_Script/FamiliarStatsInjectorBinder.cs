/*
 * Copies weapon and familiar stats into the components found under this object, so each one starts
 * with values derived from one WeaponData, one Familiar and the current upgrade levels. In the
 * editor, OnValidate gathers every child component that implements each stat interface into a
 * serialized list. At runtime, Initialize stores the familiar, the weapon data and the upgrade
 * table, and InjectStats must run after it. InjectStats walks each list and writes the derived
 * value into every component. Stats that vary by slot (duration, radius, damage and arc) are
 * picked by each component's own WeaponType through the private getters, and upgrade bonuses come
 * from GetStatUpgradeValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using CalveDex.Pawns;
using CalveDex.Weapons;
using CalveDex.Weapons.Interfaces;
using UnityEngine;

/// <summary>
/// This class is responsible to inject the weapon stats into the familiar components.
/// </summary>
[DisallowMultipleComponent]
public class FamiliarStatsInjectorBinder : MonoBehaviour
{
    // multiple serializable components for different types of weapon stats that I have created.
    // I need to put it in the _iHave fields like this because the generic types are not serializable by Unity
    // I also can't put them in the base class since I don't want to inherit pretty-as-is full-of-functionality mono behaviors to change their base class

    [SerializeField, HideInInspector] private List<MonoBehaviour> _iHaveNames;
    /// <summary>
    /// Each list holds the components that implemented the matching interface when OnValidate last
    /// ran. They are kept as MonoBehaviour so Unity can serialize them, and InjectStats casts them
    /// back to the interface. A component added at runtime is in no list and gets no stats.
    /// </summary>
    [field: HideInInspector, SerializeField]
    private List<MonoBehaviour> _iHaveDurations;
    [field: SerializeField, HideInInspector]
    private List<MonoBehaviour> _iHaveCooldownDurations;
    [field: SerializeField, HideInInspector]
    private List<MonoBehaviour> _iHaveCriticalChances;
    [field: HideInInspector, SerializeField]
    private List<MonoBehaviour> _iHaveDamages;
    [field: HideInInspector, SerializeField]
    private List<MonoBehaviour> _iHavePierce;
    [field: HideInInspector, SerializeField]
    private List<MonoBehaviour> _iHaveRadius;
    [field: HideInInspector, SerializeField]
    private List<MonoBehaviour> _iHaveArcDegrees;
    [field: HideInInspector, SerializeField]
    private List<MonoBehaviour> _iHaveKnockback;

    private Familiar _familiar;
    private WeaponData _weaponData;
    /// <summary>
    /// GetStatUpgradeValue reads this with the indexer, so it needs an entry for ATTACKSPEED,
    /// CRITRATE, POWER and RADIUS whenever a list that uses that key is non-empty; otherwise a
    /// KeyNotFoundException is thrown.
    /// </summary>
    private IReadOnlyDictionary<FamiliarStatUpgradeType, FamiliarStatUpgradeData> _statUpgradeDatas;

    /// <summary>
    /// Only stores references, and it must run before InjectStats, which reads all three fields.
    /// </summary>
    public void Initialize(
        Familiar familiar,
        WeaponData weaponData,
        IReadOnlyDictionary<FamiliarStatUpgradeType, FamiliarStatUpgradeData> statUpgradeDatas)
    {
        _familiar = familiar;
        _weaponData = weaponData;
        _statUpgradeDatas = statUpgradeDatas;
    }

    /// <summary>
    /// This method is called in the familiar object controller.
    /// </summary>
    public void InjectStats()
    {
        var familiarData = _familiar.FamiliarData;

        // all null checks are done at the inspector level using the _iHave fields
        // duration, radius, damage, and arc degrees have multiple types so they have more code

        foreach (var iHaveName in _iHaveNames.Cast<IHaveName>())
        {
            iHaveName.Name = _weaponData.WeaponName;
        }

        foreach (var iHaveDuration in _iHaveDurations.Cast<IHaveDuration>())
        {
            // Each component names which WeaponType slot it wants, so one hierarchy can mix
            // primary, secondary and tertiary durations.
            iHaveDuration.Duration = GetDuration(iHaveDuration.DurationType);
        }

        foreach (var iHaveCooldownDuration in _iHaveCooldownDurations.Cast<IHaveCooldownDuration>())
        {
            var statUpgradeValue = GetStatUpgradeValue(FamiliarStatUpgradeType.ATTACKSPEED);

            // Higher attack speed shortens the cooldown: a RechargeTime of 2 with AttackSpeed 1
            // and an upgrade bonus of 0.5 gives 2 / 1.5, about 1.33.
            iHaveCooldownDuration.CooldownDuration = _weaponData.RechargeTime / (familiarData.AttackSpeed + statUpgradeValue);
        }

        foreach (var iHaveCriticalChance in _iHaveCriticalChances.Cast<IHaveCriticalChance>())
        {
            var statUpgradeValue = GetStatUpgradeValue(FamiliarStatUpgradeType.CRITRATE);

            // Critical chance is a plain sum of the weapon, familiar and upgrade values, with no
            // clamp here; GeneralDamageDealer compares it against a random value in 0..1.
            iHaveCriticalChance.CriticalChance =
                _weaponData.CritChance + familiarData.CriticalRate + statUpgradeValue;
        }

        foreach (var iHaveDamage in _iHaveDamages.Cast<IHaveDamage>())
        {
            var statUpgradeValue = GetStatUpgradeValue(FamiliarStatUpgradeType.POWER);
            var familiarManagerServices = FamiliarManager.Services;
            
            // The multiplier adds familiar Power, the POWER upgrade bonus and a global addition
            // from FamiliarManager. Power 1, a bonus of 0.2 and an addition of 0.3 give 1.5, so a
            // base damage of 10 becomes 15.
            var finalDamageMultiplier = familiarData.Power + statUpgradeValue + familiarManagerServices.FamiliarDamageAddition;

            iHaveDamage.Damage = GetDamage(iHaveDamage.DamageType) * finalDamageMultiplier;
            // Logs the same product, recomputed, once per damage component on every injection.
            Debug.Log($"FAMILIAR DAMAGE: {GetDamage(iHaveDamage.DamageType) * finalDamageMultiplier} || MULTIPLIER: {finalDamageMultiplier}");
        }

        foreach (var iHavePierce in _iHavePierce.Cast<IHavePierce>())
        {
            // Pierce and knockback are single values shared by every component, with no WeaponType
            // slot and no familiar or upgrade scaling.
            iHavePierce.Pierce = _weaponData.Pierce;
        }

        foreach (var iHaveRadius in _iHaveRadius.Cast<IHaveRadius>())
        {
            // Radius gets the scaled value and RadiusOriginal the unscaled base for the same slot,
            // so a component holds both.
            iHaveRadius.Radius = GetRadius(iHaveRadius.RadiusType);
            iHaveRadius.RadiusOriginal = GetRadiusOriginal(iHaveRadius.RadiusType);
        }

        foreach (var iHaveArcDegrees in _iHaveArcDegrees.Cast<IHaveArcDegrees>())
        {
            iHaveArcDegrees.ArcDegrees = GetArcDegrees(iHaveArcDegrees.ArcDegreesType);
        }

        foreach (var iHaveKnockback in _iHaveKnockback.Cast<IHaveKnockback>())
        {
            iHaveKnockback.KnockbackForce = _weaponData.KnockbackForce;
            iHaveKnockback.KnockbackDuration = _weaponData.KnockbackDuration;
            iHaveKnockback.KnockbackChance = _weaponData.KnockbackChance;
        }
    }

    /// <summary>
    /// Maps a component's WeaponType slot to the matching WeaponData field. Any value other than
    /// Primary, Secondary or Tertiary throws ArgumentOutOfRangeException, which stops InjectStats
    /// partway, with earlier components already set.
    /// </summary>
    private float GetDuration(WeaponType durationType)
    {
        float returnValue;
        switch (durationType)
        {
            case WeaponType.Primary:
                returnValue = _weaponData.Duration;
                break;
            case WeaponType.Secondary:
                returnValue = _weaponData.DurationSecondary;
                break;
            case WeaponType.Tertiary:
                returnValue = _weaponData.DurationTertiary;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return returnValue;
    }

    /// <summary>
    /// Primary and tertiary radii scale by familiar Range plus the RADIUS upgrade bonus; for
    /// example, a base of 2 with Range 1 and a bonus of 0.5 gives 3. The secondary radius scales
    /// only by ProjectileRadius and ignores the upgrade. The RADIUS entry is looked up before the
    /// switch, so it must exist even for secondary components.
    /// </summary>
    private float GetRadius(WeaponType radiusType)
    {
        var familiarData = _familiar.FamiliarData;

        var statUpgradeValue = GetStatUpgradeValue(FamiliarStatUpgradeType.RADIUS);

        float returnValue;
        switch (radiusType)
        {
            case WeaponType.Primary:
                returnValue = _weaponData.Radius * (familiarData.Range + statUpgradeValue);
                break;
            case WeaponType.Secondary:
                returnValue = _weaponData.RadiusSecondary * familiarData.ProjectileRadius;
                break;
            case WeaponType.Tertiary:
                returnValue = _weaponData.RadiusTertiary * (familiarData.Range + statUpgradeValue);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return returnValue;
    }

    /// <summary>
    /// Returns the base radius for the slot, without any familiar or upgrade scaling.
    /// </summary>
    private float GetRadiusOriginal(WeaponType radiusType)
    {
        float returnValue;
        switch (radiusType)
        {
            case WeaponType.Primary:
                returnValue = _weaponData.Radius;
                break;
            case WeaponType.Secondary:
                returnValue = _weaponData.RadiusSecondary;
                break;
            case WeaponType.Tertiary:
                returnValue = _weaponData.RadiusTertiary;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return returnValue;
    }

    /// <summary>
    /// Base damage for the slot, before the multiplier is applied in InjectStats; it throws on
    /// unknown slots like the other getters.
    /// </summary>
    private float GetDamage(WeaponType damageType)
    {
        float returnValue;
        switch (damageType)
        {
            case WeaponType.Primary:
                returnValue = _weaponData.Damage;
                break;
            case WeaponType.Secondary:
                returnValue = _weaponData.DamageSecondary;
                break;
            case WeaponType.Tertiary:
                returnValue = _weaponData.DamageTertiary;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return returnValue;
    }

    /// <summary>
    /// Arc degrees are copied unscaled from the slot's WeaponData field.
    /// </summary>
    private float GetArcDegrees(WeaponType arcDegreesType)
    {
        float returnValue;
        switch (arcDegreesType)
        {
            case WeaponType.Primary:
                returnValue = _weaponData.ArcDegrees;
                break;
            case WeaponType.Secondary:
                returnValue = _weaponData.ArcDegreesSecondary;
                break;
            case WeaponType.Tertiary:
                returnValue = _weaponData.ArcDegreesTertiary;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return returnValue;
    }

    private float GetStatUpgradeValue(FamiliarStatUpgradeType statUpgradeType)
    {
        var statUpgradeData = _statUpgradeDatas[statUpgradeType];
        
        // The bonus grows linearly: 0.25 per level at level 2 adds 0.5, and level 0 adds nothing.
        return statUpgradeData.AddedStatUpgradeValuePerLevel * statUpgradeData.CurrentLevel;
    }

    // at OnValidate, I basically get every component in the childrens and add them to the _iHave lists so that I can
    // inject them easily at runtime without getting every component at runtime (minimizing GetComponent calls)

    private void OnValidate()
    {
        // Rebuilds every list from scratch each time the editor validates this component, so
        // hierarchy edits are picked up only then. Passing true includes inactive children,
        // GetComponentsInChildren also searches this GameObject, and OfType keeps only
        // MonoBehaviour implementers so they fit the serialized lists.
        _iHaveNames = GetComponentsInChildren<IHaveName>(true).OfType<MonoBehaviour>().ToList();
        _iHaveDurations = GetComponentsInChildren<IHaveDuration>(true).OfType<MonoBehaviour>().ToList();
        _iHaveCooldownDurations = GetComponentsInChildren<IHaveCooldownDuration>(true).OfType<MonoBehaviour>().ToList();
        _iHaveCriticalChances = GetComponentsInChildren<IHaveCriticalChance>(true).OfType<MonoBehaviour>().ToList();
        _iHaveDamages = GetComponentsInChildren<IHaveDamage>(true).OfType<MonoBehaviour>().ToList();
        _iHavePierce = GetComponentsInChildren<IHavePierce>(true).OfType<MonoBehaviour>().ToList();
        _iHaveRadius = GetComponentsInChildren<IHaveRadius>(true).OfType<MonoBehaviour>().ToList();
        _iHaveArcDegrees = GetComponentsInChildren<IHaveArcDegrees>(true).OfType<MonoBehaviour>().ToList();
        _iHaveKnockback = GetComponentsInChildren<IHaveKnockback>(true).OfType<MonoBehaviour>().ToList();
    }
}
