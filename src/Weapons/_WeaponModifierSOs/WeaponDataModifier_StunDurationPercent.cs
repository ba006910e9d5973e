/*
 * Adds a fraction to the stun duration percent modifier. The text reuses the seconds template with
 * its unit removed.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
  [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Stun Duration Percent")]
  public class WeaponDataModifier_StunDurationPercent : WeaponDataModifier
  {
    [SerializeField] private float _value = 1f;

    public override void Apply(WeaponData weaponData)
    {
      weaponData.Modifiers.StunDurationPercent += _value;
    }

    public override string GetLocalizedDescription()
    {
      string text = "Stun Duration +#s".Localize();
      // Unit markers are listed for several translations, so that cutting at the first one leaves
      // the label and plus sign.
      string[] units = { "#s", "# s", "#秒", "#초" };
      string[] parts = text.Split(units, System.StringSplitOptions.RemoveEmptyEntries);
      // Example: "Stun Duration +#s" split on "#s" leaves "Stun Duration +", and _value 1 gives
      // "Stun Duration +100%". If no marker matches, the whole template is kept.
      text = parts[0] + (_value * 100f).ToString() + "%";
      return text;
    }

    public override string GetLocalizedNewValueDescription(Weapon weapon)
    {
      // Example: a base duration of 2, no stored percent and _value 1 gives 2 × 2 = "= 4.0s".
      float stunDurationPercentModifiers = 1f + weapon.Data.Modifiers.StunDurationPercent + _value;
      return $"= {weapon.StunDurationNoMultipliers * stunDurationPercentModifiers:0.0}s";
    }

    public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
    {
      return "Stun Duration".Localize();
    }

    public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
    {
      // Uses the evolved prefab's base duration scaled by its own data's stored percent.
      float val = evolutionData.EvolvedWeapon.WeaponPrefab.StunDurationNoMultipliers * (1f + evolutionData.EvolvedWeapon.WeaponPrefab.Data.Modifiers.StunDurationPercent);
      return $"= {val:0.0}s";
    }
  }
}
