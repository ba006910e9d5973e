/*
 * Adds a fractional projectile speed bonus to weapon data and describes it as a signed percentage.
 * No upgraded value is shown; only the evolved weapon's speed is.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Projectile Speed Percent")]
    public class WeaponDataModifier_ProjectileSpeedPercent : WeaponDataModifier
    {
        [SerializeField]
        private float _value = 0.1f;

        public override void Apply(WeaponData weaponData)
        {
            weaponData.Modifiers.ProjectileSpeedPercent += _value;
        }

        public override string GetLocalizedDescription()
        {
            string ending = "Projectile Speed +#%".Localize();
            string plusSign = "+";
            
            // Negative values already carry their own '-', so the '+' is dropped: -0.2 gives
            // 'Projectile Speed -20%' and 0.1 gives '+10%'.
            if (_value < 0f)
            {
                plusSign = "";
            }
            
            return ending.Replace("+#", plusSign + (_value * 100f).ToString("0.##"));
        }

        public override string GetLocalizedNewValueDescription(Weapon weapon)
        {
            return string.Empty;
        }

        public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
        {
            return "Projectile Speed".Localize();
        }

        public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
        {
            // No space follows '=', and the evolved weapon's own ProjectileSpeed is read and
            // scaled by 100.
            return "=" + (evolutionData.EvolvedWeapon.ProjectileSpeed * 100f).ToString("0.##") + "%";
        }
    }
}
