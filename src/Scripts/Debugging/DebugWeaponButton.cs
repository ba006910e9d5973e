using CalveDex.Weapons;

/// <summary>
/// A debug panel button that equips its weapon, or levels it up when equipped; its label shows the weapon's level.
/// </summary>
public class DebugWeaponButton : DebugButton
{
    private WeaponData _weaponData;

    public void Initialize(WeaponData weaponData)
    {
        _weaponData = weaponData;
        Initialize(OnClicked, string.Empty);
        RefreshText();
    }

    private void OnClicked()
    {
        WeaponManager.Services.AddOrUpgradeWeapon(_weaponData);
        RefreshText();
    }

    public void RefreshText()
    {
        SetText($"{_weaponData.WeaponName} (Lv. {_weaponData.Level})");
    }
}
