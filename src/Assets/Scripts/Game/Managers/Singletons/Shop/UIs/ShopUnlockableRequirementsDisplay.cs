/*
 * Shows unlock progress as a fill bar and a [progress/requirement] label, clamping progress so the
 * bar never overfills.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class ShopUnlockableRequirementsDisplay : MonoBehaviour
{
    [SerializeField][Header("Local Dependencies")]
    private Image _valueImage;
    [SerializeField] private TMP_Text _progressOverRequirementText;

    /// <summary>
    /// Progress 7 of 10 fills 0.7 and reads [7/10]; progress 15 of 10 is clamped, reads [10/10] and
    /// fills the bar.
    /// </summary>
    public void Show(int progressValue, int requirementValue)
    {
        if (progressValue >= requirementValue)
        {
            // For visualization purposes...
            progressValue = requirementValue;
        }
        
        gameObject.SetActive(true);
        _valueImage.fillAmount = (float) progressValue / requirementValue;
        _progressOverRequirementText.text =
            $"[{progressValue}/{requirementValue}]";
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
