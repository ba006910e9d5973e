using UnityEngine;
using CalveDex.Managers;

/// <summary>
/// This script is a room challenge modifier that will eliminate all remaining enemies once the room's
/// countdown gauge has reached its end.
/// </summary>
[CreateAssetMenu(fileName = "New Challenge Room End Wave On Timer Elapsed Modifier", menuName = "Challenge Room/Modifier/End Wave On Timer Elapsed")]
public class ChallengeRoomModifier_EndWaveOnTimerElapsed : ChallengeRoomModifier
{
    public override void ApplyModifier()
    {
        // Applying twice subscribes twice. Each Unapply removes one subscription.
        LevelManager.Services.CountdownTimerElapsed += OnRoomCountdownTimerElapsed;
    }

    private void OnRoomCountdownTimerElapsed()
    {
        // Spawn budgets are zeroed before the kill call, so the wave has nothing left to spawn.
        EnemyManager.Services.SetRemainingEliteEnemiesToSpawn(0);
        EnemyManager.Services.SetRemainingTotalSpawnHpPool(0f);
        EnemyManager.Services.KillAllEnemies(0.01f, true);
    }

    public override void UnapplyModifier()
    {
        LevelManager.Services.CountdownTimerElapsed -= OnRoomCountdownTimerElapsed;
    }
}
