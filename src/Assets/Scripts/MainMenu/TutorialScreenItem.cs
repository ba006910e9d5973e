/*
 * One tutorial list entry. It stores the tutorial ID and localized label. When the EventSystem
 * selects it, it removes that ID from the new-tutorial list and asks the registered TutorialScreen
 * to show the tutorial.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Video;
using UnityEngine.UI;

public class TutorialScreenItem : MonoBehaviour, ISelectHandler
{
    public TextMeshProUGUI achievementNameText;
    
    private string achievementID;

    public void Initialize(string aName, string id)
    {
        achievementNameText.text = aName.Localize();
        achievementID = id;
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (UtilityManager.Services.unlocksTutorial.Contains(achievementID))
        {
            UtilityManager.Services.unlocksTutorial.Remove(achievementID);
        }
        // With no screen registered, selecting an entry only clears its unlock entry.
        if (UtilityManager.Services.tutorialScreenInstance != null)
        {
            UtilityManager.Services.tutorialScreenInstance.OnClickAchievement(achievementID);
        }
    }
}
