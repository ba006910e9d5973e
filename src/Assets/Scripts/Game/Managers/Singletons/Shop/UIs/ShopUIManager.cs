/*
 * Drives the shop screen. On enable it subscribes to input actions and category buttons and builds
 * the rows for the first category. Each frame it polls the event system's selection to refresh the
 * description box, the unlock progress bar and the rare bug stats panel. Switching category
 * destroys the old rows, queries that category's data container, and instantiates one row per item
 * shown in the shop, giving each row a click action and a hover trigger; explicit up/down
 * navigation is then set and the first row is selected. A row click buys the item when the player
 * can pay, the item is below its level limit and it is unlocked; otherwise it toggles the unlock
 * condition prompt or plays an insufficient-coins animation. _shopItemSlotRows is the shared state
 * that navigation, refresh and selection read; only CreateAllShopItemSlotRow fills it and only
 * ClearCategory empties it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using CalveDex.Managers;
using CalveDex.Pawns;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.PlayerLoop;
using UnityEngine.Serialization;
using UnityEngine.UI;
using static UnityEngine.Rendering.VirtualTexturing.Debugging;

/// <summary>
/// Listeners can use SelectableContentPopulated to learn that rows have been built; SetNavigation
/// raises it.
/// </summary>
public class ShopUIManager : MonoBehaviour, ISelectablePopulator
{
    public ScreensManager screenManager;
    public Transform categoryContent;
    public GameObject rowItemPrefab;
    public TMP_Text headerCategoryName;
    public TMP_Text coinsTotal;
    public TMP_Text coffinsTotal;
    public TMP_Text confirmTextBox;
    public Button prevCategory;
    public Button nextCategory;
    [SerializeField] ShopDescriptionBox descBox;
    /// <summary>
    /// Tab order for NavigateCategories; currentCatIndex indexes into this array and wraps at both
    /// ends. ShopCategories.Other is not listed, so tab cycling never reaches InitShop's empty
    /// Other case.
    /// </summary>
    private static readonly ShopCategories[] _availableCategories =
    {
        ShopCategories.StatUpgrades,
        ShopCategories.Coffin,
        ShopCategories.Characters,
        ShopCategories.Weapons,
        ShopCategories.Stages,
        ShopCategories.Talents,
        ShopCategories.FamiliarStatUpgrades,
        ShopCategories.RareBugs,
        ShopCategories.Costumes,
    };
    [FormerlySerializedAs("unlockableProgressBar")][SerializeField] private ShopUnlockableRequirementsDisplay _unlockableRequirementsDisplay;

    // NO ITEM AVAILABLE
    [SerializeField] private GameObject noItemsAvailableDisplay;

    /// <summary>
    /// this component reads the conditions from
    /// <see cref="ShopItemSlotRow.ShopItem"/>'s
    /// <see cref="IShopItemUnlockable.UnlockConditions"/>
    /// property...
    /// then it also assumes that you have specified a label to hold the
    /// "unlock condition description"... so you need to prepare your own
    /// UI layout. Example can be inspected from this object
    /// </summary>
    [SerializeField] private ShopUnlockConditionPrompt _unlockConditionPrompt;
    
    public ShopPurchaseFeedbackManager purchaseEffectManager;
    public Animator autoSaveAnimator;

    // RARE BUG
    public CharacterRareBugShopStats rareBugStats;
    
    /// <summary>
    /// Rows of the category on screen, in display order. Index 0 is the default selection for
    /// navigation, device changes and stray move input.
    /// </summary>
    List<ShopItemSlotRow> _shopItemSlotRows = new List<ShopItemSlotRow>();
    
    /// <summary>
    /// The button that ClickButton invokes; Update sets it whenever the selection lands on a slot
    /// row.
    /// </summary>
    private Button currentButton;
    /// <summary>
    /// Keeps a second insufficient-coins animation from starting while one is still playing.
    /// </summary>
    private bool isCoinsAnimationRunning = false;
    private int currentCatIndex;
    private CharacterControls UIControls => InputManager.Instance.PInput;
    /// <summary>
    /// The selection seen in the previous frame. Update compares against it to detect changes, and
    /// ShowRareBugStats reads it every frame.
    /// </summary>
    private GameObject lastSelectedGameObject;

    /// <summary>
    /// Every subscription made here is undone in OnDisable. The category button listeners are
    /// lambdas, so OnDisable removes them with RemoveAllListeners rather than -=.
    /// </summary>
    private void OnEnable()
    {
        InputManager.Instance.OnControllerDeviceChanged += Instance_OnControllerDeviceChanged;

        UIControls.UI.Move.performed += Move_performed;
        UIControls.UI.Submit.performed += Submit_performed;
        UIControls.UI.Cancel.performed += Cancel_performed;
        UIControls.UI.CycleTabLeft.performed += CycleTabLeft_performed;
        UIControls.UI.CycleTabRight.performed += CycleTabRight_performed;
        nextCategory.onClick.AddListener(() => NavigateCategories());
        prevCategory.onClick.AddListener(() => NavigateCategories(-1));
        OnSelectionUpdated += ShopUIManager_OnSelectionUpdated;

        // Reset to tab 0 so the index agrees with InitShop's default category, StatUpgrades, which
        // is element 0 of _availableCategories.
        currentCatIndex = 0;
        autoSaveAnimator.gameObject.SetActive(false);
        _unlockConditionPrompt.HideImmediate();


        InitShop();
        UpdateCurrencyTotals();

        // Forces the layout to rebuild in this frame so the newly instantiated rows have correct
        // sizes before the first render.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }

    /// <summary>
    /// Any selection change closes an open unlock prompt. The details are refreshed only when the
    /// new selection is a slot row, so selecting a category button leaves the last item's details
    /// on screen.
    /// </summary>
    private void ShopUIManager_OnSelectionUpdated(GameObject currentGO,
        GameObject prevGO)
    {
        if (_unlockConditionPrompt.IsShowing)
        {
            _unlockConditionPrompt.Hide();
        }

        if (currentGO.GetComponent<ShopItemSlotRow>() != null)
        {
            UpdateShopItemDisplay(currentGO);
        }
    }

    /// <summary>
    /// Called on selection changes and from each row's pointer-enter trigger. Hovering with the
    /// mouse therefore updates the details without moving the event system selection.
    /// </summary>
    private void UpdateShopItemDisplay(GameObject currentGO)
    {
        var slotRow = currentGO.GetComponent<ShopItemSlotRow>();
        if (slotRow == null)
        {
            return;
        }

        IShopItem shopItem = slotRow.ShopItem;

        if (shopItem == null)
        {
            return;
        }

        RefreshShopItemDescriptionBox(shopItem);
        RefreshUnlockRequirementDisplay(shopItem);

        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }

    /// <summary>
    /// Runs every frame from Update for the currently selected row. A RareBugData item above level
    /// 0 swaps the requirements display for the stats panel. At level 0 the panel is hidden, and
    /// the description and requirements display are rebuilt on every frame.
    /// </summary>
    private void ShowRareBugStats()
    {
        if (lastSelectedGameObject == null)
        {
            return;
        }

        var si = lastSelectedGameObject.GetComponent<ShopItemSlotRow>();
        if (si == null)
        {
            return;
        }

        IShopItem shopItem = si.ShopItem;

        if (shopItem == null)
        {
            return;
        }
        
        if (shopItem is not RareBugData rareBugData)
        {
            return;
        }

        if (rareBugData.CurrentLevel > 0)
        {
            rareBugStats.gameObject.SetActive(true);
            rareBugStats.Initialized(rareBugData.CharacterID);
            _unlockableRequirementsDisplay.gameObject.SetActive(false);
        }
        else
        {
            rareBugStats.gameObject.SetActive(false);
            RefreshShopItemDescriptionBox(shopItem);
            RefreshUnlockRequirementDisplay(shopItem);
            _unlockableRequirementsDisplay.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Collects the text, level, icon and price for descBox. lockDesc keeps the locked placeholder
    /// unless the item is an unlocked IShopItemUnlockable, in which case it becomes the shop
    /// description. Items that are not unlockable keep the placeholder.
    /// </summary>
    private void RefreshShopItemDescriptionBox(IShopItem shopItem)
    {
        IShopItemUnlockable unlockable = shopItem as IShopItemUnlockable;

        bool isShowUnlockRequirements = GetIsShowUnlockRequirementsOfShopItem(shopItem);
        string shopItemName = shopItem.ShopName;
        string shopItemDesc = GetShopItemDescription(shopItem);
        int itemLevel = shopItem.CurrentLevel;
        Sprite shopItemIcon = shopItem.ShopIcon;
        int shopItemPrice = shopItem.ShopPrice;
        string lockDesc = "This item is locked";
        if (unlockable != null && unlockable.IsUnlocked)
        {
            lockDesc = shopItem.ShopDescription;
        }
        string additionalDesc = "";

        if (shopItem is StatUpgradeData stat)
        {
            // An effect below 1 is treated as a fraction and shown as a percent. For example,
            // effectPerLevel 0.5 at level 3 gives value 50 and total 150, while effectPerLevel 2
            // at level 3 gives a total of 6; the total replaces <#> in the localized text.
            float value = (stat.effectPerLevel < 1)
                ? stat.effectPerLevel * 100
                : stat.effectPerLevel;
            float total = value * stat.CurrentLevel;
            // At level 0 additionalDesc stays empty.
            if (stat.CurrentLevel > 0)
            {
                additionalDesc = stat.effectAdditionalDescription
                    .Localize()
                    .Replace("<#>", total.ToString());
            }
        }

        // Only locked unlockables set the confirm label: "Details" when the prompt's CheckIfValid
        // accepts their conditions, otherwise "Confirm". For any other item the label keeps
        // whatever an earlier item set.
        if (unlockable is {IsUnlocked: false})
        {
            if (_unlockConditionPrompt.CheckIfValid(
                    unlockable.UnlockConditions))
            {
                confirmTextBox.text = "Details".Localize();
            }
            else
            {
                confirmTextBox.text = "Confirm".Localize();
            }
        }

        RefreshShopItemDescriptionBox(shopItemName, shopItemDesc, lockDesc,
            itemLevel, shopItemIcon, isShowUnlockRequirements, shopItemPrice,
            additionalDesc);

        // Rebuilds the layout groups recursively so the boxes resize to the new text lengths.
        GameObjectExtensions.RefreshLayoutGroupsImmediateAndRecursive(gameObject);
    }

    /// <summary>
    /// Sends the text fields to the description box; the price goes separately to UpdateTotalCost.
    /// </summary>
    private void RefreshShopItemDescriptionBox(string shopItemName,
        string shopItemDesc,
        string lockDesc, int itemLevel, Sprite shopItemIcon,
        bool isShowUnlockRequirements, int shopItemPrice, string additionalDesc)
    {
        descBox.UpdateDescriptionBox(shopItemName, shopItemDesc,
            lockDesc, itemLevel, shopItemIcon,
            isShowUnlockRequirements, additionalDesc);
        descBox.UpdateTotalCost(shopItemPrice);
    }

    /// <summary>
    /// Uses the same test as the description text. When requirements are shown, an unlocked item
    /// passes its requirement as both values so the bar reads full; a locked item passes its
    /// current progress over the requirement.
    /// </summary>
    private void RefreshUnlockRequirementDisplay(IShopItem shopItem)
    {
        bool isShowUnlockRequirements = GetIsShowUnlockRequirementsOfShopItem(shopItem);
        if (isShowUnlockRequirements)
        {
            // Show only if it's unlockable..
            IShopItemUnlockable unlockable = (IShopItemUnlockable) shopItem;

            int requirementValue = unlockable.RequirementAsInteger;

            if (unlockable.IsUnlocked)
            {
                _unlockableRequirementsDisplay.Show(requirementValue, requirementValue);
            }
            else
            {
                int currentProgressValue = unlockable.CurrentProgressAsInteger;

                _unlockableRequirementsDisplay.Show(currentProgressValue, requirementValue);
            }
        }
        else
        {
            _unlockableRequirementsDisplay.Hide();
        }
    }

    private void HideUnlockRequirementDisplay()
    {
        _unlockableRequirementsDisplay.Hide();
    }

    /// <summary>
    /// While the unlock requirements are shown, the unlock condition text replaces the normal
    /// description. The null-forgiving operator rests on the same check that guards the cast above.
    /// </summary>
    private string GetShopItemDescription(IShopItem shopItem)
    {
        IShopItemUnlockable unlockable = shopItem as IShopItemUnlockable;
        bool isShowUnlockRequirements = GetIsShowUnlockRequirementsOfShopItem(shopItem);

        return isShowUnlockRequirements
            ? unlockable!.UnlockConditionDescription
            : shopItem.ShopDescription;
    }

    /// <summary>
    /// The checks run in order. Bought items, items that are not IShopItemUnlockable, and items not
    /// flagged IsUnlockable never show requirements. An item flagged
    /// IsDisplayAsUnlockedEvenWhenNotBought hides them once it is unlocked. Every other unbought
    /// unlockable shows them, including unlocked items without that flag.
    /// </summary>
    private bool GetIsShowUnlockRequirementsOfShopItem(IShopItem shopItem)
    {
        bool isShowUnlockRequirements;

        // Don't show if it's already bought
        if (shopItem.IsBought)
        {
            isShowUnlockRequirements = false;
        }
        // Check if the shop item implements the IShopItemUnlockable
        // interface
        else if (shopItem is not IShopItemUnlockable unlockable)
        {
            isShowUnlockRequirements = false;
        }
        // Check if it's actually unlockable
        else if (!unlockable.IsUnlockable)
        {
            isShowUnlockRequirements = false;
        }
        // Hide if it's marked as IsDisplayAsUnlockedEvenWhenNotBought and is
        // already unlocked
        else if (unlockable.IsDisplayAsUnlockedEvenWhenNotBought
                 &&
                 unlockable.IsUnlocked)
        {
            isShowUnlockRequirements = false;
        }
        else
        {
            isShowUnlockRequirements = true;
        }
        return isShowUnlockRequirements;
    }

    private void OnDisable()
    {
        UIControls.UI.Move.performed -= Move_performed;
        UIControls.UI.Submit.performed -= Submit_performed;
        UIControls.UI.Cancel.performed -= Cancel_performed;
        UIControls.UI.CycleTabLeft.performed -= CycleTabLeft_performed;
        UIControls.UI.CycleTabRight.performed -= CycleTabRight_performed;
        OnSelectionUpdated -= ShopUIManager_OnSelectionUpdated;
        nextCategory.onClick.RemoveAllListeners();
        prevCategory.onClick.RemoveAllListeners();

        InputManager.Instance.OnControllerDeviceChanged -= Instance_OnControllerDeviceChanged;
    }

    /// <summary>
    /// Arguments are the new selection first and the previous selection second.
    /// </summary>
    public event Action<GameObject, GameObject> OnSelectionUpdated;

    void DispatchSelectionUpdated(GameObject newSelectedGameObject,
        GameObject previousSelectedGameObject)
    {
        OnSelectionUpdated?.Invoke(newSelectedGameObject, previousSelectedGameObject);
    }

    /// <summary>
    /// Selection changes are detected by polling, not by events. A null selection is ignored, so
    /// lastSelectedGameObject keeps the last real object and no update fires. Currency text and the
    /// rare bug panel are refreshed every frame whether or not the selection changed.
    /// </summary>
    private void Update()
    {
        var curSelected = EventSystem.current.currentSelectedGameObject;
        if (curSelected != lastSelectedGameObject && curSelected != null)
        {
            // The event is dispatched before lastSelectedGameObject is overwritten, so handlers
            // receive the true previous selection.
            DispatchSelectionUpdated(curSelected, lastSelectedGameObject);
            lastSelectedGameObject = curSelected;

            if (lastSelectedGameObject.GetComponent<ShopItemSlotRow>() != null)
            {
                SetCurrentMouse(lastSelectedGameObject.GetComponent<ShopItemSlotRow>().btn);
            }
        }

        UpdateCurrencyTotals();
        ShowRareBugStats();
    }

    private void UpdateCurrencyTotals()
    {
        // N0 adds group separators and no decimals; in an English culture a balance of 12345 shows
        // as 12,345.
        coinsTotal.SetText($"{GameplayManager.playerStats.GetBalance():N0}");
        coffinsTotal.SetText($"{GameplayManager.playerStats.coffinsTotal}");
    }

    /// <summary>
    /// Rebuilds the row list for one category and sets the localized header. Called with no
    /// argument, it builds StatUpgrades.
    /// </summary>
    public void InitShop(ShopCategories cat = ShopCategories.StatUpgrades)
    {
        // Old rows are removed first, so the list holds only the new category's rows.
        ClearCategory();
        switch (cat)
        {
            case ShopCategories.StatUpgrades:
                PopulateCategoryStatUpgrades();
                headerCategoryName.SetText("Stat Upgrades".Localize());
                break;

            case ShopCategories.Coffin:
                PopulateCategoryCoffin();
                headerCategoryName.SetText("Coffin".Localize());
                break;

            case ShopCategories.Characters:
                PopulateCategoryCharacters();
                headerCategoryName.SetText("Characters".Localize());
                break;

            case ShopCategories.Weapons:
                PopulateCategoryWeapons();
                headerCategoryName.SetText("Weapons".Localize());
                break;

            case ShopCategories.Stages:
                PopulateCategoryStages();
                headerCategoryName.SetText("Levels".Localize());
                break;

            case ShopCategories.Talents:
                PopulateCategoryTalents();
                headerCategoryName.SetText("Talents".Localize());
                break;

            case ShopCategories.FamiliarStatUpgrades:
                PopulateCategoryFamiliarStatUpgrades();
                headerCategoryName.SetText("Familiars".Localize());
                break;

            case ShopCategories.RareBugs:
                PopulateCategoryRareBugs();
                headerCategoryName.SetText("Rare Bug".Localize());
               break;
            
            case ShopCategories.Costumes:
                PopulateCategoryCostumes();
                headerCategoryName.SetText("Costumes".Localize());
                break;

            // Other only clears the rows. No populate method runs, so the header and the
            // empty-state display keep their previous state.
            case ShopCategories.Other:
                break;
        }
    }

    /// <summary>
    /// Each row is removed by destroying its parent GameObject. Unity's Destroy defers the removal
    /// to the end of the frame, while the list is cleared at once.
    /// </summary>
    private void ClearCategory()
    {
        foreach (ShopItemSlotRow row in _shopItemSlotRows)
        {
            Destroy(row.transform.parent.gameObject);
        }

        _shopItemSlotRows.Clear();
    }

    /// <summary>
    /// Chains the rows vertically with explicit navigation: row i goes up to row i-1 and down to
    /// row i+1. The first row has no up target and the last has no down target, so navigation stops
    /// at the ends instead of wrapping. With three rows, row 1 gets up to row 0 and down to row 2.
    /// No left or right targets are set.
    /// </summary>
    private void SetNavigation()
    {
        for (int i = 0; i < _shopItemSlotRows.Count; ++i)
        {
            var navigation = new Navigation();

            navigation.mode = Navigation.Mode.Explicit;

            if (i > 0)
            {
                var _prev = _shopItemSlotRows[i - 1].GetComponent<ShopItemSlotRow>();
                navigation.selectOnUp = _prev.btn;
            }
            if (i < _shopItemSlotRows.Count - 1)
            {
                var _next = _shopItemSlotRows[i + 1].GetComponent<ShopItemSlotRow>();
                navigation.selectOnDown = _next.btn;
            }

            _shopItemSlotRows[i].GetComponent<ShopItemSlotRow>().btn.navigation = navigation;
        }

        // Only once navigation exists does it raise the populated event and select the first row.
        if (_shopItemSlotRows.Count > 0)
        {
            var p = _shopItemSlotRows[0].gameObject;
            
            SelectableContentPopulated?.Invoke();
            InputManager.Instance.SetEventsystemCurrent(p);
        }
    }

    /// <summary>
    /// Adds a fresh EventTrigger to each button. Rows are new instances after every InitShop, so
    /// triggers do not pile up on one object.
    /// </summary>
    private void AddEventTrigger(Button btn)
    {
        EventTrigger eventTrigger = btn.gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerEnter;
        entry.callback.AddListener((_) => { UpdateShopItemDisplay(btn.gameObject); });
        eventTrigger.triggers.Add(entry);
    }

    /// <summary>
    /// Stat upgrades are listed alphabetically by ShopName.
    /// </summary>
    private void PopulateCategoryStatUpgrades()
    {
        var toPopulate = from data in StatUpgradeDataContainer.AllData
            orderby
                data.ShopName
            select data;


        CreateAllShopItemSlotRow(toPopulate);
    }

    private void PopulateCategoryCoffin()
    {
        // Coffins keep the container's own order.
        var toPopulate = CoffinDataContainer.AllData;

        CreateAllShopItemSlotRow(toPopulate);
    }

    private void PopulateCategoryCharacters()
    {
        // Ordering by !IsUnlocked puts unlocked items first, because false sorts before true.
        // LINQ's OrderBy is stable, so items with equal keys keep container order; the other
        // categories sorted this way behave the same.
        var toPopulate = from c in CharacterDataContainer.AllData
                         orderby !c.IsUnlocked
                         select c;

        CreateAllShopItemSlotRow(toPopulate);
    }

    private void PopulateCategoryWeapons()
    {
        var toPopulate = from w in WeaponDataContainer.AllData
                         orderby !w.IsUnlocked
                         select w;

        CreateAllShopItemSlotRow(toPopulate);
    }

    private void PopulateCategoryStages()
    {
        // Stages are sorted by LevelId; locked stages go after unlocked ones only among stages
        // with the same LevelId.
        var toPopulate = from l in LevelDataContainer.AllData
                         orderby l.LevelId, !l.IsUnlocked
                         select l;

        CreateAllShopItemSlotRow(toPopulate);
    }

    private void PopulateCategoryTalents()
    {
        var toPopulate = from t in TalentDataContainer.AllData
                         orderby !t.IsUnlocked
                         select t;

        CreateAllShopItemSlotRow(toPopulate);
    }

    private void PopulateCategoryFamiliarStatUpgrades()
    {
        var toPopulate = from data in FamiliarStatUpgradeDataContainer.AllData
                         orderby
                             data.ShopName
                         select data;

        CreateAllShopItemSlotRow(toPopulate);
    }

    private void PopulateCategoryRareBugs()
    {
        var toPopulate = from data in RareBugStatUpgradeDataContainer.AllData
                         orderby !data.IsUnlocked
                         select data;

        CreateAllShopItemSlotRow(toPopulate);
    }
    
    private void PopulateCategoryCostumes()
    {
        var toPopulate = from data in CostumeDataContainer.AllData
                         orderby !data.IsUnlocked
                         select data;

        CreateAllShopItemSlotRow(toPopulate);
    }

    /// <summary>
    /// Items with IsShowInShop set to false get no row. Items that are not IShopItemUnlockable
    /// count as unlocked, and a bought item is passed as unlocked too. The price argument becomes
    /// -1 once CurrentLevel reaches LevelLimit: level 5 with limit 5 passes -1, while level 4
    /// passes ShopPrice.
    /// </summary>
    private void CreateAllShopItemSlotRow(IEnumerable<IShopItem> shopItems)
    {
        
        foreach (IShopItem shopItem in shopItems)
        {
            if (shopItem.IsShowInShop)
            {
                IShopItemUnlockable unlockable = shopItem as IShopItemUnlockable;

                var slotRow = Instantiate(rowItemPrefab, categoryContent)
                    .GetComponentInChildren<ShopItemSlotRow>();
                string shopName = shopItem.ShopName;
                int shopItemPrice = shopItem.ShopPrice;
                bool isUnlocked = unlockable == null || unlockable.IsUnlocked;
                bool isBought = shopItem.IsBought;
                bool isNotMaxed =
                    shopItem.CurrentLevel < shopItem.LevelLimit;
                slotRow.InitItemSlot(shopItem, shopName, shopItem.CurrentLevel, isNotMaxed ? shopItemPrice : -1,
                    isUnlocked || isBought,
                    shopItem.LevelLimit);

                slotRow.SetButtonBehavior(
                    ShopItemSlowRowOnClick(shopItem, unlockable,
                        slotRow, isBought));

                // Rare bug rows are given a second action, ShowRareBugStats, through
                // SetButtonBehavior.
                if (shopItem as RareBugData)
                {
                    slotRow.SetButtonBehavior(ShowRareBugStats(shopItem));
                }

                _shopItemSlotRows.Add(slotRow);
                AddEventTrigger(slotRow.btn);
            }
        }

        // Handles both the empty and the non-empty result; a non-empty list also gets navigation
        // and a first selection.
        UpdateDescriptionBox();
    }

    /// <summary>
    /// Returns a click action that shows the stats panel for an unlocked rare bug and hides it
    /// otherwise. Unlike the per-frame ShowRareBugStats, it tests IsUnlocked rather than
    /// CurrentLevel.
    /// </summary>
    private System.Action ShowRareBugStats(IShopItem shopItem)
    {
        return () =>
        {
            RareBugData rareBugData = shopItem as RareBugData;
            if (rareBugData.IsUnlocked)
            {
                rareBugStats.gameObject.SetActive(true);
                rareBugStats.Initialized(rareBugData.CharacterID);
            }
            else
            {
                rareBugStats.gameObject.SetActive(false);
            }
        };
    }
    
    /// <summary>
    /// Price, unlock state and level are read again at click time rather than captured when the row
    /// is built, so they reflect earlier purchases. Only isBought is the value captured at row
    /// creation.
    /// </summary>
    private System.Action ShopItemSlowRowOnClick(IShopItem shopItem,
        IShopItemUnlockable shopItemUnlockable, ShopItemSlotRow shopItemSlotRow, bool isBought)
    {
        return () =>
        {
            PlayerPersistentProgressionStats playerStats =
                GameplayManager.GetPlayerPersistenceStats();
            string shopName = shopItem.ShopName;
            int shopItemPrice = shopItem.ShopPrice;
            bool isUnlocked = shopItemUnlockable == null || shopItemUnlockable.IsUnlocked;
            bool isNotMaxed =
                shopItem.CurrentLevel < shopItem.LevelLimit;
            
            // All three conditions must hold to buy: enough coins, CurrentLevel below LevelLimit,
            // and unlocked (or not an unlockable at all).
            if (playerStats.CheckPurchaseSolvency(shopItemPrice) &&
                isNotMaxed &&
                isUnlocked)
            {
                // Coins are deducted here and Purchase then records the item. Afterwards every row
                // is re-initialized, not just this one, since each row re-reads its item's values.
                playerStats.SpendCoins(shopItemPrice);

                // Officially add to inventory...
                GameplayManager.shop.Purchase(shopItem as ScriptableObject);

                // Refresh all item slot rows...
                RefreshAllShopItemSlotRows();

                AudioManager.Services.PlaySfx("ShopBuy", AudioManager.Services.UISoundEffectsList);
                purchaseEffectManager.PlayEffect(shopItem);
                autoSaveAnimator.gameObject.SetActive(true);
                autoSaveAnimator.Play("Autosave loop");

                // The leaderboard upload is skipped when no uploader instance exists.
                if (SteamLeaderboardScoreUploader.Instance != null)
                {
                    SteamLeaderboardScoreUploader.Instance.UploadScore(SteamLeaderboardScoreUploader.Instance.TotalSpentCoins.UploadScoreSettings());
                }

            }
            else
            {
                // A locked, unbought item toggles the unlock prompt: one click shows it and the
                // next hides it. Otherwise, if coins are short, the coin animation starts unless
                // it is already running. A maxed item falls through to the back sound alone.
                if (!isUnlocked && !isBought)
                {
                    if (_unlockConditionPrompt.IsShowing)
                    {
                        _unlockConditionPrompt.Hide();
                    }
                    else
                    {
                        _unlockConditionPrompt.Show(
                            shopItemUnlockable.UnlockConditionDescription,
                            shopItemUnlockable.UnlockConditions);
                    }
                }
                else if (!playerStats.CheckPurchaseSolvency(shopItemPrice) && !isCoinsAnimationRunning)
                {
                    StartCoroutine(InsufficientCoinsAnimationRoutine());
                }
                AudioManager.Services.PlaySfx("Back", AudioManager.Services.UISoundEffectsList);
            }

            // Whatever the outcome, the clicked row is rebuilt from fresh values and the details
            // are refreshed; isBought is still the captured value.
            int shopItemPriceNew = shopItem.ShopPrice;
            bool isUnlockedNew = shopItemUnlockable == null || shopItemUnlockable.IsUnlocked;
            bool isNotMaxedNew =
                shopItem.CurrentLevel < shopItem.LevelLimit;
            shopItemSlotRow.InitItemSlot(shopItem, shopName, shopItem.CurrentLevel, isNotMaxedNew ? shopItemPriceNew : -1,
                isUnlockedNew || isBought, shopItem.LevelLimit);
            RefreshShopItemDescriptionBox(shopItem);
            RefreshUnlockRequirementDisplay(shopItem);
            autoSaveAnimator.SetTrigger("Trigger");

            // Started on every click, but UnlockRareBug plays its effect only once because of the
            // stored flag.
            StartCoroutine(UnlockRareBug());
        };
    }

    /// <summary>
    /// Uses the same price and unlock formula as row creation, with isBought read fresh for each
    /// item.
    /// </summary>
    private void RefreshAllShopItemSlotRows()
    {
        foreach (ShopItemSlotRow slot in _shopItemSlotRows)
        {
            IShopItem shopItem = slot.ShopItem;
            IShopItemUnlockable unlockable = shopItem as IShopItemUnlockable;

            string shopName = shopItem.ShopName;
            int shopItemPrice = shopItem.ShopPrice;
            bool isUnlocked = unlockable == null || unlockable.IsUnlocked;
            bool isBought = shopItem.IsBought;
            bool isNotMaxed =
                shopItem.CurrentLevel < shopItem.LevelLimit;
            slot.InitItemSlot(shopItem, shopName, shopItem.CurrentLevel, isNotMaxed ? shopItemPrice : -1,
                isUnlocked || isBought, shopItem.LevelLimit);
        }
    }

    /// <summary>
    /// An empty category shows the no-items display, blanks the description box and hides the icon.
    /// A non-empty category shows the icon and calls SetNavigation, which selects the first row.
    /// </summary>
    private void UpdateDescriptionBox()
    {
        if (_shopItemSlotRows.Count == 0)
        {
            noItemsAvailableDisplay.SetActive(true);
            descBox.UpdateDescriptionBox("", "", "", 0, null, false, "");
            descBox.itemIcon.gameObject.SetActive(false);
        }
        else
        {
            noItemsAvailableDisplay.SetActive(false);
            descBox.itemIcon.gameObject.SetActive(true);
            SetNavigation();
        }
    }

    /// <summary>
    /// The flag is set before the three-second wait, so clicks during the wait cannot queue a
    /// second effect.
    /// </summary>
    public IEnumerator UnlockRareBug()
    {
        if (RareBug.Get().IsUnlocked 
            && 
            GameplayManager.playerStats.hasPlayedRareBugAnimation == false)
        {
            GameplayManager.playerStats.hasPlayedRareBugAnimation = true;
            yield return new WaitForSeconds(3);
            purchaseEffectManager.PlayPurchaseEffect(ShopPurchaseFeedbackManager.PURCHASE_EFFECT.RAREBUGS);
        }
    }

    /// <summary>
    /// Yoyo with 4 loops of 0.25 s runs black to red to black to red to black, about 1 s in total.
    /// This matches the 1 s shake and the 1 s wait that clears the running flag.
    /// </summary>
    private IEnumerator InsufficientCoinsAnimationRoutine()
    {
        isCoinsAnimationRunning = true;
        DOVirtual.Color(Color.black, Color.red, .25f, value =>
        {
            coinsTotal.color = value;
        }).SetLoops(4, LoopType.Yoyo);
        coinsTotal.transform.parent.DOShakePosition(1, new Vector3(5, 5), 10);
        yield return new WaitForSeconds(1);
        isCoinsAnimationRunning = false;
    }
    /// <summary>
    /// index is a step of +1 or -1. With nine categories, -1 from 0 wraps to 8 and +1 from 8 wraps
    /// to 0. The prompt and the rare bug panel are closed first so neither carries over to the new
    /// tab.
    /// </summary>
    private void NavigateCategories(int index = 1)
    {
        if (_unlockConditionPrompt.IsShowing)
        {
            _unlockConditionPrompt.Hide();
        }

        if (rareBugStats.gameObject.activeSelf)
        {
            rareBugStats.gameObject.SetActive(false);
        }

        currentCatIndex += index;
        if (currentCatIndex < 0)
        {
            currentCatIndex = _availableCategories.Length - 1;
        }
        else if (currentCatIndex > _availableCategories.Length - 1)
        {
            currentCatIndex = 0;
        }

        // Selects the first row of the outgoing list before InitShop replaces it; SetNavigation
        // selects the new first row if the new category has any.
        if (_shopItemSlotRows.Count > 0)
        {
            InputManager.Instance.SetEventsystemCurrent(_shopItemSlotRows[0].gameObject);
        }
        InitShop(_availableCategories[currentCatIndex]);
    }

    /// <summary>
    /// Any move closes the prompt. A nonzero move while nothing is selected re-selects the first
    /// row, so directional input can recover a lost selection.
    /// </summary>
    private void Move_performed(InputAction.CallbackContext obj)
    {
        if (_unlockConditionPrompt.IsShowing)
        {
            _unlockConditionPrompt.Hide();
        }
        if (obj.performed)
        {
            var dir = obj.ReadValue<Vector2>();
            if (EventSystem.current.currentSelectedGameObject == null && dir.magnitude > 0
                && _shopItemSlotRows.Count > 0)
            {
                InputManager.Instance.SetEventsystemCurrent(_shopItemSlotRows[0].gameObject);
            }
        }
    }
    private void Submit_performed(InputAction.CallbackContext obj)
    {

    }
    /// <summary>
    /// Only a performed cancel leaves the shop.
    /// </summary>
    private void Cancel_performed(InputAction.CallbackContext obj)
    {
        if (obj.performed)
        {
            ToTitleScreen();
        }
    }

    /// <summary>
    /// The back sound always plays. When the prompt is open, the first cancel only closes it; the
    /// next cancel hides the rare bug panel and switches to the title screen.
    /// </summary>
    public void ToTitleScreen()
    {
        AudioManager.Services.PlaySfx("Back", AudioManager.Services.UISoundEffectsList);
        if (_unlockConditionPrompt.IsShowing)
        {
            _unlockConditionPrompt.Hide();
            return;
        }

        if (rareBugStats.gameObject.activeSelf)
        {
            rareBugStats.gameObject.SetActive(false);
        }
        screenManager.ActivateScreen(ScreenID.TitleScreen);
    }

    /// <summary>
    /// Invokes the button of the slot row that was last selected, as recorded by Update through
    /// SetCurrentMouse.
    /// </summary>
    public void ClickButton()
    {
        if (currentButton != null)
        {
            currentButton.onClick.Invoke();
        }
    }

    public void SetCurrentMouse(Button btn)
    {
        currentButton = btn;
    }


    #region InputSystem Callbacks

    /// <summary>
    /// Steps one category forward; NavigateCategories hides the prompt again, so it is closed
    /// either way.
    /// </summary>
    private void CycleTabRight_performed(InputAction.CallbackContext obj)
    {
        if (_unlockConditionPrompt.IsShowing)
        {
            _unlockConditionPrompt.Hide();
        }

        if (obj.performed)
        {
            NavigateCategories();
        }
    }

    /// <summary>
    /// Steps one category back; otherwise the same as cycling right.
    /// </summary>
    private void CycleTabLeft_performed(InputAction.CallbackContext obj)
    {
        if (_unlockConditionPrompt.IsShowing)
        {
            _unlockConditionPrompt.Hide();
        }

        if (obj.performed)
        {
            NavigateCategories(-1);
        }
    }
    #endregion InputSystem Callbacks


    #region Control Scheme Listener
    /// <summary>
    /// When the input device changes, the first row is re-selected if a controller is now in use.
    /// </summary>
    private void Instance_OnControllerDeviceChanged(ControlDevice curDevice)
    {
        SetGamepadDefaultSelected();
    }

    /// <summary>
    /// Does nothing for mouse or keyboard users or when the category has no rows.
    /// </summary>
    public void SetGamepadDefaultSelected()
    {
        if (InputManager.Instance.UsingController && _shopItemSlotRows.Count > 0)
        {
            InputManager.Instance.SetEventsystemCurrent(_shopItemSlotRows[0].gameObject);
        }
    }

    public event Action SelectableContentPopulated;

    #endregion
}
