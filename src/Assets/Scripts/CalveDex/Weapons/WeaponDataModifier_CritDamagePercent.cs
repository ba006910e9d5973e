/*
 * Adds to a weapon's critical damage multiplier, where 1 means 100%. It shows the bonus and the
 * resulting multiplier as percentages on upgrade and evolution screens.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Crit Damage Percent")]
    public class WeaponDataModifier_CritDamagePercent : WeaponDataModifier
    {
        [SerializeField]
        private float _value = 1f;

        public override void Apply(WeaponData weaponData)
        {
            weaponData.Modifiers.CritDamagePercent += _value;
        }

        public override string GetLocalizedDescription()
        {
            return "Crit Hit Damage +#%".Localize().Replace("#", (_value * 100f).ToString("0.##"));
        }

        public override string GetLocalizedNewValueDescription(Weapon weapon)
        {
            // The sum is printed with default float formatting, e.g. a CritDamage of 1.5 plus the
            // default 1 shows '= 250%'.
            return string.Format("= {0}%", (weapon.CritDamage + _value) * 100f);
        }

        public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
        {
            return string.Format("= {0}%", evolutionData.EvolvedWeapon.WeaponPrefab.CritDamage * 100f);
        }

        public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
        {
            return "Crit Hit Damage".Localize();
        }
    }
}
