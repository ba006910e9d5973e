using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A stage's page in the level select: its picture and name, and the lock shown on a stage that cannot be entered.
/// </summary>
public class SelectedLevelPanel : MonoBehaviour
{
    [SerializeField] private Image _levelImage;
    [SerializeField] private TMP_Text _levelNameText;
    [SerializeField] private GameObject _lockedDisplay;

    public LevelData LevelData { get; private set; }

    public void Initialize(LevelData levelData, bool isLocked)
    {
        LevelData = levelData;
        _levelImage.sprite = levelData.LevelSelectImage;
        _levelNameText.text = levelData.LevelName.Localize();
        _lockedDisplay.SetActive(isLocked || levelData.ForceLevelLocked);
    }
}
