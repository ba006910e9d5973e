/*
 * Destroys itself once it is farther than Radius from the weapon's firePoint. On destruction it
 * clears the weapon's IsAttacking flag, so the weapon's cooldown resumes.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    public class ThornyPursuitProjectile : Weapon
    {
        private ThornyPursuitWeapon _thornyPursuitWeapon;

        /// <summary>
        /// Must be called before the first Update, which reads the weapon's firePoint.
        /// </summary>
        public void Initialize(ThornyPursuitWeapon thornyPursuitWeapon)
        {
            _thornyPursuitWeapon = thornyPursuitWeapon;
        }

        private void Update()
        {
            if (Vector3.Distance(transform.position,_thornyPursuitWeapon.firePoint.position) > Radius)
            {
                Destroy(gameObject);
            }
        }

        private void OnDestroy()
        {
            _thornyPursuitWeapon.IsAttacking = false;
        }
    }
}
