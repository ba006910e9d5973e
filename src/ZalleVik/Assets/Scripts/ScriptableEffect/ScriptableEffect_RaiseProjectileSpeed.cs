/*
 * Sets up an effect that raises PlayerProjectileSpeedMultiplier by a percentage.
 */
using UnityEngine;
using CalveDex.Managers;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Raise Projectile Speed")]
public class ScriptableEffect_RaiseProjectileSpeed : ScriptableEffect
{
    [SerializeField] [Min(0)] 
    private float _value = 0;
    
    public override void ApplyEffect()
    {
        // The percentage is converted to a fraction: 10 adds 0.1.
        GameplayManager.Services.PlayerProjectileSpeedMultiplier += _value / 100f;
    }

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Raise projectile speed of weapons by <#>%.").Replace("<#>", _value.ToString());
    }
}
