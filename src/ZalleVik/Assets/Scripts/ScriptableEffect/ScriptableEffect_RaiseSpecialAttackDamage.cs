/*
 * Sets up an effect that raises SpecialAttackDamageMultiplier by a percentage.
 */
using UnityEngine;
using CalveDex.Managers;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Raise Special Attack Damage")]
public class ScriptableEffect_RaiseSpecialAttackDamage : ScriptableEffect
{
    [SerializeField] [Min(0)] 
    private float _value = 0;
    
    public override void ApplyEffect()
    {
        // The percentage is converted to a fraction: 25 adds 0.25.
        GameplayManager.Services.SpecialAttackDamageMultiplier += _value / 100f;
    }

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Raise Special Attack damage by <#>%.").Replace("<#>", _value.ToString());
    }
}
