/*
 * Adds to a weapon's projectile bounce percentage modifier and overrides only the bonus text and
 * the evolution label.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Projectile Bounce Percent")]
    public class WeaponDataModifier_ProjectileBouncePercent : WeaponDataModifier
    {
        [SerializeField]
        private float _value = 1f;

        public override void Apply(WeaponData weaponData)
        {
            weaponData.Modifiers.ProjectileBouncePercent += _value;
        }

        public override string GetLocalizedDescription()
        {
            // Both the '+# %' and '+#%' spellings are normalized first; the value is not scaled by
            // 100, so the default 1 reads '+1%'.
            return "Bounce Count +#%".Localize().Replace("+# %", "+#%").Replace("+#%", "+" + _value.ToString("0.##") + "%");
        }

        public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
        {
            return "Bounce Count =".Localize();
        }
    }
}
