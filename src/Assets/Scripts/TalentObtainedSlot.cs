/*
 * Shows one talent in the results screen's talent list, activating the slot object and setting its
 * icon, localized level and localized name.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class TalentObtainedSlot : MonoBehaviour
{
    [SerializeField] private GameObject talentsObtained;
    [SerializeField] private Image talentsObtainedIcon;
    [SerializeField] private TextMeshProUGUI talentsObtainedNamed;
    [SerializeField] private TextMeshProUGUI talentsObtainedLevel;

    public void Initialized(TalentData talentData)
    {
        talentsObtained.gameObject.SetActive(true);
        talentsObtainedIcon.sprite = talentData.TalentIcon;
        // The level number is converted to text and passed through Localize too.
        talentsObtainedLevel.SetText(talentData.Level.ToString().Localize());
        talentsObtainedNamed.SetText((talentData.TalentName).ToString().Localize());
    }
}
