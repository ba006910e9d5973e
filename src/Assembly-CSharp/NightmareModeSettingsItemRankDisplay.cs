/*
 * A row that cycles a setting's rank through 0 to 3 from horizontal move input or from MoveLeft
 * and MoveRight, and shows the rank as localized text. The row never changes its own value: it
 * reports the proposed rank through the callback given to Initialize, and the value changes only
 * when the owner calls SetValue back.
 */
using System;
using CalveDex.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class NightmareModeSettingsItemRankDisplay : NightmareModeSettingsItemDisplay
{
    /// <summary>
    /// Ranks 1 to 3 plus 0 for off; this is the modulus that makes stepping wrap around.
    /// </summary>
    private const int NIGHTMARE_MODE_RANKS_WITH_NONE_COUNT = 4;
    
    [SerializeField]
    [Header("Local Dependencies")]
    private TMP_Text _itemNameText;
    
    [SerializeField]
    private TMP_Text _rankText;
    
    [SerializeField]
    private Selectable _selectable;
    
    private Action<NightmareModeSettingsItemRankDisplay, uint> _onRankValueChangedCallback;
    
    /// <summary>
    /// Last value passed to SetValue; every step is computed from it.
    /// </summary>
    private uint _currentValue;

    public override Selectable Selectable => _selectable;

    private void OnEnable()
    {
        // Every enabled rank row listens to the same action, so each one checks the selection
        // before acting.
        InputManager.Instance.PInput.UI.Move.performed += Move_performed;
    }

    public void Initialize(NightmareModeSettingsData settingsData, Action<NightmareModeSettingsItemRankDisplay, uint> onRankValueChangedCallback)
    {
        Data = settingsData;
        
        _itemNameText.text = settingsData.Name.Localize();
        _onRankValueChangedCallback = onRankValueChangedCallback;
    }
    
    public void SetValue(uint value)
    {
        _currentValue = value;        
        SetDisplayValue(value);
    }

    private void Move_performed(InputAction.CallbackContext obj)
    {
        if (!obj.performed)
        {
            return;
        }
        
        // Check if self is currently selected
        var isSelected = IsCurrentlySelected();
        
        // Only the row currently selected in the EventSystem reacts; the other rows ignore the
        // move.
        if (!isSelected)
        {
            return;
        }
        
        var input = obj.ReadValue<Vector2>();

        // Input is horizontal
        if (Mathf.Abs(input.x) > 0.7f)
        {
            // Reached only when |x| exceeds 0.7, so mostly vertical moves that navigate between
            // rows leave the rank alone; right steps +1 and left -1.
            var rankDelta = input.x > 0 ? 1 : -1;
            // uint plus int is computed as long, so stepping left from 0 gives (0 - 1 + 4) % 4 = 3
            // with no underflow, and stepping right from 3 gives (3 + 1 + 4) % 4 = 0.
            var newRankValue = (uint)((_currentValue + rankDelta + NIGHTMARE_MODE_RANKS_WITH_NONE_COUNT) % NIGHTMARE_MODE_RANKS_WITH_NONE_COUNT);
            
            UpdateRankValue(newRankValue);
        }
    }

    public void MoveLeft()
    {
        var rankDelta = -1;
        var newRankValue = (uint)((_currentValue + rankDelta + NIGHTMARE_MODE_RANKS_WITH_NONE_COUNT) % NIGHTMARE_MODE_RANKS_WITH_NONE_COUNT);
        UpdateRankValue(newRankValue);
    }
    
    public void MoveRight()
    {
        var rankDelta = 1;
        var newRankValue = (uint)((_currentValue + rankDelta + NIGHTMARE_MODE_RANKS_WITH_NONE_COUNT) % NIGHTMARE_MODE_RANKS_WITH_NONE_COUNT);
        UpdateRankValue(newRankValue);
    }

    private void UpdateRankValue(uint rankValue)
    {
        // Without a callback, the input is simply dropped.
        _onRankValueChangedCallback?.Invoke(this, rankValue);
    }
    
    private void SetDisplayValue(uint value)
    {
        // Fills the localized "Rank <#>" template with the number.
        _rankText.text = "Rank <#>".Localize().Replace("<#>", value.ToString());
    }

    private bool IsCurrentlySelected()
    {
        return
            EventSystem.current.currentSelectedGameObject == Selectable.gameObject;
    }

    private void OnDisable()
    {
        InputManager.Instance.PInput.UI.Move.performed -= Move_performed;
    }

    private void OnValidate()
    {
        if (_selectable == null)
        {
            _selectable = GetComponentInChildren<Selectable>();
        }
    }
}
