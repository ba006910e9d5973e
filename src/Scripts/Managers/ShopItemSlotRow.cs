/*
 * Fills one shop row from an item's level, price, limit and unlock state, and clears the row's
 * "new" marker when it is selected. InitItemSlot stores the item and its raw name. OnSelect later
 * uses that name to remove the entry from UtilityManager.Services.unlocksToShow, the same list
 * InitItemSlot checks before showing the indicator.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using CalveDex.Managers;
using CalveDex.Pawns;

public class ShopItemSlotRow : MonoBehaviour, ISelectHandler
{
    public TMP_Text itemName;
    public TMP_Text itemLevel;
    public TMP_Text itemPrice;
    public TMP_Text itemQuantity;
    public TMP_Text itemLimit;
    public Button btn;
    public Button secondaryButton;
    public TMP_Text secondaryButtonText;
    public GameObject newItemIndicator;
    public GameObject lockedItemState; //this is the one that contains padlock and disables item slot buttons
    /// <summary>
    /// This is the raw, unlocalized name, kept so OnSelect can match it against unlocksToShow.
    /// </summary>
    string iName;

    public IShopItem ShopItem { get; private set; }

    public void InitItemSlot(IShopItem shopItem, string itemName, int itemLevel, float itemPrice, bool isUnlocked, int limit = 1)
    {
        ShopItem = shopItem;
        this.itemName.SetText(LocalizationExtensions.Localize(itemName));
        // Text and interactable state are reset on every call, so a "Sold Out" state from an
        // earlier call does not carry over.
        secondaryButtonText.SetText(LocalizationExtensions.Localize("BUY"));
        secondaryButton.interactable = true;

        if (isUnlocked)
        {
            lockedItemState.SetActive(false);
            this.itemLevel.SetText(itemLevel.ToString());
            // A price of zero or less shows a dash instead of a number.
            this.itemPrice.SetText(itemPrice > 0f ? itemPrice.ToString() : "—");
            itemLimit.SetText(limit.ToString());

            // At or above the limit the buy button is disabled. For example, level 1 with the
            // default limit of 1 is already sold out.
            if (itemLevel >= limit)
            {
                secondaryButton.interactable = false;
                secondaryButtonText.SetText(LocalizationExtensions.Localize("Sold Out"));
            }

            if (itemQuantity != null)
            { 
                itemQuantity.SetText("-");
            }

            // The lookup uses the unlocalized name, not the localized text set above.
            if(UtilityManager.Services.unlocksToShow.Contains(itemName))
            {
                newItemIndicator.SetActive(true);
            }
        }
        else
        {
            lockedItemState.SetActive(true);

            this.itemLevel.SetText("—");
            this.itemPrice.SetText("—");
            itemLimit.SetText("—");
            if (itemQuantity != null)
            {
                itemQuantity.SetText("-");
            }
        }

        iName = itemName;
    }

    public void SetButtonBehavior(Action onClick)
    {
        // Listeners are added, not replaced, so calling this twice makes each click run both
        // actions. Both buttons trigger the same action.
        btn.onClick.AddListener(delegate { onClick(); });
        secondaryButton.onClick.AddListener(delegate { onClick(); });
    }

    public void ClickButton()
    {
        btn.onClick.Invoke();
    }

    public void OnSelect(BaseEventData eventData)
    {
        newItemIndicator.SetActive(false);
        if (UtilityManager.Services.unlocksToShow.Contains(iName))
        {
            UtilityManager.Services.unlocksToShow.Remove(iName);
        }
    }
}
