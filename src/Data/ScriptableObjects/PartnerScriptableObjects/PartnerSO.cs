/*
 * Describes a partner: its character data, icon, name and an effect that Initialize applies and
 * Terminate removes, so the two calls should pair. Unlocking is either on by default or decided by
 * UnlockCondition, cached in _isUnlocked.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "New Partner", menuName = "Partner")]
public class PartnerData : ScriptableObject
{
    [field: SerializeField]
    public CharacterData PlayableCharacterData { get; private set; }
    [field: SerializeField]
    public Sprite Icon { get; private set; }
    [field: SerializeField]
    public string PartnerName { get; private set; }
    [field: SerializeField]
    public ScriptableEffect Effect { get; private set; }

    [Header("Unlock Condition")]
    [SerializeField]
    private bool _isUnlockedByDefault;
    [field: SerializeField]
    public ScriptableCondition UnlockCondition { get; private set; }
    private bool _isUnlocked;

    public event Action<PartnerData> PermanentlyUnlocked;

    public bool IsUnlocked
    {
        get
        {
            // Default-unlocked partners return here and never raise PermanentlyUnlocked.
            if (_isUnlocked || _isUnlockedByDefault) return true;
            
            RefreshIsUnlocked();
            return _isUnlocked;
        } 
    }

    public void InitializeProgression()
    {
        // Caches the result without raising the event, unlike RefreshIsUnlocked.
        _isUnlocked = EvaluateUnlockConditions();
    }

    public void Initialize()
    {
        Effect.ApplyEffect();
    }

    public void Terminate()
    {
        Effect.DeApplyEffect();
    }

    public string GetDescription()
    {
        return Effect.GetDescription();
    }

    public bool EvaluateUnlockConditions()
    {
        if (_isUnlockedByDefault) return true;
        // Unless the partner is unlocked by default, UnlockCondition must be set, since it is
        // dereferenced here.
        return UnlockCondition.IsFulfilled();
    }

    public void ForceUnlocked()
    {
        if (UnlockCondition != null)
        {
            // Sets progress only; the cached flag updates on the next IsUnlocked read.
            UnlockCondition.Debug_SetProgressToFulfilled();
        } 
    }

    public void RefreshIsUnlocked()
    {
        if (_isUnlocked || _isUnlockedByDefault) return;

        _isUnlocked = EvaluateUnlockConditions();
        if (_isUnlocked)
        {
            PermanentlyUnlocked?.Invoke(this);
        }
    }
}
