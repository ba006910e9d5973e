/*
 * Fills an achievement popup's name and description text and, when destroyed, asks the manager
 * that initialized it to remove this popup.
 */
using CalveDex.Managers;
using TMPro;
using UnityEngine;

public class AchievementTriggerItem : MonoBehaviour
{
    public TextMeshProUGUI achievementNameText;
    public TextMeshProUGUI achievementDescriptionText;

    private AchievementsManager _manager;
    
    public void Initialize(AchievementsManager manager, string aName, string aDescription)
    {
        _manager = manager;
        achievementNameText.text = aName;
        achievementDescriptionText.text = aDescription;
    }

    private void OnDestroy()
    {
        // Skipped if Initialize was never called.
        if (_manager != null)
        {
            _manager.RemovePopup(this);
        }
    }
}
