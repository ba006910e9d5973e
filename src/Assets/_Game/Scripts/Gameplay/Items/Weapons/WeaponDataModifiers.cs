/*
 * Holds the running totals that modifier assets add onto a weapon's data, one public field per
 * stat. Reset returns every field to its starting value. Flat amounts and percents are kept apart:
 * the arc modifiers add to ArcDegrees and ArcDegreesPercent, and percents are fractions, so 0.1
 * stands for 10%.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    public class WeaponDataModifiers
    {
        public float DamagePrimary;
        public float DamageSecondary;
        public float DamageTertiary;
        public float CritChance;
        public float CritDamagePercent;
        public float StunChance;
        /// <summary>
        /// A multiplier whose neutral value is 1; Reset restores it to 1 as well.
        /// </summary>
        public float StunChanceMultiplier = 1;
        public float StunDuration;
        public float StunDurationPercent;
        public int ProjectileCount;
        public float ProjectileSpeedPercent;
        public float MovementSpeed;
        public int ProjectileBounceCount;
        public float ProjectileBouncePercent;
        public float ExtraProjectileChance;
        public int Pierce;

        public float TakeContactDamageMultiplier;
        public float TakeProjectileDamageMultiplier;

        public float RechargeTime;

        public float RadiusPrimaryPercent;
        public float RadiusSecondaryPercent;
        public float RadiusTertiaryPercent;
        public float ArcDegrees;
        /// <summary>
        /// Fraction that the arc percent preview applies as 1 + ArcDegreesPercent: totals of 0.1
        /// and 0.2 add up to +30%.
        /// </summary>
        public float ArcDegreesPercent;
        
        public float HitTimer;
        
        public float DurationPrimary;
        public float DurationSecondary;
        public float DurationTertiary;
        public float DurationMultiplierPrimary;
        public float DurationMultiplierSecondary;
        public float DurationMultiplierTertiary;
        
        public float KnockbackForcePercent;
        public float KnockbackDuration;
        public float KnockbackChance;
        
        public bool IsAddEnemiesHitCountToDamage;
        public bool IsMultiplyEnemiesHitCountToDamage;
        public float BonusDamageMultiplierFromEnemiesDamagedCount;
        public float MaxBonusDamageFromEnemiesDamagedCount;
        
        /// <summary>
        /// Returns every field to its initializer value: zero, false, or 1 for
        /// StunChanceMultiplier. A new field added to the class also needs a line here, or its
        /// total survives resets.
        /// </summary>
        public void Reset()
        {
            DamagePrimary = 0;
            DamageSecondary = 0;
            DamageTertiary = 0;
            CritChance = 0;
            CritDamagePercent = 0;
            StunChance = 0;
            StunChanceMultiplier = 1;
            StunDuration = 0;
            StunDurationPercent = 0;
            ProjectileCount = 0;
            TakeContactDamageMultiplier = 0;
            TakeProjectileDamageMultiplier = 0;
            ProjectileSpeedPercent = 0;
            ProjectileBounceCount = 0;
            ProjectileBouncePercent = 0;
            ExtraProjectileChance = 0;
            Pierce = 0;
            RechargeTime = 0;
            RadiusPrimaryPercent = 0;
            RadiusSecondaryPercent = 0;
            RadiusPrimaryPercent = 0;
            RadiusTertiaryPercent = 0;
            ArcDegrees = 0;
            ArcDegreesPercent = 0;
            HitTimer = 0;
            DurationPrimary = 0;
            DurationSecondary = 0;
            DurationTertiary = 0;
            DurationMultiplierPrimary = 0;
            DurationMultiplierSecondary = 0;
            DurationMultiplierTertiary = 0;
            KnockbackForcePercent = 0;
            KnockbackDuration = 0;
            KnockbackChance = 0;
            IsAddEnemiesHitCountToDamage = false;
            IsMultiplyEnemiesHitCountToDamage = false;
            BonusDamageMultiplierFromEnemiesDamagedCount = 0;
            MaxBonusDamageFromEnemiesDamagedCount = 0;
            MovementSpeed = 0;
        }
    }
}
