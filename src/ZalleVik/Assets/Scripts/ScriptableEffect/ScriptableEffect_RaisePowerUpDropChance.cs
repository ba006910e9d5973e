/*
 * Sets up an effect that adds a percentage to PowerupBonusDropChance in the StatModifierPartner
 * stat modifier data.
 */
using UnityEngine;
using CalveDex.Managers;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Raise PowerUp Drop Chance")]
public class ScriptableEffect_RaisePowerUpDropChance : ScriptableEffect
{
    [SerializeField] [Min(0)] 
    private float _value = 0;
    
    public override void ApplyEffect()
    {
        var stats = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierPartner);
        // The percentage is converted to a fraction: 20 adds 0.2.
        stats.PowerupBonusDropChance += _value / 100f;
    }

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Raise chances to drop Power-ups by <#>%.").Replace("<#>", _value.ToString());
    }
}
