/*
 * Adds the passive's effectBonus to the passive stat modifier's Armor when a weapon identified as
 * BATS is equipped, and subtracts it when one is removed. Handlers are attached to WeaponManager
 * events on enable and detached on disable. Both steps are skipped when WeaponManager.Services is
 * null.
 */
using CalveDex.Managers;
using CalveDex.Weapons;

public class BatheadPassive : CharacterPassive
{

    private void OnEnable()
    {
        if (WeaponManager.Services == null)
            return;

        WeaponManager.Services.OnWeaponsEquipped += OnWeaponEquipped;
        WeaponManager.Services.OnWeaponsRemove += OnWeaponsRemove;

    }
    private void OnDisable()
    {
        if (WeaponManager.Services == null)
            return;

        WeaponManager.Services.OnWeaponsEquipped -= OnWeaponEquipped;
        WeaponManager.Services.OnWeaponsRemove -= OnWeaponsRemove;
    }
    private void OnWeaponsRemove(Weapon weapon)
    {
        // Every equip adds and every removal subtracts, so two BATS equips give twice the bonus,
        // and armor returns to its start value only after the same number of removals.
        switch (weapon.Data.UniqueWeaponIdentifier)
        {
            case UniqueWeaponIdentifier.BATS:

                GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierCharacterPassive).Armor -= effectBonus;
                break;
        }
    }

    public void OnWeaponEquipped(WeaponData weaponData)
    {
        switch (weaponData.UniqueWeaponIdentifier)
        {
            case UniqueWeaponIdentifier.BATS:
                GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierCharacterPassive).Armor += effectBonus;
                break;
        }


    }


}
