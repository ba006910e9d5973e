/*
 * A rebind widget for movement directions that offers a dropdown of choices for each device. On
 * keyboard, choosing an entry starts an interactive rebind of the WASD or arrow part of the UI
 * move composite for this button. On controller, it switches the layout through
 * SetControllerAlternativeBind. The new path is applied to both the PInput UI Move action and the
 * UI module's move action, and each is saved through InputRebindManager. Both actions are disabled
 * while the rebind runs. The options are swapped and localized whenever the device changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class DirectionalInputRebind : InputRebind
{
	[SerializeField] private List<TMPro.TMP_Dropdown.OptionData> optionsKeyboard;
	[SerializeField] private List<TMPro.TMP_Dropdown.OptionData> optionsController;

	private TMPro.TMP_Dropdown _dropdown;
	private TMPro.TMP_Dropdown Dropdown{ get {
		return _dropdown ? _dropdown : _dropdown = GetComponentInChildren<TMPro.TMP_Dropdown>();
	} }
	
	/// <summary>
	/// Keyboard, mouse, or no second device gives 1. A controller alongside other devices gives 3,
	/// or 2 with the alternative bind.
	/// </summary>
	protected override int AddedIndex { get {
		switch (InputManager.StaticCurrentDevice){
			case ControlDevice.Keyboard:
			case ControlDevice.Mouse:
				return 1;
		}
		if(!InputManager.ControllerAsSecondDevice)
			return 1;
		return !InputManager.ControllerIsUsingAlternativeBind ? 3 : 2;
	} }
	protected int WASDIndex{ get {
		return InputManager.BinndingWASDIndex(button);
	} }
	protected int ArrowIndex{ get {
		return InputManager.BindingArrowIndex(button);
	} }
	
	protected int CurrentBindingIndex { get; private set; }
	
	protected override void OnEnable() {
		base.OnEnable();
		InputManager.Instance.OnControllerDeviceChanged += ToggleDisplay;
		ToggleDisplay(InputManager.Instance.CurrentDevice);
	}
	protected override void OnDisable() {
		base.OnDisable();
		InputManager.Instance.OnControllerDeviceChanged -= ToggleDisplay;
		Dropdown.Hide();
	}
	
	/// <summary>
	/// Any device change reported here cancels a rebind in progress.
	/// </summary>
	protected override void CheckDevice(ControlDevice curDevice) {
		CancelRebinding();
	}
	
	protected virtual void ToggleDisplay(ControlDevice curDevice){
		
		// Any device other than Keyboard, including Mouse, gets the controller options.
		Dropdown.options = curDevice == ControlDevice.Keyboard ? optionsKeyboard : optionsController;
		foreach(var d in Dropdown.options){
			d.text = d.text.Localize();
		}
		Dropdown.RefreshShownValue();
	}
	
	/// <summary>
	/// Entry 0 is the resting choice. On keyboard, 1 rebinds the WASD index and 2 the arrow index.
	/// On controller, 1 and 2 become alternative bind 0 and 1. Assigning _dropdown directly relies
	/// on Dropdown having been read earlier, which the ToggleDisplay call in OnEnable does.
	/// </summary>
	public virtual void SetCurrent(int value){
		if(InputManager.StaticCurrentDevice == ControlDevice.Keyboard){
			switch(value){
				case 1:
					CurrentBindingIndex = WASDIndex;
					TryModifyingMoveBinds();
					break;
				case 2:
					CurrentBindingIndex = ArrowIndex;
					TryModifyingMoveBinds();
					break;
			}
		}else if(InputManager.StaticCurrentDevice == ControlDevice.Controller){
			if(value == 1 || value == 2){
				SetControllerAlternativeBind.Instance.SetControllerBind(value - 1);
			}
		}
		//dropdown doesn't like it when we change it mid way so just reset this
		_dropdown.value = 0;
		ToggleDisplay(InputManager.Instance.CurrentDevice);
	}
	public void TryModifyingMoveBinds(){
		// The checks run in order: controller lock, then unset button, then missing action. Only
		// when all pass do OnStartRebinding and StartRebinding run.
		if(DisableOnController){
			Debug.Log("Can't modify bind with controller");
			return;
		}
		if(button == WhatButton.NONE){
			Debug.Log("Please select a button");
			return;
		}
		if(InputAction == null){
			Debug.LogError($"INPUTACTION IS NULL!! {gameObject} {button} {CurrentBindingIndex}");
			return;
		}
		Debug.Log($"Start to modify keybind for key for {InputAction.name} {CurrentBindingIndex}");
		OnStartRebinding();
		StartRebinding();
	}

	protected override void OnStartRebinding() {
		base.OnStartRebinding();
		InputManager.GetInputAction(WhatButton.UI_UP).Disable();
		InputManager.Instance.UIMove.action.Disable();
	}

	protected override void StartRebinding() {
		// Mouse controls are excluded. After a match it waits 0.1 s for another, and potential
		// matches go through CancelRebindingIf.
		rebindingOperation = InputAction
		.PerformInteractiveRebinding(CurrentBindingIndex)
		.WithControlsExcluding("Mouse")
		.OnMatchWaitForAnother(.1f)
		.OnPotentialMatch(CancelRebindingIf())
		.OnCancel(OnCancelRebinding)
		.OnComplete(OnCompletedRebinding)
		.Start();
	}
	
	protected override void OnCompletedRebinding(InputActionRebindingExtensions.RebindingOperation operation) {
		//All directional input mostly derive from UI, so that it wont need to do double assigning
		//we only modify UI, and custom keybind for player will follow suit
		InputManager.GetInputAction(WhatButton.UI_UP).ApplyBindingOverride(CurrentBindingIndex, operation.selectedControl.path);
		InputManager.Instance.UIMove.action.ApplyBindingOverride(CurrentBindingIndex, operation.selectedControl.path);
		//inputrebindmanager is used to save keybind
		InputRebindManager.SaveBind(InputManager.GetInputAction(WhatButton.UI_UP));
		InputRebindManager.SaveBind(InputManager.Instance.UIMove);
		
		OnRebindingOver();
	}
	protected override void OnRebindingOver() {
		// UIMove is re-enabled here, before the base teardown runs.
		InputManager.Instance.UIMove.action.Enable();
		base.OnRebindingOver();
	}
	
	
}
