/*
 * Tutorial entry asset whose unlock state is cached in _isAchieved. Tutorials with no conditions
 * count as unlocked immediately. Others re-evaluate every condition on each IsUnlocked read until
 * all pass, then raise PermanentlyUnlocked. Initialize sets the cache without raising the event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Video;

[CreateAssetMenu(fileName = "New Tutorial", menuName = "Tutorial")]
public class TutorialData : ScriptableObject
{
    public string TutorialName;
    public string TutorialID;
    public string TutorialDescription;

    private bool _isAchieved;
    
    public bool showKeys;
    public VideoClip videoClip;
    public Sprite tutorialIcon;

    public int orderNumber;
    
    #region Conditions

    [SerializeField] private List<ScriptableCondition> _unlockConditions;
    public List<ScriptableCondition> UnlockConditions => _unlockConditions;

    /// <summary>
    /// With no conditions IsUnlocked returns true early, so PermanentlyUnlocked is never raised for
    /// such tutorials.
    /// </summary>
    public bool unlockedByDefault => _unlockConditions.Count == 0;

    #endregion
    #region Unlocks
    public event System.Action<TutorialData> PermanentlyUnlocked;
    #endregion
    public bool IsUnlocked
    {
        get
        {
            if (_isAchieved)
                return true;
            if (unlockedByDefault)
                return true;

            RefreshIsUnlocked();
            return _isAchieved;
        }
    }
    public void Initialize()
    {
        _isAchieved = EvaluateUnlockConditions();
    }
    public bool EvaluateUnlockConditions() => _unlockConditions.All(condition => condition.IsFulfilled());
    public void ForceUnlocked()
    {
        foreach (ScriptableCondition unlockCondition in _unlockConditions)
            unlockCondition.Debug_SetProgressToFulfilled();
    }
    /// <summary>
    /// Resets condition progress but leaves _isAchieved untouched, so an achieved tutorial stays
    /// unlocked until Initialize runs again.
    /// </summary>
    public void ForceReset()
    {
        foreach (ScriptableCondition unlockCondition in _unlockConditions)
            unlockCondition.Debug_ResetProgress();
    }
    
    public void RefreshIsUnlocked()
    {
        if (_isAchieved)
            return;
        
        _isAchieved = EvaluateUnlockConditions();
        if (_isAchieved)
            PermanentlyUnlocked?.Invoke(this);
    }
}
