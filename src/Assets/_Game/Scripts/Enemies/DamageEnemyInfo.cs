/*
 * Describes one hit against an enemy: what dealt it, how much damage, where it landed and whether
 * it crit. The source references are readonly; the amount and multiplier stay writable so the
 * take-damage modifiers can change them.
 */
using UnityEngine;
using CalveDex.Pawns;

public class DamageEnemyInfo
{
    public readonly Enemy Enemy;
    public readonly Weapon Weapon;
    public readonly SpecialAttack SpecialAttack;
    
    public float DamageAmount;
    /// <summary>
    /// Null means no multiplier has been set yet; the modifiers treat that as a base of 1.
    /// </summary>
    public float? DamageMultiplier;
    public Vector3 Position;
    public Quaternion Rotation;
    public bool WasCrit;
    public Familiar Familiar;
    
    public DamageEnemyInfo(Enemy enemy, float damageAmount, Vector3 position, Quaternion rotation, bool wasCrit, Weapon weapon, SpecialAttack specialAttack, Familiar familiar = null)
    {
        Enemy = enemy;
        DamageAmount = damageAmount;
        Position = position;
        Rotation = rotation;
        WasCrit = wasCrit;
        Weapon = weapon;
        SpecialAttack = specialAttack;
        Familiar = familiar;
    }
}
