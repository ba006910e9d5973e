/*
 * Creates the persistent localization object at startup and imports the language tables. A
 * runtime-initialize hook loads the bindings asset from Resources and adds this component to a new
 * GameObject. Adding the component runs Awake, which sets the static instance, before the import
 * runs. The saved language wins over the system language.
 */
using UnityEngine;

[DefaultExecutionOrder(-9999)]
public class LocalizationAPI : MonoBehaviour
{
    public LocalizationAssetBindings localizationAssetBindings;

    private static LocalizationAPI instance;

    [RuntimeInitializeOnLoadMethod]
    static void OnGameLoaded()
    {
        LocalizationAssetBindings lab = Resources.Load<LocalizationAssetBindings>("LocalizationBindings");
        var gameObject = new GameObject();
        // AddComponent runs Awake immediately, so instance is set before ImportLocalizationData
        // receives it.
        var localizationAPI = gameObject.AddComponent<LocalizationAPI>();
        localizationAPI.localizationAssetBindings = lab;

        SystemLanguage language = GetStartingSystemLanguage();
        LocalizationLoader.ImportLocalizationData(lab, language, instance);
        Debug.LogError($"Initialized locale");
    }

    static SystemLanguage GetStartingSystemLanguage()
    {
        var savedLanguage = PersistentSettingsData.Get().systemLanguage;
        // Any saved value other than -1 is used as is; -1 falls back to the OS language.
        if (savedLanguage != (SystemLanguage)(-1))
        {
            return savedLanguage;
        }

        return Application.systemLanguage;
    }

    public void Awake()
    {
        // A second instance destroys its own GameObject, so only the first survives scene loads.
        if (instance)
        {
            Destroy(gameObject);
            return;
        }
        
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        
    }
}
