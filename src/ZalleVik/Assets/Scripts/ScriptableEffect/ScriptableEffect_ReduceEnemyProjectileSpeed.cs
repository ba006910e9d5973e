/*
 * Sets up an effect that lowers the enemy manager's ProjectileSpeedMultiplier by a percentage.
 */
using UnityEngine;
using CalveDex.Managers;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Reduce Enemy Projectile Speed")]
public class ScriptableEffect_ReduceEnemyProjectileSpeed : ScriptableEffect
{
    [SerializeField] [Min(0)] 
    private float _value = 100f;
    
    public override void ApplyEffect()
    {
        // With the default of 100, this subtracts 1.0.
        EnemyManager.Services.ProjectileSpeedMultiplier -= _value / 100f;
    }

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Reduce enemy projectile speed by <#>%.").Replace("<#>", _value.ToString());
    }
}
