/*
 * Builds a translation table from tab-separated text, keyed by English text, and hands it to
 * LocalizationProvider. ImportLocalizationData looks up the bindings entry for the language,
 * falling back to English. A Resources entry is parsed right away; a StreamingAssets or
 * Addressables entry starts a coroutine that fills a temporary table and publishes it when done.
 * The static tables and the raw text are shared across loads, and each parse overwrites them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.SceneManagement;

public class LocalizationLoader
{
    /// <summary>
    /// Written only when a StreamingAssets read succeeds. After an error, the previous contents are
    /// published instead.
    /// </summary>
    public static Dictionary<string, string> streamingAssetsTempLookupTable = new Dictionary<string, string>();
    public static Dictionary<string, string> addressablesTempLookupTable = new Dictionary<string, string>();
    /// <summary>
    /// The table most recently passed to the provider. It is null when the parse failed.
    /// </summary>
    public static Dictionary<string, string> lookupTable = null;
    /// <summary>
    /// Cleared at the start of each parse, then filled with the target-language cell of each
    /// accepted row, one per line.
    /// </summary>
    public static string rawTextForCurrentLanguage = "";

    public static Dictionary<string, string> SynchronousResourcesLoadLocalizationFor(string filePath, string languageColumn, string englishColumn)
    {
        // An empty file is logged but still parsed, so the result can be null or an empty table.
        string txt = Resources.Load<TextAsset>(filePath).text;
        if (string.IsNullOrEmpty(txt))
        {
            Debug.LogError("Failed to read language from file - " + filePath);
        }
        var ret = FillLookupDictionary(txt, languageColumn, englishColumn);
        return ret;
    }

    public static IEnumerator AsynchronousStreamingAssetsLoadLocalizationFor(string fileName, string languageColumn, string englishColumn)
    {
        // stream file from streamingassets
        string filePath = Path.Combine(Application.streamingAssetsPath, fileName);
        WWW www = new WWW(filePath);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
        }
        else
        {
            streamingAssetsTempLookupTable = FillLookupDictionary(www.text, languageColumn, englishColumn);
        }
    }

    public static IEnumerator AsyncAddressableLoadLocalizationFor(string addressableName, string languageColumn, string englishColumn)
    {
        yield return null;
    }

    /// <summary>
    /// The first line is the header, and columns are found by exact name. For example, with header
    /// "Key\tEnglish\tFrench", English is index 1 and French is index 2. A row "x\tHello\tBonjour"
    /// then adds "Hello" mapped to "Bonjour". A missing column returns null.
    /// </summary>
    private static Dictionary<string, string> FillLookupDictionary(string txt, string languageColumn, string englishColumn)
    {
        var newLookupTable = new Dictionary<string, string>();
        rawTextForCurrentLanguage = "";

        // Splits on '\n' only. The Trim calls remove the '\r' that ends each line of a CRLF file.
        string[] lines = txt.Split("\n"[0]);
        string[] splitLine = lines[0].Trim().Split('\t');
        int changedLanguageIndex = Array.IndexOf(splitLine, languageColumn);
        int enIndex = Array.IndexOf(splitLine, englishColumn);
        if (changedLanguageIndex == -1)
        {
            for (int i = 0; i < splitLine.Length; i++)
            {
                Debug.LogError("First Line logged: " + splitLine[i]);
            }
            Debug.LogError(string.Format("Lang index: {0}", changedLanguageIndex));
            Debug.LogError(string.Format("enIndex index: {0}", enIndex));
            Debug.LogError("Could not find language in target file! Aborting.");
            return null;
        }

        if (enIndex == -1)
        {
            Debug.LogError("No english column found");
            return null;
        }

        var lineNum = 1; // start after header
        for (int i = 1; i < lines.Length; i++)
        {
            try
            {
                var line = lines[i];
                lineNum++;
                // Keys go through the same sanitizing that lookups use, so they match. A duplicate
                // key makes Add throw, which is logged, and the first entry is kept. A row with
                // too few cells is skipped. In both cases the row adds nothing to the raw text.
                var key = LocalizationProvider.SanitizeText(line.Trim().Split("\t"[0])[enIndex]);
                newLookupTable.Add(key, line.Trim().Split("\t"[0])[changedLanguageIndex]);
                rawTextForCurrentLanguage += line.Trim().Split("\t"[0])[changedLanguageIndex];
                rawTextForCurrentLanguage += "\n";
            }
            catch (ArgumentException e)
            {
                Debug.LogWarning(e.Message);
            }
            catch (IndexOutOfRangeException)
            {
                Debug.LogWarning("Possible malformed line at " + lineNum + ". Skipping line.");
            }
        }
        return newLookupTable;
    }

    /// <summary>
    /// Falls back to English when the language has no data, and returns without loading anything if
    /// English is missing too. Load types other than Resources require coroutineEngine to be
    /// passed.
    /// </summary>
    public static void ImportLocalizationData(LocalizationAssetBindings bindings, SystemLanguage language, MonoBehaviour coroutineEngine = null)
    {
        var data = bindings.GetLocalizationDataForLanguage(language);
        if (data == null)
        {
            Debug.LogWarningFormat("Data not defined for language {0} in Localization Asset Bindings Scriptable Object, defaulting to English", language.ToString());
            data = bindings.GetLocalizationDataForLanguage(SystemLanguage.English);
            if (data == null)
            {
                Debug.LogError("Default English language not defined in Localization Asset Bindings, please define it before proceeding");
                return;
            }
        }

        if (data != null && (data.loadType == LocalizationLoadType.resources))
        {
            lookupTable = SynchronousResourcesLoadLocalizationFor(data.resourcePath, data.localizedColumnName, data.englishColumnName);
            LocalizationProvider.SetToLanguageConfiguration(language, lookupTable);
            SanityCheckLocalization(lookupTable);
            return;
        }
        coroutineEngine.StartCoroutine(ImportLocalizationDataRoutine(data, language, data.loadType, coroutineEngine));
    }

    /// <summary>
    /// Waits for the nested loader, then publishes its temporary table. A load type other than the
    /// two handled leaves lookupTable unchanged. The elapsed time is logged either way.
    /// </summary>
    public static IEnumerator ImportLocalizationDataRoutine(LocalizationData data, SystemLanguage language, LocalizationLoadType loadType, MonoBehaviour coroutineEngine)
    {
        Stopwatch sw = new Stopwatch();
        sw.Start();
        Debug.Log("Started loading " + language.ToString() + " data");
        if (loadType == LocalizationLoadType.streamingAssets)
        {
            yield return coroutineEngine.StartCoroutine(AsynchronousStreamingAssetsLoadLocalizationFor(data.assetPath, data.localizedColumnName, data.englishColumnName));
            lookupTable = streamingAssetsTempLookupTable; // to make sure we are only setting lookup values when done pulling
            LocalizationProvider.SetToLanguageConfiguration(language, lookupTable);
        }
        else if (loadType == LocalizationLoadType.addressables)
        {
            yield return coroutineEngine.StartCoroutine(AsyncAddressableLoadLocalizationFor(data.addressableKey, data.localizedColumnName, data.englishColumnName));
            lookupTable = addressablesTempLookupTable;
            LocalizationProvider.SetToLanguageConfiguration(language, lookupTable);
        }
        SanityCheckLocalization(lookupTable);
        sw.Stop();
        Debug.Log("Finished loading " + language.ToString() + " data. Loading took " + sw.Elapsed.TotalSeconds.ToString("N3") + " seconds.");
    }

    public static void SanityCheckLocalization(Dictionary<string, string> lookupTable)
    {
    }

    /// <summary>
    /// Chinese returns the full "zh-CN" culture name. Any other language returns the two-letter
    /// code of the first culture whose English name equals the enum name, for example French gives
    /// "fr", or null when none matches.
    /// </summary>
    public static string GetLanguageCodeFromLanguage(SystemLanguage lang) {
        if (lang == SystemLanguage.Chinese) {
            // Special case for Chinese
            return CultureInfo.GetCultureInfo("zh-CN").Name;
        }
        return CultureInfo.GetCultures(CultureTypes.AllCultures)
            .FirstOrDefault(c => c.EnglishName == lang.ToString())
            ?.TwoLetterISOLanguageName;
    }
}
