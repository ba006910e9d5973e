using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CalveDex.Managers;

public class ShopDescriptionBox : MonoBehaviour
{
    public Image itemIcon;
    public GameObject lockGameObject;  //we toggle the descriptiontext object to false and this to true if allUnlockReqs = false
    public TMP_Text lockDesc; //this contains the condition unlocked

    public TMP_Text itemName;
    public TMP_Text itemDesc;
    public TMP_Text itemAdditionalDesc;

    public GameObject itemLockDescGameObject; //we toggle the descriptiontext object to false and this to true if allUnlockReqs = false
    public TMP_Text itemLockDesc; //this contains the condition needed to unlock

    public TMP_Text itemLevel;
    public TMP_Text costTotal;


    /// <summary>
    /// itemName, itemDesc and unlockedDesc are localization keys. additionalDesc is shown as given
    /// and is dropped in the locked view.
    /// </summary>
    public void UpdateDescriptionBox(string itemName, string itemDesc, string unlockedDesc, int itemLevel, Sprite itemIcon,
       bool isShowUnlockRequirements, string additionalDesc="")
    {
        this.itemName.SetText(LocalizationExtensions.Localize(itemName));
        // The level is written in both views, even when requirements are shown.
        this.itemLevel.SetText(itemLevel.ToString());
        this.itemIcon.sprite = itemIcon;

        if (isShowUnlockRequirements)
        {
            this.itemDesc.gameObject.SetActive(false);
            lockGameObject.SetActive(true);

            itemLockDescGameObject.SetActive(true);
            // In the locked view itemDesc holds the unlock condition and goes to the lock text,
            // not to the description.
            itemLockDesc.SetText(LocalizationExtensions.Localize(itemDesc));
            lockDesc.SetText(LocalizationExtensions.Localize(unlockedDesc));

            itemAdditionalDesc.SetText("");
        }
        else
        {
            this.itemDesc.gameObject.SetActive(true);
            this.itemDesc.SetText(LocalizationExtensions.Localize(itemDesc));
            itemAdditionalDesc.SetText(additionalDesc);

            lockGameObject.SetActive(false);
            itemLockDescGameObject.SetActive(false);
        }
    }

    public void UpdateTotalCost(int cost)
    {
        // costTotal is optional, so boxes without a cost field can still call this.
        if (costTotal != null)
            costTotal.SetText(cost.ToString());

    }

}
