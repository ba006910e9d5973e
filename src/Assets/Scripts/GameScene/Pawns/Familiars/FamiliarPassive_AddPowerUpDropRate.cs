/*
 * Raises the power-up drop rate in the collectibles manager by a fixed amount while applied and
 * removes the same amount when unapplied.
 */
using CalveDex.Managers;
using UnityEngine;

namespace CalveDex.Pawns
{
    [DisallowMultipleComponent]
    public class FamiliarPassive_AddPowerUpDropRate : FamiliarPassive
    {
        [SerializeField, Header("Settings")] float _value = 0.1f;

        protected override void OnApply()
        {
            CollectiblesManager.Services.PowerUpDropRateAddition += _value;
        }
        
        protected override void OnUnapply()
        {
            // The subtraction is skipped when the collectibles manager no longer exists.
            if (CollectiblesManager.Services != null) CollectiblesManager.Services.PowerUpDropRateAddition -= _value;
        }

        public override string GetCompendiumDescription()
        {
            float p1 = _value * 100;
            return "Increases the rate of Power-ups dropping from defeated enemies by <#>%.".Localize().Replace("<#>", p1.ToString("0.##"));
        }
    }
}
