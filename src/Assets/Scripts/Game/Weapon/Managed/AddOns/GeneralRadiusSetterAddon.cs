/*
 * Holds a radius supplied through IHaveRadius and copies it into a CircleCollider2D once in Start,
 * so Radius must be set before the first frame; later changes do not reach the collider.
 */
using CalveDex.Weapons;
using CalveDex.Weapons.Interfaces;
using UnityEngine;

public class GeneralRadiusSetterAddon : MonoBehaviour, IHaveRadius
{
    [Header("Local Dependencies")]

    [SerializeField] private CircleCollider2D _circleCollider2D;



    [field: Header("Settings")]

    [field: SerializeField]
    public WeaponType RadiusType { get; private set; }

    public float Radius { get; set; }
    public float RadiusOriginal { get; set; }

    private void Start()
    {
        _circleCollider2D.radius = Radius;
    }

    #region Inspector Helper Functions

    private void OnValidate()
    {
        if (_circleCollider2D == null)
        {
            // Editor-time fallback that takes the collider from this object or a parent.
            _circleCollider2D = GetComponentInParent<CircleCollider2D>();
        }
    }

    #endregion
}
