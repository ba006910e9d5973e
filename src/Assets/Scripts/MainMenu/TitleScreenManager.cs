/*
 * Runs the main title menu. Each button is wired to a ScreensManager screen switch, unlock badges
 * and prompts are shown through MainMenuUnlockManager, and the explicit up/down navigation is
 * rebuilt around buttons that can be hidden. New Game and Exit each start a coroutine. It waits
 * 0.05 s, then either a fixed time or until the audio source stops, then opens character select or
 * quits. OnEnable subscribes the Submit and Cancel handlers unless a costume unlock prompt is
 * being shown. In that case MainMenuUnlockManager subscribes them after the prompt closes.
 * OnDisable undoes the listener and event setup made in OnEnable.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class TitleScreenManager : MonoBehaviour
{
    public ScreensManager scManager;
    public MainMenuUnlockManager unlockManager;
    public GameObject languagePanel;
    public Button newGame;
    public Button options;
    public Button exit;
    public Button shop;
    public Button credits;
    public Button achievement;
    public Button compendium;
    public Button tutorial;
    /// <summary>
    /// Set by SetCurrentMouse and clicked by MouseSelectOnTitle; it stays null until a button is
    /// set.
    /// </summary>
    Button currentButton;
    public CompendiumData compendiumData;
    public Animator autoSaveAnimator;
    
    /// <summary>
    /// Seconds waited after the first 0.05 s before opening character select in FixedDuration mode;
    /// with the default 2 the total is about 2.05 s.
    /// </summary>
    [SerializeField] private float _duration = 2f;
    /// <summary>
    /// Seconds waited after the first 0.05 s before quitting in FixedDuration mode.
    /// </summary>
    [SerializeField] private float _exitDelay = 1f;
    public bool hasOpenOnce;
    private CharacterControls CharacterControls => InputManager.Instance.PInput;
    /// <summary>
    /// Because it is static, the value outlives this instance; OnEnable resets it and the exit
    /// coroutine sets it.
    /// </summary>
    public static bool IsQuitting { get; private set; }
    
    /// <summary>
    /// FixedDuration waits _duration or _exitDelay; UntilSFXEnds checks _audioSource.isPlaying
    /// every frame until it turns false.
    /// </summary>
    public enum DelayType
    {
        FixedDuration,
        UntilSFXEnds
    }
    
    [SerializeField] private DelayType _delayType = DelayType.FixedDuration;
    /// <summary>
    /// Only read in UntilSFXEnds mode; if it is not playing when checked, the wait finishes at
    /// once.
    /// </summary>
    [SerializeField] private AudioSource _audioSource;

    private void OnEnable()
    {
        InputManager.Instance.OnControllerDeviceChanged += Instance_OnControllerDeviceChanged;
        IsQuitting = false;
        
        // The lambdas cannot be removed with RemoveListener, so OnDisable clears the events with
        // RemoveAllListeners instead.
        newGame.onClick.AddListener(() => OnNewGame());
        shop.onClick.AddListener(OnShopPressed);
        options.onClick.AddListener(OnOptionsPressed);
        exit.onClick.AddListener(() => OnExitConfirmed());
        credits.onClick.AddListener(OnCreditsPressed);
        achievement.onClick.AddListener(OnAchievementPressed);
        compendium.onClick.AddListener(OnCompendiumPressed);
        tutorial.onClick.AddListener(OnTutorialPressed);
        
        // A missing UtilityManager skips all unlock UI and goes straight to subscribing input and
        // selecting the default button.
        if (UtilityManager.Services)
        {
            if (UtilityManager.Services.unlocksToShow.Count > 0)
            {
                unlockManager.ShowShopNewIndicator();
            }
            
            if (UtilityManager.Services.unlocksTutorial.Count > 0)
            {
                unlockManager.ShowNewTutorialIndicator();
            }
            
            if (UtilityManager.Services.showUnlocksOnTitleScreen)
            {
                unlockManager.ShowUnlockPrompt();
            }
            // The else belongs only to this costume check, so when just the regular unlock prompt
            // is shown, input is still subscribed here as well.
            if (UtilityManager.Services.showCostumeUnlocksOnTitleScreen)
            {
                unlockManager.ShowCostumeUnlockPrompt();
            }
            else
            {
                SubscribeToInputEvents();
                SetGamepadDefaultSelected();
            }
        }
        else
        {
            SubscribeToInputEvents();
            SetGamepadDefaultSelected();
        }
        // Both checkers run on every enable. The compendium checker must run first, because each
        // one edits options.navigation and works from its current value.
        CompendiumScreenChecker();
        TutorialCostumeChecker();

        autoSaveAnimator.gameObject.SetActive(true);
        autoSaveAnimator.Play("Autosave loop");
        autoSaveAnimator.SetTrigger("Trigger");
    }
    
    void Start()
    {
        // WaitForSeconds in the coroutines uses scaled time, so with a time scale of zero they
        // would never finish.
        Time.timeScale = 1f;
        if (!hasOpenOnce)
        {
            hasOpenOnce = true;
        }
    }

    private void SelectLanguages_performed(InputAction.CallbackContext obj)
    {
        if (obj.performed)
        {
            scManager.ActivateScreen(ScreenID.LanguageSelectScreen);
        }
    }
    
    private void OnExitConfirmed()
    {
        StartCoroutine(Co_ExitAfterSFXEnds());
    }

    private void OpenShop_performed(InputAction.CallbackContext obj)
    {
        // Invoking onClick runs the same listeners as a real click, including OnShopPressed hiding
        // the shop badge.
        if (obj.performed)
        {
            shop.onClick?.Invoke();
        }
    }
    
    private void OpenAchievement_performed(InputAction.CallbackContext obj)
    {
        if (obj.performed)
        {
            achievement.onClick?.Invoke();
        }
    }

    private void Submit_performed(InputAction.CallbackContext obj)
    {
        
    }

    private void Cancel_performed(InputAction.CallbackContext obj)
    {
        
    }

    private void OnDisable()
    {
        // RemoveAllListeners clears every listener added with AddListener, including the lambdas,
        // but not listeners set in the Inspector.
        newGame.onClick.RemoveAllListeners();
        shop.onClick.RemoveAllListeners();
        options.onClick.RemoveAllListeners();
        credits.onClick.RemoveAllListeners();
        achievement.onClick.RemoveAllListeners();
        compendium.onClick.RemoveAllListeners();
        exit.onClick.RemoveAllListeners();
        tutorial.onClick.RemoveAllListeners();
        // Removing a handler that was never added does nothing, so this also holds when OnEnable
        // skipped subscribing because of the costume prompt.
        CharacterControls.UI.Submit.performed -= Submit_performed;
        CharacterControls.UI.Cancel.performed -= Cancel_performed;
        
        InputManager.Instance.OnControllerDeviceChanged -= Instance_OnControllerDeviceChanged;
    }

    public void MouseSelectOnTitle()
    {
        // Does nothing until SetCurrentMouse has stored a button.
        if (currentButton != null)
            currentButton.onClick.Invoke();
    }

    private void Instance_OnControllerDeviceChanged(ControlDevice curDevice)
    {
        // Switching devices reselects New Game, but only when a controller is now in use.
        SetGamepadDefaultSelected();
    }
    
    void OnNewGame()
    {
        // Keeps New Game from starting while an unlock prompt is still covering the menu.
        if (unlockManager.unlockPromptOpen)
        {
            return;
        }
        StartCoroutine(Co_LoadScreenAfterSFXEnds());
    }

    void OnShopPressed()
    {
        // The badge comes back on the next enable if unlocksToShow is still non-empty, since that
        // list is not changed here.
        unlockManager.shopNewItemIndicator.SetActive(false);
        scManager.ActivateScreen(ScreenID.ShopScreen);
    }
    
    void OnAchievementPressed()
    {
        scManager.ActivateScreen(ScreenID.Achievements);
    }

    void OnOptionsPressed()
    {
        scManager.ActivateScreen(ScreenID.OptionsScreen);
    }

    void OnCreditsPressed()
    {
        scManager.ActivateScreen(ScreenID.CreditsScreen);
    }
    
    void OnCompendiumPressed()
    {
        scManager.ActivateScreen(ScreenID.CompendiumScreen);
    }
    void OnTutorialPressed()
    {
        // As with the shop badge, it reappears on the next enable while unlocksTutorial still has
        // entries; TutorialScreenItem removes entries as they are selected.
        unlockManager.tutorialNewItemIndicator.SetActive(false);
        scManager.ActivateScreen(ScreenID.Tutorial);
    }
    
    IEnumerator Co_LoadScreenAfterSFXEnds()
    {
        yield return new WaitForSeconds(0.05f);

        if (_delayType == DelayType.FixedDuration)
        {
            yield return new WaitForSeconds(_duration);
        }
        else
        {
            // Wait for SFX to end
            yield return new WaitWhile(() => _audioSource.isPlaying);
        }

        scManager.ActivateScreen(ScreenID.CharacterSelect);
    }

    IEnumerator Co_ExitAfterSFXEnds()
    {
        yield return new WaitForSeconds(0.05f);
        // The flag is raised before the delay, so other code can see the game is quitting while
        // the exit sound plays.
        IsQuitting = true;
        
        if (_delayType == DelayType.FixedDuration)
        {
            yield return new WaitForSeconds(_exitDelay);
        }
        else
        {
            // Wait for SFX to end
            yield return new WaitWhile(() => _audioSource.isPlaying);
        }
        Debug.Log("Application quit");
        // Application.Quit has no effect inside the Unity editor, so the log line is the only
        // visible sign there.
        Application.Quit();
    }
    
    public void SetCurrentMouse(Button btn)
    {
        currentButton = btn;
    }

    public void SetGamepadDefaultSelected()
    {
        // Mouse users get no forced selection; only controller input makes New Game the current
        // EventSystem object.
        if (InputManager.Instance.UsingController == true)
        {
            InputManager.Instance.SetEventsystemCurrent(newGame.gameObject);
        }
    }

    void CompendiumScreenChecker()
    {
        // Initialize must run before IsUnlocked is read.
        compendiumData.Initialize();
        // Navigation is a struct, so each one is copied, edited and assigned back. When the
        // compendium is locked, Achievement's down link goes to Options and Options' up link goes
        // to Achievement, skipping the hidden button.
        if (!compendiumData.IsUnlocked)
        {
            compendium.gameObject.SetActive(false);
            Navigation nav1 = achievement.navigation;
            Navigation nav2 = options.navigation;
            nav1.selectOnDown = options;
            nav2.selectOnUp = achievement;
            achievement.navigation = nav1;
            options.navigation = nav2;
        }
        else
        {
            compendium.gameObject.SetActive(true);
            Navigation nav1 = achievement.navigation;
            Navigation nav2 = options.navigation;
            Navigation nav3 = compendium.navigation;
            // When unlocked, the chain becomes Achievement, Compendium, Options.
            nav1.selectOnDown = compendium;
            nav3.selectOnUp = achievement;
            nav3.selectOnDown = options;
            nav2.selectOnUp = compendium;
            achievement.navigation = nav1;
            compendium.navigation = nav3;
            options.navigation = nav2;
        }
    }

    /// <summary>
    /// The tutorial button is always shown and put between Options and Credits. Only Options' down
    /// link is replaced, so the up link set by CompendiumScreenChecker stays.
    /// </summary>
    void TutorialCostumeChecker()
    {
        tutorial.gameObject.SetActive(true);
        Navigation nav1 = options.navigation;
        Navigation nav2 = credits.navigation;
        Navigation nav3 = tutorial.navigation;
        nav3.selectOnUp = options;
        nav3.selectOnDown = credits;
        nav2.selectOnUp = tutorial;
        nav1.selectOnDown = tutorial;
        credits.navigation = nav2;
        options.navigation = nav1;
        tutorial.navigation = nav3;
    }
    
    /// <summary>
    /// Called from OnEnable and from MainMenuUnlockManager after a prompt closes; each call adds
    /// one more subscription.
    /// </summary>
    public void SubscribeToInputEvents()
    {
        CharacterControls.UI.Submit.performed += Submit_performed;
        CharacterControls.UI.Cancel.performed += Cancel_performed;
    }
}
