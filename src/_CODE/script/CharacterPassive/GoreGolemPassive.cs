/*
 * When a BODYPART weapon is equipped, raises one radius percentage modifier on its WeaponData by
 * effectBonus. The secondary radius is raised when RadiusSecondary is nonzero, and the primary
 * otherwise. OnWeaponsRemove holds the matching subtraction. The equip handler is attached on
 * enable and detached on disable.
 */
using CalveDex.Managers;
using CalveDex.Weapons;
using UnityEngine;

public class GoreGolemPassive : CharacterPassive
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
        switch (weaponData.UniqueWeaponIdentifier)
        {
            case UniqueWeaponIdentifier.BODYPART:
                    
                    // Example: RadiusSecondary 1.5 raises RadiusSecondaryPercent, and
                    // RadiusSecondary 0 raises RadiusPrimaryPercent instead.
                    if (weaponData.RadiusSecondary != 0)
                    {
                        weaponData.Modifiers.RadiusSecondaryPercent += effectBonus;
                    }
                    else
                    {
                        weaponData.Modifiers.RadiusPrimaryPercent += effectBonus;
                    }
                break;
        }
    }

    private void OnWeaponsRemove(WeaponData weaponData)
    {
        switch (weaponData.UniqueWeaponIdentifier)
        {
            case UniqueWeaponIdentifier.BODYPART:

                // The same RadiusSecondary test picks the modifier to reduce, so it matches the
                // equip step only if RadiusSecondary has not changed between zero and nonzero in
                // between.
                if (weaponData.RadiusSecondary != 0)
                {
                    weaponData.Modifiers.RadiusSecondaryPercent -= effectBonus;
                }
                else
                {
                    weaponData.Modifiers.RadiusPrimaryPercent -= effectBonus;
                }
                break;
        }
    }


}
