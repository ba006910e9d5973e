/*
 * Adds whole bounces to a weapon's projectiles and formats the bonus, the upgraded count and an
 * evolved weapon's count.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Projectile Bounce Count")]
    public class WeaponDataModifier_ProjectileBounceCount : WeaponDataModifier
    {
        [SerializeField]
        private int _value = 1;

        public override void Apply(WeaponData weaponData)
        {
            weaponData.Modifiers.ProjectileBounceCount += _value;
        }

        public override string GetLocalizedDescription()
        {
            // Replaces '+#' rather than '#' and writes the '+' itself: a value of 2 gives 'Bounce
            // Count +2'.
            return "Bounce Count +#".Localize().Replace("+#", "+" + _value.ToString("0"));
        }

        public override string GetLocalizedNewValueDescription(Weapon weapon)
        {
            // 3 bounces with the default bonus of 1 shows '= 4'.
            return string.Format("= {0}", weapon.ProjectileBounceCount + _value);
        }

        public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
        {
            return "Bounce Count".Localize();
        }

        public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
        {
            // The evolved prefab's count, without the bonus.
            return string.Format("= {0}", evolutionData.EvolvedWeapon.WeaponPrefab.ProjectileBounceCount);
        }
    }
}
