using CalveDex;

public static class LocalizationExtensions
{
    /// <summary>
    /// Calls upon the LocalizationProvider to
    ///  automatically convert the given string
    /// </summary>
    public static string Localize(this string str)
    {
        // Returns the sanitized input when no table is loaded or the key is missing.
        return LocalizationProvider.GetLocalizationFor(str);
    }
}
