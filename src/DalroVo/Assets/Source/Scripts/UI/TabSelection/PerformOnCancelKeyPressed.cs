/*
 * Raises a serialized UnityEvent each time the shared PInput UI Cancel action is performed, while
 * enabled and marked controllable. Awake caches the action from InputManager.Instance, creating
 * the manager if none exists. OnEnable's subscription depends on that cache.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class PerformOnCancelKeyPressed : MonoBehaviour{
	
	[Header("Events")]
	[SerializeField] UnityEvent _onCancelKeyPressed;
	
	//=====
	InputManager _inputManager;
	InputAction _inputActionCancel;
	
	private void Awake() {
		_inputManager = InputManager.Instance;
		_inputActionCancel = _inputManager.PInput.UI.Cancel;
	}
	
	private void OnEnable() {
		_inputActionCancel.performed += Cancel_performed;
	}
	
	private void OnDisable() {
		if (_inputActionCancel != null)
			_inputActionCancel.performed -= Cancel_performed;
	}

	private bool _isControllable = true;
	
	public void SetIsControllable(bool value)
	{
		_isControllable = value;
	}
	
	void Cancel_performed(InputAction.CallbackContext obj)
	{
		// With controllability off, presses are ignored but the subscription remains.
		if (!_isControllable)
		{
			return;
		}
		
		// Reacts only in the performed phase.
		if (obj.performed)
		{
			_onCancelKeyPressed?.Invoke();
		}
	}
}
