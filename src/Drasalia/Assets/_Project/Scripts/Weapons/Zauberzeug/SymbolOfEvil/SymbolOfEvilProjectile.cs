/*
 * Marks a circle whose trigger radius follows Radius and reports player entry and exit to the
 * SymbolOfEvilWeapon passed to Initialize. OnDestroy invokes the callback so the weapon forgets
 * the circle. The trigger handlers call _weapon directly, so Initialize has to run right after
 * Instantiate, before any character reaches the collider.
 */
using System;
using UnityEngine;

namespace CalveDex.Weapons
{
    public class SymbolOfEvilProjectile : Weapon
    {
        private CircleCollider2D _circleCollider;
        private Action<SymbolOfEvilProjectile> _onProjectileDestroyedCallback;
        private SymbolOfEvilWeapon _weapon;

        private int _level;

        private void Awake()
        {
            // Awake caches the collider because OnEnable needs it, and Awake runs before OnEnable.
            _circleCollider = GetComponent<CircleCollider2D>();

            _level = Level;
        }

        private void OnEnable()
        {
            // Setting the radius in OnEnable means a re-enabled circle picks up the current
            // Radius.
            _circleCollider.radius = Radius;
        }

        public void Initialize(
            Action<SymbolOfEvilProjectile> onProjectileDestroyedCallback,
            SymbolOfEvilWeapon weapon,
            GameObject auraVfx)
        {
            _onProjectileDestroyedCallback = onProjectileDestroyedCallback;
            _weapon = weapon;
        }

        private void OnDestroy()
        {
            _onProjectileDestroyedCallback?.Invoke(this);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.GetComponent<CharacterController>() == null)
            {
                return;
            }
            
            _weapon.AddPlayerInsideProjectile(this);
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.GetComponent<CharacterController>() == null)
            {
                return;
            }
            
            _weapon.RemovePlayerInsideProjectile(this);
        }
    }
}
