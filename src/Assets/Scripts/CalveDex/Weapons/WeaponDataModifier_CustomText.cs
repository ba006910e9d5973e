/*
 * Supplies a designer-written, localized description without changing any weapon stat, since Apply
 * is empty. A number can be injected into the text, and an optional fixed value line with a suffix
 * can be shown. Upgrades and evolutions use the same texts.
 */
using MackySoft.UnitySerializeReferenceExtensions;
using NaughtyAttributes;
using UnityEngine;

namespace CalveDex.Weapons
{
    [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Custom Text")]
    public class WeaponDataModifier_CustomText : WeaponDataModifier
    {
        [Header("Description")]
        [SerializeField] private string _text;
        /// <summary>
        /// Placeholder that the injected number replaces; when disabled, '&lt;#&gt;' is used.
        /// </summary>
        [SerializeField] private Optional<string> _substringToReplace;
        [SerializeField] private Optional<int> _intToInject;
        [SerializeField] private Optional<float> _floatToInject;
        [Header("Value Description")]
        [SerializeField] private bool _hasValueDescription;
        [SerializeField] private Optional<float> _value;
        [SerializeField] private Optional<string> _suffix;
        
        public override void Apply(WeaponData weaponData)
        {
        }

        public override string GetLocalizedDescription()
        {
            return GetDescription();
        }

        public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
        {
            return GetDescription();
        }

        public override string GetLocalizedNewValueDescription(Weapon weapon)
        {
            // Returns empty unless enabled; _value and _suffix are read without checking their
            // Enabled flags, so a value of 3 and suffix 's' yields '= 3s'.
            if (!_hasValueDescription)
                return string.Empty;
            return string.Format("= {0}{1}", _value.Value, _suffix.Value);
        }

        public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
        {
            if (!_hasValueDescription)
                return string.Empty;
            return string.Format("= {0}{1}", _value.Value, _suffix.Value);
        }

        private string GetDescription()
        {
            string localized = _text.Localize();

            // An int takes precedence: when both injections are enabled the float is ignored, and
            // with neither enabled the localized text is returned untouched.
            if (_intToInject.Enabled)
            {
                string replace = _substringToReplace.Enabled ? _substringToReplace.Value : "<#>";
                localized = localized.Replace(replace, _intToInject.Value.ToString());
            }
            else if (_floatToInject.Enabled)
            {
                string replace = _substringToReplace.Enabled ? _substringToReplace.Value : "<#>";
                localized = localized.Replace(replace, _floatToInject.Value.ToString("0.##"));
            }

            return localized;
        }
    }
}
