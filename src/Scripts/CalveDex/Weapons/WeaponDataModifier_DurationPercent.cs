/*
 * Raises one of a weapon's three duration multipliers by a fraction, where 1 means +100%, and
 * builds localized texts for it. The serialized weapon type picks both the multiplier that Apply
 * changes and the duration that GetDurationNoModifiers reads for the value texts. In default mode
 * the description shows a signed percentage and the value texts show seconds. In custom mode a
 * designer string is shown and the value texts are empty.
 */
using System;
using NaughtyAttributes;
using UnityEngine;

namespace CalveDex.Weapons
{
    [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Duration Percent")]
    public class WeaponDataModifier_DurationPercent : WeaponDataModifier
    {
        /// <summary>
        /// A fraction of the duration: 1 adds 100% and 0.25 adds 25%.
        /// </summary>
        [SerializeField]
        private float _value = 1f;

        /// <summary>
        /// Chooses the multiplier slot in Apply and the duration read for the value texts; any
        /// other type throws.
        /// </summary>
        [SerializeField]
        private WeaponType _weaponType;
        
        [SerializeField]
        private DescriptionType _descriptionType;
        
        /// <summary>
        /// Shown only in CustomOverride mode, localized but with no value injected.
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
            switch (_weaponType)
            {
                case WeaponType.Primary:
                    weaponData.Modifiers.DurationMultiplierPrimary += _value;
                    break;
                case WeaponType.Secondary:
                    weaponData.Modifiers.DurationMultiplierSecondary += _value;
                    break;
                case WeaponType.Tertiary:
                    weaponData.Modifiers.DurationMultiplierTertiary += _value;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override string GetLocalizedDescription()
        {
            string localized = "";
            
            switch (_descriptionType)
            {
                case DescriptionType.Default:
                    // The two-section format forces a sign: 0.25 gives 'Duration +25%', -0.5 gives
                    // 'Duration -50%', and zero uses the first section, '+0%'.
                    localized = "Duration +#".Localize()
                        .Replace("+#", string.Format("{0:+0.##;-#.##}%", _value * 100f));
                    break;
                case DescriptionType.CustomOverride:
                    localized = _customOverrideDescription.Localize();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            return localized;
        }

        public override string GetLocalizedNewValueDescription(Weapon weapon)
        {
            string text = "";

            switch (_descriptionType)
            {
                case DescriptionType.Default:
                    // Scales the weapon's current duration by one plus the bonus: 4s with 0.25
                    // prints '= 5s'.
                    text = string.Format("= {0:0.##}s", GetDurationNoModifiers(weapon) * (1f + _value));
                    break;
                case DescriptionType.CustomOverride:
                    text = string.Empty;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            return text;
        }

        /// <summary>
        /// Returns the Duration, DurationSecondary or DurationTertiary property for the serialized
        /// weapon type; both the upgrade and evolution value texts use it.
        /// </summary>
        private float GetDurationNoModifiers(Weapon weapon)
        {
            float num;
            switch (_weaponType)
            {
                case WeaponType.Primary:
                    num = weapon.Duration;
                    break;
                case WeaponType.Secondary:
                    num = weapon.DurationSecondary;
                    break;
                case WeaponType.Tertiary:
                    num = weapon.DurationTertiary;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return num;
        }

        public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
        {
            string localized = "";
            
            switch (_descriptionType)
            {
                case DescriptionType.Default:
                    // Evolutions show only the label; the seconds are in the value text.
                    localized = "Duration".Localize();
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

            switch (_descriptionType)
            {
                case DescriptionType.Default:
                    // Reads the evolved prefab's duration as is, without applying _value.
                    text = string.Format("= {0:0.##}s", GetDurationNoModifiers(evolutionData.EvolvedWeapon.WeaponPrefab));
                    break;
                case DescriptionType.CustomOverride:
                    text = string.Empty;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            return text;
        }
    }
}
