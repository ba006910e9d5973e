/*
 * Base for a settings row: holds the setting data assigned by a subclass's Initialize, and
 * switches a Selectable's interactable state, raising the matching UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[DisallowMultipleComponent]
public abstract class NightmareModeSettingsItemDisplay : MonoBehaviour
{
    [SerializeField]
    [Header("Local Dependencies - Base Display")]    
    private Selectable _interactableSelectable;

    [SerializeField]
    [Header("Unity Events")]
    private UnityEvent _onInteractionEnabled;
    
    [SerializeField]
    private UnityEvent _onInteractionDisabled;
    
    public abstract Selectable Selectable { get; }
    public NightmareModeSettingsData Data { get; protected set; }   
    
    public void SetEnabled(bool value)
    {
        // The early return fires the events only on a real change, so refreshes that re-enable
        // every row do not raise them again.
        if (_interactableSelectable.interactable == value)
        {
            return;
        }

        _interactableSelectable.interactable = value;

        if (value)
        {
            _onInteractionEnabled.Invoke();
        }
        else
        {
            _onInteractionDisabled.Invoke();
        }
    }
}
