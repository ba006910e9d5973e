/*
 * Maps each ScreenID to a screen object by its position in the array, and shows one screen at a
 * time by first deactivating every screen.
 */
using System.Collections.Generic;
using UnityEngine;

public enum ScreenID
{
    LOADINGSCREEN = 0,
    EXTRASSCREEN,
    CROSSWORDSCREEN,
    TitleScreen,
    CharacterSelect,
    LevelSelect,
    ShopScreen,
    Achievements,
    OptionsScreen,
    CreditsScreen,
    CompendiumScreen,
    Tutorial,
    LanguageSelectScreen,
    NightmareModeScreen,
    PartnerScreen
}

public class ScreensManager : MonoBehaviour
{   
    [UnityEngine.Serialization.FormerlySerializedAs("screens")] [SerializeField] private GameObject[] _screens;
    
    private Dictionary<ScreenID, GameObject> _screensDict = new Dictionary<ScreenID, GameObject>();

    private void OnEnable()
    {
        for (int i = 0; i < _screens.Length; i++)
        {
            // The cast relies on _screens being ordered like the enum, so element 0 is
            // LOADINGSCREEN and element 1 is EXTRASSCREEN. Re-enabling overwrites the entries
            // instead of adding duplicates.
            _screensDict[(ScreenID)i] = _screens[i];
        }
    }

    public void ActivateScreen(ScreenID id)
    {
        DisableAllScreens();
        // An ID with no matching array element is missing from the dictionary, and the indexer
        // then throws KeyNotFoundException.
        _screensDict[id].SetActive(true);
    }

    public void DisableAllScreens()
    {
        for (int i = 0; i < _screens.Length; i++)
        {
            _screens[i].SetActive(false);
        }
    }
    
}
