/*
 * Fired bat projectile that destroys itself once it is farther than Radius from the weapon's fire
 * point and, if evolved, leaves an explosion where it was destroyed.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    public class BurningBatBurstProjectile : Weapon
    {
        [SerializeField]
        BurningBatBurstExplosion _projectileExplosion;

        BurningBatBurstWeapon _burningBatBurstWeapon;
        public void Initialize(BurningBatBurstWeapon burningBatBurstWeapon)
        {
            _burningBatBurstWeapon = burningBatBurstWeapon;
        }
        void Update()
        {
            // Distance is measured from the fire point's current position each frame, not the
            // spawn point. Initialize must run before the first Update.
            if (Vector3.Distance(transform.position, _burningBatBurstWeapon.firePoint.position) > Radius)
            {
                Destroy(gameObject);
            }
        }
        /// <summary>
        /// OnDestroy runs for any destruction, so the explosion spawns however the projectile is
        /// removed.
        /// </summary>
        void OnDestroy()
        {
            SpawnExplosive();
        }

        public void SpawnExplosive()
        {
            if (IsEvolved)
            {
                Vector3 position = transform.position;
                BurningBatBurstExplosion Prefab = Instantiate(_projectileExplosion, position, Quaternion.identity);
                Prefab.Initialize(in position);
            }
        }
    }
}
