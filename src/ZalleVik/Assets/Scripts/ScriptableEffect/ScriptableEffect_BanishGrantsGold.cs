/*
 * Sets up an effect that, while applied, adds _value coins each time the level-up manager raises
 * its banish event. The listener is registered in ApplyEffect and removed in DeApplyEffect.
 */
using UnityEngine;
using CalveDex.Managers;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Banish Grants Gold")]
public class ScriptableEffect_BanishGrantsGold : ScriptableEffect
{
    [SerializeField] [Min(0)] 
    private int _value = 0;
    
    public override void ApplyEffect()
    {
        LevelUpManager.Services.OnLevelUpItemBanished.AddListener(OnLevelUpItemBanished);
    }

    public override void DeApplyEffect()
    {
        LevelUpManager.Services.OnLevelUpItemBanished.RemoveListener(OnLevelUpItemBanished);
    }
    
    /// <summary>
    /// The same method group is passed to AddListener and RemoveListener, which lets the removal
    /// match the earlier registration.
    /// </summary>
    private void OnLevelUpItemBanished() => GameplayManager.Services.AddCoins(_value);

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Banishing a weapon or talent grants <#> gold.").Replace("<#>", _value.ToString());
    }
}
