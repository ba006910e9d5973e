/*
 * A detail panel for the selected setting: icon, localized name and description, and up to three
 * rank rows, each hidden when that rank has no description. The rank headers are filled once in
 * Start.
 */
using CalveDex;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class NightmareModeSideDisplay : MonoBehaviour
{
    [SerializeField]
    [Header("Local Dependencies")]
    private Image _iconImage;

    [SerializeField]
    private TMP_Text _ameText;
    
    [SerializeField]
    private TMP_Text _descriptionText;

    [SerializeField]
    private GameObject _rank1GameObject;

    [SerializeField]
    private TMP_Text _rank1HeaderText;

    [SerializeField]
    private TMP_Text _rank1Text;
    
    [SerializeField]
    private GameObject _rank2GameObject;

    [SerializeField]
    private TMP_Text _rank2HeaderText;

    [SerializeField]
    private TMP_Text _rank2Text;
    
    [SerializeField]
    private GameObject _rank3GameObject;

    [SerializeField]
    private TMP_Text _rank3HeaderText;

    [SerializeField]
    private TMP_Text _rank3Text;

    private void Start()
    {
        // The template is localized once and its placeholder replaced with 1, 2 and 3.
        var rankLocalizationKey = "Rank <#>".Localize();
        _rank1HeaderText.text = rankLocalizationKey.Replace("<#>", $"{1}");
        _rank2HeaderText.text = rankLocalizationKey.Replace("<#>", $"{2}");
        _rank3HeaderText.text = rankLocalizationKey.Replace("<#>", $"{3}");
    }

    public void SetValues(NightmareModeSettingsData data)
    {
        _iconImage.sprite = data.Icon;
        _ameText.text = data.Name.Localize();
        _descriptionText.text =  data.Description.Localize();

        SetRankTextValue(_rank1GameObject, _rank1Text, data.Rank1Description.Localize());
        SetRankTextValue(_rank2GameObject, _rank2Text, data.Rank2Description.Localize());
        SetRankTextValue(_rank3GameObject, _rank3Text, data.Rank3Description.Localize());
    }

    /// <summary>
    /// Blank or whitespace text hides the row and clears it, so a setting with only a rank 1
    /// description shows one row and hides rows 2 and 3.
    /// </summary>
    private static void SetRankTextValue(GameObject rank1GameObject, TMP_Text rank1Text, string rank1Description)
    {
        if (string.IsNullOrWhiteSpace(rank1Description))
        {
            rank1GameObject.SetActive(false);
            rank1Text.text = string.Empty;
        }
        else
        {
            rank1GameObject.SetActive(true);
            rank1Text.text = rank1Description.Localize();
        }
    }
}
