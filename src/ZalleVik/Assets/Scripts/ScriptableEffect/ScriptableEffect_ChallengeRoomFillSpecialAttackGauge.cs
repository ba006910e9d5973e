/*
 * Sets up an effect that listens for the player changing rooms while applied. On entering a room
 * whose type is not the enum's default value, it adds a percentage of the special attack ceiling
 * to the gauge.
 */
using UnityEngine;
using CalveDex.Managers;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Challenge Room Fill Special Attack Gauge")]
public class ScriptableEffect_ChallengeRoomFillSpecialAttackGauge : ScriptableEffect
{
    [SerializeField] [Min(0)] 
    private float _value = 0;
    
    public override void ApplyEffect()
    {
        LevelManager.Services.onPlayerChangedRoom.AddListener(OnRoomChanged);
    }

    public override void DeApplyEffect()
    {
        LevelManager.Services.onPlayerChangedRoom.RemoveListener(OnRoomChanged);
    }
    
    private void OnRoomChanged()
    {
        // Rooms whose type equals the enum's default (zero) value give no fill.
        if (LevelManager.Services.CurrentRoom.Type == default(RoomSegments.RoomType))
            return;

        // Worked example: _value 25 with a SpecialAttackCeil of 200 gives 0.25 × 200 = 50 added to
        // the gauge.
        var fillValue = _value / 100f * GameplayManager.Services.SpecialAttackCeil;
        GameplayManager.Services.AddSpecialAttackFill(fillValue);
    }

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Entering a Challenge Room fills up the special attack gauge by <#>%.").Replace("<#>", _value.ToString());
    }
}
