/*
 * Builds the language selection list each time the panel is enabled, with one button per supported
 * language whose click imports that language's localization data through LocalizationLoader. The
 * buttons are chained for vertical keyboard or gamepad navigation, and the first is selected.
 * Hovering records a button so that SelectLanguage can click it, and Cancel or ToOption raises
 * onExit and returns to the options screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using CalveDex.Managers;
using UnityEngine.Events;


public class LanguagePanel : MonoBehaviour
{
    private CharacterControls CharacterControls => InputManager.Instance.PInput;
    public ScreensManager screensManager;
    /// <summary>
    /// Buttons from the last enable, which are destroyed and replaced on every enable.
    /// </summary>
    List<GameObject> items = new List<GameObject>();
    public GameObject languageButtonPrefab;
    public Transform buttonsContent;
    public LocalizationAssetBindings bindings;
    
    [SerializeField]
    [Header("Events")]
    private UnityEvent onExit;
    private void OnEnable()
    {
        // Fixed set and order of offered languages. English comes first, so it becomes items[0]
        // and is the first button selected.
        List<SystemLanguage> supportedLanguages = new List<SystemLanguage>
        {
            SystemLanguage.English,
            SystemLanguage.French,
            SystemLanguage.German,
            SystemLanguage.Spanish,
            SystemLanguage.Portuguese,
            SystemLanguage.ChineseSimplified,
            SystemLanguage.Korean
        };
        
        for(int i = 0; i < items.Count; i++)
        {
            // Destroy is deferred to the end of the frame, so the old buttons remain under
            // buttonsContent until then.
            Destroy(items[i]);
        }
        items.Clear();

        items = new List<GameObject>();

        foreach (SystemLanguage supportedLang in supportedLanguages)
        {
            GameObject newGO = Instantiate(languageButtonPrefab, buttonsContent);
            newGO.SetActive(true);
            LanguageSelectionButton button = newGO.GetComponent<LanguageSelectionButton>();

            // ChineseSimplified gets a spaced label; every other language shows its enum name.
            if (supportedLang == SystemLanguage.ChineseSimplified)
                {
                    button.InitializeButton("Chinese Simplified");
                }
                else
                {
                    button.InitializeButton(supportedLang.ToString());
                }

            // Per-iteration copy captured by the click callback, so each button imports its own
            // language.
            SystemLanguage lang = supportedLang;

            button.SetButtonBehavior(() =>
            {
                LocalizationLoader.ImportLocalizationData(bindings, lang, this);
            });
            
            button.onHover.AddListener(SetCurrentMouse);
            items.Add(newGO);
        }

        SetNavigation();
        // Indexing items[0] relies on a non-empty list, which the fixed seven-language list
        // provides.
        EventSystem.current.SetSelectedGameObject(items[0]);
        CharacterControls.UI.Cancel.performed += Cancel_performed;
    }
    
    /// <summary>
    /// Only the hover listeners are removed here. The buttons stay until the next enable destroys
    /// them.
    /// </summary>
    private void OnDisable()
    {
        CharacterControls.UI.Cancel.performed -= Cancel_performed;
        foreach(GameObject item in items)
        {
            item.GetComponent<LanguageSelectionButton>().onHover.RemoveListener(SetCurrentMouse);
        }    
    }

    Button currentButton = null;
    /// <summary>
    /// Clicks the button last reported by hover, and does nothing before any hover.
    /// </summary>
    public void SelectLanguage()
    {
        if(currentButton != null)
        {
            currentButton.onClick.Invoke();
        }
    }

    public void SetCurrentMouse(Button btn)
    {
        currentButton = btn;
    }

    private void Cancel_performed(InputAction.CallbackContext obj)
    {
		if (!obj.performed)
				return;
		
		ToOption();
    }

    /// <summary>
    /// Plays the back sound, raises onExit, then switches to the options screen only when a
    /// ScreensManager is assigned.
    /// </summary>
    public void ToOption()
    {

        AudioManager.Services.PlaySfx("Back", AudioManager.Services.UISoundEffectsList);

        onExit?.Invoke();

        if (screensManager != null)
        {
            screensManager.ActivateScreen(ScreenID.OptionsScreen);
        }
    }

    /// <summary>
    /// Gives each button explicit up and down links to its neighbours. The first button has no up
    /// link and the last has no down link, so navigation stops at the ends instead of wrapping.
    /// </summary>
    private void SetNavigation()
    {
        for (int i = 0; i < items.Count; i++)
        {
            var newNavigation = new UnityEngine.UI.Navigation();
            newNavigation.mode = UnityEngine.UI.Navigation.Mode.Explicit;

            if(i > 0)
            {
                var up = items[i - 1].GetComponent<LanguageSelectionButton>();
                newNavigation.selectOnUp = up.btn;
            }

            if(i < items.Count - 1)
            {
                var down = items[i + 1].GetComponent<LanguageSelectionButton>();
                newNavigation.selectOnDown = down.btn;
            }

            items[i].GetComponent<LanguageSelectionButton>().btn.navigation = newNavigation;
        }

        InputManager.Instance.SetEventsystemCurrent(items[0]);
    }
}
