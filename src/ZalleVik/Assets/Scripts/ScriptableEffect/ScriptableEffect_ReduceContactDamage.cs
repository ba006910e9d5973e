/*
 * Sets up an effect that lowers BasicEnemyContactDamageMultiplier by a percentage.
 */
using UnityEngine;
using CalveDex.Managers;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Reduce Contact Damage")]
public class ScriptableEffect_ReduceContactDamage : ScriptableEffect
{
    [SerializeField] [Min(0)] 
    private float _value = 0;
    
    public override void ApplyEffect()
    {
        // This subtracts a fraction: 15 lowers the multiplier by 0.15.
        GameplayManager.Services.BasicEnemyContactDamageMultiplier -= _value / 100f;
    }
    
    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Reduce contact damage by <#>%. Does not include bosses.").Replace("<#>", _value.ToString());
    }
}
