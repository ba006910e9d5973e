/*
 * Holds the active language and its translation table. A lookup sanitizes the text, then returns
 * the translation, or the sanitized input when no translation exists. SetToLanguageConfiguration
 * swaps the table, saves the language into settings and notifies listeners such as LocalizedText.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LocalizationProvider
{
    private static SystemLanguage currentLanguage = SystemLanguage.Unknown;
    /// <summary>
    /// While this is null, lookups return the sanitized input unchanged.
    /// </summary>
    private static Dictionary<string, string> currentLocalizationTable;
    public static LanguageUpdatedEvent onLanguageChangedEvent = new LanguageUpdatedEvent();
    public static SystemLanguage CurrentLanguage { get { return currentLanguage; } }

    public static string Get(string text)
    {
        return GetLocalizationFor(text);
    }

    // Automatically strips excess characters from the input string
    public static string SanitizeText(string text)
    {
        // Spaces are trimmed before line-break characters, so "Hello \r" becomes "Hello ". Leading
        // whitespace is kept.
        text = text.TrimEnd(' ');
        text = text.TrimEnd('\r', '\n', '\t');
        return text;
    }

    public static string GetLocalizationFor(string text)
    {
        text = SanitizeText(text);
        
        if (currentLocalizationTable == null)
        {
            return text;
        }

        var localized = "";
        // A missing key logs a warning and returns the sanitized source text.
        var found = currentLocalizationTable.TryGetValue(text, out localized);
        if (!found)
        {
            Debug.LogWarning("Loc error: " + text + " was not available in the loc dictionary. Falling back to english text");
        }
        return found ? localized : text;
    }

    /// <summary>
    /// A null table is accepted, and lookups then pass text through. Every call also saves the
    /// settings.
    /// </summary>
    public static void SetToLanguageConfiguration(SystemLanguage language, Dictionary<string, string> lookupTable)
    {
        currentLanguage = language;
        currentLocalizationTable = lookupTable;

        Debug.Log("Current Language: " + currentLanguage.ToString());

        PersistentSettingsData.Get().systemLanguage = language;
        SaveSystem.SaveSettings();

        if (onLanguageChangedEvent != null)
        {
            onLanguageChangedEvent.Invoke(language);
        }
    }
}

public class LanguageUpdatedEvent : UnityEngine.Events.UnityEvent<SystemLanguage>
{
}
