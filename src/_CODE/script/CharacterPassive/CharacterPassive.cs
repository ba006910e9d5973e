/*
 * Base class for character passives. Its protected properties read the current character's passive
 * settings from GameplayManager.CurrentCharacterData on every access, so subclasses see the
 * current data. TriggerPassive and DisablePassive are empty virtual hooks.
 */
using CalveDex.Managers;
using UnityEngine;

public class CharacterPassive : MonoBehaviour
{
    protected float effectBonus { get => GameplayManager.CurrentCharacterData.CharacterPassive.effectBonus; }
    protected float effectDuration { get => GameplayManager.CurrentCharacterData.CharacterPassive.effectDuration; }
    protected float extraEffectBonus { get => GameplayManager.CurrentCharacterData.CharacterPassive.extraEffectBonus; }
    protected float effectConditionValue { get => GameplayManager.CurrentCharacterData.CharacterPassive.effectConditionValue; }

    public virtual void TriggerPassive() { }

    public virtual void DisablePassive() { }
}
