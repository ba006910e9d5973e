/*
 * Changes a weapon's hit timer by a signed number of seconds, negative by default, and formats the
 * change and the resulting timer.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Hit Timer")]
    public class WeaponDataModifier_HitTimer : WeaponDataModifier
    {
        [SerializeField]
        private float _value = -0.1f;

        public override void Apply(WeaponData weaponData)
        {
            weaponData.Modifiers.HitTimer += _value;
        }

        public override string GetLocalizedDescription()
        {
            // The template's '-' is removed so the sign comes from the value itself: -0.1 gives
            // 'Hit Timer -0.1s'.
            return "Hit Timer -#s".Localize().Replace("-", "").Trim().Replace("#", _value.ToString("0.##"));
        }

        public override string GetLocalizedNewValueDescription(Weapon weapon)
        {
            // A 0.5s timer with the default -0.1 shows '= 0.4s'.
            return string.Format("= {0:0.##}s", weapon.HitTimer + _value);
        }

        public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
        {
            return "Hit Timer -#s".Localize().Replace("-#", "").Trim();
        }

        public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
        {
            return string.Format("= {0:0.##}s", evolutionData.EvolvedWeapon.WeaponPrefab.HitTimer);
        }
    }
}
