/*
 * Shows one tier of an achievement as a requirement row. It displays the condition text, an icon
 * for the reward, a progress bar, a [current/required] counter and a completed state. Clicking the
 * row sends the achievement ID and tier index to the registered screen manager, which shows the
 * reward.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class AchievementsScreenRequirement : MonoBehaviour
{
    public GameObject checkbox;
    public GameObject completePanel;
    public GameObject notAvailable;
    public TextMeshProUGUI descriptionText;
    public TextMeshProUGUI progressText;
    public TextMeshProUGUI rewardText;
    public Image progressImage;
    public Image tierIcon;
    public GameObject unlockableIcon;
    public Transform iconContent;

    private int tier;
    private string iD;

    public void Initialize(AchievementData aData, AchievementData.Tier tier)
    {
        var reqThreshold = tier.Condition.GetRequirementAsInteger();
        // Progress is taken as an absolute value, so a negative count shows as positive.
        var currentProg = Mathf.Abs(tier.Condition.GetProgressAsInteger());
        iD = aData.AchievementUniqueId;
        this.tier = tier.Index;
        descriptionText.text = tier.Condition.GetDescription();
        // One icon is spawned per row and filled in by the matching loop below. If several
        // unlockables match, the last one wins.
        UnlockableIcon unlockIconObj = Instantiate(unlockableIcon, iconContent).GetComponent<UnlockableIcon>();

        foreach (EndScreenUnlockable unlockable in UtilityManager.Services.endScreenUnlockables )
        {
          
            if (tier.isItemReward)
            {
                if(tier.itemReward == unlockable.iconName)
                {
                    unlockIconObj.Initialize(unlockable.icon, unlockable.iconName);
                }
            }
            else
            {
                // Coin rewards reuse the unlockable named "Gold" and label it with the Reward
                // amount.
                if (unlockable.iconName == "Gold") unlockIconObj.Initialize(unlockable.icon, tier.Reward.ToString());
            }
               
        }

        if (tier.IsAchieved)
        {
            checkbox.SetActive(true);
            completePanel.SetActive(true);
            // An achieved tier shows a full bar and required/required, whatever the stored
            // progress is.
            progressImage.fillAmount = 1;
            progressText.text = $"[{reqThreshold}/{reqThreshold}]";
        }
        else
        {
            checkbox.SetActive(false);
            completePanel.SetActive(false);

            //Stop half completion states if data is already fulfilled
            if (aData.IsLesserThanRequirementToFulfill)
            {
                progressImage.fillAmount = 0;
                progressText.text = $"[{0}/{reqThreshold}]";
            }
            else
            {
                // Example: with 4 of 10 done, the bar is 0.4 and the text is [4/10]. With 15 of
                // 10, the text is capped at [10/10] and the 1.5 ratio is clamped by
                // Image.fillAmount to a full bar.
                var progressForText = Mathf.Min(currentProg, reqThreshold);
                var progressForBar = (float)currentProg / reqThreshold;
                progressImage.fillAmount = progressForBar;
                progressText.text = $"[{progressForText}/{reqThreshold}]";
            }
        }

        tierIcon.sprite = tier.itemIcon;
    }

    public void OnClick()
    {
        if(AchievementsManager.Services.achievementScreenManagerInstance != null)
        {
            AchievementsManager.Services.achievementScreenManagerInstance.OnClickRequirement(iD, tier);
        }
    }
}
