/*
 * Wraps one toggle row of the partner list. Initialize stores the partner and a callback, and the
 * toggle's change event is forwarded through OnToggleValueChanged to that callback along with this
 * row. SetValue lets the owner redraw the toggle state without triggering the callback again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using TMPro;


[DisallowMultipleComponent]
public class PartnerSystemItemDisplay : MonoBehaviour
{
    [Header("Local Dependencies")]
    [field:SerializeField]
    public Image ToggleImage { get; private set; }
    [field:SerializeField]
    public TMP_Text ItemInfoText { get; private set; }
    [SerializeField]
    private Toggle _toggle;
    [SerializeField]
    private TMP_Text _itemNameText;

    public Selectable Selectable => _toggle;
    public PartnerData Data { get; private set; }
    
    private Action<PartnerSystemItemDisplay, bool> _onToggleValueChangedCallback;

    public void Initialize(PartnerData partnerData, Action<PartnerSystemItemDisplay, bool> onToggleValueChangedCallback)
    {
        Data = partnerData;
        _itemNameText.text = partnerData.PartnerName.Localize();
        _onToggleValueChangedCallback = onToggleValueChangedCallback;
    }

    public void SetValue(bool value)
    {
        // Uses the no-notify setter so that a refresh made by code does not fire the toggle's
        // change event and loop back into the owner's callback.
        _toggle.SetIsOnWithoutNotify(value);
    }

    public void OnToggleValueChanged(bool value)
    {
        _onToggleValueChangedCallback?.Invoke(this, value);
    }

    private void Reset()
    {
        OnValidate();
    }

    private void OnValidate()
    {
        if (_toggle != null) return;

        _toggle = GetComponentInChildren<Toggle>();
    }
}
