/*
 * Destroys its GameObject once it has moved a set distance from where it stood at Start. Each
 * frame it compares squared distance against the squared radius, which avoids a square root.
 */
using CalveDex.Weapons;
using CalveDex.Weapons.Interfaces;
using UnityEngine;

[DisallowMultipleComponent]
public class GeneralDestroySelfAfterRadius : MonoBehaviour, IHaveRadius
{
    [field: SerializeField]
    [field: Header("Settings")]
    public WeaponType RadiusType { get; private set; }

    public float Radius
    {
        set
        {
            // Update does nothing until this setter runs, so an object whose Radius is never set
            // is never destroyed here.
            _isRadiusInitialized = true;
            _radius = value;
            _radiusSquared = _radius * _radius;
        }
    }

    public float RadiusOriginal { private get; set; }

    private bool _isStartingPositionInitialized;
    private bool _isRadiusInitialized;
    private float _radius;
    private float _radiusSquared;
    private Vector2 _startingPosition;

    private void Start()
    {
        if (_isStartingPositionInitialized) { return; }

        _startingPosition = transform.position;
        _isStartingPositionInitialized = true;
    }

    private void Update()
    {
        if (!_isStartingPositionInitialized) { return; }
        if (!_isRadiusInitialized) { return; }

        var distanceSquared = ((Vector2)transform.position - _startingPosition).sqrMagnitude;

        // With a radius of 3 the threshold is 9: a move of (2,2) gives 8 and survives, while (3,1)
        // gives 10 and is destroyed. A radius of 0 destroys the object on the first checked frame.
        if (distanceSquared >= _radiusSquared)
        {
            Destroy(gameObject);
        }
    }
}
