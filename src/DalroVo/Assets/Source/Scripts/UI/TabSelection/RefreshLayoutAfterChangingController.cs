/*
 * Keeps a back-button layout in step with the input device. Each frame it hides the slash text and
 * the second back button while a controller is current and shows them otherwise. On a device
 * switch, it rebuilds the layout of the given RectTransform one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RefreshLayoutAfterChangingController : MonoBehaviour{
	[SerializeField] RectTransform _rectTransform;
	
	[SerializeField] GameObject _slashText;
	[SerializeField] GameObject _secondBackButton;
	
	private void OnEnable() {
		InputManager.Instance.OnControllerDeviceChanged += Refresh;
	}
	
	private void OnDisable() {
		InputManager.Instance.OnControllerDeviceChanged -= Refresh;
	}

	void Refresh(ControlDevice curDevice){
		StartCoroutine(Refresh());
	}
	IEnumerator Refresh(){
		// Waiting a frame lets Update apply the new visibility before the rebuild measures the
		// children.
		yield return null;
		UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(_rectTransform);
	}
	
	private void Update() {
		if(InputManager.StaticCurrentDevice == ControlDevice.Controller){
			_slashText.SetActive(false);
			_secondBackButton.SetActive(false);
		}else{
			_slashText.SetActive(true);
			_secondBackButton.SetActive(true);
		}
	}
}
