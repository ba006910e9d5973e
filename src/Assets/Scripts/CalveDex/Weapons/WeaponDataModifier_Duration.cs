/*
 * Adds a flat number of seconds to one of a weapon's three duration slots and builds localized
 * texts for it. The optional prefix becomes part of the description key, so one asset can describe
 * a specific duration. Upgrade values add the bonus to the weapon's current duration, and
 * evolution values read the evolved prefab's duration, both shown in seconds with up to two
 * decimals.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Duration")]
    public class WeaponDataModifier_Duration : WeaponDataModifier
    {
        /// <summary>
        /// Prepended before localization in the description, but added after localization in the
        /// evolve label.
        /// </summary>
        [SerializeField]
        private string _prependText = string.Empty;

        [SerializeField]
        private float _value = 1f;

        [SerializeField]
        private WeaponType _weaponType;

        public override void Apply(WeaponData weaponData)
        {
            // Unlike the damage modifier, an unknown weapon type throws here instead of being
            // ignored.
            switch (_weaponType)
            {
                case WeaponType.Primary:
                    weaponData.Modifiers.DurationPrimary += _value;
                    break;
                case WeaponType.Secondary:
                    weaponData.Modifiers.DurationSecondary += _value;
                    break;
                case WeaponType.Tertiary:
                    weaponData.Modifiers.DurationTertiary += _value;
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        public override string GetLocalizedDescription()
        {
            // With an empty prefix, the English template and a value of 1.5, the text reads
            // 'Duration +1.5s'.
            return (_prependText + "Duration +#s").Localize().Replace("#", _value.ToString("0.##"));
        }

        public override string GetLocalizedNewValueDescription(Weapon weapon)
        {
            float num;
            switch (_weaponType)
            {
                case WeaponType.Primary:
                    num = weapon.Duration + _value;
                    break;
                case WeaponType.Secondary:
                    num = weapon.DurationSecondary + _value;
                    break;
                case WeaponType.Tertiary:
                    num = weapon.DurationTertiary + _value;
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
            
            var value = num;
            
            // A 3s duration with the default bonus of 1 prints '= 4s'.
            return string.Format("= {0:0.##}s", value);
        }

        public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
        {
            // Splits on the listed suffix spellings and returns the text before the first one, so
            // only the label remains; if none matches, the whole string is returned.
            var endingForRemoving = _prependText + "Duration +#s".Localize();
            var split = endingForRemoving.Split(new string[] { "+#s", "+# s", "+#秒", "+#초" }, System.StringSplitOptions.RemoveEmptyEntries);
            return split[0];
        }

        public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
        {
            float num;
            switch (_weaponType)
            {
                case WeaponType.Primary:
                    num = evolutionData.EvolvedWeapon.WeaponPrefab.Duration;
                    break;
                case WeaponType.Secondary:
                    num = evolutionData.EvolvedWeapon.WeaponPrefab.DurationSecondary;
                    break;
                case WeaponType.Tertiary:
                    num = evolutionData.EvolvedWeapon.WeaponPrefab.DurationTertiary;
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
            
            var value = num;
            
            return string.Format("= {0:0.##}s", value);
        }
    }
}
