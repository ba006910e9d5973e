/*
 * Shows or hides its own GameObject, and writes a time given in seconds as
 * minutes:seconds:milliseconds text.
 */
using System;
using UnityEngine;
using TMPro;

[DisallowMultipleComponent]
public class SpeedrunTimerTextDisplay : MonoBehaviour
{
    [SerializeField]
    [Header("Local Dependencies")]
    TMP_Text _text;

    public void Show(bool value = true)
    {
        this.gameObject.SetActive(value);
    }

    public void SetTime(float value)
    {
        // Minutes come from TotalMinutes, so hours fold into them. For example, 3700 s shows as
        // 61:40:000 and 125.5 s shows as 2:05:500.
        int minutes = (int)TimeSpan.FromSeconds(value).TotalMinutes;
        string minuteString = minutes.ToString();
        string rest = TimeSpan.FromSeconds(value).ToString("\\:ss\\:fff");

        _text.text = minuteString + rest;
    }


    #region EDITOR HELPERS
    void OnValidate()
    {
        if (_text == null)
            _text = GetComponentInChildren<TMP_Text>();
    }
    #endregion
}
