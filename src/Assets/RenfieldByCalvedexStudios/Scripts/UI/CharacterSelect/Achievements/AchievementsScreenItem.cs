/*
 * Represents one row in the achievement list. Initialize sets the row's localized name, its font
 * and its ID. OnClick passes that ID to the screen manager, if one is registered, which then shows
 * that achievement's details.
 */
using UnityEngine;
using TMPro;

public class AchievementsScreenItem : MonoBehaviour
{
    public TextMeshProUGUI achievementNameText;
    public TMP_FontAsset textAsset;
    private string achievementID;
   

    private void OnEnable()
    {
    }

    public void Initialize(string aName, string uniqueID)
    {
        achievementNameText.text = aName.Localize();
        achievementID = uniqueID;
        achievementNameText.font = textAsset;
    }

    public void OnClick()
    {
        if (AchievementsManager.Services.achievementScreenManagerInstance != null)
        {
            AchievementsManager.Services.achievementScreenManagerInstance.OnClickAchievement(achievementID);
        }
    }
}
