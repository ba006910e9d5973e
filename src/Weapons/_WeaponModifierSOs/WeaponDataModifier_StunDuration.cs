/*
 * Adds a flat number of seconds to the stun duration modifier and builds its texts.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
  [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Stun Duration")]
  public class WeaponDataModifier_StunDuration : WeaponDataModifier
  {
    [SerializeField] private float _value = 1f;

    public override void Apply(WeaponData weaponData)
    {
      weaponData.Modifiers.StunDuration += _value;
    }

    public override string GetLocalizedDescription()
    {
      // Formatted with two decimals, so 1 shows "Stun Duration +1.00s".
      return "Stun Duration +#s".Localize().Replace("#", _value.ToString("0.00"));
    }

    public override string GetLocalizedNewValueDescription(Weapon weapon)
    {
      // Example: a current duration of 2 plus 1 shows "= 3s".
      return $"= {weapon.StunDuration + _value:0.##}s";
    }

    public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
    {
      // Reuses the per-level template without "+#". This gives a bare label only if the
      // translation keeps "+#" together.
      return "Stun Duration +#s".Localize().Replace("+#", "").Trim();
    }

    public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
    {
      return $"= {evolutionData.EvolvedWeapon.WeaponPrefab.StunDuration:0.##}s";
    }
  }
}
