/*
 * Gives a spawned shot its motion: Awake caches the Rigidbody2D, and Initialize sets its velocity
 * once to shootDir times ProjectileSpeed.
 */
using CalveDex.Managers;
using UnityEngine;

namespace CalveDex.Weapons {
    public class MinigunProjectile : Weapon {
        private Rigidbody2D _rigidbody2D;

        private void Awake() {
            _rigidbody2D = GetComponent<Rigidbody2D>();
        }

        public void Initialize(Vector2 shootDir) {
            _rigidbody2D.velocity = shootDir * ProjectileSpeed;
        }
    }
}
