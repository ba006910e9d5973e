/// <summary>
/// Lists four ways localization can be loaded, one per value.
/// </summary>
public enum LocalizationLoadType
{
    resources,
    resourcesLoad,
    streamingAssets,
    addressables
}
