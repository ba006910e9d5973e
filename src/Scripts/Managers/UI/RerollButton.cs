/*
 * Keeps the reroll label and its color in step with the current run's remaining rerolls, and fires
 * one of two UnityEvents on every change. It draws the count once on enable, then listens to
 * onRerollsChanged until it is disabled.
 */
using CalveDex.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RerollButton : MonoBehaviour
{
    public TextMeshProUGUI rerollsAvailableText;
    public LayoutGroup layoutToUpdate;
    public Color availableTextColor = Color.white;

    public Color notAvailableTextColor = Color.red;
    public UnityEngine.Events.UnityEvent onRerollsAvailable;
    public UnityEngine.Events.UnityEvent onNoRerollsAvailable;

    private void OnEnable()
    {
        var currentRunTransientData = CurrentRunTransientData.Get();
        OnRerollsChanged(currentRunTransientData.RerollsRemaining);
        currentRunTransientData.onRerollsChanged.AddListener(OnRerollsChanged);
    }

    private void OnDisable()
    {
        CurrentRunTransientData.Get().onRerollsChanged.RemoveListener(OnRerollsChanged);
    }

    private void OnRerollsChanged(int rerolls)
    {
        UpdateRerollText(rerolls);
    }

    private void UpdateRerollText(int rerolls)
    {
        if(rerolls <= 0)
        {
            // Negative counts are shown as 0.
            rerolls = 0;
            onNoRerollsAvailable.Invoke();
            rerollsAvailableText.color = notAvailableTextColor;
        }
        else
        {
            onRerollsAvailable.Invoke();
            rerollsAvailableText.color = availableTextColor;
        }
       StartCoroutine(DelayFixLayout(rerolls));
    }

    System.Collections.IEnumerator DelayFixLayout(int rerolls)
    {
        // The text is set one frame later and the layout is rebuilt a frame after that, so layout
        // components can measure the new text size.
        yield return null;
        rerollsAvailableText.SetText(LocalizationExtensions.Localize("Rerolls remaining") + ": " + rerolls);
        yield return null;
        var rekt = layoutToUpdate.transform as RectTransform;
        LayoutRebuilder.ForceRebuildLayoutImmediate(rekt);
        // Turning the LayoutGroup and any ContentSizeFitter off and on again makes them
        // recalculate with the new text width.
        layoutToUpdate.enabled = false;
        layoutToUpdate.enabled = true;
        var csf = layoutToUpdate.GetComponent<ContentSizeFitter>();
        if (csf)
        {
            csf.enabled = false;
            csf.enabled = true;
        }
    }

}
