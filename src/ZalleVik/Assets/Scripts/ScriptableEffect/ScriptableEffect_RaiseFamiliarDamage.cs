/*
 * Sets up an effect that raises FamiliarDamageAddition by a percentage.
 */
using UnityEngine;
using CalveDex.Managers;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Raise Familiar Damage")]
public class ScriptableEffect_RaiseFamiliarDamage : ScriptableEffect
{
    [SerializeField] [Min(0)] 
    private float _value = 0;
    
    public override void ApplyEffect()
    {
        // The percentage is converted to a fraction: 15 adds 0.15.
        FamiliarManager.Services.FamiliarDamageAddition += _value / 100f;
    }

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Raise damage done by Familiars by <#>%.").Replace("<#>", _value.ToString());
    }
}
