/*
 * Runtime weapon component that turns its WeaponData and that data's Modifiers into final combat
 * stats. Most stats add the base and modifier values and then scale by player-wide values from
 * GameplayManager.Services. Primary, secondary and tertiary variants share the same formulas, and
 * the NoPlayer and NoMultipliers getters return the intermediate sums. Getters are recomputed on
 * every read, so changes to data, modifiers or player stats apply at once. A weapon may have an
 * owner weapon, and GetBaseWeapon follows that chain to its root. EquippedTime and DealtDamage
 * feed AverageDPS.
 */
using System;
using CalveDex.Managers;
using UnityEngine;
using Random = UnityEngine.Random;

public class Weapon : MonoBehaviour
{

   [SerializeField]
   protected WeaponData _data;

   [HideInInspector]
   public float DealtDamage;

   [HideInInspector]
   public float EquippedTime;

   [HideInInspector]
   public float CooldownCountdownMax;

   [HideInInspector]
   public float CooldownCountdown;

   [HideInInspector]
   public bool IsAttacking = true;

   public WeaponData Data { get { return _data; } }

   /// <summary>
   /// Example: data Damage 10 plus modifier 2 with PlayerPower 1.5 gives 18.
   /// </summary>
   public float Damage { get { return DamageNoPlayerPower * GameplayManager.Services.PlayerPower; } }
   public float DamageNoPlayerPower { get { return _data.Damage + _data.Modifiers.DamagePrimary; } }
   public float DamageSecondary { get { return DamageSecondaryNoPlayerPower * GameplayManager.Services.PlayerPower; } }
   public float DamageSecondaryNoPlayerPower { get { return _data.DamageSecondary + _data.Modifiers.DamageSecondary; } }
   public float DamageTertiary { get { return DamageTertiaryNoPlayerPower * GameplayManager.Services.PlayerPower; } }
   public float DamageTertiaryNoPlayerPower { get { return _data.DamageTertiary + _data.Modifiers.DamageTertiary; } }
   /// <summary>
   /// Set from outside, and added to all three crit chances.
   /// </summary>
   public float CustomCritChanceAddition { get; set; }

   /// <summary>
   /// Sums data, modifier, player rate and custom addition, e.g. 0.05 + 0.05 + 0.1 + 0 = 0.2. The
   /// secondary and tertiary chances use the same modifier crit chance.
   /// </summary>
   public float CritChance { get { return CritChanceNoPlayerCriticalRate + GameplayManager.Services.PlayerCriticalRate + CustomCritChanceAddition; } }
   public float CritChanceSecondary { get { return _data.CritChanceSecondary + _data.Modifiers.CritChance + GameplayManager.Services.PlayerCriticalRate + CustomCritChanceAddition; } }
   public float CritChanceTertiary { get { return _data.CritChanceTertiary + _data.Modifiers.CritChance + GameplayManager.Services.PlayerCriticalRate + CustomCritChanceAddition; } }
   public float CritChanceNoPlayerCriticalRate { get { return _data.CritChance + _data.Modifiers.CritChance; } }
   /// <summary>
   /// The percent terms are added to a base multiplier of 2, so with no bonuses a crit deals
   /// double, and a total of 0.5 gives 2.5.
   /// </summary>
   public float CritDamage { get { return 2 + (_data.CritDamagePercent + _data.Modifiers.CritDamagePercent + GameplayManager.Services.PlayerBugCriticalDamage); } }
   public float StunChance { get { return StunChanceNoPlayerStunChance + GameplayManager.Services.PlayerStunChance; } }
   /// <summary>
   /// The multiplier scales only the weapon's chance, and the player stun chance is added
   /// afterwards, e.g. (0.1 + 0.1) * 1.5 + 0.05 = 0.35.
   /// </summary>
   public float StunChanceNoPlayerStunChance { get { return StunChanceNoMultipliersNoPlayerStunChance * _data.Modifiers.StunChanceMultiplier; } }
   public float StunChanceNoMultipliersNoPlayerStunChance { get { return _data.StunChance + _data.Modifiers.StunChance; } }
   public float StunDuration { get { return StunDurationNoMultipliers * (1f + _data.Modifiers.StunDurationPercent); } }
   public float StunDurationNoMultipliers { get { return _data.StunDuration + _data.Modifiers.StunDuration; } }
   /// <summary>
   /// The talent multiplier is an integer, e.g. (2 + 1) * 2 = 6. It is 1 outside play mode or
   /// without Services.
   /// </summary>
   public int ProjectileCount { get { return (_data.ProjectileCount + _data.Modifiers.ProjectileCount) * TalentProjectileCountMultiplier; } }
   /// <summary>
   /// The speed factors add rather than multiply: talent 1 + modifier 0.2 + player 0.1 gives 1.3
   /// times the data speed.
   /// </summary>
   public float ProjectileSpeed { get { return _data.ProjectileSpeed * (TalentProjectileSpeedMultiplier + _data.Modifiers.ProjectileSpeedPercent + ProjectileSpeedMultiplier); } }
   public float ProjectileSpeedSecondary { get { return _data.ProjectileSpeedSecondary * (TalentProjectileSpeedMultiplier + _data.Modifiers.ProjectileSpeedPercent + ProjectileSpeedMultiplier); } }
   public float ProjectileSpeedTertiary { get { return _data.ProjectileSpeedTertiary * (TalentProjectileSpeedMultiplier + _data.Modifiers.ProjectileSpeedPercent + ProjectileSpeedMultiplier); } }
   /// <summary>
   /// The cast truncates toward zero: (3 + 0) * 1.5 = 4.5 becomes 4.
   /// </summary>
   public int ProjectileBounceCount { get { return (int)((_data.ProjectileBounceCount + _data.Modifiers.ProjectileBounceCount) * (1f + _data.Modifiers.ProjectileBouncePercent)); } }
   public float TakeContactDamage { get { return _data.TakeContactDamageMultiplier + _data.Modifiers.TakeContactDamageMultiplier; } }
   public float TakeProjectileDamage { get { return _data.TakeProjectileDamageMultiplier + _data.Modifiers.TakeProjectileDamageMultiplier; } }
   public float MovementSpeed { get { return _data.MovementSpeed + _data.Modifiers.MovementSpeed; } }
   public float ExtraProjectileChance { get { return _data.ExtraProjectileChance + _data.Modifiers.ExtraProjectileChance; } }
   public int Pierce { get { return _data.Pierce + _data.Modifiers.Pierce; } }

   /// <summary>
   /// The additive cooldown is applied first, then the sum is divided by attack speed and
   /// multiplied by the cooldown multiplier, e.g. (2 + 0.5) / 1.25 * 0.8 = 1.6.
   /// </summary>
   public float RechargeTime { get { return (RechargeTimeNoPlayerAttackSpeed + GameplayManager.Services.PlayerCooldownAddition) / GameplayManager.Services.PlayerAttackSpeed * GameplayManager.Services.PlayerCooldownMultiplier; } }
   public float RechargeTimeNoPlayerAttackSpeed { get { return _data.RechargeTime + _data.Modifiers.RechargeTime; } }
   /// <summary>
   /// Radius reduction arrives as a fraction and is subtracted from the additive factor: talent 1 +
   /// modifier 0.2 - 0.2 gives 1.0.
   /// </summary>
   public float Radius { get { return _data.Radius * (TalentRadiusMultiplier + _data.Modifiers.RadiusPrimaryPercent - RadiusReductionMultiplier); } }
   public float RadiusSecondary { get { return _data.RadiusSecondary * (TalentRadiusMultiplier + _data.Modifiers.RadiusSecondaryPercent - RadiusReductionMultiplier); } }
   public float RadiusTertiary { get { return _data.RadiusTertiary * (TalentRadiusMultiplier + _data.Modifiers.RadiusTertiaryPercent - RadiusReductionMultiplier); } }
   public float ArcDegrees { get { return ArcDegreesNoMultipliers * (1f + _data.Modifiers.ArcDegreesPercent); } }
   public float ArcDegreesNoMultipliers { get { return _data.ArcDegrees + _data.Modifiers.ArcDegrees; } }

   public float HitTimer { get { return _data.HitTimer + _data.Modifiers.HitTimer; } }
   /// <summary>
   /// The secondary and tertiary timers add the same modifier HitTimer as the primary.
   /// </summary>
   public float HitTimerSecondary { get { return _data.HitTimerSecondary + _data.Modifiers.HitTimer; } }
   public float HitTimerTertiary { get { return _data.HitTimerTertiary + _data.Modifiers.HitTimer; } }

   /// <summary>
   /// Multiplies the summed duration by the speed ratio and by a (1 + multiplier) factor, e.g. 4 *
   /// 0.8 * 1.25 = 4.
   /// </summary>
   public float Duration { get { return DurationNoMultipliers * GetDurationMultiplierFromProjectileSpeedPrimary() * (1f + _data.Modifiers.DurationMultiplierPrimary); } }
   public float DurationNoMultipliers { get { return _data.Duration + _data.Modifiers.DurationPrimary; } }
   public float DurationSecondary { get { return DurationSecondaryNoMultipliers * GetDurationMultiplierFromProjectileSpeedSecondary() * (1f + _data.Modifiers.DurationMultiplierSecondary); } }
   public float DurationSecondaryNoMultipliers { get { return _data.DurationSecondary + _data.Modifiers.DurationSecondary; } }
   public float DurationTertiary { get { return DurationTertiaryNoMultipliers * GetDurationMultiplierFromProjectileSpeedTertiary() * (1f + _data.Modifiers.DurationMultiplierTertiary); } }
   public float DurationTertiaryNoMultipliers { get { return _data.DurationTertiary + _data.Modifiers.DurationTertiary; } }



   public float KnockbackForce { get { return _data.KnockbackForce * KnockbackForceModifiersMultiplier; } }
   public float KnockbackForceSecondary { get { return _data.KnockbackForceSecondary * KnockbackForceModifiersMultiplier; } }
   public float KnockbackForceTertiary { get { return _data.KnockbackForceTertiary * KnockbackForceModifiersMultiplier; } }
   /// <summary>
   /// One factor is shared by all three knockback forces; modifier 0.25 gives 1.25.
   /// </summary>
   public float KnockbackForceModifiersMultiplier { get { return 1f + _data.Modifiers.KnockbackForcePercent; } }

   public float KnockbackDuration { get { return _data.KnockbackDuration + _data.Modifiers.KnockbackDuration; } }

   public float KnockbackChance { get { return _data.KnockbackChance + _data.Modifiers.KnockbackChance; } }

   /// <summary>
   /// Returns 0 unless the data or the modifiers enable the bonus. When enabled, the result is
   /// capped by the max: additive mode gives min(count, max) and multiply mode gives min(count *
   /// factor, max). For example, 5 enemies with factor 0.5 and max 2 give 2.
   /// </summary>
   public float GetBonusDamageFromEnemiesDamagedCount(int enemiesDamagedCount)
   {
      if (!IsAddEnemiesHitCountToDamage)
         return 0f;

      if(!IsMultiplyEnemiesHitCountToDamage)
         return Mathf.Min(enemiesDamagedCount, MaxBonusDamageFromEnemiesDamagedCount);

      return Mathf.Min(enemiesDamagedCount * BonusDamageMultiplierFromEnemiesDamagedCount, MaxBonusDamageFromEnemiesDamagedCount);
   }

   /// <summary>
   /// Either the data or the modifiers can switch these on, and neither can switch off what the
   /// other enables.
   /// </summary>
   private bool IsAddEnemiesHitCountToDamage { get { return _data.IsAddEnemiesHitCountToDamage || _data.Modifiers.IsAddEnemiesHitCountToDamage; } }
   private bool IsMultiplyEnemiesHitCountToDamage { get { return _data.IsMultiplyEnemiesHitCountToDamage || _data.Modifiers.IsMultiplyEnemiesHitCountToDamage; } }
   private float BonusDamageMultiplierFromEnemiesDamagedCount { get { return _data.BonusDamageMultiplierFromEnemiesDamagedCount + _data.Modifiers.BonusDamageMultiplierFromEnemiesDamagedCount; } }
   private float MaxBonusDamageFromEnemiesDamagedCount { get { return _data.MaxBonusDamageFromEnemiesDamagedCount + _data.Modifiers.MaxBonusDamageFromEnemiesDamagedCount; } }



   public float SpawnWeight { get { return _data.SpawnWeight; } }
   public int Level { get { return _data.Level; } }
   public bool IsEvolved { get { return _data.IsEvolved; } }
   public bool CanBeDestroyed { get { return _data.CanBeDestroyed; } }




   /// <summary>
   /// Setting the owner raises WeaponOwnerChanged even when the value is unchanged.
   /// </summary>
   public Weapon Owner
   {
      get { return _weaponOwner; }
      set
      {
         _weaponOwner = value;
         WeaponOwnerChanged?.Invoke(value);
      }
   }

   /// <summary>
   /// Under one second of equip time the raw damage total is returned. After that, damage is
   /// divided by the whole elapsed seconds and rounded, e.g. 95 over 4.7 s gives 95 / 4 = 23.75,
   /// rounded to 24.
   /// </summary>
   public float AverageDPS
   {
      get
      {
         if (EquippedTime < 1f)
            return DealtDamage;
         else
            return Mathf.Round(DealtDamage / Mathf.FloorToInt(EquippedTime));
      }
   }

   private Weapon _weaponOwner;

   public event Action<Weapon> WeaponOwnerChanged;

   /// <summary>
   /// These five talent getters return neutral values (1 for multipliers, 0 for additive terms) in
   /// edit mode or while Services is null, so stats built on them can still be read there.
   /// </summary>
   private float TalentRadiusMultiplier
   {
      get
      {
         if (!Application.isPlaying || GameplayManager.Services == null)
            return 1f;
         return GameplayManager.Services.PlayerRadius;
      }
   }

   private float TalentProjectileSpeedMultiplier
   {
      get
      {
         if (!Application.isPlaying || GameplayManager.Services == null)
            return 1f;
         return GameplayManager.Services.PlayerProjectileSpeed;
      }
   }

   private int TalentProjectileCountMultiplier
   {
      get
      {
         if (!Application.isPlaying || GameplayManager.Services == null)
            return 1;
         return GameplayManager.Services.PlayerProjectileCount;
      }
   }

   private float RadiusReductionMultiplier
   {
      get
      {
         if (!Application.isPlaying || GameplayManager.Services == null)
            return 0;
         // Stored as a percentage: 20 becomes 0.2.
         return GameplayManager.Services.PlayerRadiusReduction / 100f;
      }
   }

   private float ProjectileSpeedMultiplier
   {
      get
      {
         if (!Application.isPlaying || GameplayManager.Services == null)
            return 0f;
         return GameplayManager.Services.PlayerProjectileSpeedMultiplier;
      }
   }



   /// <summary>
   /// Recurses up the owner chain until it reaches a weapon with no owner, so the chain must end.
   /// </summary>
   public Weapon GetBaseWeapon()
   {
      if (Owner == null)
         return this;

      return Owner.GetBaseWeapon();
   }

   /// <summary>
   /// Ratio of base speed to final speed: base 10 and final 12.5 give 0.8, so faster projectiles
   /// shorten the duration. Returns 1 unless the data flag is set.
   /// </summary>
   private float GetDurationMultiplierFromProjectileSpeedPrimary()
   {
      if (!_data.IsDurationAffectedByProjectileSpeed)
         return 1f;

      return (_data.ProjectileSpeed / ProjectileSpeed);
   }

   private float GetDurationMultiplierFromProjectileSpeedSecondary()
   {
      if (!_data.IsDurationSecondaryAffectedByProjectileSpeedSecondary)
         return 1f;

      return (_data.ProjectileSpeedSecondary / ProjectileSpeedSecondary);
   }

   private float GetDurationMultiplierFromProjectileSpeedTertiary()
   {
      if (!_data.IsDurationTertiaryAffectedByProjectileSpeedTertiary)
         return 1f;

      return (_data.ProjectileSpeedTertiary / ProjectileSpeedTertiary);
   }

   /// <summary>
   /// Random.value lies in [0, 1], so a bonus chance of 0.3 succeeds on about 30 percent of calls.
   /// </summary>
   protected bool SuccessfullyLandedProjectileBonus()
   {
      return Random.value < GameplayManager.Services.PlayerProjectileBonusChance;
   }

   /// <summary>
   /// Adds one frame's time per call, so it must be called once per frame while the weapon is
   /// equipped for AverageDPS to be right.
   /// </summary>
   public void UpdateEquippedTime()
   {
      EquippedTime += Time.deltaTime;
   }

   public void DestroyWeapon()
   {
      // Weapons whose data forbids destruction ignore this call.
      if (CanBeDestroyed)
         Destroy(gameObject);
   }

}
