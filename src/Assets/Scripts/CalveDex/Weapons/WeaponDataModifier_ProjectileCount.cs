/*
 * Adds whole projectiles to weapon data and formats the bonus, the upgraded count and an evolved
 * weapon's count.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Projectile Count")]
    public class WeaponDataModifier_ProjectileCount : WeaponDataModifier
    {
        [SerializeField]
        private int _value = 1;

        public override void Apply(WeaponData weaponData)
        {
            weaponData.Modifiers.ProjectileCount += _value;
        }

        public override string GetLocalizedDescription()
        {
            // A value of 2 gives 'Projectiles +2' with the English template.
            return "Projectiles +#".Localize().Replace("#", _value.ToString("0"));
        }

        public override string GetLocalizedNewValueDescription(Weapon weapon)
        {
            // Current count plus the bonus: 3 projectiles with the default 1 shows '= 4'.
            return string.Format("= {0:0}", weapon.ProjectileCount + _value);
        }

        public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
        {
            // Removes '+#' so only the label remains.
            return "Projectiles +#".Localize().Replace("+#", "").Trim();
        }

        public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
        {
            return string.Format("= {0:0}", evolutionData.EvolvedWeapon.WeaponPrefab.ProjectileCount);
        }
    }
}
