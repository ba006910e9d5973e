/*
 * Runs the character-select screen. On enable it rebuilds one tile per unlocked character, links
 * the tiles into a wrap-around explicit navigation chain, subscribes to UI input actions and
 * focuses the first tile. Choosing a tile calls HandleCharacterSelected, which stores the choice
 * in GameplayManager, moves currentIndex and refreshes the details panel and costume. currentIndex
 * indexes both characterItems and the unlocked list. SwitchCostume and SetCostume recompute that
 * list with the same filter and order, so the indices line up. OnDisable removes every input
 * subscription made in OnEnable.
 */
using CalveDex.Managers;
using MoreLinq;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.Events;

public class CharacterSelectManager : MonoBehaviour
{
    /// <summary>
    /// Fired only when the chosen index actually changes, not when the same tile is chosen again.
    /// </summary>
    [SerializeField] [Header("Events")] private UnityEvent _onCharacterSelectedChanged = null;

    public ScreensManager scManager;
    public GameObject characterPrefab;
    public Transform characterContainer;
    public CharacterDetailsPanel characterDetailsPanel;
    public ScrollRectAutoScroll scrollRectAutoScroll;
    public CharacterSelectArrows characterSelectArrows = null;
    
    /// <summary>
    /// All character definitions, deduplicated and sorted by numeric CharacterID once in Awake. The
    /// unlocked subset is filtered from this list each time it is needed.
    /// </summary>
    private List<CharacterData> characters;
    /// <summary>
    /// Tiles for the current enable cycle. Entry i matches entry i of the unlocked list.
    /// </summary>
    private List<GameObject> characterItems = new List<GameObject>();

    private int currentIndex;

    [SerializeField] private Animator navigationAnimator;
    [SerializeField] private Animator leftArrowAnimator;
    [SerializeField] private Animator rightArrowAnimator;

    [SerializeField] private GameObject costumeButton;

    /// <summary>
    /// Resolved on every access through InputManager.Instance rather than cached.
    /// </summary>
    private CharacterControls CharacterControls => InputManager.Instance.PInput;

    private void Awake()
    {
        // Distinct uses default equality, so a definition that appears twice gets a single tile.
        characters = CharacterDataContainer.AllData.Distinct().OrderBy(c => (int)c.CharacterID).ToList();
    }

    private void OnEnable()
    {
        // Every subscription here is removed in OnDisable. Without that, handlers would keep
        // firing while the screen is hidden and would stack up on each re-enable.
        InputManager.Instance.OnControllerDeviceChanged += Instance_OnControllerDeviceChanged;
        
        CharacterControls.UI.Move.performed += Move_performed;
        CharacterControls.UI.Submit.performed += Submit_performed;
        CharacterControls.UI.Cancel.performed += Cancel_performed;
        CharacterControls.UI.OpenNightmareMode.performed += OpenCostumeMode;

        // Reset before the tiles are built, because SetCostume below reads currentIndex.
        currentIndex = 0;
        scrollRectAutoScroll.ResetScroll();

        // Destroys the tiles from the previous cycle so that characters unlocked since then
        // appear. The list is cleared at once, even though Destroy takes effect later.
        foreach (GameObject cb in characterItems)
        {
            Destroy(cb);
        }

        characterItems.Clear();
        // Only unlocked characters are kept, in the sorted order of characters.
        var charactersToShow = characters.Where(c => GameplayManager.playerStats.GetCharacterUnlockState(c.CharacterID)).ToList();
        for (int i = 0; i < charactersToShow.Count; i++)
        {
            var characterItem = Instantiate(characterPrefab, characterContainer);
            var characterBtn = characterItem.GetComponent<CharacterPanelItem>();
            // Copies i into a per-iteration local so each click closure captures its own index
            // instead of the shared loop variable.
            int cData = i;
            characterBtn.InitPanel(charactersToShow[i]);
            characterBtn.SetButtonBehavior(() => { HandleCharacterSelected(charactersToShow[cData], cData); });
            characterItems.Add(characterItem);
        }

        // Assumes at least one unlocked character, since it indexes the unlocked list at
        // currentIndex, which is 0 here.
        SetCostume();

        // Builds explicit navigation: each tile's left points to the previous tile and its right
        // to the next. With 3 tiles, tile 0 gets right=1, tile 1 gets left=0 and right=2, and tile
        // 2 gets left=1. The two open ends are wrapped afterwards by GetEndButtonCases.
        for (int i = 0; i < characterItems.Count; ++i)
        {
            Navigation nav = new Navigation() { mode = Navigation.Mode.Explicit };
            if (i > 0)
            {
                var characterPanel = characterItems[i - 1].GetComponent<CharacterPanelItem>();
                nav.selectOnLeft = characterPanel.btn;
            }

            if (i < characterItems.Count - 1)
            {
                var characterPanel = characterItems[i + 1].GetComponent<CharacterPanelItem>();
                nav.selectOnRight = characterPanel.btn;
            }

            characterItems[i].GetComponent<CharacterPanelItem>().btn.navigation = nav;
        }

        // Must run after the loop above, because it reads and extends the navigation just
        // assigned.
        GetEndButtonCases();

        if (characterItems.Count > 1)
        {
            characterSelectArrows.Show();
        }
        else
        {
            characterSelectArrows.Hide();
        }

        // Clamps the index to the last tile. After the reset to 0 above, it stays 0 whenever at
        // least one tile exists.
        currentIndex = Mathf.Min(currentIndex, charactersToShow.Count - 1);
        
        InputManager.Instance.SetEventsystemCurrent(characterItems[currentIndex]);
    }

    private void Move_performed(InputAction.CallbackContext obj)
    {
        if (obj.performed)
        {
            var dir = obj.ReadValue<Vector2>();
            // Restores focus only when nothing is selected and the input is mostly horizontal,
            // meaning |x| > 0.7. So (0.8, 0.1) qualifies but (0.5, 0.9) does not. Ordinary moves
            // between tiles are left to the explicit navigation.
            if (EventSystem.current.currentSelectedGameObject == null &&
                Mathf.Abs(dir.x) > 0.7f)
            {
                InputManager.Instance.SetEventsystemCurrent(characterItems[currentIndex]);
            }
        }
    }
    
    /// <summary>
    /// Runs every frame: the navigation animator and arrows follow the tile count, and the costume
    /// button follows CostumeChecker.
    /// </summary>
    private void Update()
    {
        if (characterItems.Count > 1)
        {
            navigationAnimator.SetTrigger("Normal");
            characterSelectArrows.Show();
        }
        else
        {
            navigationAnimator.SetTrigger("Disabled");
            characterSelectArrows.Hide();
        }

        if (CostumeChecker() == true)
        {
            costumeButton.gameObject.SetActive(true);
        }
        else
        {
            costumeButton.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Returns true when any costume after index 0 of GameplayManager.CurrentCharacterData is
    /// bought and not unlocked by default. Index 0 is skipped as the base look. A list with 0 or 1
    /// entries yields false. For example, [base, bought default, bought] returns true at i=2.
    /// </summary>
    private bool CostumeChecker()
    {
        bool clothesUnlocked = false;
        for (int i = 1; i < GameplayManager.CurrentCharacterData.CharacterCostume.Count; i++)
        {
            if (GameplayManager.CurrentCharacterData.CharacterCostume[i].IsBought 
                && !GameplayManager.CurrentCharacterData.CharacterCostume[i].unlockedByDefault)
            {
                clothesUnlocked = true;
                break;
            }
            else
            {
                clothesUnlocked = false;
            }
        }
        return clothesUnlocked;
    }
    /// <summary>
    /// Goes to level select whichever element has focus, using the character already stored by
    /// HandleCharacterSelected.
    /// </summary>
    private void Submit_performed(InputAction.CallbackContext obj)
    {
        if (obj.performed)
        {
            AudioManager.Services.PlaySfx("Confirm", AudioManager.Services.UISoundEffectsList);
            scManager.ActivateScreen(ScreenID.LevelSelect);
        }
    }

    private void Cancel_performed(InputAction.CallbackContext obj)
    {
        if (obj.performed)
        {
            AudioManager.Services.PlaySfx("Back", AudioManager.Services.UISoundEffectsList);
            scManager.ActivateScreen(ScreenID.TitleScreen);
        }
    }

    /// <summary>
    /// Mirrors OnEnable, so each handler is attached only while the screen is active.
    /// </summary>
    private void OnDisable()
    {
        CharacterControls.UI.Move.performed -= Move_performed;
        CharacterControls.UI.Submit.performed -= Submit_performed;
        CharacterControls.UI.Cancel.performed -= Cancel_performed;

        CharacterControls.UI.OpenNightmareMode.performed -= OpenCostumeMode;

        InputManager.Instance.OnControllerDeviceChanged -= Instance_OnControllerDeviceChanged;
    }

    private void Instance_OnControllerDeviceChanged(ControlDevice curDevice)
    {
        SetGamepadDefaultSelected();
    }

    /// <summary>
    /// Moves focus back to the current tile only when a controller is in use, leaving mouse
    /// selection as it is.
    /// </summary>
    public void SetGamepadDefaultSelected()
    {
        if (InputManager.Instance.UsingController)
        {
            InputManager.Instance.SetEventsystemCurrent(characterItems[currentIndex]);
        }
    }

    /// <summary>
    /// Focuses the current tile, sends it a Left move event and scrolls the view left. targetIndex
    /// wraps around: at index 0 with 5 tiles it is 4, otherwise currentIndex - 1. It is used only
    /// to check that the target tile has a CharacterPanelItem.
    /// </summary>
    public void OnLeftArrowClicked()
    {
        InputManager.Instance.SetEventsystemCurrent(characterItems[currentIndex]);

        int tempIndex = currentIndex;
        if (currentIndex == 0)
        {
            tempIndex = characterItems.Count;
        }

        int targetIndex = tempIndex - 1;
        if (characterItems[targetIndex].TryGetComponent<CharacterPanelItem>(out CharacterPanelItem cpi))
        {
            AxisEventData eventData = new AxisEventData(EventSystem.current);
            eventData.moveDir = MoveDirection.Left;
            eventData.selectedObject = characterItems[currentIndex];
            ExecuteEvents.Execute(eventData.selectedObject, eventData, ExecuteEvents.moveHandler);
            scrollRectAutoScroll.ForceInputScroll(Vector2.left);
        }
    }

    /// <summary>
    /// Mirror of OnLeftArrowClicked for the Right direction. At the last index targetIndex wraps to
    /// 0: with 5 tiles at index 4, tempIndex becomes -1 and targetIndex becomes 0.
    /// </summary>
    public void OnRightArrowClicked()
    {
        InputManager.Instance.SetEventsystemCurrent(characterItems[currentIndex]);

        int tempIndex = currentIndex;
        if (currentIndex >= characterItems.Count - 1)
        {
            tempIndex = -1;
        }

        int targetIndex = tempIndex + 1;
        if (characterItems[targetIndex].TryGetComponent<CharacterPanelItem>(out CharacterPanelItem cpi))
        {
            AxisEventData eventData = new AxisEventData(EventSystem.current);
            eventData.moveDir = MoveDirection.Right;
            eventData.selectedObject = characterItems[currentIndex];
            ExecuteEvents.Execute(eventData.selectedObject, eventData, ExecuteEvents.moveHandler);
            scrollRectAutoScroll.ForceInputScroll(Vector2.right);
        }
    }

    /// <summary>
    /// Stores the choice globally first, so CostumeChecker in Update reads the new character.
    /// </summary>
    public void HandleCharacterSelected(CharacterData charData, int index)
    {
        GameplayManager.CurrentCharacterData = charData;
        GameplayManager.CurrentCharacter = charData.CharacterID;

        // Iterates over a ToList copy so entries can be removed from PartnerDatas during the loop.
        // Any partner entry for the character just picked is dropped.
        foreach (PartnerData pd in CurrentRunPartnerData.Get().PartnerDatas.ToList())
        {
            if (charData == pd.PlayableCharacterData)
            {
                CurrentRunPartnerData.Get().PartnerDatas.Remove(pd);
            }
        }

        // intended to prevent repeated spam of selecting the same character incrementing numbers
        if (currentIndex != index)
        {
            _onCharacterSelectedChanged?.Invoke();
        }
        
        // Arrow feedback: a lower new index pulses the left arrow, and anything else pulses the
        // right one, including the same index. So 3 → 1 triggers left, while 1 → 3 or 2 → 2
        // triggers right.
        int tgtIndex = currentIndex;
        currentIndex = index;

        if (currentIndex < tgtIndex)
        {
            leftArrowAnimator.SetTrigger("Pressed");
        }
        else
        {
            rightArrowAnimator.SetTrigger("Pressed");
        }

        VoiceOverManager.Services.PlayCharacterSelectVoice();
        SetCostume();
    }

    /// <summary>
    /// Button counterpart of Submit_performed that also plays the voice line and refreshes the
    /// costume.
    /// </summary>
    public void EnterCharacter()
    {
        AudioManager.Services.PlaySfx("Confirm", AudioManager.Services.UISoundEffectsList);
        scManager.ActivateScreen(ScreenID.LevelSelect);
        VoiceOverManager.Services.PlayCharacterSelectVoice();
        SetCostume();
    }

    /// <summary>
    /// Button counterpart of Cancel_performed.
    /// </summary>
    public void ExitCharacterSelect()
    {
        AudioManager.Services.PlaySfx("Back", AudioManager.Services.UISoundEffectsList);
        scManager.ActivateScreen(ScreenID.TitleScreen);
    }

    private void OpenCostumeMode(InputAction.CallbackContext ctx)
    {
        if (!ctx.performed) return;
        SwitchCostume();
    }

    /// <summary>
    /// Advances the current character's costumeIndex to the next available look, wrapping to 0.
    /// costumeCounter starts at 1 and adds one per bought entry, so it exceeds 1 once any costume
    /// is bought. The do-while steps at least once, skips entries that are neither bought nor
    /// unlocked by default, and always stops at 0. With 4 costumes, only index 2 bought and none
    /// unlocked by default, starting at 0 it skips 1 and stops at 2. The next call skips 3 and
    /// wraps to 0.
    /// </summary>
    public void SwitchCostume()
    {
        List<CharacterData> charactersToShow = characters.Where(c => GameplayManager.playerStats.GetCharacterUnlockState(c.CharacterID)).ToList();
        var costumeCounter = 1;

        for (int i = 0; i < charactersToShow[currentIndex].CharacterCostume.Count; i++)
        {
            if (charactersToShow[currentIndex].CharacterCostume[i].IsBought == true)
            {
                costumeCounter++;
            }
        }
        if (charactersToShow[currentIndex].CharacterCostume.Count > 0 && costumeCounter > 1)
        {
            do
            if (charactersToShow[currentIndex].costumeIndex < charactersToShow[currentIndex].CharacterCostume.Count - 1)
            {
                charactersToShow[currentIndex].costumeIndex += 1;
            }
            else
            {
                charactersToShow[currentIndex].costumeIndex = 0;
            }
            while (charactersToShow[currentIndex].costumeIndex != 0
                && !charactersToShow[currentIndex].CharacterCostume[charactersToShow[currentIndex].costumeIndex].IsBought
                && !charactersToShow[currentIndex].CharacterCostume[charactersToShow[currentIndex].costumeIndex].unlockedByDefault);
        }
        else
        {
            // With no bought costume, the character falls back to the base look.
            charactersToShow[currentIndex].costumeIndex = 0;
        }

        SetCostume();
    }

    /// <summary>
    /// Shows the name-with-skin field for a nonzero costume index and the plain name field
    /// otherwise. It then refreshes the details panel and the current tile from the freshly
    /// filtered unlocked list.
    /// </summary>
    public void SetCostume()
    {
        List<CharacterData> charactersToShow = characters.Where(c => GameplayManager.playerStats.GetCharacterUnlockState(c.CharacterID)).ToList();

        if (charactersToShow[currentIndex].costumeIndex > 0)
        {
            characterDetailsPanel.nameWithSkinField.gameObject.SetActive(true);
            characterDetailsPanel.nameField.gameObject.SetActive(false);
        }
        else
        {
            characterDetailsPanel.nameWithSkinField.gameObject.SetActive(false);
            characterDetailsPanel.nameField.gameObject.SetActive(true);
        }

        characterDetailsPanel.UpdateCharacterPanel(charactersToShow[currentIndex]);
        characterItems[currentIndex].GetComponent<CharacterPanelItem>()
                .SetCostume(characterDetailsPanel.nameWithSkinField, charactersToShow[currentIndex]);
    }

    /// <summary>
    /// Wraps the chain: the first tile's left goes to the last tile and the last tile's right goes
    /// to the first. With one tile, both point to that tile itself. Navigation is a struct, so each
    /// value is copied, edited and written back to btn.navigation.
    /// </summary>
    public void GetEndButtonCases()
    {
        Navigation leftArrow = characterItems[0].GetComponent<CharacterPanelItem>().btn.navigation;
        leftArrow.selectOnLeft = characterItems[characterItems.Count - 1].GetComponent<CharacterPanelItem>().btn;
        characterItems[0].GetComponent<CharacterPanelItem>().btn.navigation = leftArrow;

        Navigation rightArrow = characterItems[characterItems.Count - 1].GetComponent<CharacterPanelItem>().btn.navigation;
        rightArrow.selectOnRight = characterItems[0].GetComponent<CharacterPanelItem>().btn;
        characterItems[characterItems.Count - 1].GetComponent<CharacterPanelItem>().btn.navigation = rightArrow;
    }
}
