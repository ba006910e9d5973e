/*
 * Sends the projectile straight along its local right axis at Speed, setting the velocity once in
 * Start right after the shot event fires.
 */
using UnityEngine;
using UnityEngine.Events;

public class DraculaFireballProjectile : MonoBehaviour
{
    [field: Header("Settings")]
    [field: SerializeField] public float Speed { get; private set; } = 1;

    [SerializeField, Header("Local Dependencies")] private Rigidbody2D _rigidbody;
    [SerializeField, Header("Events")] private UnityEvent _onProjectileShot;

    private void Start()
    {
        _onProjectileShot?.Invoke();

        _rigidbody.velocity = transform.right * Speed;
    }
}
