/*
 * Shifts the recharge time modifier by a flat number of seconds and builds the cooldown texts. The
 * default of -1 shortens the cooldown by one second per application.
 */
using System;
using UnityEngine;

namespace CalveDex.Weapons
{
  [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Recharge Time")]
  public class WeaponDataModifier_RechargeTime : WeaponDataModifier
  {
    [SerializeField] private float _value = -1f;

    public override void Apply(WeaponData weaponData)
    {
      weaponData.Modifiers.RechargeTime += _value;
    }

    public override string GetLocalizedDescription()
    {
      // Commas in the localized template become dots before "-0.#" is replaced, so _value -1 gives
      // "Cooldown -1s" and -0.5 gives "Cooldown -0.5s".
      return "Cooldown -0.#s".Localize().Replace(',', '.').Replace("-0.#", _value.ToString("0.##"));
    }

    public override string GetLocalizedNewValueDescription(Weapon weapon)
    {
      // Example: a current recharge of 3 with _value -1 shows "= 2s".
      return $"= {weapon.RechargeTimeNoPlayerAttackSpeed + _value:0.##}s";
    }

    public override string GetLocalizedEvolveDescription(EvolutionData evolutionData)
    {
      return "Cooldown".Localize();
    }

    public override string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
    {
      return
        $"= {evolutionData.EvolvedWeapon.WeaponPrefab.RechargeTimeNoPlayerAttackSpeed:0.##}s";
    }
  }
}
