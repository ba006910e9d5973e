/*
 * Sets up an effect that adds _value to MaxHealth in the StatModifierPartner stat modifier data.
 */
using UnityEngine;
using CalveDex.Managers;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Raise Max HP")]
public class ScriptableEffect_RaiseMaxHp : ScriptableEffect
{
    [SerializeField] [Min(0)] 
    private float _value = 0;
    
    public override void ApplyEffect()
    {
        var stats = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierPartner);
        // This is a flat addition and is not divided by 100.
        stats.MaxHealth += _value;
    }

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Raise your Max HP by <#>.").Replace("<#>", _value.ToString());
    }
}
