using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Script that moves a projectile along a direction until its duration runs out.
/// <para/> Made specifically for <see cref="BlazeTrail"/> weapon.
/// </summary>
public class BlazeTrailProjectile : Weapon
{
    [Header("Events")]
    [SerializeField] private UnityEvent _onStart;

    private Vector3 _direction;
    private float _speed;

    public void Init(float speed, Vector3 direction, float duration, Weapon owner)
    {
        _speed = speed;
        _direction = direction;
        
        // The lifetime is fixed at spawn; Destroy runs after duration seconds whatever the
        // projectile hits.
        Destroy(gameObject, duration);
        
        // Owner is assigned after _onStart fires, so its listeners run before Owner is set.
        _onStart.Invoke();
        Owner = owner;
    }

    private void FixedUpdate()
    {
        // In FixedUpdate, Time.deltaTime returns the fixed timestep.
        transform.position += _direction * (_speed * Time.deltaTime);
    }
}
