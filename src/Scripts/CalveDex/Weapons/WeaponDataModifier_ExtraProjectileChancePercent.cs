/*
 * Adds to a weapon's extra projectile chance, a fraction where 0.5 means 50%, and shows it as a
 * percentage on upgrade and evolution screens.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Extra Projectile Chance Percent")]
    public class WeaponDataModifier_ExtraProjectileChancePercent : WeaponDataModifier
    {
        [SerializeField]
        private float _value = 0.5f;

        public override void Apply(WeaponData weaponData)
        {
            weaponData.Modifiers.ExtraProjectileChance += _value;
        }

        public override string GetLocalizedDescription()
        {
            // The bonus uses '0.##', so the default 0.5 reads 'Chance for Extra Projectile +50%'.
            return "Chance for Extra Projectile +#%".Localize().Replace("#", (_value * 100f).ToString("0.##"));
        }

        public override string GetLocalizedNewValueDescription(Weapon weapon)
        {
            // The current chance plus the bonus, times 100, printed with default float formatting
            // rather than '0.##'.
            return string.Format("= {0}%", (weapon.ExtraProjectileChance + _value) * 100f);
        }

        public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
        {
            return "Chance for Extra Projectile".Localize();
        }

        public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
        {
            return string.Format("= {0}%", evolutionData.EvolvedWeapon.WeaponPrefab.ExtraProjectileChance * 100f);
        }
    }
}
