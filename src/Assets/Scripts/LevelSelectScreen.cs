/*
 * Drives a level-select screen that steps a wrapping index through the levels the player owns. On
 * enable it resets to the first level, fills the level panels with owned levels (non-endless
 * first), and subscribes UI input and arrow buttons. A coroutine turns a held stick direction into
 * repeated steps. Each step refreshes animators, the description panel and the visibility of the
 * nightmare and partner buttons. Submit starts the selected level's scene if it is unlocked,
 * cancel returns to character select, and two actions open the nightmare or partner screens or,
 * when locked, their unlock prompts; OnDisable undoes the subscriptions so the next enable starts
 * over.
 */
using System;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

public class LevelSelectScreen : MonoBehaviour
{
    [SerializeField]
    private Button _nightmareModeButton;
    [SerializeField]
    private Button _partnerSystemButton;
    [SerializeField]
    private NightmareModeUnlockConditionPrompt _nightmareModeUnlockConditionPrompt;
    [SerializeField]
    private PartnerSystemUnlockConditionPrompt _partnerSystemUnlockConditionPrompt;

    /// <summary>
    /// Read on each access, so OnEnable subscribes and OnDisable unsubscribes on whatever controls
    /// object InputManager holds at that moment.
    /// </summary>
    private CharacterControls CharacterControls => InputManager.Instance.PInput;

    /// <summary>
    /// Owned levels in panel order; an index here matches _currentLevelIndex and the same entry of
    /// _selectedLevelPanels, since panels are filled in this order.
    /// </summary>
    private readonly List<LevelData> _currentOwnedLevels = new List<LevelData>();
    
    private void OnEnable()
    {
        _currentLevelIndex = 0;
        _isLoadingScene = false;
        _nightmareModeButton.gameObject.SetActive(true);
        _partnerSystemButton.gameObject.SetActive(true);
        // Lambdas can't be removed one by one, which is why OnDisable clears all listeners on both
        // arrows.
        leftArrow.onClick.AddListener(() => NavigateLevel(-1));
        rightArrow.onClick.AddListener(() => NavigateLevel(1));
        levelAnim.SetInteger("levelSelected", 0);
        SetupNightmareMode();
        SetupPartnerSystem();
        // Shows the first entry of the unsorted container before the owned list is built; later
        // steps show entries from the owned list.
        UpdateCurrentLevel(LevelDataContainer.AllData[0]);
        InputManager.Instance.OnControllerDeviceChanged += Instance_OnControllerDeviceChanged;
        CharacterControls.UI.Move.performed += Move_performed;
        CharacterControls.UI.Move.canceled += Move_canceled;
        CharacterControls.UI.Submit.performed += Submit_performed;
        CharacterControls.UI.Cancel.performed += Cancel_performed;
        CharacterControls.UI.OpenNightmareMode.performed += OpenNightmareMode_performed;
        CharacterControls.UI.OpenPartnerScreen.performed += OpenPartnerScreen_performed;

        // Relies on _currentOwnedLevels being empty here, which OnDisable ensures by clearing it.
        UpdateSelectedLevelPanels();
        EventSystem.current.SetSelectedGameObject(null);
        
        // The null check keeps a repeated enable from starting a second loop; OnDisable stops the
        // routine and nulls it.
        if(_handleInputSelectionRoutine == null)
            _handleInputSelectionRoutine = StartCoroutine(Co_HandleInputSelection());
    }

    private void SetupNightmareMode()
    {
        _nightmareModeUnlockConditionPrompt.HideImmediate();
        _nightmareModeButton.interactable = NightmareModeData.Get().IsUnlocked;
    }
    
    private void SetupPartnerSystem()
    {
        _partnerSystemUnlockConditionPrompt.HideImmediate();
        _partnerSystemButton.interactable = PartnerSystemData.Get().IsUnlocked;
    }

    private void Move_performed(InputAction.CallbackContext obj)
    {
        if (!obj.performed)
            return;
        
        // Once a level has been entered, further stick movement is ignored.
        if (_hasPressed)
            return;
        
        var inputDirection = obj.ReadValue<Vector2>();
        // Only a mostly horizontal push counts, and only while nothing holds EventSystem
        // selection; for example (0.5, 0.8) gives direction 0, so the coroutine stops stepping.
        if (EventSystem.current.currentSelectedGameObject == null && Mathf.Abs(inputDirection.x) > 0.7f)
        {
            _currentInputDirection = inputDirection.x > 0 ? 1 : -1;
        }
        else
        {
            _currentInputDirection = 0;
        }
    }

    private void Move_canceled(InputAction.CallbackContext obj)
    {
        _currentInputDirection = 0;
    }

    private void Submit_performed(InputAction.CallbackContext ctx)
    {
        if (!ctx.performed)
            return;

        EnterLevelSelect();
    }

    public void EnterLevelSelect()
    {
        // An open prompt consumes the submit: it is closed and no level starts.
        if (_nightmareModeUnlockConditionPrompt.IsShowing)
        {
            _nightmareModeUnlockConditionPrompt.Hide();
            return;
        }

        if (_partnerSystemUnlockConditionPrompt.IsShowing)
        {
            _partnerSystemUnlockConditionPrompt.Hide();
            return;
        }

        var selectedLevel = _selectedLevelPanels[_currentLevelIndex].LevelData;
        // Both the persisted unlock and the level's own lock flag must allow it; otherwise the
        // press does nothing.
        if (GameplayManager.GetPlayerPersistenceStats().GetStageUnlockStage(selectedLevel.LevelId) 
            && !selectedLevel.ForceLevelLocked)
        {
            _hasPressed = true;
            StartRun(selectedLevel);
        }
    }

    public void ExitLevelSelect()
    {
        if (_isLoadingScene)
            return;

        if (_nightmareModeUnlockConditionPrompt.IsShowing)
        {
            _nightmareModeUnlockConditionPrompt.Hide();
            return;
        }

        if (_partnerSystemUnlockConditionPrompt.IsShowing)
        {
            _partnerSystemUnlockConditionPrompt.Hide();
            return;
        }
        
        scManager.ActivateScreen(ScreenID.CharacterSelect);
        AudioManager.Services.PlaySfx( "Back", AudioManager.Services.UISoundEffectsList);
    }

    private void StartRun(LevelData selectedLevelData)
    {
        if (_isLoadingScene)
            return;

        // Earlier run state is reset before the new scene loads; nightmare-mode run data is
        // cleared only for endless levels, so other levels keep it.
        CurrentRunTransientData.ClearRunTransientData();
        CurrentRunRareBug.Clear();
        if (selectedLevelData.IsEndless)
        {
            CurrentRunNightmareModeData.Clear();
        }
        SceneManager.LoadSceneAsync(selectedLevelData.LevelScene.ScenePath, LoadSceneMode.Single);
        AudioManager.Services.PlaySfx("NewGame", AudioManager.Services.UISoundEffectsList);
        // Set after the load request; the entry points check it so input during the async load
        // does nothing.
        _isLoadingScene = true;
    }

    private void Cancel_performed(InputAction.CallbackContext obj)
    {
        if (_isLoadingScene)
            return;
        
        if(!obj.performed)
            return;
        
        ExitLevelSelect();
    }

    private void OpenNightmareMode_performed(InputAction.CallbackContext ctx)
    {
        if (!ctx.performed)
            return;
        
        OpenNightmareMode();
    }

    public void OpenNightmareMode()
    {
        if (_isLoadingScene)
            return;

        if (NightmareModeData.Get().IsUnlocked)
        {
            if (_nightmareModeButton.gameObject.activeSelf)
                scManager.ActivateScreen(ScreenID.NightmareModeScreen);
        }
        else
        {
            // Only one prompt shows at a time: the other is closed before this one opens.
            if (_partnerSystemUnlockConditionPrompt.IsShowing)
            {
                _partnerSystemUnlockConditionPrompt.Hide();
            }
            _nightmareModeUnlockConditionPrompt.Show(NightmareModeData.Get().UnlockConditionDescription, NightmareModeData.Get().UnlockConditions);
        }
    }

    public void OpenPartnerMode()
    {
        if (_isLoadingScene)
            return;

        if (PartnerSystemData.Get().IsUnlocked)
        {
            if (_nightmareModeButton.gameObject.activeSelf)
                scManager.ActivateScreen(ScreenID.PartnerScreen);
        }
        else
        {
            if (_nightmareModeUnlockConditionPrompt.IsShowing)
            {
                _nightmareModeUnlockConditionPrompt.Hide();
            }
            _partnerSystemUnlockConditionPrompt.Show();
        }
    }

    private void OpenPartnerScreen_performed(InputAction.CallbackContext ctx)
    {
        if (!ctx.performed)
            return;
        
        OpenPartnerMode();
    }

    private void UpdateSelectedLevelPanels()
    {
        // OrderBy is stable and false sorts before true, so non-endless levels come first in
        // container order; for example [Endless, A, B] becomes [A, B, Endless].
        var sortedData = LevelDataContainer.AllData.OrderBy(w => w.IsEndless).ToList();
        foreach (var data in sortedData)
        {
            // The panel index is the number of owned levels so far, so an unowned level hides the
            // next free panel, and a later owned level can take that same panel and reactivate it.
            var panel = _selectedLevelPanels[_currentOwnedLevels.Count];
            if (data.IsBought)
            {
                _currentOwnedLevels.Add(data);
                panel.gameObject.SetActive(true);
                panel.Initialize(data, false);
            }
            else
            {
                panel.gameObject.SetActive(false);
            }
        }
        pageButtonsController.EnablePageAnimations(_currentOwnedLevels.Count);
    }


    public ScreensManager scManager;
    public LevelSelectDescriptionPanel descriptionPanel;
    [SerializeField] private List<SelectedLevelPanel> _selectedLevelPanels;
    public UnityEngine.UI.Button leftArrow;
    public UnityEngine.UI.Button rightArrow;

    public CharacterSelectArrows selectArrows;
    [SerializeField] private Animator navigationAnimator;
    [SerializeField] private PageButtonsController pageButtonsController;

    int _currentLevelIndex;
    bool _isLoadingScene;
    bool _hasPressed;

    public Animator levelAnim;
    public Animator pageAnim;
    
    private static readonly int ANIMATOR_PRESSED = Animator.StringToHash("Pressed");

    private void Update()
    {
        // Runs every frame; arrows and the navigation animation are active only with more than one
        // owned level.
        if (_currentOwnedLevels.Count > 1)
        {
            navigationAnimator.SetTrigger("Normal");
            selectArrows.Show();
        }
        else
        {
            navigationAnimator.SetTrigger("Disabled");
            selectArrows.Hide();
        }
    }

    private void OnDisable()
    {
        leftArrow.onClick.RemoveAllListeners();
        rightArrow.onClick.RemoveAllListeners();
        CharacterControls.UI.Move.performed -= Move_performed;
        CharacterControls.UI.Move.canceled -= Move_canceled;
        CharacterControls.UI.Submit.performed -= Submit_performed;
        CharacterControls.UI.Cancel.performed -= Cancel_performed;
        CharacterControls.UI.OpenNightmareMode.performed -= OpenNightmareMode_performed;
        CharacterControls.UI.OpenPartnerScreen.performed -= OpenPartnerScreen_performed;
        // Needed because UpdateSelectedLevelPanels appends to this list and picks panels by its
        // count on the next enable.
        _currentOwnedLevels.Clear();
        InputManager.Instance.OnControllerDeviceChanged -= Instance_OnControllerDeviceChanged;

        if (_handleInputSelectionRoutine != null)
            StopCoroutine(_handleInputSelectionRoutine);
        _handleInputSelectionRoutine = null;
    }
    void NavigateLevel(int offset = 1)
    {
        if (_currentOwnedLevels.Count > 1)
            AudioManager.Services.PlaySfx("OnHover", AudioManager.Services.UISoundEffectsList);
        
        var previousIndex = _currentLevelIndex;
        // Adding Count before the modulo keeps the result non-negative when stepping back; with 3
        // owned levels, index 0 and offset -1 give (0 - 1 + 3) % 3 = 2.
        _currentLevelIndex = (_currentLevelIndex + offset + _currentOwnedLevels.Count) % _currentOwnedLevels.Count;
        levelAnim.SetInteger("levelSelected", _currentLevelIndex);
        UpdateCurrentLevel(_currentOwnedLevels[_currentLevelIndex]);
        pageAnim.SetInteger("Index", _currentLevelIndex);
        
        // Endless levels hide the nightmare and partner buttons; OpenNightmareMode checks this
        // visibility before opening its screen.
        if (_currentOwnedLevels[_currentLevelIndex].IsEndless)
        {
            _nightmareModeButton.gameObject.SetActive(false);
            _partnerSystemButton.gameObject.SetActive(false);
        }
        else
        {
            _nightmareModeButton.gameObject.SetActive(true);
            _partnerSystemButton.gameObject.SetActive(true);
        }

        // The arrow to animate is picked by comparing indices, not by offset, so a wrap from last
        // to first plays the left arrow.
        if (_currentLevelIndex < previousIndex)
        {
            leftArrow.GetComponent<Animator>().SetTrigger(ANIMATOR_PRESSED);
        }
        else
        {
            rightArrow.GetComponent<Animator>().SetTrigger(ANIMATOR_PRESSED);
        }
    }

    void UpdateCurrentLevel(LevelData levelData)
    {
        // The stored value is in seconds; it is labelled as the longest run for the endless level
        // and as the fastest run for the others.
        TimeSpan t = TimeSpan.FromSeconds(GameplayManager.GetPlayerPersistenceStats().GetLevelClearedTime(levelData.LevelId));
                
        int hours = (int)t.TotalMinutes;
        int seconds = t.Seconds;
        int ms = t.Milliseconds;
                
        string timeText = $"{hours:D2}:{seconds:D2}:{ms:D3}";
        string outputTimeText = "";
        if (levelData.LevelId == LevelId.ENDLESS)
        {
            outputTimeText = "Longest Run Time:".Localize() + $"{timeText}";
        }
        else
        {
            outputTimeText = "Fastest Run Time:".Localize() + $"{timeText}";
        }
        descriptionPanel.UpdatePanel(levelData.LevelName, levelData.LevelDescription, levelData.IsEndless, outputTimeText);
    }

    private void OnValidate()
    {
        // Runs in the editor; fills the list from child components only when it is unset or empty,
        // so a list ordered by hand is kept.
        if (_selectedLevelPanels == null || _selectedLevelPanels.Count == 0)
        {
            _selectedLevelPanels = GetComponentsInChildren<SelectedLevelPanel>().ToList();
        }
    }
    
    private void Instance_OnControllerDeviceChanged(ControlDevice curDevice)
    {
        SetGamepadDefaultSelected();
    }
    
    public void SetGamepadDefaultSelected()
    {
        // Clearing selection lets Move_performed's "nothing selected" check pass, so the stick
        // drives level navigation.
        if (InputManager.Instance.UsingController)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    /// <summary>
    /// Seconds of unscaled time between repeated steps while a direction is held.
    /// </summary>
    private const float INPUT_SELECTION_DELAY_DURATION = 0.35f;
    
    /// <summary>
    /// -1, 0 or 1, written by the move callbacks and read by the coroutine.
    /// </summary>
    private int _currentInputDirection;
    
    private Coroutine _handleInputSelectionRoutine;
    
    // This is done to prevent button spam being available
    private IEnumerator Co_HandleInputSelection()
    {
        // Direction at the previous check; a step fires only when the direction changes to a
        // non-zero value.
        int previousDirection = 0;

        while (true)
        {
            if (previousDirection != _currentInputDirection && _currentInputDirection != 0)
            {
                previousDirection = _currentInputDirection;
                
                // Holding right steps at once, waits up to 0.35 s, then steps again; releasing or
                // reversing changes _currentInputDirection, which ends the wait early and leaves
                // this loop.
                do
                {
                    if (_currentInputDirection != 0)
                    {
                        NavigateLevel(_currentInputDirection);
                        
                        // Unscaled time keeps repeats working even when Time.timeScale is zero.
                        for (var timer = 0f; timer < INPUT_SELECTION_DELAY_DURATION && previousDirection == _currentInputDirection; timer += Time.unscaledDeltaTime)
                        {
                            yield return null;
                        }
                    }
                    else
                    {
                        yield return null;
                    }

                } while (previousDirection == _currentInputDirection);

            }
            else
            {
                // Recording zero here lets a later press in the same direction count as a new
                // change.
                previousDirection = _currentInputDirection;
                yield return null;
            }
        }
    }
}
