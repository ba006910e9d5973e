/*
 * When a weapon whose WeaponRange is MELEE is equipped, adds effectBonus to that weapon data's
 * RechargeTime modifier; other ranges are left unchanged. The handler is attached on enable and
 * detached on disable.
 */
using CalveDex.Managers;
using CalveDex.Weapons;

public class MarkPassive : CharacterPassive
{
  private void OnEnable()
  {
    WeaponManager.Services.OnWeaponsEquipped += OnWeaponEquipped;
  }

  private void OnDisable()
  {
    if (GameplayManager.Services == null)
      return;
    WeaponManager.Services.OnWeaponsEquipped -= OnWeaponEquipped;
  }

  public void OnWeaponEquipped(WeaponData weaponData)
  {
    switch (weaponData.WeaponRange)
    {
      case WeaponRange.MELEE:
        weaponData.Modifiers.RechargeTime += effectBonus;
        break;
    }
  }
}
