/*
 * One row of an unlock-condition list. SetInfo passes the condition name to the LocalizedText and
 * shows the finished marker only for a met condition.
 */
using UnityEngine;
using TMPro;

[DisallowMultipleComponent]
public class ShopUnlockConditionCheckbox : MonoBehaviour
{
    [Header("Local Dependencies")]
    [SerializeField] LocalizedText _conditionText;
    [SerializeField] GameObject _isFinishedDisplay;

    public void SetInfo(string conditionName, 
        bool isFinished
        )
    {
        _conditionText.ReplaceCurrentText(conditionName);
        _isFinishedDisplay.SetActive(isFinished);
    }


    #region EDITOR HELPERS
    void OnValidate()
    {
        // Fills the text reference from the children when it is left unassigned.
        if (_conditionText == null)
            _conditionText = GetComponentInChildren<LocalizedText>();
    }
    #endregion
}
