using CalveDex.Managers;
using UnityEngine;

/// <summary>
/// This script is a room modifier making it so that the Room Progress Gauge remains hidden off-screen.
/// </summary>
[CreateAssetMenu(fileName = "New Challenge Room Force Hide Room Progress Modifier", menuName = "Challenge Room/Modifier/Force Hide Room Progress")]
public class ChallengeRoomModifier_ForceHideRoomProgressGauge : ChallengeRoomModifier
{

    public override void ApplyModifier()
    {
        // Start and Stop are paired through Apply and Unapply.
        GameplayUIManager.Services.RoomProgressGauge_StartForceHide();
    }

    public override void UnapplyModifier()
    {
        GameplayUIManager.Services.RoomProgressGauge_StopForceHide();
    }
}
