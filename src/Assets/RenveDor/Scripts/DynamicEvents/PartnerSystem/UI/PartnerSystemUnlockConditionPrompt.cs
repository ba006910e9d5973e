/*
 * Shows the partner system's unlock requirement as a popup. Show fills the description from the
 * first unlock condition, rebuilds one checkbox per character marked with that character's unlock
 * state, then activates the object and plays the intro from its start. Hide plays the outro and
 * relies on the animation event OnHideAnimationFinished to deactivate the object, while
 * HideImmediate deactivates it at once.
 */
using System.Collections.Generic;
using UnityEngine;

using TMPro;

using CalveDex.Managers;


[DisallowMultipleComponent]
public class PartnerSystemUnlockConditionPrompt : MonoBehaviour
{
    [Header("Asset Dependencies")]
    [SerializeField]
    private PartnerSystemUnlockConditionCharacterCheckbox _characterCheckboxPrefab;

    [Header("Local Dependencies")]
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private TMP_Text _unlockConditionDescriptionText;
    [SerializeField]
    private Transform _characterUnlockCheckboxParentTransform;
    
    private readonly List<PartnerSystemUnlockConditionCharacterCheckbox> _activeCharacterCheckboxes = new List<PartnerSystemUnlockConditionCharacterCheckbox>();
    
    public bool IsShowing { get; private set; }

    public void Show()
    {
        // Show calls made while the popup is visible are ignored, so the current checkboxes and
        // animation are kept.
        if (IsShowing) return;

        _unlockConditionDescriptionText.text = PartnerSystemData.Get().UnlockConditionDescription;

        // Old checkboxes are destroyed before new ones are made, so repeated Show calls do not
        // stack duplicates.
        ClearAllActiveCheckboxes();
        PopulateCheckboxes();
        
        gameObject.SetActive(true);
        _animator.Play("IntroPrompt", 0, 0f);
        IsShowing = true;
    }

    private void ClearAllActiveCheckboxes()
    {
        foreach (PartnerSystemUnlockConditionCharacterCheckbox checkbox in _activeCharacterCheckboxes)
        {
            Destroy(checkbox.gameObject);
        }

        _activeCharacterCheckboxes.Clear();
    }

    private void PopulateCheckboxes()
    {
        IReadOnlyList<CharacterData> allCharacterData = CharacterDataContainer.AllData;
        PlayerPersistentProgressionStats progressionStats = GameplayManager.GetPlayerPersistenceStats();

        foreach (CharacterData characterData in allCharacterData)
        {
            PartnerSystemUnlockConditionCharacterCheckbox checkbox = Instantiate(_characterCheckboxPrefab, _characterUnlockCheckboxParentTransform);
            checkbox.SetInfo(characterData.CharacterName, progressionStats.GetCharacterUnlockState(characterData.CharacterID));
            checkbox.gameObject.SetActive(true);
            
            _activeCharacterCheckboxes.Add(checkbox);
        }
    }
    
    //Animation Call
    public void OnHideAnimationFinished() 
    {
        gameObject.SetActive(false);
    }
    
    public void Hide()
    {
        if (!IsShowing) return;

        _animator.Play("OutroPrompt");
        // IsShowing turns false as soon as the outro starts, so Show can run again during the
        // outro, and it restarts the intro at time zero.
        IsShowing = false;
    }

    public void HideImmediate()
    {
        gameObject.SetActive(false);
        IsShowing = false;
    }
    
    private void OnValidate()
    {
        if (_animator == null)
        {
            _animator = GetComponent<Animator>();
        }
    }
}
