/*
 * Sets up an effect that raises the collectibles manager's MoneyBagWeightModifier while applied
 * and lowers it again on de-apply.
 */
using UnityEngine;
using CalveDex.Managers;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Raise Money Bag Chance")]
public class ScriptableEffect_RaiseMoneyBagChance : ScriptableEffect
{
    [SerializeField] [Min(0)] 
    private float _value = 0;
    
    public override void ApplyEffect()
    {
        // The value is added unscaled. DeApplyEffect subtracts the same amount, so the two calls
        // must come in pairs to restore the original weight.
        CollectiblesManager.Services.MoneyBagWeightModifier += _value;
    }

    public override void DeApplyEffect()
    {
        CollectiblesManager.Services.MoneyBagWeightModifier -= _value;
    }

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Raise chances to earn Money Bags by <#>%.").Replace("<#>", _value.ToString());
    }
}
