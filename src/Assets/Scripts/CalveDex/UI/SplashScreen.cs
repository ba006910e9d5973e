/*
 * Shows and unlocks the cursor, then waits until skipping is allowed. Without an Animator the wait
 * is allowSkipDelay seconds; with one, it lasts until layer 0 is in the state named Splash. After
 * the wait, the first press of any input button clicks continueButton and plays a sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;
using CalveDex.Managers;

public class SplashScreen : MonoBehaviour
{
    public Button continueButton;
    public float allowSkipDelay = 5;
    bool alreadyPassed = false;

    private Animator _animator;

    private void OnEnable()
    {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        // OnEnable runs before Start, so _animator is already set when Start chooses its wait.
        if (GetComponent<Animator>() != null)
        {
            _animator = GetComponent<Animator>();
        }
    }

    IEnumerator Start()
    {
        if (_animator == null)
        {
            yield return new WaitForSeconds(allowSkipDelay);
        }
        else
        {
            yield return new WaitUntil(() => _animator.GetCurrentAnimatorStateInfo(0).IsName("Splash"));
        }

        // CallOnce removes the handler after the first press, so the continue action fires only
        // once.
        InputSystem.onAnyButtonPress.CallOnce((control) => OnAnyPress());
    }

    void OnAnyPress()
    {
        continueButton.onClick.Invoke(); 
        AudioManager.Services.PlaySfx("Achievement", AudioManager.Services.UISoundEffectsList, null, 0f);
    }
}
