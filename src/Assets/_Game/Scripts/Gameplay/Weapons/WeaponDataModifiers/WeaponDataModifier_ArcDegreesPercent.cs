/*
 * Adds a fractional bonus to a weapon's arc percent. DescriptionType chooses the text: Default
 * builds numbers from localized templates, and CustomOverride shows an inspector string and leaves
 * the value lines empty. Any other enum value throws ArgumentOutOfRangeException.
 */
using System;
using UnityEngine;

namespace CalveDex.Weapons
{
    [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Arc Degrees Percent")]
    public class WeaponDataModifier_ArcDegreesPercent : WeaponDataModifier
    {
        [SerializeField]
        private DescriptionType _descriptionType;
        [SerializeField]
        private string _customOverrideDescription;

        /// <summary>
        /// A fraction: 0.1 means +10%.
        /// </summary>
        [SerializeField]
        private float _value = 0.1f;
        
        public override void Apply(WeaponData weaponData)
        {
            weaponData.Modifiers.ArcDegreesPercent += _value;
        }

        public override string GetLocalizedDescription()
        {
            // The format signs both directions and replaces the "+#" in the template: 0.1 becomes
            // "+10" and -0.05 becomes "-5".
            return _descriptionType switch
            {
                DescriptionType.Default => "Effect Radius +#% degrees".Localize().Replace("+#", (_value * 100f).ToString("+0.##;-#.##")),
                DescriptionType.CustomOverride => _customOverrideDescription.Localize(),
                _ => throw new ArgumentOutOfRangeException()
            };
        }
        
        public override string GetLocalizedNewValueDescription(Weapon weapon)
        {
            // The preview stacks this value onto the percent already applied: a base of 90, a
            // current 0.2 and a value of 0.1 give 90 × 1.3 = 117 degrees.
            return _descriptionType switch
            {
                DescriptionType.Default => $"= {weapon.ArcDegreesNoMultipliers * (1 + weapon.Data.Modifiers.ArcDegreesPercent + _value):0.##} degrees",
                DescriptionType.CustomOverride => string.Empty,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
        {
            return _descriptionType switch
            {
                DescriptionType.Default => $"= {evolutionData.EvolvedWeapon.ArcDegrees:0.##} degrees",
                DescriptionType.CustomOverride => string.Empty,
                _ => throw new ArgumentOutOfRangeException()
            };
        }
        
        public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
        {
            return _descriptionType switch
            {
                DescriptionType.Default => "Effect Radius =".Localize(),
                DescriptionType.CustomOverride => _customOverrideDescription.Localize(),
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        public enum DescriptionType
        {
            Default,
            CustomOverride
        }
    }
}
