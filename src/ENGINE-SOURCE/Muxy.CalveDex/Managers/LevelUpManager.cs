/*
 * Runs the level-up screen: when shown, it builds three roll pools (talents, weapons, evolutions)
 * from the managers' possible upgrades, minus banished and hidden items, and fills the three item
 * slots from them in a fixed priority order. Picks are drawn with weighted randomness and removed
 * from their pool, so one screen never offers the same item twice. Input handlers subscribed in
 * OnEnable drive navigation, reroll, banish and confirm. A banish first asks for confirmation,
 * then waits for the item's banish animation callback before rerolling that slot in the same
 * category. Choosing an item applies the upgrade through the matching manager and hides the screen
 * via HideSelf.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MackySoft.SerializeReferenceExtensions;
using CalveDex.Manager;
using CalveDex.Services.Game;
using CalveDex.Weapons;
using static WeaponDataContainer;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace CalveDex.Managers
{
    /// <summary>
    /// Expects _levelUpItemsList and _evolveLevelUpItemList to hold at least three entries each,
    /// with matching indices, because slot filling always walks indices 0 to 2 in both lists.
    /// </summary>
    public class LevelUpManager : MonoBehaviour
    {
        [HideInInspector] private static LevelUpManager _;
        /// <summary>
        /// Caches the instance from the service locator on first use. The `_ ?` test relies on
        /// Unity's overloaded boolean for objects, so a destroyed instance also counts as missing
        /// and triggers a fresh lookup.
        /// </summary>
        public static LevelUpManager Services => _ ? _ : _ = CalveDex.Services.Game.Services.Get<LevelUpManager>();

        #region Scroll Settings

        [field: Header("Scroll Settings"), SerializeField, Min(0)]
        public float ScrollSpeed { get; private set; } = 300;

        /// <summary>
        /// Raised on every selection change with the selected item and whether CanBanishItem
        /// currently allows banishing it.
        /// </summary>
        public event Action<LevelUpItem, bool> OnLevelUpItemSelectionSwitched;

        #endregion

        #region Local Dependencies

        [Header("Local Dependencies")]
        [SerializeField]
        private List<LevelUpItem> _levelUpItemsList = new List<LevelUpItem>();

        /// <summary>
        /// Source for RefreshLevelItemList, which rebuilds _levelUpItemsList from these objects
        /// after evolve items have been swapped into it.
        /// </summary>
        [SerializeField] private List<GameObject> CacheLevelUpItemsList = new List<GameObject>();

        /// <summary>
        /// Evolve-style items, index-aligned with _levelUpItemsList; LevelUpInitialization swaps
        /// the one at index i into slot i.
        /// </summary>
        [SerializeField] private List<LevelUpItem> _evolveLevelUpItemList = new List<LevelUpItem>();

        #endregion

        #region Settings

        /// <summary>
        /// Total number of items that may stay banished for the run; compared against
        /// _currentlyBanishedItems.Count and used to derive BanishRemaining.
        /// </summary>
        [Header("Settings")] [SerializeField, Min(0)]
        private float _maxBanishCount = 3;

        /// <summary>
        /// A banish is refused when the weapon pool, after subtracting the item being banished,
        /// would hold fewer than this many entries; the talent threshold below works the same way,
        /// and both are checked for any banished item.
        /// </summary>
        [SerializeField, Min(0)] private float _minWeaponsCountToBanishWeapons = 6;
        [SerializeField, Min(0)] private float _minTalentsCountToBanishTalents = 6;

        /// <summary>
        /// Reset to zero in Show, so the limit applies to each level-up screen separately and not
        /// to the whole run.
        /// </summary>
        [SerializeField, Min(0)] private int _maxBanishUsePerLevelUpCount = 1;

        /// <summary>
        /// Seconds, in unscaled time, that a held direction waits before the coroutine steps to the
        /// next item again.
        /// </summary>
        [Min(0)]
        [SerializeField] private float _inputSelectionDelayDuration = 0.2f;

        #endregion

        #region Asset Dependencies

        [SerializeField] [Header("Asset Dependencies")]
        private Image _banishedItemIconPrefab;

        #endregion

        #region Currently Viewing Dependencies

        [SerializeField] private BanishConfirmationPrompt _banishConfirmationPrompt;
        [SerializeField] private Animator _animator;
        [SerializeField] private Transform _banishedWeaponsParentTransform;
        [SerializeField] private Transform _banishedTalentsParentTransform;
        [SerializeField] private LevelUpEvolveUI _levelUpEvolveUI;

        #endregion

        #region Events

        [SerializeField]
        [Header("Events")]
        [FormerlySerializedAs("_onLevelUpItemSelected")]
        public UnityEngine.Events.UnityEvent OnLevelUpItemSelected;
        public UnityEngine.Events.UnityEvent OnNavigateLevelUpItem;
        public UnityEngine.Events.UnityEvent OnLevelUpItemBanished;
        [FormerlySerializedAs("_onRerollApplied")] public UnityEngine.Events.UnityEvent OnRerollApplied;
        public UnityEngine.Events.UnityEvent OnIllegalBanish;

        #endregion

        #region RNG

        /// <summary>
        /// Shared by every instance and reseeded in each Awake; used for all weighted picks from
        /// the roll pools.
        /// </summary>
        static System.Random levelupRng;

        #endregion

        /// <summary>
        /// Items excluded from every roll without showing an icon; CanBanishItem also treats them
        /// as already banished.
        /// </summary>
        private readonly HashSet<ScriptableObject> _hiddenBanishedItems = new HashSet<ScriptableObject>();
        /// <summary>
        /// Banished items for the run; they are excluded from the pools and shown as icons under
        /// the weapon or talent parent.
        /// </summary>
        private readonly HashSet<ScriptableObject> _currentlyBanishedItems = new HashSet<ScriptableObject>();

        private readonly List<Image> _banishedWeaponIconImages = new List<Image>();
        private readonly List<Image> _banishedTalentIconImages = new List<Image>();

        /// <summary>
        /// Rebuilt by SetAllLevelUpItems and shrunk by each roll, so its count also reflects the
        /// items already placed in slots.
        /// </summary>
        private List<WeaponData> _weaponsInRollPool;
        private List<TalentData> _talentsInRollPool;
        private List<EvolutionData> _evolutionInRollPool;

        /// <summary>
        /// Saved EventSystem navigation flag, restored in OnDisable after OnEnable switched
        /// navigation off.
        /// </summary>
        private bool _cachedSendNavigationEvents;
        /// <summary>
        /// True from the moment the banish prompt opens until it is canceled or the banish
        /// animation finishes; it blocks movement, reroll and new banish requests, and redirects
        /// Submit to the banish confirmation.
        /// </summary>
        private bool _isConfirmingBanish;
        private bool _currentSelectionHasEvolve;
        public bool CurrentSelectionHasEvolve => _currentSelectionHasEvolve;

        private int _banishUsedThisLevelUpCount;

        /// <summary>
        /// Index into _levelUpItemsList of the last item passed to SetLevelUpItemAsSelected;
        /// confirm and banish read the item at this index.
        /// </summary>
        private int _currentSelectedLevelUpItem;

        /// <summary>
        /// Horizontal input as -1, 0 or 1, written by the move callbacks and polled by
        /// Co_HandleInputSelection.
        /// </summary>
        private int _currentInputDirection;


        private Coroutine _handleItemSelectionRoutine;

        private bool _wasCursorEnabled;

        private CharacterControls Controls => InputManager.Instance.PInput;
        /// <summary>
        /// Slot being banished, held from confirmation until the banish animation finishes so the
        /// callback rerolls the right slot; -1 when no banish is pending.
        /// </summary>
        private int banishedItemIndex = -1;

        #region MonoBehaviour

        /// <summary>
        /// Registers the banish-animation callback on each item once, since Initialize is called
        /// here and not on every enable.
        /// </summary>
        private void Awake()
        {
            foreach (var levelUpItem in _levelUpItemsList)
            {
                levelUpItem.Initialize(OnLevelUpItemBanishedAnimationFinished);
            }

            // Seeds from rounded time and frame values, so different launches and scene loads
            // usually produce different roll sequences; for example 12.3 s + 700 frames + 10.1 s
            // rounds to a seed of 722.
            levelupRng = new System.Random(Mathf.RoundToInt(Time.realtimeSinceStartup + Time.frameCount + Time.timeSinceLevelLoad));

            // Starts the run's banish counter at the full limit, for example 3 when
            // _maxBanishCount is 3.
            CurrentRunTransientData.Get().BanishRemaining = (int) _maxBanishCount;
        }

        private void OnEnable()
        {
            foreach (var levelUpItem in _levelUpItemsList)
            {
                levelUpItem.SetVisualsToNormal();
            }

            // Every subscription here has a matching removal in OnDisable; adding a handler in one
            // place without the other would leave it attached across showings.
            InputManager.Instance.OnControllerDeviceChanged += OnControllerDeviceChanged;
            Controls.UI.Move.performed += OnMovePerformed;
            Controls.UI.Move.canceled += OnMoveCanceled;
            Controls.UI.Reroll.performed += OnRerollRequested;
            Controls.UI.Banish.performed += OnBanishRequested;
            Controls.UI.Cancel.performed += OnCancelPerformed;
            Controls.UI.Submit.performed += OnSubmitPerformed;

            // Stores and then turns off EventSystem navigation, so Unity's built-in UI navigation
            // does not also move the selection while Co_HandleInputSelection handles the stick.
            _cachedSendNavigationEvents = UnityEngine.EventSystems.EventSystem.current.sendNavigationEvents;
            UnityEngine.EventSystems.EventSystem.current.sendNavigationEvents = false;

            GameplayUIManager.Services.EnableActiveIconsDisplay();
        }

        private void OnDisable()
        {
            GameplayManager.Services.Activator();
            InputManager.Instance.OnControllerDeviceChanged -= OnControllerDeviceChanged;
            Controls.UI.Move.performed -= OnMovePerformed;
            Controls.UI.Move.canceled -= OnMoveCanceled;
            Controls.UI.Reroll.performed -= OnRerollRequested;
            Controls.UI.Banish.performed -= OnBanishRequested;
            Controls.UI.Cancel.performed -= OnCancelPerformed;
            Controls.UI.Submit.performed -= OnSubmitPerformed;

            // EventSystem.current can already be null when the object is disabled during teardown,
            // so the restore is guarded.
            if (UnityEngine.EventSystems.EventSystem.current != null)
            {
                UnityEngine.EventSystems.EventSystem.current.sendNavigationEvents = _cachedSendNavigationEvents;
            }

            GameplayUIManager.Services.DisableActiveIconsDisplay();
        }

        #endregion

        /// <summary>
        /// When power-ups cannot spawn, the ENTOMOPHILIA talent is put in the hidden banish set and
        /// so never appears in a roll; otherwise nothing changes.
        /// </summary>
        public void InitializeNightmareMode(bool canSpawnPowerUps)
        {
            if (canSpawnPowerUps) return;

            AddHiddenBanishTalent(TalentId.ENTOMOPHILIA);
        }

        private void AddHiddenBanishTalent(TalentId talentId)
        {
            // A talent id with no matching data is silently ignored.
            var talentData = TalentDataContainer.AllData.FirstOrDefault(td => td.talentId == talentId);
            if (talentData != null)
            {
                _hiddenBanishedItems.Add(talentData);
            }
        }

        /// <summary>
        /// Running the check every frame keeps exactly one item selected even after items are
        /// hidden or swapped out.
        /// </summary>
        private void LateUpdate()
        {
            ValidateLevelUpItemsSelection();
        }

        /// <summary>
        /// If nothing is selected, reselects the remembered slot when it is still active, otherwise
        /// the first active item. When no item is active, FirstOrDefault yields null, IndexOf
        /// returns -1 and the selection call returns without doing anything.
        /// </summary>
        private void ValidateLevelUpItemsSelection()
        {
            if (_levelUpItemsList.Any(i => i.Selected))
                return;

            if (_currentSelectedLevelUpItem >= 0
                && _currentSelectedLevelUpItem < _levelUpItemsList.Count
                && _levelUpItemsList[_currentSelectedLevelUpItem].isActiveAndEnabled)
            {
                SetLevelUpItemAsSelected(_currentSelectedLevelUpItem);
                return;
            }

            SetLevelUpItemAsSelected(_levelUpItemsList.FirstOrDefault(i => i.isActiveAndEnabled));
        }

        /// <summary>
        /// Replaces slot index in the working list with the evolve item of the same index and swaps
        /// which of the two objects is active; RefreshLevelItemList is what undoes this.
        /// </summary>
        private void LevelUpInitialization(int index)
        {
            _levelUpItemsList[index].gameObject.SetActive(false);
            _levelUpItemsList.RemoveAt(index);
            _levelUpItemsList.Insert(index, _evolveLevelUpItemList[index]);
            _evolveLevelUpItemList[index].gameObject.SetActive(true);
        }

        /// <summary>
        /// Order matters here: the per-screen banish count is reset before any selection event
        /// computes banishability, and the coroutine starts last. SetAllLevelUpItems may already
        /// have called HideSelf when every pool is empty.
        /// </summary>
        public void Show()
        {
            _banishUsedThisLevelUpCount = 0;

            gameObject.SetActive(true);
            _animator.Play("LevelUpScreenIntro");

            // Rebuilds the icons so banishes from earlier screens are shown.
            ClearThenPopulateBanishedItemsIcons();

            SetAllLevelUpItems(false);

            AudioManager.Services.PauseAllLoopingSfx();
            SpecialAttackManager.Services.gameObject.SetActive(false);

            if (gameObject.activeSelf)
            {
                AudioManager.Services.PlaySfx("LevelUpPrompt", AudioManager.Services.OtherSoundEffectsList);
            }

            _handleItemSelectionRoutine = StartCoroutine(Co_HandleInputSelection());
        }

        /// <summary>
        /// Destroys and recreates every icon rather than diffing, so the two image lists always
        /// mirror _currentlyBanishedItems exactly. Banished items that are neither weapons nor
        /// talents get no icon.
        /// </summary>
        private void ClearThenPopulateBanishedItemsIcons()
        {
            foreach (var image in _banishedWeaponIconImages) Destroy(image.gameObject);
            foreach (var image in _banishedTalentIconImages) Destroy(image.gameObject);

            _banishedWeaponIconImages.Clear();
            _banishedTalentIconImages.Clear();

            foreach (var banishedItem in _currentlyBanishedItems)
            {
                if (banishedItem is WeaponData weaponData)
                {
                    var icon = Instantiate(_banishedItemIconPrefab, _banishedWeaponsParentTransform);
                    icon.sprite = weaponData.WeaponIcon;
                    _banishedWeaponIconImages.Add(icon);
                }
                else if (banishedItem is TalentData talentData)
                {
                    var icon = Instantiate(_banishedItemIconPrefab, _banishedTalentsParentTransform);
                    icon.sprite = talentData.TalentIcon;
                    _banishedTalentIconImages.Add(icon);
                }
            }
        }

        /// <summary>
        /// Recomputes all three pools from the managers on each call, so a reroll sees the current
        /// equipment and banish state. With isKeepCurrentlySelectedIndex true, as for a reroll, the
        /// cursor stays on the same slot index; otherwise it goes back to slot 0.
        /// </summary>
        private void SetAllLevelUpItems(bool isKeepCurrentlySelectedIndex)
        {
            _talentsInRollPool = TalentsManager.Services.FindPossibleLevelUpTalents()
                .Except(_currentlyBanishedItems.OfType<TalentData>())
                .Except(_hiddenBanishedItems.OfType<TalentData>())
                .ToList();

            _weaponsInRollPool = WeaponManager.Services.FindPossibleLevelUpWeapons()
                .Except(_currentlyBanishedItems.OfType<WeaponData>())
                .Except(_hiddenBanishedItems.OfType<WeaponData>())
                .ToList();

            _evolutionInRollPool = EvolutionManager.Services.FindPossibleEvolveCombinations()
                .Except(_currentlyBanishedItems.OfType<EvolutionData>())
                .Except(_hiddenBanishedItems.OfType<EvolutionData>())
                .ToList();

            // When no talent, weapon or evolution is left to offer, the screen closes right away
            // and no slot is filled.
            if (IsNoItemsInRollPool())
            {
                HideSelf();
                return;
            }

            // Always fills three slots; a slot whose roll finds nothing suitable is hidden by
            // SetLevelUpItemIndex instead.
            for (var i = 0; i < 3; i++)
            {
                SetLevelUpItemIndex(i, isRollInSameCategory: false);
            }

            SetLevelUpItemAsSelected(isKeepCurrentlySelectedIndex ? _currentSelectedLevelUpItem : 0);
            // Forces the layout groups to rebuild now, because slot contents and active states
            // have just changed and the layout would otherwise update a frame later.
            GameObjectExtensions.RefreshLayoutGroupsImmediateAndRecursive(gameObject);
        }

        private void OnControllerDeviceChanged(ControlDevice curDevice)
        {
            if (curDevice == ControlDevice.Controller)
            {
                // Switching to a controller moves the selection to slot 0, so gamepad navigation
                // starts from a known item.
                SetLevelUpItemAsSelected(0);
            }
        }

        private void OnBanishRequested(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
        {
            if (_isConfirmingBanish) return;

            // Reads the Selected flag on the items instead of _currentSelectedLevelUpItem, so a
            // request with no marked item is logged and ignored.
            var currentlySelectedItemIndex = _levelUpItemsList.FindIndex(item => item.Selected);
            if (currentlySelectedItemIndex == -1)
            {
                Debug.LogError("Banish request confirmed but could not find currently selected item!");
                return;
            }

            var levelUpItem = _levelUpItemsList[currentlySelectedItemIndex];
            var itemData = levelUpItem.ItemData;
            // A legal banish only opens the confirmation prompt; nothing is banished until
            // OnBanishRequestConfirmed runs.
            var (itemCanBeBanished, errorMessage) = CanBanishItem(itemData);
            if (itemCanBeBanished)
            {
                OnBanishRequestStart();
            }
            else
            {
                OnBanishRequestIllegal(levelUpItem, errorMessage);
            }
        }

        private void OnBanishRequestStart()
        {
            _animator.Play("BanishScreen");
            _banishConfirmationPrompt.Show();
            _isConfirmingBanish = true;
        }

        private void OnBanishRequestIllegal(LevelUpItem levelUpItem, string errorMessage)
        {
            levelUpItem.PlayIllegalBanishAnimation(errorMessage);
            OnIllegalBanish?.Invoke();
        }

        private void OnCancelPerformed(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
        {
            if (_isConfirmingBanish)
            {
                OnBanishRequestCanceled();
            }
        }

        /// <summary>
        /// Public so the prompt's UI can call it; it reverses exactly what OnBanishRequestStart
        /// set.
        /// </summary>
        public void OnBanishRequestCanceled()
        {
            _animator.Play("BanishOut");
            _banishConfirmationPrompt.Hide();
            _isConfirmingBanish = false;
        }

        private void OnSubmitPerformed(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
        {
            ClickButton();
        }

        /// <summary>
        /// The same submit action confirms either the banish prompt or the level-up choice,
        /// depending on _isConfirmingBanish.
        /// </summary>
        public void ClickButton()
        {
            if (_isConfirmingBanish)
            {
                OnBanishRequestConfirmed();
            }
            else
            {
                OnLevelUpItemConfirmed();
            }
        }

        public void OnBanishRequestConfirmed()
        {
            // The slot index is stored first so the animation-finished callback rerolls this slot
            // even if the selection changes later.
            banishedItemIndex = _currentSelectedLevelUpItem;
            var levelUpItem = _levelUpItemsList[_currentSelectedLevelUpItem];
            var itemData = levelUpItem.ItemData;

            // Legality is checked again at confirm time, because the pools or counters may have
            // changed since the prompt opened.
            var (itemCanBeBanished, _) = CanBanishItem(itemData);
            if (!itemCanBeBanished)
            {
                return;
            }

            if (!_isConfirmingBanish)
            {
                return;
            }

            BanishItem(itemData);
            // Derives the remaining count from the set size: with a limit of 3 and 2 items
            // banished, BanishRemaining becomes 1.
            CurrentRunTransientData.Get().BanishRemaining = (int) _maxBanishCount - _currentlyBanishedItems.Count;
            _banishConfirmationPrompt.Hide();

            // Item interaction and the parent GraphicRaycaster stay off until the banish animation
            // ends, so no click or confirm can act on a slot that is being replaced.
            foreach (var item in _levelUpItemsList)
            {
                item.GetComponent<UnityEngine.UI.Selectable>().interactable = false;
            }

            GetComponentInParent<GraphicRaycaster>().enabled = false;
            
            // The item calls OnLevelUpItemBanishedAnimationFinished when this animation ends,
            // through the callback registered in Awake.
            levelUpItem.PlayBanishedAnimation();
        }
        
        /// <summary>
        /// Finishes a banish: refreshes the icons, rerolls the banished slot in its own category,
        /// closes the banish overlay, turns interaction back on and clears the pending index. If
        /// the reroll hides every item, RerollItem closes the screen before the rest of these steps
        /// run.
        /// </summary>
        private void OnLevelUpItemBanishedAnimationFinished()
        {
            ClearThenPopulateBanishedItemsIcons();
            RerollItem(banishedItemIndex);
            _animator.Play("BanishOut");
            _levelUpItemsList[_currentSelectedLevelUpItem].PlaySelectedAnimation();
            _isConfirmingBanish = false;
            
            foreach (var item in _levelUpItemsList)
            {
                item.GetComponent<UnityEngine.UI.Selectable>().interactable = true;
            }

            GetComponentInParent<GraphicRaycaster>().enabled = true;
            banishedItemIndex = -1;
        }
        
        /// <summary>
        /// Dispatches on the runtime type of the selected item's data; data of any other type does
        /// nothing, and the screen stays open.
        /// </summary>
        private void OnLevelUpItemConfirmed()
        {
            var itemData = _levelUpItemsList[_currentSelectedLevelUpItem].ItemData;
            if (itemData is WeaponData weaponData)
            {
                LevelUpWeapon(weaponData);
            }
            else if (itemData is TalentData talentData)
            {
                LevelUpTalent(talentData);
            }
            else if (itemData is EvolutionData evolutionData)
            {
                LevelUpEvolve(evolutionData);
            }
        }
        
        /// <summary>
        /// Rerolls one slot in the category it already shows. If that empties every slot the screen
        /// closes; otherwise the rerolled item is selected, or the first active item when that slot
        /// was hidden.
        /// </summary>
        private void RerollItem(int itemIndex)
        {
            SetLevelUpItemIndex(itemIndex, true);
            if (IsAllLevelUpItemsDisabled())
            {
                HideSelf();
                return;
            }

            var item = _levelUpItemsList[itemIndex];

            if (item.isActiveAndEnabled)
            {
                SetLevelUpItemAsSelected(item);
                return;
            }

            SetLevelUpItemAsSelected(_levelUpItemsList.FirstOrDefault(i => i.isActiveAndEnabled));
        }

        /// <summary>
        /// Removing the pick from the pool is what keeps the three slots distinct and what makes
        /// the pool counts in CanBanishItem drop as slots are filled.
        /// </summary>
        private WeaponData RollForWeaponAndExcludeForNextRolls()
        {
            var weaponData = RollForWeapon();
            _weaponsInRollPool.Remove(weaponData);
            return weaponData;
        }

        private WeaponData RollForWeapon()
        {
            // Weapons at level 10 that are not yet evolved always take precedence: one of them is
            // picked with equal weights, and only a null result falls through to the weighted roll
            // over the whole pool.
            var crownWeaponWaitingEvolve = _weaponsInRollPool.Where(wd => wd.IsEvolved == false && wd.Level == 10);
            var crownListItem = crownWeaponWaitingEvolve.RandomElementByWeight(_ => 1, levelupRng);
            if (crownListItem != null) return crownListItem;

            return _weaponsInRollPool.RandomElementByWeight(GetWeaponRollWeight, levelupRng);
        }

        /// <summary>
        /// Equipped weapons are weighted 5.5 times higher, so with SpawnWeight 2 an equipped weapon
        /// weighs 11 while an unequipped one weighs 2.
        /// </summary>
        private static float GetWeaponRollWeight(WeaponData data)
        {
            var weaponUpgradeBoost = WeaponManager.Services.HasWeaponEquipped(data) ? 5.5f : 1;
            return data.SpawnWeight * weaponUpgradeBoost;
        }

        private EvolutionData RollForEvolveAndExcludeForNextRolls()
        {
            // Evolutions are picked with equal weight of 1 each.
            var evolutionData = _evolutionInRollPool.RandomElementByWeight(_ => 1, levelupRng);
            _evolutionInRollPool.Remove(evolutionData);
            return evolutionData;
        }

        private TalentData RollForTalentAndExcludeForNextRolls()
        {
            var talentData = _talentsInRollPool.RandomElementByWeight(GetTalentWeight, levelupRng);
            _talentsInRollPool.Remove(talentData);
            return talentData;
        }

        /// <summary>
        /// Owned talents are weighted 4 times higher: SpawnWeight 3 becomes 12 when the talent is
        /// already owned.
        /// </summary>
        private static float GetTalentWeight(TalentData talentData)
        {
            var talentUpgradeBoost = TalentsManager.Services.HasTalent(talentData.TalentName) ? 4 : 1;
            return talentData.SpawnWeight * talentUpgradeBoost;
        }

        #region Navigation

        private void OnMovePerformed(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
        {
            if (_isConfirmingBanish) return;

            // Only the horizontal axis counts, with a 0.7 dead zone: an x of 0.8 moves right,
            // -0.75 moves left, and 0.5 counts as no direction.
            var horizontalDirectionInput = ctx.ReadValue<Vector2>().x;
            if (horizontalDirectionInput > 0.7f)
            {
                _currentInputDirection = 1;
            }
            else if (horizontalDirectionInput < -0.7f)
            {
                _currentInputDirection = -1;
            }
            else
            {
                _currentInputDirection = 0;
            }

            OnNavigateLevelUpItem?.Invoke();
        }

        /// <summary>
        /// Despite the name, this selects the item at the given index directly and does not change
        /// _currentInputDirection.
        /// </summary>
        public void SetInputDirection(int index)
        {
            SetLevelUpItemAsSelected(index);
        }

        private void OnMoveCanceled(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
        {
            _currentInputDirection = 0;
        }

        #endregion

        #region Reroll

        private void OnRerollRequested(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
        {
            if (_isConfirmingBanish) return;
            var currentRunTransientData = CurrentRunTransientData.Get();
            if (currentRunTransientData.RerollsRemaining > 0)
            {
                currentRunTransientData.RerollsRemaining--;
                ApplyReroll();
            }
        }

        private void ApplyReroll()
        {
            OnRerollApplied?.Invoke();
            SetAllLevelUpItems(true);
        }

        #endregion


        #region Algorithm

        /// <summary>
        /// Fills slot i. In same-category mode, used by the banish reroll, it keeps the slot's
        /// current kind of item or hides the slot when that pool is empty. Otherwise it applies
        /// fixed priorities: evolution, then crown weapon, then a random choice between talent and
        /// weapon, then whichever pool remains. Because each roll shrinks its pool, one available
        /// evolution fills slot 0 and later slots fall through to the lower priorities.
        /// </summary>
        private void SetLevelUpItemIndex(int i, bool isRollInSameCategory)
        {
            var levelUpItem = _levelUpItemsList[i];
            var evolveItem = _evolveLevelUpItemList[i];

            var isPossibleTalentRollExist = _talentsInRollPool.Any();
            var isPossibleWeaponRollExist = _weaponsInRollPool.Any();
            var isCrownWeaponExist =
                _weaponsInRollPool.Any(wd => wd.IsEvolved == false && wd.Level == 10);
            var isPossibleEvolveRollExist = _evolutionInRollPool.Any();

            if (isRollInSameCategory)
            {
                var itemData = levelUpItem.ItemData;
                if (isPossibleWeaponRollExist && itemData is WeaponData)
                {
                    RollAndSetupWeapon(levelUpItem);
                }
                else if (isPossibleTalentRollExist && itemData is TalentData)
                {
                    RollAndSetupTalent(levelUpItem);
                }
                else if (isPossibleEvolveRollExist && itemData is EvolutionData)
                {
                    // The evolve object is swapped into the slot before it is filled, so
                    // evolutions are always shown on the evolve variant.
                    LevelUpInitialization(i);
                    RollAndSetupEvolve(evolveItem);
                }
                else
                {
                    HideLevelUpItem(levelUpItem);
                }

                return;
            }

            if (isPossibleEvolveRollExist) // Priority 1
            {
                LevelUpInitialization(i);
                RollAndSetupEvolve(evolveItem);
            }
            else if (isCrownWeaponExist) // Priority 2
            {
                RollAndSetupWeapon(levelUpItem);
            }
            else if (isPossibleTalentRollExist && isPossibleWeaponRollExist) // Priority 3
            {
                // This condition prevents the weapon to always take priority 
                if (GlobalBalanceParameters.current.talentChance >
                    UnityEngine.Random.Range(0.0f, 1.0f))
                {
                    RollAndSetupTalent(levelUpItem);
                }
                else
                {
                    RollAndSetupWeapon(levelUpItem);
                }
            }
            else if (isPossibleTalentRollExist)
            {
                RollAndSetupTalent(levelUpItem);
            }
            else if (isPossibleWeaponRollExist)
            {
                RollAndSetupWeapon(levelUpItem);
            }
            else
            {
                HideLevelUpItem(levelUpItem);
            }
        }

        private void RollAndSetupTalent(LevelUpItem levelUpItem)
        {
            var talentData = RollForTalentAndExcludeForNextRolls();
            levelUpItem.LevelUpCategoryText.SetText("Talent".Localize());
            SetLevelUpItem_Talent(talentData, levelUpItem);
        }

        /// <summary>
        /// Any evolve roll sets _currentSelectionHasEvolve and shows the evolve UI for the current
        /// screen.
        /// </summary>
        private void RollAndSetupEvolve(LevelUpItem levelUpItem)
        {
            var evolutionData = RollForEvolveAndExcludeForNextRolls();
            _currentSelectionHasEvolve = true;
            _levelUpEvolveUI.Show();
            levelUpItem.LevelUpCategoryText.SetText("Weapon".Localize());
            SetLevelUpItem_Evolve(evolutionData, levelUpItem);
        }

        /// <summary>
        /// Clears earlier click listeners, because LevelUpItem objects are reused between rolls.
        /// </summary>
        private void SetLevelUpItem_Talent(TalentData talentData, LevelUpItem levelUpItem)
        {
            levelUpItem.GetComponent<Button>().onClick.RemoveAllListeners();
            var hasTalent = TalentsManager.Services.HasTalent(talentData.TalentName);
            levelUpItem.SetLevelUpItem(talentData, talentData.TalentIcon, talentData.TalentName,
                talentData.ShortDescription,
                talentData.GetLevelUpStatUpgradeTextInfo(), hasTalent, 0);
        }

        private void SetLevelUpItem_Evolve(EvolutionData evolveData, LevelUpItem levelUpItem)
        {
            levelUpItem.GetComponent<Button>().onClick.RemoveAllListeners();
            var hasWeaponEvolveCombo = evolveData.CanUpgrade();
            levelUpItem.SetLevelUpItem(evolveData, evolveData.EvolveIcon, evolveData.EvolutionName,
                evolveData.ShortDescription, evolveData.EvolveText, hasWeaponEvolveCombo, 1);
        }

        private void RollAndSetupWeapon(LevelUpItem levelUpItem)
        {
            var weaponData = RollForWeaponAndExcludeForNextRolls();
            levelUpItem.LevelUpCategoryText.SetText("Weapon".Localize());
            SetLevelUpItem_Weapon(weaponData, levelUpItem);
        }

        private void SetLevelUpItem_Weapon(WeaponData weaponData, LevelUpItem levelUpItem)
        {
            levelUpItem.GetComponent<Button>().onClick.RemoveAllListeners();
            var hasWeaponEquipped = WeaponManager.Services.HasWeaponEquipped(weaponData);
            // Shows the bonus of the next level: a weapon at level 3 shows Level4BonusText, and
            // level 0 shows an empty list. Levels outside 0 to 9 throw, but this branch only
            // handles levels below 10.
            if (weaponData.Level < 10)
            {
                levelUpItem.SetLevelUpItem(weaponData,
                    weaponData.WeaponIcon,
                    weaponData.WeaponName,
                    weaponData.InGameDescriptionText,
                    weaponData.Level switch
                    {
                        0 => new List<LevelUpItemStatUpgradeTextInfo>(),
                        1 => weaponData.Level2BonusText,
                        2 => weaponData.Level3BonusText,
                        3 => weaponData.Level4BonusText,
                        4 => weaponData.Level5BonusText,
                        5 => weaponData.Level6BonusText,
                        6 => weaponData.Level7BonusText,
                        7 => weaponData.Level8BonusText,
                        8 => weaponData.Level9BonusText,
                        9 => weaponData.Level10BonusText,
                        _ => throw new ArgumentOutOfRangeException()
                    }, hasWeaponEquipped, 0);
            }
            else if (weaponData.Level == 10 && !weaponData.IsEvolved)
            {
                // A crown weapon, level 10 and not yet evolved, is shown with its evolution bonus
                // text and evolution styling. A weapon matching neither branch keeps its earlier
                // contents, with only its click listeners cleared.
                levelUpItem.SetLevelUpItem(weaponData,
                    weaponData.WeaponIcon,
                    weaponData.WeaponName,
                    weaponData.InGameDescriptionText,
                    weaponData.EvolutionBonusText, hasWeaponEquipped, 1);
                levelUpItem.EvolutionText();
            }
        }

        private void HideLevelUpItem(LevelUpItem levelUpItem)
        {
            levelUpItem.Hide();
        }

        /// <summary>
        /// Checks in order: already banished or hidden, the run-wide and per-screen limits (skipped
        /// when isLiftBanishLimits is set), evolution or owned items, then the minimum remaining
        /// pool sizes (also skipped when limits are lifted). The first failing check supplies the
        /// message.
        /// </summary>
        private (bool canBanishItem, string errorMessage) CanBanishItem(ScriptableObject itemData)
        {
            if (_currentlyBanishedItems.Contains(itemData) || _hiddenBanishedItems.Contains(itemData))
            {
                return (false, "Item is already banished!");
            }

            if (!CurrentRunTransientData.Get().isLiftBanishLimits)
            {
                if (_currentlyBanishedItems.Count >= _maxBanishCount)
                {
                    return (false, "Banished items limit exceeded!");
                }

                if (_banishUsedThisLevelUpCount >= _maxBanishUsePerLevelUpCount)
                {
                    return (false, "You can only banish once per level up!");
                }
            }

            // Counts are taken from the pools after the shown items were rolled out. With 7
            // weapons left, banishing an unowned weapon leaves 6, which passes a minimum of 6;
            // with 6 left it drops to 5 and is refused.
            var availableWeaponRollCount = _weaponsInRollPool.Count;
            var availableTalentRollCount = _talentsInRollPool.Count;

            if (itemData is EvolutionData)
            {
                return (false, "You cannot banish an already equipped upgrade!");
            }

            if (itemData is WeaponData weaponData)
            {
                if (WeaponManager.Services.HasWeaponEquipped(weaponData))
                {
                    return (false, "You cannot banish an already equipped upgrade!");
                }

                availableWeaponRollCount--;
            }
            else if (itemData is TalentData talentData)
            {
                if (TalentsManager.Services.HasTalent(talentData.TalentName))
                {
                    return (false, "You cannot banish an already equipped upgrade!");
                }

                availableTalentRollCount--;
            }

            // Both minimums apply whatever the item's kind, so banishing a talent is also refused
            // when the weapon pool is below its threshold.
            if (!CurrentRunTransientData.Get().isLiftBanishLimits)
            {
                if (availableWeaponRollCount < _minWeaponsCountToBanishWeapons)
                {
                    return (false, "There are not enough talents and weapons left in the pool!");
                }

                if (availableTalentRollCount < _minTalentsCountToBanishTalents)
                {
                    return (false, "There are not enough talents and weapons left in the pool!");
                }
            }

            return (true, null);
        }

        private void LevelUpTalent(TalentData talentData)
        {
            TalentsManager.Services.AddOrUpgradeTalent(talentData);
            HideSelf();
            OnLevelUpItemSelected?.Invoke();
        }

        /// <summary>
        /// Equips the evolution, levels its weapon through LevelUpWeapon (which also hides the
        /// screen and raises the selection events), then registers the evolution with
        /// EvolutionManager.
        /// </summary>
        private void LevelUpEvolve(EvolutionData evolutionData)
        {
            evolutionData.EquipEvolve();
            LevelUpWeapon(evolutionData.WeaponData);
            EvolutionManager.Services.AddEvolution(evolutionData);
            HideSelf();
            OnLevelUpItemSelected?.Invoke();
        }

        private void LevelUpWeapon(WeaponData weaponData)
        {
            // Level up
            if (weaponData.Level < 10)
            {
                WeaponManager.Services.AddOrUpgradeWeapon(weaponData);
            }
            // Evolve
            else if (weaponData.Level == 10 && !weaponData.IsEvolved)
            {
                CurrentRunTransientData.Get().CrownsConsumed++;
                WeaponManager.Services.EvolveWeapon(weaponData);
            }

            HideSelf();
            GameplayManager.Services.WeaponSelectedOnLevelUp?.Invoke();
            OnLevelUpItemSelected?.Invoke();
        }

        /// <summary>
        /// Only records the banish and raises the event; the slot change and the BanishRemaining
        /// update are done by the caller and the animation callback.
        /// </summary>
        private void BanishItem(ScriptableObject itemData)
        {
            _currentlyBanishedItems.Add(itemData);
            _banishUsedThisLevelUpCount++;
            OnLevelUpItemBanished?.Invoke();
        }

        /// <summary>
        /// Returns the game to Playing, hides the canvas and resumes looping sounds, then stops the
        /// navigation coroutine, which is null when the screen was closed before Show started it.
        /// </summary>
        private void HideSelf()
        {
            GameplayManager.Services.SetGameState(GameplayManager.GameplayState.Playing);
            GameplayUIManager.Services.HideLevelUpCanvas();
            AudioManager.Services.UnpauseAllLoopingSfx();

            if (_handleItemSelectionRoutine != null)
            {
                StopCoroutine(_handleItemSelectionRoutine);
            }

            _handleItemSelectionRoutine = null;
        }

        #endregion

        /// <summary>
        /// Restores the normal items into the working list and activates them, turning off all
        /// evolve variants that earlier rolls had swapped in.
        /// </summary>
        public void RefreshLevelItemList()
        {
            _levelUpItemsList.Clear();

            foreach (var item in CacheLevelUpItemsList)
            {
                _levelUpItemsList.Add(item.GetComponent<LevelUpItem>());
            }

            foreach (var levelUpLevelUpItem in _evolveLevelUpItemList)
            {
                levelUpLevelUpItem.gameObject.SetActive(false);
            }

            foreach (var levelUpItem in _levelUpItemsList)
            {
                levelUpItem.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// True only when all three pools are empty.
        /// </summary>
        private bool IsNoItemsInRollPool()
        {
            return IsNoItemsInTalentRollPool() && IsNoItemsInWeaponRollPool() && IsNoItemsInEvolutionRollPool();
        }

        private bool IsNoItemsInTalentRollPool()
        {
            return _talentsInRollPool.Count == 0;
        }

        private bool IsNoItemsInEvolutionRollPool()
        {
            return _evolutionInRollPool.Count == 0;
        }

        private bool IsNoItemsInWeaponRollPool()
        {
            return _weaponsInRollPool.Count == 0;
        }

        /// <summary>
        /// isActiveAndEnabled is false for hidden slots, so this is true once every slot has been
        /// hidden.
        /// </summary>
        private bool IsAllLevelUpItemsDisabled()
        {
            return _levelUpItemsList.All(item => !item.isActiveAndEnabled);
        }

        #region Level Up Item List Selection

        /// <summary>
        /// An item not in the working list, or null, gives index -1 and is ignored by the overload
        /// below.
        /// </summary>
        public void SetLevelUpItemAsSelected(LevelUpItem levelUpItem)
        {
            SetLevelUpItemAsSelected(_levelUpItemsList.IndexOf(levelUpItem));
        }

        private void SetLevelUpItemAsSelected(int index)
        {
            // Out-of-range or null targets leave both the selection and the stored index
            // unchanged.
            if (index < 0 || index >= _levelUpItemsList.Count) return;

            var levelUpItemToEnable = _levelUpItemsList[index];
            if (levelUpItemToEnable == null) return;

            // Updates the EventSystem first and then the item's own selected state, keeping them
            // consistent with _currentSelectedLevelUpItem.
            InputManager.Instance.SetEventsystemCurrent(levelUpItemToEnable.gameObject);
            levelUpItemToEnable.MarkAsSelected();
            _currentSelectedLevelUpItem = index;
            OnLevelUpItemSelectionSwitched?.Invoke(levelUpItemToEnable, CanBanishItem(levelUpItemToEnable.ItemData).Item1);
        }

        #endregion

        #region Editor Only

        /// <summary>
        /// Fills in the animator from the same object when none is assigned in the inspector.
        /// </summary>
        private void OnValidate()
        {
            if (_animator == null) _animator = GetComponent<Animator>();
        }

        #endregion


        #region Coroutine

        /// <summary>
        /// Polls _currentInputDirection every frame. A new non-zero direction steps once to the
        /// next active item that way, skipping hidden ones, then repeats every
        /// _inputSelectionDelayDuration seconds while the direction is held. Releasing or reversing
        /// the stick ends the wait early. Reaching the end of the row stops movement without
        /// wrapping around.
        /// </summary>
        IEnumerator Co_HandleInputSelection()
        {
            var previousDirection = 0;

            while (true)
            {
                if (previousDirection != _currentInputDirection && _currentInputDirection != 0)
                {
                    previousDirection = _currentInputDirection;
                    do
                    {
                        // While the banish prompt is open, the held-direction loop only waits
                        // frame by frame, so it resumes if the direction is still held after the
                        // prompt closes.
                        if (_isConfirmingBanish)
                        {
                            yield return null;
                            continue;
                        }

                        // When no item is marked selected this is -1, so moving right starts the
                        // search at index 0 and moving left finds nothing.
                        var currentlySelectedItemIndex = _levelUpItemsList.FindIndex(item => item.Selected);
                        var targetIndex = -1;

                        if (_currentInputDirection == 1)
                        {
                            // Find next active item
                            for (var i = currentlySelectedItemIndex + 1; i < _levelUpItemsList.Count; i++)
                            {
                                if (_levelUpItemsList[i].isActiveAndEnabled)
                                {
                                    targetIndex = i;
                                    break;
                                }
                            }
                        }
                        else if (_currentInputDirection == -1)
                        {
                            // Find previous active item
                            for (var i = currentlySelectedItemIndex - 1; i >= 0; i--)
                            {
                                if (_levelUpItemsList[i].isActiveAndEnabled)
                                {
                                    targetIndex = i;
                                    break;
                                }
                            }
                        }

                        if (targetIndex != -1)
                        {
                            SetLevelUpItemAsSelected(targetIndex);

                            // Wait for hold delay or input direction change
                            for (var timer = 0f;
                                 timer < _inputSelectionDelayDuration && previousDirection == _currentInputDirection;
                                 timer += Time.unscaledDeltaTime)
                            {
                                yield return null;
                            }
                        }
                        else
                        {
                            // No valid target found, wait for next frame
                            yield return null;
                        }
                    } while (previousDirection == _currentInputDirection);
                }
                else
                {
                    // Tracking the released or unchanged direction here means pressing the same
                    // direction again after a release counts as a new press.
                    previousDirection = _currentInputDirection;
                    yield return null;
                }
            }
        }

        #endregion
    }
}
