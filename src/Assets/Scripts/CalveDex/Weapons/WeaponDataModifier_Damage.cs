/*
 * Adds flat damage to one of a weapon's three damage slots, chosen by the serialized weapon type,
 * and produces localized texts for upgrade and evolution screens. The description comes either
 * from a default template or from a designer string, and in both cases '#' is replaced by the
 * bonus. The value texts follow the chosen slot: upgrades show the current damage without player
 * power plus the bonus, and evolutions show the evolved weapon's damage, both with no decimals.
 */
using System;
using NaughtyAttributes;
using UnityEngine;
using CalveDex.Utilities;

namespace CalveDex.Weapons
{
    [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Damage")]
    public class WeaponDataModifier_Damage : WeaponDataModifier
    {
        [SerializeField]
        private float _value = 1f;

        /// <summary>
        /// Selects which damage slot Apply changes and which weapon damage the value texts read.
        /// </summary>
        [SerializeField]
        private WeaponType _weaponType;
        
        [SerializeField]
        private DescriptionType _descriptionType;
        
        /// <summary>
        /// Used only when _descriptionType is CustomOverride; its localized text may contain '#'
        /// for the bonus.
        /// </summary>
        [SerializeField]
        private string _customOverrideDescription;

        public enum DescriptionType
        {
            Default,
            CustomOverride
        }
        
        public override void Apply(WeaponData weaponData)
        {
            // There is no default branch, so a weapon type other than the three listed leaves the
            // data unchanged, while the text methods below throw for it.
            switch (_weaponType)
            {
                case WeaponType.Primary:
                    weaponData.Modifiers.DamagePrimary += _value;
                    break;
                case WeaponType.Secondary:
                    weaponData.Modifiers.DamageSecondary += _value;
                    break;
                case WeaponType.Tertiary:
                    weaponData.Modifiers.DamageTertiary += _value;
                    break;
            }
        }

        public override string GetLocalizedDescription()
        {
            string localized = "";
            
            switch (_descriptionType)
            {
                case DescriptionType.Default:
                    localized = "Damage +#".Localize();
                    break;
                case DescriptionType.CustomOverride:
                    localized = _customOverrideDescription.Localize();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            // Applies to both description types; the value is printed with no decimals, so 1.6
            // shows as 2.
            return localized.Replace("#", _value.ToString("0"));
        }

        public override string GetLocalizedNewValueDescription(Weapon weapon)
        {
            string text = "";

            switch (_weaponType)
            {
                case WeaponType.Primary:
                    // Reads the damage without the player's power, rounds the sum to one decimal,
                    // then prints no decimals: a base of 10 and a bonus of 2.4 gives '= 12'.
                    text = string.Format("= {0:0}",
                        MathHelper.RoundToDecimals(weapon.DamageNoPlayerPower + _value, 1));
                    break;
                case WeaponType.Secondary:
                    text = string.Format("= {0:0}",
                        MathHelper.RoundToDecimals(weapon.DamageSecondaryNoPlayerPower + _value, 1));
                    break;
                case WeaponType.Tertiary:
                    text = string.Format("= {0:0}",
                        MathHelper.RoundToDecimals(weapon.DamageTertiaryNoPlayerPower + _value, 1));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            return text;
        }

        public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
        {
            string localized = "";
            
            switch (_descriptionType)
            {
                case DescriptionType.Default:
                    // Evolutions show only the label; the number goes in the separate value text.
                    localized = "Damage".Localize();
                    break;
                case DescriptionType.CustomOverride:
                    localized = _customOverrideDescription.Localize();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            return localized;
        }

        public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
        {
            string text = "";
            
            switch (_weaponType)
            {
                case WeaponType.Primary:
                    // Reads the evolved weapon's damage fields directly, rather than values
                    // without player power as the upgrade text does.
                    text = string.Format("= {0:0}",
                        MathHelper.RoundToDecimals(evolutionData.EvolvedWeapon.Damage, 1));
                    break;
                case WeaponType.Secondary:
                    text = string.Format("= {0:0}",
                        MathHelper.RoundToDecimals(evolutionData.EvolvedWeapon.DamageSecondary, 1));
                    break;
                case WeaponType.Tertiary:
                    text = string.Format("= {0:0}",
                        MathHelper.RoundToDecimals(evolutionData.EvolvedWeapon.DamageTertiary, 1));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            return text;
        }
    }
}
