/*
 * Describes, per language, where localization data is loaded from and which columns to read. A
 * serializable dictionary keyed by SystemLanguage holds the entries, and the ScriptableObject
 * asset loaded as "LocalizationBindings" looks up the entry for a language.
 */
using System;
using UnityEngine;

[Serializable]
public class LocalizationData
{
    public LocalizationLoadType loadType;

    /// <summary>
    /// Each path field has a DrawIf tie to the loadType value it belongs with.
    /// </summary>
    [DrawIf("loadType",LocalizationLoadType.resourcesLoad, DrawIfAttribute.DisablingType.DontDraw)]
    public string resourcePath;

    [DrawIf("loadType",LocalizationLoadType.streamingAssets, DrawIfAttribute.DisablingType.DontDraw)]
    public string assetPath;

    [DrawIf("loadType",LocalizationLoadType.addressables, DrawIfAttribute.DisablingType.DontDraw)]
    public string addressableKey;

    public bool useForAllLanguages;

    /// <summary>
    /// Tied to useForAllLanguages being false.
    /// </summary>
    [DrawIf("useForAllLanguages", false, DrawIfAttribute.DisablingType.DontDraw)]
    public SystemLanguage dataLanguage;
    
    public string englishColumnName;

    public string localizedColumnName;
}

[Serializable]
public class LocalizationAssetDictionary : SerializableDictionary<SystemLanguage, LocalizationData> { }

[CreateAssetMenu(fileName = "LocalizationBindings", menuName = "ScriptableObjects/LocalizationAssetBindings", order = 1)]
public class LocalizationAssetBindings : ScriptableObject
{
    public LocalizationAssetDictionary localizationBindings;

    public LocalizationData GetLocalizationDataForLanguage(SystemLanguage language)
    {
        LocalizationData returnValue = null;
        // Returns null when the language has no entry, since TryGetValue leaves the out value at
        // its default.
        localizationBindings.TryGetValue(language, out returnValue);

        return returnValue;
    }
}
