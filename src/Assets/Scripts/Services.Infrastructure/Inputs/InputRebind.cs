/*
 * Lets a player rebind one input action interactively from a settings UI and keeps the result
 * saved. TryModifyingBind runs the checks, OnStartRebinding disables the character controls (and
 * UI submit or cancel when the target is one of those), and StartRebinding begins an Input System
 * interactive rebinding operation. Each candidate control goes through the CancelRebindingIf
 * filter. Completion or cancellation ends in OnRebindingOver, which re-enables controls, disposes
 * the operation and saves the overrides through InputRebindManager. A controller device change
 * cancels any rebinding in progress and blocks new ones until the device changes back.
 */
using System;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class InputRebind : MonoBehaviour
{
    /// <summary>
    /// Key used with InputManager to find both the action and the base binding index; None makes
    /// TryModifyingBind refuse to start.
    /// </summary>
    [SerializeField] protected WhatButton button;

    [SerializeField] protected UnityEvent onStartRebinding;
    [SerializeField] protected UnityEvent onFinishRebinding;

    /// <summary>
    /// The operation currently running, if any; CancelRebinding and OnRebindingOver act on it
    /// through null-conditional calls.
    /// </summary>
    protected InputActionRebindingExtensions.RebindingOperation rebindingOperation;

    protected CharacterControls CharacterControls => InputManager.Instance.PInput;

    protected InputAction InputAction => InputManager.GetInputAction(button);

    protected UnityEngine.UI.Button myButton;
    protected UnityEngine.UI.Button ButtonComponent
    {
        get
        {
            // Cached on first access; the component is searched for in this object and its
            // children.
            if (!myButton) return myButton = GetComponentInChildren<UnityEngine.UI.Button>();
            return myButton;
        }
    }

    /// <summary>
    /// Base index from InputManager plus the subclass offset, e.g. base 3 with AddedIndex 1 gives
    /// binding 4, while controls[BindingIndex - AddedIndex] still reads control 3.
    /// </summary>
    protected virtual int BindingIndex => InputManager.GetBindIndex(button) + AddedIndex;

    protected virtual int AddedIndex { get => 0; }
    
    protected string InputDeviceName { get; set; }

    protected bool DisableOnController { get; private set; }

    protected virtual void OnEnable()
    {
        // Sets the controller flag before loading saved overrides, then subscribes so later device
        // changes cancel rebinding too.
        CheckDevice(InputManager.StaticCurrentDevice);
        InputRebindManager.LoadBind(InputAction);
        InputManager.Instance.OnControllerDeviceChanged += CheckDevice;
    }

    protected virtual void OnDisable()
    {
        // Cancels first so no rebinding operation keeps running while the component is disabled.
        CancelRebinding();        
        InputManager.Instance.OnControllerDeviceChanged -= CheckDevice;
    }

    protected virtual void CheckDevice(ControlDevice curDevice)
    {
        CancelRebinding();
        // Any device change aborts an operation in progress; only the Controller device sets the
        // block that TryModifyingBind checks.
        DisableOnController = curDevice == ControlDevice.Controller;
    }

    public virtual void LoadBind()
    {
        InputRebindManager.LoadBind(InputAction);
    }
    
    
    /// <summary>
    /// Guards run in order: controller device, unset button, then an action that cannot be found;
    /// any failure logs and returns without touching input state.
    /// </summary>
    public virtual void TryModifyingBind()
    {
        if (DisableOnController) {
            Debug.Log("Can't modify bind with controller");
            return;
        }

        if (button == WhatButton.None) {
            Debug.Log("Please select a button");
            return;
        }

        if (InputAction == null) {
            Debug.LogError($"INPUTACTION IS NULL!! {gameObject} {button} {AddedIndex}");
            return;
        }

        Debug.Log($"Start to modify keybind for key for {InputAction.name} {BindingIndex}");
        OnStartRebinding();
        StartRebinding();
    }

    protected virtual void OnStartRebinding()
    {    
        CancelRebinding();
        // The character controls stay disabled until OnRebindingOver, so pressing the new key
        // cannot trigger gameplay.
        CharacterControls.Disable();
        onStartRebinding?.Invoke();

        // The device of the binding's current control is stored so CancelRebindingIf can reject
        // presses that come from other devices.
        InputDeviceName = InputAction.controls[BindingIndex - AddedIndex].device.name;

        // This is a special case for submit and cancel for UI Controls
        if (button == WhatButton.UI_CONFIRM || button == WhatButton.UI_MOUSE_CONFIRM) {
            InputManager.Instance.UISubmit.action.Disable();
        } else if (button == WhatButton.UI_CANCEL || button == WhatButton.UI_MOUSE_CANCEL) {
            InputManager.Instance.UICancel.action.Disable();
        }
    }

    protected virtual void OnCancelRebinding(InputActionRebindingExtensions.RebindingOperation operation)
    {
        // This is a special case for submit and cancel for UI Controls
        if (button == WhatButton.UI_CONFIRM || button == WhatButton.UI_MOUSE_CONFIRM) {
            InputManager.Instance.UISubmit.action.Enable();
        } else if (button == WhatButton.UI_CANCEL || button == WhatButton.UI_MOUSE_CANCEL) {
            InputManager.Instance.UICancel.action.Enable();
        }

        OnRebindingOver();
    }

    protected virtual void OnCompletedRebinding(InputActionRebindingExtensions.RebindingOperation operation)
    {
        // This is a special case for submit and cancel for UI Controls
        if (button == WhatButton.UI_CONFIRM || button == WhatButton.UI_MOUSE_CONFIRM) {
            RebindEventButton(InputManager.Instance.UISubmit, operation);
        } else if (button == WhatButton.UI_CANCEL || button == WhatButton.UI_MOUSE_CANCEL) {
            RebindEventButton(InputManager.Instance.UICancel, operation);
        }
        OnRebindingOver();
    }

    protected virtual void RebindEventButton(InputAction action, InputActionRebindingExtensions.RebindingOperation operation)
    {
        // Mirrors the chosen control path onto the separate UI submit or cancel action at the same
        // index, then enables it and saves it on its own key.
        action.ApplyBindingOverride(BindingIndex, operation.selectedControl.path);
        action.Enable();
        InputRebindManager.SaveBind(action);
    }
    
    protected virtual void OnRebindingOver()
    {
        CharacterControls.Enable();
        onFinishRebinding?.Invoke();
        // The operation is disposed here; SaveBind then persists the overrides of InputAction.
        rebindingOperation?.Dispose();
        SaveBind();
    }

    protected virtual void StartRebinding()
    {
        // After a candidate control, the operation waits 0.1 s for others. Every candidate goes
        // through CancelRebindingIf, and either end routes to OnRebindingOver.
        rebindingOperation = InputAction.
            PerformInteractiveRebinding(BindingIndex).
            OnMatchWaitForAnother(0.1f).
            OnPotentialMatch(CancelRebindingIf()).
            OnCancel(OnCancelRebinding).
            OnComplete(OnCompletedRebinding).
            Start();
    }

    protected virtual Action<InputActionRebindingExtensions.RebindingOperation> CancelRebindingIf()
    {
        return operation =>
        {
            // A candidate passes only if its device is named "Mouse" or matches the device
            // captured when rebinding began; otherwise the whole operation is cancelled.
            if (operation.selectedControl.device.name != "Mouse" && operation.selectedControl.device.name != InputDeviceName)
            {
                Debug.Log("Cancelling rebinding, the device " + operation.selectedControl.device.name + " did not match the device " + InputDeviceName + ".");
                operation.Cancel();
                return;
            }

            foreach (var bind in InputManager.GetAllPaths())
            {
                // Converts an effective path such as "<Keyboard>/space" into "/Keyboard/space",
                // the form of a control path. A key already used by any binding from GetAllPaths
                // then cancels the rebinding.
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

    public virtual void CancelRebinding()
    {
        rebindingOperation?.Cancel();
    }

    protected virtual void SaveBind()
    {
        InputRebindManager.SaveBind(InputAction);
    }
}
