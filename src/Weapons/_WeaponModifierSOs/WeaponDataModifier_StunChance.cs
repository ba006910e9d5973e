/*
 * Adds a flat fraction to the stun chance modifier and formats chances as percentages.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
  [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Stun Chance")]
  public class WeaponDataModifier_StunChance : WeaponDataModifier
  {
    [SerializeField] private float _value = 0.1f;

    public override void Apply(WeaponData weaponData)
    {
      weaponData.Modifiers.StunChance += _value;
    }

    public override string GetLocalizedDescription()
    {
      // Replaces the two-character "x#" marker, so 0.1 shows "Stun Chance +10%".
      return "Stun Chance x#".Localize().Replace("x#", "+" + (_value * 100f).ToString("0.##") + "%");
    }

    public override string GetLocalizedNewValueDescription(Weapon weapon)
    {
      // Example: a current stun chance of 0.2 plus 0.1 shows "= 30%".
      return $"= {(weapon.StunChance + _value) * 100f:0.##}%";
    }

    public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
    {
      return "Stun Chance".Localize();
    }

    public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
    {
      return $"= {evolutionData.EvolvedWeapon.WeaponPrefab.StunChance * 100f:0.##}%";
    }
  }
}
