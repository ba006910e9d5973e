/*
 * Localizes a splash text whose English content contains line breaks. Awake builds a lookup key by
 * trimming outer newlines and turning each inner newline into two spaces. For other languages,
 * double spaces in the translation turn back into newlines, and appendExtras is then added. The
 * text refreshes on each language change while the component is enabled.
 */
using TMPro;
using UnityEngine;

[DisallowMultipleComponent]
public class SplashScreenAutosaveText : MonoBehaviour
{
    [SerializeField]
    [Header("Local Dependencies")]
    TMP_Text _text;

    string _originalText;
    string _sanitizedText;

    public string appendExtras;

    void Awake()
    {
        _originalText = _text.text;
        _sanitizedText = _originalText.Trim('\n');
        _sanitizedText = _sanitizedText.Replace("\n", "  ");
        ChangeText(LocalizationProvider.CurrentLanguage);
    }

    private void OnEnable()
    {
        LocalizationProvider.onLanguageChangedEvent.AddListener(ChangeText);
    }

    private void OnDisable()
    {
        LocalizationProvider.onLanguageChangedEvent.RemoveListener(ChangeText);
    }

    void ChangeText(SystemLanguage lang)
    {
        if (_text == null)
        {
            return;
        }

        var localizedText = GetLocalizedText();

        // Example: "A\nB\n" gives the key "A  B", and a translation "X  Y" becomes "X\nY". Double
        // spaces in the English text also become newlines.
        localizedText = localizedText.Replace("  ", "\n");
        // appendExtras is added to freshly fetched text each time, so repeated language changes do
        // not stack it.
        localizedText += appendExtras;

        _text.SetText(localizedText);
    }

    string GetLocalizedText()
    {
        if (LocalizationProvider.CurrentLanguage == SystemLanguage.English)
        {
            return _originalText;
        }

        return LocalizationProvider.Get(_sanitizedText);
    }


    #region EDITOR HELPERS
    void OnValidate()
    {
        if (_text == null)
            _text = GetComponent<TMP_Text>();
    }
    #endregion
}
