/*
 * Deals one burst of area damage, in Start, to each damageable within explosionRadius, routed
 * through the attached PlayerWeapon. The spawning projectile calls Initialize first, which places
 * the explosion and fires its event.
 */
using DG.Tweening;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class MaceratedHurlProjectileExplosion : Weapon
    {
        [Header("Local Dependencies")]
        [SerializeField]
        private PlayerWeapon _playerWeapon;
        
        [SerializeField]
        [Header("Settings")]
        private float explosionRadius = 0.64f;
        
        private float totalDamage;
        
        [SerializeField]
        [Header("Events")]
        private UnityEvent _onExplode;


        public void Initialize(in Vector3 position)
        {
            transform.position = position;
            _onExplode?.Invoke();
        }
        
        void Start()
        {
            // Start runs after the Initialize call made in the same frame as Instantiate, so the
            // circle is centred on the final position.
            var overlapCircle = DamageableHelper.FindAllDamageablesInCircle(transform.position, explosionRadius);
            foreach (var potentialTarget in overlapCircle)
            {
                // Half the weapon's Damage is applied to each target, e.g. Damage 10 gives 5, and
                // it is passed to HitDamageable negated.
                totalDamage = Damage/2;
                _playerWeapon.HitDamageable(potentialTarget, -totalDamage);
            }
        }
        private void OnValidate()
        {
            // In the editor, fills the PlayerWeapon reference from this GameObject when it is left
            // empty.
            if (_playerWeapon == null)
            {
                _playerWeapon = GetComponent<PlayerWeapon>();
            }
        }
    }
}
