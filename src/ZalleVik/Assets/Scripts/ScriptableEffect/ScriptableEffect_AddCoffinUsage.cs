/*
 * Sets up an effect that adds _value to the gameplay manager's AdditionalCoffin count. It then
 * refreshes the coffin UI with the base count plus the additional count.
 */
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Effect/Add Coffin Usage")]
public class ScriptableEffect_AddCoffinUsage : ScriptableEffect
{
    [SerializeField] [Min(0)] 
    private int _value = 1;
    /// <summary>
    /// This text fills the description placeholder. It is stored apart from _value, so the two must
    /// be kept in step by hand.
    /// </summary>
    [SerializeField] private string _valueAsString;
    
    public override void ApplyEffect()
    {
        var singleton = GameplayManager.Services;
        singleton.AdditionalCoffin += _value;

        GameplayUIManager.Services.UpdateCoffins(singleton.CoffinCount + singleton.AdditionalCoffin);
    }

    public override string GetDescription()
    {
        // The placeholder is replaced before Localize runs, so the lookup key contains the
        // filled-in text.
        return LocalizationExtensions.Localize("Allow usage of <#> additional Coffin.".Replace("<#>", _valueAsString));
    }
}
