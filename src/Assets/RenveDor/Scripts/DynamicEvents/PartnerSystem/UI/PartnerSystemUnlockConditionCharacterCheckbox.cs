/*
 * Shows one character's name and a finished marker in the unlock-condition prompt; when no
 * LocalizedText is assigned, OnValidate picks one up from the children in the editor.
 */
using UnityEngine;


[DisallowMultipleComponent]
public class PartnerSystemUnlockConditionCharacterCheckbox : MonoBehaviour
{
    [Header("Local Dependencies")]
    [SerializeField]
    private LocalizedText _characterNameText;
    [SerializeField]
    private GameObject _isFinishedDisplay;
    
    public void SetInfo(string bossName, bool isFinished)
    {
        _characterNameText.ReplaceCurrentText(bossName);
        _isFinishedDisplay.SetActive(isFinished);
    }

    private void OnValidate()
    {
        if (_characterNameText == null)
        {
            _characterNameText = GetComponentInChildren<LocalizedText>();
        }
    }
}
