/*
 * Sets up an effect that lengthens power-up duration by adding _value seconds to
 * PowerUpDurationAddition.
 */
using UnityEngine;
using CalveDex.Managers;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Raise PowerUp Duration")]
public class ScriptableEffect_RaisePowerUpDuration : ScriptableEffect
{
    [SerializeField] [Min(0)] 
    private float _value = 0;
    
    public override void ApplyEffect()
    {
        // This is added unscaled, as seconds.
        GameplayManager.Services.PowerUpDurationAddition += _value;
    }

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Raise Power-up duration by <#>s.").Replace("<#>", _value.ToString());
    }
}
