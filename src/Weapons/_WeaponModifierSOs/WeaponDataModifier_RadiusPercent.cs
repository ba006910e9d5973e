/*
 * Adds a flat fraction to one of three radius percent modifiers on a WeaponData and builds the
 * matching upgrade texts. _weaponType chooses which modifier Apply changes and which prefab radius
 * the evolve value reads. _descriptionType chooses only the label.
 */
using System;
using UnityEngine;

namespace CalveDex.Weapons
{
  [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Radius Percent")]
  public class WeaponDataModifier_RadiusPercent : WeaponDataModifier
  {
    /// <summary>
    /// Fraction of the base radius: 0.1 means +10%.
    /// </summary>
    [SerializeField] private float _value = 0.1f;
    /// <summary>
    /// A type outside Primary, Secondary and Tertiary makes Apply do nothing, while
    /// GetLocalizedNewEvolveValueDescription throws.
    /// </summary>
    [SerializeField] private WeaponType _weaponType;
    [SerializeField] private RadiusDescriptionType _descriptionType;
    /// <summary>
    /// Returned as-is for CustomOverride by both label builders, in place of the built-in texts.
    /// </summary>
    [SerializeField] private string _customOverrideDescription = string.Empty;

    public override void Apply(WeaponData weaponData)
    {
      switch (_weaponType)
      {
        case WeaponType.Primary:
          weaponData.Modifiers.RadiusPrimaryPercent += _value;
          break;

        case WeaponType.Secondary:
          weaponData.Modifiers.RadiusSecondaryPercent += _value;
          break;

        case WeaponType.Tertiary:
          weaponData.Modifiers.RadiusTertiaryPercent += _value;
          break;

        default:
          break;
      }
    }
    
    public override string GetLocalizedDescription()
    {
      // The "#" is replaced after localizing, so each translation must keep it. Example: 0.1
      // becomes "10", giving "Effect Radius +10%"; 0.125 becomes "12.5".
      return GetBaseString().Localize().Replace("#", (_value*100f).ToString("0.##"));
    }

    /// <summary>
    /// Every enum member has a label; an unknown stored value throws ArgumentOutOfRangeException.
    /// </summary>
    private string GetBaseString()
    {
      string desc;

      switch (_descriptionType)
      {
        case RadiusDescriptionType.EffectRadius:
          desc = "Effect Radius +#%";
          break;

        case RadiusDescriptionType.Range:
          desc = "Range +#%";
          break;

        case RadiusDescriptionType.BounceSeekRadius:
          desc = "Bounce Seek Radius +#%";
          break;

        case RadiusDescriptionType.CurseSeekRadius:
          desc = "Curse Effect Radius +#%";
          break;

        case RadiusDescriptionType.CustomOverride:
          desc = _customOverrideDescription;
          break;
        
        case RadiusDescriptionType.ProjectileRange:
          desc = "Projectile Range +#%";
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }

      return desc;
    }
    
    /// <summary>
    /// Evolve labels drop the "+#%" part and keep only a name followed by "=".
    /// </summary>
    private string GetBaseEvolveString()
    {
      string desc;

      switch (_descriptionType)
      {
        case RadiusDescriptionType.EffectRadius:
          desc = "Effect Radius=";
          break;

        case RadiusDescriptionType.Range:
          desc = "Range =";
          break;

        case RadiusDescriptionType.BounceSeekRadius:
          desc = "Bounce Seek Radius =";
          break;

        case RadiusDescriptionType.CurseSeekRadius:
          desc = "Curse Effect Radius =";
          break;

        case RadiusDescriptionType.CustomOverride:
          desc = _customOverrideDescription;
          break;
        
        case RadiusDescriptionType.ProjectileRange:
          desc = "Projectile Range =";
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }

      return desc;
    }

    public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
    {
      return GetBaseEvolveString().Localize();
    }

    public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
    {
      // This is just a dumb hack since the evolve data is already applied by this point
      float percentMultiplier = 1f + _value;
      
      float radiusNeeded;

      // Example: an evolved prefab Radius of 2 with _value 0.1 gives 2 × 1.1 = 2.2. That is
      // printed as "= 220" with default float formatting and no percent sign.
      switch (_weaponType)
      {
        case WeaponType.Primary:
          radiusNeeded = (evolutionData.EvolvedWeapon.WeaponPrefab.Radius * percentMultiplier);
          break;
        
        case WeaponType.Secondary:
          radiusNeeded = (evolutionData.EvolvedWeapon.WeaponPrefab.RadiusSecondary * percentMultiplier);
          break;
        
        case WeaponType.Tertiary:
          radiusNeeded = (evolutionData.EvolvedWeapon.WeaponPrefab.RadiusTertiary * percentMultiplier);
          break;
        
        default:
          throw new ArgumentOutOfRangeException();
      }
      
      return $"= {radiusNeeded * 100f}";
    }

    /// <summary>
    /// Returning empty shows no per-level value line for radius upgrades.
    /// </summary>
    public override string GetLocalizedNewValueDescription(Weapon weapon)
    {
      return string.Empty;
    }

    /// <summary>
    /// Unity stores these as integers in assets, so reordering or inserting members changes the
    /// labels of existing assets.
    /// </summary>
    public enum RadiusDescriptionType
    {
      EffectRadius,
      Range,
      BounceSeekRadius,
      CurseSeekRadius,
      CustomOverride,
      ProjectileRange
    }
  }
}
