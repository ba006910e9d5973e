using UnityEngine;

/// <summary>
/// This component will set canvas component's sorting layer name and sorting order
/// </summary>
[DefaultExecutionOrder(1000)]
[DisallowMultipleComponent]
public class CanvasSortingAutoSetter : MonoBehaviour
{
    [Header("Dependencies")]
    [SerializeField] private Canvas _canvas;
    [Header("Settings")]
    [SerializeField] private string _sortingLayerName = "Overlay";
    /// <summary>
    /// 32767 is the highest order a canvas takes, placing it above others in the same layer.
    /// </summary>
    [SerializeField] private int _sortingOrder = short.MaxValue;

    /// <summary>
    /// With execution order 1000, this Start runs after default-order scripts, so these settings
    /// are applied last.
    /// </summary>
    void Start()
    {
        _canvas.overrideSorting = true;
        _canvas.sortingLayerName = _sortingLayerName;
        _canvas.sortingOrder = _sortingOrder;
    }

    void OnValidate()
    {
        // Auto set _canvas
        if (_canvas == null)
        {
            _canvas = GetComponent<Canvas>();
        }
    }
}
