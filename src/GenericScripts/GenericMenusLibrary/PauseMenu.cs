/*
 * Drives the pause screen. Show fades the canvas group in with DOTween, then marks the menu
 * controllable and tells GameplayManager the pause animation finished; Hide, reached from cancel
 * input or ToGame, fades it out, deactivates the object and reports the unpause. Awake spawns
 * hidden copies of the stats and tutorial screens and wires their buttons. OnEnable and OnDisable
 * pair up input subscriptions and a shared listener that locks control when a sub-screen button is
 * pressed, and OnEnable also rewires gamepad navigation depending on whether the compendium is
 * unlocked. _isControllable gates cancel and device-change handling until the show fade completes.
 */
using System.Collections;
using DG.Tweening;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class PauseMenu : MonoBehaviour
{
    [SerializeField, Header("Local Dependencies")] private GameObject _defaultSelected;
    [SerializeField] private NightmareModeSettingsIconsDisplay _nightmareModeSettingsIconsDisplay;
    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private TMPro.TextMeshProUGUI _characterName;

    [Header("Local Dependencies - Optional")]
    [SerializeField] private Volume _postProcessVolume;
    [Header("Settings")]
    [SerializeField] private float _pauseTransitionDuration = .1f;
    [SerializeField] private float _postProcessTransitionDuration = .1f;

    [Header("Events")]
    [SerializeField] private UnityEvent _onShowStart;
    [SerializeField] private UnityEvent _onHideStart;

    private InputManager _inputManager;
    private InputAction _inputActionCancel;

    // We track the show and hide coroutines separately from the generic
    // GameplayManager IsPauseAnimating flag in case we interrupt one while it's
    // animating before the animation finishes.
    private bool _isDesireShowing;

    private bool _isControllable;

    private UnityAction _disableControlAction;

    public Button continues, exits, options, compendium, tutorial, stats;

    public CompendiumData compendiumData;
    public GameObject statsScreen, tutorialScreen;
    private GameObject statsScreenObj, tutorialScreenObj;

    Button currentButton;

    private void Awake()
    {
        _inputManager = InputManager.Instance;
        _inputActionCancel = _inputManager.PInput.UI.Cancel;

        // The copies are parented under the object named "Managers" rather than under this menu,
        // so deactivating the pause menu (as ShowStatsScreen does) does not also hide them. Find
        // fails if no active object has that name.
        var root = GameObject.Find("Managers").gameObject.transform;

        // Create Copies of Stats Screen & Tutorial Screen
        statsScreenObj = Instantiate(statsScreen, root);
        // The stats copy gets a reference back to this menu.
        statsScreenObj.GetComponent<StatsMenu>().pauseMenu = this;
        statsScreenObj.SetActive(false);
        stats.onClick.AddListener(ShowStatsScreen);

        tutorialScreenObj = Instantiate(tutorialScreen, root);
        tutorialScreenObj.SetActive(false);
        tutorial.onClick.AddListener(ShowTutorial);

        _nightmareModeSettingsIconsDisplay.Initialize();
        OverrideButtons();
    }

    void OnEnable()
    {
        _inputManager.OnControllerDeviceChanged += Instance_OnControllerDeviceChanged;
        _inputActionCancel.performed += Cancel_performed;

        // The lambda is created once and cached so the same delegate instance added here is the
        // one RemoveListener finds in OnDisable; a fresh lambda each time would never be removed
        // and would pile up.
        if (_disableControlAction == null)
        {
            _disableControlAction = () =>
            {
                SetIsControllable(false);
            };
        }

        options.onClick.AddListener(_disableControlAction);

        compendium.onClick.AddListener(_disableControlAction);

        tutorial.onClick.AddListener(_disableControlAction);

        stats.onClick.AddListener(_disableControlAction);

        // Runs on every enable, so the default button is reselected each time the menu reopens
        // with a controller.
        SetGamepadDefaultSelected();
        CompendiumScreenChecker();
    }

    public void SetCurrentButton(Button btn)
    {
        currentButton = btn;
    }

    /// <summary>
    /// Presses whatever button SetCurrentButton last stored, and does nothing if none has been
    /// stored yet.
    /// </summary>
    public void ClickButton()
    {
        if (currentButton != null)
        {
            currentButton.onClick.Invoke();
        }
    }

    public void ShowStatsScreen()
    {
        statsScreenObj.SetActive(true);
        // Deactivating this object runs OnDisable, so the cancel and device-change handlers stay
        // off until something re-enables the menu.
        gameObject.SetActive(false);
    }

    public void Show()
    {
        // Set before Co_Show starts, because FadePostProcessing reads it to choose a target weight
        // of 1.
        _isDesireShowing = true;

        _characterName.SetText(GameplayManager.Services._baseStatsData.CharacterName.Localize());

        gameObject.SetActive(true);
        // Stops a Co_Hide still waiting on its fade, so it cannot deactivate the menu after this
        // Show.
        StopAllCoroutines();

        StartCoroutine(Co_Show());

        _onShowStart?.Invoke();
    }

    private IEnumerator Co_Show()
    {
        GameplayManager.Services.IsPauseAnimating = true;

        FadePostProcessing();
        _canvasGroup.alpha = 0f;

        // SetUpdate(true) makes the tween ignore Time.timeScale, so the fade still plays when time
        // is scaled to zero.
        yield return _canvasGroup.DOFade(1f, _pauseTransitionDuration).SetUpdate(true).WaitForCompletion();

        _isControllable = true;

        GameplayManager.Services.OnPauseAnimationFinished();
    }

    void Cancel_performed(InputAction.CallbackContext obj)
    {
        // Cancel is ignored during the show fade and after a sub-screen button has locked control.
        if (!_isControllable) return;

        if (obj.performed)
        {
            ToGame();
        }
    }

    public void ToGame()
    {
        Hide();
    }

    public void ShowTutorial()
    {
        tutorialScreenObj.SetActive(true);
    }

    // Called by GameplayManager when leaving the game state to ensure that if
    // the game over sequence triggers before the pause menu finishes hiding,
    // that we force it to unpause and hide immediately instead of playing the
    // animation.
    public void ImmediateHideNoRaise()
    {
        // Unlike Hide, this skips _onHideStart, the sound, both fades and
        // OnUnpauseAnimationFinished, so the post-process weight stays where it was.
        _isDesireShowing = false;

        StopAllCoroutines();

        GameplayManager.Services.IsPauseAnimating = false;

        gameObject.SetActive(false);
    }

    public void Hide()
    {
        // Cleared first so repeated cancel presses during the fade cannot start another hide.
        _isControllable = false;
        _isDesireShowing = false;
        StopAllCoroutines();

        StartCoroutine(Co_Hide());
    }

    private IEnumerator Co_Hide()
    {
        _onHideStart?.Invoke();

        GameplayManager.Services.IsPauseAnimating = true;

        FadePostProcessing();
        AudioManager.Services.PlaySfx("Back", AudioManager.Services.UISoundEffectsList);

        _canvasGroup.alpha = 1f;

        yield return _canvasGroup.DOFade(0f, _pauseTransitionDuration).SetUpdate(true).WaitForCompletion();

        // Deactivation runs OnDisable before GameplayManager is told the unpause finished.
        gameObject.SetActive(false);

        GameplayManager.Services.OnUnpauseAnimationFinished();
    }

    private void FadePostProcessing()
    {
        if (_postProcessVolume == null) return;

        // The duration scales with the current weight: hiding from weight 1 with a 0.1 duration
        // takes 0.1 s, while showing from weight 0 gives 0 × 0.1 = 0, so the volume jumps straight
        // to 1.
        DOTween.To(() => _postProcessVolume.weight,
                w => { _postProcessVolume.weight = w; },
                _isDesireShowing ? 1f : 0f,
                _postProcessTransitionDuration * _postProcessVolume.weight)
            .SetUpdate(true);
    }

    public void OnResumeButtonClicked()
    {
        GameplayManager.Services.TogglePause();
    }

    public void OnQuitButtonClicked()
    {
        // Nightmare run data is cleared on both quit paths.
        CurrentRunNightmareModeData.Clear();

        // A normal run exits straight to the title screen; in endless mode the game is unpaused,
        // the music changes and the endless exit sequence runs.
        if (LevelManager.Services.EndlessMode == false)
        {
            AudioManager.Services.StopAllLoopingSfx();
            GameplayManager.Services.ExitToTitleScreen();
            return;
        }

        GameplayManager.Services.TogglePause();
        AudioManager.Services.ChangeBGM("Renfield - Victory", false);

        GameplayManager.Services.RunEndlessModeExitSequence();
    }

    private void Instance_OnControllerDeviceChanged(ControlDevice curDevice)
    {
        if (!_isControllable) return;

        SetGamepadDefaultSelected();
    }

    public void SetGamepadDefaultSelected()
    {
        // Selection is only forced with a controller; SetDefaultSelected below does it regardless
        // of device.
        if (_inputManager.UsingController)
            _inputManager.SetEventsystemCurrent(_defaultSelected);
    }

    public void SetDefaultSelected()
    {
        _inputManager.SetEventsystemCurrent(_defaultSelected);
    }

    void OnDisable()
    {
        // The null checks let OnDisable finish even when these references were never assigned.
        if (_inputManager != null)
            _inputManager.OnControllerDeviceChanged -= Instance_OnControllerDeviceChanged;

        if (_inputActionCancel != null)
            _inputActionCancel.performed -= Cancel_performed;

        options.onClick.RemoveListener(_disableControlAction);

        compendium.onClick.RemoveListener(_disableControlAction);

        tutorial.onClick.RemoveListener(_disableControlAction);

        stats.onClick.RemoveListener(_disableControlAction);
    }

    void CompendiumScreenChecker()
    {
        compendiumData.Initialize();

        // With the compendium locked, its button is hidden and options and tutorial link to each
        // other directly. When it is unlocked, only the compendium's own links are set here.
        if (compendiumData.IsUnlocked == false)
        {
            compendium.gameObject.SetActive(false);
            // Navigation is a struct, so each one is copied, edited and assigned back; editing the
            // copy alone would change nothing.
            Navigation optionsNav = options.navigation;
            Navigation tutorialNav = tutorial.navigation;
            optionsNav.selectOnDown = tutorial;
            tutorialNav.selectOnDown = exits;
            tutorialNav.selectOnUp = options;
            options.navigation = optionsNav;
            tutorial.navigation = tutorialNav;
        }
        else
        {
            compendium.gameObject.SetActive(true);
            Navigation compendiumNav = compendium.navigation;
            compendiumNav.selectOnDown = tutorial;
            compendiumNav.selectOnUp = options;
            compendium.navigation = compendiumNav;
        }

        // Both branches route up from exits to tutorial.
        Navigation exitsNav = exits.navigation;
        exitsNav.selectOnUp = tutorial;
        exits.navigation = exitsNav;
    }

    public void OverrideButtons()
    {
        Navigation continueNav = continues.navigation;
        // Down from continue goes to stats, whatever the inspector set.
        continueNav.selectOnDown = stats;
        continues.navigation = continueNav;
    }

    public void SetIsControllable(bool value)
    {
        // Set false by the shared listener when a sub-screen button is clicked, and true by
        // Co_Show once the fade ends.
        _isControllable = value;
    }
}
