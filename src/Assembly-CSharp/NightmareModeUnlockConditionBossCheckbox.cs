/*
 * One boss entry: sets the boss name on the localized text and shows the finished marker only when
 * isFinished is true.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class NightmareModeUnlockConditionBossCheckbox : MonoBehaviour
{
    [SerializeField]
    [Header("Local Dependencies")]
    private LocalizedText _bossNameText;
    
    [SerializeField]
    private GameObject _isFinishedDisplay;

    public void SetInfo(string bossName, bool isFinished)
    {
        _bossNameText.ReplaceCurrentText(bossName);
        _isFinishedDisplay.SetActive(isFinished);
    }

    private void OnValidate()
    {
        // In the editor, fills the text from a child when the field is left empty.
        if (_bossNameText == null)
        {
            _bossNameText = GetComponentInChildren<LocalizedText>();
        }
    }
}
