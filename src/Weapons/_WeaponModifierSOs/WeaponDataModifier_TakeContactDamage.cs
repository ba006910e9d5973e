/*
 * Adds to the contact damage-taken multiplier, where a negative value means less damage taken.
 * Values are shown as a percent of 100% damage.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
  [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Take Contact Damage")]
  public class WeaponDataModifier_TakeContactDamage : WeaponDataModifier
  {
    [SerializeField] private float _value = -0.1f;

    public override void Apply(WeaponData weaponData)
    {
      weaponData.Modifiers.TakeContactDamageMultiplier += _value;
    }

    public override string GetLocalizedDescription()
    {
      // Negating turns -0.1 into "10", giving "Reduces contact damage by 10% while transformed".
      return "Reduces contact damage by #% while transformed".Localize().Replace("#", (-_value * 100).ToString());
    }

    public override string GetLocalizedNewValueDescription(Weapon weapon)
    {
      // Example: a current -0.1 plus _value -0.1 gives (1 - 0.2) × 100 = "= 80%", printed with
      // default float formatting.
      return $"= {(1f + weapon.TakeContactDamage + _value) * 100f}%";
    }

    public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
    {
      return "Reduces contact damage".Localize();
    }

    public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
    {
      return $"= {(1f + evolutionData.EvolvedWeapon.WeaponPrefab.TakeContactDamage) * 100f}%";
    }
  }
}
