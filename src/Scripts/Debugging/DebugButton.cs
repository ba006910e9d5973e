using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button of the debug panel (PerformanceMetrics): its label, and what a click does.
/// </summary>
public class DebugButton : MonoBehaviour
{
    [SerializeField]
    [Header("Local Dependencies")]
    private Button _button;
    [SerializeField] private TMP_Text _text;

    public void Initialize(Action onClicked, string text)
    {
        _button.onClick.AddListener(() => onClicked());
        SetText(text);
    }

    public void SetText(string text)
    {
        _text.text = text;
    }
}
