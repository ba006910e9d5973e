/*
 * Moves a projectile body whose Rigidbody2D, cached in Awake, is given its velocity once in
 * Initialize.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class HolyShotgunProjectile : Weapon
    {
        private Rigidbody2D _rigidbody2D;
        private Vector3 _direction;

        private void Awake()
        {
            _rigidbody2D = GetComponent<Rigidbody2D>();
        }

        /// <summary>
        /// A unit direction makes the speed equal ProjectileSpeed.
        /// </summary>
        public void Initialize(Vector2 shootDir)
        { 
            _rigidbody2D.velocity = shootDir * ProjectileSpeed;
        }
    }
}
