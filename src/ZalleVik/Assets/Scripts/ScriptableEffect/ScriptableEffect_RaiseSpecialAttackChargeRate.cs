/*
 * Sets up an effect that adds a percentage to SpecialAttackBonus in the StatModifierPartner stat
 * modifier data.
 */
using UnityEngine;
using CalveDex.Managers;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Raise Special Attack Charge Rate")]
public class ScriptableEffect_RaiseSpecialAttackChargeRate : ScriptableEffect
{
    [SerializeField] [Min(0)] 
    private float _value = 0;
    
    public override void ApplyEffect()
    {
        var stats = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierPartner);
        // The percentage is converted to a fraction: 30 adds 0.3.
        stats.SpecialAttackBonus += _value / 100f;
    }

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Raise Special Attack charge rate by <#>%.").Replace("<#>", _value.ToString());
    }
}
