/*
 * Adds a fractional knockback bonus to weapon data. The texts call it knockback distance and show
 * percentages, so the default 0.25 appears as '+25%'.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Knockback Force Percent")]
    public class WeaponDataModifier_KnockbackForcePercent : WeaponDataModifier
    {
        [SerializeField]
        private float _value = 0.25f;

        public override void Apply(WeaponData weaponData)
        {
            weaponData.Modifiers.KnockbackForcePercent += _value;
        }

        public override string GetLocalizedDescription()
        {
            return "Knockback Distance +#%".Localize().Replace("#", (_value * 100f).ToString("0.##"));
        }

        public override string GetLocalizedNewValueDescription(Weapon weapon)
        {
            // Sums the weapon's knockback modifier multiplier with the bonus: 1 plus 0.25 prints
            // '= 125%'.
            return string.Format("= {0}%", (weapon.KnockbackForceModifiersMultiplier + _value) * 100f);
        }

        public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
        {
            return "Knockback Distance +#%".Localize().Replace("+#", "").Trim();
        }

        public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
        {
            // Reads the evolved prefab's multiplier without adding the bonus.
            return string.Format("= {0}%", evolutionData.EvolvedWeapon.WeaponPrefab.KnockbackForceModifiersMultiplier * 100f);
        }
    }
}
