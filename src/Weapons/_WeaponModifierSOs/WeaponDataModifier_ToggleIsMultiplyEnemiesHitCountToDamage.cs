/*
 * Sets a flag on the weapon data and does not accumulate. Applying it several times has the same
 * effect as once.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
  [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Toggle Is Multiply Enemies Hit Count To Damage")]
  public class WeaponDataModifier_ToggleIsMultiplyEnemiesHitCountToDamage : WeaponDataModifier
  {
    [SerializeField] private bool _value = true;

    public override void Apply(WeaponData weaponData)
    {
      // Assigns rather than adds, so an asset with _value false switches the flag off.
      weaponData.Modifiers.IsMultiplyEnemiesHitCountToDamage = _value;
    }

    public override string GetLocalizedDescription()
    {
      // The shown factor is always 2, whatever _value is.
      return "Bonus Damage per hit x#".Localize().Replace("#", 2f.ToString());
    }

    /// <summary>
    /// No per-level value line is shown for this toggle.
    /// </summary>
    public override string GetLocalizedNewValueDescription(Weapon weapon)
    {
      return string.Empty;
    }

    public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
    {
      return "Bonus Damage per hit".Localize();
    }

    public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
    {
      return string.Empty;
    }
  }
}
