/*
 * Adds to the stun chance multiplier modifier and shows the resulting chance against the weapon's
 * base chance.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
  [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Stun Chance Multiplier")]
  public class WeaponDataModifier_StunChanceMultiplier : WeaponDataModifier
  {
    [SerializeField]
    [Tooltip("A value of 1 will add 100% to the base chance.")]
    private float _value = 1f;

    public override void Apply(WeaponData weaponData)
    {
      weaponData.Modifiers.StunChanceMultiplier += _value;
    }

    public override string GetLocalizedDescription()
    {
      // The multiplier is shown as value plus one, so 1 reads "Stun Chance x2".
      return "Stun Chance x#".Localize().Replace("x#", "x" + (_value + 1));
    }

    public override string GetLocalizedNewValueDescription(Weapon weapon)
    {
      float stunChanceMultiplierModifiers = weapon.Data.Modifiers.StunChanceMultiplier + _value;
      // Example: a base chance of 0.1 with a stored multiplier of 1 and _value 1 gives 0.1 × 2 ×
      // 100, shown as "= 20%". The stored sum is used here without an added 1.
      return $"= {(weapon.StunChanceNoMultipliersNoPlayerStunChance * stunChanceMultiplierModifiers) * 100:0}%";
    }

    public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
    {
      return "Stun Chance".Localize();
    }

    public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
    {
      // Prints the evolved prefab's base chance with no multipliers or player bonus, rounded to a
      // whole percent.
      return $"= {evolutionData.EvolvedWeapon.WeaponPrefab.StunChanceNoMultipliersNoPlayerStunChance * 100:0}%";
    }
  }
}
