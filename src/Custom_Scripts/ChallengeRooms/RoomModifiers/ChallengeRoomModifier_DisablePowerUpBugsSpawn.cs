using CalveDex.Managers;
using UnityEngine;

/// <summary>
/// This script will lead to the PowerUp Drop Disable Counter being increased on Apply in the Current Room
/// and will decrease the counter back.
/// This is a quick solution for disabling drops in the current Room!
/// </summary>
[CreateAssetMenu(fileName = "New Challenge Room Disable PowerUp Bugs Spawn Modifier", menuName = "Challenge Room/Modifier/Disable PowerUp Bugs Spawn")]
public class ChallengeRoomModifier_DisablePowerUpBugsSpawn : ChallengeRoomModifier
{
    public override void ApplyModifier()
    {
        // A counter rather than a flag lets overlapping modifiers nest. Each Apply needs exactly
        // one matching Unapply.
        CollectiblesManager.Services.PowerUpDropDisableCounter++;
    }

    public override void UnapplyModifier()
    {
        CollectiblesManager.Services.PowerUpDropDisableCounter--;
    }
}
