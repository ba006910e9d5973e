/*
 * Tells its owning SummonSnareWeapon when a collider carrying a CharacterController enters or
 * leaves its trigger. On destruction it calls the callback passed to Initialize, so the weapon can
 * drop it from its sets. Until Initialize runs, both trigger handlers return early.
 */
using System;
using UnityEngine;

namespace CalveDex.Weapons
{
    public class SummonSnareProjectile : Weapon
    {
        private Action<SummonSnareProjectile> _onProjectileDestroyedCallback;
        private SummonSnareWeapon _weapon;

        public void Initialize(
            Action<SummonSnareProjectile> onProjectileDestroyedCallback,
            SummonSnareWeapon weapon)
        {
            _onProjectileDestroyedCallback = onProjectileDestroyedCallback;
            _weapon = weapon;
        }

        private void OnDestroy()
        {
            // The null-conditional call means a projectile destroyed before Initialize raises
            // nothing.
            _onProjectileDestroyedCallback?.Invoke(this);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.GetComponent<CharacterController>() == null || _weapon == null)
            {
                return;
            }
            
            _weapon.AddPlayerInsideProjectile(this);
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.GetComponent<CharacterController>() == null || _weapon == null)
            {
                return;
            }
            
            _weapon.RemovePlayerInsideProjectile(this);
        }
    }
}
