/*
 * Sets up an effect that adds _value to the current run's RerollsRemaining. The description uses
 * the separately stored _valueAsString.
 */
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Add Reroll Usage")]
public class ScriptableEffect_AddRerollUsage : ScriptableEffect
{
    [SerializeField] [Min(0)] 
    private int _value = 1;
    [SerializeField] private string _valueAsString;
    
    public override void ApplyEffect()
    {
        // Only add reroll if the reroll system is unlocked.
        if (CurrentRunTransientData.Get().RerollsRemaining > 0)
            CurrentRunTransientData.Get().RerollsRemaining += _value;
    }

    public override string GetDescription()
    {
        // The substitution happens inside the Localize argument, so the localization key contains
        // the filled-in number.
        return LocalizationExtensions.Localize("If the Reroll system is unlocked, gain <#> additional roll.".Replace("<#>", _valueAsString));
    }
}
