using TMPro;
using UnityEngine;

/// <summary>
/// The level select's description of the current stage: name, description, best time, and the endless badge.
/// </summary>
public class LevelSelectDescriptionPanel : MonoBehaviour
{
    [SerializeField] private TMP_Text _levelNameText;
    [SerializeField] private TMP_Text _levelDescriptionText;
    [SerializeField] private TMP_Text _runTimeText;
    [SerializeField] private GameObject _endlessDisplay;

    public void UpdatePanel(string levelName, string levelDescription, bool isEndless, string runTimeText)
    {
        _levelNameText.text = levelName.Localize();
        _levelDescriptionText.text = levelDescription.Localize();
        _runTimeText.text = runTimeText;
        _endlessDisplay.SetActive(isEndless);
    }
}
