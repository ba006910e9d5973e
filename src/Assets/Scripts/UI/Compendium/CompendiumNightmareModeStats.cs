/*
 * Shows how many times Nightmare Mode has been played, read from the settings data's play counter.
 */
using UnityEngine;
using UnityEngine.Serialization;
using TMPro;

[DisallowMultipleComponent]
public class CompendiumNightmareModeStats : MonoBehaviour
{
    /// <summary>
    /// Keeps values that were serialized under the name playedAmount.
    /// </summary>
    [SerializeField, FormerlySerializedAs("playedAmount")]
    private TextMeshProUGUI _timesPlayedText;

    public void UpdateDescriptionBox(NightmareModeSettingsData data)
    {
        _timesPlayedText.SetText(data.NightmareModePlayCounter.ToString());
    }
}
