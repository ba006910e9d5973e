/*
 * Drops a stake from a visuals child onto this object's position, damages enemies around the
 * landing point and then removes itself. Shoot starts Co_Shoot, which tweens the visuals to local
 * zero at ProjectileSpeed and hits up to Pierce enemies within RadiusSecondary through the sibling
 * PlayerWeapon. It then raises OnProjectileImpact and destroys the GameObject.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class StakeCascadeProjectile : Weapon
    {
        [Header("Settings")]
        [SerializeField] private Ease _projectileEasing = Ease.Linear;
        
        [Header("Local Dependencies")]
        [SerializeField] private PlayerWeapon _playerWeapon;
        [SerializeField] private Transform _projectileVisualsTransform;

        [Header("Events")]
        public UnityEvent<Vector3, Quaternion> OnProjectileImpact;
        
        public void Shoot()
        {
            StartCoroutine(Co_Shoot());
        }

        private IEnumerator Co_Shoot()
        {
            // Fall time is distance over speed: visuals starting at a local y of 6 with a speed of
            // 12 land after 0.5 s.
            float duration = _projectileVisualsTransform.localPosition.y / ProjectileSpeed;
            // Pierce is read before the fall, so a change during the tween does not affect this
            // stake.
            int pierceTotal = Pierce;
            yield return _projectileVisualsTransform.DOLocalMove(Vector3.zero, duration).SetEase(_projectileEasing)
                .WaitForCompletion();

            int pierceHitCount = 0;
            foreach (IDamageable damageable in DamageableHelper.FindAllDamageablesInCircle(transform.position, RadiusSecondary))
            {
                // Damageables that are not enemies are skipped and do not use up pierce.
                if (damageable is not Enemy enemy)
                {
                    continue;
                }
                
                _playerWeapon.HitDamageable(enemy);
                pierceHitCount++;

                // The count is checked after the hit, so a Pierce of zero or less still hits the
                // first enemy found.
                if (pierceHitCount >= pierceTotal)
                {
                    break;
                }
            }

            OnProjectileImpact.Invoke(transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
        
        private void OnDrawGizmosSelected()
        {
            if (_data == null) 
            {
                return;
            }
        
            Gizmos.DrawWireSphere(transform.position, Data.Radius); 
        }

        private void OnValidate()
        {
            if (_playerWeapon == null)
            {
                _playerWeapon = GetComponent<PlayerWeapon>();
            }
        }
    }
}
