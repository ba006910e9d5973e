/*
 * Writes the TutorialData description, converted to a string and passed through Localize, into
 * descriptionText.
 */
using TMPro;
using UnityEngine;

public class TutorialPanelDescription : MonoBehaviour
{
    public TextMeshProUGUI descriptionText;

    public void Initialize(TutorialData tutorialData)
    {
        descriptionText.text = tutorialData.TutorialDescription.ToString().Localize();
    }
}
