/*
 * Sets up an effect that lowers the enemy manager's BasicEnemyMaxHPMultiplier by a percentage.
 */
using UnityEngine;
using CalveDex.Managers;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Reduce Enemy Max HP")]
public class ScriptableEffect_ReduceEnemyMaxHp : ScriptableEffect
{
    [SerializeField] [Min(0)] 
    private float _value = 100;
    
    public override void ApplyEffect()
    {
        // With the default of 100, this subtracts 1.0.
        EnemyManager.Services.BasicEnemyMaxHPMultiplier -= _value / 100f;
    }

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Reduce enemy Max HP by <#>%. Does not include bosses.").Replace("<#>", _value.ToString());
    }
}
