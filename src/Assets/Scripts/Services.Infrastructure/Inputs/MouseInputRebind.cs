/*
 * Rebinding control behind a dropdown instead of a single button. It extends InputRebind with
 * per-device option lists and a chosen binding index. With the keyboard active, choosing an option
 * sets CurrentBindingIndex and starts an interactive rebinding of the target action at that index.
 * On completion, the chosen path is also copied onto the UI_BANISH action at the same index and
 * saved. With a controller, the choice is passed to SetControllerAlternativeBind instead. Device
 * changes cancel any operation in progress and swap which option list the dropdown shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class MouseInputRebind : InputRebind
{
    /// <summary>
    /// Option lists shown for keyboard and controller; their text is localized in place each time
    /// they are displayed.
    /// </summary>
    [SerializeField] private List<TMP_Dropdown.OptionData> optionsKeyboard;
    [SerializeField] private List<TMP_Dropdown.OptionData> optionsController;

    private TMP_Dropdown _dropdown;
    private TMP_Dropdown Dropdown {
        get {
            if (!_dropdown) return _dropdown = GetComponentInChildren<TMP_Dropdown>();
            return _dropdown;
        }
    }

    /// <summary>
    /// Index passed to PerformInteractiveRebinding; SetCurrent sets it before any rebinding starts.
    /// </summary>
    protected int CurrentBindingIndex { get; private set; }
    protected int wasdIndex => InputManager.CustomIndexGetter(button);
    protected int mouseIndex => InputManager.CustomIndexGetter(button);

    protected override void OnEnable()
    {
        // Base setup runs first. The extra subscription only swaps the dropdown options, and the
        // current device's list is shown at once.
        base.OnEnable();
        InputManager.Instance.OnControllerDeviceChanged += ToggleDisplay;
        ToggleDisplay(InputManager.Instance.CurrentDevice);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        InputManager.Instance.OnControllerDeviceChanged -= ToggleDisplay;
        // Closes an open dropdown list along with the cancelled rebinding.
        Dropdown.Hide();
    }

    protected override void CheckDevice(ControlDevice curDevice)
    {
        // Replaces the base check: only cancels, leaving DisableOnController unchanged.
        CancelRebinding();
    }

    protected virtual void ToggleDisplay(ControlDevice curDevice)
    {
        // Reassigns the option list, localizes each entry's text, then refreshes the caption.
        Dropdown.options = curDevice == ControlDevice.Keyboard ? optionsKeyboard : optionsController;
        foreach (var o in Dropdown.options) {
            o.text = o.text.Localize();
        }
        Dropdown.RefreshShownValue();
    }

    /// <summary>
    /// Keyboard option 1 rebinds index 0 and option 2 index 2. Controller option 1 or 2 calls
    /// SetControllerBind with 0 or 1. Option 0 and other values start nothing.
    /// </summary>
    public virtual void SetCurrent(int value)
    {
        if (InputManager.StaticCurrentDevice == ControlDevice.Keyboard)
        {
            switch (value)
            {
                case 1:
                    CurrentBindingIndex = 0;
                    TryModifyingMoveBinds();
                    break;
                case 2:
                    CurrentBindingIndex = 2;
                    TryModifyingMoveBinds();
                    break;
            }
        }
        else if (InputManager.StaticCurrentDevice == ControlDevice.Controller)
        {
            if (value == 1 || value == 2)
            {
                SetControllerAlternativeBind.Instance.SetControllerBind(value-1);
            }
        }
        
        // Resetting to option 0 lets the same option be chosen again next time.
        _dropdown.value = 0;
        ToggleDisplay(InputManager.Instance.CurrentDevice);
    }

    /// <summary>
    /// Same guards as TryModifyingBind, but the log reports CurrentBindingIndex instead of
    /// AddedIndex.
    /// </summary>
    public void TryModifyingMoveBinds()
    {
        if (DisableOnController)
        {
            Debug.Log("Can't modify bind with controller");
            return;
        }

        if (button == WhatButton.None)
        {
            Debug.Log("Please select a button");
            return;
        }

        if (InputAction == null)
        {
            Debug.LogError($"INPUTACTION IS NULL!! {gameObject} {button} {CurrentBindingIndex}");
            return;
        }

        Debug.Log($"Start to modify keybind for key for {InputAction.name} {CurrentBindingIndex}");
        OnStartRebinding();
        StartRebinding();
    }

    protected override void OnStartRebinding()
    {
        base.OnStartRebinding();
        
        // UI_BANISH is also disabled for the length of the rebinding, in addition to the base
        // steps.
        InputManager.GetInputAction(WhatButton.UI_BANISH).Disable();
    }

    protected override void StartRebinding()
    {
        // Same chain as the base, but it targets CurrentBindingIndex rather than BindingIndex.
        rebindingOperation = InputAction.
            PerformInteractiveRebinding(CurrentBindingIndex).
            OnMatchWaitForAnother(0.1f).
            OnPotentialMatch(CancelRebindingIf()).
            OnCancel(OnCancelRebinding).
            OnComplete(OnCompletedRebinding).
            Start();
    }

    protected override void OnCompletedRebinding(InputActionRebindingExtensions.RebindingOperation operation)
    {
        // The override on UI_BANISH at CurrentBindingIndex is saved under UI_BANISH's own key.
        // OnRebindingOver then saves the target action.
        InputManager.GetInputAction(WhatButton.UI_BANISH).ApplyBindingOverride(CurrentBindingIndex, operation.selectedControl.path);
        
        InputRebindManager.SaveBind(InputManager.GetInputAction(WhatButton.UI_BANISH));

        OnRebindingOver();
    }

    protected override Action<InputActionRebindingExtensions.RebindingOperation> CancelRebindingIf()
    {
        return operation =>
        {
            // Same filter as the base: a mouse or the originally bound device is accepted. The log
            // reads the control at the base BindingIndex, not CurrentBindingIndex.
            if (operation.selectedControl.device.name != "Mouse" && operation.selectedControl.device.name != InputDeviceName)
            {
                Debug.Log("Cancelling rebinding, the device " + operation.selectedControl.device.name + " did not match the device " + InputDeviceName + ".");
                operation.Cancel();
                return;
            }

            foreach (var bind in InputManager.GetAllPaths())
            {
                if (bind.effectivePath.Replace("<", "/").Replace(">", "").Equals(operation.selectedControl.path))
                {
                    Debug.Log("Cancelling Current rebinding as the selected key is already in binded");
                    operation.Cancel();
                    return;
                }
            }
            Debug.Log("Modify Key for " + InputAction.name + " from " +  InputAction.controls[BindingIndex - AddedIndex].path + " to " + operation.selectedControl.path);

        };
    }

    protected override void OnRebindingOver()
    {
        base.OnRebindingOver();
    }
}
