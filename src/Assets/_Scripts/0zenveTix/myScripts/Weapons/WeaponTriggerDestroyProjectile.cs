/*
 * On trigger contact with an object carrying BulletEnemyWeapon, rolls 0 to 100 and destroys that
 * object when the roll is at most minimumDestroyChance, so the default of 100 always destroys.
 * With accessWhenEvolve set, the weapon data must be evolved and level is ignored; otherwise Level
 * must reach minimumLevel.
 */
using UnityEngine;

namespace CalveDex.Weapons
{ 
    public class WeaponTriggerDestroyProjectile : MonoBehaviour
    {
        public WeaponData weaponData;
        public float minimumLevel = 0f;
        public float minimumDestroyChance = 100f;
        public bool accessWhenEvolve = false;

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if(collision.GetComponent<BulletEnemyWeapon>()){
                float random = Random.Range(0f, 100f);

                if (accessWhenEvolve)
                {
                    if (weaponData.IsEvolved && (random <= minimumDestroyChance)){
                        Destroy(collision.gameObject);
                    }
                
                } else
                {
                    if ((random <= minimumDestroyChance) && (weaponData.Level >= minimumLevel))
                        Destroy(collision.gameObject);
                }

            }
        }

    }
}
