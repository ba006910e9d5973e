/*
 * A TextMeshPro UI text that translates a string through LocalizationProvider before showing it.
 */
using TMPro;

public class LocalizedTextComponent : TextMeshProUGUI
{
    public void SetTextLocalized(string text) {
        SetText(LocalizationProvider.GetLocalizationFor(text));
    }
}
