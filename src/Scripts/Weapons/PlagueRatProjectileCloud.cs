/*
 * Sizes the cloud's CircleCollider2D to RadiusTertiary, both in the editor through OnValidate and
 * at Start, which then raises _onStart.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons {
    public class PlagueRatProjectileCloud : Weapon
    {
        [Header("Local Dependencies")]
        [SerializeField] private CircleCollider2D _circleCollider;

        [Header("Events")]
        [SerializeField] private UnityEvent _onStart;

        private Vector2 _direction;

        private void Start() {
            _circleCollider.radius = RadiusTertiary;
            _onStart?.Invoke();
        }

        private void OnValidate() {
            _circleCollider.radius = RadiusTertiary;
        }
    }
}
