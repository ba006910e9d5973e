/*
 * Flies a bat bolt in a straight line. Initialize stores the direction, and Start, which runs
 * after the spawning frame, turns it into a Rigidbody2D velocity and mirrors the current level
 * visual to face it.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    public class SpectralBatBlitzProjectile : Weapon
    {
        private Rigidbody2D _rigidbody2D;
        private WeaponLevelingVisualsAddon _levelVisual;

        private Vector2 _shootDir;

        void Awake()
        {
            _rigidbody2D = GetComponent<Rigidbody2D>();
            _levelVisual = GetComponent<WeaponLevelingVisualsAddon>();
        }

        void Start()
        {
            _rigidbody2D.velocity = _shootDir * ProjectileSpeed;
            var currentVisualTransform = _levelVisual.CurrentVisuals.transform;
            // This parses as (scale.x × dir.x) < 0: scale 1 with dir.x -0.7 gives -1, and the
            // result is always ±1.
            currentVisualTransform.localScale = new Vector3(
                currentVisualTransform.localScale.x * _shootDir.x < 0 ? -1 : 1,
                currentVisualTransform.localScale.y,
                currentVisualTransform.localScale.z);
        }

        public void Initialize(Vector2 shootDir)
        {
            _shootDir = shootDir;
        }
    }
}
