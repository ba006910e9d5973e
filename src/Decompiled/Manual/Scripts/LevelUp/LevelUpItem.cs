/*
 * One selectable card on the level-up choice screen. SetLevelUpItem fills it with a localized name
 * and description, an icon, a new-item tag, freshly instantiated stat rows and a crown cost, then
 * shows it. Selection comes from the EventSystem's select and pointer-down events and is reported
 * to LevelUpManager. While the card is selected, vertical UI move input scrolls its ScrollRect.
 * The Animator drives the selected, banished and invalid-banish states, and the banish callback
 * given to Initialize fires once per banish.
 */
using System;
using System.Collections.Generic;
using CalveDex.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelUpItem : MonoBehaviour, ISelectHandler, IEventSystemHandler, IDeselectHandler,
    IPointerDownHandler
{
    /// <summary>
    /// Hashed once so the animator calls avoid string lookups each time.
    /// </summary>
    private static readonly int ANIMATOR_NORMAL = Animator.StringToHash("Normal");
    private static readonly int ANIMATOR_SELECTED = Animator.StringToHash("Selected");
    private static readonly int ANIMATOR_BANISHED = Animator.StringToHash("Banished");
    private static readonly int ANIMATOR_INVALID = Animator.StringToHash("Invalid");
    
    /// <summary>
    /// Tracks the rows created for the current item so the next SetLevelUpItem can destroy them
    /// before adding new ones.
    /// </summary>
    private readonly HashSet<LevelUpItemStatUpgradeText> _statUpgradeTexts = new HashSet<LevelUpItemStatUpgradeText>();
    
    [Header("Asset Dependencies")]
    [SerializeField]
    private LevelUpItemStatUpgradeText LevelUpItemStatUpgradeTextPrefab;
    [Header("Local Dependencies")]
    [SerializeField]
    private LevelUpType _levelUpType;
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private LevelUpItemIllegalBanishPopup _illegalBanishPopup;
    [SerializeField]
    private Image Icon;
    [SerializeField]
    private TextMeshProUGUI ItemName;
    [SerializeField]
    private TextMeshProUGUI ItemDescription;
    [SerializeField]
    private TextMeshProUGUI NewText;
    [SerializeField]
    private TMP_FontAsset BlueNewText;
    [SerializeField]
    private TMP_FontAsset RedNewText;
    [SerializeField]
    private TMP_FontAsset WhiteNewText;
    [SerializeField]
    private LevelUpItemCrownIndicator CrownsIndicator;
    [SerializeField]
    private RectTransform StatUpgradesParentTransform;
    [SerializeField]
    private ScrollRect ScrollRect;
    public TextMeshProUGUI LevelUpCategoryText;
    private Action _onBanishedAnimationFinished;
    /// <summary>
    /// True from the banish trigger until the finish call, which guards against double triggers and
    /// double callbacks.
    /// </summary>
    private bool _isBanishing = false;

    public bool Selected { get; private set; }
    public LevelUpType LevelUpType => _levelUpType;
    public ScriptableObject ItemData { get; private set; }

    /// <summary>
    /// Read through InputManager.Instance on every access, so no input reference is cached here.
    /// </summary>
    private CharacterControls Controls => InputManager.Instance.PInput;

    private void OnDisable()
    {
        // A hidden card stops reacting to scroll input and comes back unselected.
        Selected = false;
    }

    private void Update()
    {
        if (!Selected)
        {
            return;
        }
        
        float scrollDir = Controls.UI.Move.ReadValue<Vector2>().y;

        // Any nonzero vertical input sets the velocity, while zero input leaves it alone so the
        // scroll coasts on. Up input moves the content with Vector2.down and down input with
        // Vector2.up, both at LevelUpManager's ScrollSpeed.
        if (Mathf.Abs(scrollDir) > float.Epsilon)
        {
            if (scrollDir > 0)
            {
                ScrollRect.velocity = Vector2.down * LevelUpManager.Services.ScrollSpeed;
            }
            else
            {
                ScrollRect.velocity = Vector2.up * LevelUpManager.Services.ScrollSpeed;
            }
        }
    }

    public void Initialize(Action onBanishedAnimationFinished)
    {
        _onBanishedAnimationFinished = onBanishedAnimationFinished;
    }

    public void SetLevelUpItem(ScriptableObject item, Sprite sprite, string itemName, string itemDescription,
        IReadOnlyList<LevelUpItemStatUpgradeTextInfo> statUpgradesDescription, bool hasItem, int crownsCost)
    {
        ItemData = item;
        gameObject.SetActive(true);
        Icon.sprite = sprite;
        ItemName.text = itemName.Localize();
        ItemDescription.text = itemDescription.Localize();
        NewText.gameObject.SetActive(!hasItem);
        
        // Stat rows are rebuilt from statUpgradesDescription, so an empty list leaves the card
        // with no rows.
        SetStatUpgradesTexts(statUpgradesDescription, item);
        SetNewItemIndicator(hasItem);
        SetCrownsIndicator(crownsCost);
        
        Show();
    }

    private void SetStatUpgradesTexts(IReadOnlyList<LevelUpItemStatUpgradeTextInfo> statUpgradesDescription, ScriptableObject item)
    {
        DestroyAllStatUpgradesTexts();

        foreach (LevelUpItemStatUpgradeTextInfo statUpgradeInfo in statUpgradesDescription)
        {
            LevelUpItemStatUpgradeText statUpgradeText =
                Instantiate(LevelUpItemStatUpgradeTextPrefab, StatUpgradesParentTransform);
            statUpgradeText.InitializeItem(item);
            statUpgradeText.Initialize(statUpgradeInfo);
            _statUpgradeTexts.Add(statUpgradeText);
        }
    }

    private void SetNewItemIndicator(bool hasItem)
    {
        // An owned item gets the white font at alpha 0.18 and a hidden tag. A new item gets the
        // blue font at alpha 0.13 and a visible tag.
        if (hasItem)
        {
            Color newColor = new Color(0f, 0f, 0f, 0.18f);
            NewText.font = WhiteNewText;
            NewText.color = newColor;
            NewText.gameObject.SetActive(false);
        }
        else
        {
            Color newColor = new Color(0f, 0f, 0f, 0.13f);
            NewText.font = BlueNewText;
            NewText.color = newColor;
            NewText.gameObject.SetActive(true);
        }
    }

    private void SetCrownsIndicator(int crownsCost)
    {
        // A cost of zero or less hides the indicator. Otherwise it shows the cost beside the run's
        // current consumable crowns.
        if (crownsCost > 0)
        {
            CrownsIndicator.Show(crownsCost, CurrentRunTransientData.Get().CurrentConsumableCrowns);
        }
        else
        {
            CrownsIndicator.Hide();
        }
    }

    public void EvolutionText()
    {
        // Switches the tag to the red font at alpha 0.11 without changing whether the tag is
        // visible.
        Color newColor = new Color(0f, 0f, 0f, 0.11f);
        NewText.font = RedNewText;
        NewText.color = newColor;
    }

    public void PlaySelectedAnimation()
    {
        _animator.SetTrigger(ANIMATOR_SELECTED);
    }

    public void SetVisualsToNormal()
    {
        _animator.Play(ANIMATOR_NORMAL);
    }
    
    public void PlayBanishedAnimation()
    {
        // Ignored while a banish is in progress, so repeated requests fire the trigger only once.
        if (!_isBanishing)
        {
            _isBanishing = true;
            _animator.SetTrigger(ANIMATOR_BANISHED);
        }
    }

    public void OnBanishedAnimationFinished()
    {
        // Acts only after PlayBanishedAnimation and clears the flag first, so the callback runs
        // once per banish.
        if (_isBanishing)
        {
            _isBanishing = false;
            _onBanishedAnimationFinished?.Invoke();
        }
    }

    public void PlayIllegalBanishAnimation(string errorMessage)
    {
        _animator.SetTrigger(ANIMATOR_INVALID);
        _illegalBanishPopup.Show(errorMessage);
    }

    public void OnIllegalBanishAnimationFinished()
    {
        // Returns the animator to the state that matches the current selection.
        _animator.SetTrigger(Selected ? ANIMATOR_SELECTED : ANIMATOR_NORMAL);
    }

    private void DestroyAllStatUpgradesTexts()
    {
        foreach (LevelUpItemStatUpgradeText statUpgradeText in _statUpgradeTexts)
        {
            Destroy(statUpgradeText.gameObject);
        }
        
        _statUpgradeTexts.Clear();
    }
    
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void MarkAsSelected()
    {
        // Sets the flag without notifying LevelUpManager, unlike OnSelect and OnPointerDown.
        Selected = true;
    }

    public void OnSelect(BaseEventData eventData)
    {
        // Returns without marking the card when the EventSystem reports that a selection change is
        // already in progress.
        if (EventSystem.current.alreadySelecting) return;
        
        Selected = true;
        LevelUpManager.Services.SetLevelUpItemAsSelected(this);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        Selected = false;
        // Requires a Selectable on this GameObject. Calling its pointer-exit with null drops any
        // hover highlight left on the deselected card.
        Selectable selectable = GetComponent<Selectable>();
        selectable.OnPointerExit(null);
    }

    private void OnValidate()
    {
        // Fills in references left unassigned in the editor, taken from this object or its
        // children.
        if (_illegalBanishPopup == null)
        {
            _illegalBanishPopup = GetComponentInChildren<LevelUpItemIllegalBanishPopup>();
        }

        if (_animator == null)
        {
            _animator = GetComponent<Animator>();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A pointer press selects the card directly, without the EventSystem check used in
        // OnSelect.
        Selected = true;
        LevelUpManager.Services.SetLevelUpItemAsSelected(this);
    }
}
