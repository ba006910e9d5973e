/*
 * Shows one active setting as an icon: the setting's sprite, plus one tier image switched on per
 * rank level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class NightmareModeSettingsIcon : MonoBehaviour
{
    [Header("Local Dependencies")]
    [SerializeField]
    private Image _iconForegroundImage;

    [SerializeField]
    private List<Image> tierLevel;
    
    public void Show(NightmareModeSettingsData settingsData)
    {
        var rank = settingsData.GetRank();
        _iconForegroundImage.sprite = settingsData.Icon;

        // Activates tier images from index 0 up to rank - 1, capped at the list size; rank 2 with
        // three images turns on indices 0 and 1.
        for (int i = 0; i <= tierLevel.Count - 1; i++)
        {
            if (i >= rank) break;
            tierLevel[i].gameObject.SetActive(true);
        }
    }
}
