/*
 * Adds to the projectile damage-taken multiplier, where a negative value means less damage taken.
 * Values are shown as a percent of 100% damage.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
  [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Take Projectile Damage")]
  public class WeaponDataModifier_TakeProjectileDamage : WeaponDataModifier
  {
    [SerializeField] private float _value = -0.1f;

    public override void Apply(WeaponData weaponData)
    {
      weaponData.Modifiers.TakeProjectileDamageMultiplier += _value;
    }

    public override string GetLocalizedDescription()
    {
      // _value -0.1 gives "Reduces projectile damage by 10% while transformed".
      return "Reduces projectile damage by #% while transformed".Localize().Replace("#", (-_value * 100).ToString());
    }

    public override string GetLocalizedNewValueDescription(Weapon weapon)
    {
      // Example: a current 0 plus -0.1 gives "= 90%".
      return $"= {(1f + weapon.TakeProjectileDamage + _value) * 100f}%";
    }

    public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
    {
      return "Reduces projectile damage".Localize();
    }

    public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
    {
      // Reads the multiplier from the evolved WeaponData itself, not from its prefab.
      return
        $"= {(1f + evolutionData.EvolvedWeapon.TakeProjectileDamageMultiplier) * 100f}%";
    }
  }
}
