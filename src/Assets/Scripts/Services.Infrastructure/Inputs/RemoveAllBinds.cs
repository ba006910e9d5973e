/*
 * Resets every saved keybind with a short visual cue. The coroutine scales up the DynamicText of
 * every InputRebind in the scene, waits for the tween, clears the saved binds through
 * InputManager, then scales the texts back down. A flag blocks overlapping runs.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class RemoveAllBinds : MonoBehaviour
{
    private bool isAnimationRunning;

    public void Remove()
    {
        if (!isAnimationRunning) 
            StartCoroutine(ResetBindAnimationRoutine());
    }

    private IEnumerator ResetBindAnimationRoutine()
    {
        isAnimationRunning = true;

        // One frame passes before the scene is searched for InputRebind components.
        yield return null;

        var allInputRebinds = new List<InputRebind>(FindObjectsOfType<InputRebind>());

        var keybindText = new List<DynamicText>();

        foreach (var inputRebind in allInputRebinds)
        {
            var dynamicText = inputRebind.GetComponentInChildren<DynamicText>();

            keybindText.Add(dynamicText);
        }

        foreach (var dt in keybindText)
            dt.transform.DOScale(Vector3.one * 1.25f, 0.3f);

        yield return new WaitForSeconds(0.3f);

        // The reset happens while the texts are at full scale, 0.3 s after the grow tween started.
        InputManager.Instance.RemoveAllSavedKeybinds();
        
        yield return null;
        
        foreach (var dt in keybindText)
            dt.transform.DOScale(Vector3.one, 0.3f);

        // The flag clears as the shrink tween starts, so a new reset can begin during the shrink.
        isAnimationRunning = false;
    }
}
