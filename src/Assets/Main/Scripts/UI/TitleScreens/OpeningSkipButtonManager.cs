/*
 * Runs the credits screen. Enabling it subscribes to device changes and the UI Cancel action,
 * shows the first credit entry and plays the intro animation. Cancel returns to the title screen
 * with a back sound. When the input device changes, controller users get the current credit entry
 * selected again. Disabling it removes both subscriptions and hides the credit entries.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using MoreLinq;
using UnityEngine;

public class CreditsScreen : MonoBehaviour
{
    public ScreensManager scManager;
    public List<GameObject> creditNames;
    int _index;
    Animator anim;

    CharacterControls CharacterControls => InputManager.Instance.PInput;

    void Awake()
    {
        // Cached here because OnEnable plays the animation, and Unity runs Awake before the first
        // OnEnable.
        anim = gameObject.GetComponent<Animator>();
    }

    void OnEnable()
    {
        InputManager.Instance.OnControllerDeviceChanged += Instance_OnControllerDeviceChanged;
        CharacterControls.UI.Cancel.performed += Cancel_performed;
        // Needs at least one entry in creditNames, or indexing entry 0 throws.
        HandleCreditsSelected(0);
        anim.Play("IntroBats");
    }

    void Cancel_performed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (obj.performed)
        {
            ToTitleScreen();
        }
    }

    public void ToTitleScreen()
    {
        AudioManager.Services.PlaySfx("Back", AudioManager.Services.UISoundEffectsList, null);
        scManager.ActivateScreen(ScreenID.TitleScreen);
    }

    void Move_performed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (obj.performed)
        {
            Vector2 dir = obj.ReadValue<Vector2>();
            if (dir.x <= 0)
            {
                _index--;
                if (_index <= 0)
                {
                    _index = 0;
                }
            }
            else
            {
                _index++;
                if (_index > creditNames.Count - 1)
                {
                    _index = creditNames.Count - 1;
                }
            }
            InputManager.Instance.SetEventsystemCurrent(creditNames[_index]);
            HandleCreditsSelected(_index);

        }
    }

    void Instance_OnControllerDeviceChanged(ControlDevice curDevice)
    {
        SetGamepadDefaultSelected();
    }

    public void SetGamepadDefaultSelected()
    {
        // Without a controller the selection is left as it is; with one, focus goes to the entry
        // at _index.
        if (InputManager.Instance.UsingController)
        {
            InputManager.Instance.SetEventsystemCurrent(creditNames[_index]);
        }
    }

    private void OnDisable()
    {
        // Removes the same handlers that OnEnable added, so re-enabling the screen does not
        // register them twice.
        CharacterControls.UI.Cancel.performed -= Cancel_performed;
        for (int i = 0; i < creditNames.Count; i++)
        {
            // Hides the container that holds each credit entry.
            creditNames[i].transform.parent.gameObject.SetActive(false);

            for (int j = i; j < creditNames[i].transform.childCount; j++)
            {
                GameObject child = creditNames[i].transform.GetChild(j).gameObject;
                if (child != null)
                {
                    child.SetActive(false);
                }
            }
        }

        InputManager.Instance.OnControllerDeviceChanged -= Instance_OnControllerDeviceChanged;
    }

    public void HandleCreditsSelected(int index)
    {
        // Turns off child objects of the entries before activating only the chosen one; index must
        // be between 0 and creditNames.Count - 1.
        for (int i = 0; i < creditNames.Count; i++)
        {
            for (int j = i; j < creditNames[i].transform.childCount; j++)
            {
                GameObject child = creditNames[i].transform.GetChild(j).gameObject;
                if (child != null)
                {
                    child.SetActive(false);
                }
            }
        }

        creditNames[index].SetActive(true);
    }

}
