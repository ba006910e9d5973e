/*
 * Runs a compendium screen where category tabs pick a category, that category's entries are built
 * as row buttons in a four-column grid, and the selected entry fills a description box and, when
 * allowed, one stat panel. Input actions from the shared InputManager are attached in OnEnable and
 * detached in OnDisable. Cycling tabs calls NavigateCategories, which rebuilds the rows through
 * InsideCompendium and one Populate method per category. Each Populate method then wires explicit
 * grid navigation in a fixed order: SetNavigation, then SetItemSlotsNavigations, then
 * OverwriteButtonCases. Selection changes reach UpdateDescriptionBox in two ways: Update polls the
 * EventSystem, and pointer-enter triggers fire on hover. UpdateDescriptionBox also sets the shared
 * hasUnlock flag, which SetRevealStats and SetCostume later read.
 */
using MackySoft.SerializeReferenceExtensions;
using CalveDex.Managers;
using CalveDex.Pawns;
using CalveDex.Weapons;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class CompendiumScreen : MonoBehaviour
{
    /// <summary>
    /// Optional. When assigned, Back returns to the title screen, and bought costumes can show the
    /// costume button and be cycled. When null, Back returns control to the pause menu instead.
    /// </summary>
    [SerializeField] private ScreensManager screenManager;

    /// <summary>
    /// Filled by ResolveDependencies when left empty in the inspector.
    /// </summary>
    [SerializeField] private Camera _camera;
    [SerializeField] private Canvas _canvas;

    /// <summary>
    /// One animator per category tab, index-aligned with availableCategories. InitializeBookmarks
    /// may drop the last entry, which shortens the wrap range used by NavigateCategories.
    /// </summary>
    [SerializeField] private List<Animator> bookmarkObj;
    /// <summary>
    /// Index into both bookmarkObj and availableCategories. It is reset to 0 in OnEnable and in
    /// OnDisable.
    /// </summary>
    private int currentCatIndex = 0;


    /// <summary>
    /// Row that SetNavigation selects after each rebuild. Nothing in this class changes it, so the
    /// row at index 0 is the one selected.
    /// </summary>
    private int currentRowIndex = 0;

    public Transform categoryContent;
    public GameObject rowItemPrefab;
    /// <summary>
    /// Rows of the current category in grid order, with index i sitting in column i % 4 for the
    /// navigation wiring. The list is emptied by ClearCategory and refilled by one Populate method.
    /// </summary>
    public List<GameObject> rowItems = new List<GameObject>();
    public bool canNavigate = true;
    public ScrollRect scrollRect;
    public TextMeshProUGUI headerText;
    public GameObject compendiumGroup;

    /// <summary>
    /// Last non-null EventSystem selection seen by Update, used to detect when the selection
    /// changes.
    /// </summary>
    private GameObject lastSelectedGameObject;

    public CompendiumDescription compendiumDescription;

    /// <summary>
    /// Stat panels addressed by fixed index as used below: 0 weapons, 1 powerups, 2 enemies and
    /// bosses, 3 characters, 4 talents, 5 weapon evolution, 6 familiars, 7 nightmare settings, 8
    /// victims.
    /// </summary>
    public List<GameObject> statReveal;
    /// <summary>
    /// Shared flag. Populate methods set it before calling SetRevealStats. UpdateDescriptionBox
    /// overwrites it with the unlock state of the entry being shown, and SetCostume then checks
    /// that value.
    /// </summary>
    private bool hasUnlock = false;
    /// <summary>
    /// False until Update has run InitializeBookmarks once. Nothing resets it, so the bookmark
    /// setup happens only once per component lifetime.
    /// </summary>
    private bool isActive;

    /// <summary>
    /// Read through InputManager on each access. The handlers added in OnEnable and removed in
    /// OnDisable therefore go to whatever control set it holds at that moment.
    /// </summary>
    private CharacterControls CharacterControls
    {
        get => InputManager.Instance.PInput;
    }

    /// <summary>
    /// Raised with the new selection first and the previous one second.
    /// Compendium_OnSelectionUpdated is attached to it while the component is enabled.
    /// </summary>
    public event System.Action<GameObject, GameObject> OnSelectionUpdated;

    /// <summary>
    /// Order must match bookmarkObj, because the relative NavigateCategories indexes this array
    /// with currentCatIndex. Nightmare is last, matching the tab that InitializeBookmarks removes
    /// while nightmare mode is locked. Coffin has a case in InsideCompendium but is not listed
    /// here.
    /// </summary>
    private CompendiumCategories[] availableCategories = new CompendiumCategories[]
    {
        CompendiumCategories.Weapons,
        CompendiumCategories.Talents,
        CompendiumCategories.Powerups,
        CompendiumCategories.Enemies,
        CompendiumCategories.Bosses,
        CompendiumCategories.Characters,
        CompendiumCategories.Victims,
        CompendiumCategories.Stages,
        CompendiumCategories.Familiars,
        CompendiumCategories.Nightmare
    };

    /// <summary>
    /// Costume entry most recently shown in the description box; SetCostume acts on it.
    /// </summary>
    private CostumeData currentCharacterCostumeDataSelected;

    /// <summary>
    /// Fills missing references, preferring the main camera, before pointing the canvas at that
    /// camera.
    /// </summary>
    private void Awake()
    {
        ResolveDependencies(getCameraFromActiveMain: true);
        InitializeCameraOverlay();
    }

    /// <summary>
    /// Only touches references left empty. The canvas falls back to one on this GameObject. The
    /// camera comes from Camera.main when the flag is true, or from the first Camera found by
    /// FindObjectOfType when it is false.
    /// </summary>
    private void ResolveDependencies(bool getCameraFromActiveMain)
    {
        if (_camera == null)
        {
            _camera = getCameraFromActiveMain ? Camera.main : FindObjectOfType<Camera>();
        }

        if (_canvas == null)
        {
            _canvas = GetComponent<Canvas>();
        }
    }

    /// <summary>
    /// Leaves the canvas unchanged if either reference is still missing. Otherwise it assigns the
    /// camera and puts the canvas on the Overlay sorting layer at a high order, so it draws above
    /// canvases with a lower order on that layer.
    /// </summary>
    private void InitializeCameraOverlay()
    {
        if (_camera == null)
        {
            return;
        }

        if (_canvas == null)
        {
            return;
        }

        _canvas.worldCamera = _camera;
        _canvas.sortingLayerName = "Overlay";
        _canvas.sortingOrder = 32766;
    }



    [SerializeField]
    private Animator fadeInAnimator;

    [SerializeField]
    private GameObject costumeButton;

    /// <summary>
    /// Every enable starts on the first tab: the Play trigger fades the screen in, the index is
    /// zeroed, handlers are attached, old rows are destroyed, and the Weapons rows are built.
    /// </summary>
    private void OnEnable()
    {
        fadeInAnimator.SetTrigger("Play");

        this.currentCatIndex = 0;

        CharacterControls.UI.Move.performed += Move_performed;
        CharacterControls.UI.Cancel.performed += Cancel_performed;
        CharacterControls.UI.CycleTabLeft.performed += CycleTabLeft_performed;
        CharacterControls.UI.CycleTabRight.performed += CycleTabRight_performed;
        CharacterControls.UI.OpenNightmareMode.performed += OpenCostumeMode;
        OnSelectionUpdated += Compendium_OnSelectionUpdated;

        // Destroys rows left over from a previous visit before rebuilding.
        ClearCategory();
        // With a single int argument the compiler picks the private relative overload, because the
        // public one would need its default for cat. Adding 0 keeps the index at 0, so
        // availableCategories[0], Weapons, is built.
        NavigateCategories(0);
        // Stays hidden until UpdateDescriptionBox shows a bought costume.
        costumeButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Detaches the same handlers OnEnable added, so re-enabling does not subscribe twice. It also
    /// returns every tab to its Normal animation state.
    /// </summary>
    private void OnDisable()
    {
        CharacterControls.UI.Move.performed -= Move_performed;
        CharacterControls.UI.Cancel.performed -= Cancel_performed;
        OnSelectionUpdated -= Compendium_OnSelectionUpdated;
        CharacterControls.UI.CycleTabLeft.performed -= CycleTabLeft_performed;
        CharacterControls.UI.CycleTabRight.performed -= CycleTabRight_performed;
        CharacterControls.UI.OpenNightmareMode.performed -= OpenCostumeMode;

        this.currentCatIndex = 0;

        foreach (Animator obj in bookmarkObj)
        {
            obj.Play("Normal");
        }
    }

    /// <summary>
    /// Called from Update on the first frame while isActive is false.
    /// </summary>
    public void InitializeBookmarks()
    {
        // The loop stops before the last bookmark, so the active state of the final tab is left as
        // it is.
        for (int i = 0; i < bookmarkObj.Count -1; i++)
        {
            bookmarkObj[i].gameObject.SetActive(true);
        }

        if (!NightmareModeData.Get().IsUnlocked)
        {

            // While nightmare mode is locked, the last tab's button is made non-interactable and
            // the tab is then removed from the list.
            var compendiumBookmark = bookmarkObj[bookmarkObj.Count - 1].GetComponent<Button>();
            compendiumBookmark.interactable = false;
            // tempBookmarkObj refers to the same list object, so RemoveAt shrinks bookmarkObj
            // itself. From then on NavigateCategories wraps one tab earlier and never reaches the
            // Nightmare entry. For example, with 10 tabs the index wraps 8 → 0 instead of 9 → 0.
            List<Animator> tempBookmarkObj = bookmarkObj;
            tempBookmarkObj.RemoveAt(tempBookmarkObj.Count - 1);
            bookmarkObj = tempBookmarkObj;
        }

        // Stops Update from calling this again, which would remove another tab.
        isActive = true;
    }

    private void Cancel_performed(InputAction.CallbackContext obj)
    {
        if (obj.performed)
        {
            OnBackButtonPressed();
        }
    }

    /// <summary>
    /// Polls the EventSystem every frame, because keyboard and gamepad navigation change the
    /// selection without any callback here. A switch to a non-null object raises OnSelectionUpdated
    /// with the previous object. Null selections are skipped, so lastSelectedGameObject keeps the
    /// last real selection.
    /// </summary>
    private void Update()
    {
        var currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
        if (currentSelectedGameObject != lastSelectedGameObject && currentSelectedGameObject != null)
        {
            DispatchSelectionUpdated(currentSelectedGameObject, lastSelectedGameObject);
            lastSelectedGameObject = currentSelectedGameObject;
        }

        // Requests the Selected state for the current tab on every frame.
        bookmarkObj[currentCatIndex].Play("Selected");

        // This check comes after the line above, so the first frame still indexes bookmarkObj
        // while the list is at full length.
        if (!isActive)
            InitializeBookmarks();
    }

    /// <summary>
    /// With screenManager assigned, it asks for the title screen and returns without deactivating
    /// this object here. Otherwise, if gameplay UI exists, it gives control back to the pause menu
    /// and restores its default selection. This screen is then deactivated.
    /// </summary>
    public void OnBackButtonPressed()
    {
        AudioManager.Services.PlaySfx("Back", AudioManager.Services.UISoundEffectsList);
        if (screenManager != null)
        {
            screenManager.ActivateScreen(ScreenID.TitleScreen);
            return;
        }
        else if (GameplayUIManager.Services.gameObject != null)
        {
            GameplayUIManager.Services.PauseMenu.SetIsControllable(true);
            GameplayUIManager.Services.PauseMenu.SetDefaultSelected();
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Recovers from a lost selection: any non-zero move while nothing is selected selects the
    /// first row. This assumes rowItems holds at least one row.
    /// </summary>
    private void Move_performed(InputAction.CallbackContext obj)
    {
        if (!obj.performed) return;

        Vector2 ff = obj.ReadValue<Vector2>();

        if (EventSystem.current.currentSelectedGameObject == null)
        {
            if (ff.magnitude > 0)
                InputManager.Instance.SetEventsystemCurrent(rowItems[0]);
        }
    }
    /// <summary>
    /// Relative step that adds index to currentCatIndex and wraps in both directions. With 10 tabs,
    /// 9 + 1 becomes 0 and 0 − 1 becomes 9. The category to build is then looked up in
    /// availableCategories at the wrapped index.
    /// </summary>
    private void NavigateCategories(int index = 1)
    {
        // Makes the row container visible before it is rebuilt.
        compendiumGroup.SetActive(true);

        currentCatIndex += index;
        if (currentCatIndex < 0)
        {
            currentCatIndex = bookmarkObj.Count - 1;
        }
        else if (currentCatIndex > bookmarkObj.Count - 1)
        {
            currentCatIndex = 0;
        }

        // Moves EventSystem focus onto the tab, so the focus follows the category change.
        InputManager.Instance.SetEventsystemCurrent(this.bookmarkObj[currentCatIndex].gameObject);

        InsideCompendium(availableCategories[currentCatIndex]);
    }

    /// <summary>
    /// Absolute jump that assigns the index directly, using the same wrapping rule. Any negative
    /// value becomes the last tab, and any value past the end becomes 0. It builds whatever cat
    /// names rather than looking it up, so the highlighted tab matches the rows only when index and
    /// cat agree.
    /// </summary>
    public void NavigateCategories(int index, CompendiumCategories cat = CompendiumCategories.Weapons)
    {
        compendiumGroup.SetActive(true);

        currentCatIndex = index;
        if (currentCatIndex < 0)
        {
            currentCatIndex = bookmarkObj.Count - 1;
        }
        else if (currentCatIndex > bookmarkObj.Count - 1)
        {
            currentCatIndex = 0;
        }

        InputManager.Instance.SetEventsystemCurrent(this.bookmarkObj[currentCatIndex].gameObject);

        InsideCompendium(cat);
    }
    /// <summary>
    /// Moves one tab to the right through the relative overload, wrapping after the last tab.
    /// </summary>
    private void CycleTabRight_performed(InputAction.CallbackContext obj)
    {
        if (obj.performed)
        {
            NavigateCategories(1);
        }
    }

    private void CycleTabLeft_performed(InputAction.CallbackContext obj)
    {
        if (obj.performed)
        {
            NavigateCategories(-1);
        }
    }

    #region WHEN VIEWING COMPENDIUM

    /// <summary>
    /// Links the tabs vertically with explicit navigation. Each tab points up to the previous one
    /// and down to the next, with no wrap at either end. The first tab is focused when any tabs
    /// exist.
    /// </summary>
    public void InitializeColumn()
    {
        for (int i = 0; i < bookmarkObj.Count; i++)
        {
            Navigation genericNav = new Navigation { mode = Navigation.Mode.Explicit };

            // Ensure there's a previous slot
            if (i > 0)
            {
                var bookmarkActiveSlot = bookmarkObj[i - 1].GetComponent<CompendiumBookmarkColumn>();
                genericNav.selectOnUp = bookmarkActiveSlot.btn;
            }

            // Ensure there's a next slot
            if (i < bookmarkObj.Count - 1)
            {
                var bookmarkActiveSlot = bookmarkObj[i + 1].GetComponent<CompendiumBookmarkColumn>();
                genericNav.selectOnDown = bookmarkActiveSlot.btn;
            }

            bookmarkObj[i].GetComponent<CompendiumBookmarkColumn>().btn.navigation = genericNav;

        }

        if (bookmarkObj.Count > 0)
        {
            InputManager.Instance.SetEventsystemCurrent(bookmarkObj[0].gameObject);
        }
    }

    /// <summary>
    /// Destroys the current rows, then builds the rows for cat and sets the header text.
    /// </summary>
    public void InsideCompendium(CompendiumCategories cat = CompendiumCategories.Weapons)
    {
        ClearCategory();

        switch (cat)
        {
            case CompendiumCategories.Weapons:
                PopulateCategoryWeapons();
                SetCategory("Weapons");
                break;
            case CompendiumCategories.Talents:
                PopulateCategoryTalent();

                SetCategory("Talents");
                break;
            case CompendiumCategories.Powerups:
                PopulateCategoryPowerups();

                SetCategory("Powerups");
                break;
            case CompendiumCategories.Enemies:
                PopulateCategoryEnemies();

                SetCategory("Enemies");
                break;
            case CompendiumCategories.Bosses:
                PopulateCategoryBosses();

                SetCategory("Bosses");
                break;
            case CompendiumCategories.Characters:
                PopulateCategoryCharacters();
                SetCategory("Characters");
                break;
            case CompendiumCategories.Victims:
                PopulateCategoryVictims();
                SetCategory("Victims");
                break;
            case CompendiumCategories.Stages:
                PopulateCategoryStages();
                SetCategory("Stages");
                break;
            // While nightmare mode is locked nothing is built and the header is not changed, so
            // the grid stays empty after ClearCategory.
            case CompendiumCategories.Nightmare:
                if (NightmareModeData.Get().IsUnlocked)
                {

                    PopulateCategoryNightmare();
                    SetCategory("Nightmare Mode");
                }
                break;
            case CompendiumCategories.Familiars:
                PopulateCategoryFamiliar();
                SetCategory("Familiars");
                break;
            // Coffin builds nothing, which also leaves the grid empty and the header unchanged.
            case CompendiumCategories.Coffin:
                break;
        }
    }

    /// <summary>
    /// Localizes the header, then resets every tab to Normal before highlighting the current one,
    /// so only one tab plays Highlighted.
    /// </summary>
    private void SetCategory(string value)
    {
        this.headerText.SetText(value.Localize());

        foreach (var item in bookmarkObj)
        {
            item.Play("Normal");
        }

        (bookmarkObj)[currentCatIndex].Play("Highlighted");
    }
    /// <summary>
    /// Builds one row per nightmare setting with no lock overlays, and forces hasUnlock to true.
    /// </summary>
    private void PopulateCategoryNightmare()
    {
        var nightmareModeSettingsData = NightmareModeData.Get().AllSettingsData;

        hasUnlock = true;
        for (int i = 0; i < nightmareModeSettingsData.Count; i++)
        {
            var rowGO = Instantiate(rowItemPrefab, categoryContent);
            var slotRow = rowGO.GetComponent<CompendiumItemSlotRow>();
            slotRow.itemData = nightmareModeSettingsData[i];
            var settingsItem = nightmareModeSettingsData[i];
            slotRow.UpdateDescription(settingsItem.Icon);

            rowItems.Add(rowGO);
            RowEventTrigger(slotRow.btn);
        }

        // SetNavigation indexes rowItems, so it is skipped when no row was built.
        if (rowItems.Count != 0)
            SetNavigation();

        // SetItemSlotsNavigations reads rowItems[0] directly and so expects at least one row.
        SetItemSlotsNavigations();
        OverwriteButtonCases();
    }

    /// <summary>
    /// Builds two blocks of rows. The first has one row per familiar, discovered ones first. The
    /// second has one row per familiar for the costume at position 1 of its FamiliarCostumes list.
    /// N familiars therefore give 2N rows, and row N + k holds the costume of the familiar in row
    /// k.
    /// </summary>
    private void PopulateCategoryFamiliar()
    {
        var firstFindFamiliars = FamiliarDataContainer.AllData;

        // Ordering by the negated flag puts discovered entries (key false) before undiscovered
        // ones. LINQ OrderBy is stable, so container order is kept within each group.
        firstFindFamiliars = firstFindFamiliars.OrderBy(w => !w.HasDiscover).ToList();

        hasUnlock = true;
        for (int i = 0; i < firstFindFamiliars.Count; i++)
        {
            var rowGO = Instantiate(rowItemPrefab, categoryContent);
            var slotRow = rowGO.GetComponent<CompendiumItemSlotRow>();
            slotRow.itemData = firstFindFamiliars[i];
            var familiarInstance = firstFindFamiliars[i];
            slotRow.UpdateDescription(familiarInstance.Icon);

            if (!GameplayManager.playerStats.GetFamiliarHasDiscover(familiarInstance.Id))
            {
                slotRow.lockEnable.SetActive(true);
            }

            rowItems.Add(rowGO);
            RowEventTrigger(slotRow.btn);
        }

        for (int i = 0; i < firstFindFamiliars.Count; i++)
        {
            var rowGO = Instantiate(rowItemPrefab, categoryContent);
            var slotRow = rowGO.GetComponent<CompendiumItemSlotRow>();
            var familiarInstance = firstFindFamiliars[i];
            // Requires every familiar to have at least two costumes.
            var costume = familiarInstance.FamiliarCostumes[1];
            slotRow.itemData = costume;
            slotRow.UpdateDescription(costume.ShopIcon);

            if (!GameplayManager.playerStats.GetCharacterCostumeState(costume.CostumeID))
            {
                slotRow.lockEnable.SetActive(true);
            }

            // The border marks a familiar whose costume index currently points at this costume.
            // SetCostume toggles the same border.
            if (familiarInstance.costumeIndex == 1)
            {
                slotRow.border.SetActive(true);
            }

            rowItems.Add(rowGO);
            RowEventTrigger(slotRow.btn);
        }

        if (rowItems.Count != 0)
            SetNavigation();

        // OverwriteButtonCases is not called here, so the partial last grid row keeps the fallback
        // links from SetItemSlotsNavigations.
        SetItemSlotsNavigations();
    }

    private void PopulateCategoryBosses()
    {
        // Bosses are the container entries flagged IsBoss, kept in container order and locked by
        // the boss discovery record.
        var allBossData = EnemyBossDataContainer.AllData.Where(t => t.IsBoss).ToList();

        hasUnlock = true;
        for (int i = 0; i < allBossData.Count; i++)
        {
            var rowGO = Instantiate(rowItemPrefab, categoryContent);
            var slotRow = rowGO.GetComponent<CompendiumItemSlotRow>();
            slotRow.itemData = allBossData[i];
            var victimInstance = allBossData[i];
            slotRow.UpdateDescription(victimInstance.compendiumIcon);

            if (!GameplayManager.playerStats.GetBossessHasDiscover(victimInstance.UniqueId))
            {
                slotRow.lockEnable.SetActive(true);
            }

            rowItems.Add(rowGO);
            RowEventTrigger(slotRow.btn);
        }

        if (rowItems.Count != 0)
            SetNavigation();

        SetItemSlotsNavigations();

        // Passing true wires the first and last four rows as full grid rows, which needs at least
        // four bosses.
        OverwriteButtonCases(true);

        // hasUnlock was set true above, so panel 2 appears whenever the player owns the top-secret
        // file.
        SetRevealStats(2);
    }

    private void PopulateCategoryEnemies()
    {
        var enemyAllData = EnemyDataContainer.AllData;

        // Discovered enemies first; the lock overlay uses the enemy discovery record by UniqueId.
        enemyAllData = enemyAllData.OrderBy(w => !w.HasDiscover).ToList();

        hasUnlock = true;
        for (int i = 0; i < enemyAllData.Count; i++)
        {
            var rowGO = Instantiate(rowItemPrefab, categoryContent);
            var slotRow = rowGO.GetComponent<CompendiumItemSlotRow>();
            slotRow.itemData = enemyAllData[i];
            var victimInstance = enemyAllData[i];
            slotRow.UpdateDescription(victimInstance.compendiumIcon);

            if (!GameplayManager.playerStats.GetEnemyHasDiscover(victimInstance.UniqueId))
            {
                slotRow.lockEnable.SetActive(true);
            }

            rowItems.Add(rowGO);
            RowEventTrigger(slotRow.btn);
        }

        if (rowItems.Count != 0)
            SetNavigation();
        SetItemSlotsNavigations();

        OverwriteButtonCases();

        SetRevealStats(2);
    }

    /// <summary>
    /// hasUnlock is set before the loop, so the later SetRevealStats(0) shows the weapon panel
    /// whenever the top-secret file is owned.
    /// </summary>
    private void PopulateCategoryWeapons()
    {
        hasUnlock = true;
        var weaponsAllData = WeaponDataContainer.AllData;

        weaponsAllData = weaponsAllData.OrderBy(w => !w.HasDiscover).ToList();

        for (int i = 0; i < weaponsAllData.Count; i++)
        {
            var rowGO = Instantiate(rowItemPrefab, categoryContent);
            var slotRow = rowGO.GetComponent<CompendiumItemSlotRow>();
            slotRow.itemData = weaponsAllData[i];
            var weaponInstance = weaponsAllData[i];
            slotRow.UpdateDescription(weaponsAllData[i].WeaponIcon);

            if (!GameplayManager.playerStats.GetWeaponHasDiscover(weaponInstance.WeaponID))
            {
                slotRow.lockEnable.SetActive(true);
            }

            rowItems.Add(rowGO);
            RowEventTrigger(slotRow.btn);
        }

        if (rowItems.Count != 0)
            SetNavigation();

        // Runs before the grid links are wired. It only toggles panels, so its position does not
        // affect navigation.
        SetRevealStats(0);

        SetItemSlotsNavigations();

        OverwriteButtonCases();
    }

    /// <summary>
    /// Builds explicit four-column grid navigation over rowItems. Left and right step by one; up
    /// and down step by four, and an out-of-range up or down goes to the last row. With 10 rows:
    /// row 5 goes up to 1 and down to 9, row 7 goes down to 9 because 11 is past the end, and row 2
    /// goes up to 9. Afterwards the first row's left/up and the last row's right/down point at each
    /// other. Expects at least one row.
    /// </summary>
    public void SetItemSlotsNavigations()
    {
        for (int i = 0; i < rowItems.Count; i++)
        {
            Navigation genericNav = new Navigation { mode = Navigation.Mode.Explicit };

            // Ensure there's a previous slot
            if (i > 0)
            {
                genericNav.selectOnLeft = rowItems[i - 1].GetComponent<CompendiumItemSlotRow>().btn;

                // When i − 4 is negative the else branch always applies, so every row in the top
                // grid line points up to the last row until OverwriteButtonCases refines it.
                if ((i - 4) >= 0)
                    genericNav.selectOnUp = rowItems[i - 4].GetComponent<CompendiumItemSlotRow>().btn;
                else if ((i - 4) <= 0)
                    genericNav.selectOnUp = rowItems[rowItems.Count - 1].GetComponent<CompendiumItemSlotRow>().btn;

            }

            // Ensure there's a next slot
            if (i < rowItems.Count - 1)
            {
                genericNav.selectOnRight = rowItems[i + 1].GetComponent<CompendiumItemSlotRow>().btn;

                // Rows whose i + 4 is past the end point down to the last row.
                if ((i + 4) < rowItems.Count)
                    genericNav.selectOnDown = rowItems[i + 4].GetComponent<CompendiumItemSlotRow>().btn;
                else if ((i + 4) >= rowItems.Count)
                    genericNav.selectOnDown = rowItems[rowItems.Count - 1].GetComponent<CompendiumItemSlotRow>().btn;
            }

            rowItems[i].GetComponent<CompendiumItemSlotRow>().btn.navigation = genericNav;

        }

        // Navigation is a struct, so it is copied, edited and assigned back for the change to
        // reach the button.
        var isFirstSlot = rowItems[0].GetComponent<CompendiumItemSlotRow>().btn.navigation;
        isFirstSlot.selectOnLeft = rowItems[rowItems.Count - 1].GetComponent<CompendiumItemSlotRow>().btn;
        isFirstSlot.selectOnUp = rowItems[rowItems.Count - 1].GetComponent<CompendiumItemSlotRow>().btn;

        rowItems[0].GetComponent<CompendiumItemSlotRow>().btn.navigation = isFirstSlot;

        var isLastSlot = rowItems[rowItems.Count - 1].GetComponent<CompendiumItemSlotRow>().btn.navigation;
        isLastSlot.selectOnRight = rowItems[0].GetComponent<CompendiumItemSlotRow>().btn;
        isLastSlot.selectOnDown = rowItems[0].GetComponent<CompendiumItemSlotRow>().btn;

        rowItems[rowItems.Count - 1].GetComponent<CompendiumItemSlotRow>().btn.navigation = isLastSlot;
    }

    /// <summary>
    /// Refines the links between the top grid line and the bottom one that SetItemSlotsNavigations
    /// left pointing at the last row. It reads those links and must therefore run after that
    /// method.
    /// </summary>
    public void OverwriteButtonCases(bool hasEvenLength = false)
    {
        var count = rowItems.Count;
        var extras = 0;

        // In the default case extras ends as rowItems.Count % 4, the length of the partial last
        // line. With 10 rows, extras is 2: rows 0 and 1 point up to rows 8 and 9, and rows 9 and 8
        // point down to rows 1 and 0. This joins each column of the partial line to the top line.
        // When the count is a multiple of four, extras is 0 and nothing changes.
        if (!hasEvenLength)
        {
            while (count % 4 != 0)
            {
                extras++;
                count--;
            }

            int up = extras;
            for (int i = 0; i < extras; i++)
            {

                var up3 = rowItems[i].GetComponent<CompendiumItemSlotRow>().btn.navigation;
                up3.selectOnUp = rowItems[rowItems.Count - up].GetComponent<CompendiumItemSlotRow>().btn;
                rowItems[i].GetComponent<CompendiumItemSlotRow>().btn.navigation = up3;
                up--;
            }

            int down = extras;
            for (int i = 0; i < extras; i++)
            {
                var down3 = rowItems[rowItems.Count - 1 - i].GetComponent<CompendiumItemSlotRow>().btn.navigation;
                down3.selectOnDown = rowItems[down - 1].GetComponent<CompendiumItemSlotRow>().btn;
                rowItems[rowItems.Count - 1 - i].GetComponent<CompendiumItemSlotRow>().btn.navigation = down3;
                down--;
            }
            return;
        }

        // With hasEvenLength, the last four rows are treated as a full bottom line whatever the
        // count. With 12 rows, rows 0..3 point up to 8..11 and rows 8..11 point down to 0..3. This
        // needs at least four rows.
        int u = 4;
        for (int i = 0; i != 4; i++)
        {
            var up3 = rowItems[i].GetComponent<CompendiumItemSlotRow>().btn.navigation;
            up3.selectOnUp = rowItems[rowItems.Count - u].GetComponent<CompendiumItemSlotRow>().btn;
            rowItems[i].GetComponent<CompendiumItemSlotRow>().btn.navigation = up3;
            u--;
        }

        int d = 3;

        for (int i = 0; i != 4; i++)
        {
            var down3 = rowItems[rowItems.Count - 1 - d].GetComponent<CompendiumItemSlotRow>().btn.navigation;
            down3.selectOnDown = rowItems[i].GetComponent<CompendiumItemSlotRow>().btn;
            rowItems[rowItems.Count - 1 - d].GetComponent<CompendiumItemSlotRow>().btn.navigation = down3;
            d--;
        }
    }

    /// <summary>
    /// Hides every stat panel, then shows only the panel at index, and only when the player owns
    /// the top-secret file and hasUnlock is true. The current value of hasUnlock therefore decides
    /// visibility.
    /// </summary>
    public void SetRevealStats(int index)
    {
        for (int i = 0; i < statReveal.Count; i++)
        {
            statReveal[i].SetActive(false);
        }

        if (GameplayManager.playerStats.GetTopSecretFile() && hasUnlock)
        {
            var clampIndex = Mathf.Clamp(index, 0, statReveal.Count);
            statReveal[clampIndex].SetActive(true);
        }
    }

    /// <summary>
    /// Hides every panel regardless of hasUnlock; the costume branch of UpdateDescriptionBox uses
    /// it.
    /// </summary>
    public void ResetRevealStats()
    {
        for (int i = 0; i < statReveal.Count; i++)
        {
            statReveal[i].SetActive(false);
        }
    }
    /// <summary>
    /// Sets hasUnlock to false, so the SetRevealStats(0) call here only hides the panels. Victims
    /// keep container order, with no discovered-first sort.
    /// </summary>
    public void PopulateCategoryVictims()
    {
        hasUnlock = false;
        var victimsAllData = VictimDataContainer.AllData;

        for (int i = 0; i < victimsAllData.Count; i++)
        {
            var rowGO = Instantiate(rowItemPrefab, categoryContent);
            var slotRow = rowGO.GetComponent<CompendiumItemSlotRow>();
            slotRow.itemData = victimsAllData[i];
            var victimInstance = victimsAllData[i];
            slotRow.UpdateDescription(victimInstance.victimIcon);

            if (!GameplayManager.playerStats.GetVictimHasDiscover(victimInstance.victimId))
            {
                slotRow.lockEnable.SetActive(true);
            }

            rowItems.Add(rowGO);
            RowEventTrigger(slotRow.btn);
        }

        SetRevealStats(0);
        if (rowItems.Count != 0)
            SetNavigation();
        SetItemSlotsNavigations();

        OverwriteButtonCases();
    }

    /// <summary>
    /// Sorts by IsUnlocked, while the lock overlays use the talent discovery record. Each talent's
    /// stat text is prepared before its row is built.
    /// </summary>
    private void PopulateCategoryTalent()
    {
        hasUnlock = true;
        var talentAllData = TalentDataContainer.AllData;

        talentAllData = talentAllData.OrderBy(w => !w.IsUnlocked).ToList();

        for (int i = 0; i < talentAllData.Count; i++)
        {
            var rowGO = Instantiate(rowItemPrefab, categoryContent);
            var slotRow = rowGO.GetComponent<CompendiumItemSlotRow>();
            slotRow.itemData = talentAllData[i];
            var talentInstance = talentAllData[i];
            talentInstance.InitializeStatText();
            slotRow.UpdateDescription(talentAllData[i].TalentIcon);

            if (!GameplayManager.playerStats.GetTalentHasDiscover(talentInstance.talentId))
            {
                slotRow.lockEnable.SetActive(true);
            }

            rowItems.Add(rowGO);
            RowEventTrigger(slotRow.btn);
        }

        if (rowItems.Count != 0)
            SetNavigation();
        SetItemSlotsNavigations();

        // Passing true treats the last four talents as a full bottom grid line, which needs at
        // least four talents.
        OverwriteButtonCases(true);
    }

    /// <summary>
    /// Builds one row per powerup, discovered ones first, preparing each powerup's stat text and
    /// showing a lock on undiscovered ones.
    /// </summary>
    public void PopulateCategoryPowerups()
    {
        hasUnlock = true;
        var powerupsAllData = PowerUpDataContainer.AllData;

        powerupsAllData = powerupsAllData.OrderBy(w => !w.HasDiscover).ToList();

        for (int i = 0; i < powerupsAllData.Count; i++)
        {
            var rowGO = Instantiate(rowItemPrefab, categoryContent);
            var slotRow = rowGO.GetComponent<CompendiumItemSlotRow>();
            slotRow.itemData = powerupsAllData[i];
            var powerupsInstance = powerupsAllData[i];
            slotRow.UpdateDescription(powerupsInstance.Sprite);
            powerupsInstance.InitializeStatText();

            if (!GameplayManager.playerStats.GetPowerUpHasDiscover(powerupsInstance.powerUpId))
            {
                slotRow.lockEnable.SetActive(true);
            }

            rowItems.Add(rowGO);
            RowEventTrigger(slotRow.btn);
        }

        if (rowItems.Count != 0)
            SetNavigation();
        SetItemSlotsNavigations();

        OverwriteButtonCases();

        // Runs after the grid is wired; with hasUnlock true, panel 1 shows whenever the top-secret
        // file is owned.
        SetRevealStats(1);
    }
    /// <summary>
    /// Builds one row per character in container order, then one row per costume of type CHARACTER.
    /// A character's icon is its first costume's in-game icon when it has any costume, otherwise
    /// its shop icon.
    /// </summary>
    private void PopulateCategoryCharacters()
    {
        hasUnlock = true;
        var charsAllData = CharacterDataContainer.AllData;

        for (int i = 0; i < charsAllData.Count; i++)
        {
            var rowGO = Instantiate(rowItemPrefab, categoryContent);
            var slotRow = rowGO.GetComponent<CompendiumItemSlotRow>();
            slotRow.itemData = charsAllData[i];
            var character = charsAllData[i];
            character.CharacterSpecialAttack.InitializeStatText();
            if (character.CharacterCostume.Count > 0)
            {
                slotRow.UpdateDescription(character.CharacterCostume[0].inGameIcon);
            }
            else
            {
                slotRow.UpdateDescription(character.ShopIcon);
            }


            if (!GameplayManager.playerStats.GetCharacterUnlockState(character.CharacterID))
            {
                slotRow.lockEnable.SetActive(true);
            }

            rowItems.Add(rowGO);
            RowEventTrigger(slotRow.btn);
        }

        // Costume rows follow the characters and are locked by the costume state record rather
        // than character unlock.
        var costumes = CostumeDataContainer.AllData;

        var allCharacterCostumes = costumes
            .Where(item => item.CostumeType == CostumeType.CHARACTER)
            .ToList();

        for (int i = 0; i < allCharacterCostumes.Count; i++)
        {
            var rowGO = Instantiate(rowItemPrefab, categoryContent);
            var slotRow = rowGO.GetComponent<CompendiumItemSlotRow>();
            slotRow.itemData = allCharacterCostumes[i];
            var costume = allCharacterCostumes[i];
            slotRow.UpdateDescription(costume.ShopIcon);

            if (!GameplayManager.playerStats.GetCharacterCostumeState(costume.CostumeID))
            {
                slotRow.lockEnable.SetActive(true);
            }

            rowItems.Add(rowGO);
            RowEventTrigger(slotRow.btn);
        }

        SetRevealStats(3);

        if (rowItems.Count != 0)
            SetNavigation();
        SetItemSlotsNavigations();

        OverwriteButtonCases();
    }

    /// <summary>
    /// Sets hasUnlock to false, so SetRevealStats(0) here only hides the panels. Stage locks come
    /// from the stage unlock record.
    /// </summary>
    private void PopulateCategoryStages()
    {
        hasUnlock = false;
        var levelAllData = LevelDataContainer.AllData;

        for (int i = 0; i < levelAllData.Count; i++)
        {
            var rowGO = Instantiate(rowItemPrefab, categoryContent);
            var slotRow = rowGO.GetComponent<CompendiumItemSlotRow>();
            slotRow.itemData = levelAllData[i];
            var levelInstance = levelAllData[i];
            slotRow.UpdateDescription(levelInstance.LevelSelectImage);

            if (!GameplayManager.playerStats.GetStageUnlockStage(levelInstance.LevelId))
            {
                slotRow.lockEnable.SetActive(true);
            }

            rowItems.Add(rowGO);
            RowEventTrigger(slotRow.btn);
        }

        SetRevealStats(0);
        if (rowItems.Count != 0)
            SetNavigation();
        SetItemSlotsNavigations();

        OverwriteButtonCases();
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, while the list is emptied at once. The
    /// Populate method that follows therefore fills an empty rowItems even though the old objects
    /// still exist for the rest of that frame.
    /// </summary>
    private void ClearCategory()
    {
        for (int i = 0; i < rowItems.Count; i++)
        {
            Destroy(rowItems[i]);
        }
        rowItems.Clear();
        rowItems = new List<GameObject>();
    }


    #endregion
    /// <summary>
    /// Resets every row's animator to Normal and raises a selection update for the row at
    /// currentRowIndex, passed as both new and previous. This fills the description box without
    /// waiting for Update. It then plays the hover sound and moves EventSystem focus to that row.
    /// Callers skip it when no rows exist.
    /// </summary>
    private void SetNavigation()
    {
        foreach (var rowItem in rowItems)
        {
            rowItem.GetComponent<Animator>().Play("Normal");
        }
        DispatchSelectionUpdated(rowItems[currentRowIndex].gameObject, rowItems[currentRowIndex].gameObject);
        AudioManager.Services.PlaySfx("OnHover", AudioManager.Services.UISoundEffectsList);
        if (rowItems.Count > 0)
        {
            InputManager.Instance.SetEventsystemCurrent(rowItems[currentRowIndex]);
        }

    }

    /// <summary>
    /// Ignores selections that carry no CompendiumItemSlotRow, such as the tab buttons.
    /// </summary>
    private void Compendium_OnSelectionUpdated(GameObject currentGO, GameObject prevGO)
    {
        if (currentGO.GetComponent<CompendiumItemSlotRow>() != null)
        {
            UpdateDescriptionBox(currentGO);
        }
    }

    /// <summary>
    /// Picks a branch by the runtime type of the row's itemData. Each branch except the nightmare
    /// one sets hasUnlock from that type's discovery or unlock record, then fills the description
    /// box. Locked entries call DisableTopSecretFile instead of filling a panel. Every branch
    /// except the costume one hides the costume button.
    /// </summary>
    private void UpdateDescriptionBox(GameObject currentGO)
    {
        var rowItem = currentGO.GetComponent<CompendiumItemSlotRow>();

        if (rowItem.itemData is WeaponData data)
        {
            costumeButton.gameObject.SetActive(false);
            // Flags rows of currently equipped weapons before the entry is shown.
            CurrentWeaponOwned();
            hasUnlock = GameplayManager.playerStats.GetWeaponHasDiscover(data.WeaponID);
            compendiumDescription.UpdateDescriptionBox(data.WeaponName, data.WeaponIcon, data._compendiumDescriptionText, hasUnlock);

            // Runs after hasUnlock is updated, so panel 0 appears only for a discovered weapon.
            SetRevealStats(0);

            if (hasUnlock)
            {
                // Evolving weapons also need panel 5, which SetRevealStats(0) just hid, so it is
                // reactivated and filled here.
                if (data.IsEvolveWeapon)
                {
                    this.statReveal[5].GetComponent<CompendiumEvolveStats>().gameObject.SetActive(true);
                    this.statReveal[5].GetComponent<CompendiumEvolveStats>().UpdateDescriptionBox(data.EvolutionData);
                }
                this.statReveal[0].GetComponent<CompendiumWeaponStats>().UpdateDescriptionBox(data);
            }
            else
            {
                compendiumDescription.DisableTopSecretFile();
            }
        }
        else if (rowItem.itemData is TalentData talentData)
        {
            costumeButton.gameObject.SetActive(false);
            CurrentTalentOwned();
            hasUnlock = GameplayManager.playerStats.GetTalentHasDiscover(talentData.talentId);
            compendiumDescription.UpdateDescriptionBox(talentData.TalentName, talentData.TalentIcon, talentData._compendiumDescriptionText, hasUnlock);

            SetRevealStats(4);
            if (hasUnlock)
            {
                this.statReveal[4].GetComponent<CompendiumTalentStats>().UpdateDescriptionBox(talentData);
            }
            else
            {
                compendiumDescription.DisableTopSecretFile();
            }
        }
        else if (rowItem.itemData is CharacterData characterData)
        {
            costumeButton.gameObject.SetActive(false);
            hasUnlock = GameplayManager.playerStats.GetCharacterUnlockState(characterData.CharacterID);
            Sprite characterIcon;
            if (characterData.CharacterCostume.Count > 0)
            {
                characterIcon = characterData.CharacterCostume[0].inGameIcon;
            }
            else
            {
                characterIcon = characterData.ShopIcon;
            }
            compendiumDescription.UpdateDescriptionBox(characterData.CharacterName, characterIcon, characterData._compendiumDescriptionText, hasUnlock);
            SetRevealStats(3);

            if (hasUnlock)
            {
                this.statReveal[3].GetComponent<CompendiumSpecialAttackStats>().UpdateDescriptionBox(characterData);
                this.statReveal[3].GetComponent<CompendiumTotalVictimStats>().UpdateDescriptionBox(characterData);
            }
            else
            {
                compendiumDescription.DisableTopSecretFile();
            }

            // Flags equipped costume rows after the character entry is shown.
            CurrentlyEquippedCostume();
        }
        else if (rowItem.itemData is LevelData levelData)
        {
            costumeButton.gameObject.SetActive(false);
            hasUnlock = GameplayManager.playerStats.GetStageUnlockStage(levelData.LevelId);
            compendiumDescription.UpdateDescriptionBox(levelData.LevelName, levelData.LevelSelectImage, levelData._compendiumDescriptionText, hasUnlock);
            // Stages leave the stat panels untouched in this method, and the top-secret section is
            // always disabled.
            compendiumDescription.DisableTopSecretFile();
        }
        else if (rowItem.itemData is PowerUps powerUpData)
        {
            costumeButton.gameObject.SetActive(false);
            hasUnlock = GameplayManager.playerStats.GetPowerUpHasDiscover(powerUpData.powerUpId);
            compendiumDescription.UpdateDescriptionBox(powerUpData.Name, powerUpData.Sprite, powerUpData._compendiumDescriptionText, hasUnlock);
            SetRevealStats(1);
            if (hasUnlock)
            {
                this.statReveal[1].GetComponent<CompendiumPowerupStats>().UpdateDescriptionBox(powerUpData);
            }
            else
            {
                compendiumDescription.DisableTopSecretFile();
            }
        }
        else if (rowItem.itemData is VictimData victimData)
        {
            costumeButton.gameObject.SetActive(false);
            hasUnlock = GameplayManager.playerStats.GetVictimHasDiscover(victimData.victimId);

            // The unlock argument is read again from the same discovery record, giving the same
            // value stored in hasUnlock.
            compendiumDescription.UpdateDescriptionBox(victimData.victimName, victimData.victimIcon, victimData._compendiumDescriptionText, GameplayManager.playerStats.GetVictimHasDiscover(victimData.victimId));
            compendiumDescription.DisableTopSecretFile();
            SetRevealStats(8);

            if (hasUnlock)
            {
                this.statReveal[8].GetComponent<CompendiumVictimStats>().UpdateDescriptionBox(victimData);
            }
            else
            {
                compendiumDescription.DisableTopSecretFile();
            }
        }
        else if (rowItem.itemData is EnemyData enemyData)
        {
            costumeButton.gameObject.SetActive(false);
            // Boss entries go to the else branch, which reads the boss discovery record instead.
            if (!enemyData.IsBoss)
            {
                hasUnlock = GameplayManager.playerStats.GetEnemyHasDiscover(enemyData.UniqueId);
                compendiumDescription.UpdateDescriptionBox(enemyData.Name, enemyData.compendiumIcon, enemyData._compendiumDescriptionText, hasUnlock);
                compendiumDescription.DisableTopSecretFile();
                SetRevealStats(2);

                // Locked enemies return before either component of panel 2 is filled.
                if (!hasUnlock)
                {
                    compendiumDescription.DisableTopSecretFile();
                    return;
                }

                this.statReveal[2].GetComponent<CompendiumEnemyStats>().UpdateDescriptionBox(enemyData);
                this.statReveal[2].GetComponent<CompendiumBossStats>().UpdateDescriptionBox(enemyData, false);
            }
            else
            {
                hasUnlock = GameplayManager.playerStats.GetBossessHasDiscover(enemyData.UniqueId);
                compendiumDescription.UpdateDescriptionBox(enemyData.Name, enemyData.compendiumIcon, enemyData._compendiumDescriptionText, hasUnlock);
                compendiumDescription.DisableTopSecretFile();
                SetRevealStats(2);

                if (!hasUnlock)
                {
                    compendiumDescription.DisableTopSecretFile();
                    // A locked boss still passes false to the boss stats component before
                    // returning.
                    this.statReveal[2].GetComponent<CompendiumBossStats>().UpdateDescriptionBox(enemyData, false);
                    return;
                }

                this.statReveal[2].GetComponent<CompendiumEnemyStats>().UpdateDescriptionBox(enemyData);
                this.statReveal[2].GetComponent<CompendiumBossStats>().UpdateDescriptionBox(enemyData, true);
            }
        }
        else if (rowItem.itemData is EvolutionData evolutionData)
        {
            costumeButton.gameObject.SetActive(false);
            // Evolution entries count as unlocked when their base weapon is discovered; no stat
            // panel is changed.
            hasUnlock = GameplayManager.playerStats.GetWeaponHasDiscover(evolutionData.WeaponId);
            compendiumDescription.UpdateDescriptionBox(evolutionData.EvolutionName, evolutionData.EvolveIcon, evolutionData.ShortDescription, hasUnlock);
            compendiumDescription.DisableTopSecretFile();
        }
        else if (rowItem.itemData is NightmareModeSettingsData settingsData)
        {
            costumeButton.gameObject.SetActive(false);
            // Always shown as unlocked. hasUnlock is not reassigned here, so panel 7 depends on
            // the value already stored; in the nightmare category that is the true set by
            // PopulateCategoryNightmare.
            compendiumDescription.UpdateDescriptionBox(settingsData.Name, settingsData.Icon, settingsData.Description, true);
            SetRevealStats(7);
            if (hasUnlock)
            {
                this.statReveal[7].GetComponent<CompendiumNightmareModeStats>().UpdateDescriptionBox(settingsData);
            }
            else
            {
                compendiumDescription.DisableTopSecretFile();
            }
        }
        else if (rowItem.itemData is FamiliarData familiarData)
        {

            costumeButton.gameObject.SetActive(false);
            hasUnlock = GameplayManager.playerStats.GetFamiliarHasDiscover(familiarData.Id);

            compendiumDescription.UpdateDescriptionBox(familiarData.Name, familiarData.Icon, familiarData.Description, hasUnlock);
            SetRevealStats(6);

            CurrentlyEquippedCostume();

            if (hasUnlock)
            {
                this.statReveal[6].GetComponent<CompendiumFamiliarStats>().UpdateDescriptionBox(familiarData);
            }
            else
            {
                compendiumDescription.DisableTopSecretFile();
            }
        }
        else if (rowItem.itemData is CostumeData costumeData)
        {
            // Costume rows never show a stat panel. The costume button appears only for bought
            // costumes while screenManager is set, matching the checks in SetCostume.
            hasUnlock = GameplayManager.playerStats.GetCharacterCostumeState(costumeData.CostumeID);

            compendiumDescription.UpdateDescriptionBox(costumeData.ShopName, costumeData.inGameIcon, costumeData.ShopDescription, hasUnlock);
            compendiumDescription.DisableTopSecretFile();

            // Remembered so that SetCostume can cycle it later.
            currentCharacterCostumeDataSelected = costumeData;


            if (currentCharacterCostumeDataSelected.IsBought)
            {
                if (screenManager != null)
                {
                    costumeButton.gameObject.SetActive(true);
                }
            }

            ResetRevealStats();
        }
    }


    private void DispatchSelectionUpdated(GameObject newSelectedGameObject, GameObject previousSelectedGameObject)
    {
        OnSelectionUpdated?.Invoke(newSelectedGameObject, previousSelectedGameObject);
    }

    /// <summary>
    /// Adds a PointerEnter trigger, so hovering a row with the mouse updates the description box
    /// directly without changing the EventSystem selection. Each row is newly instantiated, so each
    /// gets exactly one EventTrigger from this call.
    /// </summary>
    private void RowEventTrigger(Button btn)
    {
        var triggerComponent = btn.gameObject.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry();

        entry.eventID = EventTriggerType.PointerEnter;
        entry.callback.AddListener((eventData) =>
        {
            UpdateDescriptionBox(btn.gameObject);
        });

        triggerComponent.triggers.Add(entry);
    }

    #region CurrentlyEquippedEquipments

    /// <summary>
    /// Only runs when a GameplayManager service exists. For every row and every equipped weapon
    /// whose data matches the row's itemData, it fires the EquippedButton trigger and flags the
    /// row. Rows are never unflagged here.
    /// </summary>
    private void CurrentWeaponOwned()
    {
        if (GameplayManager.Services == null) return;

        foreach (var rowItem in rowItems)
        {
            foreach (var item in WeaponManager.Services.EquippedWeapons)
            {
                // Compares the equipped weapon's data with the row's itemData; a mismatch moves on
                // to the next equipped weapon.
                var potentialUnlock = item.Data == rowItem.GetComponent<CompendiumItemSlotRow>().itemData;
                {
                    if (!potentialUnlock)
                        continue;
                }

                rowItem.GetComponent<Animator>().SetTrigger("EquippedButton");
                rowItem.GetComponent<CompendiumItemSlotRow>().hasCurrentlyEquipped = true;
            }
        }
    }

    /// <summary>
    /// Bound to the OpenNightmareMode action and forwards only performed presses to SetCostume.
    /// </summary>
    private void OpenCostumeMode(InputAction.CallbackContext ctx)
    {
        if (!ctx.performed)
            return;

        SetCostume();
    }


    /// <summary>
    /// Cycles the costume index of the entry that owns the remembered costume. It requires the last
    /// shown entry to be unlocked, a screenManager, and a remembered costume.
    /// </summary>
    public void SetCostume()
    {
        if (!hasUnlock)
            return;

        if (screenManager == null)
            return;

        if (currentCharacterCostumeDataSelected == null)
            return;

        GameplayManager.playerStats.GetCharacterCostumeState(currentCharacterCostumeDataSelected.CostumeID);

        // CHARACTER costumes are looked up among unlocked characters; any other costume type among
        // discovered familiars.
        if (currentCharacterCostumeDataSelected.CostumeType == CostumeType.CHARACTER)
        {
            var unlockedCharacters = CharacterDataContainer.AllData.Where(c => GameplayManager.playerStats.GetCharacterUnlockState(c.CharacterID)).ToList();
            var thisEquipment = new CharacterData();
            // break leaves only the inner loop, so the outer loop keeps going and a later owner
            // would replace an earlier match.
            for (int i = 0; i < unlockedCharacters.Count; i++)
            {
                for (int j = 0; j < unlockedCharacters[i].CharacterCostume.Count; j++)
                {
                    if (unlockedCharacters[i].CharacterCostume[j] == currentCharacterCostumeDataSelected)
                    {
                        thisEquipment = unlockedCharacters[i];
                        break;
                    }
                }
            }


            // Steps costumeIndex forward and wraps to 0 after the last costume: with 3 costumes
            // the index goes 0 → 1 → 2 → 0.
            var nullIndex = thisEquipment.CharacterCostume.Count - 1;
            if (thisEquipment.costumeIndex < nullIndex)
            {
                thisEquipment.costumeIndex++;
            }
            else
            {
                thisEquipment.costumeIndex = 0;
            }

        }
        else
        {
            // Same owner search and index cycling as above, over familiars that the discovery
            // record marks as found.
            var unlockedFamiliar = FamiliarDataContainer.AllData.Where(f => GameplayManager.playerStats.GetFamiliarHasDiscover(f.Id)).ToList();
            var thisEquipment = new FamiliarData();
            for (int i = 0; i < unlockedFamiliar.Count; i++)
            {
                for (int j = 0; j < unlockedFamiliar[i].FamiliarCostumes.Count; j++)
                {
                    if (unlockedFamiliar[i].FamiliarCostumes[j] == currentCharacterCostumeDataSelected)
                    {
                        thisEquipment = unlockedFamiliar[i];
                        break;
                    }
                }
            }

            var nullIndex = thisEquipment.FamiliarCostumes.Count - 1;
            if (thisEquipment.costumeIndex < nullIndex)
            {
                thisEquipment.costumeIndex++;
            }
            else
            {
                thisEquipment.costumeIndex = 0;
            }

            // Updates the currently selected row: the border and equipped flag are on while the
            // familiar's index is non-zero and off once it wraps back to 0. With two costumes this
            // toggles between index 0 and 1, the same index PopulateCategoryFamiliar checks for
            // the border.
            var extractComponent = EventSystem.current.currentSelectedGameObject.GetComponent<CompendiumItemSlotRow>();
            var isToggled = thisEquipment.costumeIndex != 0;
            extractComponent.border.SetActive(isToggled);
            extractComponent.hasCurrentlyEquipped = isToggled;
        }
    }
    /// <summary>
    /// Same marking as CurrentWeaponOwned, but each current talent is compared with the row's
    /// itemData directly.
    /// </summary>
    private void CurrentTalentOwned()
    {
        if (GameplayManager.Services == null) return;

        foreach (var rowItem in rowItems)
        {
            foreach (var item in TalentsManager.Services.CurrentTalents)
            {
                var potentialUnlock = item == rowItem.GetComponent<CompendiumItemSlotRow>().itemData;
                {
                    if (!potentialUnlock)
                        continue;
                }

                rowItem.GetComponent<Animator>().SetTrigger("EquippedButton");
                rowItem.GetComponent<CompendiumItemSlotRow>().hasCurrentlyEquipped = true;
            }
        }
    }

    /// <summary>
    /// Flags rows whose itemData is a costume with equipCostume set: it fires EquippedButton, marks
    /// the row as equipped and shows its border.
    /// </summary>
    private void CurrentlyEquippedCostume()
    {
        if (GameplayManager.Services == null) return;

        foreach (var rowItem in rowItems)
        {
            foreach (var item in CostumeDataContainer.AllData)
            {
                var potentialUnlock = item == rowItem.GetComponent<CompendiumItemSlotRow>().itemData;
                {
                    if (!potentialUnlock)
                        continue;
                }

                if (item.equipCostume)
                {
                    rowItem.GetComponent<Animator>().SetTrigger("EquippedButton");
                    rowItem.GetComponent<CompendiumItemSlotRow>().hasCurrentlyEquipped = true;
                    rowItem.GetComponent<CompendiumItemSlotRow>().border.SetActive(true);
                }

            }
        }
    }
    #endregion

    /// <summary>
    /// Runs in the editor when inspector values change and fills empty references, taking the
    /// camera from FindObjectOfType instead of Camera.main.
    /// </summary>
    private void OnValidate()
    {
        ResolveDependencies(getCameraFromActiveMain: false);
    }



}
