/*
 * Keeps a TextMeshPro text translated. The text shown at Awake becomes the source key, which is
 * re-rendered when the component is enabled, whenever the language changes and when the key is
 * replaced. An optional suffix is appended after translation.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

[DisallowMultipleComponent]
public class LocalizedText : MonoBehaviour
{
    [Header("Local Dependencies")]
    [SerializeField]
    private TMP_Text _text;

    [Header("Settings")]
    [SerializeField, FormerlySerializedAs("appendExtras")]
    private string _appendExtras;

    /// <summary>
    /// The untranslated source. Rendering always starts from this, so switching languages never
    /// translates a translation.
    /// </summary>
    private string _currentText;

    private void Awake()
    {
        // Finds the TMP_Text on this object when none is assigned. The text shown at this moment
        // must be the English source, because it becomes the key.
        OnValidate();
        _currentText = _text.text;
    }

    private void OnEnable()
    {
        ChangeText(LocalizationProvider.CurrentLanguage);
        // Renders now, then listens for language changes. OnDisable stops listening, so a disabled
        // object updates only when it is enabled again.
        LocalizationProvider.onLanguageChangedEvent.AddListener(ChangeText);
    }

    private void OnDisable()
    {
        LocalizationProvider.onLanguageChangedEvent.RemoveListener(ChangeText);
    }

    public void ReplaceCurrentText(string newText) {
        _currentText = newText;
        ChangeText(LocalizationProvider.CurrentLanguage);

    }

    void ChangeText(SystemLanguage lang)
    {
        if (_text == null)
        {
            return;
        }
        var currentTextLocalized = LocalizationProvider.Get(_currentText);
        // Appended after the lookup, so the suffix is never part of the key.
        currentTextLocalized += _appendExtras;
        _text.SetText(currentTextLocalized);
    }

    private void OnValidate()
    {
        if (_text == null)
        {
            _text = GetComponent<TMP_Text>();
        }
    }
}
