/*
 * Launches the Rigidbody2D at a constant speed toward a point and raises _onReachedDestination
 * once it has moved past that point.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Rigidbody2D))]
public class RigidbodyTravelToDestination : MonoBehaviour {
    [SerializeField]
    private Rigidbody2D _rigidbody2D;
    [SerializeField]
    private float _speed = 5f;
    [SerializeField]
    private UnityEvent _onReachedDestination;

    private Vector2 _aim;
    private Vector2 _destination;

    private void OnValidate() {
        if(_rigidbody2D == null) {
            _rigidbody2D = GetComponent<Rigidbody2D>();
        }
    }

    private void Update() {
        // The dot product of the launch direction and the remaining offset turns negative once the
        // point is behind. For example, aim (1,0), destination x 10 and position x 10.5 give -0.5.
        float dot = Vector2.Dot(_aim, _destination - (Vector2)transform.position);
        if(dot < 0) {
            _onReachedDestination?.Invoke();
        }
    }

    public void SetNewDestination(Vector3 destination) {
        _destination = destination;
        // Velocity is set only here, so the body travels in a straight line and is not steered
        // afterward.
        _aim = ((Vector2)destination - (Vector2)transform.position).normalized;
        _rigidbody2D.velocity = _aim * _speed;
    }
}
