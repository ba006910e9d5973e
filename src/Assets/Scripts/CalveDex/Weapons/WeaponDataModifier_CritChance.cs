/*
 * Adds a flat amount to a weapon's critical hit chance and builds the localized texts for the
 * bonus, for the chance after the bonus, and for an evolved weapon's chance. Values are fractions
 * (0.05 is 5%) and are shown as percentages with at most one decimal.
 */
using CalveDex.Utilities;
using UnityEngine;

namespace CalveDex.Weapons
{
    [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Crit Chance")]
    public class WeaponDataModifier_CritChance : WeaponDataModifier
    {
        [SerializeField]
        private float _value = 0.05f;

        public override void Apply(WeaponData weaponData)
        {
            weaponData.Modifiers.CritChance += _value;
        }

        public override string GetLocalizedDescription()
        {
            return "Crit Chance +#%".Localize().Replace("#", MathHelper.RoundToDecimals(_value * 100f, 1).ToString("0.#"));
        }

        public override string GetLocalizedNewValueDescription(Weapon weapon)
        {
            return string.Format("= {0:0.#}%", MathHelper.RoundToDecimals((weapon.CritChanceNoPlayerCriticalRate + _value) * 100f, 1));
        }

        public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
        {
            // Keeps only the label: the template is cut at '+#%' or '+# %', so 'Crit Chance +#%'
            // yields 'Crit Chance ' with its trailing space.
            var endingForRemoving = "Crit Chance +#%".Localize();
            var split = endingForRemoving.Split(new string[] { "+#%", "+# %" }, System.StringSplitOptions.RemoveEmptyEntries);
            return split[0];
        }

        public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
        {
            return string.Format("= {0:0.#}%", MathHelper.RoundToDecimals(evolutionData.EvolvedWeapon.WeaponPrefab.CritChanceNoPlayerCriticalRate * 100f, 1));
        }
    }
}
