using UnityEngine;

/// <summary>
/// Crosshair that marks an enemy and removes itself once that enemy dies.
/// <para/> Made specifically for <see cref="CalveDex.Weapons.AkimboWeapon"/> weapon.
/// </summary>
public class CrosshairAkimbo : MonoBehaviour
{
    public Enemy _owner;

    private CalveDex.Weapons.AkimboWeapon _akimboWeapon;

    private void Update()
    {
        // Initialize must run before the first Update, or _owner is null.
        if (_owner._isDead)
        {
            // The crosshair is removed from the weapon's list before it is destroyed, so the list
            // never holds a destroyed crosshair.
            _akimboWeapon.crosshairCount.Remove(this);
            Destroy(gameObject);
        }
    }

    public void Initialize(Enemy owner, CalveDex.Weapons.AkimboWeapon akimboWeapon)
    {
        _owner = owner;
        _akimboWeapon = akimboWeapon;
    }
}
