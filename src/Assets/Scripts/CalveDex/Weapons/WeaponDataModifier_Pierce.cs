/*
 * Adds a whole number of pierces to weapon data and builds the upgrade and evolution texts for it.
 * In default mode the texts use the 'Pierce +#' template and show the resulting count. In custom
 * mode a designer string is shown as is and every value text is empty. An evolved pierce of 1000
 * or more is shown as infinite.
 */
using System;
using NaughtyAttributes;
using UnityEngine;

namespace CalveDex.Weapons
{
    [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Pierce")]
    public class WeaponDataModifier_Pierce : WeaponDataModifier
    {
        [SerializeField]
        private int _value = 1;

        [SerializeField]
        private DescriptionType _descriptionType;
        
        /// <summary>
        /// Shown only in CustomOverride mode; unlike the damage modifier, no '#' in it is replaced.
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
            weaponData.Modifiers.Pierce += _value;
        }

        public override string GetLocalizedDescription()
        {
            string localized = "";
            
            switch (_descriptionType)
            {
                case DescriptionType.Default:
                    // A value of 2 gives 'Pierce +2'.
                    localized = "Pierce +#".Localize().Replace("#", _value.ToString("0"));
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
                    // A weapon with 3 pierce and the default bonus of 1 shows '= 4'.
                    text = string.Format("= {0}", weapon.Pierce + _value);
                    break;
                case DescriptionType.CustomOverride:
                    text = string.Empty;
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
                    // Dropping '+#' and trimming leaves just the label, 'Pierce' in English.
                    localized = "Pierce +#".Localize().Replace("+#", "").Trim();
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
            string valueText = "";
            
            // Reads the evolved weapon's Pierce directly; 1000 and above show as '∞', so 999
            // prints '= 999' and 1000 prints '= ∞'.
            if (evolutionData.EvolvedWeapon.Pierce >= 1000)
            {
                valueText = "∞";
            }
            else
            {
                var value = evolutionData.EvolvedWeapon.Pierce;
                valueText = value.ToString();
            }
            
            string text = "";
            // Custom mode returns empty so the evolution screen shows only the custom label.
            switch (_descriptionType)
            {
                case DescriptionType.Default:
                    text = "= " + valueText;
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
