/*
 * Holds a status's visual and timing settings as read-only properties, and Duration is virtual so
 * that a derived status can compute its own length.
 */
using UnityEngine;

/// <summary>
/// The settings of a status (buff or debuff); the statuses with more settings derive from it.
/// </summary>
[CreateAssetMenu(fileName = "New Status", menuName = "Status/Status Data")]
public class StatusData : ScriptableObject
{
    [SerializeField] private GameObject _vfxPrefab;
    [SerializeField] private Sprite _icon;
    /// <summary>
    /// Duration, buffer and immunity times have no minimum set, so zero or negative values pass
    /// through to whatever reads them.
    /// </summary>
    [SerializeField] private float _duration;
    [SerializeField, Tooltip("Pause between two rounds of the status's effect")] private float _bufferTime;
    [SerializeField, Tooltip("Time after the effect during which it cannot take effect again")] private float _immunityTime;
    [SerializeField, Tooltip("Applying it again while active refreshes it")] private bool _isRefreshable;

    public GameObject VfxPrefab => _vfxPrefab;
    public Sprite Icon => _icon;
    /// <summary>
    /// Only Duration can be overridden; every other property returns its serialized field
    /// unchanged.
    /// </summary>
    public virtual float Duration => _duration;
    public float BufferTime => _bufferTime;
    public float ImmunityTime => _immunityTime;
    public bool IsRefreshable => _isRefreshable;
}
