/*
 * Adds a fractional movement speed change to weapon data, negative by default, and formats it as a
 * percentage for upgrade and evolution screens.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Movement Speed")]
    public class WeaponDataModifier_MovementSpeed : WeaponDataModifier
    {
        [SerializeField]
        private float _value = -0.1f;

        public override void Apply(WeaponData weaponData)
        {
            weaponData.Modifiers.MovementSpeed += _value;
        }

        public override string GetLocalizedDescription()
        {
            // Only the label is localized; the ' +#%' suffix is appended in code, so 0.5 reads
            // 'Movement Speed +50%' in English.
            return ("Movement Speed".Localize() + " +#%").Replace("#", (_value * 100f).ToString());
        }

        public override string GetLocalizedNewValueDescription(Weapon weapon)
        {
            // Printed with default float formatting, not rounded.
            return string.Format("= {0}%", (weapon.MovementSpeed + _value) * 100f);
        }

        public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
        {
            return "Movement Speed Bonus".Localize();
        }

        public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
        {
            return string.Format("= {0}%", evolutionData.EvolvedWeapon.WeaponPrefab.MovementSpeed * 100f);
        }
    }
}
