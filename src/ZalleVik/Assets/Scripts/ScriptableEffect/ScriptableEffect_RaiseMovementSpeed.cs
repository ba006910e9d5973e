/*
 * Sets up an effect that adds a percentage to MovementSpeed in the StatModifierPartner stat
 * modifier data.
 */
using UnityEngine;
using CalveDex.Managers;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Raise Movement Speed")]
public class ScriptableEffect_RaiseMovementSpeed : ScriptableEffect
{
    [SerializeField] [Min(0)] 
    private float _value = 100f;
    
    public override void ApplyEffect()
    {
        var stats = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierPartner);
        // With the default of 100, this adds 1.0.
        stats.MovementSpeed += _value / 100f;
    }

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Raise movement speed by <#>%.").Replace("<#>", _value.ToString());
    }
}
