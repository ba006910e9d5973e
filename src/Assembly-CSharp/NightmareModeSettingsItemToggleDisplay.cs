/*
 * A checkbox row for a boolean setting. SetValue updates the toggle silently, and
 * OnToggleValueChanged forwards a new value to the callback given to Initialize, so the owner
 * decides what the toggle ends up showing.
 */
using System;
using CalveDex.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class NightmareModeSettingsItemToggleDisplay : NightmareModeSettingsItemDisplay
{
    [SerializeField]
    [Header("Local Dependencies")]
    private Toggle _toggle;
    
    [SerializeField]
    private TMP_Text _itemNameText;
    
    private Action<NightmareModeSettingsItemToggleDisplay, bool> _onToggleValueChangedCallback;
    public override Selectable Selectable => _toggle;
    
    public void Initialize(NightmareModeSettingsData settingsData, Action<NightmareModeSettingsItemToggleDisplay, bool> onToggleValueChangedCallback)
    {
        Data = settingsData;
        _itemNameText.text = settingsData.Name.Localize();
        _onToggleValueChangedCallback = onToggleValueChangedCallback;
    }

    public void SetValue(bool value)
    {
        // SetIsOnWithoutNotify does not raise the toggle's onValueChanged, so a refresh from the
        // owner does not trigger another change.
        _toggle.SetIsOnWithoutNotify(value);
    }

    public void OnToggleValueChanged(bool value)
    {
        _onToggleValueChangedCallback?.Invoke(this, value);
    }

    private void Reset()
    {
        // Reset reuses OnValidate, so adding the component also fills in the child Toggle.
        OnValidate();
    }

    private void OnValidate()
    {
        if (_toggle == null)
        {
            _toggle = GetComponentInChildren<Toggle>();
        }
    }
}
