/*
 * Moves a shot in a straight line. Initialize sets the Rigidbody2D velocity once to shootDir times
 * ProjectileSpeed, so speed scales with the length of shootDir. OnValidate fills an empty
 * Rigidbody2D reference in the editor.
 */
using UnityEngine;

namespace CalveDex.Weapons {
    /// <summary>
    /// The projectile that travels across the screen.
    /// </summary>
    [DisallowMultipleComponent]
    public class NoseCandyProjectile : Weapon {
        [Header("Local Dependencies")]
        [SerializeField] private Rigidbody2D _rigidbody2D;

        private Vector3 _direction;

        public void Initialize(Vector2 shootDir) {
            _rigidbody2D.velocity = shootDir * ProjectileSpeed;
        }

        private void OnValidate() {
            if (_rigidbody2D == null) {
                _rigidbody2D = GetComponent<Rigidbody2D>();
            }
        }
    }
}
