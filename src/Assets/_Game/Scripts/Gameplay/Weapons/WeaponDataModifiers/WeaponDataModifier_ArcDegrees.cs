/*
 * Adds a flat number of degrees to a weapon's arc and builds its level-up text from one localized
 * template that contains #.
 */
using System.Linq;
using UnityEngine;

namespace CalveDex.Weapons
{
    [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Arc Degrees")]
    public class WeaponDataModifier_ArcDegrees : WeaponDataModifier
    {
        [SerializeField]
        private float _value;
        
        public override void Apply(WeaponData weaponData)
        {
            weaponData.Modifiers.ArcDegrees += _value;
        }

        public override string GetLocalizedDescription()
        {
            // The value is rounded to a whole number: 7.6 shows as 8.
            return "Effect Radius +# degrees".Localize().Replace("#", _value.ToString("0"));
        }
        
        public override string GetLocalizedNewValueDescription(Weapon weapon)
        {
            // Only the text after the last # is kept: with ArcDegrees 90 and a value of 15, the
            // result reads "= 105" followed by that tail. A template without # is returned whole
            // as the tail.
            var descriptionParts = "Effect Radius +# degrees".Localize().Split("#");
            return $"= {weapon.ArcDegrees + _value}" + descriptionParts.Last();
        }
        
        public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
        {
            return "Effect Radius".Localize();
        }
        
        public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
        {
            var descriptionParts = "Effect Radius +# degrees".Localize().Split("#");
            return $"= {evolutionData.EvolvedWeapon.ArcDegrees}" + descriptionParts.Last();
        }
    }
}
