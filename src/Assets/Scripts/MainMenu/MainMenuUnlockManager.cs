/*
 * Shows the title-screen unlock and costume-unlock prompts, and the count badges on the shop and
 * tutorial buttons, using flags and lists from UtilityManager.Services. While a prompt is open,
 * EventSystem navigation is switched off. The Submit input action, the prompt button or the shop
 * button closes it through CorOnSubmit. That coroutine waits 0.2 s, hides both prompts and
 * reselects the gamepad default. It then waits one more frame before restoring navigation and
 * subscribing TitleScreenManager's input handlers again.
 */
using System.Collections;
using CalveDex;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class MainMenuUnlockManager : MonoBehaviour
{
    public TitleScreenManager titleScreenManager;
    public GameObject unlockPromptObject;
    public GameObject unlockCostumePromptObject;
    public GameObject shopNewItemIndicator;
    public GameObject tutorialNewItemIndicator;
    public TextMeshProUGUI indicatorText;
    public TextMeshProUGUI tutorialIndicatorText;

    public Button promptButton;
    public Button shopButton;

    /// <summary>
    /// TitleScreenManager.OnNewGame reads this and ignores New Game while a prompt is open.
    /// </summary>
    public bool unlockPromptOpen;

    private CharacterControls CharacterControls => InputManager.Instance.PInput;

    private void OnEnable()
    {
        CharacterControls.UI.Submit.performed += Submit_performed;
        promptButton.onClick.AddListener(ClosePrompt);
        shopButton.onClick.AddListener(ClosePrompt);
    }

    private void OnDisable()
    {
        CharacterControls.UI.Submit.performed -= Submit_performed;
        promptButton.onClick.RemoveListener(ClosePrompt);
        shopButton.onClick.RemoveListener(ClosePrompt);
    }

    public void ShowUnlockPrompt()
    {
        // Turning navigation events off keeps gamepad or keyboard movement from shifting the
        // selection to menu buttons behind the prompt.
        EventSystem.current.sendNavigationEvents = false;
        unlockPromptObject.SetActive(true);
        unlockPromptOpen = true;
        // Clearing the flag means TitleScreenManager.OnEnable will not reopen this prompt the next
        // time the title screen is enabled.
        UtilityManager.Services.showUnlocksOnTitleScreen = false;
    }

    public void ShowCostumeUnlockPrompt()
    {
        EventSystem.current.sendNavigationEvents = false;
        unlockCostumePromptObject.SetActive(true);
        unlockPromptOpen = true;
        UtilityManager.Services.showCostumeUnlocksOnTitleScreen = false;
    }

    public void ShowShopNewIndicator()
    {
        // The badge shows the number of pending entries, for example "3" when unlocksToShow holds
        // three items.
        indicatorText.text = UtilityManager.Services.unlocksToShow.Count.ToString();
        shopNewItemIndicator.SetActive(true);
    }

    public void ShowNewTutorialIndicator()
    {
        tutorialIndicatorText.text = UtilityManager.Services.unlocksTutorial.Count.ToString();
        tutorialNewItemIndicator.SetActive(true);
    }

    private void Submit_performed(InputAction.CallbackContext obj)
    {
        ClosePrompt();
    }

    public void ClosePrompt()
    {
        // Submit fires on every press, even when no prompt is open, so this guard keeps the close
        // coroutine from running and re-subscribing title input at other times.
        if (!unlockPromptOpen)
        {
            return;
        }
        StartCoroutine(CorOnSubmit());
    }
    
    IEnumerator CorOnSubmit()
    {
        yield return new WaitForSeconds(0.2f);
        unlockPromptObject.SetActive(false);
        unlockCostumePromptObject.SetActive(false);
        unlockPromptOpen = false;
        // The default selection is set while navigation is still off; navigation events are
        // switched back on only after the following yield.
        titleScreenManager.SetGamepadDefaultSelected();
        yield return null;
        EventSystem.current.sendNavigationEvents = true;
        titleScreenManager.SubscribeToInputEvents();
    }
}
