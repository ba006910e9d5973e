/*
 * Sets up an effect that recomputes the basic-enemy movement slow each time a room is cleared
 * while applied. The slow is _value percent per room, based on the level manager's RoomCount and
 * capped at _maxValue percent. The modifier is assigned rather than added, so each clear replaces
 * the previous slow.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using CalveDex.Managers;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Reduce Enemy Movement Speed Per Room")]
public class ScriptableEffect_ReduceEnemyMovementSpeedPerRoom : ScriptableEffect
{
    [SerializeField] [Min(0)] 
    private float _value = 0;
    [SerializeField] [Min(0)]
    private float _maxValue;
    
    public override void ApplyEffect()
    {
        GameplayManager.Services.OnRoomCleared.AddListener(OnRoomCleared);
    }

    public override void DeApplyEffect()
    {
        GameplayManager.Services.OnRoomCleared.RemoveListener(OnRoomCleared);
    }

    private void OnRoomCleared()
    {
        // Worked example: _value 5, RoomCount 3 and _maxValue 10 give min(15, 10) = 10, which is
        // stored as 0.1.
        var reductionValue = Mathf.Min(_value * LevelManager.Services.RoomCount, _maxValue);
        GameplayManager.Services.BasicEnemyMovementSpeedSlowModifier = (reductionValue / 100f);
    }

    public override string GetDescription()
    {
        var descriptionWithoutTwoParams = LocalizationExtensions.Localize("Reduce enemy Movement speed by <#>% per room finished. Max:<#>% and does not include bosses.");
        // The regex is called with a count of 1, so it replaces only the first placeholder, with
        // the per-room value. The plain Replace then fills the remaining placeholder with the
        // maximum.
        var regex = new Regex(Regex.Escape("<#>"));
        return regex.Replace(descriptionWithoutTwoParams, _value.ToString(), 1).Replace("<#>",_maxValue.ToString());
    }
}
