/*
 * A popup that explains how to unlock nightmare mode. Show fills the description, rebuilds one
 * checkbox per boss of the first unlock condition and plays the intro; Hide only plays the outro,
 * and the object is deactivated by OnHideAnimationFinished or HideImmediate. IsShowing gates Show
 * and Hide, so repeated calls do nothing.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[DisallowMultipleComponent]
public class NightmareModeUnlockConditionPrompt : MonoBehaviour
{
    [Header("Asset Dependencies")]
    [SerializeField]
    private NightmareModeUnlockConditionBossCheckbox _bossCheckboxPrefab;
    
    [Header("Local Dependencies")]
    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private TMP_Text _unlockConditionDescriptionText;
    
    [SerializeField]
    private Transform _bossesToFinishCheckboxParentTransform;
    
    /// <summary>
    /// Checkboxes created by the last Show; they are destroyed and cleared before each
    /// repopulation, so entries never pile up.
    /// </summary>
    private readonly List<NightmareModeUnlockConditionBossCheckbox> _activeBossCheckboxes = new();
    public bool IsShowing { get; private set; }
    
    public void Show(string unlockConditionDescription, IReadOnlyList<ScriptableCondition> nightmareModeUnlockConditions)
    {
        if (IsShowing)
        {
            return;
        }

        _unlockConditionDescriptionText.text = unlockConditionDescription;
        
        ClearAllActiveBossCheckboxes();
        PopulateBossCheckboxes(nightmareModeUnlockConditions);
        
        gameObject.SetActive(true);
        // Plays from normalized time 0 on layer 0, so the intro restarts even if the animator was
        // mid-state.
        _animator.Play("IntroPrompt", 0, 0f);
        IsShowing = true;        
    }

    private void ClearAllActiveBossCheckboxes()
    {
        foreach (var bossCheckbox in _activeBossCheckboxes)
        {
            Destroy(bossCheckbox.gameObject);
        }
        
        _activeBossCheckboxes.Clear();
    }
    
    private void PopulateBossCheckboxes(IReadOnlyList<ScriptableCondition> nightmareModeUnlockConditions)
    {
        // nightmareModeUnlockConditions[0] is the expected condition
        var finishSpecificBossFightsUnderSeconds = nightmareModeUnlockConditions[0] as ScriptableCondition_FinishSpecificBossFightsUnderSeconds;
        
        // Index 0 is cast with as, so it has to be a FinishSpecificBossFightsUnderSeconds
        // condition; each of its bosses gets a checkbox marked by IsBossDefeatedUnderTime.
        foreach (var bossData in finishSpecificBossFightsUnderSeconds.BossesData)
        {
            var isBossFinished = finishSpecificBossFightsUnderSeconds.IsBossDefeatedUnderTime(bossData);
            
            var bossCheckbox = Instantiate(_bossCheckboxPrefab, _bossesToFinishCheckboxParentTransform);
            bossCheckbox.SetInfo(bossData.Name, isBossFinished);
            bossCheckbox.gameObject.SetActive(true);
            
            _activeBossCheckboxes.Add(bossCheckbox);
        }
    }
    
    public void OnHideAnimationFinished()
    {
        gameObject.SetActive(false);
    }

    public void Hide()
    {
        if (!IsShowing)
        {
            return;
        }

        _animator.Play("OutroPrompt");
        // IsShowing drops as soon as the outro starts, so a Show during the outro runs again and
        // restarts the intro.
        IsShowing = false;         
    }

    public void HideImmediate()
    {
        // Skips the outro and deactivates at once.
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
