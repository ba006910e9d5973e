using CalveDex.Managers;
using UnityEngine;

/// <summary>
/// This script is a room modifier that will force the player to clear an N amount of battle waves in a given arena.
/// </summary>
[CreateAssetMenu(fileName = "New Challenge Room Multiple Waves Modifier", menuName = "Challenge Room/Modifier/Multiple Waves")]
public class ChallengeRoomModifier_MultipleWaves : ChallengeRoomModifier
{
    [SerializeField]
    [Min(1f)]
    private int _wavesToClear = 1;

    public override void ApplyModifier()
    {
        // The first wave is the normal one, so only the extra count is stored. For example, 3
        // waves to clear stores 2.
        GameplayManager.Services.AdditionalWaves = _wavesToClear - 1;
    }
}
