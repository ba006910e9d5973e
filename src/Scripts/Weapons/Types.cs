/*
 * Declares the WeaponType enum and small weapon-stat interfaces whose setter-only properties push
 * values into an implementing object. IHaveArcDegrees, IHaveDamage and IHaveRadius are the only
 * members with getters, each reporting which WeaponType slot the value belongs to.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    /// <summary>
    /// Primary is 0, Secondary 1 and Tertiary 2, by declaration order.
    /// </summary>
    public enum  WeaponType
    {
        Primary,
        Secondary,
        Tertiary
    }
}

namespace CalveDex.Weapons.Interfaces
{
    public interface IHaveArcDegrees
    {
        WeaponType ArcDegreesType { get; }
        float ArcDegrees { set; }
    }
    public interface IHaveCooldownDuration { float CooldownDuration { set; } }
    public interface IHaveCriticalChance { float CriticalChance { set; } }
    public interface IHaveDamage
    {
        WeaponType DamageType { get; }
        float Damage { set; }
    }
    public interface IHaveHitTimer { float HitTimer { set; } }
    public interface IHaveKnockback 
    {
        float KnockbackForce { set; }
        float KnockbackDuration { set; }
        float KnockbackChance { set; }
    }
    public interface IHaveName { string Name { set; } }
    public interface IHavePierce { int Pierce { set; } }
    public interface IHaveRadius
    {
        WeaponType RadiusType { get; }
        float Radius { set; }
        float RadiusOriginal { set; }
    }
    public interface IHaveStunChance { float StunChance { set; } }
}
