/*
 * Sets up an effect that adds _value to Armor in the StatModifierPartner stat modifier data. It
 * inherits the no-op DeApplyEffect.
 */
using UnityEngine;
using CalveDex.Managers;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Raise Armor")]
public class ScriptableEffect_RaiseArmor : ScriptableEffect
{
    [SerializeField] [Min(0)] 
    private float _value = 0;
    
    public override void ApplyEffect()
    {
        var stats = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierPartner);
        // This is a flat addition and is not divided by 100.
        stats.Armor += _value;
    }

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Raise armor by <#>.").Replace("<#>", _value.ToString());
    }
}
