/*
 * Scales a chosen transform in proportion to Radius relative to RadiusOriginal, using the
 * transform's starting localScale as the base.
 */
using CalveDex.Weapons;
using CalveDex.Weapons.Interfaces;
using UnityEngine;

[DisallowMultipleComponent]
public class GeneralScalingByRadius : MonoBehaviour, IHaveRadius
{
    [SerializeField]
    [Header("Local Dependencies")]
    private Transform _toScaleTransform;

    [field: Header("Settings")]
    [field: SerializeField]
    public WeaponType RadiusType { get; private set; }

    private Vector3 _originalScale = Vector3.one;

    private bool _isInitialized;

    public float Radius { get; set; }
    public float RadiusOriginal { get; set; }

    private void Start()
    {
        if (_isInitialized)
        {
            return;
        }

        _isInitialized = true;
        // Captured once before any scaling, so each later update multiplies the authored size
        // rather than an already scaled one.
        _originalScale = _toScaleTransform.localScale;

        UpdateLocalScale();
    }

    /// <summary>
    /// Call after changing Radius, since the property setters alone do not rescale.
    /// </summary>
    public void RefreshVisuals()
    {
        UpdateLocalScale();
    }

    private void UpdateLocalScale()
    {
        // Example: Radius 3 and RadiusOriginal 2 give 1.5, so a scale of (2, 2, 1) becomes (3, 3,
        // 1.5); RadiusOriginal must be nonzero.
        float radiusScaleFactor = Radius / RadiusOriginal;
        _toScaleTransform.localScale = _originalScale * radiusScaleFactor;
    }
}
