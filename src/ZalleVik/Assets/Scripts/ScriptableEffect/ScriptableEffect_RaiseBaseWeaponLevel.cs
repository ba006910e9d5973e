/*
 * Sets up an effect that upgrades the weapon in equipped slot 0 by passing its data to
 * AddOrUpgradeWeapon _value times.
 */
using UnityEngine;
using CalveDex.Managers;
using CalveDex.Weapons;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Raise Base Weapon Level")]
public class ScriptableEffect_RaiseBaseWeaponLevel : ScriptableEffect
{
    [SerializeField] [Min(0)] 
    private int _value = 0;

    public override void ApplyEffect()
    {
        // Slot 0 is treated as the base weapon, so at least one weapon must be equipped.
        var baseWeaponIndex = 0;
        var baseWeapon = WeaponManager.Services.EquippedWeapons[baseWeaponIndex];

        // When _value is 0 no upgrade calls are made.
        for (var i = 0; i < _value; i++)
        {
            WeaponManager.Services.AddOrUpgradeWeapon(baseWeapon.Data);
        }
    }

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Raise the level of a character's base weapon by <#>.").Replace("<#>", _value.ToString());
    }
}
