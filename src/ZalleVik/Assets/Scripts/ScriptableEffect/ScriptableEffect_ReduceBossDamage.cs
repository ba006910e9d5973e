/*
 * Sets up an effect that lowers BossDamageMultiplier by a percentage.
 */
using UnityEngine;
using CalveDex.Managers;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Reduce Boss Damage")]
public class ScriptableEffect_ReduceBossDamage : ScriptableEffect
{
    [SerializeField] [Min(0)] 
    private float _value = 0;
    
    public override void ApplyEffect()
    {
        // This subtracts a fraction: 20 lowers the multiplier by 0.2.
        GameplayManager.Services.BossDamageMultiplier -= _value / 100f;
    }

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Reduce damage done by a Boss by <#>%.").Replace("<#>", _value.ToString());
    }
}
