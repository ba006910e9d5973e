/*
 * Shows the movement-controls hint after a delay, but only if the player has not moved yet this
 * run. It picks the keyboard or controller hint, fades it in, waits until movement is recorded,
 * then fades it out and marks the tutorial done in the persistence stats.
 */
using System;
using CalveDex.Managers;
using System.Collections;
using UnityEngine;

[DisallowMultipleComponent]
public class TutorialMovementControlsDisplay : MonoBehaviour
{
    [Header("Local Dependencies")]
    [SerializeField] private FadeInOutController _fadeInOutController;
    [SerializeField] private GameObject _keyboardControlsGameObject;
    [SerializeField] private GameObject _controllerControlsGameObject;

    [Header("Settings")]
    [SerializeField][Min(0)] private float _movementControlsTutorialShowDelay = 1;

    IEnumerator Start()
    {
        _controllerControlsGameObject.SetActive(false);
        _keyboardControlsGameObject.SetActive(false);

        yield return new WaitForSeconds(_movementControlsTutorialShowDelay);

        // If the player moved during the delay, the object destroys itself and the saved flag is
        // left unset.
        if (CurrentRunTransientData.Get().hasUsedMovementControlsThisRun)
        {
            Destroy(gameObject);

            yield break;
        }

        SetActiveDisplayByDevice(InputManager.Instance.CurrentDevice);

        _fadeInOutController.TweenShow();

        yield return new WaitUntil(() =>
        {
            return CurrentRunTransientData.Get().hasUsedMovementControlsThisRun;
        });

        _fadeInOutController.TweenHide();

        GameplayManager.GetPlayerPersistenceStats().hasDoneMovementControlsTutorial = true;
    }

    private void SetActiveDisplayByDevice(ControlDevice currentDevice)
    {
        // The controller hint needs the bound up action to have as many controls as the default
        // Move action; if the counts differ, the keyboard hint shows even on a controller.
        if (currentDevice == ControlDevice.Controller && InputManager.GetInputAction(WhatButton.CHARACTER_UP).controls.Count == new CharacterControls().Character.Move.controls.Count)
        {
            _controllerControlsGameObject.SetActive(true);

            return;
        }

        _keyboardControlsGameObject.SetActive(true);
    }

    void OnValidate()
    {
        if (_fadeInOutController == null) { _fadeInOutController = GetComponent<FadeInOutController>(); }
    }
}
