/*
 * Sets its circle collider to the weapon's RadiusSecondary when the cloud starts, then raises
 * _onStart for scene-side effects. OnValidate applies the same radius in the editor, so the
 * collider matches the data while editing.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class ABlackerDeathProjectileCloud : Weapon
    {
        [SerializeField]
        [Header("Local Dependencies")]
        private CircleCollider2D _circleCollider;

        [Header("Events")]
        [SerializeField]
        private UnityEvent _onStart;

        private Vector2 _direction;

        private void Start()
        {
            _circleCollider.radius = RadiusSecondary;
            _onStart?.Invoke();
        }

        private void OnValidate()
        {
            _circleCollider.radius = RadiusSecondary;
        }
    }
}
