/*
 * A singleton component owns one CharacterControls action asset and tracks whether the keyboard
 * and mouse or a gamepad was pressed last. It also maps WhatButton values to actions and binding
 * indices for the rebinding UI. When enabled, it turns the asset on and loads saved rebinds after
 * a short delay. It listens to Move and to a catch-all button action, so each press can update
 * CurrentDevice and raise OnControllerDeviceChanged when the device switches. The static index
 * helpers read the current device and the device counts, so their results can change once a
 * gamepad is connected or used.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using System.Collections;
using UnityEngine.InputSystem.Interactions;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.UI;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class InputManager : MonoBehaviour {
	
	static InputManager _instance;
	/// <summary>
	/// If no instance is held, the first read creates a GameObject named InputManager and adds this
	/// component to it. _instance is assigned only here.
	/// </summary>
	public static InputManager Instance {
		get{
			if(_instance == null){
				GameObject go = new GameObject("InputManager");
				 _instance = go.AddComponent<InputManager>();
			}
			return _instance;
		}
	}
	
	InputActionReference _uiMove, _uiSubmit, _uiCancel;
	/// <summary>
	/// These three references come from the UI input module and are cached after the first lookup.
	/// The `!` test uses Unity's object check, so a destroyed reference is fetched again.
	/// </summary>
	public InputActionReference UIMove {
		get{
			if(!_uiMove)
				return _uiMove = InputModule.move;
			return _uiMove;
		}
	}
	public InputActionReference UISubmit{
		get{
			if (!_uiSubmit)
				return _uiSubmit = InputModule.submit;
			return _uiSubmit;
		}
	}
	public InputActionReference UICancel{
		get{
			if (!_uiCancel)
				return _uiCancel = InputModule.cancel;
			return _uiCancel;
		}
	}
	
	InputSystemUIInputModule _inputModule;
	/// <summary>
	/// The first read needs an active EventSystem.current that carries an InputSystemUIInputModule.
	/// </summary>
	public InputSystemUIInputModule InputModule {
		get{
			if (!_inputModule)
				return _inputModule = EventSystem.current.GetComponent<InputSystemUIInputModule>();
			return _inputModule;
		}
	}
	
	// c# event calls, subscribe to your button method -------------------------------------
	private readonly InputAction _anyKeyWait = new InputAction(binding: "/*/<button>");
	/// <summary>
	/// Receives the new device after OnControllerButtonsPressed detects a switch.
	/// </summary>
	public delegate void ControllerDeviceChanged (ControlDevice curDevice);
	public event ControllerDeviceChanged OnControllerDeviceChanged;
	
	
	public float HapticsFeedbackMultiplier { get; set; } = 1;
	/// <summary>
	/// OnEnable picks a key by its position from Keys.ToList(), so the saved index follows the
	/// order listed here. For example, index 1 gives Low and a multiplier of 0.5.
	/// </summary>
	public static readonly Dictionary<string, float> HapticsFeedbackMultipliers = new() {
		{ "Off", 0f },
		{ "Low", 0.5f },
		{ "Normal", 1f }
	};
	
	//===================================================================
	
	public static bool ControllerAsSecondDevice {
		// True only when at least one gamepad exists alongside other devices. A keyboard, a mouse
		// and one gamepad give 3 != 1, so the result is true. A lone gamepad gives 1 == 1, so it
		// is false.
		get {
			if(Gamepad.all.Count > 0){
				return InputSystem.devices.Count != Gamepad.all.Count;
			}
			return false;
		}
	}
	public static bool ControllerIsUsingAlternativeBind{ get {
		// Outside play mode this is false. In play mode, any control count on UI.Move other than
		// 16 counts as the alternative controller bind.
		return !Application.isPlaying ? false : Instance.PInput.UI.Move.controls.Count != 16;
	} }
	
	//keyboard mouse
	public static InputDevice Device { get; private set; }
	
	private CharacterControls _pinput;
	//pinput runs on any device
	public CharacterControls PInput {
		// The asset is created and enabled on first access, and every caller going through
		// Instance shares it.
		get {
			if (_pinput == null)
			{
				_pinput = new CharacterControls();
				_pinput.Enable();
			}
			return _pinput;
		}
	}
	
	/// <summary>
	/// The field is static, so the current device is kept on the type rather than on the instance.
	/// </summary>
	static ControlDevice m_currentControlDevice;
	public ControlDevice CurrentDevice {
		get { return m_currentControlDevice; }
		set { m_currentControlDevice = value; }
	}
	public static ControlDevice StaticCurrentDevice{ get {
		// Outside play mode this returns Keyboard without creating the singleton.
		return !Application.isPlaying ? ControlDevice.Keyboard : Instance.CurrentDevice;
	} }
	
	public System.Action OnAnyKeysUpdate;
	
	public bool UsingController { get { return CurrentDevice == ControlDevice.Controller; } }
	
	/// <summary>
	/// Reapplies each saved override through InputRebindManager, then notifies OnAnyKeysUpdate. The
	/// WhatButton values used here map onto shared actions, so one UI_UP call covers all four
	/// directions. UI_UP and UIMove are separate actions, one from PInput and one from the UI
	/// module, so each is loaded.
	/// </summary>
	public void LoadAllKeybinds(){
		//friend
		InputRebindManager.LoadBind(GetInputAction(WhatButton.CHARACTER_UP));
		InputRebindManager.LoadBind(GetInputAction(WhatButton.CHARACTER_SPECIAL_ATTACK));
		InputRebindManager.LoadBind(GetInputAction(WhatButton.CHARACTER_GRAB_VICTIM));
		InputRebindManager.LoadBind(GetInputAction(WhatButton.UI_USE_REROLL));
		InputRebindManager.LoadBind(GetInputAction(WhatButton.UI_BANISH));
		InputRebindManager.LoadBind(GetInputAction(WhatButton.CHARACTER_SHOW_HIDE_DPS_CHART));
		InputRebindManager.LoadBind(GetInputAction(WhatButton.UI_NEXT_CATEGORY));
		InputRebindManager.LoadBind(GetInputAction(WhatButton.UI_PREVIOUS_CATEGORY));
		InputRebindManager.LoadBind(GetInputAction(WhatButton.CHARACTER_PAUSE));
		InputRebindManager.LoadBind(GetInputAction(WhatButton.UI_OPEN_NIGHTMARE_MODE));
		InputRebindManager.LoadBind(GetInputAction(WhatButton.UI_SHOW_NIGHTMARE_CHART));
		InputRebindManager.LoadBind(GetInputAction(WhatButton.UI_OPEN_PARTNER_SYSTEM));
		InputRebindManager.LoadBind(GetInputAction(WhatButton.UI_MOUSE_BANISH));
		InputRebindManager.LoadBind(GetInputAction(WhatButton.UI_MOUSE_CONFIRM));
		InputRebindManager.LoadBind(GetInputAction(WhatButton.UI_MOUSE_CANCEL));
		//ui
		InputRebindManager.LoadBind(GetInputAction(WhatButton.UI_UP));
		InputRebindManager.LoadBind(UIMove);
		InputRebindManager.LoadBind(GetInputAction(WhatButton.UI_CONFIRM));
		InputRebindManager.LoadBind(UISubmit);
		InputRebindManager.LoadBind(GetInputAction(WhatButton.UI_CANCEL));
		InputRebindManager.LoadBind(UICancel);
		
		OnAnyKeysUpdate?.Invoke();
	}
	/// <summary>
	/// Clears the saved overrides for the same actions and persists the settings before notifying
	/// listeners.
	/// </summary>
	public void RemoveAllSavedKeybinds(){
		//friend
		InputRebindManager.RemoveSavedBind(GetInputAction(WhatButton.CHARACTER_UP));
		InputRebindManager.RemoveSavedBind(GetInputAction(WhatButton.CHARACTER_SPECIAL_ATTACK));
		InputRebindManager.RemoveSavedBind(GetInputAction(WhatButton.CHARACTER_GRAB_VICTIM));
		InputRebindManager.RemoveSavedBind(GetInputAction(WhatButton.UI_USE_REROLL));
		InputRebindManager.RemoveSavedBind(GetInputAction(WhatButton.CHARACTER_SHOW_HIDE_DPS_CHART));
		InputRebindManager.RemoveSavedBind(GetInputAction(WhatButton.UI_NEXT_CATEGORY));
		InputRebindManager.RemoveSavedBind(GetInputAction(WhatButton.UI_PREVIOUS_CATEGORY));
		InputRebindManager.RemoveSavedBind(GetInputAction(WhatButton.UI_CONFIRM));
		InputRebindManager.RemoveSavedBind(GetInputAction(WhatButton.CHARACTER_PAUSE));
		InputRebindManager.RemoveSavedBind(GetInputAction(WhatButton.UI_BANISH));
		InputRebindManager.RemoveSavedBind(GetInputAction(WhatButton.UI_OPEN_NIGHTMARE_MODE));
		InputRebindManager.RemoveSavedBind(GetInputAction(WhatButton.UI_SHOW_NIGHTMARE_CHART));
		InputRebindManager.RemoveSavedBind(GetInputAction(WhatButton.UI_OPEN_PARTNER_SYSTEM));
		InputRebindManager.RemoveSavedBind(GetInputAction(WhatButton.UI_MOUSE_BANISH));
		InputRebindManager.RemoveSavedBind(GetInputAction(WhatButton.UI_MOUSE_CONFIRM));
		InputRebindManager.RemoveSavedBind(GetInputAction(WhatButton.UI_MOUSE_CANCEL));
		//ui
		InputRebindManager.RemoveSavedBind(GetInputAction(WhatButton.UI_UP));
		InputRebindManager.RemoveSavedBind(UIMove);
		InputRebindManager.RemoveSavedBind(GetInputAction(WhatButton.UI_CONFIRM));
		InputRebindManager.RemoveSavedBind(UISubmit);
		InputRebindManager.RemoveSavedBind(GetInputAction(WhatButton.UI_CANCEL));
		InputRebindManager.RemoveSavedBind(UICancel);
		
		SaveSystem.SaveSettings();
		
		OnAnyKeysUpdate?.Invoke();
	}
	
	/// <summary>
	/// PInput is enabled again here so that it works after an OnDisable. The saved haptics index
	/// must be 0 to 2, otherwise ToList()[index] throws.
	/// </summary>
	void OnEnable() {
		PInput.Enable();
		// Invoke looks the method up by its name string, so renaming LoadAllKeybinds stops this
		// delayed call without a compile error.
		Invoke("LoadAllKeybinds", 0.2f);
		InputSystem.onDeviceChange += InputSystem_onDeviceChange;
		PInput.Character.Move.performed += OnControllerButtonsPressed;
		// _anyKeyWait matches any button on any device, so every button press reaches
		// OnControllerButtonsPressed, as Move does.
		_anyKeyWait.performed += OnControllerButtonsPressed;
		_anyKeyWait.Enable();
		//when button is pressed
		
		int index = PersistentSettingsData.Get().hapticsFeedbackIndex;
		string plainText = HapticsFeedbackMultipliers.Keys.ToList()[index];
		HapticsFeedbackMultiplier = HapticsFeedbackMultipliers[plainText];
		
	}
	
	/// <summary>
	/// Unsubscribes and disables exactly what OnEnable set up.
	/// </summary>
	void OnDisable() {
		PInput.Disable();
		InputSystem.onDeviceChange -= InputSystem_onDeviceChange;
		PInput.Character.Move.performed -= OnControllerButtonsPressed;
		_anyKeyWait.performed -= OnControllerButtonsPressed;
		_anyKeyWait.Disable();
	}
	
	void Start() {
		// Rumble is reset on the current gamepad at startup when one exists.
		InputRebindManager.ForceInvokeOnAnyChanges();
		//reset haptics everytime play mode
		if (Gamepad.current != null)
			Gamepad.current.ResetHaptics();
	}
	
	public void SetEventsystemCurrent(GameObject go){
		EventSystem.current.SetSelectedGameObject(go);
	}
	
	/// <summary>
	/// The body is empty, so connecting or removing a device alone never changes CurrentDevice;
	/// only a press does.
	/// </summary>
	void InputSystem_onDeviceChange (InputDevice device, InputDeviceChange change){
	}
	
	/// <summary>
	/// Reads the device of the control that fired. A keyboard or mouse maps to Keyboard and a
	/// gamepad to Controller. Any other device keeps the current value. The event fires only on an
	/// actual change, so repeated presses on the same device send nothing.
	/// </summary>
	public void OnControllerButtonsPressed (InputAction.CallbackContext ctx){
		Device = ctx.action.activeControl.device;
		ControlDevice newDevice = CurrentDevice;
		
		if(Device != null){
			// switch control panel
			if(Device is Keyboard || Device is Mouse){
				newDevice = ControlDevice.Keyboard;
			}else if(Device is Gamepad){
				newDevice = ControlDevice.Controller;
			}
		}
		
		//trigger event
		if(CurrentDevice != newDevice){
			CurrentDevice = newDevice;
			OnControllerDeviceChanged?.Invoke(CurrentDevice);
		}
		
	}
	
	//Haptics feedback
	public void TriggerHapticFeedback(float duration = .5f, float lowFrequency = .5f, float highFrequency = .5f){
		// Nothing happens unless a controller is current. The multiplier scales both speeds first:
		// the defaults of 0.5 under Low give 0.25 each, and Off gives 0.
		if(!UsingController)
			return;
		StartCoroutine(HapticFeedbackRoutine(duration, lowFrequency * HapticsFeedbackMultiplier, highFrequency * HapticsFeedbackMultiplier));
	}
	/// <summary>
	/// Sets Gamepad.current's motors to the clamped speeds and resumes haptics. It waits duration
	/// seconds in real time, so Time.timeScale has no effect, then pauses haptics.
	/// </summary>
	IEnumerator HapticFeedbackRoutine(float duration, float lowFrequency, float highFrequency){
		if(Gamepad.current == null)
			yield break;
		lowFrequency = Mathf.Clamp01(lowFrequency);
		highFrequency = Mathf.Clamp01(highFrequency);
		
		Gamepad.current.SetMotorSpeeds(lowFrequency, highFrequency);
		Gamepad.current.ResumeHaptics();
		//Enable the vibration
		
		yield return new WaitForSecondsRealtime(duration); //How long the rumble lasts
		Gamepad.current.PauseHaptics(); //Stop the rumble
	}
	
	//Gets the index of an InputAction
	public int GetBindIndex(InputAction action) {
		// Returns the binding index of the action's first resolved control, so the action needs at
		// least one control.
		return action.GetBindingIndexForControl(action.controls[0]);
	}
	
	public static InputAction GetInputAction(WhatButton button){
		// When no instance exists, this uses a fresh CharacterControls so it can run without
		// creating the singleton. Overrides applied to that throwaway asset do not reach the live
		// one.
		CharacterControls pinput = (_instance != null) ? Instance.PInput : new CharacterControls();
		
		// All four character directions return the single Move action, and all UI and left-stick
		// directions return UI.Move. The binding index chooses the part. Mouse variants share the
		// action of their non-mouse button. Unmapped buttons return null.
		switch(button){
			case WhatButton.CHARACTER_UP:
			case WhatButton.CHARACTER_DOWN:
			case WhatButton.CHARACTER_LEFT:
			case WhatButton.CHARACTER_RIGHT:
				return pinput.Character.Move;
			case WhatButton.UI_UP:
			case WhatButton.UI_DOWN:
			case WhatButton.UI_LEFT:
			case WhatButton.UI_RIGHT:
			case WhatButton.UI_LEFTSTICK_UP:
			case WhatButton.UI_LEFTSTICK_DOWN:
			case WhatButton.UI_LEFTSTICK_LEFT:
			case WhatButton.UI_LEFTSTICK_RIGHT:
				return pinput.UI.Move;
			case WhatButton.CHARACTER_SPECIAL_ATTACK:
				return pinput.Character.SpecialAttack;
			case WhatButton.CHARACTER_SHOW_HIDE_DPS_CHART:
				return pinput.Character.DPSChart;
			case WhatButton.CHARACTER_PAUSE:
				return pinput.Character.Pause;
			case WhatButton.UI_USE_REROLL:
				return pinput.UI.Reroll;
			case WhatButton.CHARACTER_GRAB_VICTIM:
				return pinput.Character.GrabVictim;
			//only for binnding indexing
			case WhatButton.UI_MOUSE_BANISH:
			case WhatButton.UI_BANISH:
				return pinput.UI.Banish;
			case WhatButton.UI_PREVIOUS_CATEGORY:
				return pinput.UI.CycleTabLeft;
			case WhatButton.UI_NEXT_CATEGORY:
				return pinput.UI.CycleTabRight;
			
			case WhatButton.UI_MOUSE_CANCEL:
			case WhatButton.UI_CANCEL:
				return pinput.UI.Cancel;
			case WhatButton.UI_MOUSE_CONFIRM:
			case WhatButton.UI_CONFIRM:
				return pinput.UI.Submit;
			
			//nightmare mode
			case WhatButton.UI_OPEN_NIGHTMARE_MODE:
				return pinput.UI.OpenNightmareMode;
			case WhatButton.UI_SHOW_NIGHTMARE_CHART:
				return pinput.UI.NightmareChart;
			case WhatButton.UI_OPEN_PARTNER_SYSTEM:
				return pinput.UI.OpenPartnerScreen;
			
			//unsupported input actions
			default:
				return null;
		}
		
	}
	//this is to identification, whats the bind index
	public static int CustomIndexGetter(WhatButton button){
		// Directions return 0 to 3 on every device.
		switch(button){
			//There is a default bind for all first index and second index arrow actions
			case WhatButton.CHARACTER_UP:
			case WhatButton.UI_UP:
				return 0;
			case WhatButton.CHARACTER_DOWN:
			case WhatButton.UI_DOWN:
				return 1;
			case WhatButton.CHARACTER_LEFT:
			case WhatButton.UI_LEFT:
				return 2;
			case WhatButton.CHARACTER_RIGHT:
			case WhatButton.UI_RIGHT:
				return 3;
		}
		// isController is true only in play mode, with more than one device, while a controller is
		// current.
		bool isController = Application.isPlaying && InputSystem.devices.Count > 1 ? StaticCurrentDevice == ControlDevice.Controller : false;
		//no controller, when mouse is first index
		switch(button){
			// Banish and confirm use index 1 on keyboard and 2 on controller. Cancel uses the
			// reverse.
			case WhatButton.UI_MOUSE_BANISH:
				return isController ? 2 : 1;
			case WhatButton.UI_MOUSE_CONFIRM:
				return isController ? 2 : 1;
			case WhatButton.UI_MOUSE_CANCEL:
				return isController ? 1 : 2;
		}
		
		//no controller, when keyboard is first index
		return isController ? 1 : 0;
	}

	/// <summary>
	/// Directions go to the two Control*Index helpers. Buttons in the isArrowButton list add 8 to
	/// the custom index when a controller is current, or 4 with the alternative bind. For example,
	/// UI_CONFIRM with a controller and the normal bind gives 1 + 8 = 9; on keyboard it gives 0.
	/// All other buttons keep the custom index.
	/// </summary>
	public static int GetBindIndex(WhatButton button) {
		//don't adjust index for direction binds
		if(button == WhatButton.UI_UP
		|| button == WhatButton.UI_DOWN
		|| button == WhatButton.UI_LEFT
		|| button == WhatButton.UI_RIGHT)
			return ControlArrowIndex(button);
		else if(button == WhatButton.UI_LEFTSTICK_UP
		|| button == WhatButton.UI_LEFTSTICK_DOWN
		|| button == WhatButton.UI_LEFTSTICK_LEFT
		|| button == WhatButton.UI_LEFTSTICK_RIGHT)
			return ControlLeftStickIndex(button);
		
		int customIndex = CustomIndexGetter(button);
		bool isArrowButton = button is WhatButton.UI_MOUSE_BANISH
		or WhatButton.UI_BANISH
		or WhatButton.UI_NEXT_CATEGORY
		or WhatButton.UI_PREVIOUS_CATEGORY
		or WhatButton.UI_MOUSE_CANCEL
		or WhatButton.UI_CANCEL
		or WhatButton.UI_MOUSE_CONFIRM
		or WhatButton.UI_CONFIRM
		;
		return isArrowButton ? customIndex + (StaticCurrentDevice == ControlDevice.Controller ? (ControllerIsUsingAlternativeBind ? 4 : 8) : 0) : customIndex;
	}
	
	//get specific button action binding and exlcude controls we want to exclude
	public static List<InputBinding> GetAllPaths(List<WhatButton> excludeButtons = null){
		// A null exclusion list means nothing is excluded.
		excludeButtons ??= new List<WhatButton>();
		
		List<InputBinding> allButtonsPaths = new List<InputBinding>();
		// Appends every binding of the mapped action. Buttons sharing an action, such as UI_BANISH
		// and UI_MOUSE_BANISH, add the same bindings twice unless one of them is excluded.
		void AddNoneExcluded(WhatButton button){
			if(excludeButtons.Contains(button)){
				return;
			}
			allButtonsPaths.AddRange(GetInputAction(button).bindings);
		}
		
		//return all controls
		AddNoneExcluded(WhatButton.CHARACTER_UP);
		AddNoneExcluded(WhatButton.CHARACTER_SPECIAL_ATTACK);
		AddNoneExcluded(WhatButton.CHARACTER_GRAB_VICTIM);
		AddNoneExcluded(WhatButton.CHARACTER_SHOW_HIDE_DPS_CHART);
		AddNoneExcluded(WhatButton.CHARACTER_PAUSE);
		
		AddNoneExcluded(WhatButton.UI_CANCEL);
		AddNoneExcluded(WhatButton.UI_UP);
		AddNoneExcluded(WhatButton.UI_NEXT_CATEGORY);
		AddNoneExcluded(WhatButton.UI_PREVIOUS_CATEGORY);
		AddNoneExcluded(WhatButton.UI_CONFIRM);
		AddNoneExcluded(WhatButton.UI_USE_REROLL);
		AddNoneExcluded(WhatButton.UI_BANISH);
		AddNoneExcluded(WhatButton.UI_OPEN_NIGHTMARE_MODE);
		AddNoneExcluded(WhatButton.UI_SHOW_NIGHTMARE_CHART);
		AddNoneExcluded(WhatButton.UI_OPEN_PARTNER_SYSTEM);
		AddNoneExcluded(WhatButton.UI_MOUSE_BANISH);
		AddNoneExcluded(WhatButton.UI_MOUSE_CONFIRM);
		AddNoneExcluded(WhatButton.UI_MOUSE_CANCEL);
		
		
		return allButtonsPaths.ToList();
	} 
	
	public static int ControlArrowIndex(WhatButton whatButton){
		// The base is 4 without a second device. With one, it is 12, or 8 with the alternative
		// bind. For example, UI_LEFT with keyboard plus gamepad on the normal bind gives 12 + 2 =
		// 14. Non-direction buttons add -1.
		int index = ControllerAsSecondDevice ? ControllerIsUsingAlternativeBind ? 8 : 12 : 4;
		return index + (whatButton switch {
			WhatButton.CHARACTER_UP or WhatButton.UI_UP => 0,
			WhatButton.CHARACTER_DOWN or WhatButton.UI_DOWN => 1,
			WhatButton.CHARACTER_LEFT or WhatButton.UI_LEFT => 2,
			WhatButton.CHARACTER_RIGHT or WhatButton.UI_RIGHT => 3,
			_ => -1
		});
	}
	/// <summary>
	/// These are fixed indices 1 to 4 with no device adjustment, and -1 for other buttons.
	/// </summary>
	public static int BinndingWASDIndex(WhatButton whatButton){
		return whatButton switch {
			WhatButton.CHARACTER_UP or WhatButton.UI_UP => 1,
			WhatButton.CHARACTER_DOWN or WhatButton.UI_DOWN => 2,
			WhatButton.CHARACTER_LEFT or WhatButton.UI_LEFT => 3,
			WhatButton.CHARACTER_RIGHT or WhatButton.UI_RIGHT => 4,
			_ => -1
		};
	}
	/// <summary>
	/// Both banish variants give 0, and other buttons give -1.
	/// </summary>
	public static int BinndingBanishIndex(WhatButton whatButton){
		if (whatButton == WhatButton.UI_BANISH || whatButton == WhatButton.UI_MOUSE_BANISH)
			return 0;
		return -1;
	}
	/// <summary>
	/// These are fixed indices 16 to 19 for the four directions, and -1 otherwise.
	/// </summary>
	public static int BindingArrowIndex(WhatButton whatButton){
		return whatButton switch {
			WhatButton.CHARACTER_UP or WhatButton.UI_UP => 16,
			WhatButton.CHARACTER_DOWN or WhatButton.UI_DOWN => 17,
			WhatButton.CHARACTER_LEFT or WhatButton.UI_LEFT => 18,
			WhatButton.CHARACTER_RIGHT or WhatButton.UI_RIGHT => 19,
			_ => -1
		};
	}
	
	public static int ControlLeftStickIndex(WhatButton whatButton){
		// The base is 4 when a controller is a second device and 0 otherwise, plus 0 to 3 by
		// direction.
		int index = ControllerAsSecondDevice ? 4 : 0;
		return index + (whatButton switch {
			WhatButton.UI_LEFTSTICK_UP => 0,
			WhatButton.UI_LEFTSTICK_DOWN => 1,
			WhatButton.UI_LEFTSTICK_LEFT => 2,
			WhatButton.UI_LEFTSTICK_RIGHT => 3,
			_ => -1
		});
	}
	/// <summary>
	/// These are fixed indices 6 to 9 for the left-stick directions, and -1 otherwise.
	/// </summary>
	public static int BindingLeftStickIndex(WhatButton whatButton){
		return whatButton switch {
			WhatButton.UI_LEFTSTICK_UP => 6,
			WhatButton.UI_LEFTSTICK_DOWN => 7,
			WhatButton.UI_LEFTSTICK_LEFT => 8,
			WhatButton.UI_LEFTSTICK_RIGHT => 9,
			_ => -1
		};
	}
	
	/// <summary>
	/// Strips "/name/" for each currently connected device, so "/Keyboard/space" becomes "space"
	/// when a device named Keyboard is present. The names of devices that are not connected stay in
	/// the path.
	/// </summary>
	public static string RemoveDeviceName(string path){
		//make sure all devices are accounted for, added, removed, etc.
		foreach (var device in InputSystem.devices){
			path = path.Replace("/" + device.name + "/", "");
		}
		return path;
	}
}
